<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Trade_Processingiframe.aspx.cs" Inherits="management_Trade_Processingiframe" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Trade Processing</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function show(id, visible) { document.getElementById(id).style.display = visible ? '' : 'none'; }
        function PageLoad() { DateMode(); }
        function DateMode() {
            var period = document.getElementById('ddldate').value != '0';
            show('trFor', !period); show('trPeriod', period);
        }
        var messages = {
            '0': 'Trade Processed Successfully !!',
            '1': 'Trade Processed Successfully !! Certain Clients Could Not Be Found !!',
            '2': 'Trade Processed Successfully !! Certain Products Could Not Be Found !!',
            '12': 'Trade Processed Successfully !! Certain Clients and/or Products Could Not Be Found !!',
            '13': 'Trade Processed Successfully !! Brokerage Setup Missing For Certain Clients/or Certain Clients Could Not Be Identified !!',
            '14': 'Trade Processed Successfully !! Brokerage Setup Missing For Certain Clients/or Products Could Not Be Found !!',
            '15': 'Trade Processed Successfully !! Brokerage Setup Missing For Certain Clients !!',
            '16': 'Contract No Already Generated !!',
            '17': 'Trade Processed Successfully !! Contract No Already Generated For Certain Clients !!'
        };
        function ALERTSTATUS(status, count) {
            var text = count === '0002' ? 'Trade Already Processed !!' : (messages[status] || 'Status ' + status);
            document.getElementById('spanStatus').innerHTML = text;
            show('btnhtmlcreate', count !== '0002' && +count > 0);
            alert(text);
        }
        function CallPeriod() { show('btnPeriod', true); alert('Processing of the period is done. Export the date-wise status.'); }
        // The pickers send the chosen items as "Clients~C01;Ann,..." or "ScripsExchange~12;Infosys,..." and get
        // back "Clients~'C01',..." or "ScripsExchange~12,...".
        function ReceiveServerData(rValue) {
            var parts = rValue.split('~');
            if (parts[0] == 'Clients') document.getElementById('HiddenField_Client').value = parts[1];
            if (parts[0] == 'ScripsExchange') document.getElementById('HiddenField_ScripsExchange').value = parts[1];
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <script type="text/javascript">var segment = '<%= Session["ExchangeSegmentID"] %>';</script>
        <h3>Trade Processing</h3>
        <table cellpadding="3">
            <tr><td>Date</td><td><asp:DropDownList ID="ddldate" runat="server" onchange="DateMode()">
                <asp:ListItem Value="0" Text="For A Date" /><asp:ListItem Value="1" Text="For A Period" /></asp:DropDownList></td></tr>
            <tr id="trFor"><td></td><td><dxe:ASPxDateEdit ID="dtfor" runat="server" ClientInstanceName="dtfor" /></td></tr>
            <tr id="trPeriod"><td></td><td><dxe:ASPxDateEdit ID="dtfrom" runat="server" ClientInstanceName="dtfrom" /> to
                <dxe:ASPxDateEdit ID="dtto" runat="server" ClientInstanceName="dtto" /></td></tr>
            <tr><td>Clients</td><td><asp:RadioButton ID="rdbClientALL" runat="server" GroupName="Client" Checked="true" Text="All" />
                <asp:RadioButton ID="rdbClientSelected" runat="server" GroupName="Client" Text="Selected" />
                <input type="text" id="txtClients" onkeyup="CallPicker(this,'Clients',event,'','Clients')" />
                <asp:HiddenField ID="HiddenField_Client" runat="server" /></td></tr>
            <tr><td>Scrips</td><td><asp:RadioButton ID="rdScripAll" runat="server" GroupName="Scrip" Checked="true" Text="All" />
                <asp:RadioButton ID="rdScripSelected" runat="server" GroupName="Scrip" Text="Selected" />
                <input type="text" id="txtScrips" onkeyup="CallPicker(this,'GenericAjaxList',event,'UnderlyingAssets~'+segment,'ScripsExchange')" />
                <asp:HiddenField ID="HiddenField_ScripsExchange" runat="server" /></td></tr>
            <tr><td>Settlement Type</td><td><asp:RadioButton ID="RdSettTypeAll" runat="server" GroupName="SettType" Checked="true" Text="All" />
                <asp:RadioButton ID="RdSettTypeOth" runat="server" GroupName="SettType" /><span id="litSettTypeMain" runat="server"></span></td></tr>
            <tr><td>Action</td><td><asp:DropDownList ID="ddlaction" runat="server">
                <asp:ListItem Value="0" Text="Process" /><asp:ListItem Value="1" Text="Delete And Process Again" /></asp:DropDownList></td></tr>
            <tr><td></td><td><asp:Button ID="btngenerate" runat="server" Text="Go" OnClick="btngenerate_Click" />
                <asp:Button ID="btnhtmlcreate" runat="server" Text="Export Missing Clients/Products" OnClick="btnhtmlcreate_Click" style="display:none" />
                <asp:Button ID="btnPeriod" runat="server" Text="Export Date-Wise Status" OnClick="btnPeriod_Click" style="display:none" /></td></tr>
        </table>
        <span id="spanStatus"></span>
    </form>
</body>
</html>
