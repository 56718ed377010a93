/*
 * Code-behind for a page that exports expiry-product P&L data as zipped delimited files, filtered
 * by branch, group or client and a date range. Page_Load checks the session, sets default dates
 * and registers the client callback hook. Lookups and selections come back through
 * RaiseCallbackEvent, which uses CallUserList to build a delimited query description for the
 * client's search box. The export callback then runs the stored procedure through runProcedure,
 * turns each returned name and data table pair into a file, zips it and sends it for download.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using DevExpress.Web;
using DevExpress.Web.ASPxEditors;
using BusinessLogicLayer;
using UtilityLayer;
using Ionic.Zip;
public partial class management_Remove_ExpiryProductsPLData : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Data access helper, built from the connection string in the DBConnectionDefault app setting;
    /// it is used for the server date, company details and the group-type list.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    GenericMethod oGenericMethod;
    /// <summary>
    /// Set by CallUserList and read by RaiseCallbackEvent within the same request; it holds
    /// "Table$Fields$Where$Limit$Sort" or an empty string.
    /// </summary>
    string CombinedGroupByQuery;
    #region Side Import
    /// <summary>
    /// Handles the session check, the default dates on first load and, on every request, the
    /// registration of CallServer, so that the client callback still works after postbacks.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {

        // Without a logged-in user the page only emits the SignOff script and skips all other
        // setup.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        string startAndPayinDates = Session["StartdateFundsPayindate"].ToString();
        
        DateTime StartDate = Convert.ToDateTime(startAndPayinDates.Split(',')[0]);

        if (!IsPostBack)
        {
            DtFrom.EditFormatString = oconverter.GetDateFormat("Date");
            DtTo.EditFormatString = oconverter.GetDateFormat("Date");

            
             
            // The date comes from the database rather than the web server clock, and its time part
            // is dropped by round-tripping through ToShortDateString.
            DateTime CurDt = oDBEngine.GetDate();      
            DateTime d1 = Convert.ToDateTime(CurDt.ToShortDateString());
            string finYear = System.Web.HttpContext.Current.Session["LastFinYear"].ToString();
            string[] finYearParts = finYear.Split('-');
            string endYear = finYearParts[1].Trim();
            int n = Convert.ToInt32(endYear); 

            DateTime d2 = Convert.ToDateTime(System.Web.HttpContext.Current.Session["FinYearEnd"].ToString());
            // Once today reaches the financial-year end, both pickers default to FinYearEnd;
            // before that they default to today.
            if (d1 >= d2)
            {
                DtFrom.Value = Convert.ToDateTime(System.Web.HttpContext.Current.Session["FinYearEnd"].ToString());
                DtTo.Value = Convert.ToDateTime(System.Web.HttpContext.Current.Session["FinYearEnd"].ToString());
            }
            else
            {
                DtFrom.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
                DtTo.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
            }
            Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad12", "<script>PageLoad();</script>");
            // A null argument matches none of the branches, so this only resets
            // CombinedGroupByQuery to empty.
            CallUserList(null);
        }
        // Produces the client function CallServer(arg, context), which posts arg to
        // RaiseCallbackEvent and passes the reply to ReceiveServerData.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);

    }

    #endregion Side Import
    /// <summary>
    /// Builds the lookup query for the requested kind as five '$'-joined parts, each returning at
    /// most ten rows; for any other WhichCall the result stays empty.
    /// </summary>
    private void CallUserList(string WhichCall)
    {
        string RetQuery = string.Empty;
        // The reset comes first, so an unknown kind, or a group lookup with no group type chosen,
        // leaves the query empty and not stale.
        CombinedGroupByQuery = RetQuery;
        System.Data.DataTable ExCompAddress = oDBEngine.GetCompanyDetail(Session["LastCompany"].ToString(), Session["UserSegID"].ToString());

        string AdrLine1 = ExCompAddress.Rows[0][4].ToString() + " - " + ExCompAddress.Rows[0][5].ToString();
        if (WhichCall == "CallAjax-Branch")
        {
            string Table, Fields, Where, LimitClause, SortField;

            Table = " tbl_master_branch ";
            Fields = " top 10 ltrim(rtrim(branch_description))+' ['+ltrim(rtrim(branch_code))+']' as BranchName,branch_id as BranchID ";
            // Branches are limited to the comma-separated IDs in the userbranchHierarchy session
            // value.
            Where = " (branch_description Like 'RequestLetter%' or branch_code Like 'RequestLetter%') and branch_id in(" + Session["userbranchHierarchy"].ToString() + ") ";
            LimitClause = "";
            SortField = " BranchName ";            
            RetQuery = Table + "$" + Fields + "$" + Where + "$" + LimitClause + "$" + SortField;
            // Single quotes are escaped as \' here; RaiseCallbackEvent turns them back before
            // replying.
            RetQuery = RetQuery.Replace("'", "\\'");
            CombinedGroupByQuery = RetQuery;

        }
        if (WhichCall == "CallAjax-Group")
        {
            // "0" is the "Select GroupType" placeholder that BindGroup inserts, so without a real
            // type the client's Validate(3) script is registered and no query is built.
            if (ddlgrouptype.SelectedValue != "0")
            {
                string Table, Fields, Where, LimitClause, SortField;

                Table = " tbl_master_groupMaster ";
                Fields = " top 10 ltrim(rtrim(gpm_Description))+' ['+ltrim(rtrim(gpm_code))+']' as GroupName,Cast(gpm_id as varchar) as GroupID ";
                // The group type text has its quotes doubled so it can sit inside the SQL string
                // literal.
                Where = " gpm_Type='" + ddlgrouptype.SelectedItem.Text.Replace("'", "''") + "' and (gpm_Description Like 'RequestLetter%' or  gpm_code Like 'RequestLetter%')";
                LimitClause = "";
                SortField = " gpm_Description ";
                RetQuery = Table + "$" + Fields + "$" + Where + "$" + LimitClause + "$" + SortField;


                RetQuery = RetQuery.Replace("'", "\\'");
                CombinedGroupByQuery = RetQuery;
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "Validate", "Validate(3);", true);
            }
        }

        if (WhichCall == "CallAjax-Client")
        {

            string Table, Fields, Where, LimitClause, SortField;
                        
            // The three tables are joined in the Where clause on branch ID and contact internal
            // ID, and limited to the current company and to IDs starting with "CL".
            Table = " tbl_master_contact,tbl_master_branch,tbl_master_contactexchange ";

            Fields = " distinct top 10  isnull(rtrim(cnt_firstName),'')+' '+isnull(rtrim(cnt_middlename),'')+' '+isnull(rtrim(cnt_lastName),'')+' ['+isnull(ltrim(rtrim(crg_tcode)),'')+']'  as ClientName ,cnt_internalID as ClientID ";



            Where = " cnt_branchid=branch_id and crg_cntid=cnt_internalid  and cnt_internalid like 'CL%' AND crg_company ='" + Session["LastCompany"].ToString() + "' AND (crg_tcode LIKE 'RequestLetter%'  OR CNT_FIRSTNAME  LIKE 'RequestLetter%') ";


            LimitClause = "";
            SortField = " ";

            RetQuery = Table + "$" + Fields + "$" + Where + "$" + LimitClause + "$" + SortField;


            RetQuery = RetQuery.Replace("'", "\\'");
            CombinedGroupByQuery = RetQuery;

        }
    }
    /// <summary>
    /// Reply text for the current callback; GetCallbackResult returns it as set by
    /// RaiseCallbackEvent.
    /// </summary>
    string data;
    string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    /// <summary>
    /// Handles two forms of argument: "CallAjax-Client/Group/Branch" returns "AjaxQuery~" plus the
    /// lookup query, and "Kind~text;value,text;value..." returns the selected texts joined back
    /// together.
    /// </summary>
    void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string EventArg = eventArgument;
        if (EventArg == "CallAjax-Client")
        {
            CallUserList(EventArg);
            // Undoes CallUserList's \' escaping, so the client gets plain single quotes.
            CombinedGroupByQuery = CombinedGroupByQuery.Replace("\\'", "'");
            data = "AjaxQuery~" + CombinedGroupByQuery;
        }
        else if (EventArg == "CallAjax-Group")
        {
            CallUserList(EventArg);
            CombinedGroupByQuery = CombinedGroupByQuery.Replace("\\'", "'");
            data = "AjaxQuery~" + CombinedGroupByQuery;
        }
        else if (EventArg == "CallAjax-Branch")
        {
            CallUserList(EventArg);
            CombinedGroupByQuery = CombinedGroupByQuery.Replace("\\'", "'");
            data = "AjaxQuery~" + CombinedGroupByQuery;
        }
        else
        {
            // For example "Branch~North;12,South;14" splits into the kind "Branch" and the pairs
            // "North;12" and "South;14".
            string [] valArray = EventArg.Split('~');
            string[] TextValueArr = valArray[1].Split(',');
            string TextArray="",ValueArray="";
            
            for (int i = 0; i < TextValueArr.Length; i++)
            {
                // For branches and groups the text of each pair is kept as it is, so the example
                // above yields "North,South".
                if (valArray[0] != "Client")
                {
                    string[] SingleTextVal = TextValueArr[i].Split(';');
                    if (TextArray == "")
                    {
                        TextArray = SingleTextVal[0];
                        ValueArray = SingleTextVal[0] + ";" + SingleTextVal[1];
                    }
                    else
                    {
                        TextArray = TextArray + "," + SingleTextVal[0];
                        ValueArray = ValueArray + "," + SingleTextVal[0] + ";" + SingleTextVal[1];
                    }
                }
                else
                {                    
                    // For clients only the text before the first '-' is kept, wrapped in single
                    // quotes, so "ABC-X;CL01,DEF-Y;CL02" yields "'ABC','DEF'".
                    string[] StrArr = TextValueArr[i].Split(';');
                    string[] StrArrVal = StrArr[0].Split('-');
                    if (TextArray == "")
                    {
                        TextArray = "'" + StrArrVal[0] + "'";
                        ValueArray = "'" + StrArrVal[0] + "'" + ";" + StrArr[1];
                    }
                    else
                    {
                        TextArray = TextArray + "," + "'" + StrArrVal[0] + "'" ;
                        ValueArray = ValueArray + "," + "'" + StrArrVal[0] + "'" + ";" + StrArr[1];
                    }
                }
            }
            
            // ValueArray is built alongside but is not part of the reply; a kind other than
            // Branch, Group or Client leaves data unset.
            if (valArray[0] == "Branch")
            {
                data = "Branch~" + TextArray;
            }
            else if (valArray[0] == "Group")
            {
                data = "Group~" + TextArray;
            }
            else if (valArray[0] == "Client")
            {
                data = "Client~" + TextArray;
            }
        }
       
    }
    
    /// <summary>
    /// Refills the group-type list with the distinct gpm_Type values, and always puts the
    /// placeholder with value "0" at index 0, which CallUserList checks for.
    /// </summary>
    public void BindGroup()
    {
        ddlgrouptype.Items.Clear();
        System.Data.DataTable dtgrouptype = oDBEngine.GetDataTable("tbl_master_groupmaster","distinct gpm_Type", null);
        if (dtgrouptype.Rows.Count > 0)
        {
            ddlgrouptype.DataSource = dtgrouptype;
            ddlgrouptype.DataTextField = "gpm_Type";
            ddlgrouptype.DataValueField = "gpm_Type";
            ddlgrouptype.DataBind();
            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
            dtgrouptype.Dispose();
        }
        else
        {
            ddlgrouptype.Items.Insert(0, new ListItem("Select GroupType", "0"));
        }

    }

    /// <summary>
    /// Loads group types only when grouping by group (value "1") and no groups have been picked
    /// yet, so an existing choice is not wiped.
    /// </summary>
    protected void btnhide_Click(object sender, EventArgs e)
    {
        if (ddlGroup.SelectedItem.Value == "1" && HiddenField_Group.Value.Trim() == "")
        {
            BindGroup();
        }
    }
    /// <summary>
    /// Collects the filter settings from session and controls into parallel name, type and value
    /// arrays, and runs the Remove_ExpiryProductsPLData procedure.
    /// </summary>
    protected System.Data.DataSet runProcedure()
    {
        // LastSettNo holds a seven-character settlement number followed by a one-character type;
        // "1234567W" gives "1234567" and "W".
        string settNo = Session["LastSettNo"].ToString().Substring(0, 7);
        string settlementtype = Session["LastSettNo"].ToString().Substring(7, 1);
        string[] paramNames = new string[11];
        string[] paramValues = new string[11];
        string[] paramTypes = new string[11];

        paramNames[0] = "CompanyID";
        paramValues[0] = Session["LastCompany"].ToString();
        paramTypes[0] = "V";
        paramNames[1] = "SegmentID";
        paramValues[1] = Session["UserSegID"].ToString();
        paramTypes[1] = "I";
        paramNames[2] = "ExchangeSegmentID";
        paramValues[2] = Session["ExchangeSegmentID"].ToString();
        paramTypes[2] = "V";
        paramNames[3] = "TradeDate";
        paramValues[3] = DtFrom.Date.ToString("yyyy-MM-dd");
        paramTypes[3] = "D";
        paramNames[4] = "SettNo";
        paramValues[4] = settNo;
        paramTypes[4] = "I";
        paramNames[5] = "SettType";
        paramValues[5] = settlementtype;
        paramTypes[5] = "V";
        // The ddlGroup values map to "0" branch, "1" group and "2" client; the "Excepted" radio
        // buttons below override these with the EXCEPT variants.
        paramNames[6] = "GrpBy";
        //if group by= branch
        if (ddlGroup.SelectedItem.Value == "0")
        {
            if (rdbranchclientAll.Checked || rdbranchclientSelected.Checked)
            {
                paramValues[6] = "BRANCH";
            }
        }
        //if group by= client
        else if (ddlGroup.SelectedItem.Value == "2")
        {
            if (rdbranchclientAll.Checked || rdbranchclientSelected.Checked)
            {
                paramValues[6] = "CLIENT";
            }
        }
        //if group by= group
        else if (ddlGroup.SelectedItem.Value == "1")
        {
            if (rdddlgrouptypeAll.Checked || rdddlgrouptypeSelected.Checked)
            {
                paramValues[6] = "GROUP";
            }
        }
        if (rdbranchclientExcepted.Checked || rdddlgrouptypeExcepted.Checked)
        {
            if (ddlGroup.SelectedItem.Value == "0")
            {
                paramValues[6] = "EXCEPTBRANCH";
            }
            else if (ddlGroup.SelectedItem.Value == "1")
            {
                paramValues[6] = "EXCEPTGROUP";
            }
            else if (ddlGroup.SelectedItem.Value == "2")
            {
                paramValues[6] = "EXCEPTCLIENT";
            }
        }
        paramTypes[6] = "V";
        paramNames[7] = "GrpByID";
        // "All" is sent only when no branch, group or client has been picked; otherwise the hidden
        // field for the current grouping is used.
        if (HiddenField_Branch.Value == "" && HiddenField_Group.Value == "" && HiddenField_Client.Value == "")
        { paramValues[7] = "All"; }
        else
        {
            if (ddlGroup.SelectedItem.Value == "0")
            { paramValues[7] = HiddenField_Branch.Value; }
            if (ddlGroup.SelectedItem.Value == "1")
            { paramValues[7] = HiddenField_Group.Value; }
            if (ddlGroup.SelectedItem.Value == "2")
            { paramValues[7] = HiddenField_Client.Value.Replace("'", ""); }
        }
        paramTypes[7] = "V";
        paramNames[8] = "GrpType";
        // The group type is sent only when grouping by group, and an empty string otherwise.
        if (ddlGroup.SelectedItem.Value == "1")
        {
            paramValues[8] = ddlgrouptype.SelectedItem.Text.Trim();
        }
        else
        { paramValues[8] = ""; }
        paramTypes[8] = "V";
        paramNames[9] = "TradeDateTo";
        paramValues[9] = DtTo.Date.ToString("yyyy-MM-dd");
        paramTypes[9] = "D";

        return SQLProcedures.SelectProcedureArrDS("Remove_ExpiryProductsPLData", paramNames, paramTypes, paramValues);
    }

    /// <summary>
    /// Runs the procedure and writes each result set to disk, then zips it and starts the download;
    /// the ExportFiles/ExportTrades folders are created first if they do not exist.
    /// </summary>
    protected void CbpRemove_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {

        oGenCsvExport = new GenericCsvExport();

        string filelocation = null;
        string filenameonly = null;
        string fileLoc = null;
        string downloadFileName = null;

        System.Data.DataSet ds = runProcedure();

        if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles")))
        {
            System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles"));
        }

        if (!System.IO.Directory.Exists(Server.MapPath("../ExportFiles/ExportTrades")))
        {
            System.IO.Directory.CreateDirectory(Server.MapPath("../ExportFiles/ExportTrades"));
        }

        // The result layout is table 0 holding the zip download name, followed by pairs of a
        // file-name table and a data table; with fewer than three tables there is nothing to
        // export.
        if (ds.Tables.Count < 3)
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "NoRecordAlert", "NoRecordAlert();", true);

            return;
        }
        else if (ds.Tables.Count > 3)
        {
            downloadFileName = ds.Tables[0].Rows[0][0].ToString();
            // The loop advances by two (the explicit increment plus the loop's own), walking the
            // name and data pairs: with five tables it writes table 2 under the name in table 1,
            // then table 4 under the name in table 3.
            for (int tableCount = 1; tableCount < ds.Tables.Count - 1; tableCount++)
            {
                filenameonly = ds.Tables[tableCount].Rows[0][0].ToString();
                fileLoc = Server.MapPath("../ExportFiles/ExportTrades/") + filenameonly;

                // Exchange segment IDs "4" and "5" get pipe-delimited files; all others get
                // commas.
                if (Session["ExchangeSegmentID"].ToString() == "4" || Session["ExchangeSegmentID"].ToString() == "5")
                {
                    FileWritten = oGenCsvExport.WriteFile(ds.Tables[tableCount + 1], fileLoc, "|");
                }
                else
                {
                    FileWritten = oGenCsvExport.WriteFile(ds.Tables[tableCount + 1], fileLoc, ",");
                }
                tableCount++;

                if (FileWritten)
                {

                    filelocation = oGenCsvExport.ZipFile(fileLoc, filenameonly, downloadFileName);


                }
                else
                {
                    ScriptManager.RegisterStartupScript(this, this.GetType(), "ErrorAlert", "ErrorAlert('Error In Exporting Files!!!!');", true);
                }

            }
            // The download uses the location returned by the last ZipFile call in the loop.
            oGenCsvExport.DownloadFile(filelocation, downloadFileName + ".zip");
        }
        else
        {
            // With exactly three tables there is a single pair: table 1 gives the file name and
            // table 2 the data.
            downloadFileName = ds.Tables[0].Rows[0][0].ToString();

            filenameonly = ds.Tables[1].Rows[0][0].ToString();
            fileLoc = Server.MapPath("../ExportFiles/ExportTrades/") + filenameonly;

            if (Session["ExchangeSegmentID"].ToString() == "4" || Session["ExchangeSegmentID"].ToString() == "5")
            {
                FileWritten = oGenCsvExport.WriteFile(ds.Tables[2], fileLoc, "|");
            }
            else
            {
                FileWritten = oGenCsvExport.WriteFile(ds.Tables[2], fileLoc, ",");
            }
            if (FileWritten)
            {

                filelocation = oGenCsvExport.ZipFile(fileLoc, filenameonly, downloadFileName);
                oGenCsvExport.DownloadFile(filelocation, downloadFileName + ".zip");
            }
            else
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "ErrorAlert", "ErrorAlert('Error In Exporting Files!!!!');", true);
            }
        }
    }
    /// <summary>
    /// A new instance is created at the start of each export callback.
    /// </summary>
    private GenericCsvExport oGenCsvExport;
    /// <summary>
    /// Result of the latest WriteFile call; it decides between zipping the file and showing the
    /// error alert.
    /// </summary>
    bool FileWritten;
}
