/*
 * Declares a COM interface of three methods with a fixed GUID. Because it derives from IUnknown,
 * the declaration order must match the native vtable, and [PreserveSig] passes each int result
 * back as-is instead of turning it into exceptions.
 */
using System;
using System.Runtime.InteropServices;
using FenroNor.PlantToolLogger;
using log4net;

namespace PlantBatch.Services
{
    /// <summary>
    /// COM message filter interface.
    /// </summary>
    [ComImport()]
    [Guid("00000016-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IOleMessageFilter
    {
        [PreserveSig]
        int HandleInComingCall(int dwCallType, IntPtr hTaskCaller, int dwTickCount, IntPtr lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall(IntPtr hTaskCallee, int dwTickCount, int dwRejectType);

        [PreserveSig]
        int MessagePending(IntPtr hTaskCallee, int dwTickCount, int dwPendingType);
    }
}
