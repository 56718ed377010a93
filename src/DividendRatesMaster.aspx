<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DividendRatesMaster.aspx.cs" Inherits="Management_DividendRatesMaster" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Dividend Rates</title>
    <script src="common.js"></script>
    <style>td[title="Click here to Change !"]::after { content: "Change"; }</style>
    <script>
        function Changestatus(id) {
            window.location = 'DividendRates_Change.aspx?id=' + id;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <h3>Dividend Rates</h3>
    <input type="button" value="Show filter" onclick="grid.PerformCallback('s')" />
    <input type="button" value="All" onclick="grid.PerformCallback('All')" />
    <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="True" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged" Width="120px">
        <Items>
            <dxe:ListEditItem Text="Export to" Value="0" />
            <dxe:ListEditItem Text="PDF" Value="1" />
            <dxe:ListEditItem Text="XLS" Value="2" />
            <dxe:ListEditItem Text="RTF" Value="3" />
            <dxe:ListEditItem Text="CSV" Value="4" />
        </Items>
    </dxe:ASPxComboBox>
    <dxwgv:ASPxGridView ID="grid" runat="server" ClientInstanceName="grid" KeyFieldName="DividendRates_ID" AutoGenerateColumns="False" Width="700px"
        OnCustomCallback="grid_CustomCallback" OnRowDeleting="grid_RowDeleting" OnHtmlRowCreated="grid_HtmlRowCreated"
        OnCommandButtonInitialize="grid_CommandButtonInitialize">
        <Columns>
            <dxwgv:GridViewDataTextColumn FieldName="DividendRates_ID" Caption="ID" Visible="False" />
            <dxwgv:GridViewDataTextColumn FieldName="Date" Caption="Ex Date" />
            <dxwgv:GridViewDataTextColumn FieldName="AssetName" Caption="Asset" />
            <dxwgv:GridViewDataTextColumn FieldName="Rate" Caption="Rate" />
            <dxwgv:GridViewDataTextColumn FieldName="Change" Caption="Change" />
            <dxwgv:GridViewCommandColumn Caption="Delete" ShowDeleteButton="True" />
        </Columns>
        <Settings ShowFilterRow="False" />
    </dxwgv:ASPxGridView>
    <dxwgve:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="grid" />
    </form>
</body>
</html>
