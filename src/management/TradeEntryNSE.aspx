<%@ Page Language="C#" AutoEventWireup="true" CodeFile="TradeEntryNSE.aspx.cs" Inherits="management_tradeentryNSE" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Trade Entry</title>
    <script type="text/javascript" src="/js/common.js"></script>
    <script type="text/javascript">
        function Page_Load() { }
        function SpanShow(settNo) { document.getElementById('spanSettNo').innerHTML = settNo; }
        function display(v) { }
        function popup(query) {
            window.open('Frm_TradeEntryNSEpopup.aspx?' + query + '&date=' + encodeURIComponent(dtFor.GetText()), 'TradeEntry', 'width=700,height=400');
        }
        function OnAddButtonClick() { popup('type=Add'); }
        function OnAddButtonClickMOREINFO(id) { popup('type=Edit&id=' + encodeURIComponent(id)); }
    </script>
    <script runat="server">
        // Mono's GridView reads the argument of its own Edit and Delete commands as a row index and fails
        // on a trade id, so the links send EditTrade/DeleteTrade and the page's handler gets Edit/Delete.
        protected void grdtradeentry_Command(object sender, GridViewCommandEventArgs e)
        {
            grdtradeentry_RowCommand(sender, new GridViewCommandEventArgs(e.CommandSource,
                new CommandEventArgs(e.CommandName.Replace("Trade", ""), e.CommandArgument)));
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h3>Trade Entry - Sett No. <span id="spanSettNo"><%= Session["LastSettNo"] %></span></h3>
        <table cellpadding="3">
            <tr><td>Date</td><td><dxe:ASPxDateEdit ID="dtFor" runat="server" ClientInstanceName="dtFor" /></td>
                <td><asp:Button ID="btn_Show" runat="server" Text="Show" OnClick="btn_Show_Click" />
                    <input type="button" value="Add Trade" onclick="OnAddButtonClick()" />
                    <asp:Button ID="btnexcelopen" runat="server" Text="Export To Excel" OnClick="btnexcelopen_Click" /></td></tr>
        </table>
        <asp:GridView ID="grdtradeentry" runat="server" AutoGenerateColumns="false" OnRowCommand="grdtradeentry_Command">
            <Columns>
                <asp:BoundField DataField="Name" HeaderText="Client" />
                <asp:BoundField DataField="instrument" HeaderText="Instrument" />
                <asp:BoundField DataField="flag" HeaderText="Buy/Sell" />
                <asp:BoundField DataField="UnitPriceQuantity" HeaderText="Quantity" />
                <asp:BoundField DataField="UnitPrice" HeaderText="Market Rate" />
                <asp:TemplateField>
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkEdit" runat="server" CommandName="EditTrade" CommandArgument='<%# Eval("ExchangeTrades_Id") %>' Text="Edit" />
                        <asp:LinkButton ID="lnkDelete" runat="server" CommandName="DeleteTrade" CommandArgument='<%# Eval("ExchangeTrades_Id") %>' Text="Delete"
                            OnClientClick="return confirm('Delete this trade?');" />
                    </ItemTemplate>
                </asp:TemplateField>
            </Columns>
        </asp:GridView>
    </form>
</body>
</html>
