/*
 * Popup page for adding or editing one manually entered trade. On first load it checks page
 * access, sets the date picker from the "date" query value, and then either prepares an empty add
 * form (type=Add) or loads the trade named by the "id" query value. Both save buttons first call
 * fetchother, which fills blank numeric boxes with "0" and stores a buy/sell type code in
 * ViewState. They then call the insert or modify procedure only when that code is not "4". The
 * popup is closed on the client with code 1 after an insert, 2 after a modify, or 3 when client
 * codes are missing.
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
using DevExpress.Web;
using System.Data.SqlClient;

public partial class management_tradeentryNSEpopup : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Engine used for the access check in PreInit and the lookup in fetchrecord.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    DataSet ds = new DataSet();
    DataTable dtReport = new DataTable();

    #region PreInit Event
    /// <summary>
    /// Runs only on the first request. The full URL, query string included, is passed to the access
    /// check.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {

            string strurl = HttpContext.Current.Request.Url.ToString();

            oDBEngine.Call_CheckPageaccessebility(strurl);


        }
    }
    #endregion
    #region PageloadEvent
    /// <summary>
    /// Without a userid the method returns after registering SignOff, so neither the date nor the
    /// trade is loaded.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
            return;
        }

        if (!IsPostBack)
        {

            date();

            // The "type" query value must be present; anything other than "Add" is treated as
            // edit.
            if (Request.QueryString["type"].ToString() == "Add")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>PageLoad_Add();</script>");
            }
            else
            {
                fetchrecord();
            }


        }
    }
    #endregion
    #region Date
    /// <summary>
    /// The picker takes its display format from the converter. The "date" query value must parse
    /// with Convert.ToDateTime, or the page fails on first load.
    /// </summary>
    private void date()
    {


        dtFor.EditFormatString = oconverter.GetDateFormat("Date");
        dtFor.Value = Convert.ToDateTime(Request.QueryString["date"].ToString());

    }
    #endregion
    #region Show Button
    protected void btnshow_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null) return;
        // The button is disabled before any checks, so it stays disabled in every outcome below.
        btnshow.Enabled = false;
        // The flag is reset on every click: "NO" lets the save proceed and "YES" blocks it.
        this.ViewState["yes"] = "NO";
        // Client codes are required only when both sides are Clients. If only one side is Clients,
        // its box is not checked here.
        if (cmbBoughtfrom.SelectedItem.Text.ToString().Trim() == "Clients" && cmbSoldTo.SelectedItem.Text.ToString().Trim() == "Clients")
        {
            if (txtbuy.Text.ToString().Trim() == "" || txtsell.Text.ToString().Trim() == "")
            {
                this.ViewState["yes"] = "YES";
            }
        }



        if (this.ViewState["yes"].ToString().Trim() == "NO")
        {

            fetchother();
            // Code "4" means neither side is Clients. Nothing is saved and no close script is
            // sent.
            if (this.ViewState["BUYSELLTYPE"].ToString().Trim() != "4")
            {
                InsertReord();
            }
        }
        else
        {

            ScriptManager.RegisterStartupScript(this, this.GetType(),
                                       "hi", "closepopup('3');", true);
            // After the missing-client warning the form is rebuilt just as on first load: add
            // mode, or the stored trade is reloaded.
            if (Request.QueryString["type"].ToString() == "Add")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>PageLoad_Add();</script>");
            }
            else
            {
                fetchrecord();
            }

        }
    }
    #endregion
    #region fetchother
    /// <summary>
    /// Blank trade no, order no, qty and rate become "0", so the later Convert.ToDecimal calls
    /// never see empty text. Type codes: bought from Clients only gives 1, sold to Clients only
    /// gives 2, both give 3 (1 set first, then replaced by 3), and neither keeps 4.
    /// </summary>
    private void fetchother()
    {
        if (txttradeno.Text.ToString().Trim() == "")
        {
            txttradeno.Text = "0";
        }
        if (txtorderno.Text.ToString().Trim() == "")
        {
            txtorderno.Text = "0";
        }
        if (txtqty.Text.ToString().Trim() == "")
        {
            txtqty.Text = "0";
        }
        if (txtrate.Text.ToString().Trim() == "")
        {
            txtrate.Text = "0";
        }
        this.ViewState["BUYSELLTYPE"] = "4";
        if (cmbBoughtfrom.SelectedItem.Text == "Clients")
        {
            this.ViewState["BUYSELLTYPE"] = "1";
        }
        if (cmbSoldTo.SelectedItem.Text == "Clients")
        {
            if (this.ViewState["BUYSELLTYPE"].ToString().Trim() == "4")
            {
                this.ViewState["BUYSELLTYPE"] = "2";
            }
            else
            {
                this.ViewState["BUYSELLTYPE"] = "3";
            }

        }
    }
    #endregion
    #region insert
    /// <summary>
    /// Inserts through the TradesEntry procedure. LastSettNo must be at least 8 characters: its
    /// first 7 go to SETTNO and the 8th to SETTTYPE, so "1234567A" gives "1234567" and "A".
    /// </summary>
    private void InsertReord()
    {
        string ConnString = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"];
        using (SqlConnection objConn = new SqlConnection(ConnString))
        {
            objConn.Open();
            using (SqlCommand cmd = new SqlCommand("[TradesEntry]", objConn))
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@date", dtFor.Value);
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
                cmd.Parameters.AddWithValue("@createuser", HttpContext.Current.Session["userid"]);
                cmd.Parameters.AddWithValue("@finyear", Session["LastFinYear"].ToString());
                cmd.Parameters.AddWithValue("@SETTNO", Session["LastSettNo"].ToString().Substring(0, 7));
                cmd.Parameters.AddWithValue("@SETTTYPE", Session["LastSettNo"].ToString().Substring(7, 1));
                // Client and scrip values come from the hidden boxes, not from the visible text
                // boxes.
                cmd.Parameters.AddWithValue("@BUYCLIENT", txtbuy_hidden.Text.ToString());
                cmd.Parameters.AddWithValue("@SELLCLIENT", txtsell_hidden.Text.ToString());
                cmd.Parameters.AddWithValue("@SCRIP", txtInstrument_hidden.Text.ToString());
                // Qty and rate are parsed with the current culture; non-numeric text throws before
                // the procedure runs.
                cmd.Parameters.AddWithValue("@QTY", Convert.ToDecimal(txtqty.Text.ToString().Trim()));
                cmd.Parameters.AddWithValue("@RATE", Convert.ToDecimal(txtrate.Text.ToString().Trim()));
                cmd.Parameters.AddWithValue("@ORDERNO", txtorderno.Text.ToString().Trim());
                cmd.Parameters.AddWithValue("@TRADENO", txttradeno.Text.ToString().Trim());
                cmd.Parameters.AddWithValue("@Remarks", ddlremarks.SelectedItem.Value.ToString().Trim());
                cmd.Parameters.AddWithValue("@CATEGORY", txtCategory.Text.ToString().Trim());
                cmd.Parameters.AddWithValue("@MASTERSEGMENT", HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim());
                cmd.Parameters.AddWithValue("@TYPE", this.ViewState["BUYSELLTYPE"].ToString().Trim());

                // A timeout of 0 lets the procedure run with no time limit.
                cmd.CommandTimeout = 0;
                cmd.ExecuteNonQuery();
            }
        }
        // The close script with code 1 is registered only after ExecuteNonQuery returns. An
        // exception skips it.
        ScriptManager.RegisterStartupScript(this, this.GetType(),
                                              "hi", "closepopup('1');", true);
    }
    #endregion
    #region fetchrecord
    private void fetchrecord()
    {
        // Single quotes in the id are doubled because the value is placed inside quoted literals
        // in the WHERE clause below.
        string tradeId = Request.QueryString["id"].ToString().Trim().Replace("'", "''");

        // The query matches ENTRD trades whose own id or counterparty id equals the query id, on
        // the picker's date, in the session's branch list, segment and company, with no customer
        // transaction id. TickerSymbol joins symbol, series (or code when series is null) and
        // expiry, and adds the strike rounded to two places when it is non-zero, so 150.5 shows as
        // "150.50". Only the first row, by ExchangeTrades_Id, is used.
        System.Data.DataTable dtModify = oDBEngine.GetDataTable("Trans_ExchangeTrades", "ExchangeTrades_OrderNumber,ExchangeTrades_TradeNumber,ExchangeTrades_UnitPriceQuantity,ExchangeTrades_UnitPrice,case when isnull(ExchangeTrades_SecurityStrikePrice,0)=0.0 then isnull(rtrim(ltrim(ExchangeTrades_SecuritySymbol)),'')+' '+isnull(rtrim(ltrim(ExchangeTrades_SecuritySeries)),rtrim(isnull(ExchangeTrades_SecurityCode,'')))+' '+convert(varchar(9),ExchangeTrades_SecurityExpiry,6) else isnull(rtrim(ltrim(ExchangeTrades_SecuritySymbol)),'')+' '+isnull(rtrim(ltrim(ExchangeTrades_SecuritySeries)),rtrim(isnull(ExchangeTrades_SecurityCode,'')))+' '+convert(varchar(9),ExchangeTrades_SecurityExpiry,6)+' '+cast(cast(round(ExchangeTrades_SecurityStrikePrice,2) as numeric(28,2)) as varchar) end as TickerSymbol,ExchangeTrades_ProductSeriesID,ExchangeTrades_TradeCategory,ExchangeTrades_Remarks", "isnull(ExchangeTrades_TransactionType,'')='ENTRD' and (ExchangeTrades_ID='" + tradeId + "' or ExchangeTrades_CounterPartyID='" + tradeId + "') and ExchangeTrades_TradeDate='" + dtFor.Date.ToString("yyyyMMdd") + "' and ExchangeTrades_BranchID in(" + Session["userbranchHierarchy"] + ") and ExchangeTrades_Segment='" + Convert.ToInt32(Session["usersegid"].ToString()) + "' and  ExchangeTrades_CompanyID='" + Session["LastCompany"].ToString() + "' and ExchangeTrades_CustTransactionID is null", "ExchangeTrades_Id");

        if (dtModify.Rows.Count > 0)
        {
            txtInstrument_hidden.Text = dtModify.Rows[0]["ExchangeTrades_ProductSeriesID"].ToString().Trim();
            txtInstrument.Text = dtModify.Rows[0]["TickerSymbol"].ToString().Trim();
            txtCategory.Text = dtModify.Rows[0]["ExchangeTrades_TradeCategory"].ToString().Trim();
            txtqty.Text = dtModify.Rows[0]["ExchangeTrades_UnitPriceQuantity"].ToString().Trim();
           
            txtrate.Text = dtModify.Rows[0]["ExchangeTrades_UnitPrice"].ToString().Trim();
            txtorderno.Text = dtModify.Rows[0]["ExchangeTrades_OrderNumber"].ToString().Trim();
            txttradeno.Text = dtModify.Rows[0]["ExchangeTrades_TradeNumber"].ToString().Trim();

            string Remarks = null;

            // Remarks of exactly "0BRKG" map to "1" and any other value to "2". That code is what
            // PageLoad_Edit receives.
            if (dtModify.Rows[0]["ExchangeTrades_Remarks"].ToString().Trim() == "0BRKG")
            {
                Remarks = "1";

            }
            else
            {
                Remarks = "2";
            }

            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>PageLoad_Edit('" + Remarks + "');</script>");

        }
        else
        {
            // When no trade matches, the page falls back to add mode.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>PageLoad_Add();</script>");
        }
    }
    #endregion
    #region Modify button click
    /// <summary>
    /// Unlike the show button, this handler does not check that client boxes are filled. Only type
    /// "4" stops the update.
    /// </summary>
    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null) return;
        fetchother();
        if (this.ViewState["BUYSELLTYPE"].ToString().Trim() != "4")
        {
            ModifyReord();
        }
    }
    #endregion
    #region ModifyReord
    /// <summary>
    /// Sends the same values as the insert except the creating user, the buy/sell client codes and
    /// the type. Instead it identifies the trade by EXCHID taken from the query id, trimmed but not
    /// quote-doubled because it is passed as a parameter.
    /// </summary>
    private void ModifyReord()
    {
        string ConnString = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"];
        using (SqlConnection objConn = new SqlConnection(ConnString))
        {
            objConn.Open();
            using (SqlCommand cmd = new SqlCommand("[TradesEntryModify]", objConn))
            {

                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@date", dtFor.Value);
                cmd.Parameters.AddWithValue("@segment", Convert.ToInt32(Session["usersegid"].ToString()));
                cmd.Parameters.AddWithValue("@Companyid", Session["LastCompany"].ToString());
                cmd.Parameters.AddWithValue("@finyear", Session["LastFinYear"].ToString());
                cmd.Parameters.AddWithValue("@SETTNO", Session["LastSettNo"].ToString().Substring(0, 7));
                cmd.Parameters.AddWithValue("@SETTTYPE", Session["LastSettNo"].ToString().Substring(7, 1));
                cmd.Parameters.AddWithValue("@SCRIP", txtInstrument_hidden.Text.ToString());
                cmd.Parameters.AddWithValue("@QTY", Convert.ToDecimal(txtqty.Text.ToString().Trim()));
                cmd.Parameters.AddWithValue("@RATE", Convert.ToDecimal(txtrate.Text.ToString().Trim()));
                cmd.Parameters.AddWithValue("@ORDERNO", txtorderno.Text.ToString().Trim());
                cmd.Parameters.AddWithValue("@TRADENO", txttradeno.Text.ToString().Trim());
                cmd.Parameters.AddWithValue("@Remarks", ddlremarks.SelectedItem.Value.ToString().Trim());
                cmd.Parameters.AddWithValue("@CATEGORY", txtCategory.Text.ToString().Trim());
                cmd.Parameters.AddWithValue("@MASTERSEGMENT", HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim());
                cmd.Parameters.AddWithValue("@EXCHID", Request.QueryString["id"].ToString().Trim());
                cmd.CommandTimeout = 0;

                cmd.ExecuteNonQuery();

            }
        }
        // Code 2 is sent to closepopup only after the update completes without throwing.
        ScriptManager.RegisterStartupScript(this, this.GetType(),
                                             "hi", "closepopup('2');", true);
    }
    #endregion
}
