// STAND-IN for DevExpress ASPxPageControl (see Core.cs). Tabs switch on the client (a tab with
// NavigateUrl goes to that page); tabs with Visible=false are not rendered at all.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxTabControl;

/// <summary>
/// Inserting a tab renumbers every Index and adds the tab's content controls under the page
/// control. The active index lives in ViewState and is restored from a hidden input posted under
/// UniqueID. Render writes a tab and a panel only for visible tabs, falling back to the first
/// visible tab when the active one is hidden.
/// </summary>
public class TabPage
{
    public string Name { get; set; }
    public string Text { get; set; }
    public string NavigateUrl { get; set; }
    public bool Visible { get; set; } = true;
    public int Index { get; internal set; }
    public ContentCollection ContentCollection { get; } = new();
}

public class TabPageCollection : Collection<TabPage>
{
    readonly Control owner;
    internal TabPageCollection(Control owner) { this.owner = owner; }
    public TabPage FindByName(string name) => this.FirstOrDefault(t => t.Name == name);
    protected override void InsertItem(int index, TabPage item)
    {
        base.InsertItem(index, item);
        item.ContentCollection.Owner = owner;
        foreach (var c in item.ContentCollection) owner.Controls.Add(c);
        for (int i = 0; i < Count; i++) this[i].Index = i;
    }
}

public class ASPxPageControl : ASPxWebControl, IPostBackDataHandler
{
    public ASPxPageControl() { TabPages = new TabPageCollection(this); }
    public TabPageCollection TabPages { get; }
    /// <summary>Posted back from the client, so a tab chosen there stays active.</summary>
    public int ActiveTabIndex { get => (int?)ViewState["A"] ?? 0; set => ViewState["A"] = value; }
    public TabPage ActiveTabPage { get => ActiveTabIndex >= 0 && ActiveTabIndex < TabPages.Count ? TabPages[ActiveTabIndex] : null; set => ActiveTabIndex = value?.Index ?? -1; }

    public bool LoadPostData(string key, NameValueCollection post)
    {
        if (int.TryParse(post[UniqueID], out var i)) ActiveTabIndex = i;
        return false;
    }
    public void RaisePostDataChangedEvent() { }

    protected override void Render(HtmlTextWriter w)
    {
        var tabs = TabPages.Where(t => t.Visible).ToList();
        int active = ActiveTabPage?.Visible == true ? ActiveTabIndex : tabs.FirstOrDefault()?.Index ?? -1;
        AddAttributesToRender(w);
        AddVisibility(w);
        AddJsProperties(w);
        w.RenderBeginTag(HtmlTextWriterTag.Div);
        w.Write("<input type=\"hidden\" id=\"{0}_A\" name=\"{1}\" value=\"{2}\" /><div class=\"dxtc-strip\">", ClientID, UniqueID, active);
        foreach (var t in tabs)
            w.Write("<a href=\"#\" id=\"{0}_T{1}\" class=\"dxtc-tab{2}\" data-name=\"{3}\"{4} onclick=\"return {5}.tc({1})\">{6}</a>", ClientID, t.Index, t.Index == active ? " dxtc-act" : "",
                Dx.Attr(t.Name), t.NavigateUrl == null ? "" : " data-url=\"" + Dx.Attr(ResolveClientUrl(t.NavigateUrl)) + "\"", ClientRef, HttpUtility.HtmlEncode(t.Text ?? t.Name));
        w.Write("</div>");
        foreach (var t in tabs)
        {
            w.Write("<div id=\"{0}_C{1}\" class=\"dxtc-content\"{2}>", ClientID, t.Index, t.Index == active ? "" : " style=\"display:none\"");
            foreach (var c in t.ContentCollection) c.RenderControl(w);
            w.Write("</div>");
        }
        w.RenderEndTag();
        RenderClientObject(w, "pc", "apb:" + (AutoPostBack ? "true" : "false") + ",count:" + TabPages.Count);
    }
}
