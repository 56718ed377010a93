<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Remove_ExpiryProductsPLData.aspx.cs" Inherits="management_Remove_ExpiryProductsPLData" %>
<!DOCTYPE html>
<html>
<head runat="server">
<title>Remove Expiry Products P&amp;L Data</title>
<script src="common.js"></script>
<script>
function PageLoad() { $id('HiddenField_Branch').value = $id('HiddenField_Group').value = $id('HiddenField_Client').value = ''; }
function NoRecordAlert() { alert('No Record Found!'); }
function ErrorAlert(s) { alert(s); }
function Validate(n) { alert(n == 3 ? 'Please select a group type.' : 'Please check the input.'); }
function GroupChange(v) { if (v == '1') $id('btnhide').click(); }
function SelStart() {
    var t = ['Branch', 'Group', 'Client'][$id('ddlGroup').value];
    AjaxQuery = '';
    $id('divSelection').style.display = 'none';
    $id('cmbsearchOption').value = t;
    CallServer('CallAjax-' + t, '');
}
</script>
</head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<a href="javascript:SignOff()">Sign off</a>
<h3>Remove Expiry Products P&amp;L Data</h3>
<table>
<tr><td>From</td><td><dxe:ASPxDateEdit ID="DtFrom" runat="server" /></td><td>To</td><td><dxe:ASPxDateEdit ID="DtTo" runat="server" /></td></tr>
<tr><td>Group By</td><td colspan="3"><asp:DropDownList ID="ddlGroup" runat="server" onchange="GroupChange(this.value)"><asp:ListItem Value="0">Branch</asp:ListItem><asp:ListItem Value="1">Group</asp:ListItem><asp:ListItem Value="2">Client</asp:ListItem></asp:DropDownList>
<asp:DropDownList ID="ddlgrouptype" runat="server" AutoPostBack="true"><asp:ListItem Value="0">Select GroupType</asp:ListItem></asp:DropDownList>
<asp:Button ID="btnhide" runat="server" Text="Group types" OnClick="btnhide_Click" style="display:none" /></td></tr>
<tr><td>Branch / Client</td><td colspan="3"><asp:RadioButton ID="rdbranchclientAll" runat="server" GroupName="bc" Checked="true" Text="All" /><asp:RadioButton ID="rdbranchclientSelected" runat="server" GroupName="bc" Text="Selected" onclick="SelStart()" /><asp:RadioButton ID="rdbranchclientExcepted" runat="server" GroupName="bc" Text="Except" onclick="SelStart()" /></td></tr>
<tr><td>Group</td><td colspan="3"><asp:RadioButton ID="rdddlgrouptypeAll" runat="server" GroupName="g" Checked="true" Text="All" /><asp:RadioButton ID="rdddlgrouptypeSelected" runat="server" GroupName="g" Text="Selected" onclick="SelStart()" /><asp:RadioButton ID="rdddlgrouptypeExcepted" runat="server" GroupName="g" Text="Except" onclick="SelStart()" /></td></tr>
</table>
<div id="divSelection" style="display:none">
<input type="hidden" id="cmbsearchOption" />
<input type="text" id="txtSelectionID" autocomplete="off" onkeyup="SelKey(this,event)" />
<select id="lstSlection" size="5" style="min-width:200px"></select>
<input type="button" value="Remove" onclick="SelRemove()" /><input type="button" value="Done" onclick="SelDone()" />
</div>
<asp:HiddenField ID="HiddenField_Branch" runat="server" /><asp:HiddenField ID="HiddenField_Group" runat="server" /><asp:HiddenField ID="HiddenField_Client" runat="server" />
<dxcp:ASPxCallbackPanel ID="CbpRemove" runat="server" ClientInstanceName="CbpRemove" OnCallback="CbpRemove_Callback">
<input type="button" value="Remove" onclick="CbpRemove.PerformCallback('remove')" />
</dxcp:ASPxCallbackPanel>
</form>
</body>
</html>
