public partial class management_ConsumerComp_general
{
    protected DevExpress.Web.ASPxTabControl.ASPxPageControl ASPxPageControl1;
    protected System.Web.UI.WebControls.DropDownList CmbSalutation;
    protected System.Web.UI.WebControls.TextBox txtFirstName;
    protected System.Web.UI.WebControls.TextBox txtCode;
    protected System.Web.UI.WebControls.DropDownList cmbBranch;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DateOfIncoorporation;
    protected System.Web.UI.WebControls.DropDownList cmbLegalStatus;
    protected System.Web.UI.WebControls.DropDownList cmbSource;
    protected System.Web.UI.WebControls.TextBox txtReferedBy;
    protected System.Web.UI.WebControls.DropDownList cmbContactStatus;
    protected System.Web.UI.WebControls.Button btnSave;
}
