/*
 * Static helpers that classify a project and find a name for it from files on disk. GetProjectType
 * looks for DocumentServer.slnk beside the project file and reports Cloud or Vault from the first
 * matching element tag. A missing, unreadable or unmatched file gives Normal. The name helpers
 * either read a ProjectName element or attribute from the project XML or fall back to the
 * containing folder's name.
 */
using FenroNor.PlantToolLogger;
using log4net;
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace PlantBatch.Services;

internal static class ProjectUtilities
{
    private static ILog Log => LogHelper.Log();

    /// <summary>
    /// Null or blank paths, read errors and files with neither marker all yield Normal; lines are
    /// read lazily and scanning stops at the first marker.
    /// </summary>
    public static ProjectType GetProjectType(string? projectPath)
    {
        if (string.IsNullOrWhiteSpace(projectPath))
            return ProjectType.Normal;

        try
        {
            var projectDir = Path.GetDirectoryName(projectPath);
            if (!string.IsNullOrEmpty(projectDir))
            {
                var slnkPath = Path.Combine(projectDir, "DocumentServer.slnk");

                if (File.Exists(slnkPath))
                {
                    var lines = File.ReadLines(slnkPath);
                    foreach (var l in lines)
                    {
                        // The tag must be followed by a space, so a line has to contain
                        // "<CloudDocumentService " itself to count.
                        if (l.Contains("<CloudDocumentService ", StringComparison.OrdinalIgnoreCase))
                            return ProjectType.Cloud;
                        if (l.Contains("<VaultDocumentServer ", StringComparison.OrdinalIgnoreCase))
                            return ProjectType.Vault;
                    }
                }
            }
        }
        catch
        {
            // Keep PlantBatch operational even when slnk cannot be read.
        }

        return ProjectType.Normal;
    }

    /// <summary>
    /// Prefers the folder name, so "C:\Plants\Unit1\Project.xml" gives "Unit1"; a path with no
    /// folder part gives the file name without its extension.
    /// </summary>
    public static string GetFallbackProjectName(string projectFile)
    {
        var projectDir = Path.GetDirectoryName(projectFile);
        if (!string.IsNullOrWhiteSpace(projectDir))
        {
            var folderName = Path.GetFileName(projectDir);
            if (!string.IsNullOrWhiteSpace(folderName))
                return folderName;
        }

        return Path.GetFileNameWithoutExtension(projectFile);
    }

    /// <summary>
    /// Returns the trimmed first non-blank ProjectName in document order, or null when the file is
    /// missing, cannot be parsed or has none.
    /// </summary>
    public static string? TryReadProjectName(string projectFile)
    {
        try
        {
            if (!File.Exists(projectFile))
            {
                Log.Warn($"Project file not found while reading name: {projectFile}");
                return null;
            }

            var xDoc = XDocument.Load(projectFile);
            // An element named ProjectName supplies its Value, which includes the text of any
            // nested elements; any other element is checked for a ProjectName attribute.
            var projectName = xDoc.Descendants()
                .Select(d =>
                    d.Name.LocalName.Equals("ProjectName", StringComparison.OrdinalIgnoreCase)
                        ? d.Value
                        : d.Attributes().FirstOrDefault(a => a.Name.LocalName.Equals("ProjectName", StringComparison.OrdinalIgnoreCase))?.Value)
                .FirstOrDefault(value => !string.IsNullOrWhiteSpace(value));

            return string.IsNullOrWhiteSpace(projectName) ? null : projectName.Trim();
        }
        catch (Exception exception)
        {
            Log.Error($"Failed to read project name from '{projectFile}'.", exception);
            return null;
        }
    }
}
