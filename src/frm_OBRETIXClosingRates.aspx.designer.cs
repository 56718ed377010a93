public partial class management_frm_OBRETIXClosingRates
{
    protected System.Web.UI.WebControls.FileUpload OFDSelectFile;
    protected System.Web.UI.WebControls.Button BtnSave;
    protected System.Web.UI.WebControls.GridView GvMissingProducts;
}
