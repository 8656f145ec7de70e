/*
 * Edits one fee configuration row of the Config_SebiFee table in a popup window. The id query
 * value decides whether the page loads an existing row or prepares a blank add form. ShowForm
 * fills the DevExpress controls on first load and stores the row key in Session["KeyVal"], with 0
 * meaning add. btnSave_Click later reads that key and either logs and updates the existing row, or
 * checks for a duplicate start date and calls the SebiFeeInsert stored procedure. Startup scripts
 * show or hide parts of the form to match the loaded values, and a page callback answers account
 * and company lookups for the browser.
 */
using System;
using System.Web;
using System.Web.UI;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Drawing.Imaging;
using System.Security.Cryptography;


public partial class management_fee : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, ICallbackEventHandler
{
    /// <summary>
    /// Reply built by RaiseCallbackEvent and handed back by GetCallbackResult. A new page instance
    /// serves each callback, so it stays null when no branch assigns it.
    /// </summary>
    private string data;

    /// <summary>
    /// Row key parsed from the id query value in ShowForm. It stays 0 when id is absent.
    /// </summary>
    int ID;
    /// <summary>
    /// Charge group lookup result; element [0,0] holds the display text in the form Name[Code].
    /// </summary>
    string[,] groupNameAndCode;
    /// <summary>
    /// Holds the result of whichever callback lookup ran last; each lookup replaces the initial
    /// empty table.
    /// </summary>
    DataTable DT = new DataTable();
    /// <summary>
    /// Database helper on the DBConnectionDefault connection string; the insert path opens its own
    /// SqlConnection from the same setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();

    /// <summary>
    /// Server date taken just before an insert and also copied to Session["cdate"].
    /// </summary>
    string createdate;
    string createuser;
    /// <summary>
    /// On update this is the current user id and on insert it is empty; modifydate below follows
    /// the same rule with the server date.
    /// </summary>
    string lastmodifyuser;
    string modifydate;
    string group;

    /// <summary>
    /// Rates parsed from the two rate boxes for the update statement; an empty box gives 0.
    /// </summary>
    decimal feeRate;
    decimal optionRate;
    string segment;

    /// <summary>
    /// Sub-account codes for the update; they become "0" when the list text is empty or "0".
    /// </summary>
    string reacc;
    string unreacc;

    /// <summary>
    /// Main account codes for the update, resolved by the same "0" or empty rule.
    /// </summary>
    string rmainacc;
    string unracc;

    /// <summary>
    /// Runs on every request: fills the form only on first load, then registers the client
    /// CallServer function for page callbacks.
    /// </summary>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        // Set on every request, postbacks included, so the date editor always uses the converter's
        // date format.
        Dateedit.EditFormatString = oconverter.GetDateFormat("Date");


        if (!IsPostBack)
        {
            ShowForm();
            // Each key press in the group box runs the client CallAjax lookup with the
            // GroupHrchyCH tag; the chosen code is expected back in txtGroup_hidden, which save
            // reads.
            txtGroup.Attributes.Add("onkeyup", "CallAjax(this,'GroupHrchyCH',event)");
        }
        txtGroup.Focus();



