// Stand-in for the maker's shared per-user preferences (FenroNor.PlantToolsCommon): the preferred skin and
// language of the tool suite, kept in a small XML file in the user's application data.
using System.Globalization;
using System.Threading;
using System.Xml.Linq;

namespace FenroNor.PlantToolsCommon
{
    internal static class UserPreferences
    {
        private static readonly string FilePath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "FenroNor", "PlantTools", "General", "PT.UserPreferences.xml");

        public static string? Get(string name)
        {
            try
            {
                return File.Exists(FilePath) ? XDocument.Load(FilePath).Root?.Element(name)?.Value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static void Set(string name, string? value)
        {
            var doc = File.Exists(FilePath) ? XDocument.Load(FilePath) : new XDocument(new XElement("UserPreferences"));
            doc.Root!.SetElementValue(name, value);
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
            doc.Save(FilePath);
        }
    }

    public class SkinStyleManager
    {
        public static SkinStyleManager Instance { get; } = new SkinStyleManager();

        /// <summary>The stored skin name; empty when none is stored.</summary>
        public string PreferedSkin
        {
            get => UserPreferences.Get("Skin") ?? string.Empty;
            set => UserPreferences.Set("Skin", value);
        }
    }

    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        /// <summary>The stored user interface language (a culture name such as "en-US"); empty for the system's.</summary>
        public string Language
        {
            get => UserPreferences.Get("Language") ?? string.Empty;
            set => UserPreferences.Set("Language", value);
        }

        /// <summary>
        /// Applies the stored language to the user interface thread; with refreshForms the open windows
        /// are told to re-read their texts.
        /// </summary>
        public void UpdateLanguage(bool refreshForms)
        {
            var name = Language;
            CultureInfo culture;
            try
            {
                culture = string.IsNullOrEmpty(name) ? CultureInfo.InstalledUICulture : CultureInfo.GetCultureInfo(name);
            }
            catch (CultureNotFoundException)
            {
                culture = CultureInfo.InstalledUICulture;
            }
            Thread.CurrentThread.CurrentUICulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            if (refreshForms)
                PlantToolResources.PlantToolResources.RaisePlantToolsLanguageChanged(this);
        }
    }
}
