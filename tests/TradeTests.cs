/*
 * Each test instance seeds two contacts and one product keyed by its own number Seg. It then
 * drives the trade pages through a Browser signed in with Seg as user segment, and checks with Db
 * the rows they write. Entered inserts trades directly into the entry table, Links pulls grid
 * postback targets out of the html, and Callback posts a client callback to a page. Most tests
 * also repeat requests from a browser with an empty sign-in and expect SignOff() in reply.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// Trades: entry list and popup, trade processing, expiry trade generation. Each test signs in with
// its own user segment so that its trades are apart from everyone else's.
[Collection("stack")]
public class TradeTests
{
    /// <summary>
    /// Starts at a random value from 100000 to 899999, so reruns against the same database don't
    /// reuse earlier numbers. xUnit builds one instance per test, and Interlocked.Increment gives
    /// each instance its own number even when tests run at once.
    /// </summary>
    static int seg = new Random().Next(100000, 900000);
    readonly int Seg = System.Threading.Interlocked.Increment(ref seg);
    readonly string A, B;
    readonly long Product;

    public TradeTests()
    {
        // For Seg 123456 this gives "TA123456" and "TB123456", with UCCs "UTA123456" and
        // "UTB123456" and product short name "S123456"; the "TA"/"TB" prefixes are what the
        // string_agg check below reads back.
        A = "TA" + Seg; B = "TB" + Seg;
        Db.Exec($"insert into tbl_master_contact (cnt_internalid, cnt_firstname, cnt_lastname, cnt_ucc, cnt_branchid) values ('{A}', 'Ann', 'Lee', 'U{A}', 1), ('{B}', 'Bob', 'Ray', 'U{B}', 1)");
        Product = Convert.ToInt64(Db.Scalar($"insert into master_products (products_name, products_shortname, products_exchangesegmentid) values ('Scrip {Seg}', 'S{Seg}', 1) returning products_id"));
    }

    /// <summary>
    /// A userSegment of 0 means this test's own Seg; the futures and options test passes exchange
    /// segment "2".
    /// </summary>
    Browser SignIn(string exchangeSegment = "1", int userSegment = 0) =>
        new Browser($"userid=1&LastCompany=COR0000001&LastFinYear=2026-2027&usersegid={(userSegment == 0 ? Seg : userSegment)}&userlastsegment=1&ExchangeSegmentID={exchangeSegment}&LastSettNo=2026001N&userbranchHierarchy=1&KeyVal=1");

    /// <summary>
    /// Pairs alternate keys and values: F("a", "1", "b", "2") gives {a: "1", b: "2"}; an odd count
    /// throws, since kv[i + 1] is then out of range.
    /// </summary>
    static Dictionary<string, string> F(params string[] kv)
    {
        var d = new Dictionary<string, string>();
        for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
        return d;
    }

    // An entered trade as TradesEntry stores it (date 14-12-2026, the session's settlement).
    long Entered(string client, string buySell, string qty, string rate, string ucc = null) =>
        Convert.ToInt64(Db.Scalar($@"insert into trans_exchangetrades (exchangetrades_companyid, exchangetrades_segment, exchangetrades_branchid,
            exchangetrades_tradedate, exchangetrades_transactiontype, exchangetrades_ucc, exchangetrades_customerid, exchangetrades_buysell,
            exchangetrades_securitysymbol, exchangetrades_securityseries, exchangetrades_productseriesid, exchangetrades_unitpricequantity,
            exchangetrades_unitprice, exchangetrades_settlementnumber, exchangetrades_settlementtype)
            values ('COR0000001', {Seg}, 1, '2026-12-14', 'ENTRD', '{ucc ?? "U" + client}', {(client == null ? "null" : "'" + client + "'")}, '{buySell}',
            'S{Seg}', 'EQ', {Product}, {qty}, {rate}, '2026001', 'N') returning exchangetrades_id"));

    // The postback targets of the grid's links of one kind (lnkEdit, lnkDelete), in row order.
    static List<string> Links(Page page, string link)
    {
        var list = new List<string>();
        // The html is decoded first because the quotes inside href attributes are entity-encoded;
        // each match captures a whole target ending in "$lnkEdit" or similar, in document order.
        foreach (Match m in Regex.Matches(WebUtility.HtmlDecode(page.Html), @"__doPostBack\('([^']*\$" + link + @")'"))
            list.Add(m.Groups[1].Value);
        return list;
    }

    /// <summary>
    /// Posts the page's fields plus __CALLBACKID and __CALLBACKPARAM, the values ASP.NET's client
    /// callback script sends; the callback result comes back in the body, checked by substring.
    /// </summary>
    static Page Callback(Browser b, Page page, string arg) => b.Post(page, F("__CALLBACKID", "__Page", "__CALLBACKPARAM", arg));

    [Fact]
    public void PopupAddsAndEditsTrades()
    {
        var b = SignIn();
        var add = b.Get("management/Frm_TradeEntryNSEpopup.aspx?type=Add&date=14-12-2026");
        // Saving the untouched form answers closepopup('3'), while the filled save below answers
        // closepopup('1').
        Assert.True(b.Click(add, "btnshow", "Save").Has("closepopup('3')"));

        // Every Click posts from the same blank add page, because Post copies its fields.
        var saved = b.Click(add, "btnshow", "Save", F("cmbSoldTo", "Exchange", "txtbuy", "Ann", "txtbuy_hidden", A,
            "txtInstrument_hidden", Product.ToString(), "txtqty", "1000", "txtrate", "1500.5"));
        Assert.True(saved.Has("closepopup('1')"));
        // Has both buyer and seller, so it stores two rows linked as counterparties; this is what
        // the two checks below count.
        b.Click(add, "btnshow", "Save", F("txtbuy_hidden", A, "txtsell_hidden", B, "txtbuy", "Ann", "txtsell", "Bob",
            "txtInstrument_hidden", Product.ToString(), "txtqty", "5", "txtrate", "10", "ddlremarks", "1"));
        string mine = $"from trans_exchangetrades where exchangetrades_segment = {Seg} and exchangetrades_transactiontype = 'ENTRD'";
        // Expected "TAB,TAB,TBS": the first save gives one buy for A, the second gives a buy for A
        // and a sell for B, each shown as the client's first two letters plus B or S.
        Assert.Equal("TAB,TAB,TBS", Db.Scalar($"select string_agg(left(exchangetrades_customerid, 2) || exchangetrades_buysell, ',' order by exchangetrades_id) {mine}"));
        Assert.Equal(2L, Db.Scalar($"select count(*) {mine} and exchangetrades_counterpartyid is not null and exchangetrades_remarks = '0BRKG'"));

        // The lowest id is the first save's trade, the one with quantity 1000.
        long id = Convert.ToInt64(Db.Scalar($"select min(exchangetrades_id) {mine}"));
        var edit = b.Get($"management/Frm_TradeEntryNSEpopup.aspx?type=Edit&id={id}&date=14-12-2026");
        Assert.Equal("1000.0000", edit.Fields["txtqty"]);
        Assert.True(edit.Has("PageLoad_Edit('2')"));
        // The update is read back as numeric 2000.0000, which equals the decimal 2000m.
        Assert.True(b.Click(edit, "btnUpdate", "Update", F("txtqty", "2000", "txtrate", "1499")).Has("closepopup('2')"));
        Assert.Equal(2000m, Db.Scalar($"select exchangetrades_unitpricequantity {mine} and exchangetrades_id = {id}"));

        // Session expired: the popup in edit mode signs off instead of failing on the missing values.
        var gone = new Browser("");
        var expired = gone.Get($"management/Frm_TradeEntryNSEpopup.aspx?type=Edit&id={id}&date=14-12-2026");
        Assert.True(expired.Status == HttpStatusCode.OK && expired.Has("SignOff()"));
        Assert.True(gone.Click(edit, "btnUpdate", "Update").Has("SignOff()") && gone.Click(add, "btnshow", "Save", F("cmbSoldTo", "Exchange", "txtbuy", "Ann")).Has("SignOff()"));
    }

    [Fact]
    public void TradeEntryListsEditsDeletesAndExports()
    {
        // Both trades share the session's date and settlement, so both appear in the grid, first
        // then second.
        long first = Entered(A, "B", "1000", "1500.5"), second = Entered(B, "S", "1000", "1500.5");
        var b = SignIn();
        var page = b.Get("management/TradeEntryNSE.aspx");
        Assert.Equal("14-12-2026", page.Fields["dtFor"]);
        // Amounts are shown with thousands separators and two decimals: 1500.5 becomes "1,500.50".
        Assert.True(page.Has("1,000") && page.Has("1,500.50") && page.Has("Ann Lee"));

        Assert.True(b.PostBack(page, Links(page, "lnkEdit")[0]).Has($"OnAddButtonClickMOREINFO('{first}')"));
        var excel = b.Click(page, "btnexcelopen", "Export To Excel");
        // The export must be the report alone, without a page wrapped around it.
        Assert.True(excel.Has("Trade Entry For Sett No. 2026001N") && excel.Has("End Of Report") && !excel.Has("<html"));

        // A processed trade: it cannot be edited, and not deleted once its contract note exists.
        long cust = Convert.ToInt64(Db.Scalar($"insert into trans_customertrades (customertrades_companyid, customertrades_exchangesegment, customertrades_branchid, customertrades_tradedate, customertrades_contractnotenumber) values ('COR0000001', {Seg}, 1, '2026-12-14', 'CN1') returning customertrades_id"));
        Db.Exec($"update trans_exchangetrades set exchangetrades_custtransactionid = {cust} where exchangetrades_id = {second}");
        Assert.True(b.PostBack(page, Links(page, "lnkEdit")[1]).Has("Trade Already Processed"));
        Assert.True(b.PostBack(page, Links(page, "lnkDelete")[1]).Has("Contract No. Already Generated"));
        Assert.Equal(1L, Db.Scalar($"select count(*) from trans_exchangetrades where exchangetrades_id = {second}"));

        var gone = new Browser("");
        Assert.True(gone.Get("management/TradeEntryNSE.aspx").Has("SignOff()") && gone.PostBack(page, Links(page, "lnkDelete")[0]).Has("SignOff()"));
        // The date box changed without Show: nothing matches, so no success is reported.
        Assert.False(b.PostBack(page, Links(page, "lnkDelete")[0], "", F("dtFor", "13-12-2026")).Has("Deleted Successfully"));
        var deleted = b.PostBack(page, Links(page, "lnkDelete")[0]);
        Assert.True(deleted.Has("Deleted Successfully"));
        Assert.Equal(0L, Db.Scalar($"select count(*) from trans_exchangetrades where exchangetrades_id = {first}"));
        // After the delete, only second's row is left in the grid.
        Assert.Single(Links(deleted, "lnkDelete"));

        // Two clients' trade with only one side processed: its delete takes both sides.
        long other = Entered(A, "B", "1000", "1500.5");
        // Links second and other to each other: each row's counterparty becomes second + other
        // minus its own id, so ids 10 and 12 get 12 and 10. Clearing the contract note then lets
        // the processed trade be deleted.
        Db.Exec($"update trans_exchangetrades set exchangetrades_counterpartyid = {second} + {other} - exchangetrades_id where exchangetrades_id in ({second}, {other}); update trans_customertrades set customertrades_contractnotenumber = null where customertrades_id = {cust}");
        // The grid on deleted still lists only second, so index 0 is second's row.
        Assert.True(b.PostBack(deleted, Links(deleted, "lnkDelete")[0]).Has("Deleted Successfully"));
        Assert.Equal(0L, Db.Scalar($"select count(*) from trans_exchangetrades where exchangetrades_id in ({second}, {other})"));

        // A session with another user segment sees none of this test's trades.
        Assert.Empty(Links(SignIn("1", Seg + 500000).Get("management/TradeEntryNSE.aspx"), "lnkDelete"));
    }

    [Fact]
    public void ProcessingBooksCustomerTradesAndListsMissingClients()
    {
        // The second trade has no customer and the UCC "Z" + Seg, which no contact carries, so
        // processing cannot place it.
        long entered = Entered(A, "B", "100", "10");
        Entered(null, "S", "5", "10", "Z" + Seg);
        var b = SignIn();
        var page = b.Get("management/Trade_Processingiframe.aspx");
        var gone = new Browser("");
        Assert.True(gone.Get("management/Trade_Processingiframe.aspx").Has("SignOff()") && gone.Click(page, "btngenerate", "Go").Has("SignOff()"));
        Assert.Equal("14-12-2026", page.Fields["dtfor"]);
        var done = b.Click(page, "btngenerate", "Go");
        Assert.True(done.Has("ALERTSTATUS(1,1)"));
        // Counts customer trades linked to the known client's entered trade; the processing run
        // should give exactly one.
        string booked = $"select count(*) from trans_customertrades c join trans_exchangetrades e on e.exchangetrades_custtransactionid = c.customertrades_id where e.exchangetrades_id = {entered}";
        Assert.Equal(1L, Db.Scalar(booked));
        // The missing-clients report lists the unplaced UCC.
        Assert.True(b.Click(done, "btnhtmlcreate", "x").Has("Z" + Seg));

        // Delete and process again: refused (code 16) while a contract note exists, redone without.
        Db.Exec($"update trans_customertrades set customertrades_contractnotenumber = 'CN' where customertrades_exchangesegment = {Seg}");
        Assert.True(b.Click(page, "btngenerate", "Go", F("ddlaction", "1")).Has("ALERTSTATUS('16','0')"));
        Db.Exec($"update trans_customertrades set customertrades_contractnotenumber = null where customertrades_exchangesegment = {Seg}");
        Assert.True(b.Click(page, "btngenerate", "Go", F("ddlaction", "1")).Has("ALERTSTATUS(1,1)"));
        // After the redo there is still one booking, and only one customer trade for this segment,
        // so the earlier one was removed and not duplicated.
        Assert.Equal(1L, Db.Scalar(booked));
        Assert.Equal(1L, Db.Scalar($"select count(*) from trans_customertrades where customertrades_exchangesegment = {Seg}"));

        var period = b.Click(page, "btngenerate", "Go", F("ddldate", "1", "dtfrom", "13-12-2026", "dtto", "14-12-2026"));
        Assert.True(period.Has("CallPeriod()"));
        // btnPeriod reports per date: 13/12 has no trades and is reported processed, while 14/12
        // still has the unplaced client.
        var status = b.Click(period, "btnPeriod", "x");
        Assert.True(b.Click(period, "btnhtmlcreate", "x").Has("Z" + Seg));
        Assert.True(status.Has("Trade Processed Successfully For Date : 13/12/2026") && status.Has("Certain Clients Could Not Be Found For Date : 14/12/2026"));

        // Each comma-separated item is cut at '-' and its head quoted: "C01-Ann;5,C02-Bob;7" gives
        // "'C01','C02'"; for scrips the cut is at ';', giving "12,15".
        Assert.True(Callback(b, page, "Clients~C01-Ann;5,C02-Bob;7").Has("Clients~'C01','C02'"));
        Assert.True(Callback(b, page, "ScripsExchange~12;INFY,15;TCS").Has("ScripsExchange~12,15"));

        // An unknown product beside the unknown client: both are listed (two rows, not "already processed").
        Db.Exec($"update trans_exchangetrades set exchangetrades_productseriesid = -1, exchangetrades_securitysymbol = 'Q{Seg}' where exchangetrades_id = {Entered(A, "B", "1", "10")}");
        var both = b.Click(page, "btngenerate", "Go");
        // The page html is the failure message, to show which status came back.
        Assert.True(both.Has("ALERTSTATUS(12,2)"), both.Html);
        var missing = b.Click(both, "btnhtmlcreate", "x");
        Assert.True(missing.Has("Z" + Seg) && missing.Has("Q" + Seg));
    }

    [Fact]
    public void ExpiryTradesForFuturesAndOptions()
    {
        string trade = "insert into trans_customertrades (customertrades_companyid, customertrades_exchangesegment, customertrades_tradedate, customertrades_customerid, customertrades_buysell, customertrades_productseriesid, customertrades_securitysymbol, customertrades_securityseries, customertrades_securityexpiry, customertrades_securitystrikeprice, customertrades_unitpricequantity, customertrades_unitprice) values ";
        // A buys 50 futures at 100, and B buys 75 calls with strike 25000 at 10; both expire
        // 31-12-2026.
        Db.Exec(trade + $"('COR0000001', {Seg}, '2026-12-01', '{A}', 'B', {Product}, 'S{Seg}', 'FUT', '2026-12-31', 0, 50, 100), ('COR0000001', {Seg}, '2026-12-01', '{B}', 'B', {Product}, 'S{Seg}', 'CE', '2026-12-31', 25000, 75, 10)");
        var b = SignIn("2");
        var page = b.Get("management/expirytradegenerationFo.aspx");
        var fut = F("DtFor", "31-12-2026");
        // Without closing rates for the date, generation is refused.
        Assert.True(b.Click(page, "BtnGenerate", "Generate", fut).Has("RecordDisplay('Rates For This Date Does Not Exists !')"));
        // Closing rates for that date: the future closes at 120 and the call at 30.
        Db.Exec($"insert into trans_closingrates (closingrates_exchange, closingrates_date, closingrates_symbol, closingrates_instrument, closingrates_expiry, closingrates_strike, closingrates_optiontype, closingrates_productid, closingrates_close) values ('NSE', '2026-12-31', 'S{Seg}', 'FUT', '2026-12-31', 0, '', {Product}, 120), ('NSE', '2026-12-31', 'S{Seg}', 'OPT', '2026-12-31', 25000, 'CE', {Product}, 30)");
        Assert.True(b.Click(page, "BtnGenerate", "Generate", fut).Has("RecordDisplay('Generate Successfully !')"));
        // The expiry row for A sells the 50 bought, priced at the closing rate 120.
        Assert.Equal("S 50.0000 120.0000", Db.Scalar($"select customertrades_buysell || ' ' || customertrades_unitpricequantity || ' ' || customertrades_unitprice from trans_customertrades where customertrades_exchangesegment = {Seg} and customertrades_transactiontype = 'EXPIR'"));
        // Running again finds nothing left to generate, and the delete removes the expiry rows
        // before the options run.
        Assert.True(b.Click(page, "BtnGenerate", "Generate", fut).Has("RecordDisplay('No Record Found !')"));
        Assert.True(b.Click(page, "BtnDelete", "Delete", fut).Has("RecordDisplay('Delete Successfully !')"));

        var opt = F("DtFor", "31-12-2026", "DdlInstrumentType", "Options");
        // For options, Generate first returns a review; the export and the position generation are
        // both posted from that review page.
        var review = b.Click(page, "BtnGenerate", "Generate", opt);
        Assert.True(review.Has("RecordDisplay('Other')"));
        Assert.True(b.Click(review, "BtnExcel", "x").Has($"Scrip Name : S{Seg} CE 31-Dec-2026 25000.00"));
        Assert.True(b.Click(review, "BtnGenerateOptPosition", "x").Has("RecordDisplay('Generate Successfully !')"));
        // The call position is closed as a sell of 75 at its closing rate 30.
        Assert.Equal("S 75.0000 30.0000", Db.Scalar($"select customertrades_buysell || ' ' || customertrades_unitpricequantity || ' ' || customertrades_unitprice from trans_customertrades where customertrades_exchangesegment = {Seg} and customertrades_transactiontype = 'EXC'"));
        Assert.True(b.Click(review, "BtnDelete", "Delete").Has("RecordDisplay('Delete Successfully !')"));
        // A second delete finds nothing left.
        Assert.True(b.Click(review, "BtnDelete", "Delete").Has("RecordDisplay('No Record Found !')"));

        // Each item is cut at '-' and its head quoted, under the prefix "Asset":
        // "x~12-A;Foo,15-B;Bar" gives "Asset~'12','15'".
        Assert.True(Callback(b, page, "x~12-A;Foo,15-B;Bar").Has("Asset~'12','15'"));
    }
}
