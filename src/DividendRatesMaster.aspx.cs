/*
 * Shows dividend rate rows in a grid and lets the user filter, export and delete them.
 * FillGridView queries Trans_DividendRates with each row's product name and binds the result to
 * the grid. It runs on every page load and again after each grid callback and deletion. The export
 * dropdown writes the grid's data to the response in one of four formats. Deletion goes straight
 * to the table through oDBEngine, and the grid's own delete is cancelled.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Data.SqlClient;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;

public partial class Management_DividendRatesMaster : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region VariableDeclaration
    DBEngine oDBEngine = new DBEngine(string.Empty);
    DataTable dt = new DataTable();
    DataSet ds = new DataSet();
    #endregion VariableDeclaration
    private GenericMethod OGM;
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string[] param = { "null" };
        OGM = new GenericMethod();
        OGM.PageInitializer(GenericMethod.WhichCall.Forms_DataEntry, param);

    }


    #region KeyVariables
    protected void Page_Load(object sender, EventArgs e)
    {

        // Without a userid in the session, only a client-side SignOff call is queued, and the rest
        // of Page_Load still runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        // Rebinding on every request, postbacks included, gives grid events and exports the
        // current rows.
        FillGridView();
    }
    #endregion
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // The selected value must parse as an integer: 1 gives PDF, 2 XLS, 3 RTF and 4 CSV, and
        // any other number writes nothing.
        int Val = int.Parse(cmbExport.SelectedItem.Value.ToString());
        switch (Val)
        {
            case 1:
                exporter.WritePdfToResponse();
                break;
            case 2:
                exporter.WriteXlsToResponse();
                break;
            case 3:
                exporter.WriteRtfToResponse();
                break;
            case 4:
                exporter.WriteCsvToResponse();
                break;
        }
    }

    #region GridView...............
    public void FillGridView()
    {
        // Style 106 formats the ex-date as day, short month name and year. AssetName joins the
        // product name and trimmed short name, for example "Name [ SN ]". Rows are sorted newest
        // ex-date first, then by asset name.
        dt = oDBEngine.GetDataTable(@"
        Select DividendRates_ID,
        Convert(Varchar,DividendRates_ExDate,106) Date,
        (select (isnull(Products_Name,''))+' [ ' + ltrim(rtrim(Products_ShortName))+' ]' from Master_Products where Products_ID=DividendRates_AssetID) AssetName,
        DividendRates_Rate Rate
        from Trans_DividendRates
        order by DividendRates_ExDate Desc,AssetName Asc");
        grid.DataSource = dt.DefaultView;
        grid.DataBind();

    }


    protected void grid_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        grid.ClearSort();
        FillGridView();
        // The parameter "s" turns on the filter row, and "All" clears any filter expression.
        if (e.Parameters == "s")
        {
            grid.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {
            grid.FilterExpression = string.Empty;
        }

    }
    protected void grid_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {

        string Key = e.Keys[0].ToString();
        // Single quotes in the key are doubled before it goes into the WHERE text.
        oDBEngine.DeleteValue("Trans_DividendRates", " DividendRates_ID='" + Key.Replace("'", "''") + "'");
        // The row has already been deleted above, so the grid's built-in delete is cancelled and
        // the grid is rebound from the table.
        e.Cancel = true;
        FillGridView();
    }

    protected void grid_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        if (e.RowType != GridViewRowType.Data) return;

        String ID;

        ID = e.GetValue("DividendRates_ID").ToString();

       
      

        // Cell 4 of each data row becomes a clickable link that calls Changestatus with the row's
        // DividendRates_ID.
        e.Row.Cells[4].Style.Add("cursor", "hand");
        e.Row.Cells[4].ToolTip = "Click here to Change !";
        e.Row.Cells[4].Attributes.Add("onclick", "javascript:Changestatus('" + ID + "');");
        e.Row.Cells[4].Style.Add("color", "Blue");
        e.Row.Cells[4].Enabled = true;
        e.Row.Cells[4].Style.Add("color", "Blue");



        // Cell 5 is only enabled and coloured here and gets no click handler.
        e.Row.Cells[5].Enabled = true;
        e.Row.Cells[5].Style.Add("color", "Blue");

    }
    protected void grid_CommandButtonInitialize(object sender, ASPxGridViewCommandButtonEventArgs e)
    {


    }
    #endregion


}
