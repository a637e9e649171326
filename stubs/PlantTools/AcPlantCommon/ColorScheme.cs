// Stand-in for the maker's shared colour scheme types (FenroNor.AcPlantCommon): dark or light, and the
// scheme a skin stands for.
namespace FenroNor.AcPlantCommon
{
    public enum ColorScheme
    {
        Dark,
        Light
    }

    public static class ColorSchemeExtension
    {
        private static readonly string[] DarkWords = { "Dark", "Black", "Night" };

        public static ColorScheme GetColorSchemeFromSkinName(string skinName) =>
            skinName != null && DarkWords.Any(w => skinName.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0)
                ? ColorScheme.Dark
                : ColorScheme.Light;
    }
}
