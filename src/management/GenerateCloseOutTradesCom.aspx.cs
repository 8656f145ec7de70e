/*
 * Runs one of two stored procedures for a settlement cycle the user picks. The first request fills
 * the cycle dropdown for the session's financial year. btnGenerate_Click then calls Generate or
 * Delete according to dllGenerate. Each passes the session company, the financial year and the
 * selected cycle id to its procedure, and shows the returned AlertStatus through the client
 * fnAlert function.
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
using System.Data.SqlClient;

public partial class management_GenerateCloseOutTradesCom : System.Web.UI.Page
{
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Shared by Generate and Delete; each calls Reset first so tables left from an earlier fill
    /// are cleared.
    /// </summary>
    DataSet ds = new DataSet();
    //***********  Page Load *******************
    protected void Page_Load(object sender, EventArgs e)
    {      
        // Queued on every request, postbacks included.
        Page.ClientScript.RegisterStartupScript(GetType(), "JScript", "<script language='javascript'>Page_Load();</script>");
        
        if (!IsPostBack)
        {
            SettlementCycle();
        }
    }
    private void SettlementCycle()
    {
        // Each cycle's text is its start and end date in SQL Server style 106, joined by " To ";
        // the value is ArbCycle_ID. With no rows the dropdown stays unbound.
        DataTable dt = oDBEngine.GetDataTable("Master_ArbCycle", "convert(varchar(11),ArbCycle_StartDate,106)+' To '+convert(varchar(11),ArbCycle_EndDate,106) as TextFeild,ArbCycle_ID as ValueFeild", "ArbCycle_FinYear='" + Session["LastFinYear"].ToString().Trim().Replace("'", "''") + "'");
        if (dt.Rows.Count > 0)
        {
            DdlCycle.DataSource = dt;
            DdlCycle.DataTextField = "TextFeild";
            DdlCycle.DataValueField = "ValueFeild";
            DdlCycle.DataBind();
            dt.Dispose();
        }
   }
    #region GENERATE CLOSEOUT TRADES
    protected void btnGenerate_Click(object sender, EventArgs e)
    {
        // A value of "1" generates; any other value deletes.
        if (dllGenerate.SelectedItem.Value.ToString().Trim() == "1")
        {
            Generate();
        }
        else
        {
            Delete();
        }
    }

    private void Generate()
    {
        using (SqlConnection SqlConn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand sqlComm = new SqlCommand();
            sqlComm.Connection = SqlConn;
            sqlComm.CommandText = "[Process_ArbPLCloseOutCOM]";
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddWithValue("@ArbCompanyID", Session["LastCompany"].ToString().Trim());
            sqlComm.Parameters.AddWithValue("@ArbFinYear", Session["LastFinYear"].ToString().Trim());
            sqlComm.Parameters.AddWithValue("@ArbCycleID", DdlCycle.SelectedItem.Value.ToString().Trim());
            sqlComm.Parameters.AddWithValue("@ArbCreateUser", HttpContext.Current.Session["userid"].ToString().Trim());
                      
            SqlDataAdapter sqlData = new SqlDataAdapter();
            sqlData.SelectCommand = sqlComm;
            // A CommandTimeout of 0 lets the procedure run without a time limit. Fill opens and
            // closes the connection itself, so it is never opened explicitly.
            sqlComm.CommandTimeout = 0;
            ds.Reset();
            sqlData.Fill(ds);
            sqlData.Dispose();
            // Reads AlertStatus from the first row of the procedure's first result set and places
            // it inside a single-quoted fnAlert argument.
            ScriptManager.RegisterStartupScript(this, GetType(), "fnAlert", "fnAlert('" + ds.Tables[0].Rows[0]["AlertStatus"].ToString().Trim() + "');", true);
        }
    }
    private void Delete()
    {
        using (SqlConnection SqlConn = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            SqlCommand sqlComm = new SqlCommand();
            sqlComm.Connection = SqlConn;
            sqlComm.CommandText = "[Delete_ArbPLCloseOutCOM]";
            sqlComm.CommandType = CommandType.StoredProcedure;
            sqlComm.Parameters.AddWithValue("@ArbCompanyID", Session["LastCompany"].ToString().Trim());
            sqlComm.Parameters.AddWithValue("@ArbFinYear", Session["LastFinYear"].ToString().Trim());
            sqlComm.Parameters.AddWithValue("@ArbCycleID", DdlCycle.SelectedItem.Value.ToString().Trim());
            // Delete passes the fixed @Param "D" and, unlike Generate, no create user.
            sqlComm.Parameters.AddWithValue("@Param", "D");
            SqlDataAdapter sqlData = new SqlDataAdapter();
            sqlData.SelectCommand = sqlComm;
            sqlComm.CommandTimeout = 0;
            ds.Reset();
            sqlData.Fill(ds);
            sqlData.Dispose();
            ScriptManager.RegisterStartupScript(this, GetType(), "fnAlert", "fnAlert('" + ds.Tables[0].Rows[0]["AlertStatus"].ToString().Trim() + "');", true);
        }
    }
    #endregion
}
