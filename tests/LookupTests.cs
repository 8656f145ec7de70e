/*
 * Tests the type-ahead lookup handler: each case inserts a row whose text starts with a fresh
 * name, checks that the page calls the lookup with the expected list and argument, asks the
 * handler for the first two letters and for text matching nothing, and then deletes the row. The
 * handler's answer is read as plain text lines of value, tab, text.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

// The type-ahead lists (src/Lookup.ashx, started by js/common.js from the pages' onkeyup): the page names
// the list, two typed letters offer the matching row as "value<TAB>text" (the value being what the page
// reads from the hidden box), and text that matches nothing offers only "No Record Found" with no value.
[Collection("stack")]
public class LookupTests
{
    /// <summary>
    /// Each case gives the page, the list name, its argument, an insert whose {0} takes the name
    /// and which returns the value the lookup must answer, and the expected text pattern.
    /// </summary>
    [Theory]
    [InlineData("management/AccountSummary.aspx", "SearchAccount", "",
        "insert into master_mainaccount (mainaccount_accountcode, mainaccount_name, mainaccount_referenceid) values ('ZA', '{0}', 990001) returning mainaccount_referenceid::text",
        "{0} [ZA]")]
    [InlineData("management/DutyRates_Int.aspx?id=Add", "GenericAjaxList", "Exchanges",
        "insert into master_exchange (exchange_name, exchange_shortname) values ('{0} Exchange', '{0}') returning exchange_id || '~{0}'",
        "{0} - {0} Exchange")]
    [InlineData("management/DutyRates_Int.aspx?id=Add", "GenericAjaxList", "UnderlyingAssets~1",
        "insert into master_products (products_name, products_shortname, products_exchangesegmentid) values ('{0}', 'ZG', 1) returning products_id || '~ZG'",
        "{0} [ZG]")]
    [InlineData("management/frm_insurancecommissionslab_Add.aspx?id=ADD", "SchemeDetail_new", "Scheme",
        "insert into tbl_master_products values ('{0}', '{0} Plan') returning prds_internalid", "{0} Plan")]
    [InlineData("management/frm_insurancecommissionslab_Add.aspx?id=ADD", "getCompanyByLetters", "Insurance-Life",
        "insert into tbl_master_insurername (insu_internalid, insu_nameofcompany) values ('{0}', '{0} Life') returning insu_internalid", "{0} Life")]
    [InlineData("management/management_fee.aspx?id=ADD", "GroupHrchyCH", "",
        "insert into master_chargegroup (chargegroup_code, chargegroup_name, chargegroup_type) values ('C{0}', '{0}', '2') returning chargegroup_code",
        "{0}[C{0}]")]
    [InlineData("management/frmNsdl_InstrunctionSlipsReceiptBook.aspx", "SearchClientIdbyDpId", "",
        "insert into master_nsdlclients (nsdlclients_dpid, nsdlclients_benaccountid, nsdlclients_benfirstholdername) values ('IN300999', '10009901', '{0}') returning '10009901~n~IN300999'",
        "{0} [NSDL IN30099910009901]")]
    [InlineData("management/frmNsdl_InstrunctionSlipsReceiptBook.aspx", "SearchClientIdbyDpId", "",
        "insert into master_cdslclients (cdslclients_dpid, cdslclients_boid, cdslclients_firstholdername) values ('12099900', '1209990000009901', '{0}') returning '9990000009901~c~12099900'",
        "{0} [CDSL 1209990000009901]")]
    [InlineData(null, "Clients", "",
        "insert into tbl_master_contact (cnt_internalid, cnt_firstname, cnt_lastname, cnt_ucc) values ('{0}', '{0}', 'Client', 'U1') returning cnt_internalid",
        "{0} Client [U1]")]
    public void TwoLettersOfferTheMatchingRow(string page, string list, string arg, string insert, string text)
    {
        // A new name each run, such as "Zq1a2b3c4d", so it matches only the row this case inserts.
        string name = "Zq" + Guid.NewGuid().ToString("N").Substring(0, 8);
        // The table name taken from the insert, used by the cleanup in finally.
        string table = Regex.Match(insert, @"insert into (\w+)").Groups[1].Value;
        var browser = new Browser();
        // The Clients case has no page; only the handler is checked.
        if (page != null)
        {
            // Decoded so that &#39; in the markup compares as a quote.
            string html = WebUtility.HtmlDecode(browser.Get(page).Html);
            // For SearchAccount with no argument this expects "(this,'SearchAccount',event)"; for
            // GenericAjaxList with Exchanges, "(this,'GenericAjaxList',event,'Exchanges')".
            Assert.Contains("(this,'" + list + "',event" + (arg == "" ? ")" : ",'" + arg + "')"), html);
        }
        // The insert's returning clause gives the value the list must answer, for example "id~Zq…"
        // for an exchange.
        string value = (string)Db.Scalar(string.Format(insert, name));
        try
        {
            string url = "Lookup.ashx?list=" + list + "&arg=" + Uri.EscapeDataString(arg) + "&q=";
            // "zQ" differs in case from the name's "Zq", so this only passes if matching ignores
            // case; the expected line is value, tab, text, newline.
            Assert.Contains(value + "\t" + string.Format(text, name) + "\n", browser.Raw(url + "zQ").Content.ReadAsStringAsync().Result);
            // The name plus "x" matches nothing, so the whole body is the no-match line, with an
            // empty value.
            Assert.Equal("\tNo Record Found\n", browser.Raw(url + name + "x").Content.ReadAsStringAsync().Result);
        }
        finally { Db.Exec("delete from " + table + " t where t::text like '%" + name + "%'"); }
    }

    [Fact]
    public void TypedTextIsAValueNotSql()
    {
        // The typed text is searched for as it stands, so text holding quotes and an always-true
        // comparison matches no account.
        var body = new Browser().Raw("Lookup.ashx?list=SearchAccount&q=" + Uri.EscapeDataString("x' or 1=1 or 'a'='")).Content.ReadAsStringAsync().Result;
        Assert.Equal("\tNo Record Found\n", body);
    }
}
