/*
 * Keeps two user choices, an AutoCAD version and a download scope, in an XML file under the
 * per-user roaming application-data folder. Reading either property loads the file once, lazily.
 * The setters change only the in-memory value, so Save must be called to write it to disk. Load
 * and Save log their errors instead of throwing, so a bad file or a failed write leaves the
 * defaults or the current values in place.
 */
using System;
using System.IO;
using System.Xml.Linq;
using FenroNor.PlantToolsCommon;
using FenroNor.PlantToolsCommon.Cloud;
using log4net;
using FenroNor.PlantToolLogger;

namespace PlantBatch
{
    public static class PlantBatchSettings
    {
        private static readonly string SettingsDirectory = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "FenroNor", "PlantTools", "General");

        private const string SettingsFileName = "PT.PlantBatchSettings.xml";

        private const string AutoCADVersionKey = "AutoCADVersion";
        private const string DownloadScopeKey = "DownloadScope";
        private const string LegacyDownloadPtFilesKey = "DownloadPtFiles";

        private static bool _loaded;
        /// <summary>
        /// Defaults used when the file is missing, or when its element is absent or does not parse.
        /// </summary>
        private static AutoCADVersion _autoCADVersion = AutoCADVersion.v2027;
        private static PtDownloadScope _downloadScope = PtDownloadScope.None;

        private static ILog Log => LogHelper.Log();

        public static AutoCADVersion AutoCADVersion
        {
            get
            {
                EnsureLoaded();
                return _autoCADVersion;
            }
            set => _autoCADVersion = value;
        }

        public static PtDownloadScope DownloadScope
        {
            get
            {
                EnsureLoaded();
                return _downloadScope;
            }
            set => _downloadScope = value;
        }

        /// <summary>
        /// Loads the file on the first property read only.
        /// </summary>
        private static void EnsureLoaded()
        {
            if (_loaded) return;
            // The flag is set before loading, so a missing or unreadable file is not read again on
            // later property reads.
            _loaded = true;
            Load();
        }

        private static void Load()
        {
            var filePath = GetSettingsFilePath();
            // With no file, the properties keep their defaults: v2027 and None.
            if (!File.Exists(filePath)) return;

            try
            {
                var doc = XDocument.Load(filePath);

                var autoCADVersionElement = doc.Root?.Element(AutoCADVersionKey);
                // Text that does not parse as an AutoCAD version name leaves the current version
                // unchanged.
                if (autoCADVersionElement != null &&
                    Enum.TryParse<AutoCADVersion>(autoCADVersionElement.Value, out var parsedVersion))
                {
                    _autoCADVersion = parsedVersion;
                }

                var downloadScopeElement = doc.Root?.Element(DownloadScopeKey);
                if (downloadScopeElement != null &&
                    Enum.TryParse<PtDownloadScope>(downloadScopeElement.Value, out var parsedScope))
                {
                    _downloadScope = parsedScope;
                }
                else
                {
                    // The legacy boolean element is read only when DownloadScope is absent or does
                    // not parse. A value of "true" maps to AutoCadConfig. "false" or an unparsable
                    // value keeps the current scope.
                    var legacyElement = doc.Root?.Element(LegacyDownloadPtFilesKey);
                    if (legacyElement != null && bool.TryParse(legacyElement.Value, out var legacyValue) && legacyValue)
                    {
                        _downloadScope = PtDownloadScope.AutoCadConfig;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("Failed to load PlantBatch settings: " + ex.Message, ex);
            }
        }

        public static void Save()
        {
            try
            {
                // CreateDirectory does nothing if the folder already exists.
                Directory.CreateDirectory(SettingsDirectory);
                // Writes both values by enum name under the PlantBatchSettings root. The legacy
                // element is not written, so a saved file is read back through DownloadScope.
                var doc = new XDocument(
                    new XElement("PlantBatchSettings",
                        new XElement(AutoCADVersionKey, _autoCADVersion.ToString()),
                        new XElement(DownloadScopeKey, _downloadScope.ToString())
                    )
                );
                doc.Save(GetSettingsFilePath());
            }
            catch (Exception ex)
            {
                Log.Error("Failed to save PlantBatch settings: " + ex.Message, ex);
            }
        }

        private static string GetSettingsFilePath()
        {
            return Path.Combine(SettingsDirectory, SettingsFileName);
        }
    }
}
