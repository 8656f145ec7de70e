<%@ Page Language="C#" AutoEventWireup="true" CodeFile="management_icexclosingRats_iframe.aspx.cs" Inherits="management_icexclosingRats_iframe" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ICEX Market Statistics</title>
<script type="text/javascript" src="/js/common.js"></script></head>
<body>
    <form id="form1" runat="server">
        <h3>Import ICEX Market Statistics and Open Interest</h3>
        <table>
            <tr><td>Market statistics (TradeDate, Symbol, InstrumentType, ExpiryDate, Open, High, Low, Close, PrevClose, Volume, Value)</td>
                <td><asp:FileUpload ID="MarketStatsSelectFile" runat="server" /></td></tr>
            <tr><td>Open interest (TradeDate, Symbol, InstrumentType, ExpiryDate, OpenInterest)</td>
                <td><asp:FileUpload ID="OpenInterestSelectFile" runat="server" /></td></tr>
            <tr><td colspan="2"><asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" /></td></tr>
            <tr id="trYesNo" runat="server"><td colspan="2"><asp:Label ID="lblMessage" runat="server" />
                <asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
        </table>
        <asp:HiddenField ID="hdfname" runat="server" />
    </form>
</body>
</html>
