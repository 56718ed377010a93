/*
 * Builds one SQL text per request, either from the fixed Lists table or from the query parameter.
 * It binds the typed text as a prefix pattern and writes each result row's first two columns as
 * one line. Nothing is written when there is no signed-in session, when the list name is unknown
 * or when the query has fewer than five parts.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;

// The pickers' list source: answers the typed text (q) with up to 10 lines "text|id",
// from a named list (list, param) or from a page's query "table$fields$where$limit$sort" (query).
public class ListHandler : IHttpHandler, IRequiresSessionState
{
    /// <summary>
    /// Display name for contacts: first "A", middle empty, last "B" and short "AB" give "A B [AB]";
    /// nullif drops an empty middle name, and null parts add nothing.
    /// </summary>
    const string Name = "coalesce(cnt_firstName,'')+coalesce(' '+nullif(cnt_middleName,''),'')+coalesce(' '+cnt_lastName,'')+' ['+coalesce(cnt_shortName,'')+']'";

    /// <summary>
    /// The same column serves as both text and id, and distinct makes each value appear once.
    /// </summary>
    static string Trades(string col)
    {
        return "select distinct top 10 " + col + "," + col + " from Trans_ExchangeTrades where upper(" + col + ") like upper(@q) order by 1";
    }

    /// <summary>
    /// List names are matched without regard to case.
    /// </summary>
    static readonly Dictionary<string, string> Lists = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
    {
        { "Clients", "select top 10 " + Name + ",cnt_internalId from tbl_master_contact where cnt_internalId like 'CL%' and (upper(cnt_firstName) like upper(@q) or upper(cnt_shortName) like upper(@q)) order by 1" },
        { "Group", "select top 10 gpm_Description+' ['+coalesce(gpm_code,'')+']',gpm_id from tbl_master_groupmaster where gpm_Type=@p and (upper(gpm_Description) like upper(@q) or upper(gpm_code) like upper(@q)) order by 1" },
        { "referedby", "select top 10 " + Name + ",cnt_internalId from tbl_master_contact where upper(cnt_firstName) like upper(@q) or upper(cnt_shortName) like upper(@q) order by 1" },
        { "Branch", "select top 10 branch_description+' ['+branch_code+']',branch_id from tbl_master_branch where upper(branch_description) like upper(@q) or upper(branch_code) like upper(@q) order by 1" },
        { "Scrips", "select top 10 Products_Name+' ['+coalesce(Products_ShortName,'')+']',Products_ID from Master_Products where upper(Products_Name) like upper(@q) or upper(Products_ShortName) like upper(@q) order by 1" },
        { "OrderNo", Trades("ExchangeTrades_OrderNumber") },
        { "TerminalId", Trades("ExchangeTrades_TerminalID") },
        { "CTCLId", Trades("ExchangeTrades_CTCLID") },
        { "UCC", Trades("ExchangeTrades_CustomerUcc") }
    };

    public bool IsReusable
    {
        // The handler keeps no per-request fields, only static data, so one instance can serve
        // many requests.
        get { return true; }
    }

    public void ProcessRequest(HttpContext context)
    {
        context.Response.ContentType = "text/plain";
        if (context.Session["userid"] == null)
        {
            return;
        }
        string list = context.Request["list"] ?? "", param = context.Request["param"] ?? "", query = context.Request["query"];
        string sql;
        if (query != null)
        {
            // table$fields$where$limit$sort built by the page's own code; the typed text goes where RequestLetter stands.
            string[] q = query.Split('$');
            if (q.Length < 5)
            {
                return;
            }
            // For example, "tbl_t$name,id$name like 'RequestLetter%'$ and x=1$name" gives "select
            // name,id from tbl_t where name like @q and x=1 order by name"; the limit part follows
            // the where text directly.
            sql = "select " + q[1] + " from " + q[0] + " where " + q[2].Replace("'RequestLetter%'", "@q") + q[3] + (q[4].Trim() != "" ? " order by " + q[4] : "");
        }
        else
        {
            if (list == "ShowClientFORMarginStocks")
            {
                // "Group~5" becomes the Group list with 5 as gpm_Type; any other param uses the
                // Clients list.
                list = param.StartsWith("Group~") ? "Group" : "Clients";
                param = param.StartsWith("Group~") ? param.Substring(6) : param;
            }
            if (!Lists.TryGetValue(list, out sql))
            {
                return;
            }
        }
        StringBuilder sb = new StringBuilder();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            // Each parameter is bound only when the SQL text names it.
            if (sql.Contains("@q"))
            {
                // A trailing % makes this a prefix match: typing "ab" finds values that start with
                // "ab".
                cmd.Parameters.AddWithValue("@q", (context.Request["q"] ?? "") + "%");
            }
            if (sql.Contains("@p"))
            {
                cmd.Parameters.AddWithValue("@p", param);
            }
            con.Open();
            using (SqlDataReader dr = cmd.ExecuteReader())
            {
                for (int n = 0; n < 10 && dr.Read(); n++)
                {
                    // A '|' inside the text becomes a space, so the first '|' on each line always
                    // separates the text from the id.
                    sb.Append(Convert.ToString(dr[0]).Replace("|", " ").Trim()).Append('|').Append(Convert.ToString(dr[1]).Trim()).Append('\n');
                }
            }
        }
        context.Response.Write(sb.ToString());
    }
}
