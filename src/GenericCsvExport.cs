/*
 * Writes a DataTable to a delimited text file, adds such a file to a zip in the same folder, and
 * sends a file to the browser after deleting it from disk.
 */
using System;
using System.Data;
using System.IO;
using System.Text;

namespace UtilityLayer
{
    public class GenericCsvExport
    {
        // header line of column names, then the rows, separated by the delimiter
        public bool WriteFile(DataTable data, string path, string delimiter)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                // One array is reused for the header and every row, so each line has exactly one
                // cell per column.
                string[] cells = new string[data.Columns.Count];
                for (int i = 0; i < cells.Length; i++)
                {
                    cells[i] = data.Columns[i].ColumnName;
                }
                sb.AppendLine(string.Join(delimiter, cells));
                foreach (DataRow row in data.Rows)
                {
                    for (int i = 0; i < cells.Length; i++)
                    {
                        cells[i] = Convert.ToString(row[i]);
                    }
                    sb.AppendLine(string.Join(delimiter, cells));
                }
                File.WriteAllText(path, sb.ToString());
                return true;
            }
            catch (IOException)
            {
                // Only file-system and access errors give false; other exceptions reach the
                // caller.
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        // adds the file to <zipName>.zip in the same folder; returns the zip's path
        public string ZipFile(string filePath, string fileName, string zipName)
        {
            string zipPath = Path.Combine(Path.GetDirectoryName(filePath), zipName + ".zip");
            // An existing zip is opened and added to; UpdateEntry replaces an entry of the same
            // name instead of adding a second one.
            using (Ionic.Zip.ZipFile zip = File.Exists(zipPath) ? Ionic.Zip.ZipFile.Read(zipPath) : new Ionic.Zip.ZipFile())
            {
                zip.UpdateEntry(fileName, File.ReadAllBytes(filePath));
                zip.Save(zipPath);
            }
            return zipPath;
        }

        public void DownloadFile(string path, string downloadName)
        {
            byte[] content = File.ReadAllBytes(path);
            // The file is read into memory and deleted before sending, because Send ends the
            // response and no code runs after it.
            File.Delete(path);
            ExcelFile.Send(content, "application/zip", downloadName);
        }
    }
}
