public partial class management_Employee_Remarks
{
    protected System.Web.UI.WebControls.Label lblHeader;
    protected System.Web.UI.WebControls.SqlDataSource RemarksDataSource;
    protected System.Web.UI.WebControls.SqlDataSource CategoryDataSource;
    protected DevExpress.Web.ASPxGridView.ASPxGridView GridRemarks;
}
