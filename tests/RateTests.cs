/*
 * Tests the rate and asset-map list pages and the duty rate form: each test inserts its own rows,
 * drives the grids through callbacks, exports and deletes, and removes its rows in finally. Row
 * finds a grid row by the id in its Modify link, and DeleteArg builds the delete callback argument
 * from that row, so deletes act on the list as it was shown. Open and Export reproduce how a
 * browser posts the export combo.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// Libor and FX premium rates, asset map, international duty rates.
[Collection("stack")]
public class RateTests
{
    // The grid row (its html) whose Modify cell carries id.
    static string Row(Page p, string id) =>
        p.Html.Split("<tr class=\"dxgvDataRow\">").Skip(1).FirstOrDefault(r => r.Contains("Changestatus(&#39;" + id + "&#39;)"));

    /// <summary>
    /// Builds "DEL:n" from the number in the row's DeleteRow(n) call, which is what a click on that
    /// row's delete would send.
    /// </summary>
    static string DeleteArg(Page p, string id) => "DEL:" + Regex.Match(Row(p, id), @"DeleteRow\((\d+)\)").Groups[1].Value;

    // A browser posts no export choice until one is picked (the combo starts with none selected).
    static Page Open(Browser b, string url) { var p = b.Get(url); p.Fields.Remove("cmbExport"); return p; }

    /// <summary>
    /// Posts the page with __EVENTTARGET set to cmbExport and the chosen format, the way the
    /// combo's change does, and returns the raw response.
    /// </summary>
    static HttpResponseMessage Export(Browser b, Page p, string value) =>
        b.Raw(p.Url, new FormUrlEncodedContent(new Dictionary<string, string>(p.Fields) { ["__EVENTTARGET"] = "cmbExport", ["cmbExport"] = value }));

    /// <summary>
    /// The same test runs against the Libor page and the FX premium page, with each table's prefix,
    /// value columns, export file prefix and caption.
    /// </summary>
    [Theory]
    [InlineData("LiborRateEntry", "GridFXMR", "trans_libor", "libor", "libor_fromcurrency, libor_rate", "{0}, 4.125", "LiborRate_", "Libor Rate")]
    [InlineData("FXCoversionPremiumRateEntry", "GridFXPR", "trans_fxpremium", "fxpremium", "fxpremium_fromcurrency, fxpremium_tocurrency, fxpremium_profitrate, fxpremium_lossrate",
        "{0}, 1, 4.125, 0.75", "FxCoversionPremiumRate_", "FX Coversion Premium Rate")]
    public void RatesListExportAndDeleteOnlyOpenRates(string page, string grid, string table, string p, string cols, string values, string file, string caption)
    {
        var ccy = Db.Scalar("insert into master_currency (currency_name, currency_alphacode) values ('Test Ccy', 'TCY') returning currency_id");
        // Inserts a rate for the test currency; to is a SQL literal, so a quoted date closes the
        // rate and null leaves it open.
        string Add(string from, string to) => Db.Scalar($"insert into {table} ({p}_datefrom, {p}_dateto, {p}_createuser, {cols}) values ('{from}', {to}, 1, {string.Format(values, ccy)}) returning {p}_id").ToString();
        // closed ends on 2026-11-30; open and the two 2099 rows have no end date.
        var closed = Add("2026-11-01", "'2026-11-30'");
        var open = Add("2026-12-01", "null");
        var later = Add("2099-01-02", "null");
        var next = Add("2099-01-01", "null");
        try
        {
            var b = new Browser();
            var list = Open(b, "management/" + page + ".aspx");
            // Dates show as "01 Nov 2026" and rates with eight decimals.
            Assert.True(list.Has("01 Nov 2026") && list.Has("Test Ccy [TCY]") && list.Has("4.12500000"), list.Html);
            Assert.NotNull(Row(list, open));
            // "CB:s" brings the grid back with its filter row.
            Assert.Contains("dxgvFilterRow", b.PostBack(list, grid, "CB:s").Html);
            var filter = new Dictionary<string, string> { [grid + "$S"] = "100", [grid + "$F0"] = "01 Nov" };
            // Filtering the first column on "01 Nov" with page size 100 leaves out the December
            // row.
            Assert.DoesNotContain("01 Dec 2026", b.PostBack(list, grid, "CB:s", filter).Html);
            // "CB:All" with the same filter posted still lists the December row.
            Assert.Contains("01 Dec 2026", b.PostBack(list, grid, "CB:All", filter).Html);

            var xlsx = Export(b, list, "1");
            var name = xlsx.Content.Headers.ContentDisposition.FileName.Trim('"');
            // The download is named with the page's prefix and ends in .xlsx.
            Assert.Matches("^" + file + @"\w+\.xlsx$", name);
            // The export is also saved under Documents; the test reads that copy and removes it
            // afterwards.
            var saved = Path.Combine(Stack.Root, "src/Documents", name);
            using (var zip = new ZipArchive(new MemoryStream(File.ReadAllBytes(saved))))
            {
                // The workbook's shared strings hold the caption, the date header and the dates.
                var strings = new StreamReader(zip.GetEntry("xl/sharedStrings.xml").Open()).ReadToEnd();
                Assert.True(strings.Contains(caption) && strings.Contains("Rate Date") && strings.Contains("01 Dec 2026"), strings);
            }
            File.Delete(saved);

            // A rate that has an end date may not be deleted; the row must remain.
            var refused = b.PostBack(list, grid, DeleteArg(list, closed));
            Assert.Contains("Record is not allow to Delete as there is Rate Till Date exists.", refused.Html);
            Assert.Equal(1L, Db.Scalar($"select count(*) from {table} where {p}_id = {closed}"));
            // a row another user removed since the list was shown: no other row is deleted in its place
            Db.Exec($"delete from {table} where {p}_id = {later}");
            // The delete uses the stale list; it must answer OK and must not remove next, the row
            // nearest in date.
            Assert.Equal(System.Net.HttpStatusCode.OK, b.PostBack(list, grid, DeleteArg(list, later)).Status);
            Assert.Equal(1L, Db.Scalar($"select count(*) from {table} where {p}_id = {next}"));
            // An open rate on the list is deleted.
            b.PostBack(list, grid, DeleteArg(list, open));
            Assert.Equal(0L, Db.Scalar($"select count(*) from {table} where {p}_id = {open}"));
        }
        finally { Db.Exec($"delete from {table} where {p}_fromcurrency = {ccy}; delete from master_currency where currency_id = {ccy}"); }
    }

    [Fact]
    public void AssetMapListsSegmentRowsExportsAndDeletes()
    {
        // A product of the test's own; every asset map row and the product are removed in finally.
        var prod = Db.Scalar("insert into master_products (products_name, products_shortname) values ('Test Crude', 'TCRUDE') returning products_id");
        // Inserts an asset map row for a segment, looking up the KG and BBL units and the USD
        // currency by code.
        string Add(int seg, string code) => Db.Scalar("insert into config_assetmap (assetmap_segment, assetmap_productid, assetmap_exchange, assetmap_code, assetmap_tradinglot, "
            + "assetmap_tradinglotuom, assetmap_pricelot, assetmap_pricelotuom, assetmap_quotecurrency, assetmap_kgicode) select "
            + $"{seg}, {prod}, 1, '{code}', 100, (select uom_id from master_uom where uom_shortname='KG'), 1.5, (select uom_id from master_uom where uom_shortname='BBL'), "
            + $"(select currency_id from master_currency where currency_alphacode='USD'), 'KGI-{code}' returning assetmap_id").ToString();
        // One row in segment 1 and one in segment 47, so each segment's list can be checked for
        // showing only its own.
        var cm = Add(1, "TC1");
        var mx = Add(47, "TC47");
        try
        {
            var b = new Browser();
            var list = Open(b, "management/AssetMap.aspx");
            // The default sign-in lists the segment 1 row with its product, lot, price lot and
            // currency formatted.
            Assert.True(list.Has("Test Crude[TCRUDE ]") && list.Has("100 [KG]") && list.Has("1.5000 [BBL ]") && list.Has("US Dollar [USD]"), list.Html);
            // The segment 47 row and the KGI Code column do not appear here.
            Assert.True(!list.Has("TC47") && !list.Has("KGI Code") && Row(list, mx) == null);
            // Splitting on "<td" leaves the text before the first cell at index 0, so index 10 is
            // the tenth cell, which holds the Modify link.
            Assert.Contains("Changestatus", Regex.Split(Row(list, cm), "<td")[10]);

            // A session in segment 47 shows the KGI column and that segment's row only.
            var mcx = new Browser("userid=1&LastCompany=COR0000001&ExchangeSegmentID=47").Get("management/AssetMap.aspx");
            Assert.True(mcx.Has("KGI Code") && mcx.Has("KGI-TC47") && !mcx.Has("TC1<"), mcx.Html);
            // With the extra columns the Modify link sits in the twenty-first cell.
            Assert.Contains("Changestatus", Regex.Split(Row(mcx, mx), "<td")[21]);

            // Export values 1 to 4 give PDF, XLS, RTF and CSV files; the CSV's content is checked
            // for the row.
            foreach (var (v, ext) in new[] { ("1", ".pdf"), ("2", ".xls"), ("3", ".rtf"), ("4", ".csv") })
            {
                var res = Export(b, list, v);
                Assert.EndsWith(ext, res.Content.Headers.ContentDisposition.FileName.Trim('"'));
                if (ext == ".csv") Assert.Contains("TC1", res.Content.ReadAsStringAsync().Result);
            }

            // Deleting through the grid removes the row from the table.
            b.PostBack(list, "gridasset", DeleteArg(list, cm));
            Assert.Equal(0L, Db.Scalar("select count(*) from config_assetmap where assetmap_id = " + cm));
        }
        finally { Db.Exec($"delete from config_assetmap where assetmap_productid = {prod}; delete from master_products where products_id = {prod}"); }
    }

    [Fact]
    public void DutyRateAddsRefusesDuplicatesAndEdits()
    {
        // The product and both exchanges are what the lookup boxes would have filled in.
        var prod = Db.Scalar("insert into master_products (products_name, products_shortname, products_exchangesegmentid) values ('Test Gold', 'TGOLD', 1) returning products_id");
        var nse = Db.Scalar("select exchange_id from master_exchange where exchange_shortname = 'NSE'");
        var bse = Db.Scalar("select exchange_id from master_exchange where exchange_shortname = 'BSE'");
        try
        {
            var b = new Browser();
            var add = b.Get("management/DutyRates_Int.aspx?id=Add");
            // the values the lookup lists (Lookup.ashx) put into the hidden boxes: "id~short name"
            var form = new Dictionary<string, string> { ["txtasset_hidden"] = prod + "~TGOLD", ["txtexchangefrom_hidden"] = nse + "~NSE", ["txtexchangeto_hidden"] = bse + "~BSE", ["txtRate"] = "2.5" };
            // The first save stores the rate; the same save again is refused as a duplicate.
            Assert.Contains("alert('Successfully Saved')", b.Click(add, "btnYes", "Save", form).Html);
            Assert.Contains("alert('Records Already Exists.!!!')", b.Click(add, "btnYes", "Save", form).Html);
            var id = Db.Scalar("select intdutyrates_id from trans_intdutyrates where intdutyrates_assetid = " + prod).ToString();
            // The stored row has the chosen exchanges, the rate and user 1 as creator.
            Assert.Equal(2.5m, Db.Scalar($"select intdutyrates_rate from trans_intdutyrates where intdutyrates_id = {id} and intdutyrates_exchangefrom = {nse} and intdutyrates_exchangeto = {bse} and intdutyrates_createuser = 1"));

            // An empty asset, the no-match text of a lookup list, or an empty rate each give the
            // invalid data alert.
            foreach (var bad in new[] { ("txtasset_hidden", ""), ("txtexchangeto_hidden", "No Record Found"), ("txtRate", "") })
                Assert.Contains("alert('Please Enter Valid Data.", b.Click(add, "btnYes", "Save", new Dictionary<string, string>(form) { [bad.Item1] = bad.Item2 }).Html);

            var edit = b.Get("management/DutyRates_Int.aspx?id=" + id);
            // The edit page fills the boxes from the row; the asset's hidden value is the id
            // alone, with no "~" part.
            Assert.True(edit.Fields["txtasset"] == "Test Gold [TGOLD]" && edit.Fields["txtasset_hidden"] == prod.ToString() && edit.Fields["txtexchangeto"] == "BSE"
                && edit.Fields["txtRate"] == "2.500000", edit.Html);
            // Only the rate changes; the other fields come from the edit page as loaded.
            Assert.Contains("alert('Successfully Saved')", b.Click(edit, "btnYes", "Save", new Dictionary<string, string> { ["txtRate"] = "3.25" }).Html);
            Assert.Equal(3.25m, Db.Scalar("select intdutyrates_rate from trans_intdutyrates where intdutyrates_id = " + id));
            // Saving an edit sets the row's date to today.
            Assert.Equal(System.DateTime.Today, Db.Scalar("select intdutyrates_date from trans_intdutyrates where intdutyrates_id = " + id));

            // Close returns a script that closes the parent's edit window.
            Assert.Contains("parent.editwin.close()", b.Click(edit, "btnNo", "Close").Html);
        }
        finally { Db.Exec($"delete from trans_intdutyrates where intdutyrates_assetid = {prod}; delete from master_products where products_id = {prod}"); }
    }
}
