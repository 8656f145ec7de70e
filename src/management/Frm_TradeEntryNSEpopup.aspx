<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Frm_TradeEntryNSEpopup.aspx.cs" Inherits="management_tradeentryNSEpopup" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Trade Entry</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function show(id, visible) { document.getElementById(id).style.display = visible ? '' : 'none'; }
        function PageLoad_Add() { show('btnshow', true); show('btnUpdate', false); document.getElementById('btnshow').disabled = false; }
        function PageLoad_Edit(remarks) {
            show('btnshow', false); show('btnUpdate', true); show('trClients', false);
            document.getElementById('ddlremarks').value = remarks;
        }
        // The instrument list's value is "id~symbol"; the page keeps the id.
        function SetScrip(box, value) { document.getElementById(box.id + '_hidden').value = value.split('~')[0]; }
        function closepopup(v) {
            if (v == '3') { alert('Please choose the clients on both sides.'); return; }
            alert(v == '1' ? 'Trade saved.' : 'Trade updated.');
            if (window.opener && window.opener.document.getElementById('btn_Show')) window.opener.document.getElementById('btn_Show').click();
            window.close();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <script type="text/javascript">var segment = '<%= Session["ExchangeSegmentID"] %>';</script>
        <h3>Trade Entry</h3>
        <table cellpadding="3">
            <tr><td>Date</td><td colspan="3"><dxe:ASPxDateEdit ID="dtFor" runat="server" ClientInstanceName="dtFor" /></td></tr>
            <tr id="trClients">
                <td>Bought From</td><td><asp:DropDownList ID="cmbBoughtfrom" runat="server"><asp:ListItem>Clients</asp:ListItem><asp:ListItem>Exchange</asp:ListItem></asp:DropDownList>
                    <asp:TextBox ID="txtbuy" runat="server" onkeyup="CallAjax(this,'Clients',event)" /><asp:TextBox ID="txtbuy_hidden" runat="server" style="display:none" /></td>
                <td>Sold To</td><td><asp:DropDownList ID="cmbSoldTo" runat="server"><asp:ListItem>Clients</asp:ListItem><asp:ListItem>Exchange</asp:ListItem></asp:DropDownList>
                    <asp:TextBox ID="txtsell" runat="server" onkeyup="CallAjax(this,'Clients',event)" /><asp:TextBox ID="txtsell_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Instrument</td><td><asp:TextBox ID="txtInstrument" runat="server" onkeyup="lookup(this,'GenericAjaxList',event,'UnderlyingAssets~'+segment,SetScrip)" /><asp:TextBox ID="txtInstrument_hidden" runat="server" style="display:none" /></td>
                <td>Category</td><td><asp:TextBox ID="txtCategory" runat="server" /></td></tr>
            <tr><td>Quantity</td><td><asp:TextBox ID="txtqty" runat="server" /></td><td>Rate</td><td><asp:TextBox ID="txtrate" runat="server" /></td></tr>
            <tr><td>Order No.</td><td><asp:TextBox ID="txtorderno" runat="server" /></td><td>Trade No.</td><td><asp:TextBox ID="txttradeno" runat="server" /></td></tr>
            <tr><td>Remarks</td><td colspan="3"><asp:DropDownList ID="ddlremarks" runat="server">
                <asp:ListItem Value="2" Text="Normal" /><asp:ListItem Value="1" Text="Zero Brokerage" /></asp:DropDownList></td></tr>
            <tr><td></td><td colspan="3"><asp:Button ID="btnshow" runat="server" Text="Save" OnClick="btnshow_Click" />
                <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" /></td></tr>
        </table>
    </form>
</body>
</html>
