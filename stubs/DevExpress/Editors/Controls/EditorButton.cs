// Stand-in for DevExpress.XtraEditors.Controls editor buttons, items and option enums (DevExpress WinForms).
using System.Collections.ObjectModel;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    /// <summary>
    /// Lists only some of the DevExpress button kinds, so code using a kind missing here will not
    /// compile against this stub.
    /// </summary>
    public enum ButtonPredefines
    {
        Ellipsis,
        Delete,
        Plus,
        Combo,
        OK,
        Close,
        Glyph
    }

    public enum CheckBoxStyle
    {
        Default,
        CheckBox,
        Radio
    }

    public enum TextEditStyles
    {
        Standard,
        HideTextEditor,
        DisableTextEditor
    }

    public enum ShowDropDown
    {
        SingleClick,
        DoubleClick,
        Never
    }

    public class EditorButtonImageOptions
    {
        internal event EventHandler? Changed;
        Image? image;

        public Image? Image
        {
            get => image;
            set { image = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        /// <summary>
        /// Only stored in this stub, which shows a Glyph image as it is; DevExpress can tint the
        /// glyph to the skin's colors.
        /// </summary>
        public DefaultBoolean AllowGlyphSkinning { get; set; } = DefaultBoolean.Default;
    }

    /// <summary>A button shown beside an editor's text; changes show at once.</summary>
    public class EditorButton
    {
        internal event EventHandler? Changed;
        bool enabled = true;
        string? toolTip;

        public EditorButton() : this(ButtonPredefines.Ellipsis) { }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
            ImageOptions.Changed += (_, _) => OnChanged();
        }

        /// <summary>
        /// Fixed at construction in this stub, unlike DevExpress, where Kind can also be set later.
        /// </summary>
        public ButtonPredefines Kind { get; }

        public object? Tag { get; set; }

        public string? ToolTip
        {
            get => toolTip;
            set { toolTip = value; OnChanged(); }
        }

        public bool Enabled
        {
            get => enabled;
            set { enabled = value; OnChanged(); }
        }

        /// <summary>The button that Enter presses.</summary>
        public bool IsDefaultButton { get; set; }

        public EditorButtonImageOptions ImageOptions { get; } = new EditorButtonImageOptions();

        void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        internal event EventHandler? Changed;

        public void AddRange(EditorButton[] buttons)
        {
            foreach (var button in buttons) Add(button);
        }

        protected override void InsertItem(int index, EditorButton item)
        {
            base.InsertItem(index, item);
            item.Changed += OnButtonChanged;
            OnButtonChanged(this, EventArgs.Empty);
        }

        protected override void SetItem(int index, EditorButton item)
        {
            this[index].Changed -= OnButtonChanged;
            base.SetItem(index, item);
            item.Changed += OnButtonChanged;
            OnButtonChanged(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Changed -= OnButtonChanged;
            base.RemoveItem(index);
            OnButtonChanged(this, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            foreach (var button in this) button.Changed -= OnButtonChanged;
            base.ClearItems();
            OnButtonChanged(this, EventArgs.Empty);
        }

        void OnButtonChanged(object? sender, EventArgs e) => Changed?.Invoke(this, e);
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }

        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class CheckBoxOptions
    {
        internal event EventHandler? Changed;
        CheckBoxStyle style;

        public CheckBoxStyle Style
        {
            get => style;
            set { style = value; Changed?.Invoke(this, EventArgs.Empty); }
        }
    }

    /// <summary>An item of an image combo box: the text shown, the value it stands for and its image.</summary>
    public class ImageComboBoxItem
    {
        public ImageComboBoxItem() { }

        public ImageComboBoxItem(string description, object? value, int imageIndex)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }

        public string? Description { get; set; }

        public object? Value { get; set; }

        public int ImageIndex { get; set; } = -1;

        public override string ToString() => Description ?? Value?.ToString() ?? string.Empty;
    }

    public class ComboBoxItemCollection : Collection<object>
    {
        int updateCount;

        internal event EventHandler? Changed;

        public void BeginUpdate() => updateCount++;

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0) OnChanged();
        }

        public void AddRange(object[] items)
        {
            BeginUpdate();
            foreach (var item in items) Add(item);
            EndUpdate();
        }

        protected override void InsertItem(int index, object item) { base.InsertItem(index, item); OnChanged(); }

        protected override void SetItem(int index, object item) { base.SetItem(index, item); OnChanged(); }

        protected override void RemoveItem(int index) { base.RemoveItem(index); OnChanged(); }

        protected override void ClearItems() { base.ClearItems(); OnChanged(); }

        void OnChanged()
        {
            if (updateCount == 0) Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ImageComboBoxItemCollection : ComboBoxItemCollection
    {
        public new ImageComboBoxItem this[int index] => (ImageComboBoxItem)base[index];

        public void Add(ImageComboBoxItem item) => base.Add(item);
    }
}
