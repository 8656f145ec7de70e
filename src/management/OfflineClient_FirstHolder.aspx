<%@ Page Language="C#" AutoEventWireup="true" CodeFile="OfflineClient_FirstHolder.aspx.cs" Inherits="management_OfflineClient_FirstHolder" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxClasses" TagPrefix="dxw" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Offline Client - First Holder</title>
<script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server" ActiveTabIndex="1">
            <TabPages>
                <dxtc:TabPage Name="General" Text="General" />
                <dxtc:TabPage Name="FirstHolder" Text="First Holder">
                    <ContentCollection><dxw:ContentControl runat="server">
                        <table cellpadding="3">
                            <tr><td>Name</td><td><asp:TextBox ID="FirstHolderName" runat="server" /></td></tr>
                            <tr><td>Father/Husband Name</td><td><asp:TextBox ID="FirstHolderFatherHusbandName" runat="server" /></td></tr>
                            <tr><td>PAN</td><td><asp:TextBox ID="FirstHolderPAN" runat="server" /></td></tr>
                            <tr><td>PAN Flag</td><td><asp:DropDownList ID="FirstHolderPANFlag" runat="server">
                                <asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                            <tr><td>POA Mapping</td><td><asp:TextBox ID="FirstHolderPOAMappingN" runat="server" /></td></tr>
                            <tr><td>Email</td><td><asp:TextBox ID="FirstHolderEmail" runat="server" /></td></tr>
                            <tr><td>Mobile</td><td><asp:TextBox ID="FirstHolderMobile" runat="server" /></td></tr>
                            <tr><td>SMS Facility</td><td><asp:DropDownList ID="FirstHolderSMSFacility" runat="server">
                                <asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                            <tr><td>Authorised Signatory</td><td><asp:DropDownList ID="FirstHolderAuthFlag" runat="server">
                                <asp:ListItem Value="N" Text="No" /><asp:ListItem Value="Y" Text="Yes" /></asp:DropDownList></td></tr>
                            <tr><td>No. of Authorised Signatories</td><td><asp:TextBox ID="FirstHolderAuthSignatoriesN" runat="server" /></td></tr>
                            <tr><td>No Nomination</td><td><asp:DropDownList ID="FirstHolderNoNominationFlag" runat="server">
                                <asp:ListItem Value="Y" Text="Yes" /><asp:ListItem Value="N" Text="No" /></asp:DropDownList></td></tr>
                            <tr><td></td><td><asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
                                <asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" /></td></tr>
                        </table>
                    </dxw:ContentControl></ContentCollection>
                </dxtc:TabPage>
                <dxtc:TabPage Name="SecondHolder" Text="Second Holder" />
                <dxtc:TabPage Name="ThirdHolder" Text="Third Holder" />
                <dxtc:TabPage Name="Nominee" Text="Nominee" />
                <dxtc:TabPage Name="BankRelated" Text="Bank" />
                <dxtc:TabPage Name="Address" Text="Address" />
                <dxtc:TabPage Name="AuthorizedSignatories" Text="Authorised Signatories" />
                <dxtc:TabPage Name="POADetail" Text="POA Detail" NavigateUrl="OfflineClient_POADetail.aspx" />
                <dxtc:TabPage Name="Signature" Text="Signature" NavigateUrl="OfflineClient_Signature.aspx" />
            </TabPages>
        </dxtc:ASPxPageControl>
    </form>
</body>
</html>
