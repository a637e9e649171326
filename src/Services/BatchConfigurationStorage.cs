/*
 * Reads and writes the batch configuration list and one global flag, NoCompletionDialog, as an XML
 * file. ResolveConfigurationPath picks the file once and caches it: a copy beside the running
 * executable takes precedence over the machine-wide default. Loading accepts two layouts: an
 * Options root that carries the flag and wraps BatchConfigurations, or a bare BatchConfigurations
 * root. Saving writes the wrapped layout only when the flag is true. Because loading sets the
 * static flag and saving reads it, a caller should set NoCompletionDialog before
 * SaveConfigurations. Each save first copies the previous file to a .bak file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using PlantBatch.Models;

namespace PlantBatch.Services;

public static class BatchConfigurationStorage
{
    /// <summary>
    /// Cached result of ResolveConfigurationPath. It is reused only while the file it names still
    /// exists, so a deleted file triggers a fresh search.
    /// </summary>
    private static string _resolvedConfigurationPath;
    private static log4net.ILog Log => FenroNor.PlantToolLogger.LogHelper.Log();

    /// <summary>
    /// Default location under the machine-wide application data folder. It is used when no
    /// configuration file sits beside the executable.
    /// </summary>
    public static string ConfigurationPath { get; } = System.IO.Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
        "FenroNor", "PlantTools", "PlantExpressTools", "PlantBatchConfigurations.xml");

    /// <summary>
    /// Persisted as an attribute on the Options root. LoadConfigurations sets it and
    /// SaveConfigurations decides the output layout from it.
    /// </summary>
    public static bool NoCompletionDialog { get; set; }

    public static List<BatchConfiguration> LoadConfigurations()
    {
        var configurationPath = ResolveConfigurationPath();

        if (!System.IO.File.Exists(configurationPath))
        {
            Log.Info($"Batch configuration file not found at '{configurationPath}'. Starting with empty configurations.");
            // Reset so that a value from an earlier load does not carry over when the file has
            // disappeared.
            NoCompletionDialog = false;
            return new List<BatchConfiguration>();
        }

        Log.Info($"Loading batch configurations from '{configurationPath}'.");

        var document = XDocument.Load(configurationPath);
        // Only a root named exactly "Options" (case-sensitive) counts as the wrapper; any other
        // root leaves the flag unread.
        var optionsElement = string.Equals(document.Root?.Name.LocalName, "Options", StringComparison.Ordinal)
            ? document.Root
            : null;

        // Falls back to a root-level BatchConfigurations element, which is the layout written when
        // the flag is false.
        var listElement = optionsElement?.Element("BatchConfigurations")
            ?? document.Element("BatchConfigurations");

        // XElement/XAttribute write booleans as lowercase "true", while bool.TrueString is "True",
        // so the comparison must ignore case. A missing attribute or any other text yields false.
        NoCompletionDialog = string.Equals(
            optionsElement?.Attribute("NoCompletionDialog")?.Value,
            bool.TrueString,
            StringComparison.OrdinalIgnoreCase);

        // The flag has already been set at this point, so a file with an Options root but no list
        // still keeps its flag.
        if (listElement == null)
        {
            Log.Warn($"Batch configuration file '{configurationPath}' missing BatchConfigurations element.");
            return new List<BatchConfiguration>();
        }

        // Missing elements fall back to defaults: false for the booleans, 10 for KillDelaySeconds,
        // true for RunInHiddenMode, and empty strings for text. An element that is present but
        // holds non-boolean or non-integer text makes its cast throw, which aborts the whole load.
        var configurations = listElement.Elements("BatchConfiguration").Select(c => new BatchConfiguration
        {
            Name = (string)c.Attribute("Name") ?? string.Empty,
            RemoveBatchFile = (bool?)c.Element("RemoveBatchFile") ?? false,
            KillExecutableWithDelay = (bool?)c.Element("KillExecutableWithDelay") ?? false,
            KillDelaySeconds = (int?)c.Element("KillDelaySeconds") ?? 10,
            DismissVaultUndoCheckoutDialog = (bool?)c.Element("DismissVaultUndoCheckoutDialog") ?? false,
            ShowDialogBeforeExecutingScript = (bool?)c.Element("ShowDialogBeforeExecutingScript") ?? false,
            Steps = c.Elements("BatchStep").Select(step => new BatchStep
            {
                Description = step.Element("Description")?.Value ?? string.Empty,
                Executable = step.Element("Executable")?.Value ?? string.Empty,
                Arguments = step.Element("Arguments")?.Value ?? string.Empty,
                ExecuteSeparately = (bool?)step.Element("ExecuteSeparately") ?? false,
                PreScript = step.Element("PreScript")?.Value ?? string.Empty,
                ExecScript = step.Element("ExecScript")?.Value ?? string.Empty,
                PostScript = step.Element("PostScript")?.Value ?? string.Empty,
                RunInHiddenMode = (bool?)step.Element("RunInHiddenMode") ?? true
            }).ToList()
        }).ToList();

        Log.Info($"Loaded {configurations.Count} batch configuration(s). NoCompletionDialog={NoCompletionDialog}.");
        return configurations;
    }

    public static void SaveConfigurations(IEnumerable<BatchConfiguration> configurations)
    {
        var configurationPath = ResolveConfigurationPath();
        // Materialised once so that the logged count and the written elements come from the same
        // snapshot.
        var configList = configurations.ToList();

        EnsureDirectory(configurationPath);
        // Runs before the overwrite, so the .bak file always holds the previous save; only one
        // generation is kept.
        CreateBackup(configurationPath);

        Log.Info($"Saving {configList.Count} batch configuration(s) to '{configurationPath}'. NoCompletionDialog={NoCompletionDialog}.");

        // Element names mirror those read by LoadConfigurations, so a save followed by a load
        // round-trips. A null Name is rejected by XAttribute.
        var configurationElements = configList.Select(c => new XElement("BatchConfiguration",
            new XAttribute("Name", c.Name),
            new XElement("RemoveBatchFile", c.RemoveBatchFile),
            new XElement("KillExecutableWithDelay", c.KillExecutableWithDelay),
            new XElement("KillDelaySeconds", c.KillDelaySeconds),
            new XElement("DismissVaultUndoCheckoutDialog", c.DismissVaultUndoCheckoutDialog),
            new XElement("ShowDialogBeforeExecutingScript", c.ShowDialogBeforeExecutingScript),
            c.Steps.Select(step => new XElement("BatchStep",
                new XElement("Description", step.Description),
                new XElement("Executable", step.Executable),
                new XElement("Arguments", step.Arguments),
                new XElement("ExecuteSeparately", step.ExecuteSeparately),
                new XElement("PreScript", step.PreScript),
                new XElement("ExecScript", step.ExecScript),
                new XElement("PostScript", step.PostScript),
                new XElement("RunInHiddenMode", step.RunInHiddenMode))))).ToList();

        var listElement = new XElement("BatchConfigurations", configurationElements);
        XDocument document;
        // With the flag false, the bare list is written and later loads back with
        // NoCompletionDialog false.
        if (NoCompletionDialog)
        {
            document = new XDocument(new XElement("Options",
                new XAttribute("NoCompletionDialog", true),
                listElement));
        }
        else
        {
            document = new XDocument(listElement);
        }
        document.Save(configurationPath);
    }

    private static string ResolveConfigurationPath()
    {
        if (!string.IsNullOrEmpty(_resolvedConfigurationPath) && System.IO.File.Exists(_resolvedConfigurationPath))
        {
            return _resolvedConfigurationPath;
        }

        string defaultPath = ConfigurationPath;
        var candidates = new[]
        {
            System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlantBatchConfigurations.xml"),
            defaultPath
        };

        // If neither candidate exists, Last() returns the default path. The first save then
        // creates that file, and its folders, through EnsureDirectory.
        _resolvedConfigurationPath = candidates.FirstOrDefault(System.IO.File.Exists)
            ?? candidates.Last();

        Log.Info($"Resolved batch configuration path to '{_resolvedConfigurationPath}'.");
        return _resolvedConfigurationPath;
    }

    private static void EnsureDirectory(string configurationPath)
    {
        var directory = System.IO.Path.GetDirectoryName(configurationPath);
        // GetDirectoryName returns null or empty for a root or bare file name, and in that case
        // nothing is created.
        if (!string.IsNullOrEmpty(directory) && !System.IO.Directory.Exists(directory))
        {
            System.IO.Directory.CreateDirectory(directory);
        }
    }

    private static void CreateBackup(string configurationPath)
    {
        // A first save has no earlier file to back up.
        if (!System.IO.File.Exists(configurationPath))
        {
            return;
        }

        var backupPath = configurationPath + ".bak";
        System.IO.File.Copy(configurationPath, backupPath, true);
        Log.Info($"Created batch configuration backup at '{backupPath}'.");
    }
}
