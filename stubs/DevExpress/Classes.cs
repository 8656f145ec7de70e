// STAND-IN for DevExpress (see Core.cs): the base control and shared types of DevExpress.Web.ASPxClasses.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxClasses;

public enum DefaultBoolean { True, False, Default }

public class CallbackEventArgsBase : EventArgs
{
    public CallbackEventArgsBase(string parameter) { Parameter = parameter; }
    public string Parameter { get; }
}
public delegate void CallbackEventHandlerBase(object source, CallbackEventArgsBase e);

public class CustomJSPropertiesEventArgs : EventArgs
{
    public CustomJSPropertiesEventArgs(Dictionary<string, object> properties) { Properties = properties; }
    public Dictionary<string, object> Properties { get; }
}
public delegate void CustomJSPropertiesEventHandler(object sender, CustomJSPropertiesEventArgs e);

/// <summary>Base of every stand-in control: client object, client events, JSProperties.</summary>
[ParseChildren(true), PersistChildren(false)]
public abstract class ASPxWebControl : WebControl
{
    readonly ClientSideEvents events = new();
    readonly Dictionary<string, object> js = new();
    protected ASPxWebControl() : base(HtmlTextWriterTag.Div) { }

    public string ClientInstanceName { get; set; }
    public ClientSideEvents ClientSideEvents => events;
    public bool ClientVisible { get => (bool?)ViewState["CV"] ?? true; set => ViewState["CV"] = value; }
    public bool ClientEnabled { get => (bool?)ViewState["CE"] ?? true; set => ViewState["CE"] = value; }
    public bool AutoPostBack { get => (bool?)ViewState["APB"] ?? DefaultAutoPostBack; set => ViewState["APB"] = value; }
    protected virtual bool DefaultAutoPostBack => false;
    /// <summary>Properties copied onto the client object (names should start with "cp").</summary>
    public Dictionary<string, object> JSProperties => js;
    /// <summary>Raises the control's CustomJSProperties event (declared by the controls that have one).</summary>
    protected virtual void OnCustomJSProperties(CustomJSPropertiesEventArgs e) { }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        Page.ClientScript.RegisterClientScriptBlock(typeof(ASPxWebControl), "dx", Dx.Css + "<script type=\"text/javascript\">" + Dx.Script + "</script>", false);
        Page.ClientScript.GetPostBackEventReference(this, "");
    }

    protected bool IsDisabled => !Enabled || !ClientEnabled;

    /// <summary>Writes the JSON of JSProperties (after CustomJSProperties) as data-cp on the next tag.</summary>
    protected void AddJsProperties(HtmlTextWriter w, string extraName = null, object extra = null)
    {
        OnCustomJSProperties(new CustomJSPropertiesEventArgs(js));
        var all = new Dictionary<string, object>(js);
        if (extraName != null) all[extraName] = extra;
        if (all.Count > 0) w.AddAttribute("data-cp", Dx.Json(all));
    }

    protected void AddVisibility(HtmlTextWriter w) { if (!ClientVisible) w.AddStyleAttribute(HtmlTextWriterStyle.Display, "none"); }

    /// <summary>The inline script that creates the client object.</summary>
    protected void RenderClientObject(HtmlTextWriter w, string type, string options)
    {
        w.Write("<script type=\"text/javascript\">dx.make('{0}',{1},{2},{3},{4},{{{5}}});</script>", type, Dx.Str(ClientID), Dx.Str(UniqueID),
            Dx.Str(ClientInstanceName ?? ClientID), events.ToJs(), options ?? "");
    }

    protected string ClientRef => "dx.c[" + Dx.Str(ClientID).Replace('"', '\'') + "]";
}

/// <summary>A container of ordinary markup inside a TabPage's ContentCollection (prefix dxw).</summary>
public class ContentControl : Control { }

public class ContentCollection : Collection<ContentControl>
{
    internal Control Owner;
    protected override void InsertItem(int index, ContentControl item)
    {
        base.InsertItem(index, item);
        Owner?.Controls.Add(item);
    }
}
