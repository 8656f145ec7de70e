// STAND-IN for the DevExpress ASPxGridViewExporter (see Core.cs). Writes the grid's rows that pass
// its filter row and its visible data columns (caption header, then the cells' display text) as a
// file download: CSV and RTF by hand, XLS with NPOI (HSSF), PDF with PDFsharp (DejaVu Sans font).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using NPOI.HSSF.UserModel;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.Web.ASPxGridView.Export;

/// <summary>
/// Builds a Sheet from the grid's export columns and rows, keeping each cell's raw value and its
/// display text. Write then passes the Sheet to the Csv, Rtf, Xls or Pdf maker and sends the bytes
/// as an attachment, ending the response. Widths gives each column's character width, capped at 40
/// plus 2, which the RTF, XLS and PDF makers scale into column sizes.
/// </summary>
public class ASPxGridViewExporter : Control
{
    public string GridViewID { get; set; }
    public string FileName { get; set; }
    public bool Landscape { get; set; }

    public void WritePdfToResponse() => Write("pdf", "application/pdf", Pdf);
    public void WriteXlsToResponse() => Write("xls", "application/vnd.ms-excel", Xls);
    public void WriteRtfToResponse() => Write("rtf", "application/rtf", Rtf);
    public void WriteCsvToResponse() => Write("csv", "text/csv", Csv);

    protected override void Render(HtmlTextWriter writer) { }

    static Control Find(Control root, string id)
    {
        if (root.ID == id) return root;
        foreach (Control c in root.Controls) { var f = Find(c, id); if (f != null) return f; }
        return null;
    }

    sealed class Sheet
    {
        public string[] Head;
        public List<object[]> Raw = new List<object[]>();
        public List<string[]> Text = new List<string[]>();
        public bool Landscape;
        public int[] Widths() => Enumerable.Range(0, Head.Length)
            .Select(i => Math.Min(40, Math.Max(Head[i].Length, Text.Count == 0 ? 0 : Text.Max(r => r[i].Length))) + 2).ToArray();
    }

    void Write(string ext, string contentType, Func<Sheet, byte[]> make)
    {
        var grid = (NamingContainer?.FindControl(GridViewID) ?? Find(Page, GridViewID)) as ASPxGridView
            ?? throw new InvalidOperationException("GridViewID '" + GridViewID + "' is not an ASPxGridView.");
        var cols = grid.ExportColumns();
        var s = new Sheet { Head = cols.Select(c => c.HeaderText).ToArray(), Landscape = Landscape };
        foreach (var r in grid.ExportRows())
        {
            var raw = cols.Select(c => ASPxGridView.Value(r, c.FieldName)).ToArray();
            s.Raw.Add(raw);
            s.Text.Add(cols.Select((c, i) => c.Text(raw[i])).ToArray());
        }
        var bytes = make(s);
        var resp = Page.Response;
        resp.Clear();
        resp.ContentType = contentType;
        resp.AddHeader("Content-Disposition", "attachment; filename=\"" + (string.IsNullOrEmpty(FileName) ? GridViewID : FileName) + "." + ext + "\"");
        resp.BinaryWrite(bytes);
        resp.End();
    }

