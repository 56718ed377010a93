<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ConsumerComp_general.aspx.cs" Inherits="management_ConsumerComp_general" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Consumer Finance Company</title>
    <script src="common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
    <h3>Consumer Finance Company</h3>
    <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server">
        <dxtc:TabPage runat="server" Name="General" Text="General">
            <table>
                <tr>
                    <td>Salutation</td>
                    <td><asp:DropDownList ID="CmbSalutation" runat="server" /></td>
                </tr>
                <tr>
                    <td>Name</td>
                    <td><asp:TextBox ID="txtFirstName" runat="server" Width="250px" /></td>
                </tr>
                <tr>
                    <td>Code</td>
                    <td><asp:TextBox ID="txtCode" runat="server" Width="120px" /></td>
                </tr>
                <tr>
                    <td>Branch</td>
                    <td><asp:DropDownList ID="cmbBranch" runat="server" /></td>
                </tr>
                <tr>
                    <td>Date of Incorporation</td>
                    <td><dxe:ASPxDateEdit ID="DateOfIncoorporation" runat="server" EditFormatString="dd-MM-yyyy" /></td>
                </tr>
                <tr>
                    <td>Legal Status</td>
                    <td><asp:DropDownList ID="cmbLegalStatus" runat="server" /></td>
                </tr>
                <tr>
                    <td>Source</td>
                    <td><asp:DropDownList ID="cmbSource" runat="server" /></td>
                </tr>
                <tr>
                    <td>Referred By</td>
                    <td><asp:TextBox ID="txtReferedBy" runat="server" Width="250px" autocomplete="off" /></td>
                </tr>
                <tr>
                    <td>Contact Status</td>
                    <td><asp:DropDownList ID="cmbContactStatus" runat="server" /></td>
                </tr>
                <tr>
                    <td></td>
                    <td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" /></td>
                </tr>
            </table>
        </dxtc:TabPage>
        <dxtc:TabPage runat="server" Name="CorresPondence" Text="Correspondence">Correspondence details are not kept in this application.</dxtc:TabPage>
        <dxtc:TabPage runat="server" Name="ContactPreson" Text="Contact Person">Contact persons are not kept in this application.</dxtc:TabPage>
        <dxtc:TabPage runat="server" Name="BankDetails" Text="Bank Details">Bank details are not kept in this application.</dxtc:TabPage>
        <dxtc:TabPage runat="server" Name="DPDetails" Text="DP Details">DP details are not kept in this application.</dxtc:TabPage>
        <dxtc:TabPage runat="server" Name="Documents" Text="Documents">Documents are not kept in this application.</dxtc:TabPage>
        <dxtc:TabPage runat="server" Name="GroupMember" Text="Group Member">Group membership is not kept in this application.</dxtc:TabPage>
    </dxtc:ASPxPageControl>
    </form>
</body>
</html>
