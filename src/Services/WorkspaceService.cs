/*
 * Saves and restores a form's position and size in an XML file under the user's roaming
 * application data folder. LoadWorkspace reads the file into the shared _workspaceProperties
 * dictionary and applies any location and size that parse. SaveWorkspace replaces location and
 * size from the form's bounds and writes only location, size and surface material back. A
 * SurfaceMaterial of "Default" is supplied whenever none is present. Save errors are logged, not
 * thrown, and a file that fails to load restores nothing but that default.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using log4net;
using FenroNor.PlantToolLogger;

namespace PlantBatch.Services
{
    /// <summary>
    /// Handles loading and saving of user interface layout information.
    /// </summary>
    public class WorkspaceService
    {
        private const string WorkspaceFileName = "PT.PlantBatchForm.xml";
        private const string LocationPropertyName = "Location";
        private const string SizePropertyName = "Size";
        private const string SurfaceMaterialPropertyName = "SurfaceMaterial";

        /// <summary>
        /// Case-insensitive, so "location" read from a file overwrites the same entry as
        /// LocationPropertyName. It holds every property read from the file, but SaveWorkspace
        /// writes back only three of them.
        /// </summary>
        private readonly Dictionary<string, string> _workspaceProperties =
            new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Evaluated once per process; the directory is created on save, not on load.
        /// </summary>
        private static readonly string WorkspaceDirectory =
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "FenroNor",
                "PlantTools",
                "General",
                "WorkspaceManager");

        private static ILog Log => LogHelper.Log();

        /// <summary>
        /// Loads the workspace definition for the specified form.
        /// </summary>
        /// <param name="form">Form to restore.</param>
        public void LoadWorkspace(Form form)
        {
            // Clearing first drops values from an earlier load or save, so only the file's current
            // contents plus the default SurfaceMaterial are applied.
            var workspaceFilePath = GetWorkspaceFilePath();
            _workspaceProperties.Clear();
            foreach (var property in LoadWorkspaceProperties(workspaceFilePath))
            {
                _workspaceProperties[property.Key] = property.Value;
            }

            ApplyWorkspaceProperties(form);
        }

        /// <summary>
        /// Saves the workspace definition for the specified form.
        /// </summary>
        /// <param name="form">Form to persist.</param>
        public void SaveWorkspace(Form form)
        {
            try
            {
                Log.Info("Saving workspace settings.");
                Directory.CreateDirectory(WorkspaceDirectory);

                // When the form is minimized or maximized, RestoreBounds gives the normal-state
                // rectangle, so the saved geometry is what the window returns to.
                var bounds = form.WindowState == FormWindowState.Normal
                    ? form.Bounds
                    : form.RestoreBounds;

                _workspaceProperties[LocationPropertyName] = FormatLocation(bounds.Location);
                _workspaceProperties[SizePropertyName] = FormatSize(bounds.Size);

                // A missing or blank material is written as "Default", matching what
                // LoadWorkspaceProperties supplies.
                if (!_workspaceProperties.TryGetValue(SurfaceMaterialPropertyName, out var surfaceMaterial) ||
                    string.IsNullOrWhiteSpace(surfaceMaterial))
                {
                    surfaceMaterial = "Default";
                    _workspaceProperties[SurfaceMaterialPropertyName] = surfaceMaterial;
                }

                // Filters to the three known keys, so any other properties read from the file are
                // dropped on save; the root attributes are fixed text.
                var document = new XDocument(
                    new XElement("workspace",
                        new XAttribute("name", "Compact"),
                        new XAttribute("version", "1.0"),
                        new XAttribute("application", "MainForm"),
                        _workspaceProperties
                            .Where(property => new[] { LocationPropertyName, SizePropertyName, SurfaceMaterialPropertyName }.Contains(property.Key, StringComparer.OrdinalIgnoreCase))
                            .Select(property => new XElement("property",
                                new XAttribute("name", property.Key),
                                property.Value))));

                // No XML declaration and indented output; XmlWriter.Create overwrites any existing
                // file at that path.
                var settings = new System.Xml.XmlWriterSettings
                {
                    OmitXmlDeclaration = true,
                    Indent = true
                };

                using (var writer = XmlWriter.Create(GetWorkspaceFilePath(), settings))
                {
                    document.Save(writer);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
            }
        }

        private static string GetWorkspaceFilePath()
        {
            return Path.Combine(WorkspaceDirectory, WorkspaceFileName);
        }

        /// <summary>
        /// Returns a fresh dictionary instead of filling _workspaceProperties, so a failed parse
        /// never leaves the shared state half-filled. A later duplicate property name overrides an
        /// earlier one, and elements without a name attribute are skipped.
        /// </summary>
        private IDictionary<string, string> LoadWorkspaceProperties(string workspaceFilePath)
        {
            var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            if (!File.Exists(workspaceFilePath))
            {
                result[SurfaceMaterialPropertyName] = "Default";
                return result;
            }

            try
            {
                Log.Info("Loading workspace settings.");
                var document = XDocument.Load(workspaceFilePath);
                // Descendants finds property elements at any depth, not only directly under the
                // root.
                foreach (var propertyElement in document.Descendants("property"))
                {
                    var name = propertyElement.Attribute("name")?.Value;
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        continue;
                    }

                    result[name] = propertyElement.Value;
                }

                if (!result.ContainsKey(SurfaceMaterialPropertyName))
                {
                    result[SurfaceMaterialPropertyName] = "Default";
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message, ex);
                result.Clear();
                result[SurfaceMaterialPropertyName] = "Default";
            }

            return result;
        }

        /// <summary>
        /// Location and size are applied independently; an entry that is missing or fails to parse
        /// leaves that part of the form as it was.
        /// </summary>
        private void ApplyWorkspaceProperties(Form form)
        {
            if (_workspaceProperties.TryGetValue(LocationPropertyName, out var location) &&
                TryParsePoint(location, out var point))
            {
                // Manual start position is needed, otherwise the form's own start position rule
                // would replace the restored location when it is shown.
                form.StartPosition = FormStartPosition.Manual;
                form.Location = point;
            }

            if (_workspaceProperties.TryGetValue(SizePropertyName, out var size) &&
                TryParseSize(size, out var requestedSize))
            {
                // Clamps each dimension up to MinimumSize; for example, a saved 300x200 with a
                // 400x300 minimum becomes 400x300.
                var adjustedSize = new Size(
                    Math.Max(requestedSize.Width, form.MinimumSize.Width),
                    Math.Max(requestedSize.Height, form.MinimumSize.Height));

                form.Size = adjustedSize;
            }
        }

        private static string FormatLocation(Point location)
        {
            return $"@3,X={location.X}@3,Y={location.Y}";
        }

        private static string FormatSize(Size size)
        {
            return $"@4,Width={size.Width}@3,Height={size.Height}";
        }

        private static bool TryParsePoint(string value, out Point location)
        {
            location = Point.Empty;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // X must come before Y, and either may be negative, so "@3,X=-8@3,Y=40" yields (-8,
            // 40). Digit runs too large for int make TryParse fail, and the method returns false.
            var match = Regex.Match(value, "X=(?<x>-?\\d+).*Y=(?<y>-?\\d+)", RegexOptions.CultureInvariant | RegexOptions.Singleline);
            if (!match.Success)
            {
                return false;
            }

            if (int.TryParse(match.Groups["x"].Value, out var x) &&
                int.TryParse(match.Groups["y"].Value, out var y))
            {
                location = new Point(x, y);
                return true;
            }

            return false;
        }

        private static bool TryParseSize(string value, out Size size)
        {
            size = Size.Empty;
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Unlike the point pattern, this one accepts no minus sign, so a negative width or
            // height makes the whole value unparsable and the size is left unchanged.
            var match = Regex.Match(value, "Width=(?<width>\\d+).*Height=(?<height>\\d+)", RegexOptions.CultureInvariant | RegexOptions.Singleline);
            if (!match.Success)
            {
                return false;
            }

            if (int.TryParse(match.Groups["width"].Value, out var width) &&
                int.TryParse(match.Groups["height"].Value, out var height))
            {
                size = new Size(width, height);
                return true;
            }

            return false;
        }
    }
}
