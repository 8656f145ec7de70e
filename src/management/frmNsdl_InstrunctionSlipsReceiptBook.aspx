<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmNsdl_InstrunctionSlipsReceiptBook.aspx.cs" Inherits="management_frmNsdl_InstrunctionSlipsReceiptBook" Culture="en-US" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Instruction Slips Receipt Book</title>
<script type="text/javascript" src="/js/common.js"></script>
<script type="text/javascript">
    function PageLoad() { }
</script>
</head>
<body>
    <form id="form1" runat="server">
        <%-- Mono writes ScriptManager.RegisterStartupScript (the alerts) only when the page has one. --%>
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Instruction Slips Receipt Book</h3>
        <asp:HiddenField ID="hiddendpid" runat="server" />
        <asp:HiddenField ID="hiddenbenaccno" runat="server" />
        <asp:HiddenField ID="hiddenSegment" runat="server" />
        <asp:HiddenField ID="hiddenclientdpid" runat="server" />
        <asp:HiddenField ID="hiddenaccholder" runat="server" />
        <asp:HiddenField ID="hiddenholdingdate" runat="server" />
        <table cellpadding="3">
            <tr><td>Client</td><td><asp:TextBox ID="txtclient" runat="server" autocomplete="off" /></td></tr>
            <tr><td>Slip Type</td><td>
                <asp:DropDownList ID="ddlSlipType" runat="server">
                    <asp:ListItem Value="1" Text="Delivery Instruction" />
                    <asp:ListItem Value="2" Text="Pledge" />
                    <asp:ListItem Value="3" Text="Demat Request" />
                </asp:DropDownList></td></tr>
            <tr><td>Slip Number</td><td><asp:TextBox ID="txtSlip" runat="server" />
                <asp:Button ID="btnshow" runat="server" Text="Show" OnClick="btnshow_Click" /></td></tr>
            <tr><td>No. of Instructions</td><td><asp:TextBox ID="txt_totalNoOfInst" runat="server" /></td></tr>
            <tr><td>Receipt Date</td><td><dxe:ASPxDateEdit ID="dtexec" runat="server" EditFormat="Custom" EditFormatString="dd-MM-yyyy HH:mm" /></td></tr>
            <tr><td>Transaction Date</td><td><dxe:ASPxDateEdit ID="dtTransaction" runat="server" EditFormat="Custom" EditFormatString="dd-MM-yyyy" /></td></tr>
            <tr><td>Execution Date</td><td><dxe:ASPxDateEdit ID="dtExecution" runat="server" EditFormat="Custom" EditFormatString="dd-MM-yyyy" /></td></tr>
            <tr><td></td><td>
                <asp:Button ID="btnsave" runat="server" Text="Save" OnClick="btnsave_Click" />
                <asp:Button ID="btnrefresh" runat="server" Text="Refresh" OnClick="btnrefresh_Click" />
                <asp:Button ID="btncan" runat="server" Text="Cancel" OnClick="btncan_Click" /></td></tr>
        </table>
        <asp:Panel ID="pnlShowData" runat="server">
            <table cellpadding="3" border="1">
                <tr><td>Account</td><td><asp:Label ID="lblfirstholdname" runat="server" /></td>
                    <td>Client Name</td><td><asp:Label ID="lblclientname" runat="server" /></td></tr>
                <tr><td>Second Holder</td><td><asp:Label ID="lblsecholdname" runat="server" /></td>
                    <td>Branch</td><td><asp:Label ID="lblbranchname" runat="server" /></td></tr>
                <tr><td>First Holder PAN</td><td><asp:Label ID="lblfirstholdpan" runat="server" /></td>
                    <td>Second Holder PAN</td><td><asp:Label ID="lblsecondhlpan" runat="server" /></td></tr>
                <tr><td>Account Type</td><td><asp:Label ID="lblacctype" runat="server" /></td>
                    <td>Sub Type</td><td><asp:Label ID="lblaccountsubtype" runat="server" /></td></tr>
                <tr><td>Status</td><td><asp:Label ID="lblaccstatus" runat="server" /></td>
                    <td>Group</td><td><asp:Label ID="lblgroupname" runat="server" /></td></tr>
                <tr><td>Opened</td><td><asp:Label ID="lblopeningacc" runat="server" /></td>
                    <td>Closed</td><td><asp:Label ID="lblaccclose" runat="server" /> <asp:Label ID="lblaccclosereson" runat="server" /></td></tr>
                <tr><td>Address</td><td colspan="3"><asp:Label ID="lbladd" runat="server" /> <asp:Label ID="lbladdd2" runat="server" />
                    <asp:Label ID="lbladd3" runat="server" /> <asp:Label ID="lbladd4" runat="server" /> <asp:Label ID="lblpincode" runat="server" /></td></tr>
                <tr><td>Phone</td><td><asp:Label ID="lblphone" runat="server" /></td>
                    <td>Mobile</td><td><asp:Label ID="lblmob" runat="server" /></td></tr>
                <tr><td>Email</td><td colspan="3"><asp:Label ID="lblemail" runat="server" /></td></tr>
                <tr><td>Ledger Balance</td><td><asp:Label ID="lblcurlegbal" runat="server" /></td>
                    <td>Balance Since</td><td><asp:Label ID="lblbalsince" runat="server" /></td></tr>
                <tr><td>Last Payment</td><td><asp:Label ID="lbllaspayment" runat="server" /></td>
                    <td>Last Transaction</td><td><asp:Label ID="lbllasttrans" runat="server" /></td></tr>
                <tr><td>Holding Value</td><td colspan="3"><dxe:ASPxButton ID="ASPxButton1" runat="server" AutoPostBack="false" /></td></tr>
            </table>
            <asp:Panel ID="UpdatePanel2" runat="server" Visible="false">
                Next AMC Due: <asp:Label ID="lblnxtamc" runat="server" /> &nbsp; Last Bill: <asp:Label ID="lbllastbill" runat="server" />
            </asp:Panel>
            <dxwgv:ASPxGridView ID="gridSign" runat="server">
                <Columns>
                    <dxwgv:GridViewDataTextColumn FieldName="Holder" Caption="Holder" />
                    <dxwgv:GridViewDataTextColumn FieldName="Signature" Caption="Signature" />
                </Columns>
            </dxwgv:ASPxGridView>
        </asp:Panel>
    </form>
</body>
</html>
