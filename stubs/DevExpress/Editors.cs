// STAND-IN for DevExpress editors (see Core.cs): ASPxTextBox, ASPxDateEdit, ASPxComboBox, ASPxButton.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors;

/// <summary>
/// Text, date and combo editors and a button keep their values in view state and read their posted
/// form field by UniqueID in LoadPost. A reported change makes the page raise TextChanged,
/// DateChanged or SelectedIndexChanged, and each editor renders a plain HTML input or select
/// followed by a client object. The combo box tracks its items through the collection's Changed
/// hook and saves them beside the base view state as a Pair.
/// </summary>
public enum EditFormat { Date, DateTime, Time, Custom }

public class EditPropertiesBase { public string DisplayFormatString { get; set; } }
public class TextBoxProperties : EditPropertiesBase { }
public class DateEditProperties : EditPropertiesBase { public EditFormat EditFormat { get; set; } public string EditFormatString { get; set; } }
public class ComboBoxProperties : EditPropertiesBase
{
    public ListEditItemCollection Items { get; } = new();
    [TypeConverter(typeof(TypeNameConverter))] public Type ValueType { get; set; }
    public string TextField { get; set; }
    public string ValueField { get; set; }
    public string DataSourceID { get; set; }
}

/// <summary>Lets markup write ValueType="System.Int32".</summary>
public class TypeNameConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext c, Type t) => t == typeof(string);
    public override object ConvertFrom(ITypeDescriptorContext c, CultureInfo ci, object v) => Type.GetType((string)v, false, true) ?? typeof(string);
}

public class ListEditItem
{
    object value;
    public ListEditItem() { }
    public ListEditItem(string text) { Text = text; }
    public ListEditItem(string text, object value) { Text = text; this.value = value; }
    public string Text { get; set; }
    /// <summary>An item made from text alone has its text as value.</summary>
    public object Value { get => value ?? Text; set => this.value = value; }
}

public class ListEditItemCollection : Collection<ListEditItem>
{
    internal Action Changed;
    public ListEditItem Add(string text) { var i = new ListEditItem(text); Add(i); return i; }
    public ListEditItem Add(string text, object value) { var i = new ListEditItem(text, value); Add(i); return i; }
    public ListEditItem FindByValue(object value) { int i = IndexOfValue(value); return i < 0 ? null : this[i]; }
    public ListEditItem FindByText(string text) { foreach (var i in this) if (i.Text == text) return i; return null; }
    public int IndexOfValue(object value) { for (int i = 0; i < Count; i++) if (Dx.Same(this[i].Value, value)) return i; return -1; }
    protected override void InsertItem(int index, ListEditItem item) { base.InsertItem(index, item); Changed?.Invoke(); }
    protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
    protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
}

/// <summary>Base of the editors; the grid's edit row creates these for its cells.</summary>
public abstract class ASPxEditBase : ASPxWebControl, IPostBackDataHandler
{
    public abstract object Value { get; set; }
    public bool ReadOnly { get; set; }
    public bool LoadPostData(string key, NameValueCollection post) => LoadPost(post);
    public void RaisePostDataChangedEvent() => OnChanged();
    protected abstract bool LoadPost(NameValueCollection post);
    protected virtual void OnChanged() { }

