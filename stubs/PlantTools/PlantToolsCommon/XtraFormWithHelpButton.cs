// Stand-in for the maker's shared form base (FenroNor.PlantToolsCommon.XtraFormWithHelpButton): an XtraForm
// with a help button. The title bar here has no help button, so a "?" button sits in the top-right
// corner; it raises HelpButtonClicked, and F1 raises HelpRequested, the events the forms handle.
using System.ComponentModel;
using DevExpress.XtraEditors;

namespace FenroNor.PlantToolsCommon
{
    public class XtraFormWithHelpButton : XtraForm
    {
        private Button? _helpButton;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!HelpButton || _helpButton != null) return;
            _helpButton = new Button
            {
                Text = "?",
                Size = new Size(24, 22),
                TabStop = false,
                Anchor = AnchorStyles.Top | AnchorStyles.Right,
                Location = new Point(ClientSize.Width - 26, 1)
            };
            _helpButton.Click += (_, _) => OnHelpButtonClicked(new CancelEventArgs());
            Controls.Add(_helpButton);
            _helpButton.BringToFront();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.F1)
            {
                OnHelpRequested(new HelpEventArgs(Cursor.Position));
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
