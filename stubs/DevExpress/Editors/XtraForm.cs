// Stand-in for DevExpress.XtraEditors.XtraForm (DevExpress WinForms): a plain Form carrying its skin setting.
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        private bool _loadRaised;

        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel(UserLookAndFeel.Default);

        /// <summary>Load is raised once per form, as on Windows; Mono raises it again when the handle is recreated during Load.</summary>
        protected override void OnLoad(EventArgs e)
        {
            if (_loadRaised) return;
            _loadRaised = true;
            base.OnLoad(e);
        }
    }
}
