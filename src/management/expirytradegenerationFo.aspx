<%@ Page Language="C#" AutoEventWireup="true" CodeFile="expirytradegenerationFo.aspx.cs" Inherits="management_expirytradegenerationFo" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Expiry Trade Generation</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function show(id, visible) { document.getElementById(id).style.display = visible ? '' : 'none'; }
        function Page_Load() { show('tbOptions', document.getElementById('DdlInstrumentType').value == 'Options'); }
        // 'Other': option positions were fetched, so the review buttons show; 'Cancel' hides them.
        function RecordDisplay(msg) {
            show('trReview', msg == 'Other');
            if (msg != 'Other' && msg != 'Cancel') { document.getElementById('spanStatus').innerHTML = msg; alert(msg); }
        }
        function SetScrip(box, value) { document.getElementById(box.id + '_hidden').value = value.split('~')[0]; }
        // The asset picker sends the chosen assets as "Asset~12;Nifty,..." and gets back "Asset~'12',...".
        function ReceiveServerData(rValue) {
            var parts = rValue.split('~');
            if (parts[0] == 'Asset') document.getElementById('HiddenField_Product').value = parts[1];
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <script type="text/javascript">var segment = '<%= Session["ExchangeSegmentID"] %>';</script>
        <h3>Expiry Trade Generation</h3>
        <table cellpadding="3">
            <tr><td>Expiry Date</td><td><dxe:ASPxDateEdit ID="DtFor" runat="server" ClientInstanceName="DtFor" /></td></tr>
            <tr><td>Instrument</td><td><asp:DropDownList ID="DdlInstrumentType" runat="server" onchange="Page_Load()">
                <asp:ListItem Value="Futures" /><asp:ListItem Value="Options" /></asp:DropDownList></td></tr>
        </table>
        <table id="tbOptions" cellpadding="3">
            <tr><td>Generate</td><td><asp:DropDownList ID="DdlGenerationType" runat="server">
                <asp:ListItem Value="ITM" Text="In The Money" /><asp:ListItem Value="ALL" Text="All Open Positions" /></asp:DropDownList></td></tr>
            <tr><td>Asset</td><td><asp:RadioButton ID="rdAssetAll" runat="server" GroupName="Asset" Checked="true" Text="All" />
                <asp:RadioButton ID="rdAssetSelected" runat="server" GroupName="Asset" Text="Selected" />
                <input type="text" id="txtAssets" onkeyup="CallPicker(this,'GenericAjaxList',event,'UnderlyingAssets~'+segment,'Asset')" />
                <asp:HiddenField ID="HiddenField_Product" runat="server" /></td></tr>
            <tr><td>Option Type</td><td><asp:CheckBox ID="ChkOptionTypeCall" runat="server" Checked="true" Text="Call" />
                <asp:CheckBox ID="ChkOptionTypePut" runat="server" Checked="true" Text="Put" /></td></tr>
            <tr><td>Expiry</td><td><asp:RadioButton ID="rdbExpiryAll" runat="server" GroupName="Expiry" Checked="true" Text="All" />
                <asp:RadioButton ID="rdbExpirySelected" runat="server" GroupName="Expiry" Text="Selected" />
                <asp:TextBox ID="txtExpiry" runat="server" onchange="document.getElementById('txtExpiry_hidden').value=this.value" /><asp:TextBox ID="txtExpiry_hidden" runat="server" style="display:none" /></td></tr>
            <tr><td>Scrip</td><td><asp:RadioButton ID="rdbScripAll" runat="server" GroupName="Scrip" Checked="true" Text="All" />
                <asp:RadioButton ID="rdbScripSelected" runat="server" GroupName="Scrip" Text="Selected" />
                <asp:TextBox ID="txtScrip" runat="server" onkeyup="lookup(this,'GenericAjaxList',event,'UnderlyingAssets~'+segment,SetScrip)" /><asp:TextBox ID="txtScrip_hidden" runat="server" style="display:none" /></td></tr>
            <tr id="trReview" style="display:none"><td>Positions</td><td>
                <asp:Button ID="BtnGenerateOptPosition" runat="server" Text="Generate Position" OnClick="BtnGenerateOptPosition_Click" />
                <asp:Button ID="BtnExcel" runat="server" Text="Export To Excel" OnClick="BtnExcel_Click" />
                <asp:Button ID="BtnCancel" runat="server" Text="Cancel" OnClick="BtnCancel_Click" />
                <asp:DropDownList ID="cmbscrip" runat="server" style="display:none" /></td></tr>
        </table>
        <asp:Button ID="BtnGenerate" runat="server" Text="Generate" OnClick="BtnGenerate_Click" />
        <asp:Button ID="BtnDelete" runat="server" Text="Delete" OnClick="BtnDelete_Click" />
        <span id="spanStatus"></span>
    </form>
</body>
</html>
