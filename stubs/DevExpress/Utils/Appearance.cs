// Stand-in for DevExpress.Utils appearances and DevExpress.Utils.Drawing.GraphicsCache (DevExpress WinForms).
using System.Drawing.Drawing2D;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        /// <summary>
        /// Only UseFont is kept, so setting ForeColor or BackColor raises no flag; DevExpress has a
        /// Use flag for each such property and sets it when the property is assigned.
        /// </summary>
        public bool UseFont { get; set; }
    }

    /// <summary>Font and colours of a control part; a font set here is applied to the owning control.</summary>
    public class AppearanceObject
    {
        readonly Action<Font>? applyFont;
        Font? font;

        public AppearanceObject() { }

        internal AppearanceObject(Action<Font> applyFont) { this.applyFont = applyFont; }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Font Font
        {
            get => font ?? Control.DefaultFont;
            set { font = value; Options.UseFont = true; applyFont?.Invoke(value); }
        }

        public Color ForeColor { get; set; } = SystemColors.WindowText;

        public Color BackColor { get; set; } = SystemColors.Window;

        public Color GetForeColor() => ForeColor;

        public Brush GetForeBrush(GraphicsCache cache) => cache.GetSolidBrush(ForeColor);

        public StringFormat GetStringFormat() => new StringFormat(StringFormatFlags.NoWrap)
        {
            LineAlignment = StringAlignment.Center,
            Trimming = StringTrimming.EllipsisCharacter
        };

        public void DrawBackground(GraphicsCache cache, Rectangle bounds) => cache.Graphics.FillRectangle(cache.GetSolidBrush(BackColor), bounds);
    }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>Draws on a Graphics, keeping the brushes it hands out until disposed.</summary>
    public class GraphicsCache : IDisposable
    {
        readonly Dictionary<Color, SolidBrush> brushes = new Dictionary<Color, SolidBrush>();

        public GraphicsCache(Graphics graphics) { Graphics = graphics; }

        public Graphics Graphics { get; }

        public Brush GetSolidBrush(Color color)
        {
            if (!brushes.TryGetValue(color, out var brush))
                brushes[color] = brush = new SolidBrush(color);
            return brush;
        }

        public void DrawLine(Point p1, Point p2, Color color, int thickness)
        {
            using var pen = new Pen(color, thickness);
            Graphics.DrawLine(pen, p1, p2);
        }

        public void DrawImage(Image image, Point point) => Graphics.DrawImage(image, new Rectangle(point, image.Size));

        public void DrawString(string text, Font font, Brush brush, Rectangle bounds, StringFormat format) =>
            Graphics.DrawString(text, font, brush, bounds, format);

        public void Dispose()
        {
            foreach (var brush in brushes.Values) brush.Dispose();
            brushes.Clear();
        }
    }
}