        // The browser calls CallServer(arg, context), which posts arg to RaiseCallbackEvent. The
        // text from GetCallbackResult then reaches the client ReceiveServerData function together
        // with the same context.
        String cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        String callbackScript;
        callbackScript = "function CallServer(arg, context){ " + cbReference + ";}";
        // Registered on postbacks as well, so the rendered page always defines CallServer.
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "CallServer", callbackScript, true);
    }

    /// <summary>
    /// Control callback from the browser; the parameter carries the main account code whose
    /// sub-accounts should fill this list.
    /// </summary>
    protected void ddlrsubacc_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        FillSubAccount(e.Parameter);
    }

    /// <summary>
    /// Each sub-account list binds through its own data source, whose parameter is the main account
    /// chosen for that list (the value set here serves when none is chosen). An empty account code
    /// leaves the list as it is.
    /// </summary>
    protected void FillSubAccount(string account)
    {
        // An empty code returns before touching the data source, so the list keeps its current
        // items.
        if (string.IsNullOrEmpty(account))
            return;
        // Only the default value is set, so a parameter value supplied by another source would
        // take precedence over it.
        AccessDataSourceSubAcc.SelectParameters[0].DefaultValue = account;
        ddlrsubacc.DataBind();
    }

    protected void ddlunrsubacc_Callback(object source, DevExpress.Web.ASPxClasses.CallbackEventArgsBase e)
    {
        FillUnSubAccount(e.Parameter);
    }

    /// <summary>
    /// Rebinds the sub-account list for the tax account in the same way FillSubAccount does for the
    /// main account.
    /// </summary>
    protected void FillUnSubAccount(string account)
    {
        if (string.IsNullOrEmpty(account))
            return;
        // Sets the same AccessDataSourceSubAcc parameter that FillSubAccount uses, so whichever
        // method ran last decides the account the shared source filters by.
        AccessDataSourceSubAcc.SelectParameters[0].DefaultValue = account;
        ddlunrsubacc.DataBind();
    }

    /// <summary>
    /// Fills the controls for either edit or add mode and records the mode in Session["KeyVal"],
    /// which btnSave_Click depends on.
    /// </summary>
    void ShowForm()
    {
        // Any id other than ADD, including no id at all, takes the edit path.
        if (Request.QueryString["id"] != "ADD")
        {
            // Looks up the exchange segment code for the session's usersegid; only element [0,0]
            // is read.
            string[,] Exchsegment = oDBEngine.GetFieldValue("tbl_master_companyexchange", "exch_segmentid", " exch_internalid='" + HttpContext.Current.Session["usersegid"].ToString() + "'", 1);
            if (Exchsegment[0, 0] == "FO" || Exchsegment[0, 0] == "CDX")
            {

                td_fo.Visible = true;
                td_oldfo.Visible = true;
                td_old.Visible = false;

            }
            else
            {
                td_fo.Visible = true;
                td_oldfo.Visible = true;
                td_old.Visible = false;
            }


            if (Request.QueryString["id"] != null)
            {
                // int.Parse throws on a non-numeric id. The stored key tells btnSave_Click to
                // update this row instead of inserting one.
                ID = int.Parse(Request.QueryString["id"]);
                HttpContext.Current.Session["KeyVal"] = ID;
            }
            // The start date cannot be changed on an existing row.
            Dateedit.Enabled = false;

            string[,] SUBCODE1;

            if (Exchsegment[0, 0] == "FO" || Exchsegment[0, 0] == "CDX")
            {

                // Columns by index: 0 company, 1 segment, 2 start date, 3 rate, 4 tax flag, 5
                // applicable for, 6 main account, 7 sub-account, 8 tax main account, 9 tax
                // sub-account, 10 charge group, 11 option rate.
                SUBCODE1 = oDBEngine.GetFieldValue("Config_SebiFee", "SebiFee_CompanyID,SebiFee_ExchangeSegmentID,SebiFee_DateFrom,SebiFee_Rate,SebiFee_STApplicable,SebiFee_ApplicableFor,SebiFee_GnAcCode,SebiFee_SbAcCode,SebiFee_GnAcCodeST,SebiFee_SbAcCodeST,SebiFee_ChargeGroupID,SebiFee_RateOPT", " SebiFee_ID=" + ID, 12);
            }
            else if (ID != 0)
            {

                SUBCODE1 = oDBEngine.GetFieldValue("Config_SebiFee", "SebiFee_CompanyID,SebiFee_ExchangeSegmentID,SebiFee_DateFrom,SebiFee_Rate,SebiFee_STApplicable,SebiFee_ApplicableFor,SebiFee_GnAcCode,SebiFee_SbAcCode,SebiFee_GnAcCodeST,SebiFee_SbAcCodeST,SebiFee_ChargeGroupID,SebiFee_RateOPT", " SebiFee_ID=" + ID, 12);
            }
            else
            {

                SUBCODE1 = oDBEngine.GetFieldValue("Config_SebiFee", "SebiFee_CompanyID,SebiFee_ExchangeSegmentID,SebiFee_DateFrom,SebiFee_Rate,SebiFee_STApplicable,SebiFee_ApplicableFor,SebiFee_GnAcCode,SebiFee_SbAcCode,SebiFee_GnAcCodeST,SebiFee_SbAcCodeST,SebiFee_ChargeGroupID,SebiFee_RateOPT", " SebiFee_ID=" + ID, 12);
            }

            ddlcmpname.Value = SUBCODE1[0, 0];
            // Company and segment are shown but locked in the browser for existing rows.
            ddlcmpname.ClientEnabled = false;
            ddlsegment.ClientEnabled = false;

            string chk = SUBCODE1[0, 1].ToString();
            // A segment id other than "0" runs the client display() function.
            if (chk != "0")
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "script", "<script>display();</script>");
            }

            ddlsegment.Value = SUBCODE1[0, 1];

            // An empty start date leaves the editor blank instead of attempting a date conversion.
            if (SUBCODE1[0, 2] != "")
            {
                Dateedit.Value = Convert.ToDateTime(SUBCODE1[0, 2]);
            }
            else
            {
                Dateedit.Value = null;
            }
            txtrate.Text = SUBCODE1[0, 3];

            txtrate1.Text = SUBCODE1[0, 11];

            ddltaxapp.Value = SUBCODE1[0, 4];

            // ASP.NET keeps only the first startup script registered for a given type and key.
            // Each key is used once on this path, so exactly one of the two tax scripts runs.
            if (ddltaxapp.Text == "Yes")
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "js1", "<script>displayt();</script>");
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "js1", "<script>displaynott();</script>");
            }

            cmbcharge.Value = SUBCODE1[0, 5];

            // Example: charge "All" with tax "No" fails the first two tests and runs
            // displayaccount1(). Tax values other than Yes and No register no account script.
            if (cmbcharge.Text == "None")
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "js", "<script>displaynotaccount();</script>");
            }
            else if (cmbcharge.Text != "None" && ddltaxapp.Text == "Yes")
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "js", "<script>displayaccount();</script>");
            }
            else if (cmbcharge.Text != "None" && ddltaxapp.Text == "No")
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "js", "<script>displayaccount1();</script>");
            }


            ddlrmainacc.Value = SUBCODE1[0, 6];
            ddlrsubacc.Value = SUBCODE1[0, 7];

            // A sub-account code of "0" means none. Otherwise the list is shown and bound to the
            // stored main account so the saved code can be matched.
            if ((SUBCODE1[0, 7].ToString() != "0") && (ddlrsubacc.Value != null))
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test", "<script>displaysubclient();</script>");
                FillSubAccount(ddlrmainacc.Value.ToString());
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test", "<script>displaysubclientnot();</script>");
            }

            ddlunracc.Value = SUBCODE1[0, 8];
            ddlunrsubacc.Value = SUBCODE1[0, 9];

            if ((SUBCODE1[0, 9].ToString() != "0") && (ddlunrsubacc.Value != null))
            {
                // Runs after FillSubAccount, so the shared data source ends up filtered by the tax
                // main account.
                FillUnSubAccount(ddlunracc.Value.ToString());
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test1", "<script>displaytax();</script>");
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "test1", "<script>displaytaxnot();</script>");
            }

            // A blank charge group clears the box; txtGroup_hidden is left unchanged.
            if (SUBCODE1[0, 10].ToString().Trim() == "")
            {

                txtGroup.Text = "";
            }
            else
            {


                // The isnull wrap makes a group without a name display as "[Code]". The hidden box
                // keeps the raw code, which save uses.
                groupNameAndCode = oDBEngine.GetFieldValue("Master_ChargeGroup", "(isnull(ChargeGroup_Name,''))+'[' + ChargeGroup_Code+']'as d", "ChargeGroup_Type='2'and ChargeGroup_Code='" + EscapeSqlLiteral(SUBCODE1[0, 10]) + "'", 1);
                txtGroup.Text = groupNameAndCode[0, 0];
                txtGroup_hidden.Text = SUBCODE1[0, 10];
            }
        }
        else
        {
            // Add path: company comes from Session["LastCompany"], and ToString throws if that
            // session value is missing.
            ddlcmpname.Value = Session["LastCompany"].ToString();
            string[,] lastsegname = oDBEngine.GetFieldValue("tbl_master_segment", "seg_name", " seg_id='" + HttpContext.Current.Session["userlastsegment"].ToString() + "'", 1);
            string[,] Exchsegment = oDBEngine.GetFieldValue("tbl_master_companyexchange", "exch_segmentid", " exch_internalid='" + HttpContext.Current.Session["usersegid"].ToString() + "'", 1);
            if (Exchsegment[0, 0] == "FO" || Exchsegment[0, 0] == "CDX")
            {

                td_fo.Visible = true;
                td_oldfo.Visible = true;
                td_old.Visible = false;

            }
            else
            {
                td_fo.Visible = true;
                td_oldfo.Visible = true;
                td_old.Visible = false;

            }
            // Only a segment name other than "n" is copied into the segment box.
            if (lastsegname[0, 0] != "n")
            {
                ddlsegment.Text = lastsegname[0, 0];
            }
            ddlcmpname.ClientEnabled = false;
            ddlsegment.ClientEnabled = false;
            // Inserts a placeholder item at the top of each main account list.
            ddlunracc.Items.Insert(0, new DevExpress.Web.ASPxEditors.ListEditItem("--Select --"));
            ddlunracc.Value = "--Select Account--";
            ddlrmainacc.Items.Insert(0, new DevExpress.Web.ASPxEditors.ListEditItem("--Select --"));
            ddlrmainacc.Value = "--Select Account--";
            // With tax "No" and charge "All" as defaults, the tax branch below always registers
            // displaynott().
            ddltaxapp.Value = "No";
            cmbcharge.Value = "All";

            if (ddltaxapp.Text == "Yes")
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "js1", "<script>displayt();</script>");
            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "js1", "<script>displaynott();</script>");
            }
            txtdate.Text = "";

            // New rows default to today's date and empty rates.
            Dateedit.Value = DateTime.Today;


            txtrate.Text = "";
            txtrate1.Text = "";

            // A key of 0 makes btnSave_Click take the insert path.
            HttpContext.Current.Session["KeyVal"] = 0;

        }
    }

    /// <summary>
    /// Saves the form. A nonzero Session["KeyVal"] logs and updates that row; zero runs a duplicate
    /// check and then the insert procedure.
    /// </summary>
    protected void btnSave_Click(object sender, System.EventArgs e)
    {
        // Convert.ToInt32 throws when the session user id is missing or not numeric.
        Int32 InternalId = Convert.ToInt32(HttpContext.Current.Session["userid"].ToString());
        createuser = HttpContext.Current.Session["userid"].ToString();

        // The same key test is repeated three times; all three agree because the session value
        // does not change in between.
        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            lastmodifyuser = HttpContext.Current.Session["userid"].ToString();
        }
        else
        {
            lastmodifyuser = "";

        }

        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {
            modifydate = oDBEngine.GetDate().ToString();
        }
        else
        {
            modifydate = "";

        }

        if (int.Parse(HttpContext.Current.Session["KeyVal"].ToString()) != 0)
        {


            // Throws if no segment item is selected.
            segment = ddlsegment.SelectedItem.Value.ToString();

            // Both "0" and "" mean no sub-account and are stored as "0"; any other text takes the
            // selected item's value.
            if (ddlrsubacc.Text == "0")
            {
                reacc = "0";
            }
            else if (ddlrsubacc.Text == "")
            {
                reacc = "0";
            }
            else
            {
                reacc = ddlrsubacc.SelectedItem.Value.ToString();
            }

            if (ddlunrsubacc.Text == "0")
            {
                unreacc = "0";
            }
            else if (ddlunrsubacc.Text == "")
            {
                unreacc = "0";
            }
            else
            {
                unreacc = ddlunrsubacc.SelectedItem.Value.ToString();
            }

            if (txtrate.Text == "")
            {
                feeRate = 0;
            }
            else
            {
                // Convert.ToDecimal throws on non-numeric text, and the update path has no handler
                // for that exception.
                feeRate = Convert.ToDecimal(txtrate.Text);
            }

            if (txtrate1.Text == "")
            {
                optionRate = 0;
            }
            else
            {
                optionRate = Convert.ToDecimal(txtrate1.Text);
            }

            if (ddlrmainacc.Text == "0")
            {
                rmainacc = "0";
            }
            else if (ddlrmainacc.Text == "")
            {
                rmainacc = "0";
            }
            else
            {
                rmainacc = ddlrmainacc.SelectedItem.Value.ToString();
            }

            if (ddlunracc.Text == "0")
            {
                unracc = "0";
            }
            else if (ddlunracc.Text == "")
            {
                unracc = "0";
            }
            else
            {
                unracc = ddlunracc.SelectedItem.Value.ToString();
            }

            // The visible text decides: if the box is empty, the group saved is empty even when
            // the hidden code is still set.
            if (txtGroup.Text == "")
            {
                group = "";
            }
            else
            {
                group = txtGroup_hidden.Text.Replace("'", "''");
            }

            // Text values go through EscapeSqlLiteral and are quoted. The two rates and createuser
            // are written unquoted, and group was already escaped above.
            String updateFields = "SebiFee_CompanyID='" + EscapeSqlLiteral(ddlcmpname.SelectedItem.Value) + "',SebiFee_ExchangeSegmentID='" + EscapeSqlLiteral(segment) + "',SebiFee_DateFrom='" + EscapeSqlLiteral(Dateedit.Value) + "',SebiFee_Rate=" + feeRate + ",SebiFee_RateOPT=" + optionRate + ",SebiFee_ApplicableFor='" + EscapeSqlLiteral(cmbcharge.SelectedItem.Value) + "',SebiFee_STApplicable='" + EscapeSqlLiteral(ddltaxapp.SelectedItem.Value) + "',SebiFee_GnAcCode='" + EscapeSqlLiteral(rmainacc) + "',SebiFee_SbAcCode='" + EscapeSqlLiteral(reacc) + "',SebiFee_GnAcCodeST='" + EscapeSqlLiteral(unracc) + "',SebiFee_SbAcCodeST='" + EscapeSqlLiteral(unreacc) + "',SebiFee_CreateUser=" + createuser + ",SebiFee_ModifyUser='" + EscapeSqlLiteral(lastmodifyuser) + "',SebiFee_ModifyDateTime='" + EscapeSqlLiteral(modifydate) + "',SebiFee_ChargeGroupID='" + group + "'";
            // Copies the current row into Config_SebiFee_Log with status 'U' before the update.
            // This order lets the log keep the old values.
            oDBEngine.InsertDataFromAnotherTable("Config_SebiFee_Log(SebiFee_ID, SebiFee_CompanyID, SebiFee_ExchangeSegmentID, SebiFee_ChargeGroupID, SebiFee_DateFrom, SebiFee_DateTo, SebiFee_Rate, SebiFee_STApplicable, SebiFee_ApplicableFor, SebiFee_GnAcCode,SebiFee_SbAcCode,SebiFee_GnAcCodeST,SebiFee_SbAcCodeST,SebiFee_CreateUser,SebiFee_CreateDate,SebiFee_ModifyUser,SebiFee_ModifyDateTime,SebiFee_Status,SebiFee_RateOPT)", "Config_SebiFee", "SebiFee_ID, SebiFee_CompanyID, SebiFee_ExchangeSegmentID, SebiFee_ChargeGroupID, SebiFee_DateFrom, SebiFee_DateTo, SebiFee_Rate, SebiFee_STApplicable, SebiFee_ApplicableFor, SebiFee_GnAcCode,SebiFee_SbAcCode,SebiFee_GnAcCodeST,SebiFee_SbAcCodeST,SebiFee_CreateUser,SebiFee_CreateDate,SebiFee_ModifyUser,SebiFee_ModifyDateTime,'U',SebiFee_RateOPT", " SebiFee_ID='" + HttpContext.Current.Session["KeyVal"].ToString() + "'");
            // Writes the new values to the same SebiFee_ID that was just logged.
            oDBEngine.SetFieldValue("Config_SebiFee", updateFields, " SebiFee_ID='" + HttpContext.Current.Session["KeyVal"].ToString() + "'");

        }
        else
        {

            // Declared outside the try so the finally block can close it on every path.
            SqlConnection transaction_connection = null;
            try
            {
                string chk = "";
                // The duplicate scope comes from the session segment and company, not from the
                // form's drop-downs, plus the hidden charge group code.
                DataTable dupdate = oDBEngine.GetDataTable("select Sebifee_DateFrom from Config_SebiFee where SebiFee_ExchangeSegmentID='" + Session["Usersegid"].ToString() + "' and SebiFee_CompanyID='" + Session["LastCompany"].ToString() + "' and SebiFee_ChargeGroupID='" + txtGroup_hidden.Text.Replace("'", "''") + "' ");
                for (int i = 0; i < dupdate.Rows.Count; i++)
                {
                    // Both sides are turned into text in the same way, so a match needs the same
                    // date and time. A row starting on the same day but at another time does not
                    // count as a duplicate.
                    if (dupdate.Rows[i]["Sebifee_DateFrom"].ToString() == Convert.ToString(Dateedit.Value))
                    {
                        chk = "checked";
                        // A duplicate skips the insert and shows the client ALERT function.
                        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript21", "<script>ALERT('');</script>");
                        break;
                    }
                }
                if (chk != "checked")
                {

                    // The creation date comes from the database helper's server date, not from the
                    // web server clock.
                    createdate = oDBEngine.GetDate().ToString();
                    Session["cdate"] = createdate;

                    #region using Stored Procedure

                    transaction_connection = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
                    transaction_connection.Open();

                    // command
                    SqlCommand cmd = new SqlCommand("SebiFeeInsert", transaction_connection);
                    cmd.CommandType = CommandType.StoredProcedure;

                    // Each missing selection is passed as an empty string instead of a null
                    // parameter value.
                    if (ddlcmpname.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_CompanyID", ddlcmpname.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_CompanyID", "");
                    }
                    if (ddlsegment.Items.Count != 0)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_ExchangeSegmentID", ddlsegment.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_ExchangeSegmentID", "");
                    }
                    if (Dateedit.Value != null)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_DateFrom", Dateedit.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_DateFrom", "");
                    }

                    // Has no null check; when nothing is selected, the resulting exception is
                    // caught below and the failure alert is shown.
                    cmd.Parameters.AddWithValue("@SebiFee_ApplicableFor", cmbcharge.SelectedItem.Value);

                    if (txtrate.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_Rate", Convert.ToDecimal(txtrate.Text));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_Rate", Convert.ToDecimal("0"));
                    }
                    if (ddlrmainacc.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_GnAcCode", ddlrmainacc.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_GnAcCode", "");
                    }
                    if (ddlunracc.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_GnAcCodeST", ddlunracc.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_GnAcCodeST", "");
                    }
                    // These checks test only whether the list has items, not whether an item is
                    // selected. SelectedItem can still be null here, and then the catch below
                    // tells the user that nothing was saved.
                    if (ddlrsubacc.Items.Count != 0)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_SbAcCode", ddlrsubacc.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_SbAcCode", "");
                    }
                    if (ddlunrsubacc.Items.Count != 0)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_SbAcCodeST", ddlunrsubacc.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_SbAcCodeST", "");
                    }

                    if (ddltaxapp.SelectedItem != null)
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_STApplicable", ddltaxapp.SelectedItem.Value);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_STApplicable", "");
                    }

                    // On insert lastmodifyuser is always empty, because the key is 0.
                    cmd.Parameters.AddWithValue("@SebiFee_CreateUser", createuser);
                    cmd.Parameters.AddWithValue("@SebiFee_CreateDate", createdate);
                    cmd.Parameters.AddWithValue("@SebiFee_ModifyUser", lastmodifyuser);

                    if (txtGroup_hidden.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_ChargeGroupID", txtGroup_hidden.Text);
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_ChargeGroupID", "");
                    }



                    if (txtrate1.Text != "")
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_OptRate", Convert.ToDecimal(txtrate1.Text));
                    }
                    else
                    {
                        cmd.Parameters.AddWithValue("@SebiFee_OptRate", Convert.ToDecimal("0"));
                    }


                    // The stored procedure runs once; any SQL or conversion error above this point
                    // ends up in the catch.
                    cmd.ExecuteNonQuery();


                    #endregion

                }
            }
            catch (Exception e1)
            {
                // Shows the failure alert and returns early, so the popup-closing script below is
                // never registered.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript3", "<script>alert('The fee could not be saved.');</script>");
                return;
            }
            finally
            {
                // Runs after the early return too, closing the connection whenever it was created.
                if (transaction_connection != null)
                    transaction_connection.Close();
            }
        }
        // The parent popup closes after every save attempt, including a rejected duplicate, but
        // not after a failed insert.
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript2", "<script>parent.editwin.close();</script>");

    }

    /// <summary>
    /// Convert.ToString turns null into an empty string, and every single quote is doubled, so
    /// O'Neil becomes O''Neil.
    /// </summary>
    private static string EscapeSqlLiteral(object value)
    {
        return Convert.ToString(value).Replace("'", "''");
    }

    #region Callback Function

    /// <summary>
    /// The argument has the form Command~Value. For example, AccRel~code whose account uses a
    /// Custom sub-ledger sets data to "AccRel~Y". An argument without "~" throws when index 1 is
    /// read.
    /// </summary>
    void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string[] strSplitArr = eventArgument.Split('~');
        if (strSplitArr[0] == "AccRel")
        {
            // Each branch stores the value it received in Session["Key"].
            Session["Key"] = strSplitArr[1];

            DT = oDBEngine.GetDataTable(" Master_MainAccount ", "MainAccount_SubLedgerType", " MainAccount_AccountCode='" + strSplitArr[1].Replace("'", "''") + "'");


            // When no account row matches, data is left unset and the reply carries no Y/N answer.
            if (DT.Rows.Count > 0)
            {
                if (DT.Rows[0]["MainAccount_SubLedgerType"].ToString() == "Custom")
                {
                    // String plus char concatenation: "AccRel" + '~' + 'Y' yields "AccRel~Y".
                    data = "AccRel" + '~' + 'Y';
                }
                else
                {
                    data = "AccRel" + '~' + 'N';
                }
            }
        }

        // Same lookup as AccRel, but the reply is tagged AccUnRel so the client knows which list
        // asked.
        if (strSplitArr[0] == "AccUnRel")
        {
            Session["Key"] = strSplitArr[1];

            DT = oDBEngine.GetDataTable(" Master_MainAccount ", "MainAccount_SubLedgerType", " MainAccount_AccountCode='" + strSplitArr[1].Replace("'", "''") + "'");


            if (DT.Rows.Count > 0)
            {
                if (DT.Rows[0]["MainAccount_SubLedgerType"].ToString() == "Custom")
                {
                    data = "AccUnRel" + '~' + 'Y';
                }
                else
                {
                    data = "AccUnRel" + '~' + 'N';
                }
            }
        }



        // Answers Y when the company has at least one exchange segment row and N when it has none.
        if (strSplitArr[0] == "Segment")
        {
            Session["Key"] = strSplitArr[1];

            DT = oDBEngine.GetDataTable("tbl_master_companyExchange", "exch_segmentId", " exch_compId='" + strSplitArr[1].Replace("'", "''") + "'");


            if (DT.Rows.Count > 0)
            {

                data = "Segment" + '~' + 'Y';
            }
            else
            {
                data = "Segment" + '~' + 'N';
            }
        }
    }

    /// <summary>
    /// ASP.NET calls this after RaiseCallbackEvent on the same page instance, so it returns the
    /// reply that call just built.
    /// </summary>
    string ICallbackEventHandler.GetCallbackResult()
    {
        return data;
    }

    #endregion
}
