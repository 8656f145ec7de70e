<%@ Page Language="C#" AutoEventWireup="true" CodeFile="Sfooding.aspx.cs" Inherits="management_sales_Sfooding" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Lodging</title>
    <script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>Lodging</h3>
        <dxwgv:ASPxGridView ID="gridLodging" runat="server" DataSourceID="LodgingDataSource" KeyFieldName="Lodging_ID"
            AutoGenerateColumns="False" OnInitNewRow="gridLodging_InitNewRow">
            <Columns>
                <dxwgv:GridViewCommandColumn><NewButton Visible="true" /></dxwgv:GridViewCommandColumn>
                <dxwgv:GridViewDataDateColumn FieldName="Lodging_Date" Caption="Date" />
                <dxwgv:GridViewDataTextColumn FieldName="Lodging_Place" Caption="Place" />
                <dxwgv:GridViewDataTextColumn FieldName="Lodging_Hotel" Caption="Hotel" />
                <dxwgv:GridViewDataTextColumn FieldName="Lodging_Amount" Caption="Amount" />
            </Columns>
        </dxwgv:ASPxGridView>
        <asp:SqlDataSource ID="LodgingDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select Lodging_ID, Lodging_Date, Lodging_Place, Lodging_Hotel, Lodging_Amount from Trans_Lodging order by Lodging_Date"
            InsertCommand="insert into Trans_Lodging (Lodging_Date, Lodging_Place, Lodging_Hotel, Lodging_Amount) values (@Lodging_Date, @Lodging_Place, @Lodging_Hotel, @Lodging_Amount)" />
    </form>
</body>
</html>
