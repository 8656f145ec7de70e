// STAND-IN for DevExpress ASPxHiddenField (see Core.cs): key/value pairs kept as JSON in one hidden
// input, read and written on the server (indexer, Get, Set, Contains, Remove) and the client (same names).
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Script.Serialization;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxHiddenField;

public class ASPxHiddenField : ASPxWebControl, IPostBackDataHandler
{
    Dictionary<string, object> values = new();
    public object this[string key] { get => Get(key); set => Set(key, value); }
    public object Get(string key) => values.TryGetValue(key, out var v) ? v : null;
    public void Set(string key, object value) => values[key] = value;
    public bool Contains(string key) => values.ContainsKey(key);
    public void Remove(string key) => values.Remove(key);
    public void Clear() => values.Clear();

    public bool LoadPostData(string key, NameValueCollection post)
    {
        if (post[UniqueID] is string s && s.Length > 0) values = new JavaScriptSerializer().Deserialize<Dictionary<string, object>>(s) ?? values;
        return false;
    }
    public void RaisePostDataChangedEvent() { }
    protected override void Render(HtmlTextWriter w)
    {
        w.Write("<input type=\"hidden\" id=\"{0}\" name=\"{1}\" value=\"{2}\" />", ClientID, UniqueID, Dx.Attr(new JavaScriptSerializer().Serialize(values)));
        RenderClientObject(w, "hf", null);
    }
}
