// Stand-in for DevExpress.XtraTreeList.Nodes (DevExpress WinForms): the nodes of a TreeList.
// Each node keeps its values and state and is shown by one Windows Forms TreeNode.
using System.Collections;

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        readonly object[] values;
        bool expanded;
        bool visible = true;

        internal TreeListNode(TreeList treeList, TreeListNode parentNode, object[] values)
        {
            TreeList = treeList;
            ParentNode = parentNode;
            this.values = values;
            Nodes = new TreeListNodes(treeList, this);
            View = new TreeNode(GetDisplayText(0)) { Tag = this, ImageIndex = -1, SelectedImageIndex = -1 };
        }

        /// <summary>The TreeView node showing this node.</summary>
        internal TreeNode View { get; }

        public TreeList TreeList { get; }

        public TreeListNode ParentNode { get; }

        public TreeListNodes Nodes { get; }

        public bool HasChildren => Nodes.Count > 0;

        public object Tag { get; set; }

        public int ImageIndex
        {
            get => View.ImageIndex;
            set => View.ImageIndex = value;
        }

        public int SelectImageIndex
        {
            get => View.SelectedImageIndex;
            set => View.SelectedImageIndex = value;
        }

        /// <summary>Setting it checks only this node; the user's click also checks children and parents when the tree asks for it.</summary>
        public bool Checked
        {
            get => View.Checked;
            set => TreeList.Quietly(() => View.Checked = value);
        }

        public bool Expanded
        {
            get => expanded;
            set
            {
                expanded = value;
                TreeList.ShowExpanded(this);
            }
        }

        /// <summary>A hidden node is taken out of the view with its children; it stays in Nodes.</summary>
        public bool Visible
        {
            get => visible;
            set
            {
                if (visible == value) return;
                visible = value;
                TreeList.ShowChildren(ParentNode);
            }
        }

        public void Expand() => Expanded = true;

        /// <summary>The text of the node's value for the column at columnIndex.</summary>
        public string GetDisplayText(int columnIndex) =>
            columnIndex >= 0 && columnIndex < values.Length ? values[columnIndex]?.ToString() ?? string.Empty : string.Empty;

        internal void SetExpandedQuietly(bool value) => expanded = value;
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        readonly List<TreeListNode> nodes = new List<TreeListNode>();
        readonly TreeList treeList;

        internal TreeListNodes(TreeList treeList, TreeListNode parentNode)
        {
            this.treeList = treeList;
            ParentNode = parentNode;
        }

        internal TreeListNode ParentNode { get; }

        public int Count => nodes.Count;

        public void Clear()
        {
            nodes.Clear();
            treeList.ShowChildren(ParentNode);
        }

        internal void Add(TreeListNode node)
        {
            nodes.Add(node);
            if (node.Visible) treeList.ShowAppended(node);
        }

        public IEnumerator<TreeListNode> GetEnumerator() => nodes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
