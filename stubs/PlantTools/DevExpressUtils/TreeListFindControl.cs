// Stand-in for the maker's shared tree with a find box (FenroNor.DevExpressUtils.TreeListFindControl): a
// TreeList with a find box above it; the find filter shows only the nodes whose text holds the filter,
// with their parents, expanded.
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace FenroNor.DevExpressUtils
{
    public class TreeListFindControl : TreeList
    {
        private readonly TextBox _findBox = new TextBox { Dock = DockStyle.Top };
        private readonly CheckBox _toggle = new CheckBox { Text = "Filter", Checked = true, AutoSize = true, Dock = DockStyle.Right, Visible = false };
        private readonly Panel _findPanel = new Panel { Dock = DockStyle.Top, Height = 26, Padding = new Padding(2, 2, 2, 3), BackColor = SystemColors.Control };
        private string _findFilterText = string.Empty;

        public TreeListFindControl()
        {
            _findPanel.Controls.Add(_findBox);
            _findPanel.Controls.Add(_toggle);
            _findPanel.Controls.Add(new Label { Text = "Find", AutoSize = true, Dock = DockStyle.Left, Padding = new Padding(0, 3, 3, 0) });
            _findBox.Dock = DockStyle.Fill;
            Controls.Add(_findPanel);
            _findBox.TextChanged += (_, _) => ApplyFindFilter(_findBox.Text);
            _toggle.CheckedChanged += (_, _) => ApplyFindFilter(_findBox.Text);
        }

        /// <summary>The text in the find box.</summary>
        public string SearchText
        {
            get => _findBox.Text;
            set => _findBox.Text = value ?? string.Empty;
        }

        /// <summary>The filter in force; setting it applies it.</summary>
        public string FindFilterText
        {
            get => _findFilterText;
            set => ApplyFindFilter(value);
        }

        /// <summary>Shows an on/off toggle beside the find box that switches the filter.</summary>
        public bool UseOnOffToggle
        {
            get => _toggle.Visible;
            set => _toggle.Visible = value;
        }

        public void ApplyFindFilter(string filterText)
        {
            _findFilterText = filterText ?? string.Empty;
            var filter = _toggle.Checked ? _findFilterText.Trim() : string.Empty;
            var column = Columns.Cast<DevExpress.XtraTreeList.Columns.TreeListColumn>()
                .FirstOrDefault(c => string.Equals(c.FieldName, OptionsFind.FindFilterColumns, StringComparison.OrdinalIgnoreCase));
            BeginUpdate();
            try
            {
                foreach (TreeListNode node in Nodes) Filter(node, filter, column?.AbsoluteIndex ?? 0);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>Returns whether the node or one of its children holds the filter; expands the parents of matches.</summary>
        private static bool Filter(TreeListNode node, string filter, int columnIndex)
        {
            var childMatches = false;
            foreach (TreeListNode child in node.Nodes)
                childMatches |= Filter(child, filter, columnIndex);
            var matches = filter.Length == 0 || node.GetDisplayText(columnIndex).IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0;
            node.Visible = matches || childMatches;
            if (filter.Length > 0 && childMatches) node.Expanded = true;
            return node.Visible;
        }
    }
}
