/*
 * Implements IAutoCADLauncher by recognising executables by file name and by running a batch file
 * through cmd.exe in a hidden window, blocking until it finishes.
 */
using System.Diagnostics;
using System.IO;

using FenroNor.PlantToolLogger;
using FenroNor.PlantToolResources.Resources;

using FenroNor.AcPlantCommon;

using log4net;

namespace PlantBatch.Services;

public class AutoCADLauncherNormalMode : IAutoCADLauncher
{
	private static ILog Log => LogHelper.Log();

	public bool IsAutoCADExecutable(string? executable)
	{
		if (string.IsNullOrWhiteSpace(executable))
		{
			return false;
		}

		StringComparison comparison = StringComparison.OrdinalIgnoreCase;

		// Substring test ignoring case, so any path containing ACAD.EXE or accoreconsole.exe,
		// anywhere in it, matches.
		return executable.Contains("acad.exe", comparison) ||
		       executable.Contains("accoreconsole.exe", comparison);
	}

	public void StartBatch(string? batchFileName)
	{
		ProcessStartInfo startInfo = new()
		{
			FileName = "cmd.exe",
			Arguments = "/c \"" + batchFileName + "\""
		};
		// Uses the batch file's folder, falling back to the temp folder when no directory can be
		// taken from the path.
		startInfo.WorkingDirectory = Path.GetDirectoryName(batchFileName) ?? Path.GetTempPath();
		startInfo.CreateNoWindow = true;
		startInfo.UseShellExecute = false;
		startInfo.WindowStyle = ProcessWindowStyle.Hidden;

		using Process process =
			Process.Start(startInfo)
			?? throw new InvalidOperationException(
				PlantToolsResources.PB_ErrorStartBatchFileProcessFailed);

		// Blocks the calling thread until cmd and the batch file exit.
		process.WaitForExit();
	}
}
