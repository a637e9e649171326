using Microsoft.Win32;

namespace PlantBatch.Services
{
    using log4net;
    using FenroNor.PlantToolLogger;
    using System.Windows.Forms;
    using System.Collections.Generic;

    public class ProjectService
    {
        private const string RegistryPath = @"Software\FenroNor\PlantTools\PlantBatch\MRUProjects";
        /// <summary>
        /// Canonical registry value name for PlantBatch MRU. Version-specific names are still read for
        /// backward compatibility with values that were written by older builds.
        /// </summary>
        private const string DefaultRegistryValueName = "v20XX";
        /// <summary>
        /// At most this many projects are kept, newest first.
        /// </summary>
        private const int MaxRecentProjects = 8;

        /// <summary>
        /// Reads a semicolon-separated list. A missing key or value gives an empty list.
        /// </summary>
        public List<string> GetRecentProjectPaths()
        {
            var projectPaths = new List<string>();
            using (var registryKey = Registry.CurrentUser.OpenSubKey(RegistryPath, false))
            {
                if (registryKey == null)
                {
                    return projectPaths;
                }

                var registryValueName = GetRegistryValueName(registryKey);
                var tempValue = registryKey.GetValue(registryValueName) as string;
                if (tempValue == null)
                {
                    // Compatibility: older build wrote entries without version in the value name.
                    tempValue = GetLegacyRegistryValue(registryKey);
                }

                if (string.IsNullOrWhiteSpace(tempValue))
                {
                    return projectPaths;
                }

                foreach (var path in tempValue.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var trimmedPath = path.Trim();
                    if (!string.IsNullOrWhiteSpace(trimmedPath))
                    {
                        projectPaths.Add(trimmedPath);
                    }
                }

                return projectPaths;
            }
        }

        public void AddProjectToRecent(string projectFile)
        {
            var projectPaths = GetRecentProjectPaths();
            // do not use contains, it is case sensitive
            projectPaths.RemoveAll(path => string.Equals(path, projectFile, StringComparison.OrdinalIgnoreCase));
            // Moves the project to the front, so reopening an existing entry does not duplicate
            // it.
            projectPaths.Insert(0, projectFile);

            if (projectPaths.Count > MaxRecentProjects)
            {
                projectPaths = projectPaths.Take(MaxRecentProjects).ToList();
            }

            SaveMruPaths(projectPaths);
        }

        private void SaveMruPaths(List<string> projectPaths)
        {
            // No more per-version values. Write to the canonical value name.
            using (var registryKey = Registry.CurrentUser.CreateSubKey(RegistryPath))
            {
                if (registryKey == null)
                {
                    return;
                }

                // Always writes the canonical value name, so legacy version-named values are read
                // but never updated.
                registryKey.SetValue(DefaultRegistryValueName, string.Join(";", projectPaths));
            }
        }

        /// <summary>
        /// Uses the canonical value when present, otherwise the first name starting with "v20",
        /// otherwise the canonical name.
        /// </summary>
        private static string GetRegistryValueName(RegistryKey registryKey)
        {
            if (registryKey.GetValue(DefaultRegistryValueName) != null)
            {
                return DefaultRegistryValueName;
            }

            // Kept for compatibility: we may still read any "v20xx" value the user had from
            // prior releases before collapsing to the canonical value name.
            var valueName = registryKey.GetValueNames()
                .FirstOrDefault(name => name.StartsWith("v20", StringComparison.OrdinalIgnoreCase));

            return string.IsNullOrWhiteSpace(valueName) ? DefaultRegistryValueName : valueName;
        }

        private static string? GetLegacyRegistryValue(RegistryKey registryKey)
        {
            // Takes the first value name starting with "v", which may be the canonical name or any
            // version-named value.
            var legacyName = registryKey.GetValueNames()
                .FirstOrDefault(name => name.StartsWith("v", StringComparison.OrdinalIgnoreCase));

            if (!string.IsNullOrWhiteSpace(legacyName))
            {
                return registryKey.GetValue(legacyName) as string;
            }

            return null;
        }
    }
}
