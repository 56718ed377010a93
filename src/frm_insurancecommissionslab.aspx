<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frm_insurancecommissionslab.aspx.cs" Inherits="management_frm_insurancecommissionslab" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Insurance Commission Slabs</title>
    <script src="common.js"></script>
    <script>
        function SlabCallback(arg) {
            document.getElementById('lblWait').style.display = '';
            BrokerageSlabGrid.PerformCallback(arg);
        }
        // The first column holds each slab's id: a delete link follows it.
        function SlabDeleteLinks() {
            var rows = document.getElementById('BrokerageSlabGrid').getElementsByTagName('tr');
            for (var i = 0; i < rows.length; i++) {
                var td = rows[i].cells[0], id = td ? td.textContent.trim() : '';
                if (/^\d+$/.test(id))
                    td.innerHTML = id + ' <a href="javascript:SlabCallback(\'Delete~' + id + '\')">Delete</a>';
            }
        }
    </script>
</head>
<body onload="SlabDeleteLinks()">
    <form id="form1" runat="server">
    <h3>Insurance Commission Slabs: <asp:Label ID="lblHeader" runat="server" /></h3>
    <input type="button" value="Show filter" onclick="SlabCallback('s')" />
    <input type="button" value="All" onclick="SlabCallback('All')" />
    <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="True" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged" Width="120px">
        <Items>
            <dxe:ListEditItem Text="Export to" Value="0" />
            <dxe:ListEditItem Text="PDF" Value="1" />
            <dxe:ListEditItem Text="XLS" Value="2" />
            <dxe:ListEditItem Text="RTF" Value="3" />
            <dxe:ListEditItem Text="CSV" Value="4" />
        </Items>
    </dxe:ASPxComboBox>
    <span id="lblWait" style="display:none">Please wait...</span>
    <%-- The code sets SelectCommand and SelectParameters; a declared parameter makes the collection exist before Mono loads its view state. --%>
    <asp:SqlDataSource ID="BrokerageSlabDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>">
        <SelectParameters><asp:Parameter Name="SlabType" /></SelectParameters>
    </asp:SqlDataSource>
    <dxwgv:ASPxGridView ID="BrokerageSlabGrid" runat="server" ClientInstanceName="BrokerageSlabGrid" DataSourceID="BrokerageSlabDataSource"
        KeyFieldName="InsCommissionSlab_ID" AutoGenerateColumns="False" Width="100%"
        OnCustomCallback="BrokerageSlabGrid_CustomCallback" OnCustomJSProperties="BrokerageSlabGrid_CustomJSProperties" OnDataBound="BrokerageSlabGrid_DataBound">
        <Columns>
            <dxwgv:GridViewDataTextColumn FieldName="InsCommissionSlab_ID" Caption="ID" />
            <dxwgv:GridViewDataTextColumn FieldName="InsCommissionSlab_Code" Caption="Code" />
            <dxwgv:GridViewDataTextColumn FieldName="Company" Caption="Company" />
            <dxwgv:GridViewDataTextColumn FieldName="PlanName" Caption="Plan" />
            <dxwgv:GridViewDataTextColumn FieldName="InsCommissionSlab_Type" Caption="Type" />
            <dxwgv:GridViewDataTextColumn FieldName="Mode" Caption="Mode" />
            <dxwgv:GridViewDataTextColumn FieldName="PPT" Caption="Term" />
            <dxwgv:GridViewDataTextColumn FieldName="min" Caption="Min Amount" />
            <dxwgv:GridViewDataTextColumn FieldName="max" Caption="Max Amount" />
            <dxwgv:GridViewDataTextColumn FieldName="InsCommissionSlab_Rate" Caption="Rate" />
            <dxwgv:GridViewDataTextColumn FieldName="InsCommissionSlab_FixedAmount" Caption="Fixed Amount" />
            <dxwgv:GridViewDataTextColumn FieldName="InsCommissionSlab_ORC" Caption="ORC" />
            <dxwgv:GridViewDataTextColumn FieldName="InsCommissionSlab_Notes" Caption="Notes" />
        </Columns>
        <Settings ShowFilterRow="False" />
        <ClientSideEvents EndCallback="function(s, e) { if (s.cpEND == '2') document.getElementById('lblWait').style.display = 'none'; }" />
    </dxwgv:ASPxGridView>
    <dxwgve:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="BrokerageSlabGrid" />
    </form>
</body>
</html>
