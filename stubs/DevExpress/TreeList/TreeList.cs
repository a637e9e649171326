// Stand-in for DevExpress.XtraTreeList.TreeList (DevExpress WinForms): a tree of nodes with values,
// images and check boxes, shown by a Windows Forms TreeView that fills the control.
using System.ComponentModel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public delegate void NodeEventHandler(object sender, NodeEventArgs e);

    public class NodeEventArgs : EventArgs
    {
        public NodeEventArgs(TreeListNode node) { Node = node; }

        public TreeListNode Node { get; }
    }

    public class TreeList : Control, ISupportInitialize
    {
        int updateCount;
        int quiet;
        bool viewOutdated;
        object selectImageList;
        BorderStyles borderStyle = BorderStyles.Default;

        public TreeList()
        {
            View = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
            Nodes = new TreeListNodes(this, null);
            OptionsView = new TreeListOptionsView(this);
            Controls.Add(View);
            View.AfterCheck += OnViewAfterCheck;
            View.AfterExpand += (_, e) => { if (quiet == 0) ((TreeListNode)e.Node.Tag).SetExpandedQuietly(true); };
            View.AfterCollapse += (_, e) => { if (quiet == 0) ((TreeListNode)e.Node.Tag).SetExpandedQuietly(false); };
        }

        /// <summary>Raised after the user checks or unchecks a node.</summary>
        public event NodeEventHandler AfterCheckNode;

        /// <summary>The Windows Forms TreeView that shows the nodes.</summary>
        protected internal TreeView View { get; }

        public TreeListNodes Nodes { get; }

        /// <summary>
        /// Columns are only kept and numbered here, and each node's TreeView text is its first
        /// value; DevExpress instead shows a cell for each visible column.
        /// </summary>
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();

        /// <summary>
        /// Apart from AllowRecursiveNodeChecking, the behaviour, selection, filter, find, menu and
        /// navigation options are stored only and leave the view unchanged, unlike DevExpress,
        /// where they take effect.
        /// </summary>
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsView OptionsView { get; }
        public TreeListOptionsFilter OptionsFilter { get; } = new TreeListOptionsFilter();
        public TreeListOptionsFind OptionsFind { get; } = new TreeListOptionsFind();
        public TreeListOptionsMenu OptionsMenu { get; } = new TreeListOptionsMenu();
        public TreeListOptionsNavigation OptionsNavigation { get; } = new TreeListOptionsNavigation();

        /// <summary>
        /// These are stored only and change nothing in the view, unlike DevExpress, where they
        /// affect the control's layout and scrolling.
        /// </summary>
        public int FixedLineWidth { get; set; }
        public int HorzScrollStep { get; set; }
        public int MinWidth { get; set; }

        /// <summary>Indent of each tree level.</summary>
        public int TreeLevelWidth
        {
            get => View.Indent;
            set => View.Indent = value;
        }

        public BorderStyles BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                View.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Simple || value == BorderStyles.Flat ? System.Windows.Forms.BorderStyle.FixedSingle
                    : System.Windows.Forms.BorderStyle.Fixed3D;
            }
        }

        /// <summary>Images the nodes show by their ImageIndex and SelectImageIndex (an ImageCollection or an ImageList).</summary>
        public object SelectImageList
        {
            get => selectImageList;
            set
            {
                selectImageList = value;
                View.ImageList = value switch
                {
                    ImageList list => list,
                    DevExpress.Utils.ImageCollection collection => ToImageList(collection),
                    _ => null
                };
            }
        }

        static ImageList ToImageList(DevExpress.Utils.ImageCollection collection)
        {
            var list = new ImageList { ColorDepth = ColorDepth.Depth32Bit, ImageSize = collection.ImageSize };
            list.Images.AddRange(collection.Images.ToArray());
            return list;
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode)
        {
            var node = new TreeListNode(this, parentNode, nodeData as object[] ?? new[] { nodeData });
            (parentNode?.Nodes ?? Nodes).Add(node);
            return node;
        }

        /// <summary>Every node of the tree, parents before their children.</summary>
        internal List<TreeListNode> GetNodeList()
        {
            var list = new List<TreeListNode>();
            void Collect(TreeListNodes nodes)
            {
                foreach (var node in nodes)
                {
                    list.Add(node);
                    Collect(node.Nodes);
                }
            }
            Collect(Nodes);
            return list;
        }

        public List<TreeListNode> GetAllCheckedNodes() => GetNodeList().Where(n => n.Checked).ToList();

        public void CollapseAll()
        {
            foreach (var node in GetNodeList()) node.SetExpandedQuietly(false);
            Quietly(View.CollapseAll);
        }

        /// <summary>Holds back redrawing (and the showing of hidden or shown nodes) until EndUpdate.</summary>
        public void BeginUpdate()
        {
            if (updateCount++ == 0) View.BeginUpdate();
        }

        public void EndUpdate()
        {
            if (updateCount == 0 || --updateCount > 0) return;
            if (viewOutdated)
            {
                viewOutdated = false;
                Quietly(() => Show(View.Nodes, Nodes));
            }
            View.EndUpdate();
        }

        /// <summary>
        /// Empty in this stub, so properties set between BeginInit and EndInit take effect at once;
        /// DevExpress holds back layout and updates until EndInit.
        /// </summary>
        public void BeginInit() { }

        public void EndInit() { }

        internal void Quietly(Action action)
        {
            quiet++;
            try { action(); }
            finally { quiet--; }
        }

        internal void ShowAppended(TreeListNode node) =>
            Quietly(() => (node.ParentNode?.View.Nodes ?? View.Nodes).Add(node.View));

        /// <summary>Brings the view of a parent's children (the roots for null) in line with its visible nodes.</summary>
        internal void ShowChildren(TreeListNode parentNode)
        {
            var nodes = parentNode?.Nodes ?? Nodes;
            var target = parentNode?.View.Nodes ?? View.Nodes;
            if (nodes.Count == 0)
            {
                Quietly(target.Clear);
            }
            else if (updateCount > 0)
            {
                viewOutdated = true;
            }
            else
            {
                Quietly(() => Show(target, nodes));
            }
        }

        internal void ShowExpanded(TreeListNode node)
        {
            if (node.View.TreeView == null) return;
            Quietly(() =>
            {
                if (node.Expanded) node.View.Expand();
                else node.View.Collapse(true);
            });
        }

        void Show(TreeNodeCollection target, TreeListNodes nodes)
        {
            var shown = nodes.Where(n => n.Visible).ToList();
            if (!target.Cast<TreeNode>().SequenceEqual(shown.Select(n => n.View)))
            {
                target.Clear();
                target.AddRange(shown.Select(n => n.View).ToArray());
            }
            foreach (var node in shown)
            {
                Show(node.View.Nodes, node.Nodes);
                ShowExpanded(node);
            }
        }

        void OnViewAfterCheck(object sender, TreeViewEventArgs e)
        {
            if (quiet > 0) return;
            var node = (TreeListNode)e.Node.Tag;
            if (OptionsBehavior.AllowRecursiveNodeChecking)
            {
                Quietly(() =>
                {
                    CheckChildren(node.Nodes, node.Checked);
                    for (var parent = node.ParentNode; parent != null; parent = parent.ParentNode)
                    {
                        // A parent is checked only when all its children are, and otherwise
                        // unchecked, with no in-between state; DevExpress gives a partly checked
                        // parent the indeterminate check state.
                        parent.View.Checked = parent.Nodes.All(n => n.Checked);
                    }
                });
            }
            AfterCheckNode?.Invoke(this, new NodeEventArgs(node));
        }

        static void CheckChildren(TreeListNodes nodes, bool check)
        {
            foreach (var node in nodes)
            {
                node.View.Checked = check;
                CheckChildren(node.Nodes, check);
            }
        }
    }
}
