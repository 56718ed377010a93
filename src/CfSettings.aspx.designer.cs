public partial class management_CfSettings
{
    protected System.Web.UI.WebControls.SqlDataSource CompanyDataSource;
    protected System.Web.UI.WebControls.SqlDataSource SegmentDataSource;
    protected System.Web.UI.WebControls.SqlDataSource CFSettingsDataSource;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cmbCompany;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox ddlsegment;
    protected System.Web.UI.WebControls.TextBox txtCustomer;
    protected System.Web.UI.WebControls.TextBox txtCustomer_hidden;
    protected System.Web.UI.WebControls.TextBox txtGroup;
    protected System.Web.UI.WebControls.TextBox txtGroup_hidden;
    protected DevExpress.Web.ASPxGridView.ASPxGridView CFSettingsrid;
}
