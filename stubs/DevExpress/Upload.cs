// STAND-IN for DevExpress ASPxUploadControl (see Core.cs): <input type=file>; client Upload() posts the
// form by XHR, the server raises FileUploadComplete, and the client's FileUploadComplete gets
// e.callbackData / e.isValid / e.errorText.
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxUploadControl;

/// <summary>
/// On first access, UploadedFiles takes the request file posted under UniqueID, checks it against
/// size and then extension once, and caches it with its error text. A postback argument starting
/// with UPL raises FileUploadComplete with that result, and Render then writes the result as
/// data-up JSON on the file input.
/// </summary>
public class UploadedFile
{
    public HttpPostedFile PostedFile { get; internal set; }
    public string FileName => Path.GetFileName(PostedFile?.FileName ?? "");
    public int ContentLength => PostedFile?.ContentLength ?? 0;
    public byte[] FileBytes { get { var b = new byte[ContentLength]; if (b.Length > 0) { var s = PostedFile.InputStream; s.Position = 0; s.Read(b, 0, b.Length); } return b; } }
    public bool IsValid { get; internal set; }
    public void SaveAs(string fileName) => PostedFile.SaveAs(fileName);
}

public class FileUploadCompleteEventArgs : EventArgs
{
    public UploadedFile UploadedFile;
    public bool IsValid { get; set; }
    public string ErrorText { get; set; }
    public string CallbackData { get; set; }
}
public delegate void FileUploadCompleteEventHandler(object sender, FileUploadCompleteEventArgs e);

public class UploadControlValidationSettings
{
    /// <summary>Comma-separated, e.g. ".jpg,.png".</summary>
    public string AllowedFileExtensions { get; set; }
    public long MaxFileSize { get; set; }
    public string NotAllowedFileExtensionErrorText { get; set; } = "This file extension is not allowed";
    public string MaxFileSizeErrorText { get; set; } = "File size exceeds the maximum allowed size";
}

public class ASPxUploadControl : ASPxWebControl, IPostBackEventHandler
{
    UploadedFile file;
    string error;
    FileUploadCompleteEventArgs result;
    public UploadControlValidationSettings ValidationSettings { get; } = new();
    public bool ShowUploadButton { get; set; }
    public event FileUploadCompleteEventHandler FileUploadComplete;

    /// <summary>The posted file, checked against ValidationSettings (no file: not valid).</summary>
    public UploadedFile[] UploadedFiles
    {
        get
        {
            if (file == null)
            {
                var f = file = new UploadedFile { PostedFile = Page.Request.Files[UniqueID] };
                var v = ValidationSettings;
                var ext = v.AllowedFileExtensions;
                error = f.FileName.Length == 0 ? "" : v.MaxFileSize > 0 && f.ContentLength > v.MaxFileSize ? v.MaxFileSizeErrorText
                    : !string.IsNullOrEmpty(ext) && !ext.Split(',').Any(x => string.Equals(x.Trim(), Path.GetExtension(f.FileName), StringComparison.OrdinalIgnoreCase)) ? v.NotAllowedFileExtensionErrorText : null;
                f.IsValid = error == null;
            }
            return new[] { file };
        }
    }
    public bool HasFile => UploadedFiles[0].ContentLength > 0;
    public HttpPostedFile PostedFile => UploadedFiles[0].PostedFile;
    public string FileName => UploadedFiles[0].FileName;
    public byte[] FileBytes => UploadedFiles[0].FileBytes;
    public void SaveAs(string fileName) => UploadedFiles[0].SaveAs(fileName);

    public void RaisePostBackEvent(string arg)
    {
        if (!(arg ?? "").StartsWith("UPL")) return;
        var f = UploadedFiles[0];
        FileUploadComplete?.Invoke(this, result = new() { UploadedFile = f, IsValid = f.IsValid, ErrorText = error });
    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (Page.Form != null) Page.Form.Enctype = "multipart/form-data";
    }
    protected override void Render(HtmlTextWriter w)
    {
        var r = result;
        w.Write("<span id=\"{0}\"{1}><input type=\"file\" id=\"{0}_I\" name=\"{2}\"{3}{4} />", ClientID,
            r == null ? "" : " data-up=\"" + Dx.Attr("{\"d\":" + Dx.Json(r.CallbackData) + ",\"v\":" + Dx.Json(r.IsValid) + ",\"e\":" + Dx.Json(r.ErrorText) + "}") + "\"",
            UniqueID, Width.IsEmpty ? "" : " style=\"width:" + Width + "\"", IsDisabled ? " disabled=\"disabled\"" : "");
        if (ShowUploadButton) w.Write(" <a href=\"javascript:{0}.Upload();\">Upload</a>", ClientRef);
        w.Write("</span>");
        RenderClientObject(w, "upl", null);
    }
}
