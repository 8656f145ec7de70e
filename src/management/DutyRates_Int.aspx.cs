/*
 * Edits one international duty-rate row, chosen by the query-string id, where the literal id "Add"
 * means a new row. On the first request Page_Load either fills the form through filldata or sets
 * the current date. On every request it re-reads the id and wires the autocomplete handlers.
 * btnYes_Click validates the hidden id fields and calls isRecordExists to reject a row matching an
 * existing one on date, asset and exchange pair. It then inserts or updates, and queues script
 * that refreshes the opener's grid and closes the popup. All SQL is built as text, with each
 * user-supplied value passed through SqlText first.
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

public partial class Management_DutyRates_Int : System.Web.UI.Page
{
    /// <summary>
    /// Used by every query on the page; a new one is made with each page instance, from the
    /// DBConnectionDefault app setting.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"]);
    GenericMethod Gm = new GenericMethod();

    /// <summary>
    /// Doubles each single quote so the value can sit inside a quoted SQL literal, e.g. O'Brien
    /// becomes O''Brien; null is returned unchanged.
    /// </summary>
    private string SqlText(string value)
    {
        return value == null ? value : value.Replace("'", "''");
    }

    #region Fill data in textboxes on the basis of requested id

    /// <summary>
    /// Loads the row for the current id and maps its foreign keys back to display text. Each
    /// GetFieldValue lookup returns a two-column array: [0,0] goes to the visible textbox and
    /// [0,1], the id, goes to the matching hidden textbox that btnYes_Click later reads.
    /// </summary>
    private void filldata()
    {
        DataTable dt = oDBEngine.GetDataTable(@"
        Select 
        IntDutyRates_ID,
        IntDutyRates_AssetID,
        IntDutyRates_Date,
        IntDutyRates_ExchangeFrom,
        IntDutyRates_ExchangeTo,
        IntDutyRates_Rate
        from Trans_IntDutyRates
        Where IntDutyRates_id='" + SqlText(id) + "'");
        // An unknown id leaves the form as it is instead of reading Rows[0].
        if (dt.Rows.Count == 0) return;

        string[,] exchangeFrom = oDBEngine.GetFieldValue("Master_Exchange", "isnull(rtrim(Exchange_shortname),'')," +
            "Exchange_id", "Exchange_id='" + dt.Rows[0]["IntDutyRates_ExchangeFrom"].ToString() + "'", 2);
        txtexchangefrom.Text = exchangeFrom[0, 0].Trim();
        txtexchangefrom_hidden.Text = exchangeFrom[0, 1].Trim();

        string[,] exchangeTo = oDBEngine.GetFieldValue("Master_Exchange", "isnull(rtrim(Exchange_shortname),'')," +
            "Exchange_id", "Exchange_id='" + dt.Rows[0]["IntDutyRates_ExchangeTo"].ToString() + "'", 2);
        txtexchangeto.Text = exchangeTo[0, 0].Trim();
        txtexchangeto_hidden.Text = exchangeTo[0, 1].Trim();

        // The asset display text is built in SQL as the product name followed by its short name in
        // square brackets.
        string[,] asset = oDBEngine.GetFieldValue("Master_Products", "isnull(rtrim(Products_Name),'')+" +
            "' ['+isnull(rtrim(Products_ShortName),'')+']'," +
            "Products_ID", "Products_ID='" + dt.Rows[0]["IntDutyRates_AssetID"].ToString() + "'", 2);
        txtasset.Text = asset[0, 0].Trim();
        txtasset_hidden.Text = asset[0, 1].Trim();

        dtDate.Date = Convert.ToDateTime(dt.Rows[0]["IntDutyRates_Date"]);
        txtRate.Text = Convert.ToString(dt.Rows[0]["IntDutyRates_Rate"]);
    }
    #endregion

    #region Page PreInit Function
    /// <summary>
    /// Runs the shared page initializer before the page loads, passing a one-element array holding
    /// the string "null" for the OnPageLoad call.
    /// </summary>
    protected void Page_preinit(Object sender, EventArgs e)
    {
        string[] data = { "null" };

        Gm.PageInitializer(GenericMethod.WhichCall.OnPageLoad, data);

    }
    #endregion


    protected void Page_Load(object sender, EventArgs e)
    {
        // Without a session user id the client SignOff script is queued, but the rest of Page_Load
        // still runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        // Read on every request, postbacks included, because the id field is not kept between
        // requests and btnYes_Click depends on it; Page_Load runs before the click handler.
        id = Request.QueryString["id"].ToString();
        if (!IsPostBack)
        {
            if (id != "Add")
            {
                filldata();
            }
            else
            {
                dtDate.Date = Gm.GetDate();
            }
        }
        // Attached on every request so the keyup handler is present after postbacks too; whatever
        // GetExchangesDetail returns is embedded as the last argument of the CallAjax call.
        txtexchangefrom.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" +
            Gm.GetExchangesDetail() + "')");

        txtexchangeto.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" +
            Gm.GetExchangesDetail() + "')");

        // The asset list is filtered by the session's ExchangeSegmentID; Convert.ToInt32 turns a
        // missing session value into 0.
        txtasset.Attributes.Add("onkeyup", "CallAjax(this,'GenericAjaxList',event,'" +
            Gm.GetUnderLyingAssets("A", Convert.ToInt32(HttpContext.Current.Session["ExchangeSegmentID"])) + "')");
    }
    /// <summary>
    /// Query-string id of the row being edited, or "Add"; set in Page_Load and read by filldata,
    /// isRecordExists and btnYes_Click.
    /// </summary>
    private string id;


    #region Function to checke Record Already Exists or not
    /// <summary>
    /// Returns 2 when another row has the same date, asset and exchange pair, else 1. GetFieldValue
    /// selects the constant 1 for matching rows, and a first cell of "n" is taken as no match. When
    /// editing, the current row is excluded so saving it unchanged is not reported as its own
    /// duplicate.
    /// </summary>
    private int isRecordExists(string exchangeFrom, string exchangeTo)
    {
        string result = "";

        // The date is compared as yyyy-MM-dd. The asset id is the part of the hidden value before
        // the first '~', e.g. "42~x" gives "42"; a value with no '~' is used whole.
        string csvCondition =@"IntDutyRates_Date='" + dtDate.Date.ToString("yyyy-MM-dd") + @"' 
                and IntDutyRates_AssetID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + @"' 
                and IntDutyRates_ExchangeFrom='" + SqlText(exchangeFrom) + @"'
                and IntDutyRates_ExchangeTo='" + SqlText(exchangeTo) + "'";

        if (id != "Add")
        {
            csvCondition = csvCondition + " and IntDutyRates_Id<>'" + SqlText(id) + "'";
        }

        string[,] objsearch = oDBEngine.GetFieldValue("Trans_IntDutyRates", "1",
         csvCondition, 1);

        result = objsearch[0, 0];

        if (result != "n")
        {
            return 2;
        }

        return 1;
    }

    private int isRecordExists(string exchange, object expDate, int updateID)
    {
        string result = "";

        string csvCondition = "IntArbRates_AssetID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + @"' 
                and IntDutyRates_ExchangeSegmentID='" + Session["ExchangeSegmentID"].ToString() + @"'
                and IntDutyRates_ExchangeID='" + SqlText(exchange) + @"'
                and IntDutyRates_ID !='" + updateID + "'";

        string[,] objsearch = oDBEngine.GetFieldValue("Trans_IntDutyRates", "IntDutyRates_ID",
        csvCondition, 1);

        result = objsearch[0, 0];

        if (result != "n")
        {
            return 2;
        }

        return 1;
    }
    #endregion


    #region Functions For Saving new record
    /// <summary>
    /// Inserts a new row from the form and returns InsurtFieldValue's result, which btnYes_Click
    /// counts as success when greater than 0. The create time comes from oDBEngine.GetDate
    /// formatted yyyyMMdd HH:mm:ss. The create user comes from Session["UserId"] and the segment
    /// from Session["ExchangeSegmentID"] as an integer.
    /// </summary>
    private int InsertValue(string exchangefrom, string exchangeto)
    {

        return oDBEngine.InsurtFieldValue("Trans_IntDutyRates", @"IntDutyRates_Date,
                        IntDutyRates_AssetID,
                        IntDutyRates_ExchangeFrom,
                        IntDutyRates_ExchangeTo,
                        IntDutyRates_Rate,
                        IntDutyRates_CreateTime,
                        IntDutyRates_CreateUser,
			IntDutyRates_ExchangeSegmentID", @"'" + dtDate.Date.ToString("yyyy-MM-dd") + "','" +
                            SqlText(txtasset_hidden.Text.Split('~')[0]) + "','" +
                            SqlText(exchangefrom) + "','" + SqlText(exchangeto) + "','" +
                            SqlText(txtRate.Text) + "','" + oDBEngine.GetDate().ToString("yyyyMMdd HH:mm:ss") + "','" + SqlText(Convert.ToString(Session["UserId"])) + "','" +
                            Convert.ToInt32(HttpContext.Current.Session["ExchangeSegmentID"]) + "'");



    }
    #endregion


    #region Function For updating Rates
    /// <summary>
    /// Changes only the rate of the row with the given id; date, asset and exchanges keep their
    /// stored values. Returns SetFieldValue's result.
    /// </summary>
    private int UpdateValue(string id)
    {
        return oDBEngine.SetFieldValue("Trans_IntDutyRates", "IntDutyRates_Rate='" + SqlText(txtRate.Text) + "'",
        "IntDutyRates_ID='" + SqlText(id) + "'");
    }
    #endregion

    protected void btnYes_Click(object sender, EventArgs e)
    {
        

        int status = 0;
        int updatestatus = 0;
        int exists = 0;
        string outputScript = "";
        string encodedId = "";

        string exchangeFrom = "";
        string exchangeTo = "";

        // A hidden exchange value may carry extra '~'-separated parts; only the leading id is
        // saved, e.g. "7~x" gives "7".
        if (txtexchangefrom_hidden.Text.Contains("~"))
        {
            exchangeFrom = txtexchangefrom_hidden.Text.Split('~')[0];
        }
        else
        {
            exchangeFrom = txtexchangefrom_hidden.Text;
        }

        if (txtexchangeto_hidden.Text.Contains("~"))
        {
            exchangeTo = txtexchangeto_hidden.Text.Split('~')[0];
        }
        else
        {
            exchangeTo = txtexchangeto_hidden.Text;
        }

        // Saving goes ahead only when all three hidden ids are non-empty and differ from the
        // literal "No Record Found", and the rate is not blank. The rate is otherwise stored as
        // typed.
        if (txtasset_hidden.Text != "No Record Found" &&
        txtexchangefrom_hidden.Text != "No Record Found" &&
          txtexchangeto_hidden.Text != "No Record Found" &&
        txtasset_hidden.Text.Length > 0 &&
        txtexchangefrom_hidden.Text.Length > 0 &&
        txtexchangeto_hidden.Text.Length > 0 &&
        txtRate.Text.Trim().Length > 0)
        {
            if (id == "Add")
            {
                exists = isRecordExists(exchangeFrom, exchangeTo);
                if (exists == 1)
                {
                    status = InsertValue(exchangeFrom, exchangeTo);
                    // JavaScriptStringEncode escapes the id so it can sit inside the single-quoted
                    // PopulateGrid argument.
                    encodedId = HttpUtility.JavaScriptStringEncode(id);
                    // The refresh-and-close script is registered before the outcome is known; the
                    // alert that follows reports it, with a status of 0 or less taken as failure.
                    outputScript = "<script language='javascript'>window.opener.PopulateGrid('" + encodedId + "');window.close();</script>";
                    ClientScript.RegisterStartupScript(this.GetType(), "JScript", outputScript);
                    if (status > 0)
                    {
                        outputScript = "alert('Successfully Saved'); parent.editwin.close();";
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                    }
                    else
                    {
                        outputScript = "alert('Something went wrong.Pleas Try Again !');";
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                    }

                }
                else if (exists == 3)
                {

                    updatestatus = UpdateValue(id);
                    if (updatestatus > 0)
                    {
                        status = InsertValue(exchangeFrom, exchangeTo);
                        encodedId = HttpUtility.JavaScriptStringEncode(id);
                        outputScript = "<script language='javascript'>window.opener.PopulateGrid('" + encodedId + "');window.close();</script>";
                        ClientScript.RegisterStartupScript(this.GetType(), "JScript", outputScript);
                        if (status > 0)
                        {
                            outputScript = "alert('Successfully Saved'); parent.editwin.close();";
                            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                        }
                        else
                        {
                            outputScript = "alert('Something went wrong.Pleas Try Again !');";
                            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                        }

                    }
                }
                else
                {
                    // isRecordExists returned 2: a row with the same date, asset and exchanges
                    // already exists.
                    outputScript = "alert('Records Already Exists.!!!');";
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                }

            }
            else
            {
                int success = 0;
                // In edit mode the duplicate check skips the row being edited. On a pass, every
                // editable column of that row is overwritten by id.
                exists = isRecordExists(exchangeFrom, exchangeTo);

                if (exists == 1)
                {
                    success = oDBEngine.SetFieldValue("Trans_IntDutyRates", @"IntDutyRates_Date='" + dtDate.Date.ToString("yyyy-MM-dd") + @"'
                        ,IntDutyRates_AssetID='" + SqlText(txtasset_hidden.Text.Split('~')[0]) + @"'
                        ,IntDutyRates_ExchangeFrom='" + SqlText(exchangeFrom) + @"'
                        ,IntDutyRates_ExchangeTo='" + SqlText(exchangeTo) + @"'
                        ,IntDutyRates_Rate='" + SqlText(txtRate.Text) + "'",
                     "IntDutyRates_ID='" + SqlText(id) + "'");

                    encodedId = HttpUtility.JavaScriptStringEncode(id);
                    outputScript = "<script language='javascript'>window.opener.PopulateGrid('" + encodedId + "');window.close();</script>";
                    ClientScript.RegisterStartupScript(this.GetType(), "JScript", outputScript);
                    if (success > 0)
                    {
                        outputScript = "alert('Successfully Saved'); parent.editwin.close();";
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                    }
                    else
                    {
                        outputScript = "alert('Something went wrong.Pleas Try Again !');";
                        System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                    }
                }
                else
                {
                    outputScript = "alert('Record Already Exist. !');";
                    System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
                }

            }
        }
        else
        {
            outputScript = "alert('Please Enter Valid Data. Any Input value is wrong please reenter it and save.');";
            System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), this.UniqueID, outputScript, true);
        }


    }

    /// <summary>
    /// Closes the parent frame's editwin without saving anything.
    /// </summary>
    protected void btnNo_Click(object sender, EventArgs e)
    {
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript4", "<script>parent.editwin.close();</script>");
    }

}
