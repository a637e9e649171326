// Stand-in for the maker's shared module settings (FenroNor.PlantToolsAllModule): tells a module whether
// it runs inside its own program rather than inside AutoCAD.
namespace FenroNor.PlantToolsAllModule
{
    public static class AllModuleSettings
    {
        public static bool IsPlantBatchEXELoaded { get; set; }

        public static bool IsInsideExe => IsPlantBatchEXELoaded;
    }
}
