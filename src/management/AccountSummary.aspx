<%@ Page Language="C#" AutoEventWireup="true" CodeFile="AccountSummary.aspx.cs" Inherits="management_AccountSummary" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Account Summary</title>
<script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:RadioButtonList ID="RadioButtonSelect" runat="server" RepeatDirection="Horizontal" AutoPostBack="true"
            OnSelectedIndexChanged="OnSelectedIndexChanged_RadioButtonSelect">
            <asp:ListItem Value="A" Text="All Accounts" Selected="True" />
            <asp:ListItem Value="S" Text="Specific Account" />
        </asp:RadioButtonList>
        <asp:TextBox ID="txtAccountName" runat="server" />
        <asp:HiddenField ID="txtAccountName_hidden" runat="server" />
        <asp:Button ID="btnGo" runat="server" Text="Go" OnClick="btnGo_Click" />
        <dxwgv:ASPxGridView ID="AccountGroup" runat="server" DataSourceID="SqlDsAccountGroup" KeyFieldName="MainAccount_ReferenceID"
            OnHtmlFooterCellPrepared="AccountGroup_OnHtmlFooterCellPrepared" OnHtmlEditFormCreated="AccountGroup_HtmlEditFormCreated"
            OnRowValidating="AccountGroup_RowValidating" OnRowUpdating="AccountGroup_RowUpdating" OnParseValue="AccountGroup_ParseValue"
            OnStartRowEditing="AccountGroup_StartRowEditing" OnRowInserting="AccountGroup_RowInserting">
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="AccountName" Caption="Account" />
                <dxwgv:GridViewDataTextColumn FieldName="AccountCode" Caption="Code" />
                <dxwgv:GridViewDataTextColumn FieldName="openingDR" Caption="Opening DR" />
                <dxwgv:GridViewDataTextColumn FieldName="openingCR" Caption="Opening CR" />
            </Columns>
        </dxwgv:ASPxGridView>
        <asp:SqlDataSource ID="SqlDsAccountGroup" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select a.mainAccount_Name as AccountName,a.MainAccount_ReferenceID,a.MainAccount_accountCode as AccountCode,b.MainAccountSummary_OpeningDr as openingDR,b.MainAccountSummary_OpeningCr as openingCR from Master_MainAccount as a, Trans_MainAccountSummary as b where b.MainAccountSummary_MainAccountID=a.MainAccount_ReferenceID and a.MainAccount_ReferenceID=@ReferenceID">
            <SelectParameters>
                <asp:ControlParameter Name="ReferenceID" ControlID="txtAccountName_hidden" PropertyName="Value" />
            </SelectParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
