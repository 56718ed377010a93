/*
 * Lets a user filter exchange trades for one date and settlement, then show them in a grid, export
 * them to Excel, or mark or unmark their custodial flag. Each query button calls procedure(),
 * which runs a stored procedure with the filter controls as parameters and caches the DataSet in
 * ViewState["dataset"]. Later steps read that cache back into ds: tablegenerate and
 * changetradeselected gather trade ids into ExchID and then call tradechange, which sends them to
 * a generic update procedure. A client callback reformats picked filter lists through
 * RaiseCallbackEvent, and GetCallbackResult returns them through the data field.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using System.Data.SqlClient;
 

public partial class Management_CustodialTradeModification : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    #region Local Variable Declaration
 
    /// <summary>
    /// Built from the DBConnectionDefault app setting with each page instance; here it is used only
    /// for the page access check in Page_PreInit.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    GenericMethod oGenericMethod = new GenericMethod();
    GenericStoreProcedure oGenericStoreProcedure;
    Converter oconverter = new Converter();
    /// <summary>
    /// A new page object is created on every request, so each method reloads ds from
    /// ViewState["dataset"] before using it.
    /// </summary>
    DataSet ds = new DataSet();
    DataTable dtReport = new DataTable();
    ExcelFile objExcel = new ExcelFile();
    /// <summary>
    /// Holds the callback reply. RaiseCallbackEvent sets it, and ASP.NET then calls
    /// GetCallbackResult in the same callback request to return it.
    /// </summary>
    string data;
    /// <summary>
    /// Comma-terminated list of trade ids, for example "101,102,". tablegenerate or
    /// changetradeselected fill it, and tradechange reads it.
    /// </summary>
    string ExchID;
    #endregion Local Variable Declaration

    #region Generate Date

    /// <summary>
    /// Sets the default date and its edit format. For exchange segments 1, 4 and 19 it uses the
    /// start date of the session's last settlement; for any other segment it uses the current date.
    /// </summary>
    private void date()
    {
        dtFor.EditFormatString = oconverter.GetDateFormat("Date");
        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "19")
        {
            // Session LastSettNo must be at least 8 characters or Substring throws. The first
            // seven are the settlement number and the eighth is the type suffix, so "ABCDEFGX"
            // gives "ABCDEFG" and "X".
            string[,] strSettDetails = oGenericMethod.GetFieldValue("Master_Settlements", "Settlements_StartDateTime", "settlements_Number='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and settlements_TypeSuffix='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and Settlements_ExchangeSegmentID='" + HttpContext.Current.Session["ExchangeSegmentID"] + "'  and settlements_finyear='" + Session["LastFinYear"].ToString().Trim() + "'", 1);
            // A first cell of "n" is treated as no match, and dtFor then keeps its existing value.
            if (strSettDetails[0, 0] != "n")
            {
                string sdate = strSettDetails[0, 0];
                // Only the first comma-separated field of the returned value is parsed as the
                // date.
                string[] splitdate = sdate.Split(',');
                dtFor.Value = Convert.ToDateTime(splitdate[0]);
            }
        }
        else
        {
            // Converting to a short date string and back drops the time part, using the current
            // culture both ways.
            dtFor.Value = Convert.ToDateTime(oGenericMethod.GetDate().ToShortDateString());
        }
        
    }

    #endregion Generate Date

    #region Procedure

    /// <summary>
    /// Runs TradeChangeNSEBSEDISPLAY with every filter on the form and caches the result in
    /// ViewState, replacing any earlier result. The three buttons that query call this first.
    /// </summary>
    private void procedure()
    {
        using (SqlConnection con = new SqlConnection(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            #region Time and Price Criteria

            // The time window is passed as SQL text, not as a value. Single quotes are doubled so
            // the typed times stay inside the literals. Trades with no entry time pass the filter.
            String TIME = "(CONVERT(VARCHAR(8), EXCHANGETRADES_TRADEENTRYTIME, 108) BETWEEN '" + txtfromtime.Value.ToString().Trim().Replace("'", "''") + "' AND '" + txttotime.Value.ToString().Trim().Replace("'", "''") + "' OR EXCHANGETRADES_TRADEENTRYTIME IS NULL)";

            // The price range is also SQL text. It starts with two spaces, which the comparison
            // further down removes with Trim.
            String mktprice = "  ExchangeTrades_UnitPrice BETWEEN '" + txtmktpricefrom.Value.ToString().Trim().Replace("'", "''") + "' AND '" + txtmktpriceto.Value.ToString().Trim().Replace("'", "''") + "'";
            #endregion Time and Price Criteria

            #region SQLCommand
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = con;
            cmd.CommandText = "TradeChangeNSEBSEDISPLAY";
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.Parameters.AddWithValue("@date", dtFor.Value);

            // Each "All" radio sends the word All. Otherwise the hidden field is sent, holding the
            // list that RaiseCallbackEvent formatted on the client.
            if (rdbClientAll.Checked == true)
            {
                cmd.Parameters.AddWithValue("@ClientsID", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@ClientsID", HiddenField_Clients.Value.Trim());
            }

            // Convert.ToInt32 throws if Session usersegid is missing or not numeric.
            cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
             
            cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());

            if (rdbScripAll.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Instruments", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Instruments", HiddenField_ScripsExchange.Value.Trim());
            }

            if (rdbAllOrder.Checked == true)
            {
                cmd.Parameters.AddWithValue("@OrderNo", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@OrderNo", HiddenField_OrdernoCriteria.Value.Trim());
            }

            if (rdbTerminalAll.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Terminalid", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@Terminalid", HiddenField_TerminalIdCriteria.Value.Trim());
            }

            if (rdbCTCLALL.Checked == true)
            {
                cmd.Parameters.AddWithValue("@CTCLID", "All");
            }
            else
            {
                cmd.Parameters.AddWithValue("@CTCLID", HiddenField_CTCLIdCriteria.Value.Trim());
            }

            cmd.Parameters.AddWithValue("@TIME", TIME);
            // Same 7 plus 1 split of LastSettNo as in date().
            cmd.Parameters.AddWithValue("@Settno", Session["LastSettNo"].ToString().Substring(0, 7));  //LastSettlmentNumber
            cmd.Parameters.AddWithValue("@Setttype", Session["LastSettNo"].ToString().Substring(7, 1));  //LastSettlmentType
            cmd.Parameters.AddWithValue("@MasterSegment", HttpContext.Current.Session["ExchangeSegmentID"].ToString());

            // In each of these radio groups the parameter is added only for the checked button. If
            // no button in a group is checked, that parameter is not added at all.
            if (rdbtradetypeall.Checked == true)
            {
                cmd.Parameters.AddWithValue("@tradetype", "0");
            }
            if (rdbtradetypebuy.Checked == true)
            {
                cmd.Parameters.AddWithValue("@tradetype", "1");
            }
            if (rdbtradetypesell.Checked == true)
            {
                cmd.Parameters.AddWithValue("@tradetype", "2");
            }

            if (rdbBothACType.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actype", "0");
            }
            if (rdbCliACType.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actype", "1");
            }
            if (rdbProACType.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actype", "2");
            }
            if (rdallAccode.Checked == true)
            {
                cmd.Parameters.AddWithValue("@actypeCli", "ALL");
            }
            else
            {
                cmd.Parameters.AddWithValue("@actypeCli", HiddenField_CliCustomerucc.Value);
            }

            // The price filter becomes ALL only when both boxes give exactly "0.0000". Typing "0"
            // yields "BETWEEN '0' AND '0'", which does not match, so that range is sent as SQL
            // text.
            if (mktprice.Trim() == "ExchangeTrades_UnitPrice BETWEEN '0.0000' AND '0.0000'")
            {
                cmd.Parameters.AddWithValue("@mktprice", "ALL");
            }
            else
            {
                cmd.Parameters.AddWithValue("@mktprice", mktprice);
            }

            if (rdSororder1.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Sortorder", "1st");
            }
            if (rdSororder2.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Sortorder", "2nd");
            }
            if (rdSororder3.Checked == true)
            {
                cmd.Parameters.AddWithValue("@Sortorder", "3rd");
            }

            if (rdbTranTypeAll.Checked == true)
            {
                cmd.Parameters.AddWithValue("@TranType", "All");
            }
            if (rdbTranTypeConfrmd.Checked == true)
            {
                cmd.Parameters.AddWithValue("@TranType", "Confrmd");
            }
            if (rdbTranTypeUnConfrmd.Checked == true)
            {
                cmd.Parameters.AddWithValue("@TranType", "UnConfrmd");
            }

            SqlDataAdapter da = new SqlDataAdapter();
            da.SelectCommand = cmd;
            // A CommandTimeout of zero lets the query run with no time limit.
            cmd.CommandTimeout = 0;
            // Reset drops the tables and schema of an earlier fill, so results from two queries
            // never merge.
            ds.Reset();
            da.Fill(ds);
            da.Dispose();
            // The cache lets the Change All buttons act on the last query without running it
            // again. The whole DataSet is serialized into the page's view state.
            ViewState["dataset"] = ds;
            #endregion SQLCommand
        }
    }

    #endregion Procedure

    #region Generate Table
    /// <summary>
    /// Collects every trade id from the cached result, for example rows 7 and 9 give "7,9,", and
    /// passes them to tradechange. A query button must have run before this, or the cast gives null
    /// and the loop throws.
    /// </summary>
    private void tablegenerate()
    {
        ds = (DataSet)ViewState["dataset"];
        ExchID = "";
        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
            ExchID = ExchID + ds.Tables[0].Rows[i]["ExchangeTradesID"].ToString().Trim() + ",";
        }
        tradechange();
    }
    #endregion Generate Table

    #region ExcelOpen
    /// <summary>
    /// Copies the cached rows into a report table with display column names, builds header and
    /// footer tables, and hands all three to the Excel export.
    /// </summary>
    private void excelopen()
    {
        ds = (DataSet)ViewState["dataset"];
        dtReport = new DataTable();
        dtReport.Columns.Add(new DataColumn("Scrip", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Order No.", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Trade No.", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Trade Time", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Terminal Id", typeof(string)));
        dtReport.Columns.Add(new DataColumn("CTCL Id", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Flag", typeof(string)));
        dtReport.Columns.Add(new DataColumn("A/c Code", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Quantity", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Mkt Price", typeof(string)));
        dtReport.Columns.Add(new DataColumn("Custodial Flag", typeof(string)));

        for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
        {
            DataRow dr = dtReport.NewRow();
            dr[0] = ds.Tables[0].Rows[i]["instrument"].ToString();
            dr[1] = ds.Tables[0].Rows[i]["orderno"].ToString();
            dr[2] = ds.Tables[0].Rows[i]["tradeno"].ToString();
            dr[3] = ds.Tables[0].Rows[i]["TRADETIME"].ToString();
            dr[4] = ds.Tables[0].Rows[i]["Terminalid"].ToString();
            dr[5] = ds.Tables[0].Rows[i]["CTCLID"].ToString();
            dr[6] = ds.Tables[0].Rows[i]["flag"].ToString();
            dr[7] = ds.Tables[0].Rows[i]["actype"].ToString();

            // A null quantity or price leaves that cell empty. Other values are parsed as decimal
            // and formatted by formatmoneyinUs.
            if (ds.Tables[0].Rows[i]["PriceQuantityDISPLAY"] != System.DBNull.Value)
            {
                dr[8] = oconverter.formatmoneyinUs(Convert.ToDecimal(ds.Tables[0].Rows[i]["PriceQuantityDISPLAY"].ToString()));
            }
            if (ds.Tables[0].Rows[i]["PriceDISPLAY"] != System.DBNull.Value)
            {
                dr[9] = oconverter.formatmoneyinUs(Convert.ToDecimal(ds.Tables[0].Rows[i]["PriceDISPLAY"].ToString()));
            }
            
            
            dr[10] = ds.Tables[0].Rows[i]["CustodialFlag"].ToString();
            dtReport.Rows.Add(dr);
        }

        DataTable dtCompany = new DataTable();
        DataTable dtPrintFooter = new DataTable();
        // Looks up the company name for Session LastCompany. The code reads Rows[0], so the
        // company must exist.
        DataTable dtCompanyName = oGenericMethod.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString() + "'");

        // The header holds the company name, a title with the formatted date, then three blank
        // rows.
        dtCompany.Columns.Add(new DataColumn("Header", typeof(string)));
        DataRow drIndus0 = dtCompany.NewRow();
        drIndus0[0] = dtCompanyName.Rows[0][0].ToString();
        dtCompany.Rows.Add(drIndus0);

        DataRow drIndus1 = dtCompany.NewRow();
        String weekdate = " For Date " + oconverter.ArrangeDate2(dtFor.Value.ToString());
        drIndus1[0] = "Custodial Flag Change " + weekdate;
        dtCompany.Rows.Add(drIndus1);

        DataRow drIndus2 = dtCompany.NewRow();
        dtCompany.Rows.Add(drIndus2);

        DataRow drIndus3 = dtCompany.NewRow();
        dtCompany.Rows.Add(drIndus3);

        DataRow drIndus4 = dtCompany.NewRow();
        dtCompany.Rows.Add(drIndus4);
 
        // The footer holds two blank rows, then the end-of-report line.
        dtPrintFooter.Columns.Add(new DataColumn("Footer", typeof(string)));
        DataRow drIndus5 = dtPrintFooter.NewRow();
        dtPrintFooter.Rows.Add(drIndus5);

        DataRow drIndus6 = dtPrintFooter.NewRow();
        dtPrintFooter.Rows.Add(drIndus6);
        DataRow drIndus6r = dtPrintFooter.NewRow();
        drIndus6r[0] = "* * *  End Of Report * * *   ";
        dtPrintFooter.Rows.Add(drIndus6r);
        objExcel.ExportToExcelforExcel(dtReport, "Client Trade Change", "Total", dtCompany, dtPrintFooter);
    }
    #endregion ExcelOpen

    #region Gridbind
    /// <summary>
    /// Binds the first table of the cached result to the grid, then calls the client function
    /// fngridbind with an empty string.
    /// </summary>
    private void gridbind()
    {
        ds = (DataSet)ViewState["dataset"];
        string type = string.Empty;

        grdtradechange.DataSource = ds.Tables[0];
        grdtradechange.DataBind();

        ScriptManager.RegisterStartupScript(this, this.GetType(), "fngridbind", "fngridbind('" + type + "');", true);
    }
    #endregion Gridbind

    #region Change Trade
    /// <summary>
    /// Gathers the ids of the grid rows whose chkSelect box is checked, reading each id from the
    /// lblexchid label, and passes them to tradechange. The grid's rows come back from view state,
    /// so Show must have bound it on an earlier request.
    /// </summary>
    private void changetradeselected()
    {
        // Starting from null works because string concatenation treats null as empty, so the first
        // id gives "101,".
        ExchID = null;
        string checkgrid = null;
        for (int j = 0; j < grdtradechange.Rows.Count; j++)
        {
            GridViewRow rw = grdtradechange.Rows[j];
            bool checkbox = ((CheckBox)rw.FindControl("chkSelect")).Checked;
            if (checkbox == true)
            {
                checkgrid = "check";
                Label lblexchid = (Label)rw.FindControl("lblexchid");
                ExchID = ExchID + lblexchid.Text.Trim() + ",";   
            }
        }
        // If nothing is checked the user gets an alert and no update runs.
        if (checkgrid != "check")
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "Check", "alert('Please Check Atleast One!');", true);
            return;
        }
        tradechange();
    }

    /// <summary>
    /// Sends the marked ids to GenericUpdate with WhichCall set to MarkUnMarkCustodialFlag. If the
    /// first cell of the first result row is not "0", it calls alertstatus('1'). A "0" or an empty
    /// result shows nothing.
    /// </summary>
    private void tradechange()
    {
        // The Parameters value is tilde-separated: ids~date~segment~company~user~settlement
        // number~settlement type, for example "7,9,~<date>~5~C1~U1~ABCDEFG~X". When tablegenerate
        // finds no rows, the ids part is empty.
        string document = ExchID.Trim() + "~" + dtFor.Value.ToString() + "~" + Convert.ToInt32(Session["usersegid"].ToString()) + "~" + Session["LastCompany"].ToString() + "~" + HttpContext.Current.Session["userid"] + "~" + Session["LastSettNo"].ToString().Substring(0, 7) + "~" + Session["LastSettNo"].ToString().Substring(7, 1);

        string[] head = new string[2];
        // Each entry is pipe-delimited as name|db type|size|value|direction, the form
        // GenericStoreProcedure reads. The size given for Parameters is 25000.
        head[0] = "WhichCall|" + GenericStoreProcedure.ParamDBType.Varchar + "|50|MarkUnMarkCustodialFlag|" + GenericStoreProcedure.ParamType.Input;
        head[1] = "Parameters|" + GenericStoreProcedure.ParamDBType.Varchar + "|25000|" + document + "|" + GenericStoreProcedure.ParamType.Input;

        oGenericStoreProcedure = new GenericStoreProcedure();

        DataSet dscount = oGenericStoreProcedure.Procedure_DataSet(head, "GenericUpdate");
        if (dscount.Tables[0].Rows.Count > 0)
        {
            if (dscount.Tables[0].Rows[0][0].ToString() != "0")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('1');", true);
            }
        }
    }
    #endregion Change Trade

    #region SessionCheck

    /// <summary>
    /// Checks access to the requested URL, but only on the first request, not on postbacks.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string ScreenUrl = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(ScreenUrl);
        }
    }

    /// <summary>
    /// Registers the SignOff script when there is no user id in the session, and the client
    /// Page_Load script on every request.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
        // On first load only, sets the default date and locks the date picker when the user's
        // segment code is "CM".
        if (!IsPostBack)
        {
            date();
            string[,] Exch_SegmentList = oGenericMethod.GetFieldValue("Tbl_Master_CompanyExchange", "Exch_SegmentID", "Exch_InternalID='" + Session["UserSegID"].ToString() + "'", 1);
            if (Exch_SegmentList[0, 0].Trim() == "CM")
            {
                dtFor.Enabled = false;
            }
        }

        // Sets up the client CallServer(arg, context) function. It posts arg to RaiseCallbackEvent
        // and passes the reply to ReceiveServerData. It is registered on every request, postbacks
        // included.
        string reference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String script = "function CallServer(arg, context)" + "{ " + reference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", script, true);
        
    }

    

    #region ICallbackEventHandler Members

    string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    /// <summary>
    /// The argument has the form "Kind~id;label,id;label". Kind cmdboChange returns at once and
    /// leaves data unchanged. Every other kind needs a second part, and each item in it must
    /// contain a ';', or the indexing throws.
    /// </summary>
    void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string requestRecived = eventArgument;

        //Split query on '~'
        string[] qStringSplit = requestRecived.Split('~');
        string strQuoteID = ""; string txtboxval = "";
        if (qStringSplit[0] == "cmdboChange")
        {
            return;
        }
        string[] strSplitArr = qStringSplit[1].Split(',');

        for (int i = 0; i < strSplitArr.Length; i++)
        {
            // For Clients, ScripsExchange and any other kind, the ids are joined unquoted, so
            // "Clients~12;A,15;B" gives "12,15".
            if ((qStringSplit[0] != "OrdernoCriteria") && (qStringSplit[0] != "TerminalIdCriteria") && (qStringSplit[0] != "CTCLIdCriteria") && (qStringSplit[0] != "CliCustomerucc"))
            {
                string[] strSplitArrA = strSplitArr[i].Split(';');

                if (strQuoteID == "")
                {
                    strQuoteID = strSplitArrA[0];
                    txtboxval = strSplitArrA[0] + ";" + strSplitArrA[1];
                }
                else
                {
                    strQuoteID = strQuoteID + "," + strSplitArrA[0];
                    txtboxval = txtboxval + "," + strSplitArrA[0] + ";" + strSplitArrA[1];
                }
            }
            else if (qStringSplit[0] != "TerminalIdCriteria")
            {

                string[] strSplitArrA = strSplitArr[i].Split(';');
                string str = strSplitArrA[0];
                string[] adb = str.Split('-');

                if (strQuoteID == "")
                {
                    strQuoteID = "'" + adb[0] + "'";
                    txtboxval = "'" + adb[0] + "'" + ";" + strSplitArrA[1];

                }
                else
                {
                    strQuoteID = strQuoteID + ",'" + adb[0] + "'";
                    txtboxval = txtboxval + ",'" + adb[0] + "';" + strSplitArrA[1];
                }
            }
            else
            {
                string[] strSplitArrA = strSplitArr[i].Split(';');

                if (strQuoteID == "")
                {
                    strQuoteID = "'" + strSplitArrA[0] + "'";
                    txtboxval = "'" + strSplitArrA[0] + "'" + ";" + strSplitArrA[1];
                }
                else
                {
                    strQuoteID = strQuoteID + ",'" + strSplitArrA[0] + "'";
                    txtboxval = txtboxval + ",'" + strSplitArrA[0] + "';" + strSplitArrA[1];
                }
            }
            // data is rewritten on each pass with the list so far, so after the loop it holds
            // every item. A kind not named here leaves data as it was.
            if (qStringSplit[0] == "ScripsExchange")
            {
                data = "ScripsExchange~" + strQuoteID;
            }
            else if (qStringSplit[0] == "OrdernoCriteria")
            {
                data = "OrdernoCriteria~" + strQuoteID;
            }
            else if (qStringSplit[0] == "TerminalIdCriteria")
            {
                data = "TerminalIdCriteria~" + strQuoteID;
            }
            else if (qStringSplit[0] == "CTCLIdCriteria")
            {
                data = "CTCLIdCriteria~" + strQuoteID;
            }
            else if (qStringSplit[0] == "CliCustomerucc")
            {
                data = "CliCustomerucc~" + strQuoteID;
            }
            else if (qStringSplit[0] == "Clients")
            {
                data = "Clients~" + strQuoteID;
            }
        }
    }
    #endregion ICallbackEventHandler Members
    
    #endregion SessionCheck

    #region Button Event
    /// <summary>
    /// Runs the query again and, if it passes the checks, marks every returned trade. An empty
    /// result calls alertstatus('2'). A status of "3" calls alertstatus('3'); only the first row's
    /// status is checked.
    /// </summary>
    protected void btngeneratetrade_Click(object sender, EventArgs e)
    {
        
            procedure();
            ds = (DataSet)ViewState["dataset"];
            if (ds.Tables[0].Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('2');", true);
                return;
            }
            if (ds.Tables[0].Rows[0]["status"].ToString().Trim() == "3")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('3');", true);
                return;
            }
            tablegenerate();
    }

    /// <summary>
    /// Same query and checks as generating, but ends in the Excel export.
    /// </summary>
    protected void btnexcelopen_Click(object sender, EventArgs e)
    {
        
            procedure();
            ds = (DataSet)ViewState["dataset"];
            if (ds.Tables[0].Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('2');", true);
                return;
            }
            if (ds.Tables[0].Rows[0]["status"].ToString().Trim() == "3")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('3');", true);
                return;
            }
            excelopen();
    }

    /// <summary>
    /// Same query and checks, but ends by binding the grid.
    /// </summary>
    protected void btnShow_Click(object sender, EventArgs e)
    {
        
            procedure();
            ds = (DataSet)ViewState["dataset"];
            if (ds.Tables[0].Rows.Count == 0)
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('2');", true);
                return;
            }
            if (ds.Tables[0].Rows[0]["status"].ToString().Trim() == "3")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('3');", true);
                return;
            }
            gridbind();
    }
    #endregion

    #region Cancel Button

    /// <summary>
    /// Both cancel buttons only call the client alertstatus('5'). They change no server state.
    /// </summary>
    protected void btnCancel_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('5');", true);
    }

    protected void btnCancel1_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "alertstatus", "alertstatus('5');", true);
    }

    #endregion Cancel Button

    #region Change Button

    /// <summary>
    /// Both Change All buttons act on the cached result of the last query. Filters changed since
    /// then are ignored until a query button is pressed again.
    /// </summary>
    protected void btnChangeAll_Click(object sender, EventArgs e)
    {
        tablegenerate();
    }

    protected void btnChangeAll1_Click(object sender, EventArgs e)
    {
        tablegenerate();
    }
    
    /// <summary>
    /// Both Change Selected buttons act only on the grid rows the user has checked.
    /// </summary>
    protected void btnChangeSelected_Click(object sender, EventArgs e)
    {
        changetradeselected();
    }

    protected void btnChangeSelected1_Click(object sender, EventArgs e)
    {
        changetradeselected();
    } 

    #endregion Change Button
}
