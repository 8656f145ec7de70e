<%@ Page Language="C#" AutoEventWireup="true" CodeFile="DailyCMDeliveryJV.aspx.cs" Inherits="management_DailyCMDeliveryJV" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Daily CM Delivery JV</title>
<script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        From <dxe:ASPxDateEdit ID="DtFrom" runat="server" /> To <dxe:ASPxDateEdit ID="DtTo" runat="server" />
        <asp:RadioButtonList ID="ForGenOrDel" runat="server" RepeatDirection="Horizontal">
            <asp:ListItem Value="G" Text="Generate" Selected="True" />
            <asp:ListItem Value="D" Text="Delete" />
        </asp:RadioButtonList>
        <input type="button" value="Show" onclick="GvDateDtl.PerformCallback('Show~')" />
        <asp:Button ID="CancelBtn" runat="server" Text="Cancel" OnClick="CancelBtn_Click" />
        <dxwgv:ASPxGridView ID="GvDateDtl" runat="server" ClientInstanceName="GvDateDtl" OnCustomCallback="GvDateDtl_CustomCallback">
            <ClientSideEvents EndCallback="function(s, e) { if (s.cpShowUpdateDeleteStatus) alert(s.cpShowUpdateDeleteStatus); s.cpShowUpdateDeleteStatus = null; }" />
        </dxwgv:ASPxGridView>
    </form>
</body>
</html>
