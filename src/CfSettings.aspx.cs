/*
 * Lists configuration date ranges for one customer or group, within a company and segment, in a
 * DevExpress grid, and deletes rows through a stored procedure. On first request PreInit checks
 * page access. Page_Load then signs off users without a session, or seeds the company and segment
 * from session values and wires lookup boxes. Grid callbacks and deletes both rebuild the query
 * through GridBind, which filters by the hidden customer id when it is set and by the group id
 * otherwise.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.SqlClient;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxClasses;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.Web;
using System.Web.SessionState;

public partial class management_CfSettings : System.Web.UI.Page, IRequiresSessionState
{
    private string data;
    DataTable DT = new DataTable();
    /// <summary>
    /// One database helper per page instance, built from the default connection string and used by
    /// PreInit and Load.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationSettings.AppSettings["DBConnectionDefault"]);

    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string path = HttpContext.Current.Request.Url.ToString();
            // Runs only on the first request and passes the full URL, query string included.
            oDBEngine.Call_CheckPageaccessebility(path);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Sign-off happens in the browser; the server skips the rest of Page_Load.
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }

        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        if (!IsPostBack)
        {
            // Throws if the LastCompany session value is absent, since ToString is called on it
            // directly.
            cmbCompany.Value = Session["LastCompany"].ToString();

            string[,] lastSegment = oDBEngine.GetFieldValue("tbl_master_segment", "seg_name", " seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'", 1);
            // A first cell of "n" is treated as no match, which leaves the segment box at its
            // default.
            if (lastSegment[0, 0] != "n")
            {
                ddlsegment.Text = lastSegment[0, 0];
            }

            // Both boxes call the same client lookup, and only the last argument differs, picking
            // the list that is searched.
            txtCustomer.Attributes.Add("onkeyup", "ajax_showOptions(this,'ShowClientFORMarginStocks',event,'Clients')");
            txtGroup.Attributes.Add("onkeyup", "ajax_showOptions(this,'ShowClientFORMarginStocks',event,'Group~Family')");
        }
    }
    
    protected void CFSettingsrid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // The customer id is checked before the group id, so the group filter applies only when no
        // customer is chosen. When neither is set, the callback leaves the grid as it was.
        if (txtCustomer_hidden.Text != "" && cmbCompany.SelectedItem.Value.ToString() != null && ddlsegment.Value.ToString() != null)
        {
            GridBind(ddlsegment.Value.ToString(), HttpContext.Current.Session["LastCompany"].ToString(), "ScripMain_CID=@FilterID");
        }
        else if (txtGroup_hidden.Text != "" && cmbCompany.SelectedItem.Value.ToString() != null && ddlsegment.Value.ToString() != null)
        {
            GridBind(ddlsegment.Value.ToString(), HttpContext.Current.Session["LastCompany"].ToString(), "ScripMain_GroupID=@FilterID");
        }
    }
    protected void CFSettingsrid_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        string delmainid = e.Keys[0].ToString();  
        string connstr = ConfigurationSettings.AppSettings["DBConnectionDefault"];
        SqlConnection objConn = new SqlConnection(connstr);

        objConn.Open();
        SqlCommand cmd = new SqlCommand("[Delete_CFSettings]", objConn);
        cmd.CommandType = CommandType.StoredProcedure;
        cmd.Parameters.AddWithValue("@CFMain_ID", delmainid);
        // The fixed mode value is passed through to the procedure along with the row id taken from
        // the grid's key.
        cmd.Parameters.AddWithValue("@Mode", "main");
        cmd.ExecuteNonQuery();
        objConn.Close();
        string query = "";
        // This uses the same customer-first order as the callback, so the grid is reloaded with
        // the filter it was showing.
        if (txtCustomer_hidden.Text != "")
        {
            query = "ScripMain_CID=@FilterID";
        }
        else
        {
            query = "ScripMain_GroupID=@FilterID";
        }
        GridBind(ddlsegment.Value.ToString(), HttpContext.Current.Session["LastCompany"].ToString(), query);
        // The row is already removed by the procedure, so cancelling stops the grid from running
        // its own delete.
        e.Cancel = true;
    }
    
    private void GridBind(string segmentid, string cmp, string whereClause)
    {
        // The WHERE fragment is inserted as-is. Style 106 gives dates as day, month abbreviation
        // and year.
        this.CFSettingsDataSource.SelectCommand = @"Select (select exh_shortName from [tbl_master_exchange] where exh_cntId=exch_exchId)+'-'+exch_segmentId as Segment,ScripMain_ID,Convert(varchar(12),ScripMain_DateFrom,106) as ScripMain_DateFrom,Convert(varchar(12),ScripMain_DateTo,106) as ScripMain_DateTo from Config_ScripMain,tbl_master_companyExchange WHERE " + whereClause.Trim() + @" and ScripMain_CompanyID=@CompanyID and ScripMain_SegmentID=@SegmentID and exch_internalId=@SegmentID";
        // Clearing first prevents duplicate parameter names when the grid is rebound on repeated
        // callbacks.
        this.CFSettingsDataSource.SelectParameters.Clear();
        this.CFSettingsDataSource.SelectParameters.Add("CompanyID", cmbCompany.Value.ToString());
        this.CFSettingsDataSource.SelectParameters.Add("SegmentID", segmentid);
        // FilterID follows the same order as the clause. For example, a customer "C1" and a group
        // "G2" give FilterID "C1", which matches the ScripMain_CID clause.
        this.CFSettingsDataSource.SelectParameters.Add("FilterID", txtCustomer_hidden.Text != "" ? txtCustomer_hidden.Text : txtGroup_hidden.Text);
        CFSettingsrid.ClearSort();
        CFSettingsrid.DataBind();
    }
}
