/*
 * Holds parsed command line values and checks them in one pass through ValidateAndNormalize, which
 * appends readable messages to a caller-supplied list instead of throwing. That pass gathers every
 * missing required switch and rejects unknown categories. It then resolves the project name and
 * folder, expands placeholders in drawing paths for the Normal platform, and checks that each
 * drawing's folder names match a requested category. ProjectNameResolved and ProjectPathResolved
 * are filled only by that call. Categories are detected from path segments, not from file
 * contents.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FenroNor.PlantToolResources.Resources;
using FenroNor.PlantToolLogger;
using PlantBatch.Services;

namespace PlantBatch.Models
{
    /// <summary>
    /// Unknown is the zero value, so an options object whose platform was never set fails
    /// validation with /PLATFORM listed as missing.
    /// </summary>
    internal enum PlatformType
    {
        Unknown,
        Normal,
        Acc,
        Vault
    }

    internal sealed class CommandLineOptions
    {
        /// <summary>
        /// Case-insensitive, so "iso" or "Pid" pass validation; these four names are also the only
        /// values DetectCategoryFromDrawing returns.
        /// </summary>
        private static readonly HashSet<string> AllowedCategories = new(StringComparer.OrdinalIgnoreCase)
        {
            "PID",
            "3D",
            "ORTHO",
            "ISO"
        };

        private static log4net.ILog Log => LogHelper.Log();

        public PlatformType Platform { get; set; }

        public string AccHub { get; set; }

        public string AccProject { get; set; }

        public string Vault { get; set; }

        public string Project { get; set; }

        public string Config { get; set; }

        public bool Hidden { get; set; }

        public bool NoMessages { get; set; }

        public bool CloseAfterExecution { get; set; }

        public bool Help { get; set; }

        public HashSet<string> Categories { get; } = new(StringComparer.OrdinalIgnoreCase);

        public List<string> Dwgs { get; set; } = new();

        public string ProjectNameResolved { get; private set; }

        public string ProjectPathResolved { get; private set; }

        /// <summary>
        /// Appends to errors and never clears it, so entries the caller already added count toward
        /// the final warning. Missing-argument problems do not stop the run, but an invalid
        /// category returns before project resolution and drawing checks.
        /// </summary>
        public void ValidateAndNormalize(List<string> errors)
        {
            if (Help)
            {
                Log.Info("Help flag provided; skipping command line validation.");
                return;
            }

            Log.Info(
                $"Validating command line options. Platform={Platform}, Project='{Project}', Config='{Config}'.");

            var missing = new List<string>();

            if (Platform == PlatformType.Unknown)
            {
                missing.Add("/PLATFORM");
            }

            if (string.IsNullOrWhiteSpace(Project))
            {
                missing.Add("/PROJECT");
            }

            if (string.IsNullOrWhiteSpace(Config))
            {
                missing.Add("/CONFIG");
            }

            if (Platform == PlatformType.Acc)
            {
                if (string.IsNullOrWhiteSpace(AccHub))
                {
                    missing.Add("/ACCHUB");
                }

                if (string.IsNullOrWhiteSpace(AccProject))
                {
                    missing.Add("/ACCPROJECT");
                }
            }

            if (Platform == PlatformType.Vault && string.IsNullOrWhiteSpace(Vault))
            {
                missing.Add("/VAULT");
            }

            // Drawings given without any category are reported as a missing /CATEGORIES switch,
            // because the later drawing check would otherwise be skipped.
            if (Dwgs.Any() && !Categories.Any())
            {
                missing.Add("/CATEGORIES");
            }

            // One missing switch uses the singular message; several are joined, for example as
            // "/PROJECT, /CONFIG", into the plural one.
            if (missing.Count == 1)
            {
                errors.Add(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineMissingArgument, missing[0]));
            }
            else if (missing.Count > 1)
            {
                errors.Add(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineMissingArguments, string.Join(", ", missing)));
            }

            // Returning here leaves ProjectNameResolved and ProjectPathResolved unset, skips the
            // drawing checks and skips the closing log line.
            if (!ValidateCategories(errors))
            {
                return;
            }

            ResolveProjectDetails(errors);

            // Runs after ResolveProjectDetails because it reads the resolved name and folder;
            // other platforms keep drawing paths as given.
            if (Platform == PlatformType.Normal && Dwgs.Any())
            {
                Dwgs = Dwgs.Select(ExpandDrawingVariables).ToList();
            }

            ValidateDrawingsAgainstCategories(errors);

            if (errors.Any())
            {
                Log.Warn(
                    $"Command line validation found {errors.Count} issue(s): {string.Join(" | ", errors)}");
            }
            else
            {
                Log.Info("Command line options validated successfully.");
            }
        }

        private bool ValidateCategories(List<string> errors)
        {
            if (!Categories.Any())
            {
                return true;
            }

            var invalid = Categories.Where(c => !AllowedCategories.Contains(c)).ToList();
            if (!invalid.Any())
            {
                return true;
            }

            foreach (var category in invalid)
            {
                errors.Add(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineInvalidCategory, category));
            }

            return false;
        }

        /// <summary>
        /// For Normal, Project is a project file path; for every other platform it is taken as a
        /// trimmed name and the path is null. A missing file adds an error and leaves both resolved
        /// values unset, so later placeholders expand to empty text.
        /// </summary>
        private void ResolveProjectDetails(List<string> errors)
        {
            if (string.IsNullOrWhiteSpace(Project))
            {
                return;
            }

            if (Platform == PlatformType.Normal)
            {
                if (!File.Exists(Project))
                {
                    errors.Add(string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineProjectFileNotFound, Project));
                    Log.Warn($"Project file not found while resolving details: {Project}");
                    return;
                }

                ProjectPathResolved = Path.GetDirectoryName(Project);
                // When the read yields null, a name derived from the project file path is used
                // instead.
                ProjectNameResolved = ProjectUtilities.TryReadProjectName(Project)
                                      ?? ProjectUtilities.GetFallbackProjectName(Project);
            }
            else
            {
                ProjectNameResolved = Project.Trim();
                ProjectPathResolved = null;
            }
        }

        /// <summary>
        /// Replaces [PROJECTPATH] and [PROJECTNAME] in any letter case. Example: with path
        /// "C:/Plant/P1" and name "P1", "[projectpath]\PID\[ProjectName]-01.dwg" becomes
        /// "C:\Plant\P1\PID\P1-01.dwg"; only the substituted path has its forward slashes turned
        /// into backslashes.
        /// </summary>
        private string ExpandDrawingVariables(string dwg)
        {
            if (string.IsNullOrWhiteSpace(dwg))
            {
                return dwg;
            }

            var projectPath = ProjectPathResolved ?? string.Empty;
            var projectName = ProjectNameResolved ?? string.Empty;
            var normalizedPath = projectPath.Replace("/", "\\");

            return dwg
                .Replace("[PROJECTPATH]", normalizedPath, StringComparison.OrdinalIgnoreCase)
                .Replace("[PROJECTNAME]", projectName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Each drawing whose folders yield no category, or a category that was not requested, adds
        /// its own error; with no drawings or no categories nothing is checked.
        /// </summary>
        private void ValidateDrawingsAgainstCategories(List<string> errors)
        {
            if (!Dwgs.Any() || !Categories.Any())
            {
                return;
            }

            foreach (var dwg in Dwgs)
            {
                var category = DetectCategoryFromDrawing(dwg);
                if (string.IsNullOrWhiteSpace(category) || !Categories.Contains(category))
                {
                    errors.Add(
                        string.Format(CultureInfo.CurrentCulture, PlantToolsResources.PB_CommandLineDrawingNotInCategory, dwg));
                }
            }
        }

        /// <summary>
        /// Checks run in a fixed order, so "C:\Proj\3D\PID\a.dwg" is classed as PID even though it
        /// also has a 3D folder. "P&amp;ID" folders also count as PID.
        /// </summary>
        private static string DetectCategoryFromDrawing(string drawingPath)
        {
            if (string.IsNullOrWhiteSpace(drawingPath))
            {
                return null;
            }

            var normalized = drawingPath.Replace('/', '\\').ToUpperInvariant();
            if (ContainsSegment(normalized, "PID")
                || ContainsSegment(normalized, "P&ID"))
            {
                return "PID";
            }

            if (ContainsSegment(normalized, "3D"))
            {
                return "3D";
            }

            if (ContainsSegment(normalized, "ORTHO"))
            {
                return "ORTHO";
            }

            if (ContainsSegment(normalized, "ISO"))
            {
                return "ISO";
            }

            return null;
        }

        /// <summary>
        /// Three tests: the segment as a whole folder between backslashes, as the last segment or
        /// the whole value, then as the start of any backslash-separated part. The last test also
        /// matches longer names, so "C:\Proj\ISOMETRICS\a.dwg" gives ISO and a "3D Models" folder
        /// gives 3D.
        /// </summary>
        private static bool ContainsSegment(string value, string segment)
        {
            var token = "\\" + segment + "\\";
            if (value.Contains(token, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value.EndsWith("\\" + segment, StringComparison.OrdinalIgnoreCase)
                || value.Equals(segment, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return value
                .Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)
                .Any(s => s.StartsWith(segment, StringComparison.OrdinalIgnoreCase));
        }
    }
}
