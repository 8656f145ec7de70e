<%@ Page Language="C#" AutoEventWireup="true" CodeFile="OfflineClient_POADetail.aspx.cs" Inherits="management_OfflineClient_POADetail" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxClasses" TagPrefix="dxw" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Offline Client - POA Detail</title>
    <script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server" ActiveTabIndex="8">
            <TabPages>
                <dxtc:TabPage Name="General" Text="General" />
                <dxtc:TabPage Name="FirstHolder" Text="First Holder" NavigateUrl="OfflineClient_FirstHolder.aspx" />
                <dxtc:TabPage Name="SecondHolder" Text="Second Holder" />
                <dxtc:TabPage Name="ThirdHolder" Text="Third Holder" />
                <dxtc:TabPage Name="Nominee" Text="Nominee" />
                <dxtc:TabPage Name="BankRelated" Text="Bank" />
                <dxtc:TabPage Name="Address" Text="Address" />
                <dxtc:TabPage Name="AuthorizedSignatories" Text="Authorised Signatories" />
                <dxtc:TabPage Name="POADetail" Text="POA Detail">
                    <ContentCollection><dxw:ContentControl runat="server">
                        <dxwgv:ASPxGridView ID="POADetailGrid" runat="server" DataSourceID="POADataSource" KeyFieldName="NsdlPOA_ID"
                            AutoGenerateColumns="False" OnCellEditorInitialize="POADetailGrid_CellEditorInitialize">
                            <Columns>
                                <dxwgv:GridViewDataTextColumn FieldName="NsdlPOA_POAID" Caption="POA ID" />
                                <dxwgv:GridViewDataTextColumn FieldName="NsdlPOA_HolderName" Caption="POA Holder" />
                                <dxwgv:GridViewDataDateColumn FieldName="NsdlPOA_FromDate" Caption="From" />
                            </Columns>
                        </dxwgv:ASPxGridView>
                    </dxw:ContentControl></ContentCollection>
                </dxtc:TabPage>
                <dxtc:TabPage Name="Signature" Text="Signature" NavigateUrl="OfflineClient_Signature.aspx" />
            </TabPages>
        </dxtc:ASPxPageControl>
        <asp:SqlDataSource ID="POADataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select NsdlPOA_ID, NsdlPOA_POAID, NsdlPOA_HolderName, NsdlPOA_FromDate from Trans_NsdlPOA where NsdlPOA_AccountID=@AccId order by NsdlPOA_FromDate">
            <SelectParameters><asp:SessionParameter Name="AccId" SessionField="KeyVal" Type="Int32" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
