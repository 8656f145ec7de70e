<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_TemplateReservedWord.aspx.cs" Inherits="management_frm_TemplateReservedWord" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Template Reserved Words</title></head>
<body>
    <form id="form1" runat="server">
        <table border="1" cellpadding="3">
            <tr><th>Reserved Word</th><th>Meaning</th></tr>
            <tr><td>&lt;%ClientName%&gt;</td><td>Client Name</td></tr>
            <tr><td>&lt;%ClientCode%&gt;</td><td>Client Code</td></tr>
            <tr id="tr1" runat="server"><td>&lt;%TradeDate%&gt;</td><td>Trade Date</td></tr>
            <tr id="tr2" runat="server"><td>&lt;%Amount%&gt;</td><td>Amount</td></tr>
        </table>
    </form>
</body>
</html>
