public partial class management_frm_insurancecommissionslab
{
    protected System.Web.UI.WebControls.Label lblHeader;
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cmbExport;
    protected System.Web.UI.WebControls.SqlDataSource BrokerageSlabDataSource;
    protected DevExpress.Web.ASPxGridView.ASPxGridView BrokerageSlabGrid;
    protected DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter exporter;
}
