/*
 * Gives pages one object for their data needs. The page check, field and table reads and the
 * database date pass straight to a DBEngine on the default connection. Scalar function calls and
 * file writes are done here.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;

public class GenericMethod
{
    public enum WhichCall
    {
        Forms_DataEntry
    }

    private DBEngine oDBEngine = new DBEngine(string.Empty);

    public void PageInitializer(WhichCall whichCall, string[] param)
    {
        // The full request URL is passed; DBEngine reduces it to the page's file name before
        // looking up access.
        oDBEngine.Call_CheckPageaccessebility(HttpContext.Current.Request.Url.ToString());
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count)
    {
        return oDBEngine.GetFieldValue(table, fields, where, count);
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count, string orderBy)
    {
        return oDBEngine.GetFieldValue(table, fields, where, count, orderBy);
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        return oDBEngine.GetDataTable(table, fields, where);
    }

    public DataTable GetDataTable(string table, string fields, string where, string orderBy)
    {
        return oDBEngine.GetDataTable(table, fields, where, orderBy);
    }

    public DateTime GetDate()
    {
        return oDBEngine.GetDate();
    }

    public int CallGeneric_ScalerFunction_Int(string function, string parameter)
    {
        // The function name is placed in the text with a dbo. prefix and the single argument is
        // sent as @p; a null or DBNull result gives 0.
        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand("select dbo." + function + "(@p)", con))
        {
            cmd.Parameters.AddWithValue("@p", parameter);
            con.Open();
            object value = cmd.ExecuteScalar();
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }
    }

    public void WriteFile(string content, string path, bool append)
    {
        // The path is app-relative, for example "~/Logs/a.txt", and is mapped to disk;
        // CreateDirectory does nothing when the folder already exists.
        string file = HttpContext.Current.Server.MapPath(path);
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        if (append)
        {
            File.AppendAllText(file, content);
        }
        else
        {
            File.WriteAllText(file, content);
        }
    }
}
