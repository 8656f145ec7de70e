/*
 * Runs trade processing for the current settlement, either for one date or for each day of a date
 * range, and reports a status for each run. The generate button picks the day or days and,
 * depending on the chosen action, calls the TRADE_PROCESS_TEST procedure directly or first calls
 * CheckContractNoForProcessing. Each result dataset is kept in ViewState: table 0 row 0 holds a
 * STATUS code and table 1 holds the rows to report. A single-date run reports through the client
 * ALERTSTATUS function. A range run appends one message row per day to a ViewState table and
 * collects table 1 rows across days in Session for the Excel export buttons.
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
using BusinessLogicLayer;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Collections.Generic;

public partial class management_Trade_Processingiframe : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    #region Class Object Defination

    DataTable dt = new DataTable();
    /// <summary>
    /// Date() queries through this engine. Processs and Delcontract instead open their own
    /// SqlConnection, read from the same DBConnectionDefault app setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Processs and Delcontract both Reset and Fill this one dataset. When Delcontract calls
    /// Processs, Processs's results replace the check results. export and Missing_client_Product
    /// reassign it from ViewState["dataset"].
    /// </summary>
    DataSet ds = new DataSet();
    ExcelFile objExcel = new ExcelFile();
    /// <summary>
    /// The schema is built here only on the first load and then stored in ViewState["Message"].
    /// Later requests read and write the ViewState table, not this field.
    /// </summary>
    DataTable dtMessage = new DataTable();

    #endregion




    /// <summary>
    /// Runs the page access check only on the first GET, using the full request URL.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string PageUrl = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(PageUrl);
        }

    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing session registers the client SignOff script and skips the rest of the load.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script language='javascript'>PageLoad();</script>");
        if (!IsPostBack)
        {

            Date();
            // LastSettNo must be at least 8 characters long. The 8th character is the type suffix
            // that Date() also matches against settlements_TYPESUFFIX, while the first 7
            // characters are the settlement number.
            litSettTypeMain.InnerText = Session["LastSettNo"].ToString().Trim().Substring(7, 1);


            // SetMessage fills these columns by position (0 to 4), so their order must stay as it
            // is.
            dtMessage.Columns.Add("Message");
            dtMessage.Columns.Add("Date");
            dtMessage.Columns.Add("Status");
            dtMessage.Columns.Add("Status1");
            dtMessage.Columns.Add("Missing_UCC_Clients");

            dtMessage.AcceptChanges();

            ViewState["Message"] = dtMessage;




        }


        // Defines the client function CallServer(arg, context). It posts back to
        // RaiseCallbackEvent and passes the returned string to the client function
        // ReceiveServerData. It is registered on every request, including postbacks.
        String cbReference = this.Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
    }

    /// <summary>
    /// ASP.NET calls this after RaiseCallbackEvent in the same callback request, so it returns
    /// whatever that call left in the data field.
    /// </summary>
    string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    string data;
    /// <summary>
    /// Expects the argument in the form "Kind~item;x,item;y". Every comma-separated item must
    /// contain a ';', otherwise indexing part [1] throws. For "Clients", each item is cut at the
    /// first '-' and quoted. For example, "Clients~A1-Ram;5,B2-Sita;6" yields "Clients~'A1','B2'".
    /// Any other kind just keeps the text before ';', so "ScripsExchange~101;X,102;Y" yields
    /// "ScripsExchange~101,102".
    /// </summary>
    void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string[] result;
        string data, Hdata;
        string[] Splitdata;
        int cnt;
        String[] clientCodeParts, clientParts, itemParts;
        // The argument needs at least one '~', otherwise result[1] throws.
        result = eventArgument.Split('~');
        data = "";
        Hdata = "";
        Splitdata = (result[1]).Split(',');

        for (cnt = 0; cnt < Splitdata.Length; cnt++)
        {

            if (result[0] != "Clients")
            {
                itemParts = (Splitdata[cnt]).Split(';');
                if (data == "")
                {
                    data = itemParts[0];
                    Hdata = itemParts[0] + ";" + itemParts[1];
                }

                else
                {
                    data = data + "," + itemParts[0];
                    Hdata = Hdata + "," + itemParts[0] + ";" + itemParts[1];
                }
            }
            else
            {
                clientParts = (Splitdata[cnt]).Split(';');
                clientCodeParts = (clientParts[0]).Split('-');

                if (data == "")
                {
                    data = "'" + clientCodeParts[0] + "'";
                    Hdata = "'" + clientCodeParts[0] + "';" + clientParts[1];

                }
                else
                {
                    data = data + ",'" + clientCodeParts[0] + "'";
                    Hdata = Hdata + ",'" + clientCodeParts[0] + "';" + clientParts[1];
                }

            }
            // The field is rewritten after every item, so it ends up holding the full list. Kinds
            // other than these two leave it unchanged from earlier in the request, which means it
            // stays null.
            if (result[0] == "ScripsExchange")
            {
                this.data = "ScripsExchange~" + data;

            }
            if (result[0] == "Clients")
            {
                this.data = "Clients~" + data;

            }
        }
    }



    /// <summary>
    /// Sets all three date pickers to the server date with the time dropped, then moves dtfor to
    /// the settlement start date for segments 1, 4, 15 and 19.
    /// </summary>
    private void Date()
    {
        dtfor.EditFormatString = oconverter.GetDateFormat("Date");
        dtfrom.EditFormatString = oconverter.GetDateFormat("Date");
        dtto.EditFormatString = oconverter.GetDateFormat("Date");
        dtfrom.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());

        dtto.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
        dtfor.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());

        if (HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "1" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "4" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "15" || HttpContext.Current.Session["ExchangeSegmentID"].ToString() == "19")
        {
            // Returns at most one row, with start date, funds pay-in and end date joined by
            // commas. Quotes in the session values are doubled before they are placed in the
            // filter.
            string[,] enddate = oDBEngine.GetFieldValue("Master_Settlements", "distinct cast(Settlements_StartDateTime as varchar)+','+cast(Settlements_FundsPayin as varchar)+','+cast(Settlements_EndDateTime as varchar)", "settlements_ExchangeSegmentId='" + HttpContext.Current.Session["ExchangeSegmentID"].ToString().Replace("'", "''") +
                "' and settlements_number='" + Session["LastSettNo"].ToString().Substring(0, 7).Replace("'", "''") + "' and settlements_TYPESUFFIX='" + Session["LastSettNo"].ToString().Substring(7, 1).Replace("'", "''") + "' and settlements_finyear='" + Session["LastFinYear"].ToString().Trim().Replace("'", "''") + "'", 1);
            // A first cell of "n" is treated as no match, and dtfor then keeps the server date.
            // Otherwise the text before the first comma (the start date) is parsed with
            // Convert.ToDateTime under the current culture.
            if (enddate[0, 0] != "n")
            {
                string[] date = enddate[0, 0].Split(',');
                dtfor.Value = Convert.ToDateTime(date[0]);

            }

        }
        else
        {
            dtfor.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
        }


    }



    /// <summary>
    /// ddldate "0" means a single date taken from dtfor, and any other value means the range dtfrom
    /// to dtto. ddlaction "0" processes trades, and any other value runs the contract-number check
    /// first.
    /// </summary>
    protected void btngenerate_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null) return;
        if (ddldate.SelectedItem.Value == "0")
        {
            if (ddlaction.SelectedItem.Value.ToString().Trim() == "0")
            {
                Processs();
            }
            else
            {
                Delcontract();
            }


        }
        else
        {
            DateTime fromdate = Convert.ToDateTime(dtfrom.Value);
            DateTime todate = Convert.ToDateTime(dtto.Value);
            TimeSpan t = todate.Subtract(fromdate);
            // Convert.ToInt32 rounds TotalDays. Both pickers hold whole dates, so the result is
            // the exact day difference. For example, from the 1st to the 3rd gives 2, and the loop
            // then runs for 0, 1 and 2, covering three days. If dtto is before dtfrom, days is
            // negative and nothing runs.
            int days = Convert.ToInt32(t.TotalDays);
            string d = dtfrom.Value.ToString();
            // Clearing this makes AddInTable start a new collection for this range instead of
            // appending to rows from an earlier run.
            Session["datasetall"] = null;

            for (int i = 0; i <= days; i++)
            {

                // Processs and Delcontract read the day from dtfrom, so the picker is overwritten
                // each pass. After the loop it holds the last day processed.
                dtfrom.Value = fromdate.AddDays(i).ToShortDateString();
                if (ddlaction.SelectedItem.Value.ToString().Trim() == "0")
                {
                    Processs();
                }
                else
                {
                    Delcontract();
                }
            }
            // Registered once after all days have run. CallPeriod reports the collected results on
            // the client.
            ScriptManager.RegisterStartupScript(this, this.GetType(), "STATUS", "CallPeriod();", true);



        }

    }

    private void test()
    {
        string d = dtfrom.Value.ToString();
    }

    /// <summary>
    /// Passes the segment, settlement, trade date, user, company, and client, scrip and
    /// settlement-type filters to TRADE_PROCESS_TEST. It then reports the outcome as a client alert
    /// for a single date, or as a message row for a range day.
    /// </summary>
    private void Processs()
    {

        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlCommand cmd = new SqlCommand("TRADE_PROCESS_TEST", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@trades_segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@trades_settlementno", Session["LastSettNo"].ToString());
                // In range mode dtfrom holds the day of the current loop pass, not the start of
                // the range.
                if (ddldate.SelectedItem.Value == "0")
                {
                    cmd.Parameters.AddWithValue("@tradedate", dtfor.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@tradedate", dtfrom.Value);
                }
                cmd.Parameters.AddWithValue("@CreateUser", HttpContext.Current.Session["userid"]);
                cmd.Parameters.AddWithValue("@companyid", Session["LastCompany"].ToString());
                // The hidden fields carry the lists the user picked. "ALL" is sent when the All
                // option is checked.
                if (rdbClientALL.Checked)
                    cmd.Parameters.AddWithValue("@ClientsID", "ALL");

                else
                    cmd.Parameters.AddWithValue("@ClientsID", HiddenField_Client.Value.ToString().Trim());

                if (rdScripAll.Checked)
                    cmd.Parameters.AddWithValue("@Instrument", "ALL");

                else
                    cmd.Parameters.AddWithValue("@Instrument", HiddenField_ScripsExchange.Value.ToString().Trim());

                if (RdSettTypeAll.Checked)
                    cmd.Parameters.AddWithValue("@SettType", "ALL");

                else
                    cmd.Parameters.AddWithValue("@SettType", "Oth");

                cmd.Parameters.AddWithValue("@EXCHANGESEGMENT", HttpContext.Current.Session["ExchangeSegmentID"].ToString());



                using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                {
                    // A CommandTimeout of 0 lets the procedure run with no time limit.
                    cmd.CommandTimeout = 0;
                    // Reset drops the tables from any earlier call in this request, so the table
                    // indexes below refer to this call's results.
                    ds.Reset();
                    sda.Fill(ds);
                }

                // This must be stored before AddInTable and SetMessage run, because both of them,
                // and ClientsUcc, read the dataset back from ViewState.
                ViewState["dataset"] = ds;

                if (ddldate.SelectedItem.Value == "0")
                {


                    if (ddlaction.SelectedItem.Value.ToString().Trim() == "0")
                    {
                        // In every branch, table 0's STATUS and the table 1 row count (or '0002')
                        // are written into the script as ALERTSTATUS arguments.
                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "STATUS", "ALERTSTATUS(" + ds.Tables[0].Rows[0]["STATUS"].ToString().Trim() + "," + ds.Tables[1].Rows.Count + ");", true);

                        }
                        else if (ds.Tables[1].Rows.Count == 0)
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "STATUS", "ALERTSTATUS(" + ds.Tables[0].Rows[0]["STATUS"].ToString().Trim() + "," + ds.Tables[1].Rows.Count + ");", true);
                        }
                        else
                        {
                            ScriptManager.RegisterStartupScript(this, this.GetType(), "STATUS", "ALERTSTATUS(" + ds.Tables[0].Rows[0]["STATUS"].ToString().Trim() + ",'0002');", true);
                        }
                    }
                    else
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "STATUS", "ALERTSTATUS(" + ds.Tables[0].Rows[0]["STATUS"].ToString().Trim() + "," + ds.Tables[1].Rows.Count + ");", true);
                    }

                }
                else
                {
                    // Adds this day's table 1 rows to the Session collection before the message
                    // row is written.
                    AddInTable();
                    if (ddlaction.SelectedItem.Value.ToString().Trim() == "0")
                    {

                        if (ds.Tables[1].Rows.Count > 0)
                        {
                            SetMessage(ds.Tables[0].Rows[0]["STATUS"].ToString().Trim(), Convert.ToString(ds.Tables[1].Rows.Count), dtfrom.Value.ToString());
                        }
                        else if (ds.Tables[1].Rows.Count == 0)
                        {
                            SetMessage(ds.Tables[0].Rows[0]["STATUS"].ToString().Trim(), Convert.ToString(ds.Tables[1].Rows.Count), dtfrom.Value.ToString());
                        }
                        else
                        {
                            SetMessage(ds.Tables[0].Rows[0]["STATUS"].ToString().Trim(), "0002", dtfrom.Value.ToString());
                        }
                    }
                    else
                    {
                        SetMessage(ds.Tables[0].Rows[0]["STATUS"].ToString().Trim(), Convert.ToString(ds.Tables[1].Rows.Count), dtfrom.Value.ToString());
                    }

                }

            }
        }



    }
    protected void btnhtmlcreate_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null) return;
        export();
    }
    /// <summary>
    /// Exports the rows to report as Excel. For a single date it uses table 1 of the last stored
    /// dataset. For a range it uses the table that AddInTable collected in Session.
    /// </summary>
    private void export()
    {
        ds = (DataSet)this.ViewState["dataset"];
        DataTable dttemp;
        if (ddldate.SelectedItem.Value == "0")
        {
            dttemp = ds.Tables[1];
        }
        else
        {
            dttemp = (DataTable)Session["datasetall"];
        }

        if (ddldate.SelectedItem.Value == "0")
        {
            oconverter.ExportToExcel(dttemp, "Trade Processing Related Information Is Missing For The Following Clientd....");
        }
        else
        {
            // The title date comes from dtfrom, which parses as a date and is formatted as
            // dd/MM/yyyy.
            oconverter.ExportToExcel(dttemp, "Trade Processing Information Is  Missing For The Following Clientd On Date :" + Convert.ToDateTime(dtfrom.Value).ToString("dd/MM/yyyy"));
        }
    }
    /// <summary>
    /// Calls CheckContractNoForProcessing with the same filters as Processs except the user. STATUS
    /// "1" is reported as code 16. STATUS "2" goes on to run Processs. Any other status reports
    /// nothing.
    /// </summary>
    private void Delcontract()
    {

        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            using (SqlCommand cmd = new SqlCommand("CheckContractNoForProcessing", con))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@trades_segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@trades_settlementno", Session["LastSettNo"].ToString().Trim());
                if (ddldate.SelectedItem.Value == "0")
                {
                    cmd.Parameters.AddWithValue("@tradedate", dtfor.Value);
                }
                else
                {
                    cmd.Parameters.AddWithValue("@tradedate", dtfrom.Value);
                }
                cmd.Parameters.AddWithValue("@companyid", Session["LastCompany"].ToString());
                if (rdbClientALL.Checked)
                    cmd.Parameters.AddWithValue("@ClientsID", "ALL");

                else
                    cmd.Parameters.AddWithValue("@ClientsID", HiddenField_Client.Value.ToString().Trim());

                if (rdScripAll.Checked)
                    cmd.Parameters.AddWithValue("@Instrument", "ALL");

                else
                    cmd.Parameters.AddWithValue("@Instrument", HiddenField_ScripsExchange.Value.ToString().Trim());

                if (RdSettTypeAll.Checked)
                    cmd.Parameters.AddWithValue("@SettType", "ALL");

                else
                    cmd.Parameters.AddWithValue("@SettType", "Oth");

                cmd.Parameters.AddWithValue("@EXCHANGESEGMENT", HttpContext.Current.Session["ExchangeSegmentID"].ToString());



                using (SqlDataAdapter sda = new SqlDataAdapter(cmd))
                {
                    cmd.CommandTimeout = 0;
                    ds.Reset();
                    sda.Fill(ds);
                }
                // A single date raises the client alert directly. A range day records a message
                // row with status 16 and count 0 instead.
                if (ds.Tables[0].Rows[0]["STATUS"].ToString().Trim() == "1")
                {
                    if (ddldate.SelectedItem.Value == "0")
                    {
                        ScriptManager.RegisterStartupScript(this, this.GetType(), "STATUS", "ALERTSTATUS('16','0');", true);
                    }
                    else
                        SetMessage("16", "0", dtfrom.Value.ToString());

                }
                // Processs resets and refills ds and stores it in ViewState, so the check results
                // are not kept after this.
                if (ds.Tables[0].Rows[0]["STATUS"].ToString().Trim() == "2")
                {
                    Processs();
                }
            }
        }

    }


    /// <summary>
    /// Adds one row to the ViewState message table for a range day. obj is the STATUS code, obj1 is
    /// a row count or "0002", and vdate is the day. A status code that matches none of the blocks
    /// adds nothing, but the table is still written back.
    /// </summary>
    private void SetMessage(string obj, string obj1, string vdate)
    {
        // Parses the date text under the current culture and stores it as dd/MM/yyyy in both the
        // message text and the Date column.
        vdate = Convert.ToDateTime(vdate).ToString("dd/MM/yyyy");
        DataTable dt = (DataTable)ViewState["Message"];

        // For status "0", obj1 "0002" gives the already-processed text and "0" gives the success
        // text. Any other count gives the no-record text and lists the reported clients.
        if (obj == "0")
        {

            if (obj1 == "0002")
            {

                DataRow dr;
                dr = dt.NewRow();
                dr[0] = "Trade Already Processes For Date : " + vdate + " !!";
                dr[1] = vdate;
                dr[2] = obj;
                dr[3] = obj1;

                dt.Rows.Add(dr);
            }
            else if (obj1 == "0")
            {

                DataRow dr;
                dr = dt.NewRow();
                dr[0] = "Trade Processed Successfully For Date : " + vdate + " !!";
                dr[1] = vdate;
                dr[2] = obj;
                dr[3] = obj1;

                dt.Rows.Add(dr);

            }

            else if (obj1 != "0")
            {

                DataRow dr;
                dr = dt.NewRow();
                dr[0] = "No Record To Processes For Date : " + vdate + " !!";
                dr[1] = vdate;
                dr[2] = obj;
                dr[3] = obj1;

                // obj1 must be numeric here, because Convert.ToInt32 throws on text such as an
                // empty string.
                if (Convert.ToInt32(obj1) > 0)
                    dr[4] = ClientsUcc();
                dt.Rows.Add(dr);
            }
        }

        // Statuses 1, 12, 13, 14, 15 and 2 each add a success message naming what could not be
        // matched. When the count is above zero, they also fill Missing_UCC_Clients from
        // ClientsUcc.
        if (obj == "1")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Trade Processed Successfully !! Certain Clients Could Not Be Found For Date : " + vdate + " !!";
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;


            if (Convert.ToInt32(obj1) > 0)
                dr[4] = ClientsUcc();
            dt.Rows.Add(dr);
        }

        if (obj == "12")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Trade Processed Successfully !! Certain Clients and/or Products Could Not Be Found For Date : " + vdate + " !!";
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;


            if (Convert.ToInt32(obj1) > 0)
                dr[4] = ClientsUcc();
            dt.Rows.Add(dr);
        }

        if (obj == "13")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Trade Processed Successfully !! Brokerage Setup Missing For Certain Clients/or Certain Clients Could Not Be Identified For Date : " + vdate + " !!";
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;


            if (Convert.ToInt32(obj1) > 0)
                dr[4] = ClientsUcc();

            dt.Rows.Add(dr);
        }

        if (obj == "14")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Trade Processed Successfully !! Brokerage Setup Missing For Certain Clients/or Products Could Not Be Found For Date : " + vdate + " !!";
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;

            if (Convert.ToInt32(obj1) > 0)
                dr[4] = ClientsUcc();

            dt.Rows.Add(dr);
        }
        if (obj == "15")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Trade Processed Successfully !! Brokerage Setup Missing For Certain Clients For Date : " + vdate + " !!";
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;

            if (Convert.ToInt32(obj1) > 0)
                dr[4] = ClientsUcc();

            dt.Rows.Add(dr);
        }
        if (obj == "2")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Trade Processed Successfully !! Certain Products Could Not Be Found For Date : " + vdate + " !!";
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;

            if (Convert.ToInt32(obj1) > 0)
                dr[4] = ClientsUcc();

            dt.Rows.Add(dr);
        }
        // Status 16 comes from Delcontract when contract numbers already exist for the day. No
        // client list is attached.
        if (obj == "16")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Contract No Already Generated For Date : " + vdate + " !!";
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;

            dt.Rows.Add(dr);
        }

        if (obj == "17")
        {

            DataRow dr;
            dr = dt.NewRow();
            dr[0] = "Trade Processed Successfully !! Contract No Already Generated For Certain Clients For Date : " + vdate + " !!"; ;
            dr[1] = vdate;
            dr[2] = obj;
            dr[3] = obj1;

            dt.Rows.Add(dr);
        }






        // Writing the table back to ViewState keeps the accumulated messages across postbacks
        // until an export clears them.
        dt.AcceptChanges();
        ViewState["Message"] = dt;


    }
    /// <summary>
    /// On the first call it copies Table 1 (the missing list) of the current dataset. Later calls append rows to the
    /// table already in Session, which persists across requests until the next range run clears it.
    /// </summary>
    private void AddInTable()
    {


        DataTable dsmsg;
        if (Session["datasetall"] == null)
        {
            // Copying keeps the Session table separate from the ViewState dataset, so later
            // imports do not add rows to that dataset's table 1.
            dsmsg = ((DataSet)ViewState["dataset"]).Tables[1].Copy();
        }
        else
        {
            dsmsg = (DataTable)Session["datasetall"];

            DataTable dststatus = ((DataSet)ViewState["dataset"]).Tables[1];

            for (int i = 0; i < dststatus.Rows.Count; i++)
            {
                // ImportRow copies each row's values into the columns of the same name in the
                // Session table.
                dsmsg.ImportRow(dststatus.Rows[i]);
            }

        }

        dsmsg.AcceptChanges();
        Session["datasetall"] = dsmsg;

    }

    /// <summary>
    /// Exports the message table with a one-row header table and a one-row footer table, then
    /// empties the table in ViewState.
    /// </summary>
    private void PeriodWiseMessage()
    {
        DataTable dtmsg = new DataTable();
        dtmsg = (DataTable)ViewState["Message"];

        DataTable dttype = new DataTable();
        dttype.Columns.Add(new DataColumn("Header", typeof(string)));

        DataRow dr = dttype.NewRow();
        dr[0] = "Date Wise Trade Processing Status Details";

        dttype.Rows.Add(dr);

        DataTable dtfooter = new DataTable();
        dtfooter.Columns.Add(new DataColumn("Footer", typeof(string)));
        DataRow dr1 = dtfooter.NewRow();
        dr1[0] = "* * *  End Of Report * * *   ";
        dtfooter.Rows.Add(dr1);
        objExcel.ExportToExcelforCustomQuery(dtmsg, "Date Wise Trade Processing Status Details", dttype, dtfooter);
        dtmsg.Rows.Clear();
        dtmsg.AcceptChanges();
        ViewState["Message"] = dtmsg;

    }

    /// <summary>
    /// Exports table 1 of the last stored dataset, with the given date text in the title.
    /// </summary>
    private void Missing_client_Product(string date)
    {
        ds = (DataSet)ViewState["dataset"];
        DataTable dttemp = new DataTable();
        dttemp = ds.Tables[1];
        oconverter.ExportToExcel(dttemp, " Trade Processing Related Information Is Missing For Date : " + date.ToString());
    }
    /// <summary>
    /// Exports the collected per-day messages and then empties them so the next range run starts
    /// fresh.
    /// </summary>
    protected void btnPeriod_Click(object sender, EventArgs e)
    {



        DataTable dtmsg = (DataTable)ViewState["Message"];
        // The columns are removed from a copy because SetMessage writes to the original by column
        // position. Removing Status and Status1 there would shift Missing_UCC_Clients and break
        // later writes.
        DataTable dtexport = dtmsg.Copy();
        dtexport.Columns.Remove("Status");
        dtexport.Columns.Remove("Status1");
        dtexport.AcceptChanges();
        oconverter.ExportToExcel(dtexport, "Date Wise Trade Processing  Details");
        dtmsg.Rows.Clear();
        dtmsg.AcceptChanges();
        ViewState["Message"] = dtmsg;
    }
    /// <summary>
    /// Joins the first two columns of table 1 from the last stored dataset. For example, rows (C1,
    /// Alpha) and (C2, Beta) give "[C1 ] Alpha |  [C2 ] Beta". An empty table gives an empty
    /// string.
    /// </summary>
    private string ClientsUcc()
    {
        string data = "";
        DataSet dsvt = (DataSet)ViewState["dataset"];
        DataTable dsMiss = dsvt.Tables[1];


        for (int i = 0; i < dsMiss.Rows.Count; i++)
        {

            if (data == "")
            {
                data = "[" + dsMiss.Rows[i][0].ToString().Trim() + " ] " + dsMiss.Rows[i][1].ToString().Trim();

            }
            else
            {
                data = data + " |  [" + dsMiss.Rows[i][0].ToString().Trim() + " ] " + dsMiss.Rows[i][1].ToString().Trim();
            }
        }
        return data;

    }

}
