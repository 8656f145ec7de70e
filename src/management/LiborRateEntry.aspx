<%@ Page Language="C#" AutoEventWireup="true" CodeFile="LiborRateEntry.aspx.cs" Inherits="management_LiborRateEntry" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Libor Rate</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        // The entry form that Modify opens is not part of this site.
        function Changestatus(id) { alert('Libor rate ' + id + ': the entry form is not part of this site.'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Libor Rate</h3>
        <a href="javascript:GridFXMR.PerformCallback('s');">Show Filter</a> |
        <a href="javascript:GridFXMR.PerformCallback('All');">All Records</a> |
        Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
            <Items><dxe:ListEditItem Text="Excel" Value="1" /></Items>
        </dxe:ASPxComboBox>
        <dxwgv:ASPxGridView ID="GridFXMR" runat="server" KeyFieldName="Libor_ID" AutoGenerateColumns="False"
            OnCustomCallback="GridFXMR_CustomCallback" OnRowDeleting="GridFXMR_RowDeleting" OnHtmlRowCreated="GridFXMR_HtmlRowCreated">
            <SettingsBehavior ConfirmDelete="true" />
            <ClientSideEvents EndCallback="function(s, e) { if (s.cpMessage) alert(s.cpMessage); s.cpMessage = null; }" />
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="RateDate" Caption="Rate Date" />
                <dxwgv:GridViewDataTextColumn FieldName="FromCurrency" Caption="From Currency" />
                <dxwgv:GridViewDataTextColumn FieldName="Rate" Caption="Libor Rate" />
                <dxwgv:GridViewDataTextColumn FieldName="CreateUser" Caption="Create User" />
                <dxwgv:GridViewCommandColumn><DeleteButton Visible="true" /></dxwgv:GridViewCommandColumn>
                <dxwgv:GridViewDataTextColumn FieldName="change" Caption="Modify" />
            </Columns>
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>
