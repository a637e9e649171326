// Stand-in for DevExpress.XtraEditors.Repository (DevExpress WinForms): the Properties objects of the editors.
// Each tells its editor when a setting with a visible effect changes.
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : ISupportInitialize
    {
        internal event EventHandler? Changed;
        internal Action<Font>? ApplyFont;

        public RepositoryItem()
        {
            Appearance = new AppearanceObject(f => ApplyFont?.Invoke(f));
        }

        public AppearanceObject Appearance { get; }

        /// <summary>
        /// Does nothing in this stub, so each setter still raises Changed at once; DevExpress holds
        /// back updates until EndInit.
        /// </summary>
        public void BeginInit() { }

        public void EndInit() => OnChanged();

        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class MaskSettings
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Values are only stored; this stub applies no input mask to the editor's text, unlike
        /// DevExpress.
        /// </summary>
        public void Set(string name, object value) => values[name] = value;
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        bool readOnly;

        public bool ReadOnly
        {
            get => readOnly;
            set { readOnly = value; OnChanged(); }
        }

        /// <summary>Text shown while the value is empty.</summary>
        public string NullText { get; set; } = string.Empty;

        public DefaultBoolean ShowToolTipForTrimmedText { get; set; } = DefaultBoolean.Default;

        public MaskSettings MaskSettings { get; } = new MaskSettings();
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles textEditStyle;

        public RepositoryItemButtonEdit()
        {
            Buttons.Changed += (_, _) => OnChanged();
        }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public TextEditStyles TextEditStyle
        {
            get => textEditStyle;
            set { textEditStyle = value; OnChanged(); }
        }
    }

    public class RepositoryItemPopupBase : RepositoryItemButtonEdit
    {
        /// <summary>Width of the drop-down; 0 or less takes the editor's width.</summary>
        public int PopupFormWidth { get; set; }

        public ShowDropDown ShowDropDown { get; set; } = ShowDropDown.SingleClick;
    }

    public class RepositoryItemComboBox : RepositoryItemPopupBase
    {
        public RepositoryItemComboBox() : this(new ComboBoxItemCollection()) { }

        protected RepositoryItemComboBox(ComboBoxItemCollection items)
        {
            Items = items;
        }

        public ComboBoxItemCollection Items { get; }

        public bool AutoComplete { get; set; } = true;

        public bool CycleOnDblClick { get; set; } = true;

        /// <summary>Number of items the drop-down shows without scrolling.</summary>
        public int DropDownRows { get; set; } = 7;

        /// <summary>Raised to draw an item of the drop-down list; Handled skips the default drawing.</summary>
        public event ListBoxDrawItemEventHandler? DrawItem;

        internal void RaiseDrawItem(ListBoxDrawItemEventArgs e) => DrawItem?.Invoke(this, e);
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public RepositoryItemImageComboBox() : base(new ImageComboBoxItemCollection()) { }

        public new ImageComboBoxItemCollection Items => (ImageComboBoxItemCollection)base.Items;

        public ImageCollection? SmallImages { get; set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        decimal minValue, maxValue;
        bool isFloatValue = true;

        public decimal MinValue
        {
            get => minValue;
            set { minValue = value; OnChanged(); }
        }

        /// <summary>With MinValue, the range of the value; both 0 leave it open.</summary>
        public decimal MaxValue
        {
            get => maxValue;
            set { maxValue = value; OnChanged(); }
        }

        public bool IsFloatValue
        {
            get => isFloatValue;
            set { isFloatValue = value; OnChanged(); }
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption = "Check";
        int radioGroupIndex = -1;

        public RepositoryItemCheckEdit()
        {
            CheckBoxOptions.Changed += (_, _) => OnChanged();
        }

        public string Caption
        {
            get => caption;
            set { caption = value; OnChanged(); }
        }

        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();

        /// <summary>Radio-style editors of one parent sharing this index (0 or more) are exclusive.</summary>
        public int RadioGroupIndex
        {
            get => radioGroupIndex;
            set { radioGroupIndex = value; OnChanged(); }
        }
    }
}
