public partial class Management_DividendRates_Change
{
    protected System.Web.UI.WebControls.Label lblAsset;
    protected DevExpress.Web.ASPxEditors.ASPxDateEdit dtExDate;
    protected System.Web.UI.WebControls.TextBox txtRate;
    protected System.Web.UI.WebControls.Label lblMessage;
}
