<%@ Page Language="C#" AutoEventWireup="true" CodeFile="SettlementFee.aspx.cs" Inherits="management_SettlementFee" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Settlement Fee</title>
    <script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Settlement Fee</h3>
        <a href="javascript:ServiceTaxGrid.PerformCallback('');">Refresh</a>
        Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
            <Items>
                <dxe:ListEditItem Text="PDF" Value="1" />
                <dxe:ListEditItem Text="XLS" Value="2" />
                <dxe:ListEditItem Text="RTF" Value="3" />
                <dxe:ListEditItem Text="CSV" Value="4" />
            </Items>
        </dxe:ASPxComboBox>
        <dxwgv:ASPxGridView ID="ServiceTaxGrid" runat="server" DataSourceID="ServiceTaxDataSource" KeyFieldName="SettlementFee_ID"
            AutoGenerateColumns="False" OnCustomCallback="ServiceTaxGrid_CustomCallback" OnCustomJSProperties="ServiceTaxGrid_CustomJSProperties"
            OnCommandButtonInitialize="ServiceTaxGrid_CommandButtonInitialize">
            <SettingsBehavior ConfirmDelete="true" />
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="ddd" Caption="Segment" />
                <dxwgv:GridViewDataTextColumn FieldName="Exchange" Caption="Exchange" />
                <dxwgv:GridViewDataTextColumn FieldName="Product" Caption="Product" />
                <dxwgv:GridViewDataTextColumn FieldName="r" Caption="Charge Group" />
                <dxwgv:GridViewDataTextColumn FieldName="SettlementFee_Rate" Caption="Rate" />
                <dxwgv:GridViewDataTextColumn FieldName="currency" Caption="Currency" />
                <dxwgv:GridViewDataTextColumn FieldName="STApplicable" Caption="Service Tax" />
                <dxwgv:GridViewDataTextColumn FieldName="SettlementFee_DateFrom" Caption="Date From" />
                <dxwgv:GridViewDataTextColumn FieldName="SettlementFee_DateTo" Caption="Date To" />
                <dxwgv:GridViewCommandColumn><DeleteButton Visible="true" /></dxwgv:GridViewCommandColumn>
            </Columns>
        </dxwgv:ASPxGridView>
        <asp:SqlDataSource ID="ServiceTaxDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            DeleteCommand="delete from Config_SettlementFee where SettlementFee_ID = @SettlementFee_ID" />
        <dxwgve:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="ServiceTaxGrid" />
    </form>
</body>
</html>
