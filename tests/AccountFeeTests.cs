/*
 * Drives the fee, account summary, insurance slab and daily delivery JV pages through a signed-in
 * Browser, then reads the database with Db to check what each action wrote. Every test follows the
 * same steps: seed rows with Db.Exec, Get the page, then send a callback, PostBack or button Click
 * with form fields. It then asserts on the returned Html, Fields or a single scalar query. Rnd is
 * shared by all instances, while Seg and Key are fields, so each test instance that xUnit creates
 * draws its own values.
 */
using System;
using System.Collections.Generic;
using Xunit;

// SEBI fee, account summary, insurance commission slabs, daily CM delivery JV. Each run uses its own
// group code, insurer letters and user segment so that its rows are apart from everyone else's.
[Collection("stack")]
public class AccountFeeTests
{
    /// <summary>
    /// Static, so one generator serves every instance; it also draws the insurer letters in the
    /// slab test.
    /// </summary>
    static readonly Random Rnd = new Random();
    /// <summary>
    /// A segment number between 100000 and 899999 that only the delivery JV test signs in with, so
    /// its ledger sums see only its own rows.
    /// </summary>
    readonly int Seg = Rnd.Next(100000, 900000);
    /// <summary>
    /// For example "T12345": it is the charge group code, the prefix of the fee, tax and plain
    /// account codes ("T12345F", "T12345X", "T12345N") and the insurer and product ids.
    /// </summary>
    readonly string Key = "T" + Rnd.Next(10000, 99999);
    /// <summary>
    /// The query string each Browser signs in with; the delivery JV test swaps usersegid for Seg,
    /// and the exchange segment 1 here is what the fee row is expected to carry.
    /// </summary>
    const string SignIn = "userid=1&LastCompany=COR0000001&LastFinYear=2026-2027&usersegid=1&userlastsegment=1&ExchangeSegmentID=1&LastSettNo=2026001N&userbranchHierarchy=1&KeyVal=1&SlabType=Life";

    /// <summary>
    /// Builds a form from alternating names and values: F("a", "1", "b", "2") gives {a: 1, b: 2}. A
    /// repeated name keeps its last value, and an odd count throws on kv[i + 1].
    /// </summary>
    static Dictionary<string, string> F(params string[] kv)
    {
        var d = new Dictionary<string, string>();
        for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
        return d;
    }

