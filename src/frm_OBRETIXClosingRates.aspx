<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_OBRETIXClosingRates.aspx.cs" Inherits="management_frm_OBRETIXClosingRates" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>OBRETIX Closing Rates</title>
<script src="common.js"></script>
<script>
function PageLoad() { HideShowGrid('0'); }
function HideShowGrid(s) { $id('divMissing').style.display = s == '1' ? 'block' : 'none'; }
</script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<a href="javascript:SignOff()">Sign off</a>
<h3>Import OBRETIX Closing Rates</h3>
<asp:FileUpload ID="OFDSelectFile" runat="server" />
<asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
<div id="divMissing">
<p>Products not in the product master:</p>
<asp:GridView ID="GvMissingProducts" runat="server" AutoGenerateColumns="true" />
</div>
</form>
</body>
</html>
