/*
 * Shows and saves the general details of a consumer finance company contact. On first load, an
 * "ADD" id prepares a blank form, hides the follow-up tabs and stores "0" as the session key. Any
 * other id, or none, loads the contact from tbl_master_contact into the controls and keeps its id
 * and internal id in session. The Save handler reads that session key: "0" inserts through the
 * ContactInsert procedure and reloads the page with the new id, and any other value updates the
 * existing row. DDLBind must fill the drop-downs before ValueAllocation or the "ADD" branch
 * selects values in them.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using System.Data;
using DevExpress.Web.ASPxCallbackPanel;
using BusinessLogicLayer;

public partial class management_ConsumerComp_general : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    Converter objConverter = new Converter();
    /// <summary>
    /// Holds the id parsed from the query string for this request only; it stays 0 when no id is
    /// given, and the code then falls back to the id kept in Session["KeyVal"] from an earlier
    /// request.
    /// </summary>
    int ID;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
            // Runs the client-side CallList script on every key press in the referred-by box,
            // passing 'referedby' as its second argument.
            txtReferedBy.Attributes.Add("onkeyup", "CallList(this,'referedby',event)");
            // The lists are filled first so the SelectedValue assignments in ValueAllocation and
            // in the "ADD" branch can find their items.
            DDLBind();
            Session["ContactType"] = "Consumer Finance Companies";

            // Any id other than "ADD", including a missing one, is handled as edit mode.
            if (Request.QueryString["id"] != "ADD")
            {
                if (Request.QueryString["id"] != null)
                {
                    // int.Parse throws on a non-numeric id; a valid one is also stored in session
                    // so later postbacks and the Save handler know which row to update.
                    ID = int.Parse(Request.QueryString["id"]);
                    System.Web.HttpContext.Current.Session["KeyVal"] = ID;
                }

                string[,] InternalID;
                // With no id in the query string, the lookup uses the id remembered in
                // Session["KeyVal"].
                if (ID != 0)
                {
                    InternalID = oDBEngine.GetFieldValue("tbl_master_contact", "cnt_internalId", "cnt_id=" + ID, 1);
                }
                else
                {
                    InternalID = oDBEngine.GetFieldValue("tbl_master_contact", "cnt_internalId", "cnt_id=" + System.Web.HttpContext.Current.Session["KeyVal"], 1);
                }

                // The internal id is kept in session; the remarks page reads
                // Session["KeyVal_InternalID"] to find this contact's name.
                System.Web.HttpContext.Current.Session["KeyVal_InternalID"] = InternalID[0, 0];

                string[,] ContactData;
                if (ID != 0)
                {
                    // Columns come back in select order, 22 of them, so ContactData[0, 1] is
                    // cnt_salutation, [0, 9] cnt_DOB, [0, 18] cnt_contactSource and [0, 21]
                    // cnt_contactStatus; the CASE expressions return null in place of one fixed
                    // default date.
                    ContactData = oDBEngine.GetFieldValue("tbl_master_contact", "cnt_ucc, cnt_salutation,  cnt_firstName, cnt_middleName, cnt_lastName, cnt_shortName, cnt_branchId, cnt_sex, cnt_maritalStatus, case cnt_DOB when '1/1/1900 12:00:00 AM' then null else cnt_DOB end as cnt_DOB, case cnt_anniversaryDate when '1/1/1900 12:00:00 AM' then null else cnt_anniversaryDate end as cnt_anniversaryDate, cnt_legalStatus, cnt_education, cnt_profession, cnt_organization, cnt_jobResponsibility, cnt_designation, cnt_industry, cnt_contactSource, cnt_referedBy, cnt_contactType, cnt_contactStatus", " cnt_id=" + ID, 22);
                }
                else
                {
                    ContactData = oDBEngine.GetFieldValue("tbl_master_contact", "cnt_ucc, cnt_salutation,  cnt_firstName, cnt_middleName, cnt_lastName, cnt_shortName, cnt_branchId, cnt_sex, cnt_maritalStatus, case cnt_DOB when '1/1/1900 12:00:00 AM' then null else cnt_DOB end as cnt_DOB, case cnt_anniversaryDate when '1/1/1900 12:00:00 AM' then null else cnt_anniversaryDate end as cnt_anniversaryDate, cnt_legalStatus, cnt_education, cnt_profession, cnt_organization, cnt_jobResponsibility, cnt_designation, cnt_industry, cnt_contactSource, cnt_referedBy, cnt_contactType, cnt_contactStatus", " cnt_id=" + System.Web.HttpContext.Current.Session["KeyVal"], 22);
                }

                // Passing true makes the follow-up tabs visible for an existing contact.
                DisabledTabPage(true);
                ValueAllocation(ContactData);
            }
            else
            {
                // Preselects fixed ids for salutation and legal status and clears the name, code
                // and date for a new entry.
                this.CmbSalutation.SelectedValue = "24";
                txtFirstName.Text = "";
                txtCode.Text = "";
                DateOfIncoorporation.Value = "";
                cmbLegalStatus.SelectedValue = "3";
                DisabledTabPage(false);
                // The string "0" is what btnSave_Click compares against to choose the insert path.
                System.Web.HttpContext.Current.Session["KeyVal"] = "0";
            }
        }
    }

    /// <summary>
    /// Fills five drop-downs, each from a two-column lookup of id and text sorted by the text
    /// column, so the id becomes the item value that the save code later parses.
    /// </summary>
    public void DDLBind()
    {
        DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);

        string[,] Salutation = oDBEngine.GetFieldValue("tbl_master_salutation", "sal_id, sal_name", null, 2, "sal_name");
        oDBEngine.AddDataToDropDownList(Salutation, CmbSalutation);

        string[,] branch = oDBEngine.GetFieldValue("tbl_master_branch", "branch_id, branch_description ", null, 2, "branch_description");
        oDBEngine.AddDataToDropDownList(branch, cmbBranch);

        string[,] ContactSource = oDBEngine.GetFieldValue(" tbl_master_ContactSource", "cntsrc_id, cntsrc_sourcetype", null, 2, "cntsrc_sourcetype");
        oDBEngine.AddDataToDropDownList(ContactSource, cmbSource);

        string[,] ContactStatus = oDBEngine.GetFieldValue(" tbl_master_contactstatus", "cntstu_id, cntstu_contactStatus", null, 2, "cntstu_contactStatus");
        oDBEngine.AddDataToDropDownList(ContactStatus, cmbContactStatus);

        string[,] LegalStatus = oDBEngine.GetFieldValue("tbl_master_legalstatus", "lgl_id, lgl_legalStatus", null, 2, "lgl_legalStatus");
        oDBEngine.AddDataToDropDownList(LegalStatus, cmbLegalStatus);
    }
    /// <summary>
    /// Sets Visible, not Enabled, on six named tab pages: true shows them and false hides them.
    /// </summary>
    public void DisabledTabPage(bool VProp)
    {
        DevExpress.Web.ASPxTabControl.TabPage tabpage = ASPxPageControl1.TabPages.FindByName("CorresPondence");
        tabpage.Visible = VProp;
        tabpage = ASPxPageControl1.TabPages.FindByName("ContactPreson");
        tabpage.Visible = VProp;
        tabpage = ASPxPageControl1.TabPages.FindByName("BankDetails");
        tabpage.Visible = VProp;
        tabpage = ASPxPageControl1.TabPages.FindByName("DPDetails");
        tabpage.Visible = VProp;
        tabpage = ASPxPageControl1.TabPages.FindByName("Documents");
        tabpage.Visible = VProp;
        tabpage = ASPxPageControl1.TabPages.FindByName("GroupMember");
        tabpage.Visible = VProp;
    }

    /// <summary>
    /// Copies one row of GetFieldValue output into the form, reading only the columns this form
    /// edits; a list selection is skipped when its cell is empty, so that list keeps its current
    /// item.
    /// </summary>
    public void ValueAllocation(string[,] ContactData)
    {
        // Any exception stops the remaining assignments and is discarded, so the controls after
        // the failing one keep their previous values.
        try
        {
            if (ContactData[0, 1] != "")
            {
                this.CmbSalutation.SelectedValue = ContactData[0, 1];
            }
            txtFirstName.Text = ContactData[0, 2];
            txtCode.Text = ContactData[0, 5];
            if (ContactData[0, 6] != "")
            {
                this.cmbBranch.SelectedValue = ContactData[0, 6];
            }

            if (ContactData[0, 9] != "")
            {
                // cnt_DOB holds the date of incorporation on this form; a non-empty cell is parsed
                // by Convert.ToDateTime under the server's current culture.
                DateOfIncoorporation.Value = Convert.ToDateTime(ContactData[0, 9]);
            }

            if (ContactData[0, 11] != "")
            {
                this.cmbLegalStatus.SelectedValue = ContactData[0, 11];
            }
            if (ContactData[0, 18] != "")
            {
                this.cmbSource.SelectedValue = ContactData[0, 18];
            }
            txtReferedBy.Text = ContactData[0, 19];
            if (ContactData[0, 21] != "")
            {
                this.cmbContactStatus.SelectedValue = ContactData[0, 21];
            }
        }
        catch
        {

        }
    }

    /// <summary>
    /// Chooses between update and insert by the session key set in Page_Load: "0" after an "ADD"
    /// load, otherwise the contact id.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);

        if (System.Web.HttpContext.Current.Session["KeyVal"].ToString() != "0")
        {
            string modifydate = oDBEngine.GetDate().ToString();
            string doi = "";

            // With an empty date editor, cnt_DOB is written as an empty string literal.
            if (DateOfIncoorporation.Value != null)
            {
                doi = DateOfIncoorporation.Value.ToString();
            }

            // The selected ids are parsed to int before they go into the SET text, so an item
            // whose value is not numeric throws here before anything is written.
            int salutationId = int.Parse(CmbSalutation.SelectedItem.Value);
            int branchId = int.Parse(cmbBranch.SelectedItem.Value);
            int legalStatusId = int.Parse(cmbLegalStatus.SelectedItem.Value);
            int sourceId = int.Parse(cmbSource.SelectedItem.Value);
            int contactStatusId = int.Parse(cmbContactStatus.SelectedItem.Value);

            // Builds the SET clause for SetFieldValue. Text values have single quotes doubled, so
            // it's becomes it''s and stays inside its literal, and cnt_contactType is fixed to
            // 'CF'.
            string Code = "cnt_salutation=" + salutationId + ",  cnt_firstName='" + txtFirstName.Text.Replace("'", "''") + "', cnt_shortName='" + txtCode.Text.Replace("'", "''") + "', cnt_branchId=" + branchId + ",  cnt_DOB='" + doi.Replace("'", "''") + "',  cnt_legalStatus=" + legalStatusId + ",  cnt_contactSource=" + sourceId + ", cnt_referedBy='" + txtReferedBy.Text.Replace("'", "''") + "', cnt_contactType='CF', cnt_contactStatus=" + contactStatusId + ", lastModifyDate ='" + modifydate.Replace("'", "''") + "', lastModifyUser=" + System.Web.HttpContext.Current.Session["userid"];

            oDBEngine.SetFieldValue("tbl_master_contact", Code, " cnt_id=" + System.Web.HttpContext.Current.Session["KeyVal"]);
        }
        else
        {
            try
            {
                string SqlConnectionString = ConfigurationSettings.AppSettings["DBConnectionDefault"];
                System.Data.SqlClient.SqlConnection myConnection = new System.Data.SqlClient.SqlConnection(SqlConnectionString);
                myConnection.Open();

                // ContactInsert takes every contact column, and the ones this form doesn't edit
                // are sent as empty strings.
                System.Data.SqlClient.SqlCommand myCommand = new System.Data.SqlClient.SqlCommand("ContactInsert", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                System.Data.SqlClient.SqlParameter myResult;

                // The procedure hands back a value of up to 50 characters through this output
                // parameter, which is read after ExecuteNonQuery and used as the new row's
                // cnt_internalId.
                myResult = new System.Data.SqlClient.SqlParameter("@result", SqlDbType.VarChar, 50);
                myResult.Direction = ParameterDirection.Output;

                myCommand.Parameters.AddWithValue("@contacttype", "Consumer Finance Companies");
                myCommand.Parameters.AddWithValue("@cnt_ucc", "");
                myCommand.Parameters.AddWithValue("@cnt_salutation", CmbSalutation.SelectedItem.Value);
                myCommand.Parameters.AddWithValue("@cnt_firstName", txtFirstName.Text);
                myCommand.Parameters.AddWithValue("@cnt_middleName", "");
                myCommand.Parameters.AddWithValue("@cnt_lastName", "");
                myCommand.Parameters.AddWithValue("@cnt_shortName", txtCode.Text);
                myCommand.Parameters.AddWithValue("@cnt_branchId", cmbBranch.SelectedItem.Value);
                myCommand.Parameters.AddWithValue("@cnt_sex", "");
                myCommand.Parameters.AddWithValue("@cnt_maritalStatus", "");
                myCommand.Parameters.Add(myResult);

                // Same rule as the update path: a null date editor sends an empty string.
                if (DateOfIncoorporation.Value != null)
                {
                    myCommand.Parameters.AddWithValue("@cnt_DOB", DateOfIncoorporation.Value.ToString());
                }
                else
                {
                    myCommand.Parameters.AddWithValue("@cnt_DOB", "");
                }
                myCommand.Parameters.AddWithValue("@cnt_anniversaryDate", "");
                myCommand.Parameters.AddWithValue("@cnt_legalStatus", cmbLegalStatus.SelectedItem.Value);
                myCommand.Parameters.AddWithValue("@cnt_education", "");
                myCommand.Parameters.AddWithValue("@cnt_profession", "");
                myCommand.Parameters.AddWithValue("@cnt_organization", "");
                myCommand.Parameters.AddWithValue("@cnt_jobResponsibility", "");
                myCommand.Parameters.AddWithValue("@cnt_designation", "");
                myCommand.Parameters.AddWithValue("@cnt_industry", "");
                myCommand.Parameters.AddWithValue("@RPartner", "");
                myCommand.Parameters.AddWithValue("@cnt_RegistrationDate", "");
                myCommand.Parameters.AddWithValue("@cnt_rating", "");
                myCommand.Parameters.AddWithValue("@cnt_reason", "");
                myCommand.Parameters.AddWithValue("@bloodgroup", "");
                myCommand.Parameters.AddWithValue("@WebLogIn", "");
                myCommand.Parameters.AddWithValue("@PassWord", "");
                myCommand.Parameters.AddWithValue("@cnt_contactSource", cmbSource.SelectedItem.Value);
                myCommand.Parameters.AddWithValue("@cnt_referedBy", txtReferedBy.Text);
                myCommand.Parameters.AddWithValue("@cnt_contactType", "CF");
                myCommand.Parameters.AddWithValue("@cnt_contactStatus", cmbContactStatus.SelectedItem.Value);
                myCommand.Parameters.AddWithValue("@lastModifyUser", System.Web.HttpContext.Current.Session["userid"]);
                myCommand.ExecuteNonQuery();

                // The output value is read before the connection is closed and then used to look
                // up the new row's cnt_id.
                string KeyValue = myResult.Value.ToString();
                myConnection.Close();

                string[,] KeyID = oDBEngine.GetFieldValue(" tbl_master_contact", " cnt_id", " cnt_internalId='" + KeyValue.Replace("'", "''") + "'", 1);
                // A first cell of "n" is treated as no matching row, and in that case the page
                // stays on the insert form.
                if (KeyID[0, 0] != "n")
                {
                    // Reloading with the new numeric id puts the page in edit mode, so the tabs
                    // appear and Session["KeyVal"] becomes the new id; passing false lets the
                    // request finish instead of ending it at once.
                    Response.Redirect("ConsumerComp_general.aspx?id=" + KeyID[0, 0], false);
                }
            }
            catch
            {
                // Every exception from the insert path reaches this catch and shows the same
                // alert.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Script", "<script>alert('Code Already Exists !')</script>");
            }
        }
    }
}
