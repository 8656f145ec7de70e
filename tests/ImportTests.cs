/*
 * Tests the CSV import pages by posting small files through a Browser, the way a user's upload
 * reaches the server, and then checking the page's alerts, the rows in the database and whether
 * the uploaded file was left on disk. Csv builds the file part of a post, Upload adds the clicked
 * button, and Gone checks both folders an upload can be left in. The trades test also calls the
 * import procedure directly through ImportTrades, because the page's licence check stops it first.
 * Every name and code is built from Run, so this run's rows can be told apart from rows left by
 * earlier runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Npgsql;
using Xunit;

// File imports: each test uploads a small CSV through the page, as a browser does.
[Collection("stack")]
public class ImportTests
{
    /// <summary>
    /// The sign-in values each Browser is created with; the tests that need another segment or a
    /// licence date edit or extend this string.
    /// </summary>
    const string SignIn = "userid=1&LastCompany=COR0000001&LastFinYear=2026-2027&usersegid=1&userlastsegment=1&ExchangeSegmentID=1&LastSettNo=2026001N&userbranchHierarchy=1&KeyVal=1";
    /// <summary>
    /// Six upper-case hex characters from a new GUID, such as "3F2A9C", fixed once per test run. It
    /// goes into every file name, contract code and symbol so that LIKE counts see only this run's
    /// rows.
    /// </summary>
    static readonly string Run = Guid.NewGuid().ToString("N").Substring(0, 6).ToUpper();

    /// <summary>
    /// Builds the files part of a post with one entry, form field to (file name, bytes). Text is
    /// sent as ASCII, so the sample CSVs keep to ASCII characters.
    /// </summary>
    static Dictionary<string, (string, byte[])> Csv(string field, string name, string text) =>
        new Dictionary<string, (string, byte[])> { [field] = (name, Encoding.ASCII.GetBytes(text)) };

    /// <summary>
    /// Posts the page's form with the given files and fields, plus the button name set to "x" so
    /// the server handles the post as a click on that button.
    /// </summary>
    static Page Upload(Browser b, Page page, string button, Dictionary<string, (string, byte[])> files, Dictionary<string, string> fields = null)
    {
        // The caller's fields are copied, not changed, so one dictionary can be reused across
        // posts; null counts as no extra fields.
        var f = new Dictionary<string, string>(fields ?? new Dictionary<string, string>()) { [button] = "x" };
        return b.Post(page, f, files);
    }

    /// <summary>
    /// True only when the file is in neither the site's Documents/CSV folder nor
    /// /tmp/backoffice-csv, which are the two places an upload is kept.
    /// </summary>
    static bool Gone(string name) =>
        !System.IO.File.Exists(Path.Combine(Stack.Root, "src/Documents/CSV", name)) && !System.IO.File.Exists(Path.Combine("/tmp/backoffice-csv", name));

    // Calls the trades import procedure as the page does, with a licence date of the caller's, and answers the first
    // column of each of its result sets: the summary or message, the missing clients, the missing products.
    static string[] ImportTrades(string csv, string expire, string locked = "1900-01-01", string reimport = "N", string delete = "N")
    {
        // The file goes where uploads go, named with Run so parallel runs do not share it.
        string file = "/tmp/backoffice-csv/trp" + Run + ".csv";
        System.IO.File.WriteAllText(file, csv);
        using var c = new NpgsqlConnection(Db.Conn);
        c.Open();
        // The procedure answers with cursor names, and those cursors live only inside this
        // transaction, so every fetch has to run before Commit.
        using var tx = c.BeginTransaction();
        var cursors = new List<string>();
        // Arguments in order: file path, two 1s, company, lock date, licence expiry, reimport
        // flag, delete flag. The default lock date of 1900-01-01 is earlier than every trade, so
        // nothing counts as locked unless a test passes a date.
        using (var call = new NpgsqlCommand("select * from import_pelnelor_trades(@f, 1, 1, 'COR0000001', @l::timestamp, @e::timestamp, @r, @d)", c, tx))
        {
            call.Parameters.AddWithValue("f", file); call.Parameters.AddWithValue("l", locked); call.Parameters.AddWithValue("e", expire);
            call.Parameters.AddWithValue("r", reimport); call.Parameters.AddWithValue("d", delete);
            // Each row holds the name of one result cursor.
            using var r = call.ExecuteReader();
            while (r.Read()) cursors.Add(r.GetString(0));
        }
        // Select is lazy; the ToArray at its end runs every fetch here, before the Commit below.
        var answers = cursors.Select(name =>
        {
            // Quoted because cursor names can contain characters that need quoting.
            using var fetch = new NpgsqlCommand($"fetch all from \"{name}\"", c, tx);
            using var r = fetch.ExecuteReader();
            var rows = new List<string>();
            while (r.Read()) rows.Add(Convert.ToString(r[0]));
            // One answer per cursor, its first column joined by commas, for example "10-Dec-2026"
            // for the summary or "V…" for a missing client.
            return string.Join(",", rows);
        }).ToArray();
        // The file is deleted only after the import has run and committed.
        tx.Commit();
        System.IO.File.Delete(file);
        return answers;
    }

    /// <summary>
    /// Contracts import: a good file, an empty file, a wrong extension, an unreadable date, and six
    /// users at once.
    /// </summary>
    [Fact]
    public void IcexContractsImport()
    {
        var b = new Browser(SignIn);
        // The GET supplies the form fields that each following post sends back.
        var page = b.Get("management/proicecontracts.aspx");
        string name = "icx" + Run + ".csv";
        // Two contracts, I{Run}A and I{Run}B, so the count below must be 2.
        var done = Upload(b, page, "BtnSave", Csv("ICXSelectFile", name,
            $"ContractCode,Symbol,InstrumentType,ExpiryDate,LotSize,TickSize,Description\nI{Run}A,DIAMOND,FUTCOM,31-Dec-2026,10,1,Diamond\nI{Run}B,STEEL,FUTCOM,31-Dec-2026,5,0.5,Steel\n"));
        // The page's HTML is passed as the failure message so a failed check shows what the server
        // answered.
        Assert.True(done.Has("alert('Import Successfully!')"), done.Html);
        Assert.Equal(2L, Db.Scalar($"select count(*) from master_icxcontracts where icxcontracts_code like 'I{Run}%'"));
        // After a successful import the uploaded file is not kept.
        Assert.True(Gone(name));

        // A zero-byte file is caught before any import runs.
        var empty = Upload(b, page, "BtnSave", Csv("ICXSelectFile", "empty.csv", ""));
        Assert.True(empty.Has("alert('Selected File Cannot Be Blank!')"));

        // A file of another type is refused before it is saved; a file the import cannot read is reported and not kept.
        var xls = Upload(b, page, "BtnSave", Csv("ICXSelectFile", "icx" + Run + ".xls", "ContractCode\n"));
        // The .xls file must be refused and also never written to either folder.
        Assert.True(xls.Has("alert('Only .csv or .txt files can be imported!')") && Gone("icx" + Run + ".xls"), xls.Html);
        // A month of "Foo" cannot be read as a date, so the import fails; the file must still be
        // removed.
        var bad = Upload(b, page, "BtnSave", Csv("ICXSelectFile", name, $"ContractCode\nI{Run}C,GOLD,FUTCOM,31-Foo-2026,1,1,Gold\n"));
        Assert.True(bad.Has("alert('Error importing. Please try again')") && Gone(name), bad.Html);

        // Users importing at the same time: each import reads its own file.
        var all = Enumerable.Range(0, 6).AsParallel().WithDegreeOfParallelism(6).Select(i =>
        {
            // Each thread signs in with its own Browser, so sessions are not shared.
            var u = new Browser(SignIn);
            // File names differ by i, and each file carries one contract J{Run}i, so six rows
            // prove that each import read its own file and not another thread's.
            return Upload(u, u.Get("management/proicecontracts.aspx"), "BtnSave", Csv("ICXSelectFile", $"icx{i}{Run}.csv",
                $"ContractCode\nJ{Run}{i},GOLD,FUTCOM,31-Dec-2026,1,1,Gold\n")).Has("alert('Import Successfully!')");
        }).ToArray();
        // All six posts must report success.
        Assert.All(all, Assert.True);
        Assert.Equal(6L, Db.Scalar($"select count(*) from master_icxcontracts where icxcontracts_code like 'J{Run}%'"));
    }

    /// <summary>
    /// Closing rates import: one known and one unknown product, with debug logging switched on.
    /// </summary>
    [Fact]
    public void InaxClosingRatesListMissingProductsAndWriteDebugFile()
    {
        // Only X{Run} exists as a product, so of the two rows in the file one imports and Y{Run}
        // is reported as missing.
        Db.Exec($"insert into master_products (products_name, products_shortname, products_exchangesegmentid) values ('Inax {Run}', 'X{Run}', 1)");
        // On conflict do nothing makes the setting row safe to insert again on later runs.
        Db.Exec("insert into config_globalsettings values ('99', 'GS_DEBUGSTATE', 1) on conflict do nothing");
        var debug = Path.Combine(Stack.Root, "src/ExportFiles/ServerDebugging");
        int before = Directory.Exists(debug) ? Directory.GetFiles(debug).Length : 0;

        // The session uses segment id 99, the same value as the first column of the setting row
        // inserted above.
        var b = new Browser(SignIn.Replace("usersegid=1", "usersegid=99"));
        var page = b.Get("management/frm_INAXClosingRates.aspx");
        var done = Upload(b, page, "BtnSave", Csv("OFDSelectFile", "inax" + Run + ".csv",
            $"TradeDate,Symbol,InstrumentType,ExpiryDate,StrikePrice,OptionType,ClosePrice\n15-Dec-2026,X{Run},FUTCOM,31-Dec-2026,,,101.5\n15-Dec-2026,Y{Run},FUTCOM,31-Dec-2026,,,7\n"));
        // "1" counts only the row whose product exists.
        Assert.True(done.Has("alert('1 Closing Rates Imported Successfully!')"), done.Html);
        // The missing symbol is listed and the grid is shown with one row.
        Assert.True(done.Has($"Y{Run}") && done.Has("HideShowGrid('1')"));
        Assert.Equal(101.5m, Db.Scalar($"select closingrates_close from trans_closingrates where closingrates_symbol = 'X{Run}'"));
        // With the setting on, the server writes the procedure call and the upload path to a file
        // in ServerDebugging.
        Assert.Contains(Directory.GetFiles(debug), f => System.IO.File.ReadAllText(f).Contains($"exec Import_INAXClosingRates @Module='INAXClosingRates',@FilePath='/tmp/backoffice-csv/inax{Run}.csv'"));

        // The same extension and bad-date checks as the contracts page.
        var xls = Upload(b, page, "BtnSave", Csv("OFDSelectFile", "inax" + Run + ".xls", "TradeDate\n"));
        Assert.True(xls.Has("alert('Only .csv or .txt files can be imported!')") && Gone("inax" + Run + ".xls"), xls.Html);
        var bad = Upload(b, page, "BtnSave", Csv("OFDSelectFile", "inax" + Run + ".csv", $"TradeDate\n15-Foo-2026,X{Run},FUTCOM,31-Dec-2026,,,1\n"));
        Assert.True(bad.Has("alert('Error importing. Please try again')") && Gone("inax" + Run + ".csv"), bad.Html);
    }

    /// <summary>
    /// Trades import: the page stops at the licence check, opening trades import, and the
    /// procedure's import, reimport, lock, expiry and delete paths.
    /// </summary>
    [Fact]
    public void TradesImportStopsAtTheLicenceCheckAndOpeningTradesImport()
    {
        // Client with UCC U{Run} and internal id C{Run}; the imported trade must be stored under
        // C{Run}.
        Db.Exec($"insert into tbl_master_contact (cnt_internalid, cnt_firstname, cnt_ucc, cnt_branchid) values ('C{Run}', 'Client', 'U{Run}', 1)");
        // Product P{Run} exists; the second trade's client V{Run} and product Q{Run} do not.
        Db.Exec($"insert into master_products (products_name, products_shortname, products_exchangesegmentid) values ('Trade {Run}', 'P{Run}', 1)");
        string trades = $"TradeNo,TradeDate,OrderNo,ClientCode,Symbol,Series,ExpiryDate,StrikePrice,BuySell,Quantity,Price\n" +
            $"T{Run}1,10-Dec-2026,O1,U{Run},P{Run},FUTSTK,31-Dec-2026,,B,50,100\nT{Run}2,10-Dec-2026,O2,V{Run},Q{Run},FUTSTK,31-Dec-2026,,S,10,5\n";
        // Counts this run's trades of one transaction type, for example IMPRT for imported trades
        // or OPENG for opening trades.
        string count(string type) => Db.Scalar($"select count(*) from trans_exchangetrades where exchangetrades_transactiontype = '{type}' and exchangetrades_tradenumber like 'T{Run}%'").ToString();
        // Posts the trades file with the file-type choice and the reimport-or-delete choice.
        Page import(Browser b, string file, string action) => Upload(b, b.Get("management/Frm_INWXTRADES.aspx"), "BtnSave",
            Csv("OFDSelectFile", "tr" + Run + ".csv", trades), new Dictionary<string, string> { ["ComboChooseFile"] = file, ["ComboReImpOrDel"] = action });
        var browser = new Browser(SignIn + "&ExpireDate=2027-03-31");

        // Choices "0","0" run the licenced import path, which refuses here: no grid is shown and
        // no IMPRT row is written.
        var refused = import(browser, "0", "0"); // no licence date in the session: the check holds
        Assert.DoesNotContain("HideShowGrid('", refused.Html);
        Assert.Equal("0", count("IMPRT"));
        // The post leaves out both choice fields, yet the page still offers the options of both
        // combos.
        var again = Upload(browser, refused, "BtnSave", Csv("OFDSelectFile", "tr" + Run + ".csv", trades)); // a second postback keeps the choices
        Assert.True(again.Has(">Opening trades</option>") && again.Has(">Delete</option>"), again.Html);
        // Choice "1" is the opening trades import, which does not stop at the licence check.
        var opening = import(browser, "1", "0");
        // The grid shows the trade date and the missing client and product, with two rows.
        Assert.True(opening.Has("10-Dec-2026") && opening.Has($"V{Run}") && opening.Has($"Q{Run}") && opening.Has("HideShowGrid('2')"), opening.Html);
        // Both trades are stored with type OPENG.
        Assert.Equal("2", count("OPENG"));
        // The trade's UCC U{Run} is resolved to the client's internal id.
        Assert.Equal($"C{Run}", Db.Scalar($"select exchangetrades_customerid from trans_exchangetrades where exchangetrades_tradenumber = 'T{Run}1'"));
        Assert.True(Gone("tr" + Run + ".csv"));
        // These posts send opening mode, so the extension and bad-date checks are reached rather
        // than the licence check.
        var openingMode = new Dictionary<string, string> { ["ComboChooseFile"] = "1", ["ComboReImpOrDel"] = "0" };
        var xls = Upload(browser, opening, "BtnSave", Csv("OFDSelectFile", "tr" + Run + ".xls", trades), openingMode);
        Assert.True(xls.Has("alert('Only .csv or .txt files can be imported!')") && Gone("tr" + Run + ".xls"), xls.Html);
        var bad = Upload(browser, opening, "BtnSave", Csv("OFDSelectFile", "tr" + Run + ".csv", trades.Replace("10-Dec-2026", "10-Foo-2026")), openingMode);
        Assert.True(bad.Has("alert('Error importing. Please try again')") && Gone("tr" + Run + ".csv"), bad.Html);

        // Behind the licence check: the import procedure, called with a licence date of the test's own.
        string third = $"T{Run}3,10-Dec-2026,O3,U{Run},P{Run},FUTSTK,31-Dec-2026,,B,5,100\n";
        // The answer holds the summary date, then the missing client, then the missing product,
        // one per cursor.
        var first = ImportTrades(trades, "2027-03-31");
        Assert.Equal(new[] { "10-Dec-2026", $"V{Run}", $"Q{Run}" }, first);
        Assert.Equal("2", count("IMPRT"));
        // Importing the two trades again with a third gives 3, not 5, so trades already present
        // are not added twice.
        ImportTrades(trades + third, "2027-03-31");
        Assert.Equal("3", count("IMPRT"));
        // With reimport "Y" the two-trade file replaces what is there, so the third trade is gone
        // and the count returns to 2.
        ImportTrades(trades, "2027-03-31", reimport: "Y");
        Assert.Equal("2", count("IMPRT"));
        // A lock date equal to the trade date, 10-Dec-2026, stops the import.
        Assert.Equal("Trades up to 10-Dec-2026 are LOCKED !", ImportTrades(trades, "2027-03-31", "2026-12-10")[0]);
        // An expiry of 01-Dec-2026 falls before the trades of 10-Dec-2026, so the import is
        // refused.
        Assert.Equal("Your licence EXPIRED on 01-Dec-2026 !", ImportTrades(trades, "2026-12-01")[0]);
        // The delete flag removes the trades in the file and reports how many; afterwards none are
        // left.
        Assert.Equal("2 Trades Deleted Successfully !", ImportTrades(trades, "2027-03-31", delete: "Y")[0]);
        Assert.Equal("0", count("IMPRT"));
    }

    /// <summary>
    /// ICEX market statistics and open interest import, the replace-file question and parallel
    /// users.
    /// </summary>
    [Fact]
    public void IcexMarketStatsAndOpenInterest()
    {
        var b = new Browser(SignIn);
        var page = b.Get("management/management_icexclosingRats_iframe.aspx");
        // One market-stats row for symbol M{Run}; only the close price varies, so later imports
        // can be told apart by it.
        string stats(string close) => $"TradeDate,Symbol,InstrumentType,ExpiryDate,Open,High,Low,Close,PrevClose,Volume,Value\n16-Dec-2026,M{Run},FUTCOM,31-Dec-2026,1,2,0.5,{close},1.2,100,150\n";
        var files = Csv("MarketStatsSelectFile", "ms" + Run + ".csv", stats("1.5"));
        // Both files go in one post; the open interest file fills the same symbol's closing-rate
        // row.
        files["OpenInterestSelectFile"] = ("oi" + Run + ".csv", Encoding.ASCII.GetBytes($"TradeDate,Symbol,InstrumentType,ExpiryDate,OpenInterest\n16-Dec-2026,M{Run},FUTCOM,31-Dec-2026,77\n"));
        var done = Upload(b, page, "BtnSave", files);
        Assert.True(done.Has("alert('Import Successfully!')"), done.Html);
        string row = $"from trans_closingrates where closingrates_exchange = 'ICEX' and closingrates_symbol = 'M{Run}'";
        // 77 comes from the open interest file, merged into the row the stats file created.
        Assert.Equal(77m, Db.Scalar("select closingrates_openinterest " + row));

        // These posts reuse the fields of the previous response, as a user staying on the page
        // would.
        var empty = Upload(b, done, "BtnSave", Csv("MarketStatsSelectFile", "empty.csv", ""));
        Assert.True(empty.Has("alert('Selected File Cannot Be Blank!')"));
        var xls = Upload(b, done, "BtnSave", Csv("MarketStatsSelectFile", "ms" + Run + ".xls", stats("1.5")));
        Assert.True(xls.Has("alert('Only .csv or .txt files can be imported!')") && Gone("ms" + Run + ".xls"), xls.Html);
        var bad = Upload(b, done, "BtnSave", Csv("MarketStatsSelectFile", "ms" + Run + ".csv", stats("1.5").Replace("16-Dec", "16-Foo")));
        Assert.True(bad.Has("alert('Error importing. Please try again')") && Gone("ms" + Run + ".csv"), bad.Html);
        // Symbols N{Run}0 to N{Run}5 and distinct file names; six rows prove that no import read
        // another user's file.
        var all = Enumerable.Range(0, 6).AsParallel().WithDegreeOfParallelism(6).Select(i => // users importing at the same time
        {
            var u = new Browser(SignIn);
            return Upload(u, u.Get("management/management_icexclosingRats_iframe.aspx"), "BtnSave", Csv("MarketStatsSelectFile", $"ms{i}{Run}.csv",
                stats("1.5").Replace($"M{Run}", $"N{Run}{i}"))).Has("alert('Import Successfully!')");
        }).ToArray();
        Assert.All(all, Assert.True);
        Assert.Equal(6L, Db.Scalar($"select count(*) from trans_closingrates where closingrates_symbol like 'N{Run}%'"));

        // A file of the name still in Documents/CSV (as an earlier upload left waiting for its Yes or No): the page asks before replacing it.
        string left = Path.Combine(Stack.Root, "src/Documents/CSV", "ms" + Run + ".csv");
        // Leaves a file under that name, uploads with the given close price, and checks that the
        // page asks before replacing and that no rate has changed yet.
        Page ask(string close)
        {
            System.IO.File.WriteAllText(left, "left over");
            var before = Db.Scalar("select closingrates_close " + row);
            var asked = Upload(b, done, "BtnSave", Csv("MarketStatsSelectFile", "ms" + Run + ".csv", stats(close)));
            Assert.True(asked.Has($"The File'ms{Run}.csv'Already Exists,Want To Replace?") && asked.Has("name=\"btnYes\""), asked.Html);
            Assert.Equal(before, Db.Scalar("select closingrates_close " + row));
            return asked;
        }
        // Yes imports the new upload, so the close becomes 2.5.
        var yes = b.Click(ask("2.5"), "btnYes", "Yes");
        Assert.True(yes.Has("alert('Import Successfully!')") && !yes.Has("Already Exists"), yes.Html);
        Assert.Equal(2.5m, Db.Scalar("select closingrates_close " + row));
        // No drops the waiting upload: no question, no success message, and the close stays at
        // 2.5.
        var no = b.Click(ask("3.5"), "btnNo", "No");
        Assert.False(no.Has("Already Exists") || no.Has("Import Successfully"));
        Assert.Equal(2.5m, Db.Scalar("select closingrates_close " + row));
        // Removes the planted file so later runs start without it.
        System.IO.File.Delete(left);
    }

    /// <summary>
    /// STT import: asking before a date is imported again, Yes, No, a failure while the question is
    /// open, and a second file layout.
    /// </summary>
    [Fact]
    public void SttImportAsksBeforeImportingADateAgain()
    {
        // Clears both dates first, so the counts below cover only this test's rows.
        Db.Exec("delete from trans_sttfo where sttfo_date in ('2026-11-20', '2026-11-21')");
        string count(string date) => Db.Scalar($"select count(*) from trans_sttfo where sttfo_date = '{date}'").ToString();
        var b = new Browser(SignIn);
        var page = b.Get("management/sttfoiframe.aspx");
        // Two contract lines for C1 and C2 dated 20/11/2026, so two rows are expected.
        string stt1 = "10,20/11/2026,M1\n20,20/11/2026,M1,1.28\n30,20/11/2026,M1,C1,FUTIDX,NIFTY,26-Nov-2026,0,,50,5000,50,5100,5100,0.0125,0.64\n" +
            "30,20/11/2026,M1,C2,FUTIDX,NIFTY,26-Nov-2026,0,,50,5000,50,5100,5100,0.0125,0.64\n40,20/11/2026,M1,C1,5100,0.64,0,0,0,0,5100,0.64,0,0.64\n";
        var done = Upload(b, page, "BtnSave", Csv("OFDSelectFile", "stt" + Run + ".csv", stt1));
        Assert.True(done.Has("Successfully Uploaded"), done.Html);
        Assert.Equal("2", count("2026-11-20"));

        // The same date again brings the question rather than an import.
        var again = Upload(b, done, "BtnSave", Csv("OFDSelectFile", "stt" + Run + ".csv", stt1));
        Assert.True(again.Has("STT For Date Already Exists ! Import Again?"));
        var yes = b.Click(again, "btnYes", "Yes");
        // Yes imports again, and the count stays at 2, so the date's rows are replaced and not
        // doubled.
        Assert.True(yes.Has("File Successfully Uploaded"));
        Assert.Equal("2", count("2026-11-20"));

        var asked = Upload(b, yes, "BtnSave", Csv("OFDSelectFile", "stt" + Run + ".csv", stt1));
        // an import that fails while the question is open removes the waiting file, so the question goes too
        Assert.Matches("id=\"trYesNo\" style=\"display:\\s*none", Upload(b, asked, "BtnSave", Csv("OFDSelectFile", "stt" + Run + ".csv", "10,32/11/2026,M1\n")).Html);
        // No is clicked on the page from before the failure; the file must still end up gone.
        var no = b.Click(asked, "btnNo", "No");
        Assert.DoesNotContain("Already Exists", no.Html);
        Assert.True(Gone("stt" + Run + ".csv"));
        var xls = Upload(b, no, "BtnSave", Csv("OFDSelectFile", "stt" + Run + ".xls", stt1));
        Assert.True(xls.Has("Only .csv or .txt files can be imported") && Gone("stt" + Run + ".xls"), xls.Html);
        var bad = Upload(b, no, "BtnSave", Csv("OFDSelectFile", "stt" + Run + ".csv", stt1.Replace("20/11/2026", "32/11/2026")));
        Assert.True(bad.Has("Error importing. Please try again") && Gone("stt" + Run + ".csv"), bad.Html);

        string stt2 = "10,21/11/2026,M1\n30,21/11/2026,M1,0.64\n40,21/11/2026,M1,C1,OPTIDX,NIFTY,26-Nov-2026,24000,CE,50,5000,50,5100,5100,0.0625,3.19\n50,21/11/2026,M1,C1,5100,3.19,0,0,0,0,5100,3.19,0,3.19\n";
        // The second layout is picked with SttFormat; its lines differ from stt1's, and its STT
        // value 3.19 must be the one stored for 21/11/2026.
        var second = Upload(b, no, "BtnSave", Csv("OFDSelectFile", "stt2" + Run + ".csv", stt2), new Dictionary<string, string> { ["SttFormat"] = "rdBtnmencodestt2" });
        Assert.True(second.Has("Successfully Uploaded"), second.Html);
        Assert.Equal(3.19m, Db.Scalar("select sttfo_stt from trans_sttfo where sttfo_date = '2026-11-21'"));
    }
}
