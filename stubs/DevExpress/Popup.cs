// STAND-IN for DevExpress ASPxPopupControl (see Core.cs): a fixed, centred box with a header and close
// button, then an iframe (ContentUrl; also when there is no content) or the content controls.
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxPopupControl;

// Accepted from markup; the box is always centred in the window and closed by its button or Hide().
public enum PopupHorizontalAlign { NotSet, Center, WindowCenter }
public enum PopupVerticalAlign { NotSet, Middle, WindowCenter }
public enum CloseAction { CloseButton, OuterMouseClick, None }

public class PopupControlContentControl : ContentControl { }

public class ASPxPopupControl : ASPxWebControl
{
    public ASPxPopupControl() { ContentCollection = new() { Owner = this }; }
    public ContentCollection ContentCollection { get; }
    public string ContentUrl { get; set; }
    public string HeaderText { get; set; }
    public bool ShowHeader { get; set; } = true;
    public bool ShowCloseButton { get; set; } = true;
    public bool Modal { get; set; }
    public bool ShowOnPageLoad { get; set; }
    public bool AllowDragging { get; set; }
    public CloseAction CloseAction { get; set; }
    public PopupHorizontalAlign PopupHorizontalAlign { get; set; }
    public PopupVerticalAlign PopupVerticalAlign { get; set; }

    protected override void Render(HtmlTextWriter w)
    {
        string display = ShowOnPageLoad ? "" : "display:none;";
        if (Modal) w.Write("<div id=\"{0}_M\" class=\"dxpc-m\" style=\"{1}\"></div>", ClientID, display);
        w.Write("<div id=\"{0}\" class=\"dxpc {1}\" style=\"{2}{3}{4}\">", ClientID, CssClass, display, Width.IsEmpty ? "" : "width:" + Width + ";", Height.IsEmpty ? "" : "height:" + Height + ";");
        if (ShowHeader)
            w.Write("<div class=\"dxpc-h\">{0}<span id=\"{1}_H\">{2}</span></div>", ShowCloseButton ? "<span class=\"dxpc-x\" onclick=\"" + ClientRef + ".Hide()\">&#x2715;</span>" : "",
                ClientID, HttpUtility.HtmlEncode(HeaderText ?? ""));
        if (!string.IsNullOrEmpty(ContentUrl) || ContentCollection.Count == 0)
            w.Write("<iframe id=\"{0}_F\" src=\"{1}\" frameborder=\"0\" style=\"width:100%;height:{2}\"></iframe>", ClientID,
                Dx.Attr(string.IsNullOrEmpty(ContentUrl) ? "about:blank" : ResolveClientUrl(ContentUrl)), Height.IsEmpty ? "400px" : "calc(100% - 30px)");
        foreach (var c in ContentCollection) c.RenderControl(w);
        w.Write("</div>");
        RenderClientObject(w, "pop", null);
    }
}
