<%@ Page Language="C#" AutoEventWireup="true" CodeFile="proicecontracts.aspx.cs" Inherits="management_ICEXContracts_iframe" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ICEX Contracts</title>
<script type="text/javascript" src="/js/common.js"></script></head>
<body>
    <form id="form1" runat="server">
        <h3>Import ICEX Contracts</h3>
        <p>CSV: ContractCode, Symbol, InstrumentType, ExpiryDate, LotSize, TickSize, Description (first line is the header).</p>
        <asp:FileUpload ID="ICXSelectFile" runat="server" />
        <asp:Button ID="BtnSave" runat="server" Text="Import" OnClick="BtnSave_Click" />
    </form>
</body>
</html>
