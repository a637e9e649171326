// Stand-in for the maker's shared help viewer (FenroNor.PlantToolsCommon.HelpViewer): opens a help source
// (a help file, a relative name being beside the program, or a web page) in a plain viewer window that
// shows the file's text, or the source itself when it is no file here.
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

            var viewer = new Form { Text = source, Size = new Size(640, 480), StartPosition = FormStartPosition.CenterScreen };
            viewer.Controls.Add(new TextBox
            {
                Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill,
                Text = File.Exists(source) ? File.ReadAllText(source) : source
            });
            viewer.Show();
        }
    }
}
