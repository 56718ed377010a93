/*
 * Sends a report table to the browser as a download, either as an HTML table that Excel opens or
 * as a PDF. Both forms are built from the same header rows, column-name row, data rows and footer
 * rows. Both show a data row in bold as a total when its first cell starts with the given total
 * text. Both end with Send, which replaces the response and ends it.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

public class ExcelFile
{
    /// <summary>
    /// A null or empty totalText marks no row as a total.
    /// </summary>
    private static bool IsTotal(DataRow row, string totalText)
    {
        return !string.IsNullOrEmpty(totalText) && Convert.ToString(row[0]).StartsWith(totalText);
    }

    // sends the content as a download and ends the response
    internal static void Send(byte[] content, string contentType, string fileName)
    {
        HttpResponse response = HttpContext.Current.Response;
        // Clear drops any page output already buffered, so the download holds only the file; End
        // stops further processing so nothing is appended after it.
        response.Clear();
        response.ContentType = contentType;
        response.AddHeader("Content-Disposition", "attachment; filename=\"" + fileName + "\"");
        response.BinaryWrite(content);
        response.End();
    }

    // an HTML table that Excel opens: header rows, column names, data, footer rows
    public void ExportToExcelforExcel(DataTable data, string reportName, string totalText, DataTable header, DataTable footer)
    {
        // Header and footer lines span all data columns, with at least one so that an empty table
        // still gets a valid colspan.
        int span = Math.Max(1, data.Columns.Count);
        StringBuilder sb = new StringBuilder("<html><head><meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\"></head><body><table border=\"1\">");
        foreach (DataRow row in header.Rows)
        {
            // Each header row's cells are joined with spaces into one bold line.
            sb.Append("<tr><td colspan=\"" + span + "\"><b>" + HttpUtility.HtmlEncode(string.Join(" ", row.ItemArray)) + "</b></td></tr>");
        }
        sb.Append("<tr>");
        foreach (DataColumn column in data.Columns)
        {
            sb.Append("<th>" + HttpUtility.HtmlEncode(column.ColumnName) + "</th>");
        }
        sb.Append("</tr>");
        foreach (DataRow row in data.Rows)
        {
            bool total = IsTotal(row, totalText);
            sb.Append("<tr>");
            foreach (object cell in row.ItemArray)
            {
                string text = HttpUtility.HtmlEncode(Convert.ToString(cell));
                // The '@' number format makes Excel keep each cell as text, so values such as
                // leading-zero codes or long numbers are not reformatted.
                sb.Append("<td style=\"mso-number-format:'\\@'\">" + (total ? "<b>" + text + "</b>" : text) + "</td>");
            }
            sb.Append("</tr>");
        }
        foreach (DataRow row in footer.Rows)
        {
            sb.Append("<tr><td colspan=\"" + span + "\">" + HttpUtility.HtmlEncode(string.Join(" ", row.ItemArray)) + "</td></tr>");
        }
        sb.Append("</table></body></html>");
        Send(Encoding.UTF8.GetBytes(sb.ToString()), "application/vnd.ms-excel", reportName + ".xls");
    }

    // the same rows as a landscape PDF
    public void ExportToPDF(DataTable data, string reportName, string totalText, DataTable header, DataTable footer)
    {
        if (GlobalFontSettings.FontResolver == null)
        {
            GlobalFontSettings.FontResolver = new PdfSharp.Snippets.Font.FailsafeFontResolver();
        }
        XFont font = new XFont("Arial", 7, XFontStyleEx.Regular);
        XFont bold = new XFont("Arial", 7, XFontStyleEx.Bold);
        PdfDocument doc = new PdfDocument();
        doc.Options.CompressContentStreams = false;
        doc.Info.Title = reportName;
        XGraphics gfx = null;
        // All sizes are in points: 30 of margin on each side and 11 of height per line.
        double y = 0, width = 0, height = 0, margin = 30, line = 11;
        double[] widths = new double[data.Columns.Count];

        // Adds an A4 landscape page, disposes the previous page's graphics and starts writing
        // again at the top margin.
        Action newPage = () =>
        {
            PdfPage page = doc.AddPage();
            page.Size = PdfSharp.PageSize.A4;
            page.Orientation = PdfSharp.PageOrientation.Landscape;
            width = page.Width.Point;
            height = page.Height.Point;
            if (gfx != null)
            {
                gfx.Dispose();
            }
            gfx = XGraphics.FromPdfPage(page);
            y = margin;
        };
        Action<string, XFont> writeLine = (text, f) =>
        {
            // A line that would reach into the bottom margin goes to a new page first.
            if (y + line > height - margin)
            {
                newPage();
            }
            gfx.DrawString(text, f, XBrushes.Black, new XRect(margin, y, width - 2 * margin, line), XStringFormats.TopLeft);
            y += line;
        };
        Action<object[], XFont> writeCells = (cells, f) =>
        {
            if (y + line > height - margin)
            {
                newPage();
            }
            double x = margin;
            for (int i = 0; i < cells.Length; i++)
            {
                gfx.DrawString(Convert.ToString(cells[i]), f, XBrushes.Black, new XPoint(x, y), XStringFormats.TopLeft);
                x += widths[i];
            }
            y += line;
        };

        newPage();
        foreach (DataRow row in header.Rows)
        {
            writeLine(string.Join(" ", row.ItemArray), bold);
        }
        // each column as wide as its widest text in bold; where they don't fit the page, the font is made smaller
        object[] names = new object[data.Columns.Count];
        double total = 0;
        for (int i = 0; i < names.Length; i++)
        {
            names[i] = data.Columns[i].ColumnName;
            // Widths are measured in the bold face, the widest form a cell can take, plus 4 points
            // of gap.
            widths[i] = gfx.MeasureString(names[i].ToString(), bold).Width + 4;
            foreach (DataRow row in data.Rows)
            {
                widths[i] = Math.Max(widths[i], gfx.MeasureString(Convert.ToString(row[i]), bold).Width + 4);
            }
            total += widths[i];
        }
        // Never enlarges: if the columns need 1000 points and the page gives 780 between the
        // margins, scale is 0.78, so every width shrinks by that factor and the cell font drops
        // from 7 to about 5.5 points.
        double scale = Math.Min(1, (width - 2 * margin) / total);
        for (int i = 0; i < widths.Length; i++)
        {
            widths[i] *= scale;
        }
        XFont cellFont = new XFont("Arial", 7 * scale, XFontStyleEx.Regular);
        XFont cellBold = new XFont("Arial", 7 * scale, XFontStyleEx.Bold);
        writeCells(names, cellBold);
        foreach (DataRow row in data.Rows)
        {
            writeCells(row.ItemArray, IsTotal(row, totalText) ? cellBold : cellFont);
        }
        foreach (DataRow row in footer.Rows)
        {
            writeLine(string.Join(" ", row.ItemArray), font);
        }
        // The last page's graphics are disposed before the document is saved.
        gfx.Dispose();
        using (MemoryStream ms = new MemoryStream())
        {
            doc.Save(ms, false);
            Send(ms.ToArray(), "application/pdf", reportName + ".pdf");
        }
    }
}
