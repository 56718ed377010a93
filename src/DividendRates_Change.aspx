<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DividendRates_Change.aspx.cs" Inherits="Management_DividendRates_Change" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>Change Dividend Rate</title>
</head>
<body>
<form id="form1" runat="server">
<h3>Change Dividend Rate</h3>
<table>
<tr><td>Asset</td><td><asp:Label ID="lblAsset" runat="server" /></td></tr>
<tr><td>Ex Date</td><td><dxe:ASPxDateEdit ID="dtExDate" runat="server" EditFormatString="dd-MM-yyyy" /></td></tr>
<tr><td>Rate</td><td><asp:TextBox ID="txtRate" runat="server" /></td></tr>
</table>
<asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<asp:Label ID="lblMessage" runat="server" />
</form>
</body>
</html>