    /// <summary>Renders &lt;input&gt; with the control's id, name, style and client event hooks.</summary>
    protected void RenderInput(HtmlTextWriter w, string type, string value, string clientType, string options)
    {
        foreach (var h in new[] { "onkeyup:KeyUp", "onkeydown:KeyDown", "onfocus:GotFocus", "onblur:LostFocus" })
        {
            var p = h.Split(':');
            if (ClientSideEvents.Has(p[1])) Attributes[p[0]] = Attributes[p[0]] + ";dx.ev('" + ClientID + "','" + p[1] + "',event)";
        }
        Attributes["onchange"] = Attributes["onchange"] + ";" + ClientRef + ".ch()";
        AddAttributesToRender(w);
        AddVisibility(w);
        w.AddAttribute(HtmlTextWriterAttribute.Type, type);
        w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
        w.AddAttribute(HtmlTextWriterAttribute.Value, value);
        if (ReadOnly) w.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
        if (IsDisabled && Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        w.RenderBeginTag(HtmlTextWriterTag.Input);
        w.RenderEndTag();
        RenderClientObject(w, clientType, "apb:" + (AutoPostBack ? "true" : "false") + options);
    }
}

public class ASPxTextBox : ASPxEditBase
{
    public string Text { get => (string)ViewState["T"] ?? ""; set => ViewState["T"] = value; }
    public override object Value { get => Text.Length == 0 ? null : Text; set => Text = Convert.ToString(value); }
    public int MaxLength { get; set; }
    public event EventHandler TextChanged;
    protected override bool LoadPost(NameValueCollection post)
    {
        var v = post[UniqueID];
        if (v == null || v == Text) return false;
        Text = v;
        return true;
    }
    protected override void OnChanged() => TextChanged?.Invoke(this, EventArgs.Empty);
    protected override void Render(HtmlTextWriter w)
    {
        if (MaxLength > 0) w.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString());
        RenderInput(w, "text", Text, "text", null);
    }
}

public class ASPxDateEdit : ASPxEditBase
{
    /// <summary>A DateTime or null. Strings are parsed; "" clears.</summary>
    public override object Value
    {
        get => ViewState["V"];
        set
        {
            if (value == null || value is DBNull || (value is string s && s.Trim().Length == 0)) ViewState["V"] = null;
            else if (value is string t) ViewState["V"] = Parse(t) ?? Convert.ToDateTime(t);
            else ViewState["V"] = Convert.ToDateTime(value);
        }
    }
    public DateTime Date { get => (DateTime?)ViewState["V"] ?? DateTime.MinValue; set => ViewState["V"] = value; }
    public EditFormat EditFormat { get; set; }
    public string EditFormatString { get => (string)ViewState["F"]; set => ViewState["F"] = value; }
    /// <summary>Kept, not enforced.</summary>
    public DateTime MinDate { get; set; }
    public DateTime MaxDate { get; set; }
    public event EventHandler DateChanged;

    internal string Format
    {
        get
        {
            var f = EditFormatString;
            if (!string.IsNullOrEmpty(f)) return f;
            var d = CultureInfo.CurrentCulture.DateTimeFormat;
            return EditFormat == EditFormat.DateTime ? d.ShortDatePattern + " " + d.ShortTimePattern : d.ShortDatePattern;
        }
    }
    internal DateTime? Parse(string s)
    {
        if (DateTime.TryParseExact(s.Trim(), Format, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out var d)) return d;
        if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)) return d;
        return null;
    }
    protected override bool LoadPost(NameValueCollection post)
    {
        var v = post[UniqueID];
        if (v == null) return false;
        var old = Value;
        object nv = v.Trim().Length == 0 ? null : Parse(v);
        if (nv == null && v.Trim().Length > 0) return false;
        ViewState["V"] = nv;
        return !Equals(old, nv);
    }
    protected override void OnChanged() => DateChanged?.Invoke(this, EventArgs.Empty);
    protected override void Render(HtmlTextWriter w)
    {
        var v = (DateTime?)ViewState["V"];
        // In this stub the date editor is only a text box holding the date in Format, with no
        // drop-down calendar, unlike the DevExpress ASPxDateEdit, which opens a calendar popup.
        RenderInput(w, "text", v?.ToString(Format, CultureInfo.CurrentCulture) ?? "", "date", ",fmt:" + Dx.Str(Format));
    }
}

