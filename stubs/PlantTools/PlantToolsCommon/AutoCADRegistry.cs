// Part of the stand-in for the maker's shared AutoCAD helpers (FenroNor.PlantToolsCommon): where AutoCAD
// keeps its records in the registry.
using Microsoft.Win32;

namespace FenroNor.PlantToolsCommon
{
    internal static class AutoCADRegistry
    {
        /// <summary>Install records, under HKEY_LOCAL_MACHINE; per-user settings use the same path under HKEY_CURRENT_USER.</summary>
        public const string InstallRoot = @"SOFTWARE\Autodesk\AutoCAD";

        public static string Release(AutoCADVersion version) => version switch
        {
            AutoCADVersion.v2022 => "R24.1",
            AutoCADVersion.v2023 => "R24.2",
            AutoCADVersion.v2024 => "R24.3",
            AutoCADVersion.v2025 => "R25.0",
            AutoCADVersion.v2026 => "R25.1",
            _ => "R25.2"
        };

        public static bool IsPlant(RegistryKey product) =>
            (product.GetValue("ProductName") as string ?? string.Empty).IndexOf("Plant", StringComparison.OrdinalIgnoreCase) >= 0;

        /// <summary>The current profile key of a product in the user's settings (Profiles' default value names it).</summary>
        public static RegistryKey? OpenCurrentProfile(RegistryKey product, bool writable)
        {
            using var profiles = product.OpenSubKey("Profiles");
            var current = profiles?.GetValue(string.Empty) as string;
            return string.IsNullOrEmpty(current) ? null : profiles!.OpenSubKey(current, writable);
        }
    }
}
