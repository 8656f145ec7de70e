/*
 * Imports closing-rate data from uploaded .csv or .txt files through the stored procedure
 * SP_INSUP_ClosingRates. Each upload is saved to the SaveCSV web folder and copied to the
 * SaveCSVsql location. The procedure is then called with a module name, that copied path and the
 * session user, and both copies are deleted afterwards. A market-stats file runs module
 * InsertMarketStats and an open-interest file runs UpdateMarketStats. If a market-stats file of
 * the same name is still in the SaveCSV folder, the page shows a Yes/No row, and btnYes_Click runs
 * the insert later using the name kept in hdfname.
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

using System.IO;
public partial class management_icexclosingRats_iframe : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState 
{
    FileInfo FIICXCSV;
    string TableName;
    string t1;
    FileInfo securitytxt;
    string[] lineSplit;
    string BenAccountNumber;
    string dpId;
    string date;
    string isin;
    string settlementId;
    /// <summary>
    /// Parallel parameter arrays for the procedure call: entry i of InputName, InputType and
    /// InputValue together describe one parameter, and only indexes 0 to 2 are filled here.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
  
    public string[] InputName1 = new string[20];
    public string[] InputType1 = new string[20];
    public string[] InputValue1 = new string[20];
    private DataTable dt1 = new DataTable();
    private string FilePath = "";
    string path = "";
    string path1 = "";
    /// <summary>
    /// Shared with the catch block of BtnSave_Click, which rebuilds the saved file's location from
    /// it to delete leftovers after a failure.
    /// </summary>
    string FileName = "";
    string s = "";
    string pathHolding = "";
    string pathRemat = "";
    string time = "";
    string cannotParse = "";
    protected void Page_Load(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "height();", true);
        // Hidden on every request, so the Yes/No row shows only on the response where
        // AlreadyUploaded turns it on.
        trYesNo.Visible = false;
        if (!IsPostBack)
        {
            // A missing segment id or a blank LastCompany in session calls URL() on the parent
            // window, since this page runs inside a frame.
            if (System.Web.HttpContext.Current.Session["usersegid"] == null || System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim() == "")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>parent.URL();</script>");
            }
     
        }
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        try
        {
            // Both inputs are checked before either is processed, so one wrongly typed file stops
            // the whole request with nothing imported.
            foreach (FileUpload upload in new FileUpload[] { MarketStatsSelectFile, OpenInterestSelectFile })
                if (upload.FileContent.Length != 0 && !GenericMethod.IsImportFile(upload.FileName))
                {
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Only .csv or .txt files can be imported!');</script>");
                    return;
                }
            if ((MarketStatsSelectFile.FileContent.Length) != 0)
            {
                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;
                time = string.Empty;
                cannotParse = string.Empty;

                TransctionDescription TD = new TransctionDescription();
                FilePath = System.IO.Path.GetFullPath(MarketStatsSelectFile.PostedFile.FileName);
                FileName = System.IO.Path.GetFileName(FilePath);
                this.hdfname.Value = FileName;
                // The target is the SaveCSV folder plus the bare client file name, so uploads with
                // the same name share one server file.
                string filepath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
                // Checked before SaveAs, because saving first would make the file always appear to
                // exist.
                bool exists = AlreadyUploaded(FileName);
                // The new upload overwrites any earlier copy before the early return, so a later
                // Yes imports the newest content.
                MarketStatsSelectFile.PostedFile.SaveAs(filepath);
                // Returning here also skips the open-interest file in this request.
                if (exists) return;

                FIICXCSV = new FileInfo(filepath);
                path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

                // The procedure receives the SaveCSVsql copy, not the web-folder copy, and
                // overwriting is allowed.
                File.Copy(filepath, path, true);

                // Resets the arrays so values from an earlier call in this request do not carry
                // over.
                ClearArray();
                DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                InputName[0] = "Module";
                InputName[2] = "ModifyUser";
                InputName[1] = "FilePath";
                InputType[0] = "V";
                InputType[2] = "I";
                InputType[1] = "V";
                InputValue[0] = "InsertMarketStats";
                InputValue[2] = Session["userid"].ToString();
                InputValue[1] = path.Trim();
                SQLProcedures.SelectProcedureArr("SP_INSUP_ClosingRates", InputName, InputType, InputValue);
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
                // Both copies are removed after a successful import, so a same-named leftover in
                // SaveCSV means an earlier upload is still waiting for Yes or No.
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            else if ((OpenInterestSelectFile.FileContent.Length) == 0)
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Selected File Cannot Be Blank!');</script>");
            }
        
            if ((OpenInterestSelectFile.FileContent.Length) != 0)
            {
                path = string.Empty;
                path1 = string.Empty;
                FileName = string.Empty;
                s = string.Empty;
                time = string.Empty;
                cannotParse = string.Empty;

                TransctionDescription TD = new TransctionDescription();
                // Unlike the market-stats branch, this path has no already-uploaded check and
                // always overwrites and imports.
                FilePath = System.IO.Path.GetFullPath(OpenInterestSelectFile.PostedFile.FileName);
                FileName = System.IO.Path.GetFileName(OpenInterestSelectFile.PostedFile.FileName);
                string filepath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
               

                OpenInterestSelectFile.PostedFile.SaveAs(filepath);

                FIICXCSV = new FileInfo(filepath);
                path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

                File.Copy(filepath, path, true);

                ClearArray();
                DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                InputName[0] = "Module";
                InputName[2] = "ModifyUser";
                InputName[1] = "FilePath";
                InputType[0] = "V";
                InputType[2] = "I";
                InputType[1] = "V";
                // The same procedure with module UpdateMarketStats, using the same three
                // parameters.
                InputValue[0] = "UpdateMarketStats";
                InputValue[2] = Session["userid"].ToString();
                InputValue[1] = path.Trim();
                SQLProcedures.SelectProcedureArr("SP_INSUP_ClosingRates", InputName, InputType, InputValue);
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
                if (File.Exists(filepath))
                {
                    File.Delete(filepath);
                }
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }
        catch (System.Exception ex)
        {
            // Deletes whichever copies exist for the current FileName and path; if the failure
            // came before they were set, path is empty and its check finds nothing.
            string filepath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            if (File.Exists(filepath)) File.Delete(filepath);
            if (File.Exists(path)) File.Delete(path);
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageError", "<script language='javascript'>alert('Error importing. Please try again');</script>");
        }
     }

    /// <summary>
    /// Looks up the FileName field, not the parameter; at its only call they hold the same value.
    /// On true it fills lblMessage, shows the Yes/No row and re-registers the height() script.
    /// </summary>
    private bool AlreadyUploaded(string Filename)
    {

        if (File.Exists(Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName)))
        {
            trYesNo.Visible = true;
            lblMessage.Text = "The File'" + FileName + "'Already Exists,Want To Replace?";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "JSct", "height();", true);
            return true;
        }
        else
        {
            return false;
        }
    }
    public void ClearArray()
    {

        // Each call clears indexes 0 through 18 of the 20-entry arrays.
        System.Array.Clear(InputName, 0, InputName.Length - 1);
        System.Array.Clear(InputType, 0, InputType.Length - 1);
        System.Array.Clear(InputValue, 0, InputValue.Length - 1);

    }


/// <summary>
/// Finishes a market-stats import that was held back for confirmation, reading the file that
/// BtnSave_Click already saved under the name stored in hdfname.
/// </summary>
protected void btnYes_Click(object sender, EventArgs e)
    {
        path = string.Empty;
        path1 = string.Empty;
        FileName = string.Empty;
        s = string.Empty;
        time = string.Empty;
        cannotParse = string.Empty;

        TransctionDescription TD = new TransctionDescription();
        // GetFileName strips any directory part from the hidden field value before it is joined to
        // the SaveCSV folder.
        FileName = System.IO.Path.GetFileName(hdfname.Value);
        string filepath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);

        FIICXCSV = new FileInfo(filepath);
        path = System.IO.Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);

        File.Copy(filepath, path, true);

        ClearArray();
        DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
        InputName[0] = "Module";
        InputName[2] = "ModifyUser";
        InputName[1] = "FilePath";
        InputType[0] = "V";
        InputType[2] = "I";
        InputType[1] = "V";
        // Always InsertMarketStats, because only the market-stats branch can ask for confirmation.
        InputValue[0] = "InsertMarketStats";
        InputValue[2] = Session["userid"].ToString();
        InputValue[1] = path.Trim();
        SQLProcedures.SelectProcedureArr("SP_INSUP_ClosingRates", InputName, InputType, InputValue);
        trYesNo.Visible = false;
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageScript", "<script language='javascript'>alert('Import Successfully!');</script>");
        if (File.Exists(filepath))
        {
            File.Delete(filepath);
        }
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
    /// <summary>
    /// Only hides the row; the saved file stays in SaveCSV, so the next upload with that name asks
    /// again.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        trYesNo.Visible = false;
    }
}
