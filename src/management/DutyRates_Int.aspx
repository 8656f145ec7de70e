<%@ Page Language="C#" AutoEventWireup="true" CodeFile="DutyRates_Int.aspx.cs" Inherits="Management_DutyRates_Int" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>International Duty Rate</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        // Opened on its own rather than from the rate list: no list to refresh (opener) or popup to close (parent.editwin).
        if (!window.opener) window.opener = { PopulateGrid: function () { } };
        if (parent == window) var editwin = { close: function () { window.close(); } };
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <%-- Mono writes ScriptManager.RegisterStartupScript (the save messages) only when the page has one. --%>
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>International Duty Rate</h3>
        <table>
            <tr><td>Date</td><td><dxe:ASPxDateEdit ID="dtDate" runat="server" /></td></tr>
            <tr><td>Asset</td><td><asp:TextBox ID="txtasset" runat="server" autocomplete="off" />
                <asp:TextBox ID="txtasset_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Exchange From</td><td><asp:TextBox ID="txtexchangefrom" runat="server" autocomplete="off" />
                <asp:TextBox ID="txtexchangefrom_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Exchange To</td><td><asp:TextBox ID="txtexchangeto" runat="server" autocomplete="off" />
                <asp:TextBox ID="txtexchangeto_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Rate</td><td><asp:TextBox ID="txtRate" runat="server" /></td></tr>
        </table>
        <asp:Button ID="btnYes" runat="server" Text="Save" OnClick="btnYes_Click" />
        <asp:Button ID="btnNo" runat="server" Text="Close" OnClick="btnNo_Click" />
    </form>
</body>
</html>
