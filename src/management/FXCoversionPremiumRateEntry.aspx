<%@ Page Language="C#" AutoEventWireup="true" CodeFile="FXCoversionPremiumRateEntry.aspx.cs" Inherits="management_FXCoversionPremiumRateEntry" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>FX Conversion Premium Rate</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        // The entry form that Modify opens is not part of this site.
        function Changestatus(id) { alert('FX premium rate ' + id + ': the entry form is not part of this site.'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>FX Conversion Premium Rate</h3>
        <a href="javascript:GridFXPR.PerformCallback('s');">Show Filter</a> |
        <a href="javascript:GridFXPR.PerformCallback('All');">All Records</a> |
        Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
            <Items><dxe:ListEditItem Text="Excel" Value="1" /></Items>
        </dxe:ASPxComboBox>
        <dxwgv:ASPxGridView ID="GridFXPR" runat="server" KeyFieldName="FxPremium_ID" AutoGenerateColumns="False"
            OnCustomCallback="GridFXPR_CustomCallback" OnRowDeleting="GridFXPR_RowDeleting" OnHtmlRowCreated="GridFXPR_HtmlRowCreated">
            <SettingsBehavior ConfirmDelete="true" />
            <ClientSideEvents EndCallback="function(s, e) { if (s.cpMessage) alert(s.cpMessage); s.cpMessage = null; }" />
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="RateDate" Caption="Rate Date" />
                <dxwgv:GridViewDataTextColumn FieldName="RateTillDate" Caption="Rate Till Date" />
                <dxwgv:GridViewDataTextColumn FieldName="FromCurrency" Caption="From Currency" />
                <dxwgv:GridViewDataTextColumn FieldName="ToCurrency" Caption="To Currency" />
                <dxwgv:GridViewDataTextColumn FieldName="ProfitRate" Caption="Profit Rate" />
                <dxwgv:GridViewDataTextColumn FieldName="LossRate" Caption="Loss Rate" />
                <dxwgv:GridViewDataTextColumn FieldName="CreateUser" Caption="Create User" />
                <dxwgv:GridViewCommandColumn><DeleteButton Visible="true" /></dxwgv:GridViewCommandColumn>
                <dxwgv:GridViewDataTextColumn FieldName="change" Caption="Modify" />
            </Columns>
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>