    static byte[] Csv(Sheet s)
    {
        var sb = new StringBuilder();
        foreach (var row in new[] { s.Head }.Concat(s.Text))
            sb.Append(string.Join(",", row.Select(v => v.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0 || v.Trim() != v ? "\"" + v.Replace("\"", "\"\"") + "\"" : v))).Append("\r\n");
        return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(sb.ToString())).ToArray();
    }

    static byte[] Rtf(Sheet s)
    {
        string Esc(string v)
        {
            var b = new StringBuilder();
            foreach (var ch in v)
                if (ch == '\\' || ch == '{' || ch == '}') b.Append('\\').Append(ch);
                else if (ch == '\n') b.Append("\\line ");
                else if (ch == '\r') { }
                else if (ch > 127) b.Append("\\u").Append((int)(short)ch).Append('?');
                else b.Append(ch);
            return b.ToString();
        }
        var w = s.Widths();
        int total = s.Landscape ? 14400 : 10080, sum = w.Sum();
        var sb = new StringBuilder("{\\rtf1\\ansi\\deff0{\\fonttbl{\\f0\\fswiss Arial;}}");
        if (s.Landscape) sb.Append("\\landscape\\paperw15840\\paperh12240");
        sb.Append("\\margl720\\margr720\\fs16\n");
        void Row(string[] cells, bool bold)
        {
            sb.Append("\\trowd\\trgaph60");
            for (int i = 0, x = 0; i < cells.Length; i++)
                sb.Append("\\clbrdrt\\brdrs\\clbrdrl\\brdrs\\clbrdrb\\brdrs\\clbrdrr\\brdrs\\cellx").Append(x += Math.Max(300, total * w[i] / Math.Max(1, sum)));
            sb.Append("\\pard\\intbl");
            foreach (var c in cells) sb.Append(bold ? "{\\b " : "{").Append(Esc(c)).Append("}\\cell ");
            sb.Append("\\row\n");
        }
        Row(s.Head, true);
        foreach (var r in s.Text) Row(r, false);
        sb.Append("\\pard\\par}");
        return Encoding.ASCII.GetBytes(sb.ToString());
    }

    static byte[] Xls(Sheet s)
    {
        var wb = new HSSFWorkbook();
        var sh = wb.CreateSheet("Sheet1");
        var font = wb.CreateFont();
        font.IsBold = true;
        var bold = wb.CreateCellStyle();
        bold.SetFont(font);
        var hr = sh.CreateRow(0);
        for (int i = 0; i < s.Head.Length; i++) { var c = hr.CreateCell(i); c.SetCellValue(s.Head[i]); c.CellStyle = bold; }
        for (int r = 0; r < s.Text.Count; r++)
        {
            var row = sh.CreateRow(r + 1);
            for (int i = 0; i < s.Head.Length; i++)
            {
                var v = s.Raw[r][i];
                var tc = v == null ? TypeCode.Empty : Type.GetTypeCode(v.GetType());
                // Numbers shown as themselves stay numeric cells; everything else is the display text.
                if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal && Convert.ToString(v) == s.Text[r][i]) row.CreateCell(i).SetCellValue(Convert.ToDouble(v));
                else row.CreateCell(i).SetCellValue(s.Text[r][i]);
            }
        }
        var w = s.Widths();
        for (int i = 0; i < w.Length; i++) sh.SetColumnWidth(i, w[i] * 256);
        using (var ms = new MemoryStream()) { wb.Write(ms); return ms.ToArray(); }
    }

    /// <summary>PDFsharp has no system fonts on Linux: every face maps to DejaVu Sans (fonts-dejavu-core).</summary>
    sealed class FontResolver : IFontResolver
    {
        static readonly string[] Dirs = { "/usr/share/fonts/truetype/dejavu/", "/usr/share/fonts/dejavu/", "/usr/share/fonts/TTF/" };
        public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic) => new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans");
        public byte[] GetFont(string faceName)
        {
            foreach (var d in Dirs) if (File.Exists(d + faceName + ".ttf")) return File.ReadAllBytes(d + faceName + ".ttf");
            throw new FileNotFoundException(faceName + ".ttf not found (install fonts-dejavu-core)");
        }
    }

    static readonly object fontLock = new();

    static byte[] Pdf(Sheet s)
    {
        lock (fontLock) if (GlobalFontSettings.FontResolver == null) GlobalFontSettings.FontResolver = new FontResolver();
        var doc = new PdfDocument();
        XFont font = new XFont("DejaVu Sans", 8), bold = new XFont("DejaVu Sans", 8, XFontStyleEx.Bold);
        const double margin = 30, rowH = 14;
        var w = s.Widths();
        PdfPage page = null;
        XGraphics g = null;
        double y = 0, width = 0;
        double[] cw = null;
        void Line(string[] cells, XFont f)
        {
            double x = margin;
            for (int i = 0; i < cells.Length; i++)
            {
                g.DrawRectangle(XPens.Gray, x, y, cw[i], rowH);
                var t = cells[i];
                while (t.Length > 0 && g.MeasureString(t, f).Width > cw[i] - 4) t = t.Substring(0, t.Length - 1);
                g.DrawString(t, f, XBrushes.Black, new XRect(x + 2, y, cw[i] - 4, rowH), XStringFormats.CenterLeft);
                x += cw[i];
            }
            y += rowH;
        }
        void NewPage()
        {
            g?.Dispose();
            page = doc.AddPage();
            page.Size = PageSize.A4;
            // In this stub a PDF page also turns landscape when the grid has more than six
            // columns, whereas the DevExpress exporter follows only its Landscape setting.
            page.Orientation = s.Landscape || s.Head.Length > 6 ? PageOrientation.Landscape : PageOrientation.Portrait;
            g = XGraphics.FromPdfPage(page);
            width = page.Width.Point - 2 * margin;
            cw = w.Select(x => width * x / Math.Max(1, w.Sum())).ToArray();
            y = margin;
            Line(s.Head, bold);
        }
        NewPage();
        foreach (var r in s.Text)
        {
            if (y + rowH > page.Height.Point - margin) NewPage();
            Line(r, font);
        }
        g.Dispose();
        using (var ms = new MemoryStream()) { doc.Save(ms, false); return ms.ToArray(); }
    }
}
