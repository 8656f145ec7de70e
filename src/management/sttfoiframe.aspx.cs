/*
 * Imports a comma-separated STT file in one of two record layouts, chosen by radio buttons, and
 * loads it through a stored procedure. sttinsert saves the upload, writes a copy into the
 * SaveCSVsql folder with extra trailing commas on some record types, and asks the procedure
 * whether data for the file's date already exists. If none exists, it inserts at once and deletes
 * both files. Otherwise it shows a Yes/No row and keeps the file paths in view state and the date
 * in session. btnYes_Click then deletes the existing data and inserts again, while btnNo_Click
 * only deletes the files.
 */
using System;
using System.Configuration;
using System.Data;
using System.Linq;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;

public partial class management_sttfoiframe : System.Web.UI.Page
{
    #region PreInit
    /// <summary>
    /// The access check runs only on the first request; postbacks such as the save and Yes/No
    /// clicks skip it.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            string url = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(url);
         

        }
    }
    #endregion

    /// <summary>
    /// Parallel parameter arrays shared by every procedure call on this page: index i of each gives
    /// one parameter's name, type code and value.
    /// </summary>
    public string[] InputName = new string[20];
    public string[] InputType = new string[20];
    public string[] InputValue = new string[20];
    DBEngine oDBEngine = new DBEngine(string.Empty);

    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
        // The confirmation row starts hidden; only sttinsert shows it, and only when data for the
        // file's date already exists.
        if(!IsPostBack)
        {
            lblYesNo.Text = "";
            trYesNo.Style["display"] = "none";
        }
    }

    /// <summary>
    /// Resets the shared parameter arrays so a new call does not carry values set for an earlier
    /// one.
    /// </summary>
    public void ClearArray()
    {
        Array.Clear(InputName, 0, InputName.Length - 1);
        Array.Clear(InputType, 0, InputType.Length - 1);
        Array.Clear(InputValue, 0, InputValue.Length - 1);
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        sttinsert();

    }
    /// <summary>
    /// Holds the split fields of the line most recently read; after the read loop it still holds
    /// the file's last line, whose second field supplies the date.
    /// </summary>
    string[] arr;
    string path;
    /// <summary>
    /// Collects the rewritten file in memory, each line ending in a bare '\n', before it is written
    /// out in one go.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// The catch block at the end handles errors from any step below, such as an empty file (arr
    /// left null), a last line with no second field or a date that cannot be parsed. It reports
    /// them in importstatus and removes both files.
    /// </summary>
    private void sttinsert()
    {
        try
        {

            string FilePath = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string FileName = Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            if (!GenericMethod.IsImportFile(FileName))
            {
                importstatus.Text = "Only .csv or .txt files can be imported<br>";
                return;
            }
            // Both paths go into view state so that btnYes_Click, btnNo_Click and filedel can find
            // the same files on a later postback.
            ViewState["UploadPath"] = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            OFDSelectFile.PostedFile.SaveAs((string)ViewState["UploadPath"]);
            FileInfo uploadedFile = new FileInfo((string)ViewState["UploadPath"]);
            path = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            ViewState["path"] = path;

            // First layout: records are padded by type. For example "40,A,B" becomes "40,A,B,,",
            // which splits into five fields instead of three.
            if (rdBtnmencodestt1.Checked)
            { //mencode stt
                string sLine = "";
                using (StreamReader readFile = new StreamReader(uploadedFile.ToString()))
                {
                    while ((sLine = readFile.ReadLine()) != null)
                    {
                        arr = sLine.Split(',');
                        if (arr[0] == "10")
                        {
                            // Thirteen commas add thirteen empty fields to a "10" record; "20"
                            // records get twelve.
                            sLine = sLine + ",,,,,,,,,,,,,";
                            sb.Append(sLine + '\n');
                        }
                        if (arr[0] == "20")
                        {
                            sLine = sLine + ",,,,,,,,,,,,";
                            sb.Append(sLine + '\n');
                        }
                        // Each line is appended only once: a "10" or "20" line fails the "40" test
                        // and then also fails the else-if, so it is not written a second time.
                        if (arr[0] == "40")
                        {
                            sLine = sLine + ",,";
                            sb.Append(sLine + '\n');
                        }
                        else if (arr[0] != "10" && arr[0] != "20" && arr[0] != "40")
                        {
                            sb.Append(sLine + '\n');
                        }

                    }
                }
                // The procedure is given this rewritten file at path, not the upload, and any
                // existing file with that name is overwritten.
                StreamWriter outfile = new StreamWriter(path);
                outfile.Write(sb);
                outfile.Close();
                // Without a user id in session, nothing is sent to the database, no status is
                // shown and both files stay in place.
                if (Session["userid"] != null)
                {
                    DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

                    ClearArray();
                    InputName[0] = "Module";
                    InputName[1] = "Date";
                    InputName[2] = "ModifyUser";
                    InputName[3] = "ExcSegmt";
                    InputName[4] = "ExchangeTrades_CompanyID";
                    InputName[5] = "FilePath";
                    InputType[0] = "V";
                    InputType[1] = "D";
                    InputType[2] = "I";
                    InputType[3] = "I";
                    InputType[4] = "C";
                    InputType[5] = "V";
                    InputValue[0] = "Select_Stt_ByDate";
                    // The date comes from the second field of the file's last line; the same
                    // string is kept in session for btnYes_Click.
                    InputValue[1] = Convert.ToDateTime(arr[1]).ToString();
                    InputValue[2] = Session["userid"].ToString();
                    InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                    InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                    InputValue[5] = path.Trim();
                    Session["TmpDate"] = Convert.ToDateTime(arr[1]).ToString();
                    // With the module Select_Stt_ByDate, the returned rows decide what happens
                    // next. Any row shows the Yes/No prompt and keeps both files for a later
                    // click, while no rows lead straight to the insert.
                    DataTable dt = SQLProcedures.SelectProcedureArr("SP_INSUP_STTFOCSV", InputName, InputType, InputValue);
                    if (dt.Rows.Count > 0)
                    {
                        lblYesNo.Text = "";
                        trYesNo.Style["display"] = "";
                        lblYesNo.Text = "STT For Date Already Exists ! Import Again?";
                    }
                    else
                    {
                        ClearArray();
                        InputName[0] = "Module";
                        InputName[1] = "Date";
                        InputName[2] = "ModifyUser";
                        InputName[3] = "ExcSegmt";
                        InputName[4] = "ExchangeTrades_CompanyID";
                        InputName[5] = "FilePath";
                        InputType[0] = "V";
                        InputType[1] = "D";
                        InputType[2] = "I";
                        InputType[3] = "I";
                        InputType[4] = "C";
                        InputType[5] = "V";
                        // The insert sends the same six parameters, changing only the module, and
                        // deletes both files once it has run.
                        InputValue[0] = "InsertSTTFODataCSV";
                        InputValue[1] = Convert.ToDateTime(arr[1]).ToString();
                        InputValue[2] = Session["userid"].ToString();
                        InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                        InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                        InputValue[5] = path.Trim();
                        SQLProcedures.SelectProcedureArr("SP_INSUP_STTFOCSV", InputName, InputType, InputValue);
                        importstatus.Text = "File " + HttpUtility.HtmlEncode(FileName) + "Successfully Uploaded<br>";

                        filedel();

                    }

                }
            }
            else
            { //mencode stt2
                // Second layout: "30" records get twelve trailing commas and "50" records get two.
                string aLine = "";
                using (StreamReader readFile = new StreamReader(uploadedFile.ToString()))
                {
                    while ((aLine = readFile.ReadLine()) != null)
                    {
                        arr = aLine.Split(',');
                        if (arr[0] == "30")
                        {
                            aLine = aLine + ",,,,,,,,,,,,";
                            sb.Append(aLine + '\n');
                        }
                        if (arr[0] == "50")
                        {
                            aLine = aLine + ",,";
                            sb.Append(aLine + '\n');
                        }

                        else if (arr[0] != "10" && arr[0] != "50" && arr[0] != "30")
                        {
                            sb.Append(aLine + '\n');
                        }


                    }
                }
                StreamWriter outfile = new StreamWriter(path);
                outfile.Write(sb);
                outfile.Close();
                if (Session["userid"] != null)
                {
                    DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

                    ClearArray();
                    InputName[0] = "Module";
                    InputName[1] = "Date";
                    InputName[2] = "ModifyUser";
                    InputName[3] = "ExcSegmt";
                    InputName[4] = "ExchangeTrades_CompanyID";
                    InputName[5] = "FilePath";
                    InputType[0] = "V";
                    InputType[1] = "D";
                    InputType[2] = "I";
                    InputType[3] = "I";
                    InputType[4] = "C";
                    InputType[5] = "V";
                    InputValue[0] = "Select_Stt_ByDate";
                    InputValue[1] = Convert.ToDateTime(arr[1]).ToString();
                    InputValue[2] = Session["userid"].ToString();
                    InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                    InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                    InputValue[5] = path.Trim();
                    Session["TmpDate"] = Convert.ToDateTime(arr[1]).ToString();
                    // Same existence check as the first layout, made against SP_INSUP_STT2FOCSV.
                    DataTable dt1 = SQLProcedures.SelectProcedureArr("SP_INSUP_STT2FOCSV", InputName, InputType, InputValue);
                    if (dt1.Rows.Count > 0)
                    {
                        lblYesNo.Text = "";
                        trYesNo.Style["display"] = "";
                        lblYesNo.Text = "STT For Date Already Exists ! Import Again?";
                    }
                    else
                    {
                        ClearArray();
                        InputName[0] = "Module";
                        InputName[1] = "Date";
                        InputName[2] = "ModifyUser";
                        InputName[3] = "ExcSegmt";
                        InputName[4] = "ExchangeTrades_CompanyID";
                        InputName[5] = "FilePath";
                        InputType[0] = "V";
                        InputType[1] = "D";
                        InputType[2] = "I";
                        InputType[3] = "I";
                        InputType[4] = "C";
                        InputType[5] = "V";
                        InputValue[0] = "InsertSTTFODataCSV";
                        InputValue[1] = Convert.ToDateTime(arr[1]).ToString();
                        InputValue[2] = Session["userid"].ToString();
                        InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
                        InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
                        InputValue[5] = path.Trim();
                        SQLProcedures.SelectProcedureArr("SP_INSUP_STT2FOCSV", InputName, InputType, InputValue);
                        importstatus.Text = "File " + HttpUtility.HtmlEncode(FileName) + "Successfully Uploaded<br>";

                        filedel();

                    }

                }

            }
        }
        catch (Exception ex)
        {
            // The exception message is HTML-encoded before it goes into the status label. The
            // Yes/No row is hidden so no confirmation can follow a failed import.
            importstatus.Text = HttpUtility.HtmlEncode(ex.Message) + "<br>";
            importstatus.Text = importstatus.Text + "Error importing. Please try again";
            trYesNo.Style["display"] = "none";
            filedel();

        }


    }



    /// <summary>
    /// Confirms a re-import: it deletes the stored data for the session date, inserts again from
    /// the rewritten file whose path was kept in view state, then removes both files.
    /// </summary>
    protected void btnYes_Click(object sender, EventArgs e)
    {
        DBEngine objEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
        ClearArray();
        InputName[0] = "Module";
        InputName[1] = "Date";
        InputName[2] = "ModifyUser";
        InputName[3] = "ExcSegmt";
        InputName[4] = "ExchangeTrades_CompanyID";
        InputName[5] = "FilePath";
        InputType[0] = "V";
        InputType[1] = "D";
        InputType[2] = "I";
        InputType[3] = "I";
        InputType[4] = "C";
        InputType[5] = "V";
        // The date is the string sttinsert saved in session, and the delete is sent with an empty
        // file path.
        InputValue[0] = "Delete_Stt_ByDate";
        InputValue[1] = Session["TmpDate"].ToString();
        InputValue[2] = Session["userid"].ToString();
        InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
        InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
        InputValue[5] = "";
        // The procedure is chosen from the radio button's state as posted with this click:
        // SP_INSUP_STTFOCSV for the first layout, SP_INSUP_STT2FOCSV for the second.
        if (rdBtnmencodestt1.Checked)
        {
            SQLProcedures.SelectProcedureArr("SP_INSUP_STTFOCSV", InputName, InputType, InputValue);

            ClearArray();
            InputName[0] = "Module";
            InputName[1] = "Date";
            InputName[2] = "ModifyUser";
            InputName[3] = "ExcSegmt";
            InputName[4] = "ExchangeTrades_CompanyID";
            InputName[5] = "FilePath";
            InputType[0] = "V";
            InputType[1] = "D";
            InputType[2] = "I";
            InputType[3] = "I";
            InputType[4] = "C";
            InputType[5] = "V";
            InputValue[0] = "InsertSTTFODataCSV";
            InputValue[1] = Session["TmpDate"].ToString();
            InputValue[2] = Session["userid"].ToString();
            InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
            InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            InputValue[5] = ViewState["path"].ToString();
            SQLProcedures.SelectProcedureArr("SP_INSUP_STTFOCSV", InputName, InputType, InputValue);

            filedel();
        }
        else
        {
            // The arrays still hold the delete parameters built above, so this call removes the
            // existing data before the insert that follows.
            SQLProcedures.SelectProcedureArr("SP_INSUP_STT2FOCSV", InputName, InputType, InputValue);
            ClearArray();
            InputName[0] = "Module";
            InputName[1] = "Date";
            InputName[2] = "ModifyUser";
            InputName[3] = "ExcSegmt";
            InputName[4] = "ExchangeTrades_CompanyID";
            InputName[5] = "FilePath";
            InputType[0] = "V";
            InputType[1] = "D";
            InputType[2] = "I";
            InputType[3] = "I";
            InputType[4] = "C";
            InputType[5] = "V";
            InputValue[0] = "InsertSTTFODataCSV";
            InputValue[1] = Session["TmpDate"].ToString();
            InputValue[2] = Session["userid"].ToString();
            InputValue[3] = HttpContext.Current.Session["usersegid"].ToString().Trim();
            InputValue[4] = HttpContext.Current.Session["LastCompany"].ToString().Trim();
            InputValue[5] = ViewState["path"].ToString();
            SQLProcedures.SelectProcedureArr("SP_INSUP_STT2FOCSV", InputName, InputType, InputValue);
            filedel();
        }
        // The session date is dropped so a later click cannot reuse it.
        Session.Remove("TmpDate");
        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";
        importstatus.Text = "File Successfully Uploaded<br>";
    }



    /// <summary>
    /// Declines the re-import: no database call is made, the prompt is hidden and both files are
    /// removed.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        importstatus.Text = "";
        lblYesNo.Text = "";
        trYesNo.Style["display"] = "none";
        filedel();
    }
    /// <summary>
    /// Deletes the saved upload and the rewritten copy using the paths in view state. File.Exists
    /// returns false for a null path, so nothing happens when the paths were never set.
    /// </summary>
    private void filedel()
    {
        if (File.Exists((string)ViewState["UploadPath"]))
        {
            File.Delete((string)ViewState["UploadPath"]);
        }
        if (File.Exists((string)ViewState["path"]))
        {
            File.Delete((string)ViewState["path"]);
        }
    }

}
