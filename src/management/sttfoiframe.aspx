<%@ Page Language="C#" AutoEventWireup="true" CodeFile="sttfoiframe.aspx.cs" Inherits="management_sttfoiframe" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>STT Import (F&amp;O)</title>
<script type="text/javascript" src="/js/common.js"></script></head>
<body>
    <form id="form1" runat="server">
        <h3>Import STT (F&amp;O)</h3>
        <asp:RadioButton ID="rdBtnmencodestt1" runat="server" GroupName="SttFormat" Checked="true" Text="STT file (records 10, 20, 30, 40)" />
        <asp:RadioButton ID="rdBtnmencodestt2" runat="server" GroupName="SttFormat" Text="STT file 2 (records 30, 40, 50)" /><br />
        <p>Client records (30 in the first format, 40 in the second): RecordType, Date, MemberCode, ClientCode, InstrumentType,
            Symbol, ExpiryDate, StrikePrice, OptionType, BuyQty, BuyValue, SellQty, SellValue, TaxableValue, STTRate, STT.</p>
        <asp:FileUpload ID="OFDSelectFile" runat="server" />
        <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
        <table>
            <tr id="trYesNo" runat="server"><td><asp:Label ID="lblYesNo" runat="server" />
                <asp:Button ID="btnYes" runat="server" Text="Yes" OnClick="btnYes_Click" />
                <asp:Button ID="btnNo" runat="server" Text="No" OnClick="btnNo_Click" /></td></tr>
        </table>
        <asp:Label ID="importstatus" runat="server" />
    </form>
</body>
</html>
