/*
 * Shows a paged grid of trades that a stored procedure returns for the session's last settlement
 * and a chosen date, and exports the same rows to Excel or PDF. On first load the date picker is
 * set from the settlement master or from the server date. A client callback lets the browser send
 * picked clients, scrips, groups, branches, terminals or CTCL ids, which come back as a
 * comma-joined list. The show button first turns an all-clients choice into a client list, then
 * runs the procedure, keeps the DataSet in ViewState and binds the first page. Paging, row
 * creation and export all read that ViewState copy, so they need the show button to have filled it
 * in an earlier request.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxCallbackPanel;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.Web.ASPxTabControl;
using System.Data.SqlClient;
public partial class management_UnreconsiledTrades : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, ICallbackEventHandler
{
    #region Variable Declaration
    /// <summary>
    /// Uses the same connection string key that procedure opens directly, so lookups and the report
    /// query go to the same database.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Holds the report result. procedure fills it, and bindgrid and grdtrades_RowCreated replace
    /// it with the ViewState copy, so it only has data after one of those has run in the current
    /// request.
    /// </summary>
    DataSet ds = new DataSet();
    ExcelFile objExcel = new ExcelFile();
    #endregion
    #region User Defined Functions
    /// <summary>
    /// Paging state lasts only one request because the page object is new each time, and the
    /// CurrentPage and TotalPages hidden fields carry it between requests. On a show click
    /// pageindex is still 0, so a fresh report opens on the first page.
    /// </summary>
    int pageindex;
    int pagecount;
    int pageSize;
    /// <summary>
    /// RaiseCallbackEvent sets this and GetCallbackResult returns it in the same callback. It stays
    /// null if the kind is not one of the six handled.
    /// </summary>
    string data;
    private void date()
    {
        // For these four segment IDs the date comes from the settlement master and is locked.
        // Every other segment gets the server date with no limits.
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString()=="1" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "15" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "19")
        {
            dtFor.EditFormatString = oconverter.GetDateFormat("Date");
            // LastSettNo holds the settlement number in its first seven characters and the type
            // suffix in the eighth, so "1234567N" gives "1234567" and "N". A value shorter than
            // eight characters makes Substring throw.
            string[,] tdate = oDBEngine.GetFieldValue("Master_Settlements", "(cast(Settlements_StartDateTime as varchar)+','+cast(Settlements_FundsPayin as varchar)+','+cast(Settlements_EndDateTime as varchar))", "settlements_Number='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and settlements_TypeSuffix='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and Settlements_ExchangeSegmentID='" + HttpContext.Current.Session["ExchangeSegmentID"] + "'", 1);
            // "n" in the first cell is treated as no row found, and the picker is left untouched.
            if (tdate[0, 0] != "n")
            {
                string[] da = tdate[0, 0].Split(',');

                // The first of the three comma-joined values is the settlement start. Setting
                // value, minimum and maximum to it lets the user pick only that day.
                dtFor.Value = Convert.ToDateTime(da[0]);
                dtFor.MaxDate = Convert.ToDateTime(da[0]);
                dtFor.MinDate = Convert.ToDateTime(da[0]);
            }
        }
        else
        {
            dtFor.EditFormatString = oconverter.GetDateFormat("Date");
            // Index 2 of the server date's standard format strings is parsed back into a DateTime,
            // so the exact text depends on the server culture.
            string[] server_date = oDBEngine.GetDate().GetDateTimeFormats();
            dtFor.Value = Convert.ToDateTime(server_date[2]);
        }

    }
    
    #region Page Load & Disposed
    //Page PreInit
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Page access is checked only on the first GET, not on postbacks.
        if (!IsPostBack)
        {
            string url = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(url);
        }

    }
    #endregion
    //Page Load
    protected void Page_Load(object sender, EventArgs e)
    {
     
        // A missing user id only queues a client sign-off script; the rest of Page_Load still
        // runs.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
        if (!IsPostBack)
        {
            date();
        }
        // Builds a client CallServer(arg, context) function that posts arg to RaiseCallbackEvent
        // and hands the string from GetCallbackResult to the client ReceiveServerData.
        string reference = this.Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        string script = "function CallServer(arg, context)" +
            "{ " + reference + ";}";
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
            "CallServer", script, true);
    }
    /// <summary>
    /// Expects "Kind~item;label,item;label". For Clients, TerminalId and CTCLId, the text before
    /// the first '-' of each item is quoted, so "Clients~CL01-A;A,CL02-B;B" yields
    /// "Clients~'CL01','CL02'". Other kinds keep items bare, so "Branch~3;North,7;South" yields
    /// "Branch~3,7". An argument without '~', or an item without ';', indexes past its split array
    /// and throws.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string split = eventArgument;
        string[] branch = split.Split('~');
        String[] branchscripts = branch[1].Split(',');
        string str = "";
        string str1 = "";
        for (int i = 0; i < branchscripts.Length; i++)
        {
            if (branch[0] == "Clients" || branch[0] == "TerminalId" || branch[0] == "CTCLId")
            {
                string[] br = branchscripts[i].Split(';');
                string[] br1 = br[0].Split('-');
                if (str == "")
                {
                    str = "'" + br1[0] + "'";
                    str1 = "'" + br1[0] + "';" + br[1]; 
                }
                else
                {
                    str = str + ",'" + br1[0] + "'";
                    str1 = str1 + ",'" + br1[0] + "';" + br[1]; 
                }
            }
            else
            {
                string[] br = branchscripts[i].Split(';');
                if (str == "")
                {
                    str = "" + br[0] + "";
                    str1 = br[0] + ";" + br[1];
                }
                else
                {
                    str = str + "," + br[0];
                    str1 = str1 + "," + br[0] + ";" + br[1];
                }
            }

        }
        // Only these six kinds set data. Any other kind leaves it as it was, which is null in a
        // fresh callback.
        if (branch[0] == "ScripsExchange")
        {
            data = "ScripsExchange~" + str;
        }
        else if (branch[0] == "Clients")
        {
            data = "Clients~" + str;
        }

        else if (branch[0] == "Group")
        {
            data = "Group~" + str;
        }
        else if (branch[0] == "Branch")
        {
            data = "Branch~" + str;
        }
        else if (branch[0] == "TerminalId")
        {
            data = "TerminalId~" + str;
        }
       else if (branch[0] == "CTCLId")
        {
            data = "CTCLId~" + str;
        }
    }
    /// <summary>
    /// Returns what RaiseCallbackEvent just stored; ASP.NET calls the two in that order for each
    /// callback.
    /// </summary>
    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }
    private void fn_Client()
    {
        string clientIds = null;
        if (rdbClientALL.Checked == true)
        {
            // A group value of "1" filters by group; any other value filters by branch.
            if (ddlGroup.SelectedItem.Value == "1")
            {
                if (rdddlgrouptypeAll.Checked == true)
                {
                    // With all groups chosen but no group type picked ("0" is the placeholder from
                    // BindGroup), no list is built.
                    if (ddlgrouptype.SelectedItem.Value != "0")
                    {
                        // Single quotes in the group type text are doubled, so a type containing
                        // an apostrophe still forms one literal.
                        DataTable dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%' and cnt_internalid in(select grp_contactid from tbl_trans_group where  grp_groupmaster in(select gpm_id from tbl_master_groupmaster where gpm_type='" + ddlgrouptype.SelectedItem.Text.Replace("'", "''") + "'))");
                        if (dt.Rows.Count > 0)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (clientIds == null)
                                {
                                    clientIds = "'" + dt.Rows[i][0].ToString() + "'";
                                }
                                else
                                {
                                    clientIds += ",'" + dt.Rows[i][0].ToString() + "'";
                                }
                            }
                        }
                    }
                }
                else
                {
                    // SafeIdList keeps only digits and commas from the picked group ids before
                    // they go into the IN list.
                    DataTable dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%' and cnt_internalid in(select grp_contactid from tbl_trans_group where grp_groupmaster in(" + SafeIdList(HiddenField_Group.Value.Trim()) + "))");
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (clientIds == null)
                            {
                                clientIds = "'" + dt.Rows[i][0].ToString() + "'";
                            }
                            else
                            {
                                clientIds += ",'" + dt.Rows[i][0].ToString() + "'";
                            }
                        }
                    }
                }
            }
            else
            {
                if (rdbranchAll.Checked == true)
                {
                    // The session's branch hierarchy serves as the branch list, so all branches
                    // means the branches listed for this user.
                    DataTable dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%'  and cnt_branchid in(" + Session["userbranchHierarchy"].ToString() + ")");
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (clientIds == null)
                            {
                                clientIds = "'" + dt.Rows[i][0].ToString() + "'";
                            }
                            else
                            {
                                clientIds += ",'" + dt.Rows[i][0].ToString() + "'";
                            }
                        }
                    }
                }
                else
                {
                    DataTable dt = oDBEngine.GetDataTable("tbl_master_contact", "cnt_internalID", " cnt_internalId like 'CL%' and cnt_branchid in(" + SafeIdList(HiddenField_Branch.Value.Trim()) + ")");
                    if (dt.Rows.Count > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (clientIds == null)
                            {
                                clientIds = "'" + dt.Rows[i][0].ToString() + "'";
                            }
                            else
                            {
                                clientIds += ",'" + dt.Rows[i][0].ToString() + "'";
                            }
                        }
                    }
                }
            }
        }
        // When nothing matched, the hidden field keeps whatever it held before, such as a list set
        // through the client callback.
        if (clientIds != null)
        {
            HiddenField_Clients.Value = clientIds;
        }
    }
    /// <summary>
    /// Keeps only digits and commas, so "12, 34x" becomes "12,34". Null or empty input gives an
    /// empty string.
    /// </summary>
    private static string SafeIdList(string value)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        foreach (char ch in value ?? "")
        {
            if (char.IsDigit(ch) || ch == ',')
                sb.Append(ch);
        }
        return sb.ToString();
    }
    #endregion
    /// <summary>
    /// Fills the group type list from the distinct gpm_Type values and always puts the "0"
    /// placeholder first, even when the table is empty.
    /// </summary>
    public void BindGroup()
    {
        ddlgrouptype.Items.Clear();
        DataTable dt2 = oDBEngine.GetDataTable("tbl_master_groupmaster", "distinct gpm_Type", null);
        if (dt2.Rows.Count > 0)
        {
            ddlgrouptype.DataSource = dt2;
            ddlgrouptype.DataTextField = "gpm_Type";
            ddlgrouptype.DataValueField = "gpm_Type";
            ddlgrouptype.DataBind();
            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
            dt2.Dispose();
        }
        else
        {
            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
        }
    }
    /// <summary>
    /// Rebinds group types only in group mode while no specific groups have been picked.
    /// </summary>
    protected void btnhide_Click(object sender, EventArgs e)
    {
        if (ddlGroup.SelectedItem.Value == "1" && HiddenField_Group.Value.Trim() == "")
        {
            BindGroup();
        }
    }
    #region button events
    protected void btn_show_Click(object sender, EventArgs e)
    {
        // fn_Client must run before procedure because procedure reads HiddenField_Clients, which
        // fn_Client may overwrite.
        fn_Client();
        procedure();
    }
    #endregion
    #region Procedure
    private void procedure()
    {
        string procedureName = null;
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            // These six segment IDs use the NSE procedure and all others use the COMM one; both
            // receive the same parameters.
            if (HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "2" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "5" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "19" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "20")
            {
                procedureName = "[SP_UnreconsiledTradesNSE]";
            }
            else
            {
                procedureName = "[SP_UnreconsiledTradesCOMM]";
            }
            using (SqlCommand cmd = new SqlCommand(procedureName, con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // @segment comes from usersegid, while @MasterSegment and the choice of procedure
                // come from ExchangeSegmentID.
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@SettNo", Session["LastSettNo"].ToString().Substring(0, 7));
                cmd.Parameters.AddWithValue("@SettType", Session["LastSettNo"].ToString().Substring(7, 1));
                cmd.Parameters.AddWithValue("@date", dtFor.Value);
                cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
                cmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());
                cmd.Parameters.AddWithValue("@Type", ddlType.SelectedItem.Value);
                // @Client gets the hidden list when clients are picked one by one, in group mode
                // when selected groups or a group type is chosen, or in branch mode when selected
                // branches is on. Otherwise the CLIENTALL marker is sent.
                if (rdbClientSelected.Checked == true || (ddlGroup.SelectedItem.Value == "1" ? rdddlgrouptypeSelected.Checked || ddlgrouptype.SelectedItem.Value != "0" : rdbranchSelected.Checked))
                {
                    cmd.Parameters.AddWithValue("@Client", HiddenField_Clients.Value.Trim());
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Client", "CLIENTALL");
                }
                // The scrip, terminal and CTCL filters each pass their hidden list when their
                // selected option is on, or a fixed ALL marker otherwise.
                if (rdScripSelected.Checked == true)
                {
                    cmd.Parameters.AddWithValue("@Instrument", HiddenField_Scrip.Value.Trim());
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Instrument", "INSTRUALL");
                }
                if (rdbterminalidSelected.Checked == true)
                {
                    cmd.Parameters.AddWithValue("@Terminalid", HiddenField_TerminalId.Value.Trim()); 
                }
                else
                {
                    cmd.Parameters.AddWithValue("@Terminalid", "TerminalidAll");
                }
                if (rdbctclidSelected.Checked == true)
                {
                    cmd.Parameters.AddWithValue("@CTCLID", HiddenField_CTCLId.Value.Trim());
                }
                else
                {
                    cmd.Parameters.AddWithValue("@CTCLID", "CTCLIDALL");
                }

                using (SqlDataAdapter adp = new SqlDataAdapter(cmd))
                {
                    // A timeout of 0 lets the procedure run without a time limit.
                    cmd.CommandTimeout = 0;
                    // Reset drops the tables from any earlier fill, so Tables[0] is this query's
                    // result.
                    ds.Reset();
                    adp.Fill(ds);
                    // Keeping the DataSet in ViewState lets paging, row creation and export reuse
                    // it on later postbacks without querying again.
                    ViewState["dataset"] = ds;
                }
            }
        }
        // An empty result only calls the client NORECORD function; the grid keeps its previous
        // binding.
        if (ds.Tables[0].Rows.Count > 0)
        {
            bindgrid();
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "norecord", "NORECORD();", true);
        }

    }
    #endregion
    /// <summary>
    /// Reloads the ViewState DataSet, reformats quantity and price in place, clamps pageindex into
    /// range, binds that page and sends the heading to the client.
    /// </summary>
    private void bindgrid()
    {
        // Reading from ViewState gives navigation postbacks, which never run procedure, the data
        // to bind.
        ds = (DataSet)ViewState["dataset"];
        int count;
        for (count = 0; count < ds.Tables[0].Rows.Count; count++)
        {
            // Null cells are skipped. Other values go through string to decimal, so a cell that is
            // not numeric text throws.
            if (ds.Tables[0].Rows[count]["ExchangeTrades_UnitPriceQuantity"] != DBNull.Value)
            {                
                ds.Tables[0].Rows[count]["ExchangeTrades_UnitPriceQuantity"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Convert.ToDecimal(Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_UnitPriceQuantity"])));
            }              
            if (ds.Tables[0].Rows[count]["ExchangeTrades_UnitPrice"] != DBNull.Value)
            {
                ds.Tables[0].Rows[count]["ExchangeTrades_UnitPrice"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_UnitPrice"])));
            }
        }
        pageSize = 15;
        // The division rounds up to whole pages: 31 rows give (31-1)/15+1 = 3, 30 rows give 2, and
        // 0 rows give 1.
        pagecount = (ds.Tables[0].Rows.Count - 1) / (pageSize) + 1;
        TotalPages.Value = pagecount.ToString();
        // An index of 0 or below becomes 0, and the client disables the previous link.
        if (pageindex <= 0)
        {
            pageindex = 0;
            ScriptManager.RegisterStartupScript(this, this.GetType(), "hideP", "Disable('P');", true);
        }
        // An index at or past the page count moves to the last page, and the next check also
        // catches an index already on the last page. With 3 pages, an index of 2 or of 5 both end
        // at 2 with the next link disabled. Both checks register the key "hide", so the script is
        // added once.
        if (pageindex >= int.Parse(TotalPages.Value))
        {
            pageindex = int.Parse(TotalPages.Value) - 1;
            ScriptManager.RegisterStartupScript(this, this.GetType(), "hide", "Disable('N');", true);
        }
        if (pageindex >= int.Parse(TotalPages.Value) - 1)
        {
            pageindex = int.Parse(TotalPages.Value) - 1;
            ScriptManager.RegisterStartupScript(this, this.GetType(), "hide", "Disable('N');", true);
        }
        // PageIndex picks the page the grid shows, and CurrentPage records it for the next
        // navigation click.
        grdtrades.PageIndex = pageindex;
        CurrentPage.Value = pageindex.ToString();

        grdtrades.DataSource = ds;
        grdtrades.DataBind();
        
        string heading;
        // Type "1" gets the unprocessed heading and any other value gets the other heading. The
        // text is placed inside a quoted client script call.
        if (ddlType.SelectedItem.Value == "1")
        {
            heading = "Unprocessed Trades For :" + oconverter.ArrangeDate2(dtFor.Value.ToString());
        }
        else
        {
            heading = "Unreconsiled Trades For :" + oconverter.ArrangeDate2(dtFor.Value.ToString());
        }
        ScriptManager.RegisterStartupScript(this, this.GetType(), "DISPLAY", "display('" + heading + "');", true);

    }
    /// <summary>
    /// Turns a navigation command into a target index from the CurrentPage and TotalPages hidden
    /// values, and bindgrid then clamps it, so Prev on the first page or Next on the last page
    /// stays put. Any other command name must be a page number, or int.Parse throws.
    /// </summary>
    protected void NavigationLink_Click(object sender, CommandEventArgs e)
    {
        switch (e.CommandName)
        {
            case "First":
                pageindex = 0;
                break;
            case "Next":
                pageindex = int.Parse(CurrentPage.Value) + 1;
                break;
            case "Prev":
                 pageindex =int.Parse(CurrentPage.Value)  - 1;
                break;
            case "Last":
                pageindex = int.Parse(TotalPages.Value) - 1;
                break;
            default:
                pageindex = int.Parse(e.CommandName);
                break;
        }
        bindgrid();
    }
    /// <summary>
    /// Gives each data row an id of "row" plus its index within the current page. Its onclick
    /// passes the row count of the whole result, not of the page.
    /// </summary>
    protected void grdtrades_RowCreated(object sender, GridViewRowEventArgs e)
    {
        string ID = string.Empty;
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            ds = (DataSet)ViewState["dataset"];
            ID = "row" + e.Row.RowIndex;
            e.Row.Attributes.Add("id", "row" + e.Row.RowIndex);
            e.Row.Attributes.Add("onclick", "ChangeRowColor('" + ID + "','" + ds.Tables[0].Rows.Count + "')");
        }
    }
    /// <summary>
    /// Rebuilds the rows from the ViewState DataSet into 13 named columns, so a report must have
    /// been shown earlier. Qty and Mkt Rate carry the values as bindgrid reformatted them, because
    /// bindgrid changed the same DataSet object that ViewState stored.
    /// </summary>
    protected void ddlExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ddlExport.SelectedValue != "Ex")
        {
            DataSet ds = (DataSet)ViewState["dataset"];
            DataTable dt = new DataTable();
            
            dt.Columns.Add("Order No");
            dt.Columns.Add("Trade No");
            dt.Columns.Add("UCC");
            dt.Columns.Add("Name");
            dt.Columns.Add("Symbol");
            dt.Columns.Add("Product Name");
            dt.Columns.Add("Flag");
            dt.Columns.Add("Qty");
            dt.Columns.Add("Mkt Rate");
            dt.Columns.Add("Type");
            dt.Columns.Add("Terminal Id");
            dt.Columns.Add("CTCL Id");
            dt.Columns.Add("Trade Time");
            DataRow dr = null;
            for (int count = 0; count < ds.Tables[0].Rows.Count; count++)
            {
                dr = dt.NewRow();
                dr["Order No"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_OrderNumber"]);
                dr["Trade No"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_TradeNumber"]);
                dr["UCC"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_CustomerUcc"]);
                dr["Name"] = Convert.ToString(ds.Tables[0].Rows[count]["Name"]);
                dr["Symbol"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_SecuritySymbol"]);
                dr["Product Name"] = Convert.ToString(ds.Tables[0].Rows[count]["productname"]);
                dr["Flag"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_BuySellFlag"]);
                dr["Qty"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_UnitPriceQuantity"]);
                dr["Mkt Rate"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_UnitPrice"]);
                dr["Type"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_TransactionType"]);
                dr["Terminal Id"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_TerminalID"]);
                dr["CTCL Id"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_CTCLID"]);
                dr["Trade Time"] = Convert.ToString(ds.Tables[0].Rows[count]["ExchangeTrades_TradeEntryTime"]);
                dt.Rows.Add(dr);
            }
            // If the type is neither "0" nor "1", the title stays empty.
            String rptHeaderName = "";
            if (ddlType.SelectedValue == "0")
                rptHeaderName = "Unreconsiled Trades";
            else if (ddlType.SelectedValue == "1")
                rptHeaderName = "Unprocessed Trades";
            // The header table holds the title with the date and then two blank rows. The footer
            // holds two blank rows and then the end marker.
            DataTable dtrptHeader = new DataTable();
            dtrptHeader.Columns.Add(new DataColumn("Header", typeof(string)));
            DataRow dr1 = dtrptHeader.NewRow();
            dr1[0] = rptHeaderName + " For [" + oconverter.ArrangeDate2(dtFor.Value.ToString()) + "]";
            dtrptHeader.Rows.Add(dr1);
            DataRow dr2 = dtrptHeader.NewRow();
            dtrptHeader.Rows.Add(dr2);
            DataRow dr3 = dtrptHeader.NewRow();
            dtrptHeader.Rows.Add(dr3);
            
            DataTable dtrptFooter = new DataTable();
            dtrptFooter.Columns.Add(new DataColumn("Footer", typeof(string)));
            DataRow dr4 = dtrptFooter.NewRow();
            dtrptFooter.Rows.Add(dr4);
            DataRow dr5 = dtrptFooter.NewRow();
            dtrptFooter.Rows.Add(dr5);
            DataRow dr6 = dtrptFooter.NewRow();
            dr6[0] = "* * *  End Of Report * * *   ";            
            dtrptFooter.Rows.Add(dr6);
            // "E" exports to Excel and "P" to PDF. Any other value except "Ex" builds the tables
            // but exports nothing.
            if (ddlExport.SelectedItem.Value == "E")
            {
                objExcel.ExportToExcelforExcel(dt, rptHeaderName, "Total", dtrptHeader, dtrptFooter);
            }
            if (ddlExport.SelectedItem.Value == "P")
            {
                objExcel.ExportToPDF(dt, rptHeaderName, "Total", dtrptHeader, dtrptFooter);
            }
        }
    }
}
