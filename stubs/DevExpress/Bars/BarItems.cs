// Stand-in for the bar items of DevExpress.XtraBars (DevExpress WinForms): menu entries and status-bar
// texts. Each item keeps the Windows Forms ToolStripItems that show it up to date.
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item) { Item = item; }

        public BarItem Item { get; }
    }

    public enum BarItemLinkAlignment
    {
        Default,
        Left,
        Right
    }

    public enum BarStaticItemSize
    {
        None,
        Content,
        Spring
    }

    public enum BarLinkUserDefines
    {
        None
    }

    public abstract class BarItem
    {
        readonly List<ToolStripItem> shownBy = new List<ToolStripItem>();
        string caption = string.Empty;
        Image glyph;

        public event ItemClickEventHandler ItemClick;

        public int Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public string Caption
        {
            get => caption;
            set
            {
                caption = value ?? string.Empty;
                foreach (var item in shownBy) item.Text = caption;
            }
        }

        public Image Glyph
        {
            get => glyph;
            set
            {
                glyph = value;
                foreach (var item in shownBy) item.Image = value;
            }
        }

        /// <summary>Makes the ToolStripItem that shows this item in a menu (inMenu) or a status bar.</summary>
        internal ToolStripItem CreateToolStripItem(bool inMenu)
        {
            var item = Create(inMenu);
            item.Text = caption;
            item.Image = glyph;
            item.Click += (_, _) => ItemClick?.Invoke(this, new ItemClickEventArgs(this));
            shownBy.Add(item);
            return item;
        }

        protected virtual ToolStripItem Create(bool inMenu) => inMenu ? new ToolStripMenuItem() : new ToolStripButton();
    }

    public class BarButtonItem : BarItem
    {
    }

    /// <summary>A menu holding the items of its links.</summary>
    public class BarSubItem : BarItem
    {
        public LinksPersistInfo LinksPersistInfo { get; } = new LinksPersistInfo();

        protected override ToolStripItem Create(bool inMenu)
        {
            var item = new ToolStripMenuItem();
            item.DropDownItems.AddRange(LinksPersistInfo.CreateToolStripItems(true));
            return item;
        }
    }

    /// <summary>A text shown in a bar.</summary>
    public class BarStaticItem : BarItem
    {
        /// <summary>
        /// Border is only stored in this stub and changes nothing on screen, while DevExpress draws
        /// the chosen border around the static item.
        /// </summary>
        public BorderStyles Border { get; set; }

        public BarItemLinkAlignment Alignment { get; set; }

        public BarStaticItemSize AutoSize { get; set; }

        protected override ToolStripItem Create(bool inMenu) => inMenu
            ? new ToolStripLabel()
            : new ToolStripStatusLabel { Spring = AutoSize == BarStaticItemSize.Spring, TextAlign = ContentAlignment.MiddleLeft };
    }

    public class BarItems : List<BarItem>
    {
    }

    /// <summary>A link to an item in a bar or a menu; beginGroup puts a divider before it.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        /// <summary>
        /// userDefines, caption, mostRecentlyUsed and width are ignored here and only item,
        /// beginGroup and visible are kept, while DevExpress applies the caption and width to the
        /// link when the userDefines flags name them.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefines, BarItem item, string caption, bool beginGroup, bool mostRecentlyUsed, bool visible, int width)
            : this(item, beginGroup)
        {
            Visible = visible;
        }

        public BarItem Item { get; }

        public bool BeginGroup { get; }

        public bool Visible { get; } = true;
    }

    public class LinksPersistInfo : List<LinkPersistInfo>
    {
        internal ToolStripItem[] CreateToolStripItems(bool inMenu)
        {
            var items = new List<ToolStripItem>();
            foreach (var link in this.Where(l => l.Visible))
            {
                if (link.BeginGroup && items.Count > 0)
                    items.Add(inMenu ? new ToolStripSeparator() : new ToolStripStatusLabel { BorderSides = ToolStripStatusLabelBorderSides.Left, BorderStyle = Border3DStyle.Etched });
                items.Add(link.Item.CreateToolStripItem(inMenu));
            }
            return items.ToArray();
        }
    }
}