public class ASPxComboBox : ASPxEditBase, IPostBackEventHandler
{
    readonly ListEditItemCollection items = new();
    bool itemsDirty, bound;
    ListEditItem posted;
    int pendingIndex = -1; // SelectedIndex set (in markup) before its item exists
    public ASPxComboBox()
    {
        items.Changed = () =>
        {
            if (IsTrackingViewState) itemsDirty = true;
            if (pendingIndex >= 0 && pendingIndex < items.Count) { int i = pendingIndex; pendingIndex = -1; Value = items[i].Value; }
        };
    }

    public ListEditItemCollection Items => items;
    [TypeConverter(typeof(TypeNameConverter))]
    public Type ValueType { get; set; }
    public string TextField { get; set; }
    public string ValueField { get; set; }
    public object DataSource { get; set; }
    public string DataSourceID { get; set; }
    public event EventHandler SelectedIndexChanged;
    public event CallbackEventHandlerBase Callback;

    public override object Value
    {
        get { var i = SelectedItem; return i != null ? i.Value : ViewState["V"]; }
        set { posted = null; ViewState["V"] = value; }
    }
    public int SelectedIndex
    {
        get { Ensure(); return ViewState["V"] == null ? -1 : items.IndexOfValue(ViewState["V"]); }
        set { pendingIndex = value >= items.Count ? value : -1; Value = value >= 0 && value < items.Count ? items[value].Value : null; }
    }
    public ListEditItem SelectedItem
    {
        get { int i = SelectedIndex; return i >= 0 ? items[i] : posted; }
        set { Value = value?.Value; }
    }
    public string Text
    {
        get => SelectedItem?.Text ?? (string)ViewState["T"] ?? "";
        set { Ensure(); var i = items.FindByText(value); if (i != null) Value = i.Value; else { ViewState["V"] = null; ViewState["T"] = value; } }
    }

    void Ensure()
    {
        if (!bound && Page != null && !string.IsNullOrEmpty(DataSourceID) && (!Page.IsPostBack || items.Count == 0)) DataBind();
    }

    public override void DataBind()
    {
        OnDataBinding(EventArgs.Empty);
        bound = true;
        var data = ASPxGridView.ASPxGridView.Select(this, DataSource, DataSourceID);
        items.Clear();
        if (data == null) return;
        foreach (var o in data)
        {
            var t = string.IsNullOrEmpty(TextField ?? ValueField) ? o : System.Web.UI.DataBinder.Eval(o, TextField ?? ValueField);
            var v = string.IsNullOrEmpty(ValueField ?? TextField) ? o : System.Web.UI.DataBinder.Eval(o, ValueField ?? TextField);
            items.Add(new ListEditItem(Convert.ToString(t), Dx.To(v is DBNull ? null : v, ValueType)));
        }
    }

    protected override bool LoadPost(NameValueCollection post)
    {
        var v = post[UniqueID];
        if (v == null) return false;
        var old = Convert.ToString(Value, Dx.Inv);
        int i = items.IndexOfValue(v);
        if (v.Length == 0 && i < 0) { Value = null; return old.Length > 0; } // the blank placeholder
        if (i >= 0) Value = items[i].Value;
        else { Value = Dx.To(v, ValueType); posted = new ListEditItem(post[UniqueID + "$T"] ?? v, Value); }
        return old != v;
    }
    protected override void OnChanged() => SelectedIndexChanged?.Invoke(this, EventArgs.Empty);

    public void RaisePostBackEvent(string arg)
    {
        if (arg != null && arg.StartsWith("CB:")) Callback?.Invoke(this, new CallbackEventArgsBase(arg.Substring(3)));
    }

    protected override object SaveViewState()
    {
        var b = base.SaveViewState(); // may itself be a Pair (WebControl's), so always wrap it
        object[] a = null;
        if (itemsDirty)
        {
            a = new object[items.Count * 2];
            for (int i = 0; i < items.Count; i++) { a[2 * i] = items[i].Text; a[2 * i + 1] = items[i].Value; }
        }
        return new Pair(b, a);
    }
    protected override void LoadViewState(object state)
    {
        var p = (Pair)state;
        base.LoadViewState(p.First);
        if (p.Second is object[] a)
        {
            items.Clear();
            for (int i = 0; i < a.Length; i += 2) items.Add(new ListEditItem((string)a[i], a[i + 1]));
            itemsDirty = true;
        }
    }

