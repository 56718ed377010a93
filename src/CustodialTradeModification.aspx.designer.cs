public partial class Management_CustodialTradeModification
{
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit dtFor;
    protected System.Web.UI.WebControls.RadioButton rdbClientAll;
    protected System.Web.UI.WebControls.RadioButton rdbScripAll;
    protected System.Web.UI.WebControls.RadioButton rdbAllOrder;
    protected System.Web.UI.WebControls.RadioButton rdbTerminalAll;
    protected System.Web.UI.WebControls.RadioButton rdbCTCLALL;
    protected System.Web.UI.WebControls.RadioButton rdallAccode;
    protected System.Web.UI.WebControls.RadioButton rdbtradetypeall;
    protected System.Web.UI.WebControls.RadioButton rdbtradetypebuy;
    protected System.Web.UI.WebControls.RadioButton rdbtradetypesell;
    protected System.Web.UI.WebControls.RadioButton rdbBothACType;
    protected System.Web.UI.WebControls.RadioButton rdbCliACType;
    protected System.Web.UI.WebControls.RadioButton rdbProACType;
    protected System.Web.UI.WebControls.RadioButton rdbTranTypeAll;
    protected System.Web.UI.WebControls.RadioButton rdbTranTypeConfrmd;
    protected System.Web.UI.WebControls.RadioButton rdbTranTypeUnConfrmd;
    protected System.Web.UI.WebControls.RadioButton rdSororder1;
    protected System.Web.UI.WebControls.RadioButton rdSororder2;
    protected System.Web.UI.WebControls.RadioButton rdSororder3;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox txtfromtime;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox txttotime;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox txtmktpriceto;
    protected DevExpress.Web.ASPxEditors.ASPxTextBox txtmktpricefrom;
    protected System.Web.UI.WebControls.HiddenField HiddenField_Clients;
    protected System.Web.UI.WebControls.HiddenField HiddenField_ScripsExchange;
    protected System.Web.UI.WebControls.HiddenField HiddenField_OrdernoCriteria;
    protected System.Web.UI.WebControls.HiddenField HiddenField_TerminalIdCriteria;
    protected System.Web.UI.WebControls.HiddenField HiddenField_CTCLIdCriteria;
    protected System.Web.UI.WebControls.HiddenField HiddenField_CliCustomerucc;
    protected System.Web.UI.WebControls.GridView grdtradechange;
}
