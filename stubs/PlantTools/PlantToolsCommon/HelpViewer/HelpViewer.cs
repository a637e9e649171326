// Stand-in for the maker's shared help viewer (FenroNor.PlantToolsCommon.HelpViewer): opens a help source
// (a web page, or a help file, a relative name being beside the program) with the system's opener.
using System.Diagnostics;

namespace FenroNor.PlantToolsCommon.HelpViewer
{
    public static class HelpViewer
    {
        public static void ShowHelp(string source)
        {
            if (string.IsNullOrWhiteSpace(source))
                throw new ArgumentException("No help source given.", nameof(source));
            if (!source.Contains("://") && !Path.IsPathRooted(source))
                source = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, source);

            var startInfo = Environment.OSVersion.Platform == PlatformID.Unix
                ? new ProcessStartInfo("xdg-open", "\"" + source + "\"") { UseShellExecute = false }
                : new ProcessStartInfo(source) { UseShellExecute = true };
            Process.Start(startInfo)?.Dispose();
        }
    }
}
