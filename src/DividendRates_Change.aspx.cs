/*
 * Lets a user edit one dividend rate chosen by the id query value. The first load fills the asset
 * name, ex-date and rate from the database, and the save button writes the edited date and rate
 * back and then returns to the rates list.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

public partial class Management_DividendRates_Change : System.Web.UI.Page
{
    DBEngine oDBEngine = new DBEngine(string.Empty);
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Access is checked against the list page's name, so a user allowed on the list can open
        // this page.
        oDBEngine.Call_CheckPageaccessebility("DividendRatesMaster.aspx");
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks skip the reload so the values being edited are not overwritten before
        // btnSave_Click reads them.
        if (IsPostBack) return;
        SqlDataAdapter da = new SqlDataAdapter("select p.Products_Name, r.DividendRates_ExDate, r.DividendRates_Rate from Trans_DividendRates r join Master_Products p on p.Products_ID=r.DividendRates_AssetID where r.DividendRates_ID=@ID", ConfigurationManager.AppSettings["DBConnectionDefault"]);
        da.SelectCommand.Parameters.AddWithValue("@ID", Request.QueryString["id"]);
        DataTable dt = new DataTable();
        da.Fill(dt);
        lblAsset.Text = dt.Rows[0][0].ToString();
        dtExDate.Value = dt.Rows[0][1];
        txtRate.Text = dt.Rows[0][2].ToString();
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        decimal rate;
        // Both checks must pass before anything is written; a rate such as "1.5x" shows the
        // message and leaves the row as it was.
        if (dtExDate.Value == null || !decimal.TryParse(txtRate.Text.Trim(), out rate))
        {
            lblMessage.Text = "Please enter the ex-date and a numeric rate.";
            return;
        }
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand("update Trans_DividendRates set DividendRates_ExDate=@ExDate, DividendRates_Rate=@Rate where DividendRates_ID=@ID", con))
        {
            cmd.Parameters.AddWithValue("@ExDate", dtExDate.Value);
            cmd.Parameters.AddWithValue("@Rate", rate);
            cmd.Parameters.AddWithValue("@ID", Request.QueryString["id"]);
            con.Open();
            cmd.ExecuteNonQuery();
        }
        Response.Redirect("DividendRatesMaster.aspx");
    }
}
