// Stand-in for DevExpress.XtraEditors.XtraForm (DevExpress WinForms): a plain Form carrying its skin setting.
using DevExpress.LookAndFeel;

namespace DevExpress.XtraEditors
{
    public class XtraForm : Form
    {
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel(UserLookAndFeel.Default);
    }
}
