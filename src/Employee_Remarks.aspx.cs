    /*
     * Shows the current contact's display name as the page header and adds a "None" choice to the
     * category editor of the remarks grid. The contact is found by Session["KeyVal_InternalID"],
     * which the general contact page stores.
     */
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using DevExpress.Web.ASPxGridView;
    using DevExpress.Web.ASPxEditors;


    public partial class management_Employee_Remarks : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        
        DBEngine oDBEngine = new DBEngine(string.Empty);
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Null name parts become empty strings before joining, so first name "A", no
                // middle name, last name "B" and short name "X1" give "A  B [X1]", with two
                // spaces.
                string[,] lstEmployeeName = oDBEngine.GetFieldValue(" tbl_master_contact "," case when cnt_firstName is null then '' else cnt_firstName end + ' '+case when cnt_middleName is null then '' else cnt_middleName end+ ' '+case when cnt_lastName is null then '' else cnt_lastName end+' ['+cnt_shortName+']' as name "," cnt_internalId='" + Convert.ToString(Session["KeyVal_InternalID"]).Replace("'", "''") + "'",1);
                if (lstEmployeeName[0, 0] != "n")
                {
                    lblHeader.Text = lstEmployeeName[0, 0].ToUpper();
                }
            }
        }
        protected void GridRemarks_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewEditorEventArgs e)
        {
            // Only the editor of the cat_id column gets the extra handler.
            if (e.Column.FieldName == "cat_id")
            {
                (e.Editor as ASPxComboBox).DataBound += new EventHandler(editCombo_DataBound);
            }
        }
        void editCombo_DataBound(object sender, EventArgs e)
        {
            // Runs after the combo has bound its list, then inserts a "None" item with a null
            // value at index 0 so it is listed first.
            var item = new DevExpress.Web.ASPxEditors.ListEditItem("None", null);
            (sender as ASPxComboBox).Items.Insert(0, item);
        }
    }
