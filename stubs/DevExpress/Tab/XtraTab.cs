// Stand-in for DevExpress.XtraTab (DevExpress WinForms): XtraTabControl and XtraTabPage on TabControl and TabPage.
using System.ComponentModel;

namespace DevExpress.XtraTab
{
    public class XtraTabPage : TabPage
    {
    }

    public class XtraTabControl : TabControl, ISupportInitialize
    {
        XtraTabPage? pendingSelection;

        /// <summary>The page shown; a page not added yet is selected once it is.</summary>
        public XtraTabPage? SelectedTabPage
        {
            get => SelectedTab as XtraTabPage;
            set
            {
                if (value != null && !TabPages.Contains(value))
                {
                    pendingSelection = value;
                    return;
                }
                pendingSelection = null;
                SelectedTab = value;
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            if (pendingSelection != null && e.Control == pendingSelection)
                SelectedTabPage = pendingSelection;
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}
