// Stand-in for the option objects and enums of DevExpress.XtraTreeList (DevExpress WinForms).
// Settings with no visible effect on the Windows Forms TreeView are kept as plain properties.
using DevExpress.Utils;

namespace DevExpress.XtraTreeList
{
    public enum TreeListMultiSelectMode
    {
        RowSelect,
        CellSelect
    }

    public enum FindMode
    {
        Default,
        Always,
        FindClick
    }

    public enum DrawFocusRectStyle
    {
        None,
        CellFocus,
        RowFocus
    }

    public enum ShowFilterPanelMode
    {
        Default,
        ShowAlways,
        Never
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;

        /// <summary>A node checked by the user checks its children, and a parent follows its children.</summary>
        public bool AllowRecursiveNodeChecking { get; set; }
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool MultiSelect { get; set; }
        public TreeListMultiSelectMode MultiSelectMode { get; set; }
        public bool KeepSelectedOnClick { get; set; } = true;
        public bool UseIndicatorForSelection { get; set; }
    }

    public class TreeListOptionsView
    {
        readonly TreeList owner;
        bool showCheckBoxes;
        bool showHorzLines = true;

        internal TreeListOptionsView(TreeList owner) { this.owner = owner; }

        /// <summary>Shows a check box before each node.</summary>
        public bool ShowCheckBoxes
        {
            get => showCheckBoxes;
            set { showCheckBoxes = value; owner.View.CheckBoxes = value; }
        }

        /// <summary>Shows the lines joining the nodes.</summary>
        public bool ShowHorzLines
        {
            get => showHorzLines;
            // Setting it switches the TreeView's lines joining parent and child nodes; in
            // DevExpress it shows horizontal grid lines between rows, and tree lines have a
            // separate setting.
            set { showHorzLines = value; owner.View.ShowLines = value; }
        }

        /// <summary>
        /// These are stored only and change nothing on screen, while in DevExpress each changes how
        /// the tree is drawn.
        /// </summary>
        public bool ShowVertLines { get; set; } = true;
        public bool ShowIndicator { get; set; } = true;
        public bool ShowColumns { get; set; } = true;
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public DefaultBoolean ShowBandsMode { get; set; } = DefaultBoolean.Default;
        public ShowFilterPanelMode ShowFilterPanelMode { get; set; }
    }

    public class TreeListOptionsFilter
    {
        public bool ExpandNodesOnFiltering { get; set; }
        public bool ShowAllValuesInFilterPopup { get; set; }
    }

    public class TreeListOptionsFind
    {
        public bool AllowIncrementalSearch { get; set; }
        public bool AlwaysVisible { get; set; }
        public bool ExpandNodesOnIncrementalSearch { get; set; }
        public FindMode FindMode { get; set; }
        public bool ShowClearButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowFindButton { get; set; } = true;
        public string FindFilterColumns { get; set; } = "*";
    }

    public class TreeListOptionsMenu
    {
        public bool EnableColumnMenu { get; set; } = true;
        public bool EnableFooterMenu { get; set; } = true;
        public bool ShowExpandCollapseItems { get; set; } = true;
    }

    public class TreeListOptionsNavigation
    {
        public bool MoveOnEdit { get; set; } = true;
    }
}
