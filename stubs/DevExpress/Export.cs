// Stand-in for the DevExpress grid exporter, written from this project's callers (page code and markup).
// Writes the grid's captions and rows (visible data columns, filtered, sorted and formatted as shown)
// as a PDF (PDFsharp), XLS (an HTML table Excel opens), RTF table or CSV download, then ends the response.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.UI;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.Web.ASPxGridView.Export
{
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }

        // The captions row followed by the grid's rows as shown.
        private List<string[]> Lines()
        {
            ASPxGridView grid = (ASPxGridView)(NamingContainer.FindControl(GridViewID) ?? Page.FindControl(GridViewID));
            List<GridViewDataColumn> columns = grid.Columns.FindAll(c => c.Visible && c is GridViewDataColumn).ConvertAll(c => (GridViewDataColumn)c);
            DataView rows = grid.Rows();
            List<string[]> lines = new List<string[]>();
            lines.Add(columns.ConvertAll(c => c.Caption ?? c.FieldName).ToArray());
            for (int r = 0; rows != null && r < rows.Count; r++)
            {
                lines.Add(columns.ConvertAll(c => grid.Format(c, rows[r])).ToArray());
            }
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

        public void WriteCsvToResponse()
        {
            StringBuilder sb = new StringBuilder();
            foreach (string[] line in Lines())
            {
                sb.Append(string.Join(",", Array.ConvertAll(line, v => v.IndexOfAny(new[] { ',', '"', '\n', '\r' }) >= 0 ? "\"" + v.Replace("\"", "\"\"") + "\"" : v)) + "\r\n");
            }
            Send("csv", "text/csv", Encoding.UTF8.GetBytes(sb.ToString()));
        }

        public void WriteXlsToResponse()
        {
            StringBuilder sb = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\" /></head><body><table border=\"1\">");
            string cell = "th";
            foreach (string[] line in Lines())
            {
                sb.Append("<tr>");
                foreach (string v in line)
                {
                    sb.Append("<" + cell + ">" + HttpUtility.HtmlEncode(v) + "</" + cell + ">");
                }
                sb.Append("</tr>");
                cell = "td";
            }
            Send("xls", "application/vnd.ms-excel", Encoding.UTF8.GetBytes(sb.Append("</table></body></html>").ToString()));
        }

        public void WriteRtfToResponse()
        {
            StringBuilder sb = new StringBuilder(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\fs18 ");
            List<string[]> lines = Lines();
            for (int r = 0; r < lines.Count; r++)
            {
                sb.Append(@"\trowd\trgaph60");
                for (int i = 0; i < lines[r].Length; i++)
                {
                    sb.Append(@"\cellx" + (i + 1) * 9000 / lines[r].Length);
                }
                sb.Append(@"\pard\intbl");
                foreach (string v in lines[r])
                {
                    sb.Append(r == 0 ? @"\b " : " ");
                    foreach (char ch in v)
                    {
                        sb.Append(ch == '\\' || ch == '{' || ch == '}' ? "\\" + ch : ch > 127 ? @"\u" + (int)ch + "?" : ch.ToString());
                    }
                    sb.Append(r == 0 ? @"\b0\cell" : @"\cell");
                }
                sb.Append("\\row\r\n");
            }
            Send("rtf", "application/rtf", Encoding.ASCII.GetBytes(sb.Append("}").ToString()));
        }

        public void WritePdfToResponse()
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
            }
            List<string[]> lines = Lines();
            PdfDocument document = new PdfDocument();
            XFont font = new XFont("Arial", 8);
            XFont bold = new XFont("Arial", 8, XFontStyleEx.Bold);
            XGraphics g = null;
            double y = 0;
            double height = 0;
            for (int r = 1; r <= lines.Count; r++)
            {
                if (g == null || y > height - 40)
                {
                    PdfPage page = document.AddPage();
                    page.Orientation = lines[0].Length > 5 ? PdfSharp.PageOrientation.Landscape : PdfSharp.PageOrientation.Portrait;
                    height = page.Height.Point;
                    g = XGraphics.FromPdfPage(page);
                    y = 40;
                    Line(g, lines[0], bold, page.Width.Point, ref y);
                }
                if (r < lines.Count)
                {
                    Line(g, lines[r], font, g.PageSize.Width, ref y);
                }
            }
            MemoryStream stream = new MemoryStream();
            document.Save(stream, false);
            Send("pdf", "application/pdf", stream.ToArray());
        }

        private static void Line(XGraphics g, string[] line, XFont font, double pageWidth, ref double y)
        {
            double width = (pageWidth - 80) / line.Length;
            for (int i = 0; i < line.Length; i++)
            {
                string v = line[i];
                while (v.Length > 1 && g.MeasureString(v, font).Width > width - 4)
                {
                    v = v.Substring(0, v.Length - 1);
                }
                g.DrawString(v, font, XBrushes.Black, new XRect(40 + i * width, y, width - 4, 12), XStringFormats.TopLeft);
            }
            y += 13;
        }
    }
}
