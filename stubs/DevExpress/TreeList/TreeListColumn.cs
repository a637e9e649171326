// Stand-in for DevExpress.XtraTreeList.Columns (DevExpress WinForms): the columns of a TreeList.
// The Windows Forms TreeView shows one text per node, the value of the first column.
using System.Collections.ObjectModel;

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Caption { get; set; } = string.Empty;
        public string FieldName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public int MinWidth { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; }

        /// <summary>Position of the column among its tree's columns: the index of the node value it shows.</summary>
        public int AbsoluteIndex { get; internal set; } = -1;
    }

    public class TreeListColumnCollection : Collection<TreeListColumn>
    {
        public void AddRange(TreeListColumn[] columns)
        {
            foreach (var column in columns) Add(column);
        }

        protected override void InsertItem(int index, TreeListColumn item)
        {
            base.InsertItem(index, item);
            for (var i = 0; i < Count; i++) this[i].AbsoluteIndex = i;
        }
    }
}
