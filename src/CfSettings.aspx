<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CfSettings.aspx.cs" Inherits="management_CfSettings" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>CF Settings</title>
    <script src="common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
    <h3>CF Settings</h3>
    <asp:SqlDataSource ID="CompanyDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>"
        SelectCommand="select cmp_internalId, cmp_Name from tbl_master_company order by cmp_Name" />
    <asp:SqlDataSource ID="SegmentDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>"
        SelectCommand="select exch_internalId, (select exh_shortName from tbl_master_exchange where exh_cntId=exch_exchId) + '-' + exch_segmentId as seg_name from tbl_master_companyExchange where exch_compId=@cmp order by exch_internalId">
        <SelectParameters>
            <asp:SessionParameter Name="cmp" SessionField="LastCompany" Type="String" />
        </SelectParameters>
    </asp:SqlDataSource>
    <%-- The code sets SelectCommand and SelectParameters; a declared parameter makes the collection exist before Mono loads its view state. --%>
    <asp:SqlDataSource ID="CFSettingsDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>">
        <SelectParameters><asp:Parameter Name="FilterID" /></SelectParameters>
    </asp:SqlDataSource>
    <table>
        <tr>
            <td>Company</td>
            <td><dxe:ASPxComboBox ID="cmbCompany" runat="server" DataSourceID="CompanyDataSource" TextField="cmp_Name" ValueField="cmp_internalId" Width="250px" /></td>
        </tr>
        <tr>
            <td>Segment</td>
            <td><dxe:ASPxComboBox ID="ddlsegment" runat="server" DataSourceID="SegmentDataSource" TextField="seg_name" ValueField="exch_internalId" Width="150px" /></td>
        </tr>
        <tr>
            <td>Customer</td>
            <td><asp:TextBox ID="txtCustomer" runat="server" Width="250px" autocomplete="off" />
                <asp:TextBox ID="txtCustomer_hidden" runat="server" ClientIDMode="Static" style="display:none" /></td>
        </tr>
        <tr>
            <td>Group</td>
            <td><asp:TextBox ID="txtGroup" runat="server" Width="250px" autocomplete="off" />
                <asp:TextBox ID="txtGroup_hidden" runat="server" ClientIDMode="Static" style="display:none" /></td>
        </tr>
        <tr>
            <td></td>
            <td><input type="button" value="Show" onclick="CFSettingsrid.PerformCallback('show')" /></td>
        </tr>
    </table>
    <dxwgv:ASPxGridView ID="CFSettingsrid" runat="server" ClientInstanceName="CFSettingsrid" DataSourceID="CFSettingsDataSource"
        KeyFieldName="ScripMain_ID" AutoGenerateColumns="False" Width="600px"
        OnCustomCallback="CFSettingsrid_CustomCallback" OnRowDeleting="CFSettingsrid_RowDeleting">
        <Columns>
            <dxwgv:GridViewDataTextColumn FieldName="Segment" Caption="Segment" />
            <dxwgv:GridViewDataTextColumn FieldName="ScripMain_DateFrom" Caption="From" />
            <dxwgv:GridViewDataTextColumn FieldName="ScripMain_DateTo" Caption="To" />
            <dxwgv:GridViewCommandColumn Caption="Delete" ShowDeleteButton="True" />
        </Columns>
    </dxwgv:ASPxGridView>
    </form>
</body>
</html>
