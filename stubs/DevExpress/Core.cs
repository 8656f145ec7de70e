// STAND-IN for the DevExpress ASP.NET controls (DevExpress.Web.dll). No DevExpress code is used:
// this library is written from what the back office's code-behinds call and what its markup
// declares, and it renders plain HTML. It holds only those types and members.
//
// How the client side works (one script, registered once per page):
// - Every control emits, right after its element, a script that creates a global JS object named by
//   ClientInstanceName (or the ID) with the usual client methods (PerformCallback, GetValue, Show ...).
// - A "callback" (grid.PerformCallback, DeleteRow, a combo's PerformCallback, an upload's Upload) posts
//   the whole form by XHR as a normal postback with __EVENTTARGET = the control's UniqueID and
//   __EVENTARGUMENT = "<verb>:<arg>". The page runs its full postback cycle, the control raises its
//   server event (CustomCallback, RowDeleting, Callback, FileUploadComplete ...), the page renders,
//   and the script swaps only that control's element in the document, then copies the JSProperties
//   (data-cp attribute) onto the JS object and calls ClientSideEvents.EndCallback(s, e).
//   The page's own __VIEWSTATE is not touched, as with DevExpress callbacks; the grid keeps its own
//   state (filter row shown, edited row) in a hidden input inside its element.
// - A combo that posts back shows its rendered choice again once the form is sent: when the answer is a
//   file download the page stays, and a kept choice would re-raise SelectedIndexChanged on every callback.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Web;

namespace DevExpress.Web;

/// <summary>Client event handlers: each property holds a JS function text, e.g.
/// EndCallback="function(s, e) { alert(s.cpMessage); }". One class serves every control.</summary>
public class ClientSideEvents
{
    public string Init { get; set; }
    public string BeginCallback { get; set; }
    public string EndCallback { get; set; }
    public string CallbackError { get; set; }
    public string SelectedIndexChanged { get; set; }
    public string ValueChanged { get; set; }
    public string TextChanged { get; set; }
    public string DateChanged { get; set; }
    public string KeyUp { get; set; }
    public string KeyDown { get; set; }
    public string GotFocus { get; set; }
    public string LostFocus { get; set; }
    public string Click { get; set; }
    public string FileUploadComplete { get; set; }
    public string TabClick { get; set; }
    public string ActiveTabChanged { get; set; }
    public string Shown { get; set; }
    public string CloseUp { get; set; }

    internal string ToJs()
    {
        var sb = new StringBuilder("{");
        foreach (PropertyInfo p in GetType().GetProperties())
        {
            var v = p.GetValue(this, null) as string;
            if (string.IsNullOrEmpty(v)) continue;
            if (sb.Length > 1) sb.Append(',');
            sb.Append(p.Name).Append(':').Append(v);
        }
        return sb.Append('}').ToString();
    }
    internal bool Has(string name) => !string.IsNullOrEmpty(GetType().GetProperty(name)?.GetValue(this, null) as string);
}

internal static class Dx
{
    internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    internal static string Str(string s) => HttpUtility.JavaScriptStringEncode(s ?? "", true);
    internal static string Enc(object s) => HttpUtility.HtmlEncode(Convert.ToString(s, CultureInfo.CurrentCulture));
    internal static string Attr(string s) => HttpUtility.HtmlAttributeEncode(s ?? "");

    /// <summary>Plain JSON for JSProperties values.</summary>
    internal static string Json(object v)
    {
        switch (v)
        {
            case null: case DBNull _: return "null";
            case bool b: return b ? "true" : "false";
            case string s: return Str(s);
            case DateTime d: return Str(d.ToString("s"));
            case IDictionary d:
                var sb = new StringBuilder("{");
                foreach (DictionaryEntry e in d) sb.Append(sb.Length > 1 ? "," : "").Append(Str(e.Key.ToString())).Append(':').Append(Json(e.Value));
                return sb.Append('}').ToString();
            case IEnumerable l:
                var a = new List<string>();
                foreach (var o in l) a.Add(Json(o));
                return "[" + string.Join(",", a) + "]";
        }
        var tc = Type.GetTypeCode(v.GetType());
        if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal) return Convert.ToString(v, Inv);
        return Str(v.ToString());
    }

    internal static bool Same(object a, object b) =>
        a != null && b != null && string.Equals(Convert.ToString(a, Inv), Convert.ToString(b, Inv));

    internal static object To(object v, Type t)
    {
        if (v == null || t == null || t.IsInstanceOfType(v)) return v;
        try { return Convert.ChangeType(v, Nullable.GetUnderlyingType(t) ?? t, CultureInfo.CurrentCulture); } catch { return v; }
    }

    /// <summary>
    /// The client classes carry only a few of the methods that DevExpress client objects have; for
    /// a grid these are DeleteRow, StartEditRow, AddNewRow, UpdateEdit, CancelEdit, Refresh,
    /// ApplyFilter, ClearFilter and GetVisibleRowsOnPage. Any other DevExpress client method is
    /// undefined here, so calling it throws a TypeError. In dx.fd, "MMMM" gives the three-letter
    /// month, as "MMM" does, unlike the .NET format strings DevExpress follows, which give the full
    /// month name.
    /// </summary>
    internal const string Script = @"
