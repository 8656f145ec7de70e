/*
 * Lists the manually entered trades for the session's last settlement and chosen date, lets the
 * user delete or edit a row, and exports the list to Excel. On a first signed-in request,
 * Page_Load shows the settlement span, limits the date picker to the settlement's start and end,
 * and calls showdisplay. showdisplay runs procedure, which fills the dataset from a stored
 * procedure and keeps it in view state, then formats and binds it to the grid, or binds a hidden
 * placeholder row when there is none. Row commands build their filters from session values and the
 * picker date. The session must hold LastSettNo (at least eight characters), ExchangeSegmentID,
 * usersegid, LastCompany and userbranchHierarchy.
 */
using System;
using System.Web.Security;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Net.Mail; 
using System.Web.UI;
using System.Web.UI.WebControls;
public partial class management_tradeentryNSE : System.Web.UI.Page,System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Runs the helper queries and deletes; procedure opens its own connection from the same
    /// DBConnectionDefault setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    DataTable DtTable = new DataTable();
    DataTable dtReport = new DataTable();
    ExcelFile objExcel = new ExcelFile();
    /// <summary>
    /// Collects comma-separated customer transaction IDs during one delete; a new page instance per
    /// request means it starts as null each time.
    /// </summary>
    private string custid;
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The access check runs only on the first request, so postbacks skip it.
        if (!IsPostBack)
        {

            string url = System.Web.HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(url);

        }

    }
    /// <summary>
    /// Holds the stored procedure result; callers replace it with the copy kept in view state.
    /// </summary>
    DataSet ds = new DataSet();
   
    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a signed-in user only the client SignOff script is registered, and no data is
        // loaded.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {

            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }

        Page.ClientScript.RegisterStartupScript(GetType(), "pageload", "<script>Page_Load();</script>");
        if (!IsPostBack)
        {
            setnotype();
            date();
            showdisplay();
        }
    }
    void setnotype()
    {
        // Throws if LastSettNo is missing from the session; the full value goes to the client
        // SpanShow script.
        string SettId = Session["LastSettNo"].ToString();

        Page.ClientScript.RegisterStartupScript(GetType(), "SpanShow", "<script>SpanShow('" + SettId + "');</script>");
    }
    void date()
    {
        dtFor.EditFormatString = oconverter.GetDateFormat("Date");
        // LastSettNo is split into a seven-character number and a one-character suffix, so
        // "1234567N" gives "1234567" and "N". The query joins start and end into one "start,end"
        // string in the first cell.
        string[,] start = oDBEngine.GetFieldValue("Master_Settlements", "cast(Settlements_StartDateTime as varchar)+','+cast(Settlements_EndDateTime as varchar)", " Ltrim(RTRIM(settlements_Number))='" + Session["LastSettNo"].ToString().Substring(0, 7) + "' and ltrim(RTRIM(settlements_TypeSuffix))='" + Session["LastSettNo"].ToString().Substring(7, 1) + "' and settlements_ExchangeSegmentId='" + System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() + "'", 1);

        // The code treats "n" in the first cell as no matching settlement, and then leaves the
        // picker's bounds and value unchanged.
        if (start[0, 0] != "n")
        {
            // dates[0] is the settlement start and dates[1] its end, both parsed with
            // Convert.ToDateTime.
            string[] dates = start[0, 0].Split(',');
            dtFor.MinDate = Convert.ToDateTime(dates[0]);
            dtFor.MaxDate = Convert.ToDateTime(dates[1]);


            // Segments "1" and "4" default to the settlement start. Others default to the
            // database's current date, with the time dropped by the ToShortDateString round trip.
            if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4")
            {
                dtFor.Value = Convert.ToDateTime(dates[0]);
            }
            else
            {
                dtFor.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
            }
        }
    }
    void procedure()
    {
        // Reads the same DBConnectionDefault key through the older ConfigurationSettings API.
        string connectionString = System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"];
        using (SqlConnection con = new SqlConnection(connectionString))
        {
            con.Open();
            using (SqlCommand cmd = new SqlCommand("[TradesEntryDisplayNSE]", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                // Settlement number and type come from the same 7+1 split of LastSettNo used in
                // date().
                cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
                cmd.Parameters.AddWithValue("@date", dtFor.Value);
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@MasterSegment", System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString());
                cmd.Parameters.AddWithValue("@branchid", Session["userbranchHierarchy"]);
                cmd.Parameters.AddWithValue("@settno", Session["LastSettNo"].ToString().Substring(0, 7));
                cmd.Parameters.AddWithValue("@setttype", Session["LastSettNo"].ToString().Substring(7, 1));
                using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                {
                    // A timeout of 0 lets the stored procedure run without a time limit; it is set
                    // before Fill executes the command.
                    cmd.CommandTimeout = 0;
                    // Reset drops the tables from any earlier fill, so Tables[0] is always this
                    // call's result.
                    ds.Reset();
                    sda.Fill(ds);
                }
            }
        }
        // Storing the dataset in view state serializes it into the page, and callers read it back
        // from there.
        this.ViewState["dataset"] = ds;
    }

    void showdisplay()
    {
        procedure();
        ds = (DataSet)this.ViewState["dataset"];
        if (ds.Tables[0].Rows.Count > 0)
        {
            for (int j = 0; j < ds.Tables[0].Rows.Count; j++)
            {
                // Null cells are left as they are. Quantity is made positive with Math.Abs before
                // formatting, so -100 is shown as 100.
                if (ds.Tables[0].Rows[j]["UnitPriceQuantity"] != System.DBNull.Value)
                {
                    ds.Tables[0].Rows[j]["UnitPriceQuantity"] = oconverter.getFormattedvalueWithounDecimalPlaceOriginalSign(Math.Abs(Convert.ToDecimal(ds.Tables[0].Rows[j]["UnitPriceQuantity"].ToString())));
                }
                if (ds.Tables[0].Rows[j]["UnitPrice"] != System.DBNull.Value)
                {
                    ds.Tables[0].Rows[j]["UnitPrice"] = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[j]["UnitPrice"].ToString()));
                }

            }
            grdtradeentry.DataSource = ds.Tables[0];
            grdtradeentry.DataBind();
            // Tells the client script to switch to the grid view once rows are bound.
            System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "display", "display('2');", true);

        }
        else
        {
            norecord();
        }


    }

    protected void btn_Show_Click(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null) return;
        showdisplay();
    }
    void norecord()
    {
        // Builds one placeholder row with the grid's bound columns so binding succeeds, then hides
        // that row, leaving a grid with nothing visible.
        DtTable.Dispose();
        DtTable = new DataTable();
        DtTable.Columns.Add(new DataColumn("ExchangeTrades_Id", typeof(string)));
        DtTable.Columns.Add(new DataColumn("cnt_internalid", typeof(string)));
        DtTable.Columns.Add(new DataColumn("Name", typeof(string)));
        DtTable.Columns.Add(new DataColumn("instrument", typeof(string)));
        DtTable.Columns.Add(new DataColumn("flag", typeof(decimal)));
        DtTable.Columns.Add(new DataColumn("UnitPriceQuantity", typeof(decimal)));
        DtTable.Columns.Add(new DataColumn("UnitPrice", typeof(decimal)));
        DataRow dr = DtTable.NewRow();
        dr[0] = "";
        dr[1] = "";
        dr[2] = 0;
        dr[3] = 0;
        dr[4] = 0;
        dr[5] = 0;
        dr[6] = 0;

        DtTable.Rows.Add(dr);

        grdtradeentry.DataSource = DtTable.DefaultView;
        grdtradeentry.DataBind();
        grdtradeentry.Rows[0].Visible = false;


    }
    protected void grdtradeentry_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null) return;

        // The argument is used as a SQL literal with single quotes doubled. The lookup finds ENTRD
        // trades on the picker date, the user's branches, segment and company, where the argument
        // matches the trade or counterparty ID and a customer transaction ID exists.
        if (e.CommandName == "Delete")
        {
            string id = e.CommandArgument.ToString().Replace("'", "''");
            int deleted = 0;

            DataTable dt = oDBEngine.GetDataTable("Trans_ExchangeTrades", "ExchangeTrades_CustTransactionID", "isnull(ExchangeTrades_TransactionType,'')='ENTRD' and (ExchangeTrades_ID='" + id + "' or ExchangeTrades_CounterPartyID='" + id + "') and ExchangeTrades_TradeDate='" + dtFor.Date.ToString("yyyyMMdd") + "' and ExchangeTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and ExchangeTrades_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  ExchangeTrades_CompanyID='" + Session["LastCompany"].ToString() + "' and ExchangeTrades_CustTransactionID is not null", "ExchangeTrades_CustTransactionID");
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.Rows.Count; i++)
                {

                    // Builds the IN list, so rows 11 and 12 give "11,12".
                    if (custid == null)
                    {
                        custid = dt.Rows[i][0].ToString();
                    }
                    else
                    {
                        custid = custid + "," + dt.Rows[i][0].ToString();
                    }


                }
                string[,] value;
                // Looks for a contract note on any linked customer trade, matched either directly
                // or through its original transaction ID.
                value = oDBEngine.GetFieldValue("Trans_CustomerTrades", "CustomerTrades_ContractNoteNumber", " ( (CustomerTrades_ID in(" + custid + ") and CustomerTrades_OriginalTransactionID is null) or ( CustomerTrades_OriginalTransactionID in(" + custid + ") and CustomerTrades_OriginalTransactionID is not null)) and CustomerTrades_TradeDate='" + dtFor.Date.ToString("yyyyMMdd") + "' and CustomerTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and CustomerTrades_ExchangeSegment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  CustomerTrades_CompanyID='" + Session["LastCompany"].ToString() + "' and CustomerTrades_ContractNoteNumber is not null", 1);
                if (value[0, 0] != "n")
                {
                    // When a contract note exists, nothing is deleted and the grid is not
                    // refreshed.
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "contract no", "alert('Contract No. Already Generated');", true);
                    return;

                }
                else
                {
                    // Customer trades are deleted before the exchange trades. Only the exchange
                    // delete's row count sets deleted.
                    oDBEngine.DeleteValue("Trans_CustomerTrades", "((CustomerTrades_ID in(" + custid + ")  and CustomerTrades_OriginalTransactionID is null) or  (CustomerTrades_OriginalTransactionID in(" + custid + ") and CustomerTrades_OriginalTransactionID is not null)) and CustomerTrades_TradeDate='" + dtFor.Date.ToString("yyyyMMdd") + "' and CustomerTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and CustomerTrades_ExchangeSegment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  CustomerTrades_CompanyID='" + Session["LastCompany"].ToString() + "'");

                    deleted = oDBEngine.DeleteValue("Trans_ExchangeTrades", "(ExchangeTrades_ID='" + id + "' or ExchangeTrades_CounterPartyID='" + id + "') and isnull(ExchangeTrades_TransactionType,'')='ENTRD' and (ExchangeTrades_CustTransactionID in(" + custid + ") or ExchangeTrades_CustTransactionID is null) and ExchangeTrades_TradeDate='" + dtFor.Date.ToString("yyyyMMdd") + "' and ExchangeTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and ExchangeTrades_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  ExchangeTrades_CompanyID='" + Session["LastCompany"].ToString() + "'");
                }

            }
            else
            {
                // With no linked customer trades, the matching ENTRD exchange trades are deleted
                // directly.
                deleted = oDBEngine.DeleteValue("Trans_ExchangeTrades", "(ExchangeTrades_ID='" + id + "' or ExchangeTrades_CounterPartyID='" + id + "') and isnull(ExchangeTrades_TransactionType,'')='ENTRD' and ExchangeTrades_TradeDate='" + dtFor.Date.ToString("yyyyMMdd") + "' and ExchangeTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and ExchangeTrades_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  ExchangeTrades_CompanyID='" + Session["LastCompany"].ToString() + "'");
            }

            // The success alert appears only when at least one exchange row was removed, but the
            // grid is reloaded either way.
            if (deleted > 0)
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "delete", "alert('Deleted Successfully');", true);
            showdisplay();
        }
        // Edit is allowed only while a matching ENTRD row still has no customer transaction ID.
        // Otherwise the user is told it can only be deleted.
        if (e.CommandName == "Edit")
        {
            string id = e.CommandArgument.ToString();
            // The quote-doubled sqlId goes only into SQL, and the raw id is JavaScript-encoded for
            // the client popup.
            string sqlId = id.Replace("'", "''");

            DataTable dtedit = oDBEngine.GetDataTable("Trans_ExchangeTrades", "ExchangeTrades_CustTransactionID", "isnull(ExchangeTrades_TransactionType,'')='ENTRD' and (ExchangeTrades_ID='" + sqlId + "' or ExchangeTrades_CounterPartyID='" + sqlId + "') and ExchangeTrades_TradeDate='" + dtFor.Date.ToString("yyyyMMdd") + "' and ExchangeTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and ExchangeTrades_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  ExchangeTrades_CompanyID='" + Session["LastCompany"].ToString() + "' and ExchangeTrades_CustTransactionID is null", "ExchangeTrades_CustTransactionID");
            if (dtedit.Rows.Count > 0)
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "OnAddButtonClickMOREINFO", "OnAddButtonClickMOREINFO('" + System.Web.HttpUtility.JavaScriptStringEncode(id) + "');", true);
                
            }
            else
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(this, this.GetType(), "delete", "alert('Trade Already Processed For This Record. You Can Only Delete This Trade.');", true);
                
            }

        }



    }
    /// <summary>
    /// GridView raises RowDeleting for a "Delete" command and throws if it is unhandled, so this
    /// empty handler must stay; the real delete happens in RowCommand.
    /// </summary>
    protected void grdtradeentry_RowDeleting(object sender, GridViewDeleteEventArgs e)
    {

    }
    /// <summary>
    /// Re-runs procedure, so the export reflects current data rather than what the grid last
    /// showed.
    /// </summary>
    protected void btnexcelopen_Click(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null) return;
        procedure();
        ds = (DataSet)this.ViewState["dataset"];
        if (ds.Tables[0].Rows.Count > 0)
        {
            dtReport = new DataTable();
            dtReport.Columns.Add(new DataColumn("Name", typeof(string)));
            dtReport.Columns.Add(new DataColumn("Instrument", typeof(string)));
            dtReport.Columns.Add(new DataColumn("Flag", typeof(string)));
            // Every export column is a string. A null quantity or price leaves its cell empty
            // instead of formatting it.
            dtReport.Columns.Add(new DataColumn("Quantity", typeof(string)));
            dtReport.Columns.Add(new DataColumn("Market Rate", typeof(string)));
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                DataRow dr = dtReport.NewRow();
                dr[0] = ds.Tables[0].Rows[i]["Name"].ToString();
                dr[1] = ds.Tables[0].Rows[i]["instrument"].ToString();
                dr[2] = ds.Tables[0].Rows[i]["flag"].ToString();
                if (ds.Tables[0].Rows[i]["UnitPriceQuantity"] != System.DBNull.Value)
                {
                    dr[3] = oconverter.formatmoneyinUs(Convert.ToDecimal(ds.Tables[0].Rows[i]["UnitPriceQuantity"].ToString()));
                }
                if (ds.Tables[0].Rows[i]["UnitPrice"] != System.DBNull.Value)
                {
                    dr[4] = oconverter.formatmoneyinUs(Convert.ToDecimal(ds.Tables[0].Rows[i]["UnitPrice"].ToString()));
                }
                dtReport.Rows.Add(dr);
            }
            DataTable dt = new DataTable();
            DataTable dt1 = new DataTable();
            DataTable dtcomp = new DataTable();
            // Needs a company row for LastCompany, because the first cell of Rows[0] becomes the
            // report's first header line.
            dtcomp = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name"," cmp_internalId='" +  Session["LastCompany"].ToString() + "'");
            dt.Columns.Add(new DataColumn("Header", typeof(string)));
            DataRow drh = dt.NewRow();
            drh[0] = dtcomp.Rows[0][0].ToString();
            dt.Rows.Add(drh);
            DataRow drh1 = dt.NewRow();
            string data;
            // The second header line combines the settlement number with the picker date
            // reformatted by ArrangeDate2.
            data = "Sett No. " + Session["LastSettNo"].ToString() + " For " + oconverter.ArrangeDate2(dtFor.Value.ToString());
            drh1[0] = "Trade Entry For " + data;
            dt.Rows.Add(drh1);

            // Three empty header rows add spacing. The footer has two empty rows followed by the
            // end marker.
            DataRow drh2 = dt.NewRow();
            dt.Rows.Add(drh2);
            DataRow drh4 = dt.NewRow();
            dt.Rows.Add(drh4);
            DataRow drh5 = dt.NewRow();
            dt.Rows.Add(drh5);
            dt1.Columns.Add(new DataColumn("Footer", typeof(string)));
            DataRow drf2 = dt1.NewRow();
            dt1.Rows.Add(drf2);
            DataRow drf3 = dt1.NewRow();
            dt1.Rows.Add(drf3);
            DataRow drf4 = dt1.NewRow();
            drf4[0] = "* * *  End Of Report * * *   ";
            dt1.Rows.Add(drf4);
            // Hands the report, its title, the "Total" label, and the header and footer tables to
            // the Excel exporter.
            objExcel.ExportToExcelforExcel(dtReport, "Trade Entry", "Total", dt, dt1);

        }
        else
        {
            // When nothing is found, the grid is rebound to the hidden placeholder row and no file
            // is exported.
            norecord();
        }

    }
    /// <summary>
    /// Kept empty so the "Edit" command does not raise an unhandled RowEditing error; editing goes
    /// through the client popup.
    /// </summary>
    protected void grdtradeentry_RowEditing(object sender, GridViewEditEventArgs e)
    {

    }

   

}
