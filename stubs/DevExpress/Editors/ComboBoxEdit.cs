// Stand-in for the DevExpress.XtraEditors drop-down editors (DevExpress WinForms): PopupBaseEdit, ComboBoxEdit and
// ImageComboBoxEdit, a text box with buttons whose drop-down is a borderless form holding a list box.
using System.ComponentModel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, object item, DrawItemState state)
        {
            Cache = cache;
            Appearance = appearance;
            Bounds = bounds;
            Item = item;
            State = state;
        }

        public GraphicsCache Cache { get; }

        public AppearanceObject Appearance { get; }

        public Rectangle Bounds { get; }

        public object Item { get; }

        public DrawItemState State { get; }

        /// <summary>Set by a handler that drew the item itself.</summary>
        public bool Handled { get; set; }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    /// <summary>An editor with a drop-down shown by ShowPopup (after the cancelable QueryPopUp) or its Combo button.</summary>
    public abstract class PopupBaseEdit : ButtonEdit
    {
        public event CancelEventHandler? QueryPopUp;
        public event EventHandler? Popup;

        protected PopupBaseEdit(RepositoryItemPopupBase properties) : base(properties) { }

        public new RepositoryItemPopupBase Properties => (RepositoryItemPopupBase)base.Properties;

        /// <summary>The drop-down form, made the first time it opens.</summary>
        protected PopupBaseForm? PopupForm { get; private set; }

        public bool IsPopupOpen => PopupForm != null && PopupForm.Visible;

        public void ShowPopup()
        {
            if (IsPopupOpen || !Enabled) return;
            var e = new CancelEventArgs();
            QueryPopUp?.Invoke(this, e);
            if (e.Cancel) return;
            PopupForm ??= CreatePopupForm();
            var width = Properties.PopupFormWidth > 0 ? Properties.PopupFormWidth : Width;
            PopupForm.ShowBelow(this, width);
            Popup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Closing raises no event in this stub, while DevExpress raises CloseUp and Closed when
        /// the drop-down closes.
        /// </summary>
        public void ClosePopup()
        {
            if (!IsPopupOpen) return;
            PopupForm!.Hide();
        }

        protected abstract PopupBaseForm CreatePopupForm();

        /// <summary>Opens or closes the drop-down, unless the same click has just closed it.</summary>
        void TogglePopup(Control clicked)
        {
            if (IsPopupOpen) ClosePopup();
            else if (PopupForm == null || !PopupForm.WasClosedBy(clicked)) ShowPopup();
        }

        protected override void OnEditorButtonPressed(EditorButton button)
        {
            if (PopupForm != null && PopupForm.WasClosedBy(ButtonControlOf(button))) return;
            var wasOpen = IsPopupOpen;
            base.OnEditorButtonPressed(button);
            if (button.Kind != ButtonPredefines.Combo) return;
            if (wasOpen) ClosePopup();
            else ShowPopup();
        }

        protected override void OnEditorButtonClick(EditorButton button, bool pressedByMouse)
        {
            if (pressedByMouse && PopupForm != null && PopupForm.WasClosedBy(ButtonControlOf(button))) return;
            base.OnEditorButtonClick(button, pressedByMouse);
            if (button.Kind == ButtonPredefines.Combo && !pressedByMouse) ShowPopup();
        }

        Control ButtonControlOf(EditorButton button) => ControlTree.All(this).First(c => c is Button && c.Tag == button);

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left && Properties.TextEditStyle != TextEditStyles.Standard && Properties.ShowDropDown == ShowDropDown.SingleClick)
                TogglePopup(TextBox);
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            if (Properties.TextEditStyle != TextEditStyles.Standard && Properties.ShowDropDown == ShowDropDown.DoubleClick)
                ShowPopup();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            if (e.KeyCode == Keys.F4 || (e.Alt && e.KeyCode == Keys.Down))
            {
                TogglePopup(TextBox);
                e.Handled = true;
            }
            else if (IsPopupOpen)
            {
                e.Handled = PopupForm!.ProcessEditKey(e.KeyCode);
            }
        }
    }

    /// <summary>A drop-down list of Properties.Items; EditValue is the picked item (or, when typing is allowed, the text).</summary>
    public class ComboBoxEdit : PopupBaseEdit
    {
        object? editValue;
        int selectedIndex = -1;
        bool settingText;

        public event EventHandler? SelectedIndexChanged;

        public ComboBoxEdit() : this(new RepositoryItemComboBox()) { }

        protected ComboBoxEdit(RepositoryItemComboBox properties) : base(properties)
        {
            properties.Items.Changed += (_, _) => OnItemsChanged();
        }

        public new RepositoryItemComboBox Properties => (RepositoryItemComboBox)base.Properties;

        public override object? EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value)) return;
                editValue = value;
                settingText = true;
                try { Text = GetDisplayText(value); }
                finally { settingText = false; }
                OnValueChanged();
            }
        }

        public int SelectedIndex
        {
            get => selectedIndex;
            set => EditValue = value >= 0 && value < Properties.Items.Count ? GetItemValue(Properties.Items[value]) : null;
        }

        /// <summary>The value an item stands for.</summary>
        protected virtual object? GetItemValue(object item) => item;

        protected virtual string GetDisplayText(object? value) => value?.ToString() ?? Properties.NullText;

        int FindIndex(object? value)
        {
            if (value == null) return -1;
            for (var i = 0; i < Properties.Items.Count; i++)
                if (Equals(GetItemValue(Properties.Items[i]), value)) return i;
            return -1;
        }

        protected override void OnEditorTextChanged()
        {
            if (settingText)
            {
                OnTextChanged(EventArgs.Empty);
                return;
            }
            // Typed text: the text itself is the value.
            editValue = Text;
            OnTextChanged(EventArgs.Empty);
            OnValueChanged();
        }

        void OnValueChanged()
        {
            OnDisplayedValueChanged();
            var index = FindIndex(editValue);
            if (index != selectedIndex)
            {
                selectedIndex = index;
                SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
            OnEditValueChanged();
        }

        void OnItemsChanged()
        {
            selectedIndex = FindIndex(editValue);
            settingText = true;
            try { Text = GetDisplayText(editValue); }
            finally { settingText = false; }
            OnDisplayedValueChanged();
            if (IsPopupOpen) ((PopupListBoxForm)PopupForm!).FillList();
        }

        /// <summary>The value shown changed.</summary>
        protected virtual void OnDisplayedValueChanged() { }

        protected override PopupBaseForm CreatePopupForm() => new PopupListBoxForm(this);

        /// <summary>The user picked an item in the drop-down.</summary>
        internal void PickItem(int index)
        {
            ClosePopup();
            SelectedIndex = index;
        }

        /// <summary>Draws an item of the drop-down: the DrawItem handler first, then the default look unless it handled it.</summary>
        internal virtual void DrawListItem(ListBoxDrawItemEventArgs e)
        {
            Properties.RaiseDrawItem(e);
            if (e.Handled) return;
            e.Appearance.DrawBackground(e.Cache, e.Bounds);
            var textBounds = Rectangle.FromLTRB(e.Bounds.Left + 2 + ImageWidth(e.Item), e.Bounds.Top, e.Bounds.Right, e.Bounds.Bottom);
            var image = ImageOf(e.Item);
            if (image != null)
                e.Cache.DrawImage(image, new Point(e.Bounds.Left + 2, e.Bounds.Top + (e.Bounds.Height - image.Height) / 2));
            e.Cache.DrawString(e.Item?.ToString() ?? string.Empty, e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), textBounds, e.Appearance.GetStringFormat());
        }

        internal virtual Image? ImageOf(object? item) => null;

        internal virtual int ImageWidth(object? item) => 0;
    }

    /// <summary>A combo box of ImageComboBoxItems: shows the picked item's description and image; EditValue is its Value.</summary>
    public class ImageComboBoxEdit : ComboBoxEdit
    {
        readonly PictureBox pictureBox = new PictureBox { Dock = DockStyle.Left, Width = 20, SizeMode = PictureBoxSizeMode.CenterImage, Visible = false, BackColor = SystemColors.Window };

        public ImageComboBoxEdit() : base(new RepositoryItemImageComboBox())
        {
            Controls.Add(pictureBox);
            TextBox.BringToFront();
            pictureBox.MouseDown += (_, e) => OnMouseDown(e);
        }

        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;

        protected override object? GetItemValue(object item) => item is ImageComboBoxItem imageItem ? imageItem.Value : item;

        protected override string GetDisplayText(object? value)
        {
            foreach (var item in Properties.Items)
                if (item is ImageComboBoxItem imageItem && Equals(imageItem.Value, value))
                    return imageItem.ToString();
            return value?.ToString() ?? Properties.NullText;
        }

        protected override void OnDisplayedValueChanged()
        {
            var image = ImageOf(ItemOf(EditValue));
            pictureBox.Image = image;
            pictureBox.Visible = image != null;
        }

        object? ItemOf(object? value) => Properties.Items.FirstOrDefault(i => i is ImageComboBoxItem item && Equals(item.Value, value));

        internal override Image? ImageOf(object? item)
        {
            var images = Properties.SmallImages?.Images;
            return item is ImageComboBoxItem { ImageIndex: >= 0 } imageItem && images != null && imageItem.ImageIndex < images.Count
                ? images[imageItem.ImageIndex]
                : null;
        }

        internal override int ImageWidth(object? item) => (Properties.SmallImages?.ImageSize.Width ?? 0) + 4;
    }

    internal static class ControlTree
    {
        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (var grandChild in All(child)) yield return grandChild;
            }
        }
    }
}

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>A borderless drop-down form below its editor; a mouse press outside it closes it.</summary>
    public class PopupBaseForm : Form, IMessageFilter
    {
        Control? closedBy;
        DateTime closedAt;

        public PopupBaseForm(PopupBaseEdit ownerEdit)
        {
            OwnerEdit = ownerEdit;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
        }

        public PopupBaseEdit OwnerEdit { get; }

        protected override bool ShowWithoutActivation => true;

        internal void ShowBelow(Control edit, int width)
        {
            Bounds = new Rectangle(edit.PointToScreen(new Point(0, edit.Height)), new Size(width, PreferredPopupHeight()));
            closedBy = null;
            Application.AddMessageFilter(this);
            if (edit.FindForm() is { } owner) Show(owner);
            else Show();
        }

        protected virtual int PreferredPopupHeight() => 100;

        /// <summary>Handles a navigation key typed in the editor while open; true when used.</summary>
        internal virtual bool ProcessEditKey(Keys key)
        {
            if (key != Keys.Escape) return false;
            Hide();
            return true;
        }

        /// <summary>True when a press on the control closed this form a moment ago.</summary>
        internal bool WasClosedBy(Control control) => closedBy == control && (DateTime.Now - closedAt).TotalMilliseconds < 500;

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (Visible) return;
            Application.RemoveMessageFilter(this);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Escape) Hide();
        }

        public bool PreFilterMessage(ref Message m)
        {
            const int WM_LBUTTONDOWN = 0x201, WM_RBUTTONDOWN = 0x204, WM_MBUTTONDOWN = 0x207, WM_NCLBUTTONDOWN = 0xA1;
            if (m.Msg != WM_LBUTTONDOWN && m.Msg != WM_RBUTTONDOWN && m.Msg != WM_MBUTTONDOWN && m.Msg != WM_NCLBUTTONDOWN)
                return false;
            var target = Control.FromHandle(m.HWnd);
            if (target != null && (target == this || Contains(target)))
                return false;
            closedBy = target;
            closedAt = DateTime.Now;
            Hide();
            return false;
        }
    }

    /// <summary>The drop-down of a combo box: a list of its items.</summary>
    public class PopupListBoxForm : PopupBaseForm
    {
        public PopupListBoxForm(ComboBoxEdit ownerEdit) : base(ownerEdit)
        {
            ListBox = new PopupListBox(ownerEdit) { Dock = DockStyle.Fill };
            Controls.Add(ListBox);
            ListBox.MouseMove += (_, e) =>
            {
                var index = ListBox.IndexFromPoint(e.Location);
                if (index >= 0 && index != ListBox.SelectedIndex) ListBox.SelectedIndex = index;
            };
            ListBox.MouseUp += (_, e) =>
            {
                var index = ListBox.IndexFromPoint(e.Location);
                if (e.Button == MouseButtons.Left && index >= 0) ownerEdit.PickItem(index);
            };
        }

        public PopupListBox ListBox { get; }

        ComboBoxEdit Combo => (ComboBoxEdit)OwnerEdit;

        internal void FillList()
        {
            ListBox.BeginUpdate();
            ListBox.Items.Clear();
            foreach (var item in Combo.Properties.Items) ListBox.Items.Add(item);
            ListBox.SelectedIndex = Combo.SelectedIndex;
            ListBox.EndUpdate();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible) FillList();
            base.OnVisibleChanged(e);
        }

        protected override int PreferredPopupHeight()
        {
            var rows = Math.Max(1, Math.Min(Combo.Properties.DropDownRows, Combo.Properties.Items.Count));
            return rows * ListBox.ItemHeight + 4;
        }

        internal override bool ProcessEditKey(Keys key)
        {
            switch (key)
            {
                case Keys.Down:
                    if (ListBox.SelectedIndex < ListBox.Items.Count - 1) ListBox.SelectedIndex++;
                    return true;
                case Keys.Up:
                    if (ListBox.SelectedIndex > 0) ListBox.SelectedIndex--;
                    return true;
                case Keys.Enter:
                    if (ListBox.SelectedIndex >= 0) Combo.PickItem(ListBox.SelectedIndex);
                    else Hide();
                    return true;
                default:
                    return base.ProcessEditKey(key);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && ListBox.SelectedIndex >= 0) Combo.PickItem(ListBox.SelectedIndex);
            else base.OnKeyDown(e);
        }
    }

    /// <summary>The list of a drop-down, drawn by its owner editor.</summary>
    public class PopupListBox : ListBox
    {
        ToolTipController? toolTipController;

        public PopupListBox(ComboBoxEdit ownerEdit)
        {
            OwnerEdit = ownerEdit;
            DrawMode = DrawMode.OwnerDrawFixed;
            ItemHeight = Math.Max(18, Font.Height + 4);
            IntegralHeight = false;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public ComboBoxEdit OwnerEdit { get; }

        /// <summary>Asked for the tooltip of the item under the mouse.</summary>
        public ToolTipController? ToolTipController
        {
            get => toolTipController;
            set
            {
                if (toolTipController == value) return;
                toolTipController?.RemoveControl(this);
                toolTipController = value;
                toolTipController?.SetControl(this);
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count) return;
            var selected = (e.State & DrawItemState.Selected) != 0;
            var appearance = new AppearanceObject
            {
                Font = Font,
                BackColor = selected ? SystemColors.Highlight : SystemColors.Window,
                ForeColor = selected ? SystemColors.HighlightText : SystemColors.WindowText
            };
            using var cache = new GraphicsCache(e.Graphics);
            OwnerEdit.DrawListItem(new ListBoxDrawItemEventArgs(cache, appearance, e.Bounds, Items[e.Index], e.State));
        }
    }
}
