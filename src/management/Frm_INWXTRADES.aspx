<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Frm_INWXTRADES.aspx.cs" Inherits="management_Frm_INWXTRADES" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import Trades</title>
<script type="text/javascript" src="/js/common.js"></script>
<script type="text/javascript">
    function PageLoad() { for (var i = 0; i < 3; i++) document.getElementById('grid' + i).style.display = 'none'; }
    function HideShowGrid(n) { document.getElementById('grid' + n).style.display = ''; }
</script></head>
<body>
    <form id="form1" runat="server">
        <h3>Import Trades</h3>
        <p>CSV: TradeNo, TradeDate, OrderNo, ClientCode, Symbol, Series, ExpiryDate, StrikePrice, BuySell (B/S), Quantity, Price (first line is the header).</p>
        <table>
            <tr><td>File</td><td><dxe:ASPxComboBox ID="ComboChooseFile" runat="server" SelectedIndex="0">
                <Items><dxe:ListEditItem Text="Trades" Value="0" /><dxe:ListEditItem Text="Opening trades" Value="1" /></Items>
            </dxe:ASPxComboBox></td></tr>
            <tr><td>Action</td><td><dxe:ASPxComboBox ID="ComboReImpOrDel" runat="server" SelectedIndex="0">
                <Items><dxe:ListEditItem Text="Import" Value="0" /><dxe:ListEditItem Text="Re-import" Value="1" /><dxe:ListEditItem Text="Delete" Value="2" /></Items>
            </dxe:ASPxComboBox></td></tr>
            <tr><td></td><td><asp:FileUpload ID="OFDSelectFile" runat="server" />
                <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
        </table>
        <div id="grid0"><h4>Imported</h4><dxwgv:ASPxGridView ID="GvImportSummary" runat="server" /></div>
        <div id="grid1"><h4>Clients not found</h4><dxwgv:ASPxGridView ID="GvMissingClients" runat="server" /></div>
        <div id="grid2"><h4>Products not found</h4><dxwgv:ASPxGridView ID="GvMissingProducts" runat="server" /></div>
    </form>
</body>
</html>
