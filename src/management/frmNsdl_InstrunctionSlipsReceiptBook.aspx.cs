/*
 * Records the receipt of a depository instruction slip against a client account. It does this in
 * two postbacks: Show, then Save. btnshow_Click looks up the slip's status in Trans_DpSlipsUsage.
 * Only status "0" calls bind(), which runs getdata() and then getbalance(), fills the client
 * labels and signature grid, and stores the slip number in ViewState. btnsave_Click accepts the
 * save only when the client labels are filled and the slip text still matches that ViewState
 * value; it then inserts a register row through sp_insert_slipinwardregister. The hidden field
 * hiddenSegment ("n" or "c") chooses the stored procedure, parameter shapes and column names used
 * at every step.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxHiddenField;
using System.Web.UI;
using System.Data.SqlTypes;
using System.Security;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxEditors;
using BusinessLogicLayer;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class management_frmNsdl_InstrunctionSlipsReceiptBook : System.Web.UI.Page
{
    /// <summary>
    /// Built from the DBConnectionDefault app setting; the raw SqlConnections opened later in this
    /// page read the same key.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Receives the slip status lookup in btnshow_Click; local variables named dt inside bind hide
    /// this field within their blocks.
    /// </summary>
    DataTable dt = new DataTable();
    /// <summary>
    /// Filled by getdata: Tables[0] must hold the single client header row read by bind, and
    /// Tables[1] is bound to gridSign.
    /// </summary>
    DataSet ds = new DataSet();
    /// <summary>
    /// Filled by getbalance; its Rows[0][0] is the exchange segment id that getdata and
    /// OpeningBalance both need, so getbalance must run before any read of it.
    /// </summary>
    DataTable dtExchSegId = new DataTable();
    /// <summary>
    /// Filled by getbalance from OpeningBalance; bind reads Rows[0]["cl"] as the ledger balance
    /// shown to the user.
    /// </summary>
    DataTable dtBal = new DataTable();
    DataSet datatemp = new DataSet();
    public string sourceex = "";
    /// <summary>
    /// Static fields such as this one hold a single value shared by every request in the
    /// application process, not one value per page instance.
    /// </summary>
    public static string ServerVaraible1;
    private clsNsdlHolding objclsNsdlHolding = new clsNsdlHolding();
    private clsCdslHolding objclsCdslHolding = new clsCdslHolding();

    Converter oconverter = new Converter();
    public static string dp;

    ExcelFile objExcel = new ExcelFile();
    Converter objConverter = new Converter();
    public static string msg;
    string[] InputName = new string[6];
    string[] InputType = new string[6];
    string[] InputValue = new string[6];
    public static int countforJsprop;
    public string usedDate;
    public string cancelledDate;
    /// <summary>
    /// Static, so these tables are shared by all requests and users of the application process.
    /// </summary>
    static DataTable pdfdt = new DataTable();
    static DataTable pdfdt1 = new DataTable();
    Converter OConvert = new Converter();
    private static string BenType;
    /// <summary>
    /// Set by getbalance from hiddenSegment and passed to OpeningBalance; it stays null when the
    /// segment is neither "n" nor "c".
    /// </summary>
    private string MainAcId;
    private static decimal VALUE_Sum;


    /// <summary>
    /// The session check comes before the read of Session["usersegid"], so a signed-out user gets
    /// only the SignOff script and no exception.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Only the first GET hides the details panel and defaults all three date editors to the
        // database date; postbacks keep the values the user entered.
        if (!IsPostBack)
        {
            pnlShowData.Visible = false;
            dtexec.Value = oDBEngine.GetDate();
            dtTransaction.Value = oDBEngine.GetDate();
            dtExecution.Value = oDBEngine.GetDate();
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        if (HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }
        // Registering under the "Today" key at most once lets btnshow_Click test the same key
        // before it adds its own PageLoad call.
        if (!ClientScript.IsStartupScriptRegistered("Today"))
        {
            ClientScript.RegisterStartupScript(typeof(Page), "Today", "<script>PageLoad();</script>");
        }
        Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
        // Passes the user's segment id to the client, and wires key presses in the client box to
        // the client-side CallAjaxclient lookup.
        hiddendpid.Value = Session["usersegid"].ToString();
        txtclient.Attributes.Add("onkeyup", "CallAjaxclient(this,'SearchClientIdbyDpId',event)");
    }
    protected void gridSign_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {

    }

    protected void gridSign_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {

    }

    /// <summary>
    /// Fills ds for the current account; both branches call getbalance first because the procedure
    /// parameter reads dtExchSegId.Rows[0][0]. When hiddenSegment is neither "n" nor "c", ds is
    /// left untouched. SqlDataAdapter.Fill opens and closes the connection itself, so con is never
    /// opened explicitly.
    /// </summary>
    public void getdata()
    {
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        {
            if (hiddenSegment.Value == "n")
            {

                getbalance();
                using (SqlCommand cmd = new SqlCommand("Sp_Fetch_slipsinwardregister_Data", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    //Add Parameters
                    cmd.Parameters.AddWithValue("@BenAccountID", hiddenbenaccno.Value);
                    // Throws IndexOutOfRangeException when getbalance found no company-exchange
                    // row for the session's segment and company.
                    cmd.Parameters.AddWithValue("@exchangesegmentid", dtExchSegId.Rows[0][0].ToString());
                    // The session's branch hierarchy string is passed as the branch filter for the
                    // procedure.
                    string branchHierarchy = HttpContext.Current.Session["userbranchHierarchy"].ToString();
                    cmd.Parameters.AddWithValue("@branchid", branchHierarchy);

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        // Clearing first drops rows left from an earlier fill in this request, so
                        // Fill does not append to them.
                        ds.Clear();
                        da.Fill(ds);
                    }

                }
            }
            if (hiddenSegment.Value == "c")
            {

                getbalance();

                using (SqlCommand cmd = new SqlCommand("Fetch_slipsinwardregister_Data_CDSL", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;

                    //Add Parameters
                    cmd.Parameters.AddWithValue("@CompID", Session["LastCompany"].ToString());
                    // Takes 8 characters starting at index 5; for a 16-character id that is
                    // characters 6 through 13. The value must be at least 13 characters long, or
                    // Substring throws.
                    cmd.Parameters.AddWithValue("@CdslClients_BOID", hiddenbenaccno.Value.Substring(5, 8));
                    cmd.Parameters.AddWithValue("@exchangesegmentid", dtExchSegId.Rows[0][0].ToString());
                    string branchHierarchy = HttpContext.Current.Session["userbranchHierarchy"].ToString();
                    cmd.Parameters.AddWithValue("@CdslClients_BranchID", branchHierarchy);

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        ds.Clear();
                        da.Fill(ds);
                    }

                }
            }

        }
    }

    /// <summary>
    /// Shows the account details from ds. When Tables[0] is empty, no label or grid changes and the
    /// labels keep their earlier view-state text. btnsave_Click relies on lblclientname being
    /// filled here.
    /// </summary>
    public void bind()
    {
        if (hiddenSegment.Value == "n")
        {

            getdata();
            if (ds.Tables[0].Rows.Count > 0)
            {
                lblaccclose.Text = ds.Tables[0].Rows[0]["NsdlClients_AccountClosureDate"].ToString();
                lblaccclosereson.Text = "N/A";
                lblaccountsubtype.Text = ds.Tables[0].Rows[0]["NsdlClients_BenSubType"].ToString();
                lblaccstatus.Text = ds.Tables[0].Rows[0]["NsdlClients_BeneficiaryStatus"].ToString();
                lblacctype.Text = ds.Tables[0].Rows[0]["NsdlClients_BenType"].ToString();
                lbladd.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderAdd1"].ToString();

                string BalSince = ds.Tables[0].Rows[0]["BalanceSince"].ToString();
                // Compares the first 8 characters of the culture-formatted date with "1/1/1900",
                // the sentinel for no balance date. Substring throws when the text is shorter than
                // 8 characters, such as the empty string that DBNull gives.
                BalSince = BalSince.Substring(0, 8);
                if (BalSince != "1/1/1900")
                {
                    DateTime BaltD = Convert.ToDateTime(ds.Tables[0].Rows[0]["BalanceSince"]);
                    lblbalsince.Text = BaltD.ToShortDateString();
                }
                else
                {
                    lblbalsince.Text = "N/A";
                }


                lblbranchname.Text = ds.Tables[0].Rows[0]["NsdlClients_BranchName"].ToString();
                lblclientname.Text = ds.Tables[0].Rows[0]["NsdlClients_BenFirstHolderName"].ToString();
                // In this branch the balance is shown as raw text; the "c" branch formats it and
                // adds a sign suffix.
                lblcurlegbal.Text = dtBal.Rows[0]["cl"].ToString();
                lblemail.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderEmail"].ToString();
                // This label receives the account id, not a holder name, and btnsave_Click sends
                // its text as the client id.
                lblfirstholdname.Text = ds.Tables[0].Rows[0]["NsdlClients_BenAccountID"].ToString();
                lblfirstholdpan.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderPAN"].ToString();
                lblgroupname.Text = ds.Tables[0].Rows[0]["NsdlClients_GroupDescription"].ToString();
                lbllaspayment.Text = ds.Tables[0].Rows[0]["ACCOUNTSLEDGER_AMOUNTCR"].ToString();
                lbllasttrans.Text = ds.Tables[0].Rows[0]["LastTransaction"].ToString();
                lblopeningacc.Text = ds.Tables[0].Rows[0]["NsdlClients_AccountOpeningDate"].ToString();
                lblphone.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderPhone"].ToString();
                lblsecholdname.Text = ds.Tables[0].Rows[0]["NsdlClients_BenSecondHolderName"].ToString();
                lblsecondhlpan.Text = ds.Tables[0].Rows[0]["NsdlClients_SecondHolderPAN"].ToString();
                lbladdd2.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderAdd2"].ToString();
                lbladd3.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderAdd3"].ToString();
                lbladd4.Text = ds.Tables[0].Rows[0]["NsdlClients_FristHolderAdd4"].ToString();
                lblmob.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderMobile"].ToString();
                lblpincode.Text = ds.Tables[0].Rows[0]["NsdlClients_FirstHolderPinCode"].ToString();

                // Kept in ViewState so the Save postback can send it; btnsave_Click converts it
                // with Convert.ToInt32.
                ViewState["branchid"] = ds.Tables[0].Rows[0]["NsdlClients_BranchID"].ToString();

                //Calling Holding
                double Holdingvalue = objclsNsdlHolding.ShowNsdlHoldingValueTotal(ds.Tables[0].Rows[0]["NsdlClients_BenAccountID"].ToString());
                // The formatted holding total becomes the caption of ASPxButton1.
                ASPxButton1.Text = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(Holdingvalue));
                ViewState["hiddenaccholder"] = ds.Tables[0].Rows[0]["NsdlClients_BenFirstHolderName"].ToString();
                // The holder name and holding date are copied into hidden fields below so client
                // script can read them.
                ViewState["hiddenholdingdate"] = objclsNsdlHolding.HoldingDate;

                if (ViewState["hiddenaccholder"] != null)
                {
                    ViewState["hiddenaccholder"] = ViewState["hiddenaccholder"].ToString().Trim();
                    hiddenaccholder.Value = ViewState["hiddenaccholder"].ToString();
                }
                if (ViewState["hiddenholdingdate"] != null)
                {
                    hiddenholdingdate.Value = ViewState["hiddenholdingdate"].ToString();
                }

                // Requires the procedure to return a second result set; otherwise Tables[1]
                // throws.
                gridSign.DataSource = ds.Tables[1];
                gridSign.DataBind();
            }


        }


        // CDSL 

        if (hiddenSegment.Value == "c")
        {

            getdata();

            if (ds.Tables[0].Rows.Count > 0)
            {

                lblaccclose.Text = ds.Tables[0].Rows[0]["AccountClosSuspDate"].ToString();
                // Empty text is replaced with "N/A" through setNA; the same pattern is used for
                // several optional CDSL fields.
                if (lblaccclose.Text.Trim() == "")
                    setNA(lblaccclose);
                lblaccclosereson.Text = "N/A";
                lblaccountsubtype.Text = ds.Tables[0].Rows[0]["CdslClients_BOSubStatus"].ToString();
                lblaccstatus.Text = ds.Tables[0].Rows[0]["CdslClients_AccountStatus"].ToString();
                lblacctype.Text = ds.Tables[0].Rows[0]["CdslClients_AccountCategory"].ToString();
                lbladd.Text = ds.Tables[0].Rows[0]["CdslClients_BOAddress1"].ToString();

                string BalSince = ds.Tables[0].Rows[0]["BalanceSince"].ToString();
                // An empty BalanceSince skips this block and leaves lblbalsince unchanged.
                // Otherwise the first 9 characters are trimmed before the sentinel test. For
                // example, "1/1/1900 12:00:00 AM" gives "1/1/1900 ", which trims to "1/1/1900" and
                // shows "N/A".
                if (BalSince != "")
                {
                    BalSince = BalSince.Substring(0, 9);
                    if (BalSince.Trim() == "1/1/1900")
                    {
                        lblbalsince.Text = "N/A";
                    }
                    else
                    {
                        DateTime BaltD = Convert.ToDateTime(ds.Tables[0].Rows[0]["BalanceSince"]);
                        lblbalsince.Text = BaltD.ToString("dd MMM yyyy");
                    }



                }


                lblbranchname.Text = ds.Tables[0].Rows[0]["CdslClients_BranchName"].ToString();
                lblclientname.Text = ds.Tables[0].Rows[0]["CdslClients_FirstHolderName"].ToString();
                // Zero or positive balances are formatted and marked "Cr." in blue. Negative ones
                // keep their raw text, minus sign included, and are marked "Dr." in red; for
                // example, -150 shows as "Rs. -150 Dr.".
                if (Convert.ToDouble(dtBal.Rows[0]["cl"].ToString()) >= 0)
                {
                    lblcurlegbal.Text = "Rs. " + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(dtBal.Rows[0]["cl"])) + " Cr.";
                    lblcurlegbal.ForeColor = System.Drawing.Color.Blue;
                }
                else
                {
                    lblcurlegbal.Text = "Rs. " + dtBal.Rows[0]["cl"].ToString() + " Dr.";
                    lblcurlegbal.ForeColor = System.Drawing.Color.Red;
                }
                lblemail.Text = ds.Tables[0].Rows[0]["CdslClients_EmailID"].ToString();
                lblfirstholdname.Text = ds.Tables[0].Rows[0]["CdslClients_BOID"].ToString();
                lblfirstholdpan.Text = ds.Tables[0].Rows[0]["CdslClients_FirstHolderPAN"].ToString();
                lblgroupname.Text = ds.Tables[0].Rows[0]["CdslClients_GroupDescription"].ToString();
                // Convert.ToDecimal throws InvalidCastException when the column is DBNull.
                lbllaspayment.Text = "Rs. " + oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(ds.Tables[0].Rows[0]["ACCOUNTSLEDGER_AMOUNTCR"]));
                lbllasttrans.Text = ds.Tables[0].Rows[0]["LastTransaction"].ToString();
                if (lbllasttrans.Text.Trim() == "")
                    setNA(lbllasttrans);
                lblopeningacc.Text = ds.Tables[0].Rows[0]["AccountOpeningDate"].ToString();
                lblphone.Text = ds.Tables[0].Rows[0]["CdslClients_BOPhone"].ToString();
                lblsecholdname.Text = ds.Tables[0].Rows[0]["CdslClients_SecondHolderName"].ToString();
                if (lblsecholdname.Text.Trim() == "")
                    setNA(lblsecholdname);
                lblsecondhlpan.Text = ds.Tables[0].Rows[0]["CdslClients_SecondHolderPan"].ToString();
                lbladdd2.Text = ds.Tables[0].Rows[0]["CdslClients_BOAddress2"].ToString();
                lbladd3.Text = ds.Tables[0].Rows[0]["CdslClients_BOAddress3"].ToString();
                // City, state and country are joined with commas even when a part is empty, so
                // three blanks show as ",,".
                lbladd4.Text = ds.Tables[0].Rows[0]["CdslClients_BOCity"].ToString() + "," + ds.Tables[0].Rows[0]["CdslClients_BOState"].ToString() + "," + ds.Tables[0].Rows[0]["CdslClients_BOCountry"].ToString();
                lblmob.Text = ds.Tables[0].Rows[0]["CdslClients_BOPermanentPhone"].ToString();
                lblpincode.Text = ds.Tables[0].Rows[0]["CdslClients_BOPinCode"].ToString();
                lblnxtamc.Text = ds.Tables[0].Rows[0]["NextAmcDue"].ToString();

                // With no stored NextAmcDue, the next anniversary of the opening date is shown. It
                // falls in the current year if that day has not passed, and in the next year
                // otherwise. For example, opening 15 Mar 2010 and today 20 Jun 2024: month 3 < 6,
                // so AddYears(2024 + 1 - 2010 = 15) gives 15 Mar 2025. If today is 15 Mar 2024,
                // the final else gives 15 Mar 2024.
                if (lblnxtamc.Text.Trim() == "")
                {
                    // Convert.ToDateTime throws FormatException when AccountOpeningDate is not a
                    // parseable date.
                    DateTime dtformat = Convert.ToDateTime(ds.Tables[0].Rows[0]["AccountOpeningDate"].ToString());
                    int dd = dtformat.Day;
                    int mm = dtformat.Month;
                    // GetDate is called once for each of the day, month and year parts.
                    int curday = (oDBEngine.GetDate()).Day;
                    int curmonth = (oDBEngine.GetDate()).Month;
                    int curyear = (oDBEngine.GetDate()).Year;
                    if (mm < curmonth)
                    {
                        // AddYears on a 29 February opening date lands on 28 February in a
                        // non-leap target year.
                        DateTime dt = dtformat.AddYears(curyear + 1 - dtformat.Year);
                        lblnxtamc.Text = dt.ToString("dd MMM yyyy");
                    }
                    else if (mm > curmonth)
                    {
                        DateTime dt = dtformat.AddYears(curyear - dtformat.Year);
                        lblnxtamc.Text = dt.ToString("dd MMM yyyy");
                    }
                    else if ((mm == curmonth) && (dd < curday))
                    {
                        DateTime dt = dtformat.AddYears(curyear + 1 - dtformat.Year);
                        lblnxtamc.Text = dt.ToString("dd MMM yyyy");
                    }
                    else
                    {
                        DateTime dt = dtformat.AddYears(curyear - dtformat.Year);
                        lblnxtamc.Text = dt.ToString("dd MMM yyyy");
                    }
                }


                lbllastbill.Text = ds.Tables[0].Rows[0]["LastBill"].ToString();
                if (lbllastbill.Text.Trim() == "")
                    setNA(lbllastbill);


                // Saved for btnsave_Click, as in the "n" branch.
                ViewState["branchid"] = ds.Tables[0].Rows[0]["CdslClients_BranchID"].ToString();

                //Calling Holding
                double HoldingvalueCDSL = objclsCdslHolding.ShowCdslHoldingValueTotalNew(ds.Tables[0].Rows[0]["CdslClients_BOID"].ToString());
                ASPxButton1.Text = oconverter.getFormattedvaluecheckorginaldecimaltwoorfour(Convert.ToDecimal(HoldingvalueCDSL));
                ViewState["hiddenaccholder"] = ds.Tables[0].Rows[0]["CdslClients_FirstHolderName"].ToString();
                string holdingDate = objclsCdslHolding.HoldingDate;
                // The holding date text must parse as a date; it is reformatted with the full
                // month name before going to ViewState and the hidden field.
                holdingDate = Convert.ToDateTime(holdingDate).ToString("dd MMMM yyyy");
                ViewState["hiddenholdingdate"] = holdingDate;


                if (ViewState["hiddenaccholder"] != null)
                {
                    hiddenaccholder.Value = ViewState["hiddenaccholder"].ToString();
                }
                if (ViewState["hiddenholdingdate"] != null)
                {
                    hiddenholdingdate.Value = ViewState["hiddenholdingdate"].ToString();
                }

                gridSign.DataSource = ds.Tables[1];
                gridSign.DataBind();

                // Only this branch makes UpdatePanel2 visible.
                UpdatePanel2.Visible = true;
            }

        }
    }

    /// <summary>
    /// Chooses the main ledger account by segment. It then looks up the exchange segment id by
    /// joining company exchanges to segments on membership type equal to segment name, filtered by
    /// the session's last segment and company. That id, the account number and the database date go
    /// to OpeningBalance. Callers read dtExchSegId and dtBal right after this runs.
    /// </summary>
    private void getbalance()
    {
        if (hiddenSegment.Value == "n")
        {
            MainAcId = "SYSTM00043";
        }
        if (hiddenSegment.Value == "c")
        {
            MainAcId = "SYSTM00042";
        }
        dtExchSegId = oDBEngine.GetDataTable("tbl_master_companyexchange, tbl_master_segment", "exch_internalid", "exch_membershipType = seg_name and seg_id ='" + HttpContext.Current.Session["userlastsegment"].ToString() + "' and exch_compid='" + HttpContext.Current.Session["LastCompany"].ToString() + "'");
        // Indexing Rows[0] throws when the exchange lookup returned no row.
        dtBal = oDBEngine.OpeningBalance(MainAcId, this.hiddenbenaccno.Value, oDBEngine.GetDate(), this.dtExchSegId.Rows[0][0].ToString(), HttpContext.Current.Session["LastCompany"].ToString());
    }
    protected void dtexec_DateChanged(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Leaves without saving and goes back to the register list page.
    /// </summary>
    protected void btncan_Click(object sender, EventArgs e)
    {
        Response.Redirect("slipsinwardregister.aspx");
    }
    /// <summary>
    /// Checks the slip before any details are shown. Both the client and slip boxes must be
    /// non-empty, otherwise nothing happens. The status decides the result: only "0" loads the
    /// account, "3" reports cancelled, any other value reports already used, and no row reports not
    /// found.
    /// </summary>
    protected void btnshow_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null) return;
        if (!ClientScript.IsStartupScriptRegistered("Today"))
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "validate", "<script>PageLoad();</script>");
        }

        if (txtclient.Text != "" && txtSlip.Text != "")
        {
            // Blocks the request thread for three seconds before the lookup.
            System.Threading.Thread.Sleep(3000);
            Session["usersegid"].ToString();
            string slipQuery = "";
            string benId = "";

            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
            {

                // Both branches run the same query text; they differ only in the beneficiary id.
                // The "c" branch drops the first five characters of the account number, so a
                // 16-character value keeps its last 11.
                if (hiddenSegment.Value == "c")
                {
                    slipQuery = "select DpSlipsUsage_Status from Trans_DpSlipsUsage where DpSlipsUsage_DPID=@DPID and DpSlipsUsage_SlipNumber=@SlipNumber and DpSlipsUsage_BenID=@BenID and  DpSlipsUsage_SlipType=@SlipType";
                    benId = hiddenbenaccno.Value.Substring(5);

                }
                else
                {
                    slipQuery = "select DpSlipsUsage_Status from Trans_DpSlipsUsage where DpSlipsUsage_DPID=@DPID and DpSlipsUsage_SlipNumber=@SlipNumber and DpSlipsUsage_BenID=@BenID and DpSlipsUsage_SlipType=@SlipType";
                    benId = hiddenbenaccno.Value;

                }
                using (SqlCommand cmd = new SqlCommand(slipQuery, con))
                {
                    // The DP id comes from the hiddenclientdpid field; slip number, beneficiary id
                    // and slip type complete the match on Trans_DpSlipsUsage.
                    cmd.Parameters.AddWithValue("@DPID", hiddenclientdpid.Value);
                    cmd.Parameters.AddWithValue("@SlipNumber", txtSlip.Text.Trim());
                    cmd.Parameters.AddWithValue("@BenID", benId);
                    cmd.Parameters.AddWithValue("@SlipType", ddlSlipType.SelectedItem.Value);

                    using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                    {
                        dt.Clear();
                        da.Fill(dt);
                        if (dt.Rows.Count > 0)
                        {
                            // Only the first returned row's status is examined.
                            if (dt.Rows[0][0].ToString() == "3")
                            {

                                ScriptManager.RegisterStartupScript(this, this.GetType(), "cankey", "alert('The slip number entered is canceled');", true);
                                pnlShowData.Visible = false;
                            }
                            else if (dt.Rows[0][0].ToString() == "0")
                            {
                                bind();
                                // Records the slip that passed this check. btnsave_Click refuses
                                // to save if the slip box no longer holds this value.
                                ViewState["slip"] = txtSlip.Text;

                                pnlShowData.Visible = true;
                                ClientScript.RegisterStartupScript(typeof(Page), "Today", "<script>PageLoad();</script>");

                            }
                            else
                            {

                                ScriptManager.RegisterStartupScript(this, this.GetType(), "key", "alert('The slip number entered has already been used');", true);
                                pnlShowData.Visible = false;

                            }
                        }
                        else
                        {

                            ScriptManager.RegisterStartupScript(this, this.GetType(), "nokey", "alert('No slip is found');", true);
                            pnlShowData.Visible = false;
                        }
                    }
                }
            }
        }

    }

    protected void btnrefresh_Click(object sender, EventArgs e)
    {
        refresh();
    }
    /// <summary>
    /// Resets the inputs, the detail labels, the grid and the hidden account number so the next
    /// Show starts empty.
    /// </summary>
    private void refresh()
    {
        txtclient.Text = "";
        txtSlip.Text = "";
        // Selects the first slip type entry.
        ddlSlipType.SelectedIndex = 0;
        txt_totalNoOfInst.Text = "";

        lblaccclose.Text = "";
        lblaccclosereson.Text = "";
        lblaccountsubtype.Text = "";
        lblaccstatus.Text = "";
        lblacctype.Text = "";
        lbladd.Text = "";
        lblbalsince.Text = "";
        lblbranchname.Text = "";
        lblclientname.Text = "";
        lblcurlegbal.Text = "";
        lblemail.Text = "";
        lblfirstholdname.Text = "";
        lblfirstholdpan.Text = "";
        lblgroupname.Text = "";
        lbllaspayment.Text = "";
        lbllasttrans.Text = "";
        lblopeningacc.Text = "";
        lblphone.Text = "";
        lblsecholdname.Text = "";
        lblsecondhlpan.Text = "";
        lblpincode.Text = "";
        lbladdd2.Text = "";
        lbladd3.Text = "";
        lbladd4.Text = "";
        lblmob.Text = "";
        // Binding a null source empties the signature grid.
        gridSign.DataSource = null;
        gridSign.DataBind();
        hiddenbenaccno.Value = "";
    }

    /// <summary>
    /// Inserts the register entry. It needs a filled client name label from an earlier successful
    /// Show, a whole number of instructions, all three dates, and an unchanged slip number. On
    /// success it clears the form and redirects to the register list.
    /// </summary>
    protected void btnsave_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null) return;
        if (lblclientname.Text != "")
        {
            int exec, instructions;
            // int.TryParse rejects empty or non-numeric text, so instruction counts like "abc" or
            // "" stop the save with an alert.
            if (!int.TryParse(txt_totalNoOfInst.Text, out instructions) || dtexec.Value == null || dtTransaction.Value == null || dtExecution.Value == null)
            {
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "di", "alert('Please enter the number of instructions and the dates');", true);
                return;
            }
            // Convert.ToString returns an empty string for a missing ViewState entry, so a slip
            // typed without pressing Show never matches a non-empty slip box.
            if (Convert.ToString(ViewState["slip"]) != txtSlip.Text)
            {
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "di", "alert('Please press Show for the slip number entered');", true);
                return;
            }
            SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]);
            if (con.State == ConnectionState.Open)
            {
                con.Close();
            }
            con.Open();
            SqlCommand cmd = new SqlCommand("sp_insert_slipinwardregister", con);
            cmd.CommandType = CommandType.StoredProcedure;

            // Financial year, company, DP id and creating user all come from the session; a
            // missing entry throws NullReferenceException before the insert.
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_FinYear", HttpContext.Current.Session["LastFinYear"].ToString());
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_CompanyID", HttpContext.Current.Session["LastCompany"].ToString());
            // Convert.ToInt32 maps a missing ViewState value to 0 and throws FormatException on
            // non-numeric text.
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_BranchID", Convert.ToInt32(ViewState["branchid"]));
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_DPID", HttpContext.Current.Session["usersegid"].ToString());
            // The label holds the account id written by bind, not a person's name.
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_ClientID", lblfirstholdname.Text);
            DateTime dtRecDateTime = Convert.ToDateTime(dtexec.Value);
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_ReceiptDateTime", dtRecDateTime);
            // The slip type's list value must parse as a 16-bit integer.
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_SlipType", Convert.ToInt16(ddlSlipType.SelectedItem.Value));
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_SlipNumber", txtSlip.Text);
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_Instructions", instructions);
            // New rows start with status "0", an empty reason, an empty batch number and a null
            // batch time; the modify user is 0 and the modify time is null.
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_Status", "0");
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_Reason", "");
            DateTime dtTransDate = Convert.ToDateTime(dtTransaction.Value);
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_TransactionDate", dtTransDate);
            DateTime dtExecDate = Convert.ToDateTime(dtExecution.Value);
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_ExecutionDate", dtExecDate);
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_BatchNumber", "");
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_BatchDateTime", System.DBNull.Value);
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_CreateUser", Convert.ToInt32(HttpContext.Current.Session["userid"].ToString()));
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_CreateDateTime", oDBEngine.GetDate());
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_ModifyUser", 0);
            cmd.Parameters.AddWithValue("@SlipsInwardRegister_ModifyDateTime", System.DBNull.Value);

            // The finally block closes the connection even when ExecuteNonQuery throws; the
            // exception still propagates to the caller.
            try { exec = cmd.ExecuteNonQuery(); }
            finally { con.Close(); }
            // ExecuteNonQuery returns the number of affected rows. A procedure that suppresses row
            // counts returns -1, which takes the failure branch.
            if (exec > 0)
            {
                con.Close();
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "di", "alert('Record Inserted Successfully');", true);
                refresh();
                Response.Redirect("slipsinwardregister.aspx");
            }
            else
            {
                con.Close();
                ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "di", "alert('There is Some Problem to Insert Record');", true);
            }
        }
        else
        {
            // Reached when lblclientname is empty, that is, when no account details have been
            // loaded.
            ScriptManager.RegisterStartupScript(HttpContext.Current.Handler as Page, HttpContext.Current.GetType(), "di", "alert('There is no record in grid');", true);
        }
    }
    protected void ASPxButton1_CustomJSProperties(object sender, CustomJSPropertiesEventArgs e)
    {

    }
    /// <summary>
    /// Writes "N/A" into the label; bind's "c" branch uses it for empty optional fields.
    /// </summary>
    private void setNA(Label lbl)
    {
        lbl.Text = "N/A";
    }
}
