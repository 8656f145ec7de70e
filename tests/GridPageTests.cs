/*
 * Tests several grid pages through a Browser: close-out trade generation per cycle, calendar
 * filtering, POA tabs, the lodging grid and the settlement fee list with its exports and
 * callbacks. The last two tests check rules of the data layer through the pages that use it. Each
 * test inserts its own rows and deletes them in finally, keyed on the ids it got back or on
 * distinct test values, so a failed assertion still leaves the tables as before.
 */
using System.Collections.Generic;
using System.Net;
using Xunit;

// Close-out trades, NSDL calendar, POA detail tabs, lodging, settlement fees; and the data layer's own rules.
[Collection("stack")]
public class GridPageTests
{
    /// <summary>
    /// A where-clause prefix for the company and financial year that ends at the cycle id, which
    /// each query appends.
    /// </summary>
    const string Co = "arbtrades_companyid='COR0000001' and arbtrades_finyear='2026-2027' and arbtrades_cycleid=";

    [Fact]
    public void CloseOutGeneratesAndDeletesPerCycle()
    {
        // Each insert returns the new cycle id, used to tie trades to cycles and to clean up.
        var open = Db.Scalar("insert into master_arbcycle (arbcycle_companyid, arbcycle_finyear, arbcycle_startdate, arbcycle_enddate) values ('COR0000001', '2026-2027', '2027-01-01', '2027-01-31') returning arbcycle_id").ToString();
        var flat = Db.Scalar("insert into master_arbcycle (arbcycle_companyid, arbcycle_finyear, arbcycle_startdate, arbcycle_enddate) values ('COR0000001', '2026-2027', '2027-02-01', '2027-02-28') returning arbcycle_id").ToString();
        // A cycle in the previous financial year, which the page must leave out of its list.
        var other = Db.Scalar("insert into master_arbcycle (arbcycle_companyid, arbcycle_finyear, arbcycle_startdate, arbcycle_enddate) values ('COR0000001', '2025-2026', '2025-05-01', '2025-05-31') returning arbcycle_id").ToString();
        try
        {
            // The open cycle buys 10 and sells 4, leaving a net long of 6; the flat cycle buys 5
            // and sells 5, leaving nothing open.
            Db.Exec("insert into trans_arbtrades (arbtrades_companyid, arbtrades_finyear, arbtrades_cycleid, arbtrades_segment, arbtrades_productid, arbtrades_tradedate, arbtrades_buysell, arbtrades_quantity, arbtrades_price) values "
                + $"('COR0000001','2026-2027',{open},20,1,'2027-01-05','B',10,100), ('COR0000001','2026-2027',{open},20,1,'2027-01-06','S',4,105), "
                + $"('COR0000001','2026-2027',{flat},20,1,'2027-02-05','B',5,100), ('COR0000001','2026-2027',{flat},20,1,'2027-02-06','S',5,101)");
            var browser = new Browser();
            var page = browser.Get("management/GenerateCloseOutTradesCom.aspx");
            Assert.True(page.Has("01 Jan 2027 To 31 Jan 2027") && page.Has("01 Feb 2027 To 28 Feb 2027") && !page.Has("01 May 2025"), page.Html);

            // Posts the Go button with the chosen cycle and action, where "1" generates and "2"
            // deletes, always from the first page.
            Page Go(string cycle, string action) => browser.Click(page, "btnGenerate", "Go", new Dictionary<string, string> { ["DdlCycle"] = cycle, ["dllGenerate"] = action });
            Assert.True(Go(open, "1").Has("fnAlert('Close-out trades generated: 1')"));
            // The close-out sells the net 6 at 105.0000, the price of that cycle's sell trade.
            Assert.Equal("S 6.0000 105.0000", Db.Scalar($"select arbtrades_buysell || ' ' || arbtrades_quantity || ' ' || arbtrades_price from trans_arbtrades where {Co}{open} and arbtrades_closeout='Y'"));
            // The flat cycle has no net position, so nothing is generated.
            Assert.True(Go(flat, "1").Has("fnAlert('No open position to close out')"));
            Assert.True(Go(open, "2").Has("fnAlert('Close-out trades deleted: 1')"));
            Assert.Equal(0L, Db.Scalar($"select count(*) from trans_arbtrades where {Co}{open} and arbtrades_closeout='Y'"));
            // A second delete finds no close-out trades left.
            Assert.True(Go(open, "2").Has("fnAlert('No close-out trades to delete')"));
        }
        finally
        {
            // Removes the trades of both cycles and all three cycles, including the one in the
            // other year.
            Db.Exec($"delete from trans_arbtrades where arbtrades_cycleid in ({open},{flat}); delete from master_arbcycle where arbcycle_id in ({open},{flat},{other})");
        }
    }

