// Stand-in for DevExpress.Utils.ToolTipController, ToolTipControlInfo and DXMouseEventArgs (DevExpress WinForms):
// tooltips shown through a Windows Forms ToolTip for whatever object the handler names under the mouse.
namespace DevExpress.Utils
{
    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text)
        {
            Object = obj;
            Text = text;
        }

        public object Object { get; }

        public string Text { get; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control selectedControl, Point controlMousePosition)
        {
            SelectedControl = selectedControl;
            ControlMousePosition = controlMousePosition;
        }

        public Control SelectedControl { get; }

        public Point ControlMousePosition { get; }

        public ToolTipControlInfo? Info { get; set; }
    }

    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    public class ToolTipController : IDisposable
    {
        readonly ToolTip toolTip = new ToolTip { ShowAlways = true };
        readonly Dictionary<Control, object?> shownObjects = new Dictionary<Control, object?>();

        public event ToolTipControllerGetActiveObjectInfoEventHandler? GetActiveObjectInfo;

        /// <summary>Starts asking for tooltips while the mouse moves over the control.</summary>
        public void SetControl(Control control)
        {
            if (shownObjects.ContainsKey(control)) return;
            shownObjects[control] = null;
            control.MouseMove += OnMouseMove;
            control.MouseLeave += OnMouseLeave;
        }

        public void RemoveControl(Control control)
        {
            if (!shownObjects.Remove(control)) return;
            control.MouseMove -= OnMouseMove;
            control.MouseLeave -= OnMouseLeave;
            toolTip.SetToolTip(control, null);
        }

        void OnMouseMove(object? sender, MouseEventArgs e)
        {
            var control = (Control)sender!;
            var args = new ToolTipControllerGetActiveObjectInfoEventArgs(control, e.Location);
            GetActiveObjectInfo?.Invoke(this, args);
            var obj = args.Info?.Object;
            if (Equals(obj, shownObjects[control])) return;
            shownObjects[control] = obj;
            toolTip.SetToolTip(control, args.Info?.Text);
        }

        void OnMouseLeave(object? sender, EventArgs e)
        {
            var control = (Control)sender!;
            shownObjects[control] = null;
            toolTip.SetToolTip(control, null);
        }

        public void Dispose() => toolTip.Dispose();
    }

    /// <summary>Mouse arguments whose Handled stops the editor's own handling of the event.</summary>
    public class DXMouseEventArgs : MouseEventArgs
    {
        public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta)
            : base(buttons, clicks, x, y, delta) { }

        public bool Handled { get; set; }

        /// <summary>
        /// When e is a plain MouseEventArgs a new object is made, so Handled set on it is read by
        /// nothing here; DevExpress editors raise their mouse events with DXMouseEventArgs and skip
        /// their own handling when Handled is set.
        /// </summary>
        public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e) =>
            e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
    }
}
