// Stand-in for DevExpress.XtraBars.BarManager, Bar and BarDockControl (DevExpress WinForms): the main menu
// bar becomes a Windows Forms MenuStrip and the status bar a StatusStrip, placed in the form's dock controls.
using System.ComponentModel;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Standalone
    }

    [Flags]
    public enum BarCanDockStyle
    {
        None = 0,
        Floating = 1,
        Left = 2,
        Top = 4,
        Right = 8,
        Bottom = 16,
        Standalone = 32,
        All = Floating | Left | Top | Right | Bottom | Standalone
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawDragBorder { get; set; } = true;
        public bool MultiLine { get; set; }
        public bool UseWholeRow { get; set; }
    }

    public class Bar
    {
        public string BarName { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
        /// <summary>
        /// DockCol, DockRow, CanDockStyle and OptionsBar are only stored in this stub, and bars are
        /// placed in the order of the Bars list, while DevExpress orders the bars of a dock by
        /// DockRow and DockCol and applies these options.
        /// </summary>
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public BarOptions OptionsBar { get; } = new BarOptions();
        public LinksPersistInfo LinksPersistInfo { get; } = new LinksPersistInfo();
    }

    public class Bars : List<Bar>
    {
    }

    /// <summary>The strip of one side of the form that holds the bars docked there.</summary>
    public class BarDockControl : Panel
    {
        public BarManager Manager { get; set; }

        internal void FitBars() => SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.Size);

        /// <summary>Keeps the strip as high (or wide) as the bars it holds, whatever size it is given.</summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            var strips = Controls.OfType<ToolStrip>().ToList();
            if (strips.Count > 0 && (Dock == DockStyle.Top || Dock == DockStyle.Bottom))
                height = strips.Sum(s => s.PreferredSize.Height);
            else if (strips.Count > 0 && (Dock == DockStyle.Left || Dock == DockStyle.Right))
                width = strips.Sum(s => s.PreferredSize.Width);
            base.SetBoundsCore(x, y, width, height, specified);
        }
    }

    public class BarDockControls : List<BarDockControl>
    {
    }

    public class BarManager : Component, ISupportInitialize
    {
        public BarManager() { }

        public BarManager(IContainer container) { container.Add(this); }

        public bool AllowCustomization { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public Bars Bars { get; } = new Bars();
        public BarDockControls DockControls { get; } = new BarDockControls();
        public BarItems Items { get; } = new BarItems();
        public Control Form { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public int MaxItemId { get; set; }

        public void BeginInit() { }

        /// <summary>Puts the bars on the form: the main menu as a menu strip, the others as status strips.</summary>
        public void EndInit()
        {
            if (Form == null) return;
            foreach (var bar in Bars)
            {
                // Every bar other than MainMenu becomes a StatusStrip here, whether or not it is
                // StatusBar, while in DevExpress a bar that is neither the main menu nor the
                // status bar is an ordinary toolbar.
                ToolStrip strip = bar == MainMenu
                    ? new MenuStrip()
                    : new StatusStrip();
                strip.Text = bar.Text;
                strip.Items.AddRange(bar.LinksPersistInfo.CreateToolStripItems(bar == MainMenu));
                if (strip is MenuStrip menu && Form is Form form) form.MainMenuStrip = menu;
                Dock(strip, bar.DockStyle);
            }
        }

        void Dock(ToolStrip strip, BarDockStyle style)
        {
            var side = style switch
            {
                BarDockStyle.Left => System.Windows.Forms.DockStyle.Left,
                BarDockStyle.Right => System.Windows.Forms.DockStyle.Right,
                BarDockStyle.Bottom => System.Windows.Forms.DockStyle.Bottom,
                _ => System.Windows.Forms.DockStyle.Top
            };
            var dockControl = DockControls.FirstOrDefault(d => d.Dock == side);
            if (dockControl == null)
            {
                strip.Dock = side;
                Form.Controls.Add(strip);
                return;
            }
            var across = side == System.Windows.Forms.DockStyle.Top || side == System.Windows.Forms.DockStyle.Bottom;
            strip.Dock = across ? System.Windows.Forms.DockStyle.Top : System.Windows.Forms.DockStyle.Left;
            dockControl.Controls.Add(strip);
            dockControl.FitBars();
        }
    }
}
