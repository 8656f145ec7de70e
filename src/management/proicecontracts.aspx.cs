/*
 * Imports an uploaded .csv or .txt file into the database through a stored procedure.
 * BtnSave_Click saves the posted file under the SaveCSV folder and copies it to the folder named
 * by SaveCSVsql. It then passes that copy's path to SP_INSUP_ICXContractsCSV, with the module
 * InsertICXCSV and the session user id, and deletes both copies. Any exception along the way also
 * removes whatever copies exist and shows a generic error alert.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class management_ICEXContracts_iframe : System.Web.UI.Page
{
    FileInfo FIICXCSV;
    String TableName;
    /// <summary>
    /// InputName, InputType and InputValue are parallel arrays: index i of each describes one
    /// procedure parameter, so a parameter's name, type code and value must share an index.
    /// </summary>
    public String[] InputName = new String[20];
    public String[] InputType = new String[20];
    public String[] InputValue = new String[20];
    public String[] InputName1 = new String[20];
    public String[] InputType1 = new String[20];
    public String[] InputValue1 = new String[20];
    String t1;
    DataTable dt1 = new DataTable();
    FileInfo securitytxt;
    String[] lineSplit;
    String BenAccountNumber, dpId, date, isin, settlementId;

    string path, path1, FileName, s, pathHolding, pathRemat, time, UploadPath;
    string cannotParse;

    protected void Page_Load(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "height();", true);
    }
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {

            // A zero-length upload goes to the blank-file alert instead of being imported.
            if (ICXSelectFile.FileContent.Length != 0)
            {

                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;

                time = string.Empty;
                cannotParse = string.Empty;
                TransctionDescription TransctionDescriptionobj = new TransctionDescription();
                string FilePath = Path.GetFullPath(ICXSelectFile.PostedFile.FileName);
                FileName = Path.GetFileName(ICXSelectFile.PostedFile.FileName);
                if (!GenericMethod.IsImportFile(FileName))
                {
                    Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Only .csv or .txt files can be imported!');</script>");
                    return;
                }
                // The SaveCSV setting and the file name are joined by plain string concatenation
                // before being mapped to a server path, so an upload with the same name replaces
                // the earlier file.
                UploadPath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                ICXSelectFile.PostedFile.SaveAs(UploadPath);
                FIICXCSV = new FileInfo(UploadPath);
                path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
                // The overwrite flag replaces a file with the same name in the SaveCSVsql folder
                // instead of throwing.
                File.Copy(UploadPath, path, true);
                ClearArray();
                DBEngine objEngine1 = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                // Slots are filled out of index order, but only the index matters: slot 1 is
                // FilePath and slot 2 is ModifyUser.
                InputName[0] = "Module";
                InputName[2] = "ModifyUser";
                InputName[1] = "FilePath";
                InputType[0] = "V";
                InputType[2] = "I";
                InputType[1] = "V";
                InputValue[0] = "InsertICXCSV";
                // With no user id in session this ToString throws, which lands in the catch block
                // and removes both files.
                InputValue[2] = Session["userid"].ToString();
                InputValue[1] = path.Trim();
                SQLProcedures.SelectProcedureArr("SP_INSUP_ICXContractsCSV", InputName, InputType, InputValue);


                // The success alert is registered without looking at anything the procedure
                // returns.
                Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");

                // Both copies are removed once the procedure has run, so the files last only for
                // this request.
                if (File.Exists(UploadPath))
                {
                    File.Delete(UploadPath);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }

            }
            else
            {
                Page.ClientScript.RegisterStartupScript(GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }


        }
        catch (Exception)
        {
            // File.Exists returns false for a null or empty path, so these checks do nothing when
            // the failure came before UploadPath or path was set.
            if (File.Exists(UploadPath)) File.Delete(UploadPath);
            if (File.Exists(path)) File.Delete(path);
            Page.ClientScript.RegisterStartupScript(GetType(), "PageError", "<script language='javascript'>alert('Error importing. Please try again');</script>");
        }
    }
    /// <summary>
    /// Resets the parameter arrays before a new set of procedure parameters is filled in.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);

    }


}
