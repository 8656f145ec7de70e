<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frm_insurancecommissionslab_Add.aspx.cs" Inherits="management_frm_insurancecommissionslab_Add" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Insurance Commission Slab</title>
<script type="text/javascript" src="/js/common.js"></script>
<script type="text/javascript">
function el(id) { return document.getElementById(id); }
function Page_Load() { el('txtInsurerCompany').focus(); }
function Edit() { el('txtslabcode').readOnly = true; }
function EditClose() { if (parent.editwin) parent.editwin.close(); else window.close(); }
function makeupper() { el('txtslabcode').value = el('txtslabcode').value.toUpperCase(); }
function disablefixedamt1() { el('txtfixedamt').disabled = el('txtrate').value != ''; }
function disableminrate() { el('txtrate').disabled = el('txtfixedamt').value != ''; }
function CheckInsurerAndScheme() {
    if (el('txtInsurerCompany_hidden').value == '' || el('txtScheme_hidden').value == '') { alert('Please choose the insurer and the scheme'); return false; }
    return true;
}
// result: 1 stored, 2 updated; mode S: enter the next amount range, P: the next term range, '': done.
function MessageAlert(result, type, mode) {
    alert(result == '1' ? 'Slab saved' : result == '2' ? 'Slab updated' : 'Slab not saved');
    if (mode == 'S') alert('Enter the commission for the next amount range');
    else if (mode == 'P') alert('Enter the commission for the next term range');
    else EditClose();
}
</script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>Insurer</td><td><asp:TextBox ID="txtInsurerCompany" runat="server" /><asp:HiddenField ID="txtInsurerCompany_hidden" runat="server" /></td></tr>
            <tr><td>Scheme</td><td><asp:TextBox ID="txtScheme" runat="server" /><asp:HiddenField ID="txtScheme_hidden" runat="server" /></td></tr>
            <tr><td>Mode</td><td><asp:DropDownList ID="drpTranMode" runat="server">
                <asp:ListItem Value="Y" Text="Yearly" /><asp:ListItem Value="H" Text="Half-Yearly" />
                <asp:ListItem Value="Q" Text="Quarterly" /><asp:ListItem Value="M" Text="Monthly" /><asp:ListItem Value="S" Text="Single" />
            </asp:DropDownList></td></tr>
            <tr><td>Slab Code</td><td><asp:TextBox ID="txtslabcode" runat="server" /></td></tr>
            <tr><td>Type</td><td><dxe:ASPxComboBox ID="ddltype" runat="server">
                <Items><dxe:ListEditItem Text="First Year" Value="F" /><dxe:ListEditItem Text="Renewal" Value="R" /><dxe:ListEditItem Text="Both" Value="B" /></Items>
            </dxe:ASPxComboBox></td></tr>
            <tr><td>Premium Paying Term</td><td><asp:TextBox ID="txtmint" runat="server" /> to <asp:TextBox ID="txtmaxt" runat="server" /></td></tr>
            <tr><td>Premium Amount</td><td><asp:TextBox ID="txtmin" runat="server" /> to <asp:TextBox ID="txtmax" runat="server" /></td></tr>
            <tr><td>Rate (%)</td><td><asp:TextBox ID="txtrate" runat="server" /></td></tr>
            <tr><td>Fixed Amount</td><td><asp:TextBox ID="txtfixedamt" runat="server" /></td></tr>
            <tr><td>ORC</td><td><asp:TextBox ID="txtORC" runat="server" /></td></tr>
            <tr><td>Effective</td><td><dxe:ASPxDateEdit ID="txtFromDate" runat="server" EditFormat="Custom" /> to <dxe:ASPxDateEdit ID="txtToDate" runat="server" EditFormat="Custom" /></td></tr>
            <tr><td>Notes</td><td><asp:TextBox ID="txtNote" runat="server" TextMode="MultiLine" /></td></tr>
        </table>
        <asp:HiddenField ID="LastInsert" runat="server" />
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
    </form>
</body>
</html>
