using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using FenroNor.PlantToolLogger;

using log4net;

namespace PlantBatch.Services;

/// <summary>
/// Runs the batch file as the normal launcher does, while keeping the windows of every AutoCAD that
/// starts during the run hidden. The OLE message filter is registered for the run and revoked on
/// Dispose.
/// </summary>
public sealed class AutoCADLauncherStealthMode : IAutoCADLauncher, IDisposable
{
	private const string ProcessName = "acad";
	private const int SW_HIDE = 0;
	private const int HidePollMilliseconds = 250;

	private readonly AutoCADLauncherNormalMode _normalLauncher = new();
	private bool _messageFilterRegistered;

	private static ILog Log => LogHelper.Log();

	private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

	[DllImport("user32.dll")]
	private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

	[DllImport("user32.dll")]
	private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

	[DllImport("user32.dll")]
	private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

	public bool IsAutoCADExecutable(string? executable) => _normalLauncher.IsAutoCADExecutable(executable);

	public void StartBatch(string? batchFileName)
	{
		MessageFilter.Register();
		_messageFilterRegistered = true;

		// AutoCAD sessions already running belong to the user and are left alone.
		var preExistingAcadPids = new HashSet<int>(GetAcadProcessIds());
		using var cts = new CancellationTokenSource();
		var hider = Task.Run(() => HideNewAcadWindows(preExistingAcadPids, cts.Token));
		try
		{
			_normalLauncher.StartBatch(batchFileName);
		}
		finally
		{
			cts.Cancel();
			hider.Wait();
		}
	}

	public void Dispose()
	{
		if (!_messageFilterRegistered)
		{
			return;
		}

		MessageFilter.Revoke();
		_messageFilterRegistered = false;
	}

	/// <summary>
	/// Until the batch ends, hides every top-level window that belongs to an AutoCAD started after the
	/// batch began.
	/// </summary>
	private static void HideNewAcadWindows(HashSet<int> preExistingAcadPids, CancellationToken ct)
	{
		do
		{
			try
			{
				var batchAcadPids = new HashSet<uint>(GetAcadProcessIds()
					.Where(pid => !preExistingAcadPids.Contains(pid))
					.Select(pid => (uint)pid));
				if (batchAcadPids.Count == 0)
				{
					continue;
				}

				EnumWindows((hWnd, _) =>
				{
					GetWindowThreadProcessId(hWnd, out var pid);
					if (batchAcadPids.Contains(pid))
					{
						ShowWindow(hWnd, SW_HIDE);
					}

					return true;
				}, IntPtr.Zero);
			}
			catch (Exception ex)
			{
				Log.Warn("Could not hide AutoCAD windows: " + ex.Message, ex);
				return;
			}
		}
		while (!ct.WaitHandle.WaitOne(HidePollMilliseconds));
	}

	private static List<int> GetAcadProcessIds()
	{
		var processes = Process.GetProcessesByName(ProcessName);
		try
		{
			return processes.Select(p => p.Id).ToList();
		}
		finally
		{
			foreach (var process in processes) process.Dispose();
		}
	}
}
