<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Employee_Remarks.aspx.cs" Inherits="management_Employee_Remarks" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Remarks</title>
    <script src="common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
    <h3>Remarks of <asp:Label ID="lblHeader" runat="server" /></h3>
    <asp:SqlDataSource ID="RemarksDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>"
        SelectCommand="select rem_id, cat_id, rem_remarks from tbl_trans_remarks where rem_contactId=@contactId order by rem_id"
        InsertCommand="insert into tbl_trans_remarks(rem_contactId, cat_id, rem_remarks) values(@contactId, @cat_id, @rem_remarks)"
        UpdateCommand="update tbl_trans_remarks set cat_id=@cat_id, rem_remarks=@rem_remarks where rem_id=@rem_id"
        DeleteCommand="delete from tbl_trans_remarks where rem_id=@rem_id">
        <SelectParameters>
            <asp:SessionParameter Name="contactId" SessionField="KeyVal_InternalID" Type="String" />
        </SelectParameters>
        <InsertParameters>
            <asp:SessionParameter Name="contactId" SessionField="KeyVal_InternalID" Type="String" />
            <asp:Parameter Name="cat_id" Type="Int32" />
            <asp:Parameter Name="rem_remarks" Type="String" />
        </InsertParameters>
        <UpdateParameters>
            <asp:Parameter Name="cat_id" Type="Int32" />
            <asp:Parameter Name="rem_remarks" Type="String" />
            <asp:Parameter Name="rem_id" Type="Int32" />
        </UpdateParameters>
        <DeleteParameters>
            <asp:Parameter Name="rem_id" Type="Int32" />
        </DeleteParameters>
    </asp:SqlDataSource>
    <asp:SqlDataSource ID="CategoryDataSource" runat="server" ConnectionString="<%$ ConnectionStrings:crmConnectionString %>"
        SelectCommand="select cat_id, cat_description from tbl_master_remarkCategory order by cat_description" />
    <dxwgv:ASPxGridView ID="GridRemarks" runat="server" ClientInstanceName="GridRemarks" DataSourceID="RemarksDataSource"
        KeyFieldName="rem_id" AutoGenerateColumns="False" Width="700px" OnCellEditorInitialize="GridRemarks_CellEditorInitialize">
        <Columns>
            <dxwgv:GridViewDataComboBoxColumn FieldName="cat_id" Caption="Category">
                <PropertiesComboBox DataSourceID="CategoryDataSource" TextField="cat_description" ValueField="cat_id" ValueType="System.Int32" />
            </dxwgv:GridViewDataComboBoxColumn>
            <dxwgv:GridViewDataTextColumn FieldName="rem_remarks" Caption="Remarks" />
            <dxwgv:GridViewCommandColumn Caption=" " ShowEditButton="True" ShowNewButton="True" ShowDeleteButton="True" />
        </Columns>
    </dxwgv:ASPxGridView>
    </form>
</body>
</html>