var dx=window.dx||(window.dx={c:{}});
dx.ext=function(p,o){var r=Object.create(p);for(var k in o)r[k]=o[k];return r;};
dx.fire=function(c,n,e){var f=c.ev[n];if(f)f(c,e);return e;};
dx.ev=function(id,n,h){var c=dx.c[id];if(c)dx.fire(c,n,{htmlEvent:h});};
dx.make=function(t,id,uid,n,ev,o){var c=Object.create(dx[t]);c.id=id;c.uid=uid;c.ev=ev;for(var k in o)c[k]=o[k];dx.c[id]=c;if(n)window[n]=c;c.cp();dx.fire(c,'Init',{});return c;};
dx.cb=function(c,arg,done){var f=document.forms[0],fd=new FormData(f);fd.set('__EVENTTARGET',c.uid);fd.set('__EVENTARGUMENT',arg);dx.fire(c,'BeginCallback',{});
var x=new XMLHttpRequest();x.open('POST',f.action);x.onload=function(){var d=new DOMParser().parseFromString(x.responseText,'text/html'),n=d.getElementById(c.id),o=c.GetMainElement();
if(x.status!=200||!n||!o){if(window.console)console.error('callback failed',x.status);dx.fire(c,'CallbackError',{message:x.status+' '+x.statusText});return;}
n=document.importNode(n,true);o.parentNode.replaceChild(n,o);n.querySelectorAll('script').forEach(function(s){(0,eval)(s.text);});c.cp();if(done)done(n);dx.fire(c,'EndCallback',{});};x.send(fd);};
dx.base={GetMainElement:function(){return document.getElementById(this.id);},inp:function(){return this.GetMainElement();},
cp:function(){var m=this.GetMainElement(),s=m&&m.getAttribute('data-cp');if(s){var p=JSON.parse(s);for(var k in p)this[k]=p[k];}},
SetVisible:function(v){this.GetMainElement().style.display=v?'':'none';},GetVisible:function(){return this.GetMainElement().style.display!='none';},
SetEnabled:function(b){this.inp().disabled=!b;},GetEnabled:function(){return !this.inp().disabled;},Focus:function(){this.inp().focus();},
PerformCallback:function(a){dx.cb(this,'CB:'+(a==null?'':a));},
GetValue:function(){var v=this.inp().value;return v===''?null:v;},SetValue:function(v){this.inp().value=v==null?'':v;},
GetText:function(){return this.inp().value;},SetText:function(t){this.inp().value=t==null?'':t;},GetInputElement:function(){return this.inp();},
ch:function(n){var e=dx.fire(this,n||'TextChanged',{processOnServer:!!this.apb});dx.fire(this,'ValueChanged',{});if(e.processOnServer)__doPostBack(this.uid,'');return e.processOnServer;}};
dx.text=dx.base;
dx.grid=dx.ext(dx.base,{DeleteRow:function(i){if(this.conf&&!confirm(this.conf))return;dx.cb(this,'DEL:'+i);},
StartEditRow:function(i){dx.cb(this,'EDIT:'+i);},AddNewRow:function(){dx.cb(this,'NEW:');},UpdateEdit:function(){dx.cb(this,'UPD:');},
CancelEdit:function(){dx.cb(this,'CANCEL:');},Refresh:function(){dx.cb(this,'REF:');},ApplyFilter:function(){this.ft=Date.now();dx.cb(this,'FLT:');},ClearFilter:function(){dx.cb(this,'CLRF:');},
GetVisibleRowsOnPage:function(){return this.rows;},
fk:function(h){if(h.keyCode==13){this.ApplyFilter();return false;}return true;},fc:function(){if(!(Date.now()-this.ft<1000))this.ApplyFilter();}});
dx.combo=dx.ext(dx.base,{inp:function(){return document.getElementById(this.id+'_I');},
ph:function(){var o=this.inp().options[0];return o&&o.hasAttribute('data-ph')?1:0;},
GetSelectedIndex:function(){return this.inp().selectedIndex-this.ph();},SetSelectedIndex:function(i){this.inp().selectedIndex=i<0&&!this.ph()?-1:i+this.ph();this.sync();},
GetItem:function(i){var o=this.inp().options[i+this.ph()];return i>=0&&o?{index:i,text:o.text,value:o.value}:null;},
GetSelectedItem:function(){return this.GetItem(this.GetSelectedIndex());},GetItemCount:function(){return this.inp().options.length-this.ph();},
GetValue:function(){var i=this.GetSelectedItem();return i?i.value:null;},GetText:function(){var i=this.GetSelectedItem();return i?i.text:'';},
SetValue:function(v){var i;for(i=this.GetItemCount()-1;i>=0;i--)if(this.GetItem(i).value==v)break;this.SetSelectedIndex(i);},
SetText:function(t){var i;for(i=this.GetItemCount()-1;i>=0;i--)if(this.GetItem(i).text==t)break;this.SetSelectedIndex(i);},
AddItem:function(t,v){var s=this.inp();s.add(new Option(t,v==null?t:v));return this.GetItemCount()-1;},
ClearItems:function(){var s=this.inp();s.options.length=this.ph();this.sync();},
sync:function(){this.GetMainElement().querySelector('input').value=this.GetText();},
ch:function(){this.sync();var c=this;if(dx.base.ch.call(this,'SelectedIndexChanged'))setTimeout(function(){var s=c.inp(),o=[].filter.call(s.options,function(o){return o.defaultSelected;})[0];s.selectedIndex=o?o.index:-1;c.sync();});}});
dx.fd=function(d,f){var M=['Jan','Feb','Mar','Apr','May','Jun','Jul','Aug','Sep','Oct','Nov','Dec'],p=function(n){return (n<10?'0':'')+n;};
return f.replace(/yyyy|yy|MMMM|MMM|MM|M|dd|d|HH|H|mm|ss/g,function(t){switch(t){case'yyyy':return d.getFullYear();case'yy':return p(d.getFullYear()%100);
case'MMMM':case'MMM':return M[d.getMonth()];case'MM':return p(d.getMonth()+1);case'M':return d.getMonth()+1;case'dd':return p(d.getDate());case'd':return d.getDate();
case'HH':return p(d.getHours());case'H':return d.getHours();case'mm':return p(d.getMinutes());default:return p(d.getSeconds());}});};
dx.pd=function(s,f){if(!s)return null;var v=s.split(/[^0-9A-Za-z]+/),t=f.split(/[^A-Za-z]+/),y=1900,m=0,d=1,M='janfebmaraprmayjunjulaugsepoctnovdec';
for(var i=0;i<t.length&&i<v.length;i++){var k=t[i].charAt(0);if(k=='y')y=+v[i]<100?2000+(+v[i]):+v[i];else if(k=='d')d=+v[i];
else if(k=='M')m=t[i].length>2?M.indexOf(v[i].substr(0,3).toLowerCase())/3:v[i]-1;}var r=new Date(y,m,d);return isNaN(r)?null:r;};
dx.date=dx.ext(dx.base,{GetDate:function(){return dx.pd(this.inp().value,this.fmt);},SetDate:function(d){this.inp().value=d?dx.fd(d,this.fmt):'';},
GetValue:function(){return this.GetDate();},SetValue:function(d){this.SetDate(d);},ch:function(){dx.base.ch.call(this,'DateChanged');}});
dx.btn=dx.ext(dx.base,{DoClick:function(){this.inp().click();},ck:function(){return dx.fire(this,'Click',{processOnServer:!!this.apb}).processOnServer!==false;}});
dx.upl=dx.ext(dx.base,{inp:function(){return document.getElementById(this.id+'_I');},GetText:function(){return this.inp().value;},ClearText:function(){this.inp().value='';},
Upload:function(){var c=this;dx.cb(c,'UPL:',function(n){var r=JSON.parse(n.getAttribute('data-up')||'{}');dx.fire(c,'FileUploadComplete',{callbackData:r.d,isValid:r.v,errorText:r.e});});}});
dx.pc=dx.ext(dx.base,{inp:function(){return document.getElementById(this.id+'_A');},GetActiveTabIndex:function(){return +this.inp().value;},
GetTab:function(i){var c=this,h=document.getElementById(c.id+'_T'+i);return h?{index:i,name:h.getAttribute('data-name'),tabControl:c,GetVisible:function(){return h.style.display!='none';},
SetVisible:function(v){h.style.display=v?'':'none';},GetText:function(){return h.innerText;}}:null;},
GetTabByName:function(n){for(var i=0;i<this.count;i++){var t=this.GetTab(i);if(t&&t.name==n)return t;}return null;},
GetActiveTab:function(){return this.GetTab(this.GetActiveTabIndex());},SetActiveTab:function(t){this.SetActiveTabIndex(t.index);},
SetActiveTabIndex:function(i){this.inp().value=i;for(var j=0;j<this.count;j++){var h=document.getElementById(this.id+'_T'+j),b=document.getElementById(this.id+'_C'+j);
if(h)h.className=j==i?'dxtc-tab dxtc-act':'dxtc-tab';if(b)b.style.display=j==i?'':'none';}},
tc:function(i){var t=this.GetTab(i),e=dx.fire(this,'TabClick',{tab:t,cancel:false,processOnServer:!!this.apb});if(e.cancel)return false;
var u=document.getElementById(this.id+'_T'+i).getAttribute('data-url');if(u){location.href=u;return false;}
this.SetActiveTabIndex(i);dx.fire(this,'ActiveTabChanged',{tab:t});if(e.processOnServer)__doPostBack(this.uid,'');return false;}});
dx.pop=dx.ext(dx.base,{frame:function(){return document.getElementById(this.id+'_F');},sh:function(v){this.GetMainElement().style.display=v?'':'none';var m=document.getElementById(this.id+'_M');if(m)m.style.display=v?'':'none';},
Show:function(){this.sh(true);dx.fire(this,'Shown',{});},Hide:function(){this.sh(false);dx.fire(this,'CloseUp',{});},
IsVisible:function(){return this.GetMainElement().style.display!='none';},
SetContentUrl:function(u){var f=this.frame();if(f)f.src=u;},GetContentUrl:function(){var f=this.frame();return f?f.src:'';},
SetHeaderText:function(t){document.getElementById(this.id+'_H').innerText=t;}});
dx.hf=dx.ext(dx.base,{d:function(){return JSON.parse(this.GetMainElement().value||'{}');},w:function(d){this.GetMainElement().value=JSON.stringify(d);},
Get:function(k){return this.d()[k];},Set:function(k,v){var d=this.d();d[k]=v;this.w(d);},Contains:function(k){return k in this.d();},
Remove:function(k){var d=this.d();delete d[k];this.w(d);},Clear:function(){this.w({});}});
";
    /// <summary>
    /// One fixed stylesheet gives every control its look; DevExpress themes and skin settings are
    /// not applied here.
    /// </summary>
    internal const string Css = @"<style type=""text/css"">.dxgv{border-collapse:collapse;font:12px Verdana,sans-serif}.dxgv th,.dxgv td{border:1px solid #aaa;padding:3px 5px}.dxgv th{background:#dce6f4;text-align:left}
.dxgv input{width:95%}.dxgvError td{color:#c00}.dxtc-strip{border-bottom:1px solid #aaa;margin-bottom:4px}.dxtc-tab{display:inline-block;padding:4px 10px;border:1px solid #aaa;border-bottom:0;margin-right:2px;background:#eee;color:#000;text-decoration:none}
.dxtc-act{background:#fff;font-weight:bold}.dxpc{position:fixed;left:50%;top:50%;transform:translate(-50%,-50%);z-index:10001;background:#fff;border:1px solid #888}.dxpc-h{background:#dce6f4;padding:4px 8px;font-weight:bold}
.dxpc-x{float:right;cursor:pointer}.dxpc-m{position:fixed;left:0;top:0;right:0;bottom:0;background:rgba(0,0,0,.3);z-index:10000}a.dxDisabled{color:#999;cursor:default;text-decoration:none}</style>";
}
