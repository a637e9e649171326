/*
 * Installs an instance as the COM message filter of the calling thread, so calls rejected by a
 * busy server are retried instead of failing at once. Register and Revoke act on the thread they
 * run on. Revoke sets no filter rather than restoring any earlier one.
 */
using System.Runtime.InteropServices;

namespace PlantBatch.Services
{
    /// <summary>
    /// Registers an OLE message filter so COM calls from AutoCAD can survive long-running work.
    /// Pattern reference: https://learn.microsoft.com/en-us/previous-versions/ms228772(v=vs.80)
    /// </summary>
    public class MessageFilter : IOleMessageFilter
    {
        [DllImport("Ole32.dll")]
        private static extern int CoRegisterMessageFilter(IOleMessageFilter? newFilter, out IOleMessageFilter? oldFilter);

        public static void Register()
        {
            IOleMessageFilter? newFilter = new MessageFilter();
            _ = CoRegisterMessageFilter(newFilter, out _);
        }

        public static void Revoke()
        {
            IOleMessageFilter? oldFilter = null;
            _ = CoRegisterMessageFilter(null, out oldFilter);
        }

        /// <summary>
        /// Returns SERVERCALL_ISHANDLED, accepting every incoming call.
        /// </summary>
        int IOleMessageFilter.HandleInComingCall(int dwCallType, nint hTaskCaller, int dwTickCount, nint lpInterfaceInfo) => 0;

        int IOleMessageFilter.RetryRejectedCall(nint hTaskCallee, int dwTickCount, int dwRejectType)
        {
            if (dwRejectType == 2) // SERVERCALL_RETRYLATER
            {
                // Returning 500 asks COM to retry the call after 500 milliseconds; -1 cancels it
                // for any other kind of rejection.
                return 500;
            }

            return -1;
        }

        int IOleMessageFilter.MessagePending(nint hTaskCallee, int dwTickCount, int dwPendingType) => 2; // Continue handling the COM call.
    }
}
