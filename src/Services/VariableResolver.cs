/*
 * Expands bracketed placeholders in batch-step text into concrete values and reports which
 * placeholders a configuration uses. ResolveProjectVariables drives the expansion in a fixed
 * order: date and time tokens first, then drawing tokens through ResolveDrawingVariables, then
 * [DrawingIndex], [StatusFile], project tokens, [DrawingCount] and [ScriptFile]. The predicate
 * methods scan step fields so callers can tell whether drawing paths, categories or a drawing
 * count are needed. Matching and replacement are ordinal and case-insensitive throughout, and no
 * instance state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlantBatch.Models;

namespace PlantBatch.Services;

public class VariableResolver
{
    /// <summary>
    /// Each name keeps its closing bracket, so "[FileName]" never matches inside "[FileNameExt]" or
    /// "[FileNameAll]", and substring checks stay unambiguous.
    /// </summary>
    public static readonly string[] DrawingVariables =
    [
        "[FilePathAndName]",
        "[FilePathAndNameExt]",
        "[FilePath]",
        "[FileName]",
        "[FileNameExt]",
        "[FilePathAndNameAll]",
        "[FilePathAndNameExtAll]",
        "[FilePathAll]",
        "[FileNameAll]",
        "[FileNameExtAll]"
    ];

    /// <summary>
    /// Drawing-derived variables that are safe to substitute into an in-memory
    /// Exec Script body. Deliberately narrower than <c>DrawingVariables</c>:
    /// the <c>...All</c> multi-drawing forms and <c>[ScriptFile]</c> are not
    /// included.
    /// </summary>
    public static readonly string[] ExecScriptDrawingVariables =
    [
        "[FilePathAndName]",
        "[FilePathAndNameExt]",
        "[FilePath]",
        "[FileName]",
        "[FileNameExt]"
    ];

    private static log4net.ILog Log => FenroNor.PlantToolLogger.LogHelper.Log();

    public bool ConfigurationUsesDrawingPaths(BatchConfiguration configuration)
    {
        // True when any of the five text fields of any step contains any drawing variable.
        return configuration.Steps.Any(step => DrawingVariables.Any(variable => StepUsesVariable(step, variable)));
    }

    public bool ConfigurationRequiresCategories(BatchConfiguration configuration)
    {
        // Unlike ConfigurationUsesDrawingPaths, this checks only Arguments, PreScript and
        // PostScript; drawing tokens in Executable or ExecScript do not count here.
        return configuration.Steps.Any(step => DrawingVariables.Any(variable =>
            ValueUsesVariable(step.Arguments, variable) ||
            ValueUsesVariable(step.PreScript, variable) ||
            ValueUsesVariable(step.PostScript, variable)));
    }

    public bool ConfigurationUsesDrawingCount(BatchConfiguration configuration)
    {
        // Uses the same five-field scan as drawing-path detection, but for the single
        // [DrawingCount] token.
        return configuration.Steps.Any(step => StepUsesVariable(step, "[DrawingCount]"));
    }

    public bool StepUsesVariable(BatchStep step, string variable)
    {
        // Null or whitespace fields are skipped, and the match ignores case, so "[filename]"
        // counts as a use of "[FileName]".
        return new[]
            {
                step.Executable,
                step.Arguments,
                step.PreScript,
                step.ExecScript,
                step.PostScript
            }
            .Any(value => !string.IsNullOrWhiteSpace(value) && value.Contains(variable, StringComparison.OrdinalIgnoreCase));
    }

    public bool ValueUsesVariable(string value, string variable)
    {
        return !string.IsNullOrWhiteSpace(value) && value.Contains(variable, StringComparison.OrdinalIgnoreCase);
    }

    public bool BatchNameUsesDrawingVariables(string batchName)
    {
        // Checks the batch name against the full list, including the ...All forms.
        return !string.IsNullOrWhiteSpace(batchName) &&
               DrawingVariables.Any(variable => batchName.Contains(variable, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// True if the exec-script body references any drawing variable whose
    /// substitution makes sense in an in-memory inline script.
    /// </summary>
    public bool ExecScriptUsesDrawingVariables(string? execScript)
    {
        return !string.IsNullOrWhiteSpace(execScript) &&
               ExecScriptDrawingVariables.Any(variable => execScript.Contains(variable, StringComparison.OrdinalIgnoreCase));
    }

    public bool StepUsesExecutionDrawingVariables(BatchStep step)
    {
        // Only Executable and Arguments are inspected, and only against the five single-drawing
        // forms.
        string[] values =
        {
            step.Executable,
            step.Arguments
        };

        return values.Any(value =>
            !string.IsNullOrWhiteSpace(value) &&
            ExecScriptDrawingVariables.Any(variable => value.Contains(variable, StringComparison.OrdinalIgnoreCase)));
    }

    public string ResolveProjectVariables(
        string arguments,
        string projectFile,
        List<string> selectedDrawingPaths,
        string? drawingPath = null,
        string? scriptFilePath = null,
        bool normalizePathSeparatorsForScript = false,
        string? statusFilePath = null)
    {
        // Empty or whitespace-only input comes back as an empty string, not as the original text.
        if (string.IsNullOrWhiteSpace(arguments))
        {
            return string.Empty;
        }

        // Separators are converted only when the flag is set and a script path is present; the
        // flag alone has no effect.
        var scriptMode = normalizePathSeparatorsForScript && !string.IsNullOrWhiteSpace(scriptFilePath);
        var resolved = ResolveDateAndTimeVariables(arguments);
        resolved = ResolveDrawingVariables(resolved, selectedDrawingPaths, drawingPath, scriptMode);
        // One-based index into the full selection. With paths [a, b, c] and drawingPath b, IndexOf
        // gives 1, so the result is 2. A path not in the list gives -1 + 1 = 0, which Max lifts to
        // 1, and a null path also gives 1.
        var drawingIndex = drawingPath is null
            ? 1
            : Math.Max(1, selectedDrawingPaths.IndexOf(drawingPath) + 1);
        resolved = resolved.Replace("[DrawingIndex]", drawingIndex.ToString(System.Globalization.CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);

        // With no status path, [StatusFile] stays in the text unreplaced.
        if (!string.IsNullOrWhiteSpace(statusFilePath))
        {
            var normalizedStatusPath = scriptMode ? NormalizePathSeparators(statusFilePath) : statusFilePath;
            resolved = resolved.Replace("[StatusFile]", normalizedStatusPath, StringComparison.OrdinalIgnoreCase);
        }

        // Without a project file, the project tokens, [DrawingCount] and [ScriptFile] are all left
        // as literal text.
        if (string.IsNullOrWhiteSpace(projectFile))
        {
            return resolved;
        }

        var projectPath = Path.GetDirectoryName(projectFile) ?? string.Empty;
        // The name read from the project file is preferred; otherwise the file name without its
        // extension is used.
        var projectName = ProjectUtilities.TryReadProjectName(projectFile) ?? Path.GetFileNameWithoutExtension(projectFile);

        if (scriptMode)
        {
            projectFile = NormalizePathSeparators(projectFile);
            projectPath = NormalizePathSeparators(projectPath);
            // scriptMode already guarantees scriptFilePath is non-empty here.
            scriptFilePath = NormalizePathSeparators(scriptFilePath);
        }

        var withProjectPaths = resolved.Replace("[ProjectPathAndName]", projectFile, StringComparison.OrdinalIgnoreCase);
        withProjectPaths = withProjectPaths.Replace("[ProjectPath]", projectPath, StringComparison.OrdinalIgnoreCase);
        withProjectPaths = withProjectPaths.Replace("[ProjectName]", projectName, StringComparison.OrdinalIgnoreCase);
        // Counts the whole selection, even when the call is for a single drawing.
        withProjectPaths = withProjectPaths.Replace("[DrawingCount]", selectedDrawingPaths.Count.ToString(System.Globalization.CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase);

        if (!string.IsNullOrWhiteSpace(scriptFilePath))
        {
            withProjectPaths = withProjectPaths.Replace("[ScriptFile]", scriptFilePath, StringComparison.OrdinalIgnoreCase);
        }

        return withProjectPaths;
    }

    public string ResolveDrawingVariables(
        string value,
        List<string> selectedDrawingPaths,
        string? drawingPath,
        bool convertPathSeparatorsForScript)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // Returns the input unchanged when no drawing token is present, which avoids building the
        // table below.
        var hasAllVariable = DrawingVariables.Any(variable => value.Contains(variable, StringComparison.OrdinalIgnoreCase));
        if (!hasAllVariable)
        {
            return value;
        }

        // A per-drawing call sees only its own path; otherwise the whole selection is used. An
        // empty selection leaves the tokens untouched.
        var drawingPaths = drawingPath is null ? selectedDrawingPaths : [drawingPath];
        if (!drawingPaths.Any())
        {
            return value;
        }

        var firstDrawingPath = drawingPaths[0];

        // Single forms take the first path, and ...All forms join every path with commas. For
        // C:\d\a.dwg and C:\d\b.dwg, [FileName] gives "a" and [FileNameAll] gives "a,b".
        var replacements = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            ["[FilePathAndName]"] = GetPathAndNameWithoutExtension(firstDrawingPath),
            ["[FilePathAndNameExt]"] = firstDrawingPath,
            ["[FilePath]"] = Path.GetDirectoryName(firstDrawingPath) ?? string.Empty,
            ["[FileName]"] = Path.GetFileNameWithoutExtension(firstDrawingPath),
            ["[FileNameExt]"] = Path.GetFileName(firstDrawingPath),
            ["[FilePathAndNameAll]"] = string.Join(",", drawingPaths.Select(GetPathAndNameWithoutExtension)),
            ["[FilePathAndNameExtAll]"] = string.Join(",", drawingPaths),
            ["[FilePathAll]"] = string.Join(",", drawingPaths.Select(path => Path.GetDirectoryName(path) ?? string.Empty)),
            ["[FileNameAll]"] = string.Join(",", drawingPaths.Select(Path.GetFileNameWithoutExtension)),
            ["[FileNameExtAll]"] = string.Join(",", drawingPaths.Select(Path.GetFileName))
        };

        if (convertPathSeparatorsForScript)
        {
            // Every value, including the comma-joined lists, gets forward slashes.
            replacements = replacements.ToDictionary(
                pair => pair.Key,
                pair => NormalizePathSeparators(pair.Value),
                StringComparer.OrdinalIgnoreCase);
        }

        // Only keys present in the original value are applied, and each Replace covers every
        // occurrence of its key.
        return replacements
            .Where(replacement => value.Contains(replacement.Key, StringComparison.OrdinalIgnoreCase))
            .Aggregate(value, (current, replacement) => current.Replace(replacement.Key, replacement.Value, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// "C:\d\a.dwg" becomes "C:\d\a", while a bare "a.dwg" has no directory and becomes "a".
    /// </summary>
    public static string GetPathAndNameWithoutExtension(string path)
    {
        var directory = Path.GetDirectoryName(path);
        var fileName = Path.GetFileNameWithoutExtension(path);
        return !string.IsNullOrEmpty(directory) ? Path.Combine(directory, fileName) : fileName;
    }

    public static string NormalizePathSeparators(string value)
    {
        // Only backslashes change; no other path normalization is done.
        return value.Replace("\\", "/");
    }

    public static string ResolveDateAndTimeVariables(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return string.Empty;
        }

        // A single timestamp is captured, so every date and time token in one string shows the
        // same instant.
        var now = DateTime.Now;
        // Matches [D:format] or [T:format] with an uppercase D or T, because the regex has no
        // IgnoreCase option; the format runs up to the first "]". Output follows the current
        // culture.
        return System.Text.RegularExpressions.Regex.Replace(
            value,
            @"\[(?<type>[DT]):(?<format>[^\]]+)\]",
            match =>
            {
                var type = match.Groups["type"].Value;
                var format = match.Groups["format"].Value;
                // Any type other than D is treated as a time token.
                return string.Equals(type, "D", StringComparison.OrdinalIgnoreCase)
                    ? now.ToString(ConvertDateFormat(format))
                    : now.ToString(ConvertTimeFormat(format));
            },
            System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    }

    public static string ConvertDateFormat(string format)
    {
        // Maps uppercase tokens to .NET specifiers; for example, "YYYY-MM-DD" becomes
        // "yyyy-MM-dd". The longer alternatives come first so YYYY is not split into two YY
        // tokens. Lowercase text does not match and passes through as raw .NET specifiers.
        return System.Text.RegularExpressions.Regex.Replace(
            format,
            @"(YYYY|YY|MMMM|MM|DD)",
            match => match.Value.ToUpperInvariant() switch
            {
                "YYYY" => "yyyy",
                "YY" => "yy",
                "MMMM" => "MMMM",
                "MM" => "MM",
                "DD" => "dd",
                _ => match.Value
            },
            System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    }

    public static string ConvertTimeFormat(string format)
    {
        // In a time format, MM means minutes, so "HH:MM:SS" becomes "HH:mm:ss".
        return System.Text.RegularExpressions.Regex.Replace(
            format,
            @"(HH|MM|SS)",
            match => match.Value.ToUpperInvariant() switch
            {
                "HH" => "HH",
                "MM" => "mm",
                "SS" => "ss",
                _ => match.Value
            },
            System.Text.RegularExpressions.RegexOptions.CultureInvariant);
    }
}
