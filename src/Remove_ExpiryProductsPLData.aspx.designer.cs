public partial class management_Remove_ExpiryProductsPLData
{
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DtFrom;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit DtTo;
    protected System.Web.UI.WebControls.DropDownList ddlGroup;
    protected System.Web.UI.WebControls.DropDownList ddlgrouptype;
    protected System.Web.UI.WebControls.Button btnhide;
    protected System.Web.UI.WebControls.RadioButton rdbranchclientAll;
    protected System.Web.UI.WebControls.RadioButton rdbranchclientSelected;
    protected System.Web.UI.WebControls.RadioButton rdbranchclientExcepted;
    protected System.Web.UI.WebControls.RadioButton rdddlgrouptypeAll;
    protected System.Web.UI.WebControls.RadioButton rdddlgrouptypeSelected;
    protected System.Web.UI.WebControls.RadioButton rdddlgrouptypeExcepted;
    protected System.Web.UI.WebControls.HiddenField HiddenField_Branch;
    protected System.Web.UI.WebControls.HiddenField HiddenField_Group;
    protected System.Web.UI.WebControls.HiddenField HiddenField_Client;
    protected DevExpress.Web.ASPxCallbackPanel.ASPxCallbackPanel CbpRemove;
}
