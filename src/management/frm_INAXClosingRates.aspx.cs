/*
 * Imports an uploaded .csv or .txt file through the Import_INAXClosingRates stored procedure.
 * BtnSave_Click saves the upload under the SaveCSV folder and copies it to the SaveCSVsql folder.
 * It passes that copy's path, the module name and the user to the procedure. The first result
 * table's first cell is shown as an alert, and the second table, when it has rows, fills the
 * missing-products grid. Both copies are deleted afterwards, also when an exception occurs.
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

using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Sql;
public partial class management_frm_INAXClosingRates : System.Web.UI.Page
{
    
   
    private string FilePath = "";
/// <summary>
/// Built with an empty connection string; BtnSave_Click replaces it with one on DBConnectionDefault
/// before its GetDate call.
/// </summary>
DBEngine oDBEngine = new DBEngine(string.Empty);
    private GenericStoreProcedure oGenericStoreProcedure;
    private GenericMethod oGenericMethod;
    
    protected void Page_PreInit(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            String url = HttpContext.Current.Request.Url.ToString();
            // Access is checked by URL on the first request only, not on postbacks.
            oDBEngine.Call_CheckPageaccessebility(url);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");

        }
        // The client PageLoad script is queued on every request, after SignOff when no user is in
        // session.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "PageLoad", "<script>PageLoad();</script>");
    }

    protected void BtnSave_Click(object sender, EventArgs e)
    {
        string filePath = string.Empty, sqlCsvPath = string.Empty;
        oGenericMethod = new GenericMethod();
        oGenericStoreProcedure = new GenericStoreProcedure();
        try
        {
            string extension = System.IO.Path.GetExtension(OFDSelectFile.FileName);
            string FullFileName = System.IO.Path.GetFullPath(OFDSelectFile.PostedFile.FileName);
            string name = System.IO.Path.GetFileName(OFDSelectFile.PostedFile.FileName);
            // Only the extension is checked, through IsImportFile; the message names .csv and
            // .txt.
            if (!GenericMethod.IsImportFile(extension))
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('Only .csv or .txt files can be imported!');</script>");
                return;
            }

            // The upload is stored under its client file name, so an earlier file with that name
            // is overwritten, and File.Copy below is told to overwrite as well.
            filePath = Server.MapPath(ConfigurationManager.AppSettings["SaveCSV"].ToString() + name);
            OFDSelectFile.PostedFile.SaveAs(filePath);
            FileInfo fi = new FileInfo(filePath);

            // The procedure receives this second path, built from SaveCSVsql and the file name,
            // not the first one.
            sqlCsvPath = Path.Combine(ConfigurationManager.AppSettings["SaveCSVsql"], name);
            string[] procParam = new string[3];
            File.Copy(filePath, sqlCsvPath, true);
            if (OFDSelectFile.HasFile)
            {
                oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
                if (Session["userid"] != null)
                {
                    // Each parameter is one string in the form Name|DbType|Size|Value|Direction,
                    // and all three go to Procedure_DataSet.
                    procParam[0] = "Module|" + GenericStoreProcedure.ParamDBType.VARCHAR + "|100|" + "INAXClosingRates" + "|" +
                                        GenericStoreProcedure.ParamType.IN;
                    procParam[1] = "FilePath|" + GenericStoreProcedure.ParamDBType.VARCHAR + "|250|" + sqlCsvPath.Trim() + "|" +
                                        GenericStoreProcedure.ParamType.IN;
                    procParam[2] = "ModifyUser|" + GenericStoreProcedure.ParamDBType.VARCHAR + "|50|" + Session["userid"].ToString() + "|" +
                                        GenericStoreProcedure.ParamType.IN;

                    DataSet oDataSet = oGenericStoreProcedure.Procedure_DataSet(procParam, "Import_INAXClosingRates");
                    this.ViewState["dataset"] = oDataSet;

                    // When the GS_DEBUGSTATE global setting for the user's segment is 1, the text
                    // of the procedure call is written to a timestamped file under
                    // ExportFiles/ServerDebugging.
                    if (oGenericMethod.CallGeneric_ScalerFunction_Int("GetGlobalSettingsValue", Session["UserSegID"].ToString() + "~" + "GS_DEBUGSTATE") == 1)
                    {
                        string cDateTime = oDBEngine.GetDate().ToString("yyyyMMddHHmmss");
                        string sPath = "../ExportFiles/ServerDebugging/" + "Import_INAXClosingRates" + cDateTime + ".txt";
                        oGenericMethod.WriteFile(oGenericStoreProcedure.PrepareExecuteSpContent(procParam, "Import_INAXClosingRates"), sPath, false);
                    }

                    if (oDataSet.Tables.Count > 0)
                    {
                        if (oDataSet.Tables[0].Rows.Count > 0)
                        {
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript14", "<script language='javascript'>alert('" + oDataSet.Tables[0].Rows[0][0].ToString() + "');</script>");

                        }

                        // Rows in the second table are bound to GvMissingProducts, and
                        // HideShowGrid('1') is queued to show the grid.
                        if (oDataSet.Tables[1].Rows.Count > 0)
                        {
                            GvMissingProducts.DataSource = oDataSet.Tables[1];
                            GvMissingProducts.DataBind();
                            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript17", "<script language='javascript'>HideShowGrid('1');</script>");
                        }

                        
                    }

                }


                // Both copies are removed once the import is done. When no user is in session the
                // import is skipped, but the files are still deleted.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                if (File.Exists(sqlCsvPath))
                {
                    File.Delete(sqlCsvPath);
                }
            }


            

        }
        catch (Exception)
        {
            // Any exception, from the save, the copy or the procedure call, deletes whichever
            // copies exist and shows a generic alert; the exception itself is discarded.
            if (File.Exists(filePath)) File.Delete(filePath);
            if (File.Exists(sqlCsvPath)) File.Delete(sqlCsvPath);
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript18", "<script language='javascript'>alert('Error importing. Please try again');</script>");
        }
    }
}
