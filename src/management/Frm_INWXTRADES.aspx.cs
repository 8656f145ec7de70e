/*
 * Imports an uploaded trade file. The upload is saved to the folder mapped from the SaveCSV
 * setting and copied to the folder given by SaveCSVsql. That copy's path and several session
 * values go to one of two import stored procedures, chosen by ComboChooseFile. The procedure's
 * DataSet drives the page: the first table carries a status message or an import summary, and the
 * second and third list missing clients and missing products, each bound to its own grid and shown
 * by client script. Both file copies are deleted after the run, or in the catch block when any
 * step throws.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.IO;
using System.Configuration;
using System.Data.SqlClient;
using DevExpress.Web;
using DevExpress.Web.ASPxGridView;
public partial class management_Frm_INWXTRADES : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{   
    FileInfo FFIXCSV;
    FileInfo scriptxt;


    #region SetGlobalVariables
    string OutPut;
    /// <summary>
    /// Physical path of the saved upload. It is a field so that the catch block can still delete
    /// the file after a failure late in the click handler.
    /// </summary>
    string UploadPath;
    GenericStoreProcedure oGenericStoreProcedure;
    GenericMethod oGenericMethod;

    #endregion
    #region PageloadEvent

    /// <summary>
    /// Registers SignOff when there is no userid in session, but still registers PageLoad, so in
    /// that case both scripts run on the client.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");           
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");
    }
    Converter oconverter = new Converter();
    public string[] InputName = new string[8];
    public string[] InputType = new string[8];
    public string[] InputValue = new string[8];
    string path = "";
    DataTable dt1 = new DataTable();
    string stringdate = "";
    DataTable dt = new DataTable();
    DBEngine oDBEngine = new DBEngine(string.Empty);
    
    #endregion PageLoadEvent
    #region Button save
    /// <summary>
    /// Steps run in a fixed order: check the extension, save, copy, build parameters, run the
    /// procedure, optionally write a debug file, show results, delete both files. The catch block
    /// covers every step after the extension check.
    /// </summary>
    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string Pathwithname = string.Empty;
        try
        {
         
            string Extn = Path.GetExtension(OFDSelectFile.FileName);
            string FilePath = Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string FileName = Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // The extension comes from the name the browser sent. GenericMethod.IsImportFile
            // decides which extensions pass, and a rejected file is never written to disk.
            if (!GenericMethod.IsImportFile(Extn))
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('Only .csv or .txt files can be imported!');</script>");
                return;
            }
            // Path.GetFileName keeps only the bare name, so a client path such as
            // C:\data\trades.csv contributes just trades.csv, which is appended to the SaveCSV
            // folder before MapPath.
            UploadPath = Server.MapPath(System.Configuration.ConfigurationManager.AppSettings["SaveCSV"].ToString() + FileName);
            
            OFDSelectFile.PostedFile.SaveAs(UploadPath);
            // The SaveCSVsql folder is used as it stands, without MapPath. This second copy's path
            // is the one handed to the procedure. File.Copy with true replaces an existing file of
            // the same name.
            Pathwithname = Path.Combine(System.Configuration.ConfigurationManager.AppSettings["SaveCSVsql"], FileName);
            FFIXCSV = new FileInfo(UploadPath);
            string[] procedureControlValue = new string[8];
            string procedureName = string.Empty;
            File.Copy(@UploadPath, Pathwithname, true);
            
            
            
            // Import and cleanup run only when the control reports a posted file.
            if (OFDSelectFile.HasFile)
            {
               



                ExportCSV.Classes.ClsSQLCSV oClsSql = new ExportCSV.Classes.ClsSQLCSV();
                // This local engine hides the field of the same name. The debug timestamp below is
                // taken from it.
                DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                #region reading the csv
                // With no userid in session, nothing is imported, but the two files are still
                // removed afterwards.
                if (Session["userid"] != null)
                {
                    #region get lock and expire date
                    string FinalTradedate = string.Empty;
                    string ReImport = string.Empty;
                    string Delete = string.Empty;

                    // Value "0" gives a normal import (N/N), "1" gives re-import (ReImport Y), and
                    // any other value gives delete (Delete Y). The two flags are therefore never
                    // both Y.
                    if (ComboReImpOrDel.SelectedItem.Value.ToString() == "0")//normal
                    {
                        ReImport = "N";
                        Delete = "N";
                    }
                    else if (ComboReImpOrDel.SelectedItem.Value.ToString() == "1")
                    {
                        ReImport = "Y";
                        Delete = "N";
                    }
                    else
                    {
                        ReImport = "N";
                        Delete = "Y";
                    }

                    // The lock date from session is sent as yyyy-MM-dd text. Without one, the
                    // fixed date on the else branch is sent instead.
                    if (Session["LCKTRADE"] != null)
                    {
                        DateTime Tradedate = Convert.ToDateTime(Session["LCKTRADE"]);

                        FinalTradedate = Tradedate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        FinalTradedate = "1900-01-01";
                    }



                    #endregion
                    DataSet dslockdate;
                    string filename;
                    string content;

                    if (ComboChooseFile.SelectedItem.Value.ToString() == "0")/// normal tradeimport importfile
                    {
                        procedureName = "Import_Pelnelor_Trades";
                        // Each parameter is a single pipe-joined string with five fields: name|DB
                        // type|size|value|kind. All eight slots are filled on this branch.
                        procedureControlValue[0] = "FilePath|" + GenericStoreProcedure.ParamDBType.VarcharMax.ToString() + "|" + "250" + "|" + Pathwithname.Trim() + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[1] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.VarcharMax.ToString() + "|" + "50" + "|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[2] = "ExcSegmt|" + GenericStoreProcedure.ParamDBType.Int + "|" + "250" + "|" + HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[3] = "CompanyID|" + GenericStoreProcedure.ParamDBType.VarcharMax.ToString() + "|" + "15" + "|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[4] = "LckTradeDate|" + GenericStoreProcedure.ParamDBType.DateTime.ToString() + "|" + "20" + "|" + FinalTradedate + "|" + GenericStoreProcedure.ParamType.Varchar;
                        // ExpireDate must be in session and parse as a date. Otherwise Convert
                        // throws, and the catch block shows the generic error and deletes the
                        // files.
                        procedureControlValue[5] = "ExpireDate|" + GenericStoreProcedure.ParamDBType.DateTime.ToString() + "|" + "50" + "|" + Convert.ToDateTime(Session["ExpireDate"].ToString()).ToString("yyyy-MM-dd") + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[6] = "ReImport|" + GenericStoreProcedure.ParamDBType.VarcharMax.ToString() + "|" + "1" + "|" + ReImport + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[7] = "Delete|" + GenericStoreProcedure.ParamDBType.VarcharMax.ToString() + "|" + "1" + "|" + Delete + "|" + GenericStoreProcedure.ParamType.Varchar;
                    }
                    else//Opening trade import file
                    {
                        // The opening-trade import sends only four parameters: path, company,
                        // segment and user. Array slots 4–7 remain null, and no lock date, expiry
                        // or re-import/delete flag is passed.
                        procedureName = "Import_OpeningTrades_Pelnelor";

                        procedureControlValue[0] = "FilePath" + "|" + GenericStoreProcedure.ParamDBType.VarcharMax.ToString() + "|" + "255" + "|" + Pathwithname.Trim() + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[1] = "CompanyID" + "|" + GenericStoreProcedure.ParamDBType.VarcharMax.ToString() + "|" + "10" + "|" + HttpContext.Current.Session["LastCompany"].ToString().Trim() + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[2] = "SegmentID" + "|" + GenericStoreProcedure.ParamDBType.Int.ToString() + "|" + "250" + "|" + HttpContext.Current.Session["usersegid"].ToString() + "|" + GenericStoreProcedure.ParamType.Varchar;
                        procedureControlValue[3] = "ModifyUser" + "|" + GenericStoreProcedure.ParamDBType.Int.ToString() + "|" + "50" + "|" + Session["userid"].ToString() + "|" + GenericStoreProcedure.ParamType.Varchar;

                    }

                    oGenericStoreProcedure = new GenericStoreProcedure();
                    dslockdate = oGenericStoreProcedure.Procedure_DataSet(procedureControlValue, procedureName);

                    #region Debugging state enabling
                    oGenericMethod = new GenericMethod();
                    // The lookup key joins the segment id and "~GS_DEBUGSTATE", so segment 3 gives
                    // "3~GS_DEBUGSTATE". Only a result of exactly 1 turns on writing the call text
                    // to a file.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~GS_DEBUGSTATE") == 1)
                    {
                        // The 14-digit yyyyMMddHHmmss stamp is appended to the procedure name, so
                        // debug files from the same procedure differ only when written in
                        // different seconds.
                        string dateTime = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");

                        filename = "../ExportFiles/ServerDebugging/" + procedureName + dateTime + ".txt";
                        content = oGenericStoreProcedure.PrepareExecuteSpContent(procedureControlValue, procedureName);
                        oGenericMethod.WriteFile(content, filename, false);
                    }

                    #endregion



                    // For import and re-import the result tables fill the grids. In delete mode
                    // only the first message is shown.
                    if (Delete == "N")
                    {
                        if (dslockdate.Tables.Count > 0)
                        {
                           
                                if (dslockdate.Tables[0].Rows.Count > 0)
                                {
                                    // The first cell of the first table is upper-cased and
                                    // searched for LOCKED, EXPIRED or ERROR. On any match its
                                    // original text is alerted and the summary grid is left
                                    // unbound.
                                    if (((dslockdate.Tables[0].Rows[0][0].ToString().ToUpper().Contains("LOCKED")) || (dslockdate.Tables[0].Rows[0][0].ToString().ToUpper().Contains("EXPIRED")) || (dslockdate.Tables[0].Rows[0][0].ToString().ToUpper().Contains("ERROR"))))
                                    {
                                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + dslockdate.Tables[0].Rows[0][0].ToString() + "');</script>");
                                    }
                                    else
                                    {
                                        GvImportSummary.DataSource = dslockdate.Tables[0];
                                        GvImportSummary.DataBind();
                                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript15", "<script language='javascript'>HideShowGrid('0');</script>");
                                    }
                                }
                            // The second and third tables are indexed whenever at least one table
                            // came back. If the procedure returns fewer tables, the indexer throws
                            // and the catch path runs.
                            if (dslockdate.Tables[1].Rows.Count > 0)
                            {

                                GvMissingClients.DataSource = dslockdate.Tables[1];
                                GvMissingClients.DataBind();
                                // HideShowGrid is given 0, 1 or 2 to match the summary,
                                // missing-clients and missing-products grids.
                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript16", "<script language='javascript'>HideShowGrid('1');</script>");
                            }
                            if (dslockdate.Tables[2].Rows.Count > 0)
                            {
                                GvMissingProducts.DataSource = dslockdate.Tables[2];
                                GvMissingProducts.DataBind();
                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('2');</script>");
                            }
                        }
                    }
                    else
                    {
                        if (dslockdate.Tables.Count > 0)
                        {
                            // In delete mode the first cell is alerted whatever it says; there is
                            // no check for LOCKED or ERROR here.
                            if (dslockdate.Tables[0].Rows.Count > 0)

                                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('" + dslockdate.Tables[0].Rows[0][0].ToString() + "');</script>");
                        }
                    }

                }
                #endregion

               


                // Both copies are removed on this path even when the procedure reported a lock or
                // an expiry, so no uploaded file is left in either folder.
                if (File.Exists(UploadPath))
                {
                    File.Delete(UploadPath);
                }

                if (File.Exists(Pathwithname))
                {
                    File.Delete(Pathwithname);
                }
            }
        }
        catch (Exception ex)
        {
            // File.Exists returns false for a null or empty path, so a failure before a path was
            // set deletes nothing. The exception's detail is not shown; only a fixed alert is.
            if (File.Exists(UploadPath)) File.Delete(UploadPath);
            if (File.Exists(Pathwithname)) File.Delete(Pathwithname);
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript19", "<script language='javascript'>alert('Error importing. Please try again');</script>");
        }
    }
    #endregion
}
