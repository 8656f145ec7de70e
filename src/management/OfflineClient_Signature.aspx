<%@ Page Language="C#" AutoEventWireup="true" CodeFile="OfflineClient_Signature.aspx.cs" Inherits="management_OfflineClient_Signature" %>
<%@ Register Assembly="DevExpress.Web" Namespace="DevExpress.Web.ASPxClasses" TagPrefix="dxw" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>Offline Client - Signature</title>
<script type="text/javascript" src="/js/common.js"></script>
<script type="text/javascript">
    // An upload that the server accepted becomes a new grid row: AddNewRow, then (when it is back) UpdateEdit.
    function SignatureUploaded(s, e) {
        if (!e.isValid) { alert(e.errorText || 'Choose a signature file'); return; }
        s.ClearText();
        NSDLOfflineAccSig.adding = true;
        NSDLOfflineAccSig.AddNewRow();
    }
    function SignatureGridEndCallback(s, e) {
        if (s.adding) { s.adding = false; s.UpdateEdit(); }
    }
</script>
</head>
<body>
    <form id="form1" runat="server">
        <dxtc:ASPxPageControl ID="ASPxPageControl1" runat="server" ActiveTabIndex="9">
            <TabPages>
                <dxtc:TabPage Name="General" Text="General" />
                <dxtc:TabPage Name="FirstHolder" Text="First Holder" NavigateUrl="OfflineClient_FirstHolder.aspx" />
                <dxtc:TabPage Name="SecondHolder" Text="Second Holder" />
                <dxtc:TabPage Name="ThirdHolder" Text="Third Holder" />
                <dxtc:TabPage Name="Nominee" Text="Nominee" />
                <dxtc:TabPage Name="BankRelated" Text="Bank" />
                <dxtc:TabPage Name="Address" Text="Address" />
                <dxtc:TabPage Name="AuthorizedSignatories" Text="Authorised Signatories" />
                <dxtc:TabPage Name="POADetail" Text="POA Detail" NavigateUrl="OfflineClient_POADetail.aspx" />
                <dxtc:TabPage Name="Signature" Text="Signature">
                    <ContentCollection><dxw:ContentControl runat="server">
                        Signature image (at most 64 KB):
                        <dxuc:ASPxUploadControl ID="selectSignatureFile" runat="server" ShowUploadButton="true"
                            OnFileUploadComplete="selectSignatureFile_uploadComplete">
                            <ValidationSettings MaxFileSize="65536" AllowedFileExtensions=".jpg,.jpeg,.gif,.png,.bmp" />
                            <ClientSideEvents FileUploadComplete="SignatureUploaded" />
                        </dxuc:ASPxUploadControl>
                        <dxwgv:ASPxGridView ID="NSDLOfflineAccSig" runat="server" DataSourceID="AccSigDataSource" KeyFieldName="Id"
                            OnRowDeleting="NSDLOfflineAccSig_RowDeleting" OnRowInserting="NSDLOfflineAccSig_RowInserting">
                            <Columns>
                                <dxwgv:GridViewDataTextColumn FieldName="Location" Caption="Signature" ReadOnly="true">
                                    <DataItemTemplate><img src='<%# NSDLofflineClientSignature_Path + Eval("Location") %>' alt='<%# Eval("Location") %>' /></DataItemTemplate>
                                </dxwgv:GridViewDataTextColumn>
                                <dxwgv:GridViewDataTextColumn FieldName="FileSize" Caption="Size (bytes)" ReadOnly="true" />
                                <dxwgv:GridViewCommandColumn><DeleteButton Visible="true" /></dxwgv:GridViewCommandColumn>
                            </Columns>
                            <SettingsBehavior ConfirmDelete="true" />
                            <ClientSideEvents EndCallback="SignatureGridEndCallback" />
                        </dxwgv:ASPxGridView>
                    </dxw:ContentControl></ContentCollection>
                </dxtc:TabPage>
            </TabPages>
        </dxtc:ASPxPageControl>
        <asp:SqlDataSource ID="AccSigDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select NsdlOfflineSignature_ID as Id, NsdlOfflineSignature_Location as Location, NsdlOfflineSignature_FileSize as FileSize from Trans_NSDLOfflineSignature where NsdlOfflineSignature_AccountID=@AccId order by NsdlOfflineSignature_ID"
            DeleteCommand="delete from Trans_NSDLOfflineSignature where NsdlOfflineSignature_ID=@Id" InsertCommandType="StoredProcedure">
            <SelectParameters><asp:SessionParameter Name="AccId" SessionField="KeyVal" Type="Int32" /></SelectParameters>
        </asp:SqlDataSource>
    </form>
</body>
</html>
