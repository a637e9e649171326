// Stand-in for the maker's shared lookup of installed AutoCAD Plant versions
// (FenroNor.PlantToolsCommon.AutoCADVersions): reads the install records AutoCAD writes to the registry,
// HKLM\SOFTWARE\Autodesk\AutoCAD\<release>\<product>:<language id> with its AcadLocation and ProductName.
using System.Globalization;
using Microsoft.Win32;

namespace FenroNor.PlantToolsCommon.AutoCADVersions
{
    /// <summary>AutoCAD product languages, valued as the language id AutoCAD keys its records with.</summary>
    public enum Language
    {
        English = 0x409
    }

    public class AutocadPlantVersion
    {
        public AutoCADVersion Version { get; set; }
        public Language Language { get; set; }
        public string AcadLocation { get; set; } = string.Empty;
        public string PlantLocation { get; set; } = string.Empty;
        public string AcadLanguageLocation { get; set; } = string.Empty;
        public string PlantLanguageLocation { get; set; } = string.Empty;
    }

    public class InstalledAutocadPlantVersions
    {
        /// <summary>The Plant install of that version and language, or null when it is not installed.</summary>
        public AutocadPlantVersion? this[AutoCADVersion version, Language language]
        {
            get
            {
                var suffix = ":" + ((int)language).ToString("X");
                using var release = Registry.LocalMachine.OpenSubKey(AutoCADRegistry.InstallRoot + "\\" + AutoCADRegistry.Release(version));
                if (release == null) return null;
                foreach (var productName in release.GetSubKeyNames().Where(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase)))
                {
                    using var product = release.OpenSubKey(productName);
                    var acadLocation = product?.GetValue("AcadLocation") as string;
                    if (string.IsNullOrEmpty(acadLocation) || !AutoCADRegistry.IsPlant(product!)) continue;
                    var culture = new CultureInfo((int)language).Name;
                    var plantLocation = Path.Combine(acadLocation, "PLNT3D");
                    return new AutocadPlantVersion
                    {
                        Version = version,
                        Language = language,
                        AcadLocation = acadLocation!,
                        PlantLocation = plantLocation,
                        AcadLanguageLocation = Path.Combine(acadLocation, culture),
                        PlantLanguageLocation = Path.Combine(plantLocation, culture)
                    };
                }
                return null;
            }
        }
    }
}
