/*
 * Provides the shared harness for end-to-end tests against the site at a fixed local address.
 * Stack is an xUnit collection fixture: every class in the "stack" collection shares one instance,
 * whose constructor runs start.sh and whose Dispose runs "start.sh stop", unless
 * BACKOFFICE_RUNNING is "1". Browser keeps one HttpClient with a cookie container, signs in when
 * it is built, and turns each response into a Page. Page scrapes the current values of the form's
 * input, select and textarea elements, so a later Post can send them back with chosen overrides.
 * Db opens a fresh Npgsql connection on each call, to seed rows and to read back what the pages
 * wrote.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Npgsql;
using Xunit;

// Starts the whole stack once (start.sh) and stops it after the last test; with BACKOFFICE_RUNNING=1
// the tests use a stack that is already started.
public sealed class Stack : IDisposable
{
    /// <summary>
    /// Found once per process and used by Run both as the working directory and as the folder
    /// holding the scripts.
    /// </summary>
    public static readonly string Root = FindRoot();
    public const string BaseUrl = "http://127.0.0.1:8080/";
    /// <summary>
    /// With this set, neither the constructor nor Dispose runs a script, so tests hit whatever is
    /// already listening on BaseUrl.
    /// </summary>
    static readonly bool Running = Environment.GetEnvironmentVariable("BACKOFFICE_RUNNING") == "1";

    public Stack() { if (!Running) Run("start.sh"); }
    public void Dispose() { if (!Running) Run("start.sh", "stop"); }

    static string FindRoot()
    {
        // Starts at the test output folder and steps to each parent in turn; the first directory
        // that contains start.sh is returned.
        var dir = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    static void Run(params string[] args)
    {
        // The script is passed to bash as an argument, so it needs no execute permission; its
        // standard output is redirected.
        var psi = new ProcessStartInfo("bash") { WorkingDirectory = Root, RedirectStandardOutput = true };
        psi.ArgumentList.Add(Path.Combine(Root, args[0]));
        foreach (var a in args.Skip(1)) psi.ArgumentList.Add(a);
        using var p = Process.Start(psi);
        // The output is drained before WaitForExit, because a script that fills the pipe buffer
        // would otherwise block while this process waits for it to exit.
        p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        // A nonzero exit makes the fixture throw, which fails the collection's tests instead of
        // running them against a half-started stack.
        if (p.ExitCode != 0) throw new Exception(string.Join(" ", args) + " failed");
    }
}

/// <summary>
/// Classes marked [Collection("stack")] share one Stack, so the stack starts once for all of them,
/// and their tests don't run in parallel with each other.
/// </summary>
[CollectionDefinition("stack")]
public class StackCollection : ICollectionFixture<Stack> { }

// The database, for the rows a test puts in and reads back.
public static class Db
{
    public const string Conn = "Host=127.0.0.1;Database=backoffice;Username=backoffice;Password=backoffice";

    /// <summary>
    /// Returns the affected-row count from ExecuteNonQuery; one call may hold several statements
    /// separated by semicolons.
    /// </summary>
    public static int Exec(string sql)
    {
        using var c = new NpgsqlConnection(Conn);
        c.Open();
        using var cmd = new NpgsqlCommand(sql, c);
        return cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row, as Npgsql maps it: count(*) comes back as long
    /// and numeric as decimal, which is why tests compare against values such as 2L or 2000m.
    /// </summary>
    public static object Scalar(string sql)
    {
        using var c = new NpgsqlConnection(Conn);
        c.Open();
        using var cmd = new NpgsqlCommand(sql, c);
        return cmd.ExecuteScalar();
    }
}

// A page as a browser holds it: its html and the values its form would post.
public class Page
{
    /// <summary>
    /// Url is the relative path the page was requested at; Post resolves the form's action against
    /// it.
    /// </summary>
    public string Url, Html;
    public HttpStatusCode Status;
    public Dictionary<string, string> Fields = new Dictionary<string, string>();

    /// <summary>
    /// Tags are found by regex on the raw html; the select and textarea patterns capture inner text
    /// lazily, with Singleline so it may span lines.
    /// </summary>
    static readonly Regex Input = new Regex(@"<input\b[^>]*>", RegexOptions.IgnoreCase);
    static readonly Regex Select = new Regex(@"<select\b[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
    static readonly Regex Area = new Regex(@"<textarea\b[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

    /// <summary>
    /// Group 2 holds a double-quoted value and group 3 a single-quoted one; the result is
    /// HTML-decoded, or null when the attribute is absent. Example: Attr("&lt;input
    /// name='a&amp;amp;b'&gt;", "name") gives "a&amp;b".
    /// </summary>
    public static string Attr(string tag, string name)
    {
        var m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
        return m.Success ? WebUtility.HtmlDecode(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) : null;
    }

    public Page(string url, HttpStatusCode status, string html)
    {
        Url = url; Status = status; Html = html;
        foreach (Match m in Input.Matches(html))
        {
            // An input without a type attribute counts as text.
            string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
            // Buttons post only when clicked, and Click adds them then; files go through Post's
            // files argument.
            if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
            // Unchecked checkboxes and radios post nothing. In a radio group, the last checked one
            // is kept because later matches overwrite earlier ones.
            if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, @"\bchecked\b", RegexOptions.IgnoreCase)) continue;
            // A checked checkbox without a value posts "on"; any other input without a value posts
            // "".
            Fields[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
        }
        foreach (Match m in Select.Matches(html))
        {
            string name = Attr(m.Value, "name");
            if (name == null) continue;
            var options = Regex.Matches(m.Groups[1].Value, @"<option\b[^>]*>", RegexOptions.IgnoreCase).Select(o => o.Value).ToList();
            // Takes the option marked selected, or else the first option; an option without a
            // value attribute posts "".
            var chosen = options.FirstOrDefault(o => Regex.IsMatch(o, @"\bselected\b", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
            // A select with no options adds no field.
            if (chosen != null) Fields[name] = Attr(chosen, "value") ?? "";
        }
        // Textareas are read last, so on a name clash with an input or select, the textarea's
        // decoded text is kept.
        foreach (Match m in Area.Matches(html))
            if (Attr(m.Value, "name") is string name) Fields[name] = WebUtility.HtmlDecode(m.Groups[1].Value);
    }

    /// <summary>
    /// A case-sensitive substring test on the raw html, so tests must match text as the page
    /// encodes it.
    /// </summary>
    public bool Has(string text) => Html.Contains(text);
}

// A signed-in browser session against the started site.
public class Browser
{
    /// <summary>
    /// The cookie container carries the session cookie set at sign-in to every later request.
    /// Redirects are not followed, so a redirect comes back as a Page with that status.
    /// </summary>
    readonly HttpClient http;

    /// <summary>
    /// The query string is sent to SignIn.axd as given; tests pass "" to get a browser with no
    /// sign-in values and see how pages behave when the session is gone.
    /// </summary>
    public Browser(string signIn = "userid=1&LastCompany=COR0000001&LastFinYear=2026-2027&usersegid=1&userlastsegment=1&ExchangeSegmentID=1&LastSettNo=2026001N&userbranchHierarchy=1&KeyVal=1")
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(Stack.BaseUrl) };
        // The response is discarded; only the cookies it sets matter.
        Get("SignIn.axd?" + signIn);
    }

    public Page Get(string url) => Send(url, new HttpRequestMessage(HttpMethod.Get, url));

    // Posts the page's form back: its own fields, then the given ones (a null value removes a field).
    public Page Post(Page page, Dictionary<string, string> fields, Dictionary<string, (string name, byte[] data)> files = null)
    {
        // Works on a copy, so page.Fields is untouched and the same Page can be posted again with
        // other overrides.
        var all = new Dictionary<string, string>(page.Fields);
        foreach (var f in fields) if (f.Value == null) all.Remove(f.Key); else all[f.Key] = f.Value;
        HttpContent content;
        // Url-encoded when no files are given; otherwise multipart, with each field as a string
        // part followed by the file parts.
        if (files == null) content = new FormUrlEncodedContent(all);
        else
        {
            var multi = new MultipartFormDataContent();
            foreach (var f in all) multi.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files) multi.Add(new ByteArrayContent(f.Value.data), f.Key, f.Value.name);
            content = multi;
        }
        // Only the first form tag is used. With none, Value is "" and Attr returns null, so the
        // request goes to the page's own url.
        var action = Page.Attr(Regex.Match(page.Html, @"<form\b[^>]*>", RegexOptions.IgnoreCase).Value, "action");
        // The action resolves relative to the page's url, as in a browser: page
        // "management/TradeEntryNSE.aspx" with action "./TradeEntryNSE.aspx?x=1" gives
        // "management/TradeEntryNSE.aspx?x=1". The leading slash is trimmed so the url stays
        // relative to BaseAddress.
        var url = new Uri(new Uri(Stack.BaseUrl + page.Url.TrimStart('/')), action ?? "").PathAndQuery.TrimStart('/');
        return Send(url, new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
    }

    // A postback of a button or of __doPostBack(target, argument).
    public Page Click(Page page, string name, string value = "", Dictionary<string, string> fields = null)
    {
        // The button's name and value are set last, overriding any same-named entry in fields; the
        // caller's dictionary is copied, not changed.
        var f = new Dictionary<string, string>(fields ?? new Dictionary<string, string>()) { [name] = value };
        return Post(page, f);
    }

    public Page PostBack(Page page, string target, string argument = "", Dictionary<string, string> fields = null)
    {
        // Fills the two hidden fields that __doPostBack sets before it submits; the page's other
        // values are posted as scraped.
        var f = new Dictionary<string, string>(fields ?? new Dictionary<string, string>()) { ["__EVENTTARGET"] = target, ["__EVENTARGUMENT"] = argument };
        return Post(page, f);
    }

    /// <summary>
    /// Bypasses Page: a GET when there is no content, otherwise a POST, returning the unread
    /// response so callers can inspect headers or bytes.
    /// </summary>
    public HttpResponseMessage Raw(string url, HttpContent content = null) =>
        http.SendAsync(new HttpRequestMessage(content == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = content }).Result;

    Page Send(string url, HttpRequestMessage req)
    {
        // Blocks on the async calls. Every response, whatever its status, becomes a Page built
        // from its body, so tests check Status themselves.
        var res = http.SendAsync(req).Result;
        return new Page(url, res.StatusCode, res.Content.ReadAsStringAsync().Result);
    }
}
