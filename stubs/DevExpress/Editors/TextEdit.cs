// Stand-in for the DevExpress.XtraEditors text editors (DevExpress WinForms): BaseEdit, TextEdit, MemoEdit,
// ButtonEdit and SpinEdit, built on a Windows Forms TextBox (NumericUpDown for SpinEdit) with real buttons beside it.
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class BaseEdit : Control
    {
        public event EventHandler? EditValueChanged;

        public bool ShowToolTips { get; set; } = true;

        /// <summary>
        /// The value goes through Text here, so a non-string value comes back as its string and
        /// null as an empty string; DevExpress keeps the object that was assigned.
        /// </summary>
        public virtual object? EditValue
        {
            get => Text;
            set => Text = value?.ToString() ?? string.Empty;
        }

        protected virtual void OnEditValueChanged() => EditValueChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>An editor keeps the size it is given; its parts are docked inside it.</summary>
        public override Size GetPreferredSize(Size proposedSize) => Size;

        /// <summary>Passes the mouse and key events of an inner control on as this editor's own.</summary>
        protected void ForwardEvents(Control inner)
        {
            Point ToEdit(MouseEventArgs e) => PointToClient(inner.PointToScreen(e.Location));
            inner.MouseDown += (_, e) => { var p = ToEdit(e); OnMouseDown(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta)); };
            inner.MouseUp += (_, e) => { var p = ToEdit(e); OnMouseUp(new MouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta)); };
            inner.MouseDoubleClick += (_, e) => { var p = ToEdit(e); OnMouseDoubleClick(new DXMouseEventArgs(e.Button, e.Clicks, p.X, p.Y, e.Delta)); };
            inner.Click += (_, e) => OnClick(e);
            inner.DoubleClick += (_, e) => OnDoubleClick(e);
            inner.KeyDown += (_, e) => OnKeyDown(e);
            inner.KeyPress += (_, e) => OnKeyPress(e);
        }
    }

    public class TextEdit : BaseEdit
    {
        internal readonly TextBox TextBox = new TextBox { Dock = DockStyle.Fill, BackColor = SystemColors.Window };
        readonly ToolTip trimmedTextToolTip = new ToolTip();

        public TextEdit() : this(new RepositoryItemTextEdit()) { }

        protected TextEdit(RepositoryItemTextEdit properties)
        {
            Properties = properties;
            properties.ApplyFont = f => TextBox.Font = f;
            properties.Changed += (_, _) => OnPropertiesChanged();
            Controls.Add(TextBox);
            Size = new Size(100, TextBox.PreferredHeight);
            TextBox.TextChanged += (_, _) => OnEditorTextChanged();
            TextBox.MouseEnter += (_, _) => UpdateTrimmedTextToolTip();
            ForwardEvents(TextBox);
        }

        public RepositoryItemTextEdit Properties { get; }

        public override string Text
        {
            get => TextBox.Text;
            set => TextBox.Text = value ?? string.Empty;
        }

        public override Color BackColor
        {
            get => TextBox.BackColor;
            set => TextBox.BackColor = value;
        }

        public void SelectAll() => TextBox.SelectAll();

        public new bool Focus() => TextBox.Focus();

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            TextBox.Focus();
        }

        protected virtual void OnPropertiesChanged()
        {
            TextBox.ReadOnly = Properties.ReadOnly;
        }

        /// <summary>The text changed, by the user or by code.</summary>
        protected virtual void OnEditorTextChanged()
        {
            OnTextChanged(EventArgs.Empty);
            OnEditValueChanged();
        }

        void UpdateTrimmedTextToolTip()
        {
            var trimmed = ShowToolTips && Properties.ShowToolTipForTrimmedText != DefaultBoolean.False &&
                          TextRenderer.MeasureText(TextBox.Text, TextBox.Font).Width > TextBox.ClientSize.Width;
            trimmedTextToolTip.SetToolTip(TextBox, trimmed ? TextBox.Text : null);
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() : base(new RepositoryItemMemoEdit())
        {
            TextBox.Multiline = true;
            TextBox.AcceptsReturn = true;
            TextBox.ScrollBars = ScrollBars.Vertical;
            Size = new Size(100, 96);
        }

        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
    }

    /// <summary>A text box with the Properties.Buttons shown as real buttons at its right.</summary>
    public class ButtonEdit : TextEdit
    {
        readonly Panel buttonPanel = new Panel { Dock = DockStyle.Right, Width = 0 };
        readonly List<Button> buttonPool = new List<Button>();
        readonly ToolTip buttonToolTip = new ToolTip();

        public event ButtonPressedEventHandler? ButtonClick;
        public event ButtonPressedEventHandler? ButtonPressed;

        public ButtonEdit() : this(new RepositoryItemButtonEdit()) { }

        protected ButtonEdit(RepositoryItemButtonEdit properties) : base(properties)
        {
            Controls.Add(buttonPanel);
            TextBox.BringToFront();
            buttonPanel.Resize += (_, _) => UpdateButtons();
        }

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            // Both HideTextEditor and DisableTextEditor only make the text read-only here, whereas
            // DevExpress hides the text box for HideTextEditor and shows just the buttons.
            if (Properties.TextEditStyle != TextEditStyles.Standard)
                TextBox.ReadOnly = true;
            TextBox.Cursor = Properties.TextEditStyle == TextEditStyles.Standard ? Cursors.IBeam : Cursors.Default;
            UpdateButtons();
        }

        /// <summary>Shows one button per visible EditorButton; buttons are reused, never disposed while clicked.</summary>
        void UpdateButtons()
        {
            var x = 0;
            var index = 0;
            foreach (var editorButton in Properties.Buttons)
            {
                if (index == buttonPool.Count) buttonPool.Add(CreateButton());
                var button = buttonPool[index++];
                button.Tag = editorButton;
                // Predefined kinds show a character drawn by KindImage, not the skinned glyphs
                // DevExpress paints.
                button.Image = editorButton.Kind == ButtonPredefines.Glyph ? editorButton.ImageOptions.Image : KindImage(editorButton.Kind);
                button.AccessibleName = editorButton.Tag as string ?? editorButton.Kind.ToString();
                button.Enabled = editorButton.Enabled;
                buttonToolTip.SetToolTip(button, editorButton.ToolTip);
                var width = Math.Max(24, (button.Image?.Width ?? 0) + 8);
                button.SetBounds(x, 0, width, buttonPanel.Height);
                button.Visible = true;
                x += width;
            }
            for (; index < buttonPool.Count; index++)
            {
                buttonPool[index].Visible = false;
                buttonPool[index].Tag = null;
            }
            buttonPanel.Width = x;
        }

        static readonly Dictionary<ButtonPredefines, Image> kindImages = new Dictionary<ButtonPredefines, Image>();

        /// <summary>The glyph of a predefined button, drawn once.</summary>
        static Image KindImage(ButtonPredefines kind)
        {
            if (kindImages.TryGetValue(kind, out var image)) return image;
            var bitmap = new Bitmap(16, 16);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 9F, FontStyle.Bold))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                graphics.DrawString(KindText(kind), font, kind == ButtonPredefines.Delete ? Brushes.Firebrick : Brushes.Black, new RectangleF(0, 0, 16, 16), format);
            }
            return kindImages[kind] = bitmap;
        }

        static string KindText(ButtonPredefines kind) => kind switch
        {
            ButtonPredefines.Delete => "✕",
            ButtonPredefines.Plus => "+",
            ButtonPredefines.Combo => "▾",
            ButtonPredefines.OK => "✓",
            ButtonPredefines.Close => "✗",
            _ => "…"
        };

        Button CreateButton()
        {
            var button = new Button { BackColor = SystemColors.Control, UseVisualStyleBackColor = true, Margin = Padding.Empty, Padding = Padding.Empty, TabStop = false, Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left };
            var pressedByMouse = false;
            button.MouseDown += (_, e) =>
            {
                if (e.Button != MouseButtons.Left || button.Tag is not EditorButton editorButton) return;
                pressedByMouse = true;
                OnEditorButtonPressed(editorButton);
            };
            button.Click += (_, _) =>
            {
                if (button.Tag is not EditorButton editorButton) return;
                OnEditorButtonClick(editorButton, pressedByMouse);
                pressedByMouse = false;
            };
            buttonPanel.Controls.Add(button);
            return button;
        }

        /// <summary>The mouse went down on a button.</summary>
        protected virtual void OnEditorButtonPressed(EditorButton button) => ButtonPressed?.Invoke(this, new ButtonPressedEventArgs(button));

        /// <summary>A button was clicked, by the mouse after OnEditorButtonPressed or from the keyboard.</summary>
        protected virtual void OnEditorButtonClick(EditorButton button, bool pressedByMouse) => ButtonClick?.Invoke(this, new ButtonPressedEventArgs(button));
    }

    /// <summary>A number editor on a NumericUpDown; its value is a decimal.</summary>
    public class SpinEdit : BaseEdit
    {
        readonly NumericUpDown upDown = new NumericUpDown { Dock = DockStyle.Fill, Minimum = -1000000000, Maximum = 1000000000, DecimalPlaces = 2 };

        public SpinEdit()
        {
            Properties = new RepositoryItemSpinEdit();
            Properties.Changed += (_, _) => OnPropertiesChanged();
            Properties.ApplyFont = f => upDown.Font = f;
            Controls.Add(upDown);
            Size = new Size(100, upDown.PreferredHeight);
            upDown.ValueChanged += (_, _) => OnEditValueChanged();
            ForwardEvents(upDown);
        }

        public RepositoryItemSpinEdit Properties { get; }

        public decimal Value
        {
            get => upDown.Value;
            set => upDown.Value = Math.Max(upDown.Minimum, Math.Min(upDown.Maximum, value));
        }

        public override object? EditValue
        {
            get => Value;
            set => Value = value == null ? 0 : Convert.ToDecimal(value);
        }

        public override string Text
        {
            get => upDown.Text;
            set => EditValue = string.IsNullOrWhiteSpace(value) ? 0 : decimal.Parse(value);
        }

        void OnPropertiesChanged()
        {
            upDown.ReadOnly = Properties.ReadOnly;
            upDown.DecimalPlaces = Properties.IsFloatValue ? 2 : 0;
            // Both limits 0 mean no range, as in DevExpress, but this stub still bounds the value
            // to ±1,000,000,000.
            var open = Properties.MinValue == 0 && Properties.MaxValue == 0;
            upDown.Minimum = open ? -1000000000 : Properties.MinValue;
            upDown.Maximum = open ? 1000000000 : Properties.MaxValue;
        }
    }
}