    [Fact]
    public void NsdlCalendarFilterRowNarrowsAndAllClears()
    {
        // The descriptions start with "Test ", which the cleanup below matches on.
        Db.Exec("insert into master_nsdlcalendar (nsdlcalendar_date, nsdlcalendar_daytype, nsdlcalendar_description) values ('2027-01-26', 'Holiday', 'Test Republic Day'), ('2027-03-05', 'Holiday', 'Test Holi')");
        try
        {
            var browser = new Browser();
            var page = browser.Get("management/frmNsdlCalendar_Show.aspx");
            // On first load both rows appear and the filter row is hidden.
            Assert.True(page.Has("Test Republic Day") && page.Has("Test Holi") && !page.Has("class=\"dxgvFilterRow"), page.Html);
            // The CB:s callback shows the filter row.
            var shown = browser.PostBack(page, "gridProduct", "CB:s");
            Assert.True(shown.Has("class=\"dxgvFilterRow"));
            // Filtering column F2 by "Test Rep" keeps only the matching row.
            var filtered = browser.PostBack(shown, "gridProduct", "FLT:", new Dictionary<string, string> { ["gridProduct$F2"] = "Test Rep" });
            Assert.True(filtered.Has("Test Republic Day") && !filtered.Has("Test Holi"));
            // CB:All clears the filter, so both rows return.
            var all = browser.PostBack(filtered, "gridProduct", "CB:All");
            Assert.True(all.Has("Test Republic Day") && all.Has("Test Holi"));
        }
        finally { Db.Exec("delete from master_nsdlcalendar where nsdlcalendar_description like 'Test %'"); }
    }

    [Fact]
    public void PoaDetailShowsClientTabsAndAddHidesTheOthers()
    {
        var browser = new Browser();
        var page = browser.Get("management/OfflineClient_POADetail.aspx");
        // A normal load renders the general and signature tabs and the POA grid.
        Assert.True(page.Has("data-name=\"General\"") && page.Has("data-name=\"Signature\"") && page.Has("id=\"POADetailGrid\""), page.Html);
        var add = browser.Get("management/OfflineClient_POADetail.aspx?id=ADD");
        // In ADD mode only the POA detail tab is rendered.
        Assert.True(add.Has("data-name=\"POADetail\"") && !add.Has("data-name=\"General\"") && !add.Has("data-name=\"Signature\""), add.Html);
    }

    [Fact]
    public void SfoodingOpensWithLodgingGrid()
    {
        Db.Exec("insert into trans_lodging (lodging_date, lodging_place, lodging_hotel, lodging_amount) values ('2026-05-04', 'Pune', 'Test Hotel', 2500)");
        try
        {
            var page = new Browser().Get("management/sales/Sfooding.aspx");
            // The page opens with the lodging grid already holding the inserted row.
            Assert.True(page.Has("id=\"gridLodging\"") && page.Has("Test Hotel"), page.Html);
        }
        finally { Db.Exec("delete from trans_lodging where lodging_hotel = 'Test Hotel'"); }
    }

