/*
 * Turns a batch configuration into a temporary .bat file and runs it. PrepareBatchFile walks the
 * steps in order, and each step contributes command lines. AutoCAD steps that reference
 * [ScriptFile] also get an AutoCAD .scr written into the project folder, and the path of the first
 * such script is returned through the out parameter. For non-AutoCAD steps, the resolved PreScript
 * and PostScript texts surround the command lines in the .bat. For AutoCAD steps those texts go
 * only into the script, when one is written. RunBatchFile clears the last-opened-project registry
 * entry for each step executable and picks a hidden or normal launcher. It can also start the
 * watchdog and the dialog dismisser, which are disposed when the launcher returns. All placeholder
 * substitution is delegated to VariableResolver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenroNor.PlantToolsCommon;
using PlantBatch.Models;
using static FenroNor.PlantToolResources.Resources.PlantToolsResources;

namespace PlantBatch.Services;

public class BatchExecutionService
{
    /// <summary>
    /// Performs every placeholder substitution and answers which variables a step uses. All the
    /// builder methods share it.
    /// </summary>
    private readonly VariableResolver _variableResolver;
    private static log4net.ILog Log => FenroNor.PlantToolLogger.LogHelper.Log();

    public BatchExecutionService(VariableResolver variableResolver)
    {
        _variableResolver = variableResolver;
    }

    public string PrepareBatchFile(
        BatchConfiguration configuration,
        string projectPath,
        List<string> selectedDrawingPaths)
    {
        // Same as the overload below, but the path of the first written script is discarded.
        return PrepareBatchFile(configuration, projectPath, selectedDrawingPaths, out _);
    }

    public string PrepareBatchFile(
        BatchConfiguration configuration,
        string projectPath,
        List<string> selectedDrawingPaths,
        out string scriptFilePath)
    {
        var tempPath = Path.GetTempPath();
        var now = DateTime.Now;
        // The name is built from the sanitised configuration name plus the local date and time to
        // the second. Two runs within the same second get the same name, and WriteAllLines
        // overwrites the earlier file.
        var tempBatchFileName = Path.Combine(
            tempPath,
            $"{GetSafeFileName(configuration.Name)} - {now:yyyyMMdd} - {now:HHmmss}.bat");

        // Used here only to classify executables as AutoCAD or not; nothing is launched with it.
        var launcherHelper = new AutoCADLauncherNormalMode();
        var statusFilePath = ResolveStatusFilePath(projectPath);
        var batchLines = new List<string>();
        // Stays null unless some step writes a script.
        scriptFilePath = null;
        // Pre-incremented in the loop, so steps are numbered from 1. The number only names scripts
        // after the first one.
        var stepNumber = 0;

        foreach (var step in configuration.Steps)
        {
            batchLines.AddRange(BuildBatchLines(step, ++stepNumber, projectPath, selectedDrawingPaths, launcherHelper, statusFilePath, ref scriptFilePath));
            Log.Info($"Added batch step '{step.Description}' to bat file.");
        }

        // The returned path is what RunBatchFile and DeleteBatchFile take.
        File.WriteAllLines(tempBatchFileName, batchLines);
        return tempBatchFileName;
    }

    /// <summary>
    /// Resolves where the tracker writes PlantBatchStatus.txt for a given project: the project folder when
    /// known, otherwise the fixed work directory the watchdog always uses.
    /// </summary>
    public static string ResolveStatusFilePath(string projectPath)
    {
        // Example: "D:\Proj\Project.xml" gives "D:\Proj\PlantBatchStatus.txt". A blank path skips
        // GetDirectoryName and uses the watchdog work directory instead.
        var projectFolder = string.IsNullOrWhiteSpace(projectPath) ? null : Path.GetDirectoryName(projectPath);
        return !string.IsNullOrEmpty(projectFolder)
            ? Path.Combine(projectFolder, BatchWatchdog.StatusFileName)
            : Path.Combine(BatchWatchdog.WorkDirectory, BatchWatchdog.StatusFileName);
    }

    public void RunBatchFile(string batchFileName, BatchConfiguration configuration, string projectPath)
    {
        var helperLauncher = new AutoCADLauncherNormalMode();
        // One launcher runs the whole .bat, so a single hidden AutoCAD step switches the entire
        // batch to the stealth launcher.
        var anyAutoCADStepRunsHidden = configuration.Steps.Any(s =>
            s.RunInHiddenMode && helperLauncher.IsAutoCADExecutable(s.Executable));

        // Clear lastOpenedProject for any configured AutoCAD executables before launching.
        // This prevents Civil 3D WorkSpace plugin from overriding /p argument with a stale project.
        foreach (var step in configuration.Steps.Where(s => !string.IsNullOrWhiteSpace(s.Executable)))
        {
            // Passed along with the executable so the registry clear can use the /language value
            // from the step's arguments. The value is null when the arguments contain none.
            var language = GetLanguageFromArguments(step.Arguments);
            AutoCADRegistryUtil.ClearLastOpenedProject(step.Executable, language);
        }

        IAutoCADLauncher launcher = anyAutoCADStepRunsHidden
            ? new AutoCADLauncherStealthMode()
            : new AutoCADLauncherNormalMode();

        BatchWatchdog watchdog = null;
        // When the project folder is known, the counter file path is placed in it. Otherwise null
        // makes BatchWatchdog.Start fall back to its work directory.
        if (configuration.KillExecutableWithDelay)
        {
            string projectFolder = null;
            if (!string.IsNullOrWhiteSpace(projectPath))
            {
                var dir = Path.GetDirectoryName(projectPath);
                if (!string.IsNullOrEmpty(dir))
                    projectFolder = Path.Combine(dir, BatchWatchdog.CounterFileName);
            }
            watchdog = new BatchWatchdog();
            // A failed start is logged and the helper is discarded; the batch still runs, just
            // without the watchdog.
            try { watchdog.Start(configuration.KillDelaySeconds, projectFolder); }
            catch (Exception ex) { Log.Warn("Could not start batch watchdog: " + ex.Message, ex); watchdog.Dispose(); watchdog = null; }
        }

        VaultDialogDismisser dialogDismisser = null;
        if (configuration.DismissVaultUndoCheckoutDialog)
        {
            dialogDismisser = new VaultDialogDismisser();
            // Same handling as the watchdog: a failed enable is logged, and the batch runs without
            // the dismisser.
            try { dialogDismisser.Enable(); }
            catch (Exception ex) { Log.Warn("Could not enable Vault dialog dismisser: " + ex.Message, ex); dialogDismisser.Dispose(); dialogDismisser = null; }
        }

        try
        {
            // The finally block ties the lifetime of the watchdog and the dismisser to this call.
            // They stop as soon as StartBatch returns or throws.
            launcher.StartBatch(batchFileName);
        }
        finally
        {
            dialogDismisser?.Dispose();
            watchdog?.Dispose();
            // Either launcher type may or may not implement IDisposable, so this is checked at run
            // time.
            if (launcher is IDisposable disposableLauncher)
                disposableLauncher.Dispose();
        }
    }

    public void DeleteBatchFile(string batchFileName)
    {
        // A file that is already gone is ignored rather than treated as an error.
        if (File.Exists(batchFileName))
        {
            File.Delete(batchFileName);
        }
    }

    public string GetSafeFileName(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return PB_DefaultBatchFileName;
        }

        var invalidCharacters = Path.GetInvalidFileNameChars();
        // The name is split on invalid characters, empty pieces are dropped, and the rest are
        // joined with "_". For example, "a/b:c" gives "a_b_c" and "a//b" gives "a_b". A name made
        // only of invalid characters falls back to the default name.
        var safeName = string.Join("_", name.Split(invalidCharacters, StringSplitOptions.RemoveEmptyEntries));
        return string.IsNullOrWhiteSpace(safeName) ? PB_DefaultBatchFileName : safeName;
    }

    private IEnumerable<string> BuildBatchLines(
        BatchStep step,
        int stepNumber,
        string projectPath,
        List<string> selectedDrawingPaths,
        IAutoCADLauncher launcherHelper,
        string statusFilePath,
        ref string firstScriptFilePath)
    {
        var isAutoCADCommand = launcherHelper.IsAutoCADExecutable(step.Executable);

        // Exec-scripted AutoCAD steps only need the called .scr when [ScriptFile] is referenced.
        // Each such step gets a script of its own; the first keeps PlantBatch.scr.
        var scriptFilePath = isAutoCADCommand
            && _variableResolver.StepUsesVariable(step, "[ScriptFile]")
            ? CreateScript(step, firstScriptFilePath == null ? "PlantBatch.scr" : $"PlantBatch{stepNumber}.scr", projectPath, selectedDrawingPaths, statusFilePath)
            : null;

        if (firstScriptFilePath == null && !string.IsNullOrWhiteSpace(scriptFilePath))
        {
            firstScriptFilePath = scriptFilePath;
        }

        var executionLines = BuildExecutionLines(step, scriptFilePath, projectPath, selectedDrawingPaths, statusFilePath)
            .ToList();

        // AutoCAD steps return only their command lines. Their Pre/Post texts appear only inside
        // the script, so they are dropped when no script was written.
        if (isAutoCADCommand)
        {
            return executionLines;
        }

        var lines = new List<string>();
        // The pre lines go before the command lines and the post lines after. Both are resolved
        // with no drawing, no script path and the false flag, unlike the true passed when building
        // a .scr.
        AppendIfNotEmpty(lines, _variableResolver.ResolveProjectVariables(step.PreScript, projectPath, selectedDrawingPaths, null, null, false, statusFilePath));
        lines.AddRange(executionLines);
        AppendIfNotEmpty(lines, _variableResolver.ResolveProjectVariables(step.PostScript, projectPath, selectedDrawingPaths, null, null, false, statusFilePath));
        return lines;
    }

    private string CreateScript(BatchStep step, string scriptFileName, string projectPath, List<string> selectedDrawingPaths, string statusFilePath)
    {
        // Scripts live beside the project file, so a project path is required. Throwing here
        // aborts PrepareBatchFile before the .bat is written.
        if (string.IsNullOrWhiteSpace(projectPath))
        {
            throw new InvalidOperationException(PB_ErrorProjectRequiredForScript);
        }

        var directoryName = Path.GetDirectoryName(projectPath);
        if (string.IsNullOrWhiteSpace(directoryName))
        {
            throw new InvalidOperationException(PB_ErrorProjectFolderUnavailableForScript);
        }

        var scriptFilePath = Path.Combine(directoryName, scriptFileName);
        var lines = BuildAutoCadScriptLines(step, scriptFilePath, projectPath, selectedDrawingPaths, statusFilePath).ToList();

        // Overwrites any script of the same name left by an earlier run.
        File.WriteAllLines(scriptFilePath, lines);
        return scriptFilePath;
    }

    private IEnumerable<string> BuildAutoCadScriptLines(
        BatchStep step,
        string scriptFilePath,
        string projectPath,
        List<string> selectedDrawingPaths,
        string statusFilePath)
    {
        var lines = new List<string>();
        AppendIfNotEmpty(lines, _variableResolver.ResolveProjectVariables(step.PreScript, projectPath, selectedDrawingPaths, null, scriptFilePath, true, statusFilePath));

        // With project-level exec-script separation, each drawing source generates its own AutoCAD
        // script invocation in the flow-control file. Keep this script non-drawing-scoped in that case.
        var usesDrawingScopedScript = _variableResolver.ExecScriptUsesDrawingVariables(step.ExecScript);
        // An empty ExecScript adds nothing, but the pre and post texts are still written.
        if (!string.IsNullOrWhiteSpace(step.ExecScript))
        {
            if (usesDrawingScopedScript)
            {
                // The ExecScript is repeated once per drawing, each copy resolved with that
                // drawing's path. Example: three selected drawings give three copies. An empty
                // selection adds no exec lines at all.
                foreach (var drawingPath in selectedDrawingPaths)
                {
                    AppendIfNotEmpty(lines, _variableResolver.ResolveProjectVariables(step.ExecScript, projectPath, selectedDrawingPaths, drawingPath, scriptFilePath, true, statusFilePath));
                }
            }
            else
            {
                AppendIfNotEmpty(lines, _variableResolver.ResolveProjectVariables(step.ExecScript, projectPath, selectedDrawingPaths, null, scriptFilePath, true, statusFilePath));
            }
        }

        AppendIfNotEmpty(lines, _variableResolver.ResolveProjectVariables(step.PostScript, projectPath, selectedDrawingPaths, null, scriptFilePath, true, statusFilePath));

        return lines;
    }

    private IEnumerable<string> BuildExecutionLines(
        BatchStep step,
        string scriptFilePath,
        string projectPath,
        List<string> selectedDrawingPaths,
        string statusFilePath)
    {
        // Run the command once per drawing when either the step's "Execute separately" checkbox is
        // ticked (deals with a single drawing per run) or the Arguments use a drawing variable
        // (deals with selected drawings on an existing command line).
        if ((step.ExecuteSeparately || _variableResolver.StepUsesExecutionDrawingVariables(step)) && selectedDrawingPaths.Any())
        {
            // Example: with ExecuteSeparately set and three drawings, three lines are produced,
            // each with its own drawingPath. An empty selection falls through to the single line
            // below, even when the flag is set.
            return selectedDrawingPaths.Select(path =>
                BuildExecutionLine(step, path, scriptFilePath, projectPath, selectedDrawingPaths, statusFilePath));
        }

        // drawingPath is null here, but the arguments can still refer to the whole selection
        // through selectedDrawingPaths.
        return new[]
        {
            BuildExecutionLine(step, null, scriptFilePath, projectPath, selectedDrawingPaths, statusFilePath)
        };
    }

    private string BuildExecutionLine(
        BatchStep step,
        string drawingPath,
        string scriptFilePath,
        string projectPath,
        List<string> selectedDrawingPaths,
        string statusFilePath)
    {
        // Quoted so that an executable path containing spaces runs as a single command token.
        var executable = QuoteIfNeeded(step.Executable);
        var resolvedArguments = _variableResolver.ResolveProjectVariables(step.Arguments, projectPath, selectedDrawingPaths, drawingPath, scriptFilePath, false, statusFilePath);

        // Omitting the separator when there are no arguments avoids a trailing space.
        if (!string.IsNullOrWhiteSpace(resolvedArguments))
        {
            return $"{executable} {resolvedArguments}";
        }

        return executable;
    }

    private static void AppendIfNotEmpty(List<string> lines, string script)
    {
        if (string.IsNullOrWhiteSpace(script))
        {
            return;
        }

        // Handles both CRLF and LF text. Whitespace-only lines are dropped, so blank lines in a
        // step's text never reach the .bat or the .scr.
        lines.AddRange(script.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
            .Where(line => !string.IsNullOrWhiteSpace(line)));
    }

    private static string QuoteIfNeeded(string executable)
    {
        if (string.IsNullOrWhiteSpace(executable))
        {
            return executable;
        }

        var trimmed = executable.Trim();
        // The Length > 1 check stops a lone '"' from counting as already quoted; it is wrapped
        // instead. Surrounding whitespace is trimmed in both cases.
        if (trimmed.Length > 1 && trimmed.StartsWith("\"") && trimmed.EndsWith("\""))
        {
            return trimmed;
        }

        return $"\"{trimmed}\"";
    }

    /// <summary>
    /// Extracts the '/language' argument from a command line string.
    /// </summary>
    /// <param name="arguments">The arguments string (e.g. '/p &quot;project&quot; /language &quot;enu&quot;').</param>
    /// <returns>The language code (e.g. 'enu') or null if not found.</returns>
    private static string GetLanguageFromArguments(string arguments)
    {
        if (string.IsNullOrWhiteSpace(arguments))
            return null;

        try
        {
            // Simple split by spaces; '/language' is expected as a plain token followed by its value.
            var parts = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // Stops one token early, so a trailing "/language" with no value yields null. Quotes
            // are kept: '/language "enu"' returns "\"enu\"" with the quote characters included.
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (parts[i].Equals("/language", StringComparison.OrdinalIgnoreCase))
                {
                    return parts[i + 1];
                }
            }
        }
        catch (Exception ex)
        {
            Log.Warn($"Failed to parse language from arguments: {arguments}", ex);
        }

        return null;
    }
}