    protected override void OnPreRender(EventArgs e) { Ensure(); base.OnPreRender(e); }

    protected override void Render(HtmlTextWriter w)
    {
        int sel = SelectedIndex;
        var all = new List<ListEditItem>(items);
        if (sel < 0 && posted != null) { all.Add(posted); sel = all.Count - 1; }
        w.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
        w.AddStyleAttribute(HtmlTextWriterStyle.Display, ClientVisible ? "inline-block" : "none");
        if (!Width.IsEmpty) w.AddStyleAttribute(HtmlTextWriterStyle.Width, Width.ToString());
        AddJsProperties(w);
        w.RenderBeginTag(HtmlTextWriterTag.Span);
        // In this stub the list is a native HTML select: its options are the items plus any posted
        // value missing from the list, and a hidden field carries the selected text. The
        // DevExpress ASPxComboBox instead renders its own text input with a drop-down item list.
        w.Write("<select id=\"{0}_I\" name=\"{1}\" onchange=\"{2}.ch()\"", ClientID, UniqueID, ClientRef);
        if (!string.IsNullOrEmpty(CssClass)) w.Write(" class=\"" + Dx.Attr(CssClass) + "\"");
        if (!Width.IsEmpty) w.Write(" style=\"width:100%\"");
        if (IsDisabled || ReadOnly) w.Write(" disabled=\"disabled\"");
        foreach (string k in Attributes.Keys) w.Write(" " + k + "=\"" + Dx.Attr(Attributes[k]) + "\"");
        w.Write(sel < 0 ? "><option value=\"\" data-ph=\"1\" selected=\"selected\"></option>" : ">");
        for (int i = 0; i < all.Count; i++)
            w.Write("<option value=\"{0}\"{1}>{2}</option>", Dx.Attr(Convert.ToString(all[i].Value, Dx.Inv)), i == sel ? " selected=\"selected\"" : "", Dx.Enc(all[i].Text));
        w.Write("</select><input type=\"hidden\" name=\"{0}$T\" value=\"{1}\" />", UniqueID, Dx.Attr(sel >= 0 ? all[sel].Text : ""));
        w.RenderEndTag();
        RenderClientObject(w, "combo", "apb:" + (AutoPostBack ? "true" : "false"));
    }
}

public class ASPxButton : ASPxWebControl, IPostBackEventHandler
{
    protected override bool DefaultAutoPostBack => true;
    public string Text { get => (string)ViewState["T"] ?? ""; set => ViewState["T"] = value; }
    public bool CausesValidation { get; set; } = true;
    public event EventHandler Click;
    public event CustomJSPropertiesEventHandler CustomJSProperties;
    protected override void OnCustomJSProperties(CustomJSPropertiesEventArgs e) => CustomJSProperties?.Invoke(this, e);

    public void RaisePostBackEvent(string arg)
    {
        if (CausesValidation) Page.Validate();
        Click?.Invoke(this, EventArgs.Empty);
    }
    protected override void Render(HtmlTextWriter w)
    {
        bool submit = AutoPostBack;
        AddAttributesToRender(w);
        AddJsProperties(w);
        AddVisibility(w);
        w.AddAttribute(HtmlTextWriterAttribute.Type, submit ? "submit" : "button");
        w.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
        w.AddAttribute(HtmlTextWriterAttribute.Value, Text);
        if (IsDisabled && Enabled) w.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        w.AddAttribute(HtmlTextWriterAttribute.Onclick, "return " + ClientRef + ".ck();");
        w.RenderBeginTag(HtmlTextWriterTag.Input);
        w.RenderEndTag();
        RenderClientObject(w, "btn", "apb:" + (AutoPostBack ? "true" : "false"));
    }
}