    [Fact]
    public void SettlementFeeListsLocksClosedRowsExportsAndRefreshes()
    {
        const string Fee = "insert into config_settlementfee (settlementfee_companyid, settlementfee_segmentid, settlementfee_rate, settlementfee_datefrom, settlementfee_dateto) values ";
        // One open row with no end date and one closed row with an end date, both for segment 1.
        Db.Exec(Fee + "('COR0000001', 1, 0.0555, '2026-04-01', null), ('COR0000001', 1, 0.0444, '2025-04-01', '2026-03-31')");
        try
        {
            var browser = new Browser();
            var page = browser.Get("management/SettlementFee.aspx");
            // Splits the page on "<tr" and returns the part whose cell holds exactly this rate, or
            // null if none does.
            string Row(Page p, string rate) => System.Array.Find(p.Html.Split("<tr"), r => r.Contains("<td>" + rate + "</td>"));
            // The open row has a delete action.
            Assert.Contains("DeleteRow(", Row(page, "0.0555"));
            // The closed row is rendered disabled.
            Assert.Contains("disabled=\"disabled\"", Row(page, "0.0444"));

            foreach (var (value, ext) in new[] { ("1", "pdf"), ("2", "xls"), ("3", "rtf"), ("4", "csv") })
            {
                // Copies every page field and sets the export list as the postback target with the
                // chosen format.
                var fields = new Dictionary<string, string>(page.Fields) { ["__EVENTTARGET"] = "cmbExport", ["__EVENTARGUMENT"] = "", ["cmbExport"] = value };
                // Raw gives the bare response, so its headers and bytes can be read.
                var res = browser.Raw("management/SettlementFee.aspx", new System.Net.Http.FormUrlEncodedContent(fields));
                var bytes = res.Content.ReadAsByteArrayAsync().Result;
                // Latin1 maps each byte to one character, so text checks work even on binary
                // output.
                var text = System.Text.Encoding.Latin1.GetString(bytes);
                Assert.EndsWith("." + ext, res.Content.Headers.ContentDisposition.FileName.Trim('"'));
                // A PDF must start with %PDF, an XLS must start with two fixed bytes and hold the
                // segment name, and the other formats must hold both rates.
                Assert.True(ext == "pdf" ? text.StartsWith("%PDF") : ext == "xls" ? bytes[0] == 0xD0 && bytes[1] == 0xCF && text.Contains("NSE_CM")
                    : text.Contains("0.0555") && text.Contains("0.0444"), ext);
            }

            // the export list has no choice yet (as in a browser), then the grid's callback shows a new row
            Db.Exec(Fee + "('COR0000001', 1, 0.0333, '2026-04-01', null)");
            // Row returns null when no row has the rate, so NotNull proves the callback read the
            // new row from the database.
            Assert.NotNull(Row(browser.PostBack(page, "ServiceTaxGrid", "CB:", new Dictionary<string, string> { ["cmbExport"] = null }), "0.0333"));

            // an expired session gets the sign-off script, not an error
            var signedOut = new Browser("");
            var expired = signedOut.Get("management/SettlementFee.aspx");
            // An expired session gets status OK and the sign-off script.
            Assert.True(expired.Status == HttpStatusCode.OK && expired.Has("SignOff();"), expired.Html);
            // The grid callback and the export post also answer OK when no one is signed in.
            Assert.Equal(HttpStatusCode.OK, signedOut.PostBack(expired, "ServiceTaxGrid", "CB:").Status);
            Assert.Equal(HttpStatusCode.OK, signedOut.PostBack(expired, "cmbExport", "", new Dictionary<string, string> { ["cmbExport"] = "4" }).Status);
        }
        finally { Db.Exec("delete from config_settlementfee where settlementfee_rate in (0.0555, 0.0444, 0.0333)"); }
    }

    // Data layer: GetFieldValue gives "n" when no row matches (SettlementFee then keeps segment "0"),
    // and a database error reaches the page as SqlException with the database's message.
    [Fact]
    public void DataLayerNoRowGivesNAndErrorsAreSqlExceptions()
    {
        // A fee row under segment "0", which is the segment that SettlementFee keeps when the
        // lookup returns "n".
        Db.Exec("insert into config_settlementfee (settlementfee_companyid, settlementfee_segmentid, settlementfee_rate, settlementfee_datefrom) values ('COR0000001', 0, 0.0777, '2026-04-01')");
        try
        {
            // segment 20 (MCX-COMM) is not one of the company's exchange segments
            var page = new Browser("userid=1&LastCompany=COR0000001&LastFinYear=2026-2027&usersegid=20&userlastsegment=20").Get("management/SettlementFee.aspx");
            // The page loads and lists the segment 0 row, so a missing segment does not cause an
            // error.
            Assert.True(page.Status == HttpStatusCode.OK && page.Has("0.0777"), page.Html);
        }
        finally { Db.Exec("delete from config_settlementfee where settlementfee_segmentid = 0"); }

        // A segment that is not a number makes the database query fail.
        var error = new Browser("userid=1&LastCompany=COR0000001&LastFinYear=2026-2027&usersegid=1&userlastsegment=x").Get("management/SettlementFee.aspx");
        // The failure reaches the client as a 500 page.
        Assert.Equal(HttpStatusCode.InternalServerError, error.Status);
        // The page shows the exception type and the database's own message text.
        Assert.True(error.Has("System.Data.SqlClient.SqlException") && error.Has("invalid input syntax for type integer"), error.Html);
    }

    // SelectProcedureArr skips null names: LiborRateEntry passes three trailing nulls to its procedure.
    [Fact]
    public void SelectProcedureArrSkipsNullNames()
    {
        // The page only loads if the three trailing null names are skipped, and it must then
        // render its GridFXMR grid.
        var page = new Browser().Get("management/LiborRateEntry.aspx");
        Assert.True(page.Status == HttpStatusCode.OK && page.Has("GridFXMR"), page.Html);
    }
}
