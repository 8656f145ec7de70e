<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_INAXClosingRates.aspx.cs" Inherits="management_frm_INAXClosingRates" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>INAX Closing Rates</title>
<script type="text/javascript" src="/js/common.js"></script>
<script type="text/javascript">
    function PageLoad() { document.getElementById('grid1').style.display = 'none'; }
    function HideShowGrid(n) { document.getElementById('grid' + n).style.display = ''; }
</script></head>
<body>
    <form id="form1" runat="server">
        <h3>Import INAX Closing Rates</h3>
        <p>CSV: TradeDate, Symbol, InstrumentType, ExpiryDate, StrikePrice, OptionType, ClosePrice (first line is the header).</p>
        <asp:FileUpload ID="OFDSelectFile" runat="server" />
        <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
        <div id="grid1">
            <h4>Products not found</h4>
            <asp:GridView ID="GvMissingProducts" runat="server" />
        </div>
    </form>
</body>
</html>
