public partial class management_frmImportNsdlACA
{
    protected System.Web.UI.WebControls.FileUpload FileUpload1;
    protected System.Web.UI.WebControls.Button btnImport;
    protected System.Web.UI.WebControls.Label lblImportStatus;
}
