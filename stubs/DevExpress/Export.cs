// Stand-in for the DevExpress grid exporter, written from this project's callers (page code and markup).
// Writes the grid's captions and rows (visible data columns, filtered, sorted and formatted as shown)
// as a PDF (PDFsharp), XLS (an HTML table Excel opens), RTF table or CSV download, then ends the response.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.Web.ASPxGridView.Export
{
    public class ASPxGridViewExporter : Control
    {
        /// <summary>
        /// The download is named after GridViewID. This stub has no FileName property, which the
        /// DevExpress exporter uses for the file name.
        /// </summary>
        public string GridViewID { get; set; }

        // The captions line followed by the grid's rows as shown.
        private List<string[]> Lines()
        {
            ASPxGridView grid = (ASPxGridView)Dx.Find(this, GridViewID);
            List<GridViewDataColumn> columns = grid.Columns.OfType<GridViewDataColumn>().Where(c => c.Visible).ToList();
            List<string[]> lines = new List<string[]> { columns.Select(c => c.Caption ?? c.FieldName).ToArray() };
            foreach (DataRowView r in grid.Rows())
                lines.Add(columns.Select(c => grid.Format(c, r)).ToArray());
            return lines;
        }

        private void Send(string extension, string contentType, byte[] body)
        {
            HttpResponse response = Page.Response;
            response.Clear();
            response.ContentType = contentType;
            response.AddHeader("Content-Disposition", "attachment; filename=" + GridViewID + "." + extension);
            response.BinaryWrite(body);
            response.End();
        }

        // A text download: head, each line (given its number, 0 for the captions) as text, tail.
        private void Send(string extension, string contentType, string head, Func<string[], int, string> line, string tail)
        {
            Send(extension, contentType, Encoding.UTF8.GetBytes(head + string.Concat(Lines().Select(line)) + tail));
        }

        public void WriteCsvToResponse()
        {
            Send("csv", "text/csv", "", (l, r) => string.Join(",", l.Select(v => v.IndexOfAny(",\"\r\n".ToCharArray()) < 0 ? v : "\"" + v.Replace("\"", "\"\"") + "\"")) + "\r\n", "");
        }

        public void WriteXlsToResponse()
        {
            // DevExpress writes a true binary XLS workbook here. This HTML table opens in Excel
            // only because of the .xls extension and the content type.
            Send("xls", "application/vnd.ms-excel", "<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body><table border=\"1\">",
                (l, r) => "<tr>" + string.Concat(l.Select(v => string.Format(r == 0 ? "<th>{0}</th>" : "<td>{0}</td>", HttpUtility.HtmlEncode(v)))) + "</tr>", "</table></body></html>");
        }

        public void WriteRtfToResponse()
        {
            Send("rtf", "application/rtf", @"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\fs18 ",
                (l, r) => @"\trowd\trgaph60" + string.Concat(l.Select((v, i) => @"\cellx" + (i + 1) * 9000 / l.Length)) + @"\pard\intbl"
                    + string.Concat(l.Select(v => string.Format(r == 0 ? @"\b {0}\b0\cell" : @" {0}\cell", Regex.Replace(v, @"[\\{}]|[^\x00-\x7f]", m => m.Value[0] > 127 ? @"\u" + (int)m.Value[0] + "?" : "\\" + m.Value)))) + "\\row\r\n", "}");
        }

        public void WritePdfToResponse()
        {
            // The PDF is laid out with PDFsharp in Arial, without the grid's styles, whereas
            // DevExpress renders it through its own printing system.
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            List<string[]> lines = Lines();
            PdfDocument document = new PdfDocument();
            document.Options.CompressContentStreams = false;
            XFont font = null, bold = null;
            XGraphics g = null;
            double[] widths = null;
            double y = 0, height = 0;
            for (int r = 0; r < lines.Count; r++)
            {
                if (r == 0 || y > height - 40)
                {
                    PdfPage page = document.AddPage();
                    page.Orientation = lines[0].Length > 5 ? PageOrientation.Landscape : PageOrientation.Portrait;
                    height = page.Height.Point;
                    g = XGraphics.FromPdfPage(page);
                    y = 40;
                    if (r == 0)
                    {
                        // Each column as wide as its widest text in bold at 8 points; where they don't fit the page, the font is made smaller.
                        bold = new XFont("Arial", 8, XFontStyleEx.Bold);
                        widths = lines[0].Select((c, i) => lines.Max(l => g.MeasureString(l[i], bold).Width) + 4).ToArray();
                        double scale = Math.Min(1, (page.Width.Point - 80) / widths.Sum());
                        widths = widths.Select(w => w * scale).ToArray();
                        font = new XFont("Arial", 8 * scale);
                        bold = new XFont("Arial", 8 * scale, XFontStyleEx.Bold);
                    }
                    else
                        Line(g, lines[0], bold, widths, ref y);
                }
                Line(g, lines[r], r == 0 ? bold : font, widths, ref y);
            }
            MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            Send("pdf", "application/pdf", stream.ToArray());
        }

        private static void Line(XGraphics g, string[] line, XFont font, double[] widths, ref double y)
        {
            double x = 40;
            for (int i = 0; i < line.Length; i++)
            {
                g.DrawString(line[i], font, XBrushes.Black, new XPoint(x, y), XStringFormats.TopLeft);
                x += widths[i];
            }
            y += 13;
        }
    }
}
