<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UnreconsiledTrades.aspx.cs" Inherits="management_UnreconsiledTrades" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
<title>Unreconciled Trades</title>
<script src="common.js"></script>
<script>
HiddenMap = { ScripsExchange: 'HiddenField_Scrip' };
function Page_Load() { $id('divGrid').style.display = $id('grdtrades') ? 'block' : 'none'; }
function NORECORD() { alert('No Record Found!'); $id('divGrid').style.display = 'none'; }
function display(s) {
    $id('divGrid').style.display = 'block';
    $id('lblHeading').textContent = s;
    var n = parseInt($id('TotalPages').value, 10);
    for (var i = 1; i <= 5; i++) $id('lnkPage' + i).style.display = i <= n ? '' : 'none';
}
function Disable(w) {
    var a = w == 'P' ? ['lnkFirst', 'lnkPrev'] : ['lnkNext', 'lnkLast'];
    for (var i = 0; i < 2; i++) { var l = $id(a[i]); l.removeAttribute('href'); l.style.color = 'gray'; }
}
function ChangeRowColor(id, count) {
    for (var i = 0; i < count; i++) { var r = $id('row' + i); if (r) r.style.backgroundColor = ''; }
    $id(id).style.backgroundColor = '#ffe08a';
}
function GroupChange(v) { if (v == '1') $id('btnhide').click(); }
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<a href="javascript:SignOff()">Sign off</a>
<table>
<tr><td>For Date</td><td><dxe:ASPxDateEdit ID="dtFor" runat="server" /></td></tr>
<tr><td>Type</td><td><asp:DropDownList ID="ddlType" runat="server"><asp:ListItem Value="0">Unreconciled</asp:ListItem><asp:ListItem Value="1">Unprocessed</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>Group By</td><td><asp:DropDownList ID="ddlGroup" runat="server" onchange="GroupChange(this.value)"><asp:ListItem Value="0">Branch</asp:ListItem><asp:ListItem Value="1">Group</asp:ListItem></asp:DropDownList></td></tr>
<tr><td>Branch</td><td><asp:RadioButton ID="rdbranchAll" runat="server" GroupName="br" Checked="true" Text="All" /><asp:RadioButton ID="rdbranchSelected" runat="server" GroupName="br" Text="Selected" onclick="SelShow('Branch')" /></td></tr>
<tr><td>Group</td><td><asp:UpdatePanel ID="UpdatePanel3" runat="server"><ContentTemplate>
<asp:DropDownList ID="ddlgrouptype" runat="server"><asp:ListItem Value="0">Select GroupType</asp:ListItem></asp:DropDownList>
<asp:Button ID="btnhide" runat="server" Text="Group types" OnClick="btnhide_Click" style="display:none" />
<asp:RadioButton ID="rdddlgrouptypeAll" runat="server" GroupName="gr" Checked="true" Text="All" /><asp:RadioButton ID="rdddlgrouptypeSelected" runat="server" GroupName="gr" Text="Selected" onclick="SelShow('Group')" />
</ContentTemplate></asp:UpdatePanel></td></tr>
<tr><td>Clients</td><td><asp:RadioButton ID="rdbClientALL" runat="server" GroupName="cl" Checked="true" Text="All" /><asp:RadioButton ID="rdbClientSelected" runat="server" GroupName="cl" Text="Selected" onclick="SelShow('Clients')" /></td></tr>
<tr><td>Scrips</td><td><asp:RadioButton ID="rdScripAll" runat="server" GroupName="sc" Checked="true" Text="All" /><asp:RadioButton ID="rdScripSelected" runat="server" GroupName="sc" Text="Selected" onclick="SelShow('ScripsExchange')" /></td></tr>
<tr><td>Terminal Id</td><td><asp:RadioButton ID="rdbterminalidAll" runat="server" GroupName="te" Checked="true" Text="All" /><asp:RadioButton ID="rdbterminalidSelected" runat="server" GroupName="te" Text="Selected" onclick="SelShow('TerminalId')" /></td></tr>
<tr><td>CTCL Id</td><td><asp:RadioButton ID="rdbctcldAll" runat="server" GroupName="ct" Checked="true" Text="All" /><asp:RadioButton ID="rdbctclidSelected" runat="server" GroupName="ct" Text="Selected" onclick="SelShow('CTCLId')" /></td></tr>
</table>
<div id="divSelection" style="display:none">
<asp:DropDownList ID="cmbsearchOption" runat="server" Enabled="false"><asp:ListItem>Branch</asp:ListItem><asp:ListItem>Group</asp:ListItem><asp:ListItem>Clients</asp:ListItem><asp:ListItem>ScripsExchange</asp:ListItem><asp:ListItem>TerminalId</asp:ListItem><asp:ListItem>CTCLId</asp:ListItem></asp:DropDownList>
<asp:TextBox ID="txtSelectionID" runat="server" autocomplete="off" onkeyup="SelKey(this,event)" />
<asp:TextBox ID="txtSelectionID_hidden" runat="server" style="display:none" />
<asp:ListBox ID="lstSlection" runat="server" Rows="5" Width="200px" />
<input type="button" value="Remove" onclick="SelRemove()" /><input type="button" value="Done" onclick="SelDone()" />
</div>
<asp:HiddenField ID="HiddenField_Group" runat="server" /><asp:HiddenField ID="HiddenField_Branch" runat="server" /><asp:HiddenField ID="HiddenField_Clients" runat="server" />
<asp:HiddenField ID="HiddenField_Scrip" runat="server" /><asp:HiddenField ID="HiddenField_TerminalId" runat="server" /><asp:HiddenField ID="HiddenField_CTCLId" runat="server" />
<asp:Button ID="btn_show" runat="server" Text="Show" OnClick="btn_show_Click" />
<div id="divGrid">
<asp:DropDownList ID="ddlExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlExport_SelectedIndexChanged" onchange="setTimeout(function(){$id('ddlExport').value='Ex';},500)">
<asp:ListItem Value="Ex">Export</asp:ListItem><asp:ListItem Value="E">Excel</asp:ListItem><asp:ListItem Value="P">PDF</asp:ListItem></asp:DropDownList>
<asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>Loading...</ProgressTemplate></asp:UpdateProgress>
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<b id="lblHeading"></b>
<asp:GridView ID="grdtrades" runat="server" AutoGenerateColumns="False" AllowPaging="true" PageSize="15" OnRowCreated="grdtrades_RowCreated">
<PagerSettings Visible="false" />
<Columns>
<asp:BoundField DataField="ExchangeTrades_OrderNumber" HeaderText="Order No" />
<asp:BoundField DataField="ExchangeTrades_TradeNumber" HeaderText="Trade No" />
<asp:BoundField DataField="ExchangeTrades_CustomerUcc" HeaderText="UCC" />
<asp:BoundField DataField="Name" HeaderText="Name" />
<asp:BoundField DataField="ExchangeTrades_SecuritySymbol" HeaderText="Symbol" />
<asp:BoundField DataField="productname" HeaderText="Product Name" />
<asp:BoundField DataField="ExchangeTrades_BuySellFlag" HeaderText="Flag" />
<asp:BoundField DataField="ExchangeTrades_UnitPriceQuantity" HeaderText="Qty" />
<asp:BoundField DataField="ExchangeTrades_UnitPrice" HeaderText="Mkt Rate" />
<asp:BoundField DataField="ExchangeTrades_TransactionType" HeaderText="Type" />
<asp:BoundField DataField="ExchangeTrades_TerminalID" HeaderText="Terminal Id" />
<asp:BoundField DataField="ExchangeTrades_CTCLID" HeaderText="CTCL Id" />
<asp:BoundField DataField="ExchangeTrades_TradeEntryTime" HeaderText="Trade Time" />
</Columns>
</asp:GridView>
<asp:LinkButton ID="lnkFirst" runat="server" CommandName="First" OnCommand="NavigationLink_Click" Text="First" />
<asp:LinkButton ID="lnkPrev" runat="server" CommandName="Prev" OnCommand="NavigationLink_Click" Text="Prev" />
<asp:LinkButton ID="lnkPage1" runat="server" CommandName="0" OnCommand="NavigationLink_Click" Text="1" />
<asp:LinkButton ID="lnkPage2" runat="server" CommandName="1" OnCommand="NavigationLink_Click" Text="2" />
<asp:LinkButton ID="lnkPage3" runat="server" CommandName="2" OnCommand="NavigationLink_Click" Text="3" />
<asp:LinkButton ID="lnkPage4" runat="server" CommandName="3" OnCommand="NavigationLink_Click" Text="4" />
<asp:LinkButton ID="lnkPage5" runat="server" CommandName="4" OnCommand="NavigationLink_Click" Text="5" />
<asp:LinkButton ID="lnkNext" runat="server" CommandName="Next" OnCommand="NavigationLink_Click" Text="Next" />
<asp:LinkButton ID="lnkLast" runat="server" CommandName="Last" OnCommand="NavigationLink_Click" Text="Last" />
<asp:HiddenField ID="CurrentPage" runat="server" /><asp:HiddenField ID="TotalPages" runat="server" /><asp:HiddenField ID="TotalClient" runat="server" />
</ContentTemplate></asp:UpdatePanel>
</div>
</form>
</body>
</html>
