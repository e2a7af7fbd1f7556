// Stand-in for DevExpress's XtraPrinting (printing system and page settings) and for the grid's
// PDF/XLSX export, handing the files on to PDFsharp and MiniExcel. Own code.
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Utils;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.XtraPrinting
{
    /// <summary>
    /// Imitates DevExpress printing types, keeping only page orientation and paper kind, and adds
    /// an exporter that writes a grid view's printable columns and rows to a PDF through PDFsharp
    /// or to an XLSX sheet through MiniExcel, with the RTF page header reduced to plain text lines
    /// above the table.
    /// </summary>
    public interface IPrintingSystem { }

    public class XtraPageSettingsBase
    {
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; } = PaperKind.A4;
    }

    public class PrintingSystemBase : IPrintingSystem
    {
        public XtraPageSettingsBase PageSettings { get; } = new XtraPageSettingsBase();
    }

    /// <summary>Writes a grid view's printable columns and all its rows to PDF or XLSX.</summary>
    internal static class GridExporter
    {
        static readonly object FontLock = new object();

        static string[] HeaderLines(GridView view)
        {
            var text = RtfToText(view.OptionsPrint.RtfPageHeader);
            return text.Split('\n').Select(l => l.TrimEnd()).SkipWhile(l => l.Trim() == "").Reverse().SkipWhile(l => l.Trim() == "").Reverse().ToArray();
        }

        /// <summary>Plain text of the RTF page header: control words and the font table dropped, \par as new line.</summary>
        internal static string RtfToText(string rtf)
        {
            var sb = new StringBuilder();
            var skip = new Stack<bool>();
            bool skipping = false;
            var m = Regex.Matches(rtf, @"\\([a-z]{1,32})(-?\d{1,10})? ?|([{}])|(.)", RegexOptions.Singleline);
            foreach (Match t in m)
            {
                string word = t.Groups[1].Value, brace = t.Groups[3].Value, ch = t.Groups[4].Value;
                if (brace == "{") { skip.Push(skipping); continue; }
                if (brace == "}") { skipping = skip.Count > 0 && skip.Pop(); continue; }
                if (word != "")
                {
                    if (word == "fonttbl") { skipping = true; continue; }
                    if (skipping) continue;
                    if (word == "par") sb.Append('\n');
                    continue;
                }
                if (ch != "" && !skipping) sb.Append(ch);
            }
            return sb.ToString();
        }

        static List<string[]> Cells(GridView view, List<GridColumn> cols)
        {
            var rows = new List<string[]>();
            for (int h = 0; h < view.DataRowCount; h++) rows.Add(cols.Select(c => view.GetRowCellDisplayText(h, c)).ToArray());
            return rows;
        }

        // ---------- PDF ----------
        class FontResolver : IFontResolver
        {
            /// <summary>
            /// In this stub every family name maps to one regular or one bold face and the italic
            /// flag is dropped, so the grid's own appearance fonts never reach the PDF. DevExpress
            /// instead exports with the appearance fonts.
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic) => new FontResolverInfo(isBold ? "Bold" : "Regular");
            public byte[] GetFont(string faceName)
            {
                var names = faceName == "Bold" ? new[] { "DejaVuSans-Bold.ttf", "arialbd.ttf", "LiberationSans-Bold.ttf" } : new[] { "DejaVuSans.ttf", "arial.ttf", "LiberationSans-Regular.ttf" };
                foreach (var dir in new[] { "/usr/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) })
                    if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir))
                        foreach (var n in names)
                        {
                            var f = Directory.GetFiles(dir, n, SearchOption.AllDirectories).FirstOrDefault();
                            if (f != null) return File.ReadAllBytes(f);
                        }
                throw new FileNotFoundException("No TrueType font (DejaVu Sans or Arial) found for the PDF export.");
            }
        }

        internal static void ToPdf(GridView view, string path)
        {
            lock (FontLock) if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new FontResolver();
            var ps = view.PreparePrinting().PageSettings;
            // PageSettings.PaperKind is never read here, so every page is A4 in points and is only
            // turned by Landscape. DevExpress export follows the paper kind that is set.
            var size = new XSize(595, 842); // A4, the paper the plug-in sets
            if (ps.Landscape) size = new XSize(size.Height, size.Width);
            var cols = view.PrintableColumns.ToList();
            var rows = Cells(view, cols);
            var font = new XFont("DejaVu Sans", 7, XFontStyleEx.Regular);
            var bold = new XFont("DejaVu Sans", 7, XFontStyleEx.Bold);
            var headFont = new XFont("DejaVu Sans", 9, XFontStyleEx.Regular);
            const double margin = 28, rowH = 13, headLineH = 12;
            double width = size.Width - 2 * margin;
            double total = Math.Max(1, cols.Sum(c => Math.Max(c.Width, c.MinWidth)));
            var widths = cols.Select(c => Math.Max(c.Width, c.MinWidth) * width / total).ToArray();
            var header = HeaderLines(view);
            int headerCount = header.Length;
            double tableTop = margin + headerCount * headLineH + (headerCount > 0 ? 8 : 0);
            int perPage = Math.Max(1, (int)((size.Height - margin - tableTop) / rowH) - 1);
            int pages = Math.Max(1, (rows.Count + perPage - 1) / perPage);

            using (var doc = new PdfDocument())
            {
                // PDFsharp's deflate output fails its checksum under Mono, so streams stay uncompressed.
                doc.Options.NoCompression = true;
                doc.Options.CompressContentStreams = false;
                for (int p = 0; p < pages; p++)
                {
                    var page = doc.AddPage();
                    page.Width = XUnit.FromPoint(size.Width);
                    page.Height = XUnit.FromPoint(size.Height);
                    using (var g = XGraphics.FromPdfPage(page))
                    {
                        double y = margin;
                        foreach (var line in header)
                        {
                            g.DrawString(line, headFont, XBrushes.Black, new XRect(margin, y, width, headLineH), XStringFormats.CenterLeft);
                            y += headLineH;
                        }
                        y = tableTop;
                        DrawRow(g, cols.Select(c => c.Caption).ToArray(), widths, margin, y, rowH, bold, XBrushes.LightGray, cols, true);
                        y += rowH;
                        for (int i = p * perPage; i < Math.Min(rows.Count, (p + 1) * perPage); i++)
                        {
                            var back = view.OptionsPrint.EnableAppearanceOddRow && i % 2 == 1 ? new XSolidBrush(XColor.FromArgb(242, 242, 242)) : null;
                            DrawRow(g, rows[i], widths, margin, y, rowH, font, back, cols, false);
                            y += rowH;
                        }
                    }
                }
                doc.Save(path);
            }
        }

        static void DrawRow(XGraphics g, string[] cells, double[] widths, double x, double y, double h, XFont font, XBrush back, List<GridColumn> cols, bool header)
        {
            for (int i = 0; i < cells.Length; i++)
            {
                var r = new XRect(x, y, widths[i], h);
                if (back != null) g.DrawRectangle(back, r);
                g.DrawRectangle(new XPen(XColors.Gray, 0.4), r);
                var text = Fit(g, cells[i] ?? "", font, widths[i] - 4);
                var fmt = !header && cols[i].AppearanceCell.TextOptions.HAlignment == HorzAlignment.Far ? XStringFormats.CenterRight
                    : header || cols[i].AppearanceCell.TextOptions.HAlignment == HorzAlignment.Center ? XStringFormats.Center : XStringFormats.CenterLeft;
                g.DrawString(text, font, XBrushes.Black, new XRect(r.X + 2, r.Y, r.Width - 4, r.Height), fmt);
                x += widths[i];
            }
        }

        static string Fit(XGraphics g, string s, XFont font, double width)
        {
            s = s.Replace('\n', ' ').Replace('\r', ' ');
            if (g.MeasureString(s, font).Width <= width) return s;
            while (s.Length > 0 && g.MeasureString(s + "…", font).Width > width) s = s.Substring(0, s.Length - 1);
            return s + "…";
        }

        // ---------- XLSX ----------
        internal static void ToXlsx(GridView view, string path)
        {
            view.PreparePrinting();
            var cols = view.PrintableColumns.ToList();
            var keys = Enumerable.Range(0, Math.Max(1, cols.Count)).Select(i => "C" + i).ToArray();
            var sheet = new List<Dictionary<string, object>>();
            Func<IList<object>, Dictionary<string, object>> row = vals =>
            {
                var d = new Dictionary<string, object>();
                for (int i = 0; i < keys.Length; i++) d[keys[i]] = i < vals.Count ? vals[i] : null;
                return d;
            };
            var header = HeaderLines(view);
            foreach (var line in header) sheet.Add(row(new object[] { line }));
            if (header.Length > 0) sheet.Add(row(new object[0]));
            sheet.Add(row(cols.Select(c => (object)c.Caption).ToList()));
            for (int h = 0; h < view.DataRowCount; h++)
                sheet.Add(row(cols.Select(c => CellValue(view, h, c)).ToList()));
            if (File.Exists(path)) File.Delete(path);
            MiniExcelLibs.MiniExcel.SaveAs(path, sheet, printHeader: false, sheetName: "Sayfa1",
                configuration: new MiniExcelLibs.OpenXml.OpenXmlConfiguration { FreezeRowCount = 0 });
        }

        static object CellValue(GridView view, int h, GridColumn c)
        {
            var v = view.GetRowCellValue(h, c);
            if (v is DateTime || v is int || v is long || v is decimal || v is double || v is float) return v;
            return view.GetRowCellDisplayText(h, c);
        }
    }
}
