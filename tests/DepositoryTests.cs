/*
 * Tests the depository receipt book, offline first holder and offline signature pages through a
 * signed-in Browser, checking page text and the rows or files they change. NsdlClient seeds one
 * client with a random id and returns it, and Choose builds the form that Show posts for that
 * client. Expired sessions are simulated with Browser(""), which must get the sign-off script
 * instead of page content. Tests that write files either restore the shipped bytes or delete what
 * they created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

// Depository: instruction slips receipt book, offline client first holder and signatures.
[Collection("stack")]
public class DepositoryTests
{
    /// <summary>
    /// Ends with "KeyVal=" so each test appends its own client key.
    /// </summary>
    const string SignIn = "userid=1&LastCompany=COR0000001&LastFinYear=2026-2027&usersegid=1&userlastsegment=1&ExchangeSegmentID=1&LastSettNo=2026001N&userbranchHierarchy=1&KeyVal=";
    static readonly Random Rnd = new Random();
    const string Book = "management/frmNsdl_InstrunctionSlipsReceiptBook.aspx";

    // An NSDL client with a ledger credit, a holding, a signature, and slips S1 (free), S2 (used), S3 (cancelled).
    static string NsdlClient()
    {
        // An eight-digit beneficiary id that is unlikely to repeat, so each test works on its own
        // client, ledger, holding and slips.
        string ben = Rnd.Next(10000000, 99999999).ToString();
        // The client row refers to branch 1; the conflict clause lets every run insert it without
        // failing when it already exists.
        Db.Exec("insert into tbl_master_branch values (1, 'Head Office') on conflict do nothing");
        Db.Exec($"insert into master_nsdlclients (nsdlclients_dpid, nsdlclients_benaccountid, nsdlclients_benfirstholdername, nsdlclients_branchid, nsdlclients_accountopeningdate) values ('IN300999', '{ben}', 'Asha {ben}', 1, '2020-05-01')");
        // Places the 1500 credit on the company's exchange segments whose membership type matches
        // the one named, one row for each segment the select returns.
        Db.Exec($@"insert into trans_accountsledger (accountsledger_transactiondate, accountsledger_mainaccountid, accountsledger_subaccountid, accountsledger_exchangesegmentid, accountsledger_companyid, accountsledger_amountcr)
            select '2026-01-05', 'SYSTM00043', '{ben}', exch_internalid, 'COR0000001', 1500 from tbl_master_companyexchange where exch_compid = 'COR0000001' and exch_membershiptype = 'NSE-CM'");
        // 10 × 125.5 = 1255, which the page shows as "1,255.00".
        Db.Exec($"insert into trans_nsdlholding (nsdlholding_benaccountid, nsdlholding_isin, nsdlholding_holdingdate, nsdlholding_quantity, nsdlholding_closingrate) values ('{ben}', 'INE000000001', '2026-01-05', 10, 125.5)");
        Db.Exec($"insert into master_dpclientsignature (dpclientsignature_clientid, dpclientsignature_holder, dpclientsignature_location) values ('{ben}', 'Asha', 'sign{ben}.png')");
        // The three slips are what the Show checks in the theory below answer on: status 0 is
        // accepted, while 1 and 3 are refused.
        Db.Exec($"insert into trans_dpslipsusage (dpslipsusage_dpid, dpslipsusage_benid, dpslipsusage_sliptype, dpslipsusage_slipnumber, dpslipsusage_status) values ('IN300999', '{ben}', '1', 'S1', 0), ('IN300999', '{ben}', '1', 'S2', 1), ('IN300999', '{ben}', '1', 'S3', 3)");
        return ben;
    }

    // The hidden values as the client lookup fills them (see db/70_depository.sql).
    static Dictionary<string, string> Choose(string ben, string slip, string segment = "n", string dpid = "IN300999") => new Dictionary<string, string>
    {
        ["txtclient"] = "Client " + ben, ["hiddenbenaccno"] = ben, ["hiddenSegment"] = segment, ["hiddenclientdpid"] = dpid,
        ["txtSlip"] = slip, ["ddlSlipType"] = "1", ["btnshow"] = "Show"
    };

    [Fact]
    public void ReceiptBookShowsClientAndSavesReceipt()
    {
        string ben = NsdlClient();
        var b = new Browser(SignIn + "1");
        var page = b.Get(Book);
        // With no client shown, Save only alerts that the grid is empty.
        Assert.True(b.Click(page, "btnsave", "Save").Has("alert('There is no record in grid')"));

        // Choose includes btnshow, so this post is the Show click for slip S1.
        var shown = b.Post(page, Choose(ben, "S1"));
        // A session that has expired gets the sign-off script, on a request and on Show or Save.
        var expired = new Browser("");
        // A first request without a session.
        Assert.True(expired.Get(Book).Has("SignOff();"));
        // A Show post, made from a page that was loaded while signed in.
        Assert.True(expired.Post(page, Choose(ben, "S1")).Has("SignOff();"));
        // A Save post, made from a page that already shows the client.
        Assert.True(expired.Click(shown, "btnsave", "Save", new Dictionary<string, string> { ["txt_totalNoOfInst"] = "2" }).Has("SignOff();"));
        // Checks the client name, the 1500.00 credit, the holding value and the signature file
        // name on the shown page; the Html is the failure message.
        Assert.True(shown.Has("Asha " + ben) && shown.Has("1500.00") && shown.Has("value=\"1,255.00\"") && shown.Has("sign" + ben + ".png"), shown.Html);
        var cleared = b.Click(shown, "btnrefresh", "Refresh");
        // Looks for the name as a whole cell, so the name must be gone from the grid.
        Assert.False(cleared.Has(">Asha " + ben + "<"));
        Assert.Equal("", cleared.Fields["txtclient"]);

        // Shows the client again, since Refresh cleared it.
        shown = b.Post(cleared, Choose(ben, "S1"));
        const string ask = "alert('Please enter the number of instructions and the dates')";
        // An empty instruction count asks for the count and dates.
        Assert.True(b.Click(shown, "btnsave", "Save", new Dictionary<string, string> { ["txt_totalNoOfInst"] = "" }).Has(ask));
        // A count with an empty transaction date gets the same message.
        Assert.True(b.Click(shown, "btnsave", "Save", new Dictionary<string, string> { ["txt_totalNoOfInst"] = "2", ["dtTransaction"] = "" }).Has(ask));
        // A slip that Show refused, or typed after Show, is not saved.
        const string again = "alert('Please press Show for the slip number entered')";
        // S3 is cancelled, so Show refuses it; a Save that follows is still refused.
        Assert.True(b.Click(b.Post(shown, Choose(ben, "S3")), "btnsave", "Save", new Dictionary<string, string> { ["txt_totalNoOfInst"] = "2" }).Has(again));
        // Here S3 is typed into the field after S1 was shown, without pressing Show again.
        Assert.True(b.Click(shown, "btnsave", "Save", new Dictionary<string, string> { ["txt_totalNoOfInst"] = "2", ["txtSlip"] = "S3" }).Has(again));
        var saved = b.Click(shown, "btnsave", "Save", new Dictionary<string, string> { ["txt_totalNoOfInst"] = "2" });
        // A good save answers with a redirect (302) to the inward register page.
        Assert.Equal(System.Net.HttpStatusCode.Found, saved.Status);
        Assert.True(saved.Has("slipsinwardregister.aspx"));
        // The register row stores the 2 instructions entered for slip S1.
        Assert.Equal(2, Db.Scalar($"select slipsinwardregister_instructions from trans_slipsinwardregister where slipsinwardregister_clientid = '{ben}' and slipsinwardregister_slipnumber = 'S1'"));
        // Saving marks S1 with status 1, the same status as the used slip S2.
        Assert.Equal(1, Db.Scalar($"select dpslipsusage_status from trans_dpslipsusage where dpslipsusage_benid = '{ben}' and dpslipsusage_slipnumber = 'S1'"));
    }

    [Theory]
    [InlineData("S2", "alert('The slip number entered has already been used')")]
    [InlineData("S3", "alert('The slip number entered is canceled')")]
    [InlineData("S9", "alert('No slip is found')")]
    public void ReceiptBookRefusesUsedCancelledAndUnknownSlips(string slip, string answer)
    {
        string ben = NsdlClient();
        var b = new Browser(SignIn + "1");
        // Each slip is sent to Show straight from a freshly loaded page.
        var shown = b.Post(b.Get(Book), Choose(ben, slip));
        Assert.True(shown.Has(answer), shown.Html);
        // A refused slip does not show the client.
        Assert.False(shown.Has("Asha " + ben));
    }

    [Fact]
    public void ReceiptBookShowsCdslClient()
    {
        // Opened on 29 February: the next AMC date falls in a year that may have no 29 February.
        string no = Rnd.Next(10000000, 99999999).ToString(), boid = "12099900" + no;
        // The opening date is 29 February, and the page must still work out the next AMC date in
        // later years.
        Db.Exec($"insert into master_cdslclients (cdslclients_dpid, cdslclients_boid, cdslclients_firstholdername, cdslclients_branchid, cdslclients_accountopeningdate) values ('12099900', '{boid}', 'Ravi {no}', 1, '2024-02-29')");
        Db.Exec($"insert into trans_cdslholding (cdslholding_boid, cdslholding_isin, cdslholding_holdingdate, cdslholding_quantity, cdslholding_closingrate) values ('{boid}', 'INE000000002', '2026-01-05', 4, 50)");
        // The slip row uses the eight digits after the depository id prefix and no status, so the
        // column default applies.
        Db.Exec($"insert into trans_dpslipsusage (dpslipsusage_dpid, dpslipsusage_benid, dpslipsusage_sliptype, dpslipsusage_slipnumber) values ('12099900', '{no}', '1', 'C1')");
        var b = new Browser(SignIn + "1");
        // The posted client number drops the first three characters of the 16-character BO id,
        // with segment "c" and the depository id.
        var shown = b.Post(b.Get(Book), Choose(boid.Substring(3), "C1", "c", "12099900"));
        // 4 × 50 = 200.00 is the holding value; no ledger rows are seeded for this client, so the
        // balance reads Rs. 0.00 Cr.
        Assert.True(shown.Has("Ravi " + no) && shown.Has(boid) && shown.Has("value=\"200.00\"") && shown.Has("Rs. 0.00 Cr."), shown.Html);
    }

    [Fact]
    public void FirstHolderLoadsAndSavesXmlFile()
    {
        // The client file shipped for the README's sign-in (userid 1, KeyVal 1); it is put back as it was.
        string file = Path.Combine(Stack.Root, "src/Documents/NSDLOfflineClientXML", "1offlineClientID1.xml");
        // The shipped bytes are kept so that finally can write the file back, whatever the test
        // does to it.
        byte[] shipped = File.ReadAllBytes(file);
        try
        {
            var b = new Browser(SignIn + "1");
            var page = b.Get("management/OfflineClient_FirstHolder.aspx");
            // These values come from the shipped file for client 1.
            Assert.Equal("Asha Rao", page.Fields["FirstHolderName"]);
            Assert.Equal("Y", page.Fields["FirstHolderSMSFacility"]);
            var expired = new Browser("");
            // Without a session, both loading and saving get the sign-off script.
            Assert.True(expired.Get("management/OfflineClient_FirstHolder.aspx").Has("SignOff();"));
            Assert.True(expired.Click(page, "btnSave", "Save").Has("SignOff();"));
            // Only the name and SMS choice change; the next load shows whether the save reached
            // the file.
            b.Click(page, "btnSave", "Save", new Dictionary<string, string> { ["FirstHolderName"] = "Asha M Rao", ["FirstHolderSMSFacility"] = "N" });

            var reopened = b.Get("management/OfflineClient_FirstHolder.aspx");
            Assert.Equal("Asha M Rao", reopened.Fields["FirstHolderName"]);
            Assert.Equal("N", reopened.Fields["FirstHolderSMSFacility"]);
            // A field that was not changed keeps its value from the file.
            Assert.Equal("ABCDE1234F", reopened.Fields["FirstHolderPAN"]);

            // In ADD mode only the first holder tab is rendered, not the general or signature
            // tabs.
            var add = b.Get("management/OfflineClient_FirstHolder.aspx?id=ADD");
            Assert.True(add.Has("data-name=\"FirstHolder\"") && !add.Has("data-name=\"General\"") && !add.Has("data-name=\"Signature\""));

            // Another client (KeyVal 2) with no file, in the same session: Save says so and leaves client 1's file alone.
            b.Get("SignIn.axd?" + SignIn + "2");
            var other = b.Get("management/OfflineClient_FirstHolder.aspx");
            // Save alerts that it failed and must not write into client 1's file.
            Assert.True(b.Click(other, "btnSave", "Save", new Dictionary<string, string> { ["FirstHolderName"] = "Ravi" }).Has("alert('The client details could not be saved')"));
            Assert.DoesNotContain("Ravi", File.ReadAllText(file));
        }
        finally { File.WriteAllBytes(file, shipped); }
    }

    [Fact]
    public void SignatureUploadListAndDelete()
    {
        // A random account key, so the signature rows and files belong to this run.
        int key = Rnd.Next(100000, 999999);
        string folder = Path.Combine(Stack.Root, "src/Documents/OfflneSignatures/NSDL");
        // The key becomes KeyVal, the account that the signatures are stored under.
        var b = new Browser(SignIn + key);
        const string url = "management/OfflineClient_Signature.aspx";
        Page Upload(string name, int size)
        {
            var page = b.Get(url);
            // The file is posted as an upload of that many zero bytes, with the file field as
            // event target.
            var done = b.Post(page, new Dictionary<string, string> { ["__EVENTTARGET"] = "selectSignatureFile", ["__EVENTARGUMENT"] = "UPL:" },
                new Dictionary<string, (string, byte[])> { ["selectSignatureFile"] = (name, new byte[size]) });
            // The HTML-encoded result marks an accepted upload with "v" true; any other answer,
            // such as the size error, is returned unchanged.
            if (!done.Has("&quot;v&quot;:true")) return done;
            // NEW and then UPD callbacks on the grid store the uploaded file as a row and answer
            // with the updated list.
            return b.PostBack(b.PostBack(done, "NSDLOfflineAccSig", "NEW:"), "NSDLOfflineAccSig", "UPD:");
        }
        Upload("a.png", 1000);
        var listed = Upload("b.png", 2000);
        // The list shows each file's size in bytes as its own cell.
        Assert.True(listed.Has(">1000<") && listed.Has(">2000<"), listed.Html);
        // 70000 bytes is over the size limit, so the upload is refused.
        Assert.True(Upload("big.png", 70000).Has("File size exceeds"));
        // NEW and UPD with no upload still answer with status OK, and the count below shows no row
        // was added.
        var none = b.PostBack(b.PostBack(b.Get(url), "NSDLOfflineAccSig", "NEW:"), "NSDLOfflineAccSig", "UPD:");
        Assert.Equal(System.Net.HttpStatusCode.OK, none.Status);
        Assert.Equal(2L, Db.Scalar($"select count(*) from trans_nsdlofflinesignature where nsdlofflinesignature_accountid = {key}"));

        // The oldest row is the 1000-byte file, and its stored location is the file name on disk.
        string first = (string)Db.Scalar($"select nsdlofflinesignature_location from trans_nsdlofflinesignature where nsdlofflinesignature_accountid = {key} order by nsdlofflinesignature_id limit 1");
        Assert.True(File.Exists(Path.Combine(folder, first)) && listed.Has(first));
        // DEL:0 deletes the grid's first row, which removes both its row and its file.
        var deleted = b.PostBack(b.Get(url), "NSDLOfflineAccSig", "DEL:0");
        Assert.False(deleted.Has(">1000<"));
        Assert.False(File.Exists(Path.Combine(folder, first)));
        Assert.Equal(1L, Db.Scalar($"select count(*) from trans_nsdlofflinesignature where nsdlofflinesignature_accountid = {key}"));

        // In ADD mode only the signature tab is rendered.
        var add = b.Get(url + "?id=ADD");
        Assert.True(add.Has("data-name=\"Signature\"") && !add.Has("data-name=\"General\"") && !add.Has("data-name=\"FirstHolder\""));
        // The row that is left and its file are removed so that no run leaves files in the folder.
        File.Delete(Path.Combine(folder, (string)Db.Scalar($"select nsdlofflinesignature_location from trans_nsdlofflinesignature where nsdlofflinesignature_accountid = {key}")));
        Db.Exec($"delete from trans_nsdlofflinesignature where nsdlofflinesignature_accountid = {key}");
    }
}
