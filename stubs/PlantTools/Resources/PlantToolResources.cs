// Stand-in for the maker's shared resources library: the notice raised when the user interface
// language of the tool suite changes.
namespace FenroNor.PlantToolResources
{
    public static class PlantToolResources
    {
        /// <summary>
        /// Raised after the suite's language changed, so open windows can re-read their texts.
        /// </summary>
        public static event EventHandler? PlantToolsLanguageChanged;

        /// <summary>
        /// Raises <see cref="PlantToolsLanguageChanged"/>; called by the language manager after it
        /// applied a new language.
        /// </summary>
        public static void RaisePlantToolsLanguageChanged(object? sender = null)
        {
            PlantToolsLanguageChanged?.Invoke(sender, EventArgs.Empty);
        }
    }
}
