// Stand-in for DevExpress's Utils and Data types (appearances, format info, enums, GraphicsCache,
// selection-changed arguments) that the plug-in's grid and editors use. Own code on WinForms/GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Center, Far }
    public enum FormatType { None, Numeric }

    public class FormatInfo
    {
        public string FormatString { get; set; } = string.Empty;
        public FormatType FormatType { get; set; }
    }

    public class AppearanceOptions
    {
        public bool UseTextOptions { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseFont { get; set; }
    }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
    }

    /// <summary>Colours, font and alignment of a visual element; Changed fires on a colour or font change.</summary>
    public class AppearanceObject
    {
        Color _back = Color.Empty, _fore = Color.Empty;
        Font _font;
        public event EventHandler Changed;
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public Color BackColor { get => _back; set { _back = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Color ForeColor { get => _fore; set { _fore = value; Changed?.Invoke(this, EventArgs.Empty); } }
        public Font Font { get => _font; set { _font = value; Changed?.Invoke(this, EventArgs.Empty); } }
    }

    public class ImageOptions
    {
        Image _image;
        internal Action<Image> Apply;
        public Image Image { get => _image; set { _image = value; Apply?.Invoke(value); } }
    }

    /// <summary>
    /// Drawing surface handed to custom-draw handlers. While a cell's default look is still to be
    /// painted, drawing calls are kept and replayed after it, so a handler's outline stays on top.
    /// </summary>
    public class GraphicsCache
    {
        readonly List<Action<Graphics>> _pending = new List<Action<Graphics>>();
        internal bool Deferred;
        public GraphicsCache(Graphics graphics) { Graphics = graphics; }
        public Graphics Graphics { get; }

        void Do(Action<Graphics> draw) { if (Deferred) _pending.Add(draw); else draw(Graphics); }
        internal void Flush() { Deferred = false; foreach (var d in _pending) d(Graphics); _pending.Clear(); }

        public void DrawRectangle(Pen pen, Rectangle r) { var p = (Pen)pen.Clone(); Do(g => { g.DrawRectangle(p, r); p.Dispose(); }); }
    }
}

namespace DevExpress.Utils.Paint
{
    using DevExpress.XtraEditors.Controls;

    /// <summary>Paints the small editor buttons of button editors (ellipsis, delete, drop-down).</summary>
    public static class XPaint
    {
        public static void DrawEditorButton(Graphics g, Rectangle r, ButtonPredefines kind)
        {
            using (var back = new SolidBrush(Color.FromArgb(236, 236, 236))) g.FillRectangle(back, r);
            g.DrawRectangle(Pens.DarkGray, r.X, r.Y, r.Width - 1, r.Height - 1);
            int cx = r.X + r.Width / 2, cy = r.Y + r.Height / 2;
            if (kind == ButtonPredefines.Delete)
            {
                using (var pen = new Pen(Color.Firebrick, 2))
                {
                    g.DrawLine(pen, cx - 3, cy - 3, cx + 3, cy + 3);
                    g.DrawLine(pen, cx - 3, cy + 3, cx + 3, cy - 3);
                }
            }
            else if (kind == ButtonPredefines.DropDown)
                g.FillPolygon(Brushes.Black, new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 2) });
            else
                for (int i = -1; i <= 1; i++) g.FillRectangle(Brushes.Black, cx + i * 4 - 1, cy + 2, 2, 2);
        }
    }
}

namespace DevExpress.Data
{
    public enum ColumnSortOrder { Ascending }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : EventArgs { }
}
