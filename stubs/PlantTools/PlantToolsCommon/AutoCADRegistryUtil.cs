// Stand-in for the maker's shared AutoCAD registry helper (FenroNor.PlantToolsCommon): removes the last
// opened project from the current user's profile of the AutoCAD an executable belongs to.
using System.Globalization;
using Microsoft.Win32;

namespace FenroNor.PlantToolsCommon
{
    public static class AutoCADRegistryUtil
    {
        private const string LastOpenedProjectValue = "LastOpenedProject";

        /// <summary>
        /// Only acad.exe of an AutoCAD recorded in the registry is handled. The language ("enu",
        /// "en-US" or "409", quoted or not) picks the product language; null means every language.
        /// </summary>
        public static void ClearLastOpenedProject(string executable, string language)
        {
            if (string.IsNullOrWhiteSpace(executable)
                || !string.Equals(Path.GetFileName(executable.Trim('"')), "acad.exe", StringComparison.OrdinalIgnoreCase))
                return;

            var folder = NormalizeFolder(Path.GetDirectoryName(executable.Trim('"')));
            using var installs = Registry.LocalMachine.OpenSubKey(AutoCADRegistry.InstallRoot);
            if (installs == null) return;
            foreach (var releaseName in installs.GetSubKeyNames())
            {
                using var release = installs.OpenSubKey(releaseName);
                foreach (var productName in release?.GetSubKeyNames() ?? Array.Empty<string>())
                {
                    using var product = release!.OpenSubKey(productName);
                    if (NormalizeFolder(product?.GetValue("AcadLocation") as string) != folder
                        || !MatchesLanguage(productName, language))
                        continue;
                    using var userProduct = Registry.CurrentUser.OpenSubKey($@"{AutoCADRegistry.InstallRoot}\{releaseName}\{productName}");
                    using var profile = userProduct == null ? null : AutoCADRegistry.OpenCurrentProfile(userProduct, true);
                    if (profile != null) DeleteValue(profile);
                }
            }
        }

        private static void DeleteValue(RegistryKey key)
        {
            if (key.GetValueNames().Contains(LastOpenedProjectValue, StringComparer.OrdinalIgnoreCase))
                key.DeleteValue(LastOpenedProjectValue, false);
            foreach (var name in key.GetSubKeyNames())
            {
                using var sub = key.OpenSubKey(name, true);
                if (sub != null) DeleteValue(sub);
            }
        }

        private static string NormalizeFolder(string? folder) =>
            string.IsNullOrEmpty(folder) ? "\0" : Path.GetFullPath(folder).TrimEnd('\\', '/').ToUpperInvariant();

        private static bool MatchesLanguage(string productName, string language)
        {
            if (string.IsNullOrWhiteSpace(language)) return true;
            language = language.Trim().Trim('"');
            var idText = productName.Substring(productName.LastIndexOf(':') + 1);
            if (!int.TryParse(idText, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var id)) return false;
            if (string.Equals(idText, language, StringComparison.OrdinalIgnoreCase)) return true;
            try
            {
                var culture = new CultureInfo(id);
                return string.Equals(culture.Name, language, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(culture.ThreeLetterWindowsLanguageName, language, StringComparison.OrdinalIgnoreCase);
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }
}
