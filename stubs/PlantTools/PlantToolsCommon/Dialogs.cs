// Stand-in for the maker's shared standard dialogs (FenroNor.PlantToolsCommon.Dialogs).
namespace FenroNor.PlantToolsCommon
{
    public static class Dialogs
    {
        public static void ShowAutoCADNotInstalledDialog() =>
            GenericDialog.ShowWarning(
                messageCode: 0, owner: null,
                instruction: "AutoCAD is not installed",
                additionalInformation: "No installed AutoCAD Plant 3D version supports this action.|Install a supported AutoCAD Plant 3D version, or choose an installed version in the settings.");
    }
}
