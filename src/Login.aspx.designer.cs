public partial class LoginPage
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.TextBox txtUserName;
    protected System.Web.UI.WebControls.TextBox txtPassword;
    protected System.Web.UI.WebControls.Button btnLogin;
    protected System.Web.UI.WebControls.DropDownList ddlSegment;
    protected System.Web.UI.WebControls.Label lblMessage;
    protected System.Web.UI.WebControls.Panel pnlLinks;
    protected System.Web.UI.WebControls.Label lblUser;
}
