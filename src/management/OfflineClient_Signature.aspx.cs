/*
 * Manages offline signature files for the account whose id is in Session["KeyVal"]. Adding one
 * takes two steps. The upload control's complete event saves the posted file into a fresh
 * temporary folder and records its path in Session["location"]. The grid's RowInserting then takes
 * and clears that path, copies a file of at most 65536 bytes into the signatures folder under a
 * generated name, sets the stored-procedure insert parameters and deletes the temporary folder.
 * Deleting a row removes the database record and then the stored file; an ADD request hides the
 * detail tabs before the page initializes.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxGridView;
using System.Collections.Generic;
using DevExpress.Web.ASPxTabControl;
using System.IO;

public partial class management_OfflineClient_Signature : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    Converter objConverter = new Converter();
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    public String pageAccess = "";
    /// <summary>
    /// A relative folder mapped with Server.MapPath on each use; the database keeps only file names
    /// relative to it.
    /// </summary>
    public string NSDLofflineClientSignature_Path = "../Documents/OfflneSignatures/NSDL/";
    int ID;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Convert.ToInt32 turns a missing session value into 0.
        ID = Convert.ToInt32(HttpContext.Current.Session["KeyVal"]);
    }

    protected override void OnPreInit(EventArgs e)
    {
        // Done only on the first GET with id=ADD; postbacks skip this step.
        if (!IsPostBack && Request.QueryString["id"] == "ADD")
        {
            DisableTabPages();
        }
        base.OnPreInit(e);

    }

    /// <summary>
    /// Each FindByName result is used directly, so a tab name that isn't on the control throws
    /// NullReferenceException.
    /// </summary>
    public void DisableTabPages()
    {
        DevExpress.Web.ASPxTabControl.TabPage tabPage;

        tabPage = ASPxPageControl1.TabPages.FindByName("General");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("FirstHolder");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("SecondHolder");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("ThirdHolder");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Nominee");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("BankRelated");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("Address");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("AuthorizedSignatories");
        tabPage.Visible = false;
        tabPage = ASPxPageControl1.TabPages.FindByName("POADetail");
        tabPage.Visible = false;
    }

    protected void NSDLOfflineAccSig_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        // The key is parsed as base 10 from the grid's Id field.
        int key = Convert.ToInt32(e.Keys["Id"].ToString(), 10);
        // The file location is read before the record is deleted, since the record is its only
        // source.
        string[,] deleteFileLocation = oDBEngine.GetFieldValue("Trans_NSDLOfflineSignature", "NsdlOfflineSignature_Location", " NsdlOfflineSignature_ID= " + key, 1);
        oDBEngine.DeleteValue("Trans_NSDLOfflineSignature", " NsdlOfflineSignature_ID= " + key);
        String path = Server.MapPath(NSDLofflineClientSignature_Path) + deleteFileLocation[0, 0];
        // Every exception from the file removal, including the one raised for a missing file, is
        // caught and ignored, so the record deletion stands either way.
        try
        {
            System.IO.FileInfo file = new System.IO.FileInfo(path);
            if (file.Exists)
            {
                System.IO.File.Delete(path);
            }
            else
            {
                throw new FileNotFoundException();
            }
        }
        catch (FileNotFoundException)
        {

        }
        catch (System.Exception)
        {

        }

    }

    protected void NSDLOfflineAccSig_RowInserting(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
    {
        // Read and then cleared, so one upload feeds at most one insert.
        string uploadedPath = Convert.ToString(Session["location"]);
        Session["location"] = null;
        // An empty path, from no upload or a blank file name, cancels the insert.
        if (uploadedPath == "") { e.Cancel = true; return; }
        int accountId = int.Parse(HttpContext.Current.Session["KeyVal"].ToString());
        int createUser = int.Parse(HttpContext.Current.Session["userid"].ToString());
        string createDate = oDBEngine.GetDate().ToString();
        FileInfo uploadedFile = new FileInfo(uploadedPath);
        String fileName = Path.GetFileName(uploadedPath);
        long fileSize = uploadedFile.Length;
        // The copy and the insert parameters happen only for a non-empty name of at most 65536
        // bytes.
        if (fileName != "" && fileSize <= 65536)
        {
            string autoNo = objConverter.GetAutoGenerateNo();
            string SegmentID = HttpContext.Current.Session["usersegid"].ToString() + "_";
            // Segment id, underscore, user id, auto number and original name; segment "3", user
            // "12", number "X" and "a.jpg" give "3_12Xa.jpg".
            string signatureFileName = SegmentID + HttpContext.Current.Session["userid"].ToString() + autoNo + fileName;
            string strFullPath = Server.MapPath(NSDLofflineClientSignature_Path) + signatureFileName;
            // Overwrites any existing file with the same generated name.
            uploadedFile.CopyTo(strFullPath, true);
            AccSigDataSource.InsertCommand = "[Insert_NSDLOfflineContactSignature]";
            AccSigDataSource.InsertParameters.Add("AccId", TypeCode.Int32, accountId.ToString());
            AccSigDataSource.InsertParameters.Add("Signature_Location", TypeCode.String, signatureFileName);
            AccSigDataSource.InsertParameters.Add("FileSize", TypeCode.Int32, fileSize.ToString());
            AccSigDataSource.InsertParameters.Add("createUser", TypeCode.Int32, createUser.ToString());
        }
        // The temporary folder and its contents are removed whether or not the file was copied.
        Directory.Delete(uploadedFile.DirectoryName, true);
    }
    protected void selectSignatureFile_uploadComplete(object sender, DevExpress.Web.ASPxUploadControl.FileUploadCompleteEventArgs e)
    {
        // Only the first uploaded file is considered.
        if ((sender as DevExpress.Web.ASPxUploadControl.ASPxUploadControl).UploadedFiles[0].IsValid)
        {
            HttpPostedFile postedFile = (sender as DevExpress.Web.ASPxUploadControl.ASPxUploadControl).UploadedFiles[0].PostedFile;
            string uploadedName = Path.GetFileName(postedFile.FileName);
            if (uploadedName != "")
            {
                // A new GUID folder for each upload keeps files with the same name apart.
                string uploadFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(uploadFolder);
                string uploadedPath = Path.Combine(uploadFolder, uploadedName);
                postedFile.SaveAs(uploadedPath);
                Session["location"] = uploadedPath;
            }
            else
            {
                // Stores the blank name so that RowInserting cancels.
                Session["location"] = uploadedName;
            }
        }
    }

    protected void NSDLOfflineAccSig_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {

    }
}
