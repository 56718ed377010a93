<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmImportNsdlACA.aspx.cs" Inherits="management_frmImportNsdlACA" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>Import NSDL ACA</title>
<script src="common.js"></script>
</head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<a href="javascript:SignOff()">Sign off</a>
<h3>Import NSDL ACA File</h3>
<asp:FileUpload ID="FileUpload1" runat="server" />
<asp:Button ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" /><br />
<asp:Label ID="lblImportStatus" runat="server" />
</form>
</body>
</html>
