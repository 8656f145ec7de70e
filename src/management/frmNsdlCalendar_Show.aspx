<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmNsdlCalendar_Show.aspx.cs" Inherits="management_frmNsdlCalendar_Show" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>NSDL Calendar</title>
    <script type="text/javascript" src="/js/common.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <h3>NSDL Calendar</h3>
        <a href="javascript:gridProduct.PerformCallback('s');">Show Filter</a> |
        <a href="javascript:gridProduct.PerformCallback('All');">All Records</a>
        <dxwgv:ASPxGridView ID="gridProduct" runat="server" DataSourceID="NsdlCalendarDataSource" KeyFieldName="NsdlCalendar_ID"
            AutoGenerateColumns="False" OnCustomCallback="gridProduct_CustomCallback">
            <Columns>
                <dxwgv:GridViewDataDateColumn FieldName="NsdlCalendar_Date" Caption="Date" />
                <dxwgv:GridViewDataTextColumn FieldName="NsdlCalendar_DayType" Caption="Day Type" />
                <dxwgv:GridViewDataTextColumn FieldName="NsdlCalendar_Description" Caption="Description" />
            </Columns>
        </dxwgv:ASPxGridView>
        <asp:SqlDataSource ID="NsdlCalendarDataSource" runat="server" ConnectionString="<%$ AppSettings:DBConnectionDefault %>"
            SelectCommand="select NsdlCalendar_ID, NsdlCalendar_Date, NsdlCalendar_DayType, NsdlCalendar_Description from Master_NsdlCalendar order by NsdlCalendar_Date" />
    </form>
</body>
</html>
