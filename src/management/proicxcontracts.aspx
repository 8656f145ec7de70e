<%@ Page Language="C#" AutoEventWireup="true" CodeFile="proicxcontracts.aspx.cs" Inherits="management_ICXContracts_iframe" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>ICX Contracts</title></head>
<body>
    <form id="form1" runat="server">
        <h3>ICX Contracts</h3>
        <asp:Button ID="BtnSave" runat="server" Text="Save" OnClick="BtnSave_Click" />
    </form>
</body>
</html>