    [Fact]
    public void SebiFeeAddRefuseDuplicateEditAndCallbacks()
    {
        // The fee and tax accounts have a Custom sub-ledger type and one sub-account each, while
        // the plain account has type None; the callbacks below answer from this.
        string fee = Key + "F", tax = Key + "X", plain = Key + "N";
        Db.Exec($@"insert into master_chargegroup (chargegroup_code, chargegroup_name, chargegroup_type) values ('{Key}', 'Group {Key}', '2');
            insert into master_mainaccount (mainaccount_accountcode, mainaccount_name, mainaccount_subledgertype) values ('{fee}', 'Fee {Key}', 'Custom'), ('{tax}', 'Tax {Key}', 'Custom'), ('{plain}', 'Plain {Key}', 'None');
            insert into master_subaccount (subaccount_mainacreferenceid, subaccount_code, subaccount_name) values ('{fee}', '{Key}S', 'Sub {Key}'), ('{tax}', '{Key}T', 'Tax sub {Key}')");
        var b = new Browser(SignIn);
        var add = b.Get("management/management_fee.aspx?id=ADD");
        // The callback body is compared whole: an account with a sub-ledger answers Y, the plain
        // account and the segment check answer N.
        Assert.Equal("0|AccRel~Y", b.Post(add, F("__CALLBACKID", "__Page", "__CALLBACKPARAM", "AccRel~" + fee)).Html);
        Assert.Equal("0|AccUnRel~N", b.Post(add, F("__CALLBACKID", "__Page", "__CALLBACKPARAM", "AccUnRel~" + plain)).Html);
        Assert.Equal("0|Segment~N", b.Post(add, F("__CALLBACKID", "__Page", "__CALLBACKPARAM", "Segment~NONE")).Html);
        // Posting the picked main account with the list's CB: callback fills the sub-account list,
        // which must then hold the seeded sub-account's name.
        Assert.Contains("Sub " + Key, b.PostBack(add, "ddlrsubacc", "CB:" + fee, F("ddlrmainacc", fee)).Html);
        // The tax list is filled the same way; both main accounts are posted because the page
        // reads them together.
        Assert.Contains("Tax sub " + Key, b.PostBack(add, "ddlunrsubacc", "CB:" + tax, F("ddlrmainacc", fee, "ddlunracc", tax)).Html);

        // The sub-accounts picked in the lists that the callbacks filled are what is saved.
        var form = F("Dateedit", "01-04-2026", "txtrate", "0.0002", "ddltaxapp", "Yes", "ddlrmainacc", fee, "ddlunracc", tax,
            "ddlrsubacc", Key + "S", "ddlunrsubacc", Key + "T", "txtGroup", $"Group {Key}[{Key}]", "txtGroup_hidden", Key);
        // The result is not kept; the row it writes is read back below.
        b.Click(add, "btnSave", "Save", form);
        string where = $"from config_sebifee where sebifee_chargegroupid = '{Key}'";
        // The rate is stored with six decimals ("0.0002" becomes "0.000200"), and the group code
        // comes from txtGroup_hidden, not from the visible text.
        Assert.Equal($"0.000200|1|Yes|{fee}|{Key}S|{tax}|{Key}T", Db.Scalar($"select sebifee_rate || '|' || sebifee_exchangesegmentid || '|' || sebifee_stapplicable || '|' || sebifee_gnaccode || '|' || sebifee_sbaccode || '|' || sebifee_gnaccodest || '|' || sebifee_sbaccodest {where}"));

        // The same form is saved again from a fresh ADD page; the page answers with an alert
        // script and the count stays 1.
        var again = b.Click(b.Get("management/management_fee.aspx?id=ADD"), "btnSave", "Save", form);
        Assert.Contains("ALERT('')", again.Html);
        Assert.Equal(1L, Db.Scalar("select count(*) " + where));

        // a rate that is not a number is not saved, and the user is told so
        var bad = b.Click(b.Get("management/management_fee.aspx?id=ADD"), "btnSave", "Save", new Dictionary<string, string>(form) { ["Dateedit"] = "02-04-2026", ["txtrate"] = "x" });
        // The date is changed as well as the rate, so the refusal comes from the rate "x" and not
        // from the duplicate check above.
        Assert.Contains("could not be saved", bad.Html);
        // Without the close script the edit window stays open for the user to correct the rate.
        Assert.DoesNotContain("parent.editwin.close();", bad.Html);
        Assert.Equal(1L, Db.Scalar("select count(*) " + where));

        // The one row saved above, which the edit page is opened for.
        var id = Db.Scalar("select sebifee_id " + where).ToString();
        var edit = b.Get("management/management_fee.aspx?id=" + id);
        // The edit page shows the group as name followed by the code in brackets, and the date in
        // the same day-month-year form it was saved with.
        Assert.Equal($"Group {Key}[{Key}]", edit.Fields["txtGroup"]);
        Assert.Equal("01-04-2026", edit.Fields["Dateedit"]);
        // Only the rate is overridden; every other field is posted as the edit page filled it.
        b.Click(edit, "btnSave", "Save", F("txtrate", "0.0003"));
        // The new rate is saved and the start date is unchanged.
        Assert.Equal("0.000300|2026-04-01", Db.Scalar($"select sebifee_rate || '|' || sebifee_datefrom::date {where}"));
        // The log row for this id keeps the rate from before the edit, with status U.
        Assert.Equal("0.000200|U", Db.Scalar($"select sebifee_rate || '|' || sebifee_status from config_sebifee_log where sebifee_id = {id}"));
    }

    [Fact]
    public void AccountSummaryShowsTheBoxAndGoRedirects()
    {
        var b = new Browser(SignIn);
        var p = b.Get("management/AccountSummary.aspx");
        // The (?i) flag makes the match case-insensitive, and [^>]* keeps it inside the
        // txtAccountName input tag; "none" or "inline" is appended to test the tag's display
        // style.
        const string box = "(?i)<input[^>]*\"txtAccountName\"[^>]*display:";
        Assert.Matches(box + "none", p.Html);
        // Picking radio item 1 (value S) must show the account box.
        var s = b.PostBack(p, "RadioButtonSelect$1", "", F("RadioButtonSelect", "S"));
        Assert.Matches(box + "inline", s.Html);
        // Picking item 0 (value A) hides it again.
        Assert.Matches(box + "none", b.PostBack(s, "RadioButtonSelect$0", "", F("RadioButtonSelect", "A")).Html);
        // The hidden field carries the account id that the lookup would set; Go answers with a
        // script that goes to the summary page with that id and the selected mode.
        var go = b.Click(s, "btnGo", "Go", F("txtAccountName_hidden", "42"));
        Assert.Contains("frm_AccountSummary.aspx?id=42&name=S", go.Html);
    }

    [Fact]
    public void InsuranceSlabsNumberedPerInsurerAndEdited()
    {
        // "Q" plus two random capital letters, such as "QMX"; slab codes are these letters plus a
        // three-digit number per insurer.
        string letters = "Q" + (char)('A' + Rnd.Next(26)) + (char)('A' + Rnd.Next(26));
        // Earlier slabs with the same letters are removed so numbering starts at 001; only 676
        // letter pairs exist, so runs can repeat them.
        Db.Exec($@"delete from master_inscommissionslab where inscommissionslab_code like '{letters}%';
            insert into tbl_master_insurername (insu_internalid, insu_nameofcompany) values ('{Key}', '{letters} Life');
            insert into tbl_master_products (prds_internalid, prds_description) values ('{Key}', 'Plan {Key}')");
        var b = new Browser(SignIn);
        // No txtmin is posted, so the first slab of a code starts at 0.01, as the expected rows
        // below show.
        var form = F("txtInsurerCompany", letters + " Life", "txtInsurerCompany_hidden", Key, "txtScheme", "Plan " + Key, "txtScheme_hidden", Key,
            "txtFromDate", "01-04-2026", "txtToDate", "31-03-2027", "txtrate", "5");
        var add = b.Get("management/frm_insurancecommissionslab_Add.aspx?id=ADD");

        // A minimum of 500 above a maximum of 100 is refused with the range message.
        var bad = b.Click(add, "btnSave", "Save", new Dictionary<string, string>(form) { ["txtmin"] = "500", ["txtmax"] = "100" });
        Assert.Contains("Maximum Range Should Be Greater Than Minimum Range", bad.Html);

        // A slab up to 1000 is saved under a new code.
        var first = b.Click(add, "btnSave", "Save", new Dictionary<string, string>(form) { ["txtmax"] = "1000" });
        Assert.Contains("MessageAlert('1','B','S')", first.Html);
        // The answered page prefills the next minimum as the saved maximum plus 0.01: 1000 + 0.01
        // = 1000.01.
        Assert.Equal("1000.01", first.Fields["txtmin"]);
        // Posted from the page after the first save, so this slab continues code 001 from 1000.01
        // up to 5000.
        var second = b.Click(first, "btnSave", "Save", F("txtmax", "5000", "txtrate", "4"));
        // No maximum is posted here, and this third slab of 001 is stored up to 999999999999.00.
        Assert.Contains("MessageAlert('1','B','')", b.Click(second, "btnSave", "Save", F("txtrate", "3")).Html);
        // A fresh ADD page with the same insurer and scheme starts the next code, 002, covering
        // the whole range.
        b.Click(b.Get("management/frm_insurancecommissionslab_Add.aspx?id=ADD"), "btnSave", "Save", form);
        // Lists every slab of this insurer as code:min-max in id order, so one string shows
        // numbering and ranges together.
        string slabs = $"select string_agg(inscommissionslab_code || ':' || inscommissionslab_minamount || '-' || inscommissionslab_maxamount, ' ' order by inscommissionslab_id) from master_inscommissionslab where inscommissionslab_company = '{Key}'";
        Assert.Equal($"{letters}001:0.01-1000.00 {letters}001:1000.01-5000.00 {letters}001:5000.01-999999999999.00 {letters}002:0.01-999999999999.00", Db.Scalar(slabs));

        // The lowest id under code 001, which is the 0.01-1000.00 slab.
        var id = Db.Scalar($"select min(inscommissionslab_id) from master_inscommissionslab where inscommissionslab_code = '{letters}001'").ToString();
        var edit = b.Get("management/frm_insurancecommissionslab_Add.aspx?id=" + id);
        // The edit page shows the stored maximum with two decimals.
        Assert.Equal("1000.00", edit.Fields["txtmax"]);
        // no slab is deleted: the next one starts after the new maximum; empty dates are saved as none
        b.Click(edit, "btnSave", "Save", F("txtmax", "2000", "txtFromDate", "", "txtToDate", ""));
        // Only the next slab's minimum moves, to 2000.01; its maximum of 5000 and the later slabs
        // stay.
        Assert.Equal($"{letters}001:0.01-2000.00 {letters}001:2000.01-5000.00 {letters}001:5000.01-999999999999.00 {letters}002:0.01-999999999999.00", Db.Scalar(slabs));
        // The coalesce is null only when both date columns are null, so this proves the two empty
        // dates were each saved as none.
        Assert.Equal(DBNull.Value, Db.Scalar($"select coalesce(inscommissionslab_effctivefrom, inscommissionslab_effectiveto) from master_inscommissionslab where inscommissionslab_id = {id}"));
        // Posted from the same edit page, so the dates it was loaded with are sent again along
        // with a maximum of 6000.
        b.Click(edit, "btnSave", "Save", F("txtmax", "6000"));
        // The new maximum passes the whole 2000.01-5000.00 slab, which no longer appears; the top
        // slab now starts at 6000.01.
        Assert.Equal($"{letters}001:0.01-6000.00 {letters}001:6000.01-999999999999.00 {letters}002:0.01-999999999999.00", Db.Scalar(slabs));
        // The dates posted from the edit page are stored again after being cleared in the save
        // before.
        Assert.Equal("2026-04-01|2027-03-31", Db.Scalar($"select inscommissionslab_effctivefrom::date || '|' || inscommissionslab_effectiveto::date from master_inscommissionslab where inscommissionslab_id = {id}"));

        // terms 1-10 and 11-100 without dates; the last slab of the first term range is edited and leaves the other range as it is
        var terms = b.Click(b.Get("management/frm_insurancecommissionslab_Add.aspx?id=ADD"), "btnSave", "Save", new Dictionary<string, string>(form) { ["txtmaxt"] = "10", ["txtFromDate"] = "", ["txtToDate"] = "" });
        // Posted from the page that the first term save answered, adding terms 11 to 100 under the
        // same code.
        b.Click(terms, "btnSave", "Save", F("txtmint", "11", "txtmaxt", "100", "txtFromDate", "", "txtToDate", ""));
        // Each row reads as minppt-maxppt:minamount:rate:start date, with "none" where the start
        // date is null.
        string ranges = $"select string_agg(inscommissionslab_minppt || '-' || inscommissionslab_maxppt || ':' || inscommissionslab_minamount || ':' || inscommissionslab_rate || ':' || coalesce(inscommissionslab_effctivefrom::text, 'none'), ' ' order by inscommissionslab_id) from master_inscommissionslab where inscommissionslab_code = '{letters}003'";
        Assert.Equal("1-10:0.01:5.0000:none 11-100:0.01:0.0000:none", Db.Scalar(ranges));
        // The lowest id under 003 is the 1-10 term row.
        var last = Db.Scalar($"select min(inscommissionslab_id) from master_inscommissionslab where inscommissionslab_code = '{letters}003'");
        // The edit must finish with status OK, and the check below shows the 11-100 row is left
        // unchanged.
        Assert.Equal(System.Net.HttpStatusCode.OK, b.Click(b.Get("management/frm_insurancecommissionslab_Add.aspx?id=" + last), "btnSave", "Save", F("txtrate", "6")).Status);
        Assert.Equal("1-10:0.01:6.0000:none 11-100:0.01:0.0000:none", Db.Scalar(ranges));
    }

    [Fact]
    public void DailyDeliveryJvGeneratedDeletedAndCancelResetsDates()
    {
        // Two delivery rows dated today for segment Seg, one with a positive amount (1500) and one
        // with a negative amount (-700).
        Db.Exec($@"insert into trans_cmdelivery (cmdelivery_companyid, cmdelivery_segmentid, cmdelivery_date, cmdelivery_customerid, cmdelivery_productid, cmdelivery_quantity, cmdelivery_amount)
            values ('COR0000001', {Seg}, current_date, 'C1', 1, 10, 1500), ('COR0000001', {Seg}, current_date, 'C2', 1, 5, -700)");
        // Signing in with segment Seg makes the page work only on the rows seeded above.
        var b = new Browser(SignIn.Replace("usersegid=1", "usersegid=" + Seg));
        var p = b.Get("management/DailyCMDeliveryJV.aspx");
        // The date field is expected in dd/MM/yyyy form, set to today on first load.
        string today = DateTime.Today.ToString("dd/MM/yyyy");
        Assert.Equal(today, p.Fields["DtFrom"]);
        // Sums debits and credits for Seg as "dr/cr"; coalesce turns no rows into "0/0".
        string jv = $"select coalesce(sum(accountsledger_amountdr), 0) || '/' || coalesce(sum(accountsledger_amountcr), 0) from trans_accountsledger where accountsledger_exchangesegmentid = '{Seg}'";

        // Show generates the JV: 1500 + 700 = 2200 is expected on each side, so the negative row
        // adds its absolute amount.
        Assert.Contains("JV generated successfully", b.PostBack(p, "GvDateDtl", "CB:Show~").Html);
        Assert.Equal("2200.0000/2200.0000", Db.Scalar(jv));
        // The same callback with ForGenOrDel set to D deletes the JV, leaving no ledger rows for
        // Seg.
        Assert.Contains("JV deleted successfully", b.PostBack(p, "GvDateDtl", "CB:Show~", F("ForGenOrDel", "D")).Html);
        Assert.Equal("0/0", Db.Scalar(jv));

        // Cancel is clicked with a different date posted, and the answered page still shows today.
        var c = b.Click(p, "CancelBtn", "Cancel", F("DtFrom", "01/01/2026"));
        Assert.Equal(today, c.Fields["DtFrom"]);
    }
}
