<%@ Page Language="C#" AutoEventWireup="true" CodeFile="GenerateCloseOutTradesCom.aspx.cs" Inherits="management_GenerateCloseOutTradesCom" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Generate Close-Out Trades</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function Page_Load() { }
        function fnAlert(status) { document.getElementById('lblStatus').innerHTML = status; alert(status); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Generate Close-Out Trades</h3>
        <table cellpadding="3">
            <tr><td>Cycle</td><td><asp:DropDownList ID="DdlCycle" runat="server" /></td></tr>
            <tr><td>Action</td><td>
                <asp:DropDownList ID="dllGenerate" runat="server">
                    <asp:ListItem Value="1" Text="Generate" />
                    <asp:ListItem Value="2" Text="Delete" />
                </asp:DropDownList></td></tr>
            <tr><td></td><td><asp:Button ID="btnGenerate" runat="server" Text="Go" OnClick="btnGenerate_Click" /></td></tr>
        </table>
        <span id="lblStatus"></span>
    </form>
</body>
</html>
