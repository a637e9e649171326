// Stand-in for the maker's shared AutoCAD version types (FenroNor.PlantToolsCommon): the supported
// AutoCAD releases, each valued as its year.
namespace FenroNor.PlantToolsCommon
{
    public enum AutoCADVersion
    {
        v2022 = 2022,
        v2023 = 2023,
        v2024 = 2024,
        v2025 = 2025,
        v2026 = 2026,
        v2027 = 2027
    }

    public static class AutoCADVersionHelper
    {
        public static string GetAutoCADVersionDisplayName(AutoCADVersion version) => $"AutoCAD {(int)version}";
    }
}
