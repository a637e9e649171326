// Stand-in for the maker's shared message dialog (FenroNor.PlantToolsCommon.GenericDialog): a modal box with
// the main instruction, each '|'-separated section of the additional information as a paragraph
// (<href=path>name</href> shown as a link with its path), and the buttons of its kind.
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace FenroNor.PlantToolsCommon
{
    public static class GenericDialog
    {
        private static readonly Regex Link = new Regex("<href=(?<path>[^>]*)>(?<name>.*?)</href>", RegexOptions.Singleline);

        public static DialogResult ShowInfo(int messageCode, IWin32Window? owner, string instruction, string additionalInformation) =>
            Show(owner, "Information", SystemIcons.Information, instruction, additionalInformation, DialogResult.OK);

        public static DialogResult ShowWarning(int messageCode, IWin32Window? owner, string instruction, string additionalInformation) =>
            Show(owner, "Warning", SystemIcons.Warning, instruction, additionalInformation, DialogResult.OK);

        public static DialogResult ShowMessageBox(int messageCode, IWin32Window? owner, string instruction, string additionalInformation) =>
            Show(owner, "Information", SystemIcons.Information, instruction, additionalInformation, DialogResult.OK);

        public static DialogResult ShowYNQuestion(int messageCode, IWin32Window? owner, string instruction, string additionalInformation) =>
            Show(owner, "Question", SystemIcons.Question, instruction, additionalInformation, DialogResult.Yes, DialogResult.No);

        public static DialogResult ShowYNCQuestion(int messageCode, IWin32Window? owner, string instruction, string additionalInformation) =>
            Show(owner, "Question", SystemIcons.Question, instruction, additionalInformation, DialogResult.Yes, DialogResult.No, DialogResult.Cancel);

        /// <summary>The exception's message is the instruction; its type and inner messages follow as sections.</summary>
        public static DialogResult ShowError(Exception ex, string caption)
        {
            var sections = new List<string> { ex.GetType().FullName ?? string.Empty };
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                sections.Add(inner.Message);
            return Show(null, caption, SystemIcons.Error, ex.Message, string.Join("|", sections), DialogResult.OK);
        }

        private static DialogResult Show(IWin32Window? owner, string caption, Icon icon, string instruction, string additionalInformation, params DialogResult[] buttons)
        {
            using var form = new Form
            {
                Text = caption,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false,
                ShowInTaskbar = owner == null,
                StartPosition = owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(12)
            };
            var body = new TableLayoutPanel { AutoSize = true, ColumnCount = 2, Dock = DockStyle.Fill };
            body.Controls.Add(new PictureBox { Image = icon.ToBitmap(), SizeMode = PictureBoxSizeMode.AutoSize }, 0, 0);
            var text = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
            text.Controls.Add(new Label
            {
                Text = instruction ?? string.Empty,
                AutoSize = true,
                MaximumSize = new Size(480, 0),
                Font = new Font(Control.DefaultFont.FontFamily, 11f, FontStyle.Bold),
                Margin = new Padding(3, 3, 3, 9)
            });
            foreach (var section in (additionalInformation ?? string.Empty).Split('|'))
                text.Controls.Add(Paragraph(section));
            body.Controls.Add(text, 1, 0);

            var buttonRow = new FlowLayoutPanel { AutoSize = true, FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Fill, Margin = new Padding(0, 12, 0, 0) };
            foreach (var result in buttons.Reverse())
            {
                var button = new Button { Text = result.ToString(), DialogResult = result };
                buttonRow.Controls.Add(button);
            }
            body.Controls.Add(buttonRow, 0, 1);
            body.SetColumnSpan(buttonRow, 2);
            form.Controls.Add(body);
            form.AcceptButton = (IButtonControl)buttonRow.Controls[buttonRow.Controls.Count - 1];
            form.CancelButton = buttons.Contains(DialogResult.Cancel) || buttons.Length == 1
                ? (IButtonControl)buttonRow.Controls[0]
                : null;
            // Without a Cancel button, closing the box answers as its last button (OK or No).
            var pressed = form.ShowDialog(owner);
            return buttons.Contains(pressed) ? pressed : buttons.Last();
        }

        /// <summary>A paragraph; links become clickable text naming the link and its path.</summary>
        private static Control Paragraph(string section)
        {
            var label = new LinkLabel { AutoSize = true, MaximumSize = new Size(480, 0), Margin = new Padding(3, 3, 3, 6) };
            var plain = new System.Text.StringBuilder();
            var links = new List<(int start, int length, string path)>();
            var last = 0;
            foreach (Match match in Link.Matches(section))
            {
                plain.Append(section, last, match.Index - last);
                var path = match.Groups["path"].Value;
                var shown = $"{match.Groups["name"].Value} ({path})";
                links.Add((plain.Length, shown.Length, path));
                plain.Append(shown);
                last = match.Index + match.Length;
            }
            plain.Append(section.Substring(last));
            label.Text = plain.ToString();
            label.Links.Clear();
            foreach (var (start, length, path) in links)
                label.Links.Add(start, length, path);
            label.LinkClicked += (_, e) => HelpViewer.HelpViewer.ShowHelp((string)e.Link.LinkData);
            return label;
        }
    }
}
