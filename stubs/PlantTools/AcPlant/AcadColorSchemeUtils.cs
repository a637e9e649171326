// Stand-in for the maker's shared AutoCAD colour scheme helper (FenroNor.AcPlant): reads the colour theme of
// the current AutoCAD profile (General\ColorTheme: 0 dark, 1 light) from the user's registry.
using FenroNor.AcPlantCommon;
using FenroNor.PlantToolsCommon;
using Microsoft.Win32;

namespace FenroNor.AcPlant
{
    public static class AcadColorSchemeUtils
    {
        /// <summary>The theme of the release and product AutoCAD marks current (CurVer); dark, AutoCAD's default, when none is recorded.</summary>
        public static ColorScheme GetAutocadColorScheme()
        {
            using var root = Registry.CurrentUser.OpenSubKey(AutoCADRegistry.InstallRoot);
            using var release = root?.GetValue("CurVer") is string releaseName ? root.OpenSubKey(releaseName) : null;
            using var product = release?.GetValue("CurVer") is string productName ? release.OpenSubKey(productName) : null;
            using var profile = product == null ? null : AutoCADRegistry.OpenCurrentProfile(product, false);
            using var general = profile?.OpenSubKey("General");
            return general?.GetValue("ColorTheme") is int theme && theme == 1 ? ColorScheme.Light : ColorScheme.Dark;
        }
    }
}
