/*
 * Runs SQL Server queries and updates for pages, each call opening its own connection from the
 * string fixed at construction. The table/fields/where methods build their text through SelectText
 * and end in Fill, which returns a DataTable. GetFieldValue copies that table into a string grid,
 * which AddDataToDropDownList turns into list items. Call_CheckPageaccessebility reads the
 * session's user id and sends the browser to the login page unless a page-access row exists for
 * that user and page.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

public class DBEngine
{
    private string connectionString;

    public DBEngine(string connection)
    {
        // A null or empty argument falls back to the DBConnectionDefault app setting, so new
        // DBEngine(string.Empty) uses the default database.
        connectionString = string.IsNullOrEmpty(connection) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : connection;
    }

    /// <summary>
    /// Where and order by are added only when not blank: ("t", "a,b", "", "a") gives "select a,b
    /// from t order by a".
    /// </summary>
    private static string SelectText(string table, string fields, string where, string orderBy)
    {
        string sql = "select " + fields + " from " + table;
        if (!string.IsNullOrWhiteSpace(where))
        {
            sql += " where " + where;
        }
        if (!string.IsNullOrWhiteSpace(orderBy))
        {
            sql += " order by " + orderBy;
        }
        return sql;
    }

    /// <summary>
    /// The adapter opens and closes the connection itself during Fill, so no Open call is needed
    /// here.
    /// </summary>
    private DataTable Fill(SqlCommand cmd)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(connectionString))
        {
            cmd.Connection = con;
            using (SqlDataAdapter da = new SqlDataAdapter(cmd))
            {
                da.Fill(dt);
            }
        }
        return dt;
    }

    private object Scalar(SqlCommand cmd)
    {
        using (SqlConnection con = new SqlConnection(connectionString))
        {
            cmd.Connection = con;
            con.Open();
            return cmd.ExecuteScalar();
        }
    }

    private int NonQuery(string sql)
    {
        using (SqlConnection con = new SqlConnection(connectionString))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            con.Open();
            return cmd.ExecuteNonQuery();
        }
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count)
    {
        return GetFieldValue(table, fields, where, count, null);
    }

    /// <summary>
    /// Returns a rows-by-count grid from only the first count columns; extra columns are dropped
    /// and missing ones stay null. With no rows it returns a single row whose first cell is "n",
    /// which callers test for instead of an empty array.
    /// </summary>
    public string[,] GetFieldValue(string table, string fields, string where, int count, string orderBy)
    {
        DataTable dt = GetDataTable(table, fields, where, orderBy);
        if (dt.Rows.Count == 0)
        {
            string[,] none = new string[1, count];
            none[0, 0] = "n";
            return none;
        }
        string[,] result = new string[dt.Rows.Count, count];
        int columns = Math.Min(count, dt.Columns.Count);
        for (int i = 0; i < dt.Rows.Count; i++)
        {
            for (int j = 0; j < columns; j++)
            {
                result[i, j] = Convert.ToString(dt.Rows[i][j]);
            }
        }
        return result;
    }

    public DataTable GetDataTable(string sql)
    {
        return Fill(new SqlCommand(sql));
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        return GetDataTable(table, fields, where, null);
    }

    public DataTable GetDataTable(string table, string fields, string where, string orderBy)
    {
        return GetDataTable(SelectText(table, fields, where, orderBy));
    }

    /// <summary>
    /// With a blank where the statement has no where clause and updates every row; the result is
    /// the affected row count.
    /// </summary>
    public int SetFieldValue(string table, string setText, string where)
    {
        return NonQuery("update " + table + " set " + setText + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where));
    }

    public int DeleteValue(string table, string where)
    {
        return NonQuery("delete from " + table + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where));
    }

    public DateTime GetDate()
    {
        return Convert.ToDateTime(Scalar(new SqlCommand("select getdate()")));
    }

    public void AddDataToDropDownList(string[,] data, DropDownList list)
    {
        list.Items.Clear();
        if (data[0, 0] == "n")
        {
            return;
        }
        for (int i = 0; i < data.GetLength(0); i++)
        {
            // Column 0 of the grid becomes each item's value and column 1 its text, so the grid
            // needs at least two columns.
            list.Items.Add(new ListItem(data[i, 1], data[i, 0]));
        }
    }

    public DataTable GetCompanyDetail(string companyId, string segmentId)
    {
        // The left join keeps the company row even when it has no exchange with that segment id;
        // the exch_ columns are then null.
        SqlCommand cmd = new SqlCommand("select c.cmp_internalId, c.cmp_Name, e.exch_internalId, e.exch_segmentId, c.cmp_address1, c.cmp_address2 from tbl_master_company c left join tbl_master_companyExchange e on e.exch_compId = c.cmp_internalId and e.exch_internalId = @SegmentID where c.cmp_internalId = @CompanyID");
        cmd.Parameters.AddWithValue("@CompanyID", companyId);
        cmd.Parameters.AddWithValue("@SegmentID", segmentId);
        return Fill(cmd);
    }

    public void Call_CheckPageaccessebility(string url)
    {
        HttpContext context = HttpContext.Current;
        object user = context.Session["userid"];
        bool granted = false;
        if (user != null)
        {
            Uri uri;
            string page = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.AbsolutePath : url.Split('?')[0];
            SqlCommand cmd = new SqlCommand("select count(*) from tbl_trans_pageAccess where pa_userId = @UserID and lower(pa_page) = lower(@Page)");
            cmd.Parameters.AddWithValue("@UserID", Convert.ToInt32(user));
            cmd.Parameters.AddWithValue("@Page", Path.GetFileName(page));
            granted = Convert.ToInt32(Scalar(cmd)) > 0;
        }
        if (!granted)
        {
            // Passing true ends the request here, so the calling page's own code does not run
            // after a failed check.
            context.Response.Redirect("~/Login.aspx", true);
        }
    }
}
