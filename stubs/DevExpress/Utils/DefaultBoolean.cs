// Stand-in for DevExpress.Utils.DefaultBoolean (DevExpress WinForms).
namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}
