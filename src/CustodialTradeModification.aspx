<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CustodialTradeModification.aspx.cs" Inherits="Management_CustodialTradeModification" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>Custodial Trade Modification</title>
<script src="common.js"></script>
<script>
function Page_Load() { $id('divGrid').style.display = $id('grdtradechange') ? 'block' : 'none'; }
function fngridbind(type) { $id('divGrid').style.display = 'block'; }
function alertstatus(s) {
    if (s == '1') alert('Custodial flag changed successfully.');
    else if (s == '2') alert('No Record Found.');
    else if (s == '3') alert('Trades of this date can not be changed.');
    else if (s == '5') alert('Cancelled.');
    if (s != '1') $id('divGrid').style.display = 'none';
}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<a href="javascript:SignOff()">Sign off</a>
<h3>Custodial Trade Modification</h3>
<table>
<tr><td>For Date</td><td><dxe:ASPxDateEdit ID="dtFor" runat="server" /></td></tr>
<tr><td>Clients</td><td><asp:RadioButton ID="rdbClientAll" runat="server" GroupName="c" Checked="true" Text="All" /><asp:RadioButton ID="rdbClientSelected" runat="server" GroupName="c" Text="Selected" onclick="SelShow('Clients')" /></td></tr>
<tr><td>Scrips</td><td><asp:RadioButton ID="rdbScripAll" runat="server" GroupName="s" Checked="true" Text="All" /><asp:RadioButton ID="rdbScripSelected" runat="server" GroupName="s" Text="Selected" onclick="SelShow('ScripsExchange')" /></td></tr>
<tr><td>Order No.</td><td><asp:RadioButton ID="rdbAllOrder" runat="server" GroupName="o" Checked="true" Text="All" /><asp:RadioButton ID="rdbSelectedOrder" runat="server" GroupName="o" Text="Selected" onclick="SelShow('OrdernoCriteria')" /></td></tr>
<tr><td>Terminal Id</td><td><asp:RadioButton ID="rdbTerminalAll" runat="server" GroupName="t" Checked="true" Text="All" /><asp:RadioButton ID="rdbTerminalSelected" runat="server" GroupName="t" Text="Selected" onclick="SelShow('TerminalIdCriteria')" /></td></tr>
<tr><td>CTCL Id</td><td><asp:RadioButton ID="rdbCTCLALL" runat="server" GroupName="l" Checked="true" Text="All" /><asp:RadioButton ID="rdbCTCLSelected" runat="server" GroupName="l" Text="Selected" onclick="SelShow('CTCLIdCriteria')" /></td></tr>
<tr><td>A/c Code (UCC)</td><td><asp:RadioButton ID="rdallAccode" runat="server" GroupName="u" Checked="true" Text="All" /><asp:RadioButton ID="rdselectedAccode" runat="server" GroupName="u" Text="Selected" onclick="SelShow('CliCustomerucc')" /></td></tr>
<tr><td>Trade Type</td><td><asp:RadioButton ID="rdbtradetypeall" runat="server" GroupName="b" Checked="true" Text="All" /><asp:RadioButton ID="rdbtradetypebuy" runat="server" GroupName="b" Text="Buy" /><asp:RadioButton ID="rdbtradetypesell" runat="server" GroupName="b" Text="Sell" /></td></tr>
<tr><td>A/c Type</td><td><asp:RadioButton ID="rdbBothACType" runat="server" GroupName="a" Checked="true" Text="Both" /><asp:RadioButton ID="rdbCliACType" runat="server" GroupName="a" Text="Client" /><asp:RadioButton ID="rdbProACType" runat="server" GroupName="a" Text="Pro" /></td></tr>
<tr><td>Transaction</td><td><asp:RadioButton ID="rdbTranTypeAll" runat="server" GroupName="x" Checked="true" Text="All" /><asp:RadioButton ID="rdbTranTypeConfrmd" runat="server" GroupName="x" Text="Confirmed" /><asp:RadioButton ID="rdbTranTypeUnConfrmd" runat="server" GroupName="x" Text="Unconfirmed" /></td></tr>
<tr><td>Sort Order</td><td><asp:RadioButton ID="rdSororder1" runat="server" GroupName="r" Checked="true" Text="1st" /><asp:RadioButton ID="rdSororder2" runat="server" GroupName="r" Text="2nd" /><asp:RadioButton ID="rdSororder3" runat="server" GroupName="r" Text="3rd" /></td></tr>
<tr><td>Time</td><td><dxe:ASPxTextBox ID="txtfromtime" runat="server" Text="00:00:00" /> to <dxe:ASPxTextBox ID="txttotime" runat="server" Text="23:59:59" /></td></tr>
<tr><td>Mkt Price</td><td><dxe:ASPxTextBox ID="txtmktpricefrom" runat="server" Text="0.0000" /> to <dxe:ASPxTextBox ID="txtmktpriceto" runat="server" Text="0.0000" /></td></tr>
</table>
<div id="divSelection" style="display:none">
<input type="hidden" id="cmbsearchOption" />
<input type="text" id="txtSelectionID" autocomplete="off" onkeyup="SelKey(this,event)" />
<select id="lstSlection" size="5" style="min-width:200px"></select>
<input type="button" value="Remove" onclick="SelRemove()" /><input type="button" value="Done" onclick="SelDone()" />
</div>
<asp:HiddenField ID="HiddenField_Clients" runat="server" /><asp:HiddenField ID="HiddenField_ScripsExchange" runat="server" />
<asp:HiddenField ID="HiddenField_OrdernoCriteria" runat="server" /><asp:HiddenField ID="HiddenField_TerminalIdCriteria" runat="server" />
<asp:HiddenField ID="HiddenField_CTCLIdCriteria" runat="server" /><asp:HiddenField ID="HiddenField_CliCustomerucc" runat="server" />
<asp:Button ID="btnShow" runat="server" Text="Show" OnClick="btnShow_Click" />
<asp:Button ID="btnexcelopen" runat="server" Text="Excel" OnClick="btnexcelopen_Click" />
<asp:Button ID="btngeneratetrade" runat="server" Text="Generate" OnClick="btngeneratetrade_Click" />
<div id="divGrid">
<asp:Button ID="btnChangeAll" runat="server" Text="Change All" OnClick="btnChangeAll_Click" />
<asp:Button ID="btnChangeSelected" runat="server" Text="Change Selected" OnClick="btnChangeSelected_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<asp:GridView ID="grdtradechange" runat="server" AutoGenerateColumns="False">
<Columns>
<asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" runat="server" /><span style="display:none"><asp:Label ID="lblcustid" runat="server" Text='<%# Eval("CustomerID") %>' /><asp:Label ID="lblexchid" runat="server" Text='<%# Eval("ExchangeTradesID") %>' /><asp:Label ID="lblprdid" runat="server" Text='<%# Eval("ProductID") %>' /></span></ItemTemplate></asp:TemplateField>
<asp:BoundField DataField="ClientName" HeaderText="Client" />
<asp:BoundField DataField="instrument" HeaderText="Scrip" />
<asp:BoundField DataField="orderno" HeaderText="Order No." />
<asp:BoundField DataField="tradeno" HeaderText="Trade No." />
<asp:BoundField DataField="TRADETIME" HeaderText="Trade Time" />
<asp:BoundField DataField="Terminalid" HeaderText="Terminal Id" />
<asp:BoundField DataField="CTCLID" HeaderText="CTCL Id" />
<asp:BoundField DataField="flag" HeaderText="Flag" />
<asp:BoundField DataField="actype" HeaderText="A/c Code" />
<asp:BoundField DataField="PriceQuantityDISPLAY" HeaderText="Quantity" />
<asp:BoundField DataField="PriceDISPLAY" HeaderText="Mkt Price" />
<asp:BoundField DataField="CustodialFlag" HeaderText="Custodial Flag" />
</Columns>
</asp:GridView>
<asp:Button ID="btnChangeAll1" runat="server" Text="Change All" OnClick="btnChangeAll1_Click" />
<asp:Button ID="btnChangeSelected1" runat="server" Text="Change Selected" OnClick="btnChangeSelected1_Click" />
<asp:Button ID="btnCancel1" runat="server" Text="Cancel" OnClick="btnCancel1_Click" />
</div>
</form>
</body>
</html>
