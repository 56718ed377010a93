<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="LoginPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Sign in</title>
</head>
<body>
    <form id="form1" runat="server">
    <h3>Back Office: sign in</h3>
    <table>
        <tr><td>User</td><td><asp:TextBox ID="txtUserName" runat="server" /></td></tr>
        <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td>Segment</td><td><asp:DropDownList ID="ddlSegment" runat="server" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" /></td></tr>
    </table>
    <asp:Label ID="lblMessage" runat="server" ForeColor="Red" />
    <asp:Panel ID="pnlLinks" runat="server" Visible="false">
        <p>Signed in: <asp:Label ID="lblUser" runat="server" /></p>
        <ul>
            <li><a href="management/CfSettings.aspx">CF Settings</a></li>
            <li><a href="management/ConsumerComp_general.aspx?id=ADD">Consumer Finance Company (add)</a></li>
            <li><a href="management/CustodialTradeModification.aspx">Custodial Trade Modification</a></li>
            <li><a href="management/DividendRatesMaster.aspx">Dividend Rates</a></li>
            <li><a href="management/Employee_Remarks.aspx">Remarks</a></li>
            <li><a href="management/Remove_ExpiryProductsPLData.aspx">Remove Expiry Products P&amp;L Data</a></li>
            <li><a href="management/UnreconsiledTrades.aspx">Unreconciled Trades</a></li>
            <li><a href="management/frmImportNsdlACA.aspx">Import NSDL ACA</a></li>
            <li><a href="management/frm_OBRETIXClosingRates.aspx">OBRETIX Closing Rates</a></li>
            <li><a href="management/frm_insurancecommissionslab.aspx?SlabType=P">Insurance Commission Slab (payable)</a></li>
            <li><a href="management/frm_insurancecommissionslab.aspx?SlabType=R">Insurance Commission Slab (receivable)</a></li>
        </ul>
    </asp:Panel>
    </form>
</body>
</html>
