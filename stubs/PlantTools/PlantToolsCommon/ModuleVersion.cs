// Stand-in for the maker's shared module version service (FenroNor.PlantToolsCommon). There is no update
// service here, so no module has version information and callers show the version in use.
namespace FenroNor.PlantToolsCommon
{
    public enum ModuleKey
    {
        PB
    }

    public class ModuleVersionInfo
    {
        public string StatusInfo { get; set; } = string.Empty;

        public event EventHandler? StatusChanged;
    }

    public static class ModuleVersion
    {
        public static event EventHandler? ModuleVersionInfoDictChanged;

        public static ModuleVersionInfo? GetModuleVersionInfo(string moduleKey) => null;
    }
}
