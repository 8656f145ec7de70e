<%@ Page Language="C#" AutoEventWireup="true" CodeFile="AssetMap.aspx.cs" Inherits="management_AssetMap" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Asset Map</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        // The entry form that Modify opens is not part of this site.
        function Changestatus(id) { alert('Asset map ' + id + ': the entry form is not part of this site.'); }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Asset Map</h3>
        <a href="javascript:gridasset.PerformCallback('s');">Show Filter</a> |
        <a href="javascript:gridasset.PerformCallback('All');">All Records</a> |
        Export <dxe:ASPxComboBox ID="cmbExport" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbExport_SelectedIndexChanged">
            <Items>
                <dxe:ListEditItem Text="PDF" Value="1" />
                <dxe:ListEditItem Text="XLS" Value="2" />
                <dxe:ListEditItem Text="RTF" Value="3" />
                <dxe:ListEditItem Text="CSV" Value="4" />
            </Items>
        </dxe:ASPxComboBox>
        <%-- Column indexes matter: the code hides column 3 and, outside segment 47, columns 10 to 20;
             the Modify column (21) is then cell 9, or cell 20 in segment 47. --%>
        <dxwgv:ASPxGridView ID="gridasset" runat="server" KeyFieldName="AssetMap_ID" AutoGenerateColumns="False"
            OnCustomCallback="gridasset_CustomCallback" OnRowDeleting="gridasset_RowDeleting" OnHtmlRowCreated="gridasset_HtmlRowCreated">
            <SettingsBehavior ConfirmDelete="true" />
            <Columns>
                <dxwgv:GridViewDataTextColumn FieldName="Assetname" Caption="Asset" />
                <dxwgv:GridViewDataTextColumn FieldName="exchangeid" Caption="Exchange" />
                <dxwgv:GridViewDataTextColumn FieldName="Astcode" Caption="Asset Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_ID" Caption="ID" />
                <dxwgv:GridViewDataTextColumn FieldName="Tradlotuom" Caption="Trading Lot" />
                <dxwgv:GridViewDataTextColumn FieldName="Qlotuom" Caption="Quote Lot" />
                <dxwgv:GridViewDataTextColumn FieldName="Qcurrency" Caption="Quote Currency" />
                <dxwgv:GridViewDataTextColumn FieldName="Brokername" Caption="Broker" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_RTSCode" Caption="RTS Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_XCode" Caption="X Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_AarnaCode" Caption="Aarna Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_BerkCode" Caption="Berk Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_PhillipCode" Caption="Phillip Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_DGCXCode" Caption="DGCX Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_OrientCode" Caption="Orient Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_BPICode" Caption="BPI Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_EDFCode" Caption="EDF Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_NseFOCode" Caption="NSE FO Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_NseCDCode" Caption="NSE CD Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_MCXCode" Caption="MCX Code" />
                <dxwgv:GridViewDataTextColumn FieldName="AssetMap_KGICode" Caption="KGI Code" />
                <dxwgv:GridViewDataTextColumn FieldName="change" Caption="Modify" />
                <dxwgv:GridViewCommandColumn><DeleteButton Visible="true" /></dxwgv:GridViewCommandColumn>
            </Columns>
        </dxwgv:ASPxGridView>
        <dxwgve:ASPxGridViewExporter ID="exporter" runat="server" GridViewID="gridasset" />
    </form>
</body>
</html>
