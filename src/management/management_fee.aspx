<%@ Page Language="C#" AutoEventWireup="true" CodeFile="management_fee.aspx.cs" Inherits="management_fee" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>SEBI Fee</title>
<script type="text/javascript" src="/js/common.js"></script>
<script type="text/javascript">
// Opened on its own rather than in the fee list's popup: Save closes this window instead (parent.editwin).
if (parent == window) var editwin = { close: function () { window.close(); } };
</script>
<script type="text/javascript">
function show(id, on) { document.getElementById(id).style.display = on ? '' : 'none'; }
function display() { show('trSegment', true); }
function displayt() { show('trTaxAcc', true); }
function displaynott() { show('trTaxAcc', false); show('trTaxSub', false); }
function displayaccount() { show('trAcc', true); show('trTaxAcc', true); }
function displayaccount1() { show('trAcc', true); show('trTaxAcc', false); }
function displaynotaccount() { show('trAcc', false); show('trSub', false); show('trTaxAcc', false); show('trTaxSub', false); }
function displaysubclient() { show('trSub', true); }
function displaysubclientnot() { show('trSub', false); }
function displaytax() { show('trTaxSub', true); }
function displaytaxnot() { show('trTaxSub', false); }
function ALERT() { alert('A fee for this segment, group and date already exists.'); }
function Accounts() {
    if (cmbcharge.GetText() == 'None') displaynotaccount();
    else if (ddltaxapp.GetText() == 'Yes') displayaccount(); else displayaccount1();
}
function ReceiveServerData(r) {
    var a = (r || '').split('~');
    if (a[0] == 'AccRel') { show('trSub', a[1] == 'Y'); if (a[1] == 'Y') ddlrsubacc.PerformCallback(ddlrmainacc.GetValue()); }
    if (a[0] == 'AccUnRel') { show('trTaxSub', a[1] == 'Y'); if (a[1] == 'Y') ddlunrsubacc.PerformCallback(ddlunracc.GetValue()); }
    if (a[0] == 'Segment' && a[1] == 'N') alert('The company has no exchange segment.');
}
</script>
</head>
<body>
    <form id="form1" runat="server">
        <table>
            <tr><td>Company</td><td><dxe:ASPxComboBox ID="ddlcmpname" runat="server" DataSourceID="SqlCompany" TextField="cmp_name" ValueField="cmp_internalid">
                <ClientSideEvents SelectedIndexChanged="function(s, e) { CallServer('Segment~' + s.GetValue(), ''); }" /></dxe:ASPxComboBox></td></tr>
            <tr id="trSegment"><td>Segment</td><td><dxe:ASPxComboBox ID="ddlsegment" runat="server" DataSourceID="SqlSegment" TextField="segment_name" ValueField="exch_internalid" /></td></tr>
            <tr><td>Date From</td><td><dxe:ASPxDateEdit ID="Dateedit" runat="server" EditFormat="Custom" /><asp:TextBox ID="txtdate" runat="server" style="display:none" /></td></tr>
            <tr><td id="td_old" runat="server">Rate</td><td id="td_fo" runat="server">Rate <asp:TextBox ID="txtrate" runat="server" /></td>
                <td id="td_oldfo" runat="server">Option Rate <asp:TextBox ID="txtrate1" runat="server" /></td></tr>
            <tr><td>Service Tax Applicable</td><td><dxe:ASPxComboBox ID="ddltaxapp" runat="server">
                <Items><dxe:ListEditItem Text="Yes" Value="Yes" /><dxe:ListEditItem Text="No" Value="No" /></Items>
                <ClientSideEvents SelectedIndexChanged="function(s, e) { Accounts(); }" /></dxe:ASPxComboBox></td></tr>
            <tr><td>Applicable For</td><td><dxe:ASPxComboBox ID="cmbcharge" runat="server">
                <Items><dxe:ListEditItem Text="All" Value="All" /><dxe:ListEditItem Text="Clients" Value="Clients" /><dxe:ListEditItem Text="None" Value="None" /></Items>
                <ClientSideEvents SelectedIndexChanged="function(s, e) { Accounts(); }" /></dxe:ASPxComboBox></td></tr>
            <tr id="trAcc"><td>Fee Account</td><td><dxe:ASPxComboBox ID="ddlrmainacc" runat="server" DataSourceID="SqlMainAcc" TextField="AccountName" ValueField="MainAccount_AccountCode">
                <ClientSideEvents SelectedIndexChanged="function(s, e) { CallServer('AccRel~' + s.GetValue(), ''); }" /></dxe:ASPxComboBox></td></tr>
            <tr id="trSub" style="display:none"><td>Fee Sub Account</td><td><dxe:ASPxComboBox ID="ddlrsubacc" runat="server" DataSourceID="AccessDataSourceSubAcc"
                TextField="SubAccount_Name" ValueField="SubAccount_Code" OnCallback="ddlrsubacc_Callback" /></td></tr>
            <tr id="trTaxAcc"><td>Service Tax Account</td><td><dxe:ASPxComboBox ID="ddlunracc" runat="server" DataSourceID="SqlMainAcc" TextField="AccountName" ValueField="MainAccount_AccountCode">
                <ClientSideEvents SelectedIndexChanged="function(s, e) { CallServer('AccUnRel~' + s.GetValue(), ''); }" /></dxe:ASPxComboBox></td></tr>
            <tr id="trTaxSub" style="display:none"><td>Service Tax Sub Account</td><td><dxe:ASPxComboBox ID="ddlunrsubacc" runat="server" DataSourceID="AccessDataSourceUnSubAcc"
                TextField="SubAccount_Name" ValueField="SubAccount_Code" OnCallback="ddlunrsubacc_Callback" /></td></tr>
            <tr><td>Charge Group</td><td><asp:TextBox ID="txtGroup" runat="server" /><asp:TextBox ID="txtGroup_hidden" runat="server" style="display:none" /></td></tr>
        </table>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
        <asp:SqlDataSource ID="SqlCompany" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select cmp_internalid, cmp_name from tbl_master_company order by cmp_name" />
        <asp:SqlDataSource ID="SqlSegment" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select e.exch_internalid, isnull(x.exh_shortname + '-' + e.exch_segmentid, e.exch_membershiptype) as segment_name from tbl_master_companyexchange e left join tbl_master_exchange x on x.exh_cntid=e.exch_exchid where e.exch_compid=@Company">
            <SelectParameters><asp:SessionParameter Name="Company" SessionField="LastCompany" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="SqlMainAcc" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select MainAccount_AccountCode, MainAccount_Name + ' [' + MainAccount_AccountCode + ']' as AccountName from Master_MainAccount order by MainAccount_Name" />
        <asp:SqlDataSource ID="AccessDataSourceSubAcc" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select SubAccount_Code, SubAccount_Name from Master_SubAccount where SubAccount_MainAcReferenceID=@MainAccount order by SubAccount_Name">
            <SelectParameters><asp:ControlParameter Name="MainAccount" ControlID="ddlrmainacc" PropertyName="Value" /></SelectParameters>
        </asp:SqlDataSource>
        <asp:SqlDataSource ID="AccessDataSourceUnSubAcc" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select SubAccount_Code, SubAccount_Name from Master_SubAccount where SubAccount_MainAcReferenceID=@MainAccount order by SubAccount_Name">
            <SelectParameters><asp:ControlParameter Name="MainAccount" ControlID="ddlunracc" PropertyName="Value" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
