public partial class Management_DividendRatesMaster
{
    protected DevExpress.Web.ASPxEditors.ASPxComboBox cmbExport;
    protected DevExpress.Web.ASPxGridView.ASPxGridView grid;
    protected DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter exporter;
}
