/*
 * Generates or deletes expiry trades for futures or options on the date chosen in DtFor, by
 * calling stored procedures with values taken from the session (segment, exchange segment,
 * company, financial year, user, settlement) and from the page's filter controls. Each outcome is
 * reported by registering a client call to RecordDisplay. Futures generation finishes in one step.
 * Options generation first stores its result DataSet in ViewState, and the Excel export and the
 * position insert then read it back on later postbacks, so an options Generate must come before
 * either of them. A client callback turns a list of selected assets into a quoted, comma-separated
 * id list.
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
using DevExpress.Web.ASPxEditors;

public partial class management_expirytradegenerationFo  : System.Web.UI.Page, System.Web.UI.ICallbackEventHandler
{
    /// <summary>
    /// Built from the DBConnectionDefault app setting. It is used for the page access check, the
    /// server date and the company name lookup.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    Converter oconverter = new Converter();
    /// <summary>
    /// Shared by every handler and overwritten by each procedure call. Only the copy saved in
    /// ViewState["dataset"] lasts from one postback to the next.
    /// </summary>
    DataSet ds = new DataSet();
    ExcelFile objExcel = new ExcelFile();
    /// <summary>
    /// The access check runs only on the first request, with the full request URL. Postbacks skip
    /// it.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string URL = HttpContext.Current.Request.Url.ToString();
            oDBEngine.Call_CheckPageaccessebility(URL);
        }
    }

    /// <summary>
    /// When the session has no userid, the SignOff script is registered, but the rest of the page
    /// still runs. The CallServer client function registered at the end wraps the callback
    /// reference, so the client's CallServer(arg, context) reaches RaiseCallbackEvent and the reply
    /// goes to ReceiveServerData.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
             this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>"); 
        }
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>"); 
        if (!IsPostBack)
        {
            Date();
        }
      
        string cbReference = Page.ClientScript.GetCallbackEventReference(this, "arg", "ReceiveServerData", "context");
        string callbackScript = "function CallServer(arg, context)" +
            "{ " + cbReference + ";}";
        Page.ClientScript.RegisterClientScriptBlock(this.GetType(),
            "CallServer", callbackScript, true);
    }
    /// <summary>
    /// The database date goes through ToShortDateString and back to DateTime, which drops its time
    /// part, so the picker opens on midnight of the server's current day.
    /// </summary>
    private void Date()
    {
        DtFor.EditFormatString = oconverter.GetDateFormat("Date");
        DtFor.Value = Convert.ToDateTime(oDBEngine.GetDate().ToShortDateString());
    }

    /// <summary>
    /// Holds the reply between RaiseCallbackEvent and GetCallbackResult, which ASP.NET calls in
    /// that order within one callback request.
    /// </summary>
    string data;
	
	#region ICallbackEventHandler Members

    /// <summary>
    /// The argument needs a '~'. Whatever follows the first '~' is a comma-separated list whose
    /// items look like "id-...;label", and only the part before the first '-' is kept. Example:
    /// "A~10-x;Gold,12-y;Silver" splits into "10-x;Gold" and "12-y;Silver", which gives cvalues
    /// "'10','12'". An item with no ';' makes values[1] throw.
    /// </summary>
    void System.Web.UI.ICallbackEventHandler.RaiseCallbackEvent(string eventArgument)
    {
        string[] totalValue = eventArgument.Split('~');
        string[] individualValue = totalValue[1].Split(',');
        string cvalues = "";
        string listboxval="";
        for (int j = 0; j < individualValue.Length; j++)
        {
            string[] values = individualValue[j].Split(';');
            string[] values1 = values[0].Split('-');
            // The first item starts the list with no leading comma, and every later item appends
            // ",'id'".
            if (cvalues == "")
            {
                cvalues = "'" + values1[0] + "'";
                listboxval = "'" + values1[0] + "';" + values[1];
            }
            else
            {
                cvalues = cvalues + ",'" + values1[0] + "'";
                listboxval = listboxval + ",'" + values1[0] + "';" + values[1];
            }

        }
        // The "Asset~" prefix lets the client's ReceiveServerData tell what kind of reply this is.
        data = "Asset~" + cvalues;
	}

    string System.Web.UI.ICallbackEventHandler.GetCallbackResult()
    {
        return data;
	}
	
	#endregion
    /// <summary>
    /// Futures and Options each pick their own procedure. Any other selected value does nothing.
    /// </summary>
    protected void BtnGenerate_Click(object sender, EventArgs e)
    {
        if (DdlInstrumentType.SelectedItem.Value.ToString().Trim() == "Futures")
        {
            SPFutGenerateCall();
        }
        if (DdlInstrumentType.SelectedItem.Value.ToString().Trim() == "Options")
        {
            SPOptGenerateCall();
        }
    }
    /// <summary>
    /// key, datatype and value are parallel arrays, and index i in all three forms one procedure
    /// parameter. Every one of the nine is of type "V".
    /// </summary>
    private void SPFutGenerateCall()
    {
        string[] key = new string[9];
        string[] datatype = new string[9];
        string[] value = new string[9];
        key[0] = "segment";
        key[1] = "expirydate";
        key[2] = "MasterSegment";
        key[3] = "Companyid";
        key[4] = "instrumenttype";
        key[5] = "Finyear";
        key[6] = "creatuser";
        key[7] = "Settno";
        key[8] = "SettType";
        datatype[0] = "V";
        datatype[1] = "V";
        datatype[2] = "V";
        datatype[3] = "V";
        datatype[4] = "V";
        datatype[5] = "V";
        datatype[6] = "V";
        datatype[7] = "V";
        datatype[8] = "V";

        value[0] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
        value[1] = DtFor.Value.ToString().Trim();
        value[2] = Session["ExchangeSegmentID"].ToString().Trim();
        value[3] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
        // The instrument type is fixed for this path, whatever the filter controls hold.
        value[4] = "Fut";
        value[5] = System.Web.HttpContext.Current.Session["LastFinYear"].ToString().Trim();
        value[6] = System.Web.HttpContext.Current.Session["userid"].ToString().Trim();
        // LastSettNo must be at least 8 characters. The first 7 are the settlement number and the
        // 8th is the settlement type, so a shorter datatype throws here.
        value[7] = System.Web.HttpContext.Current.Session["LastSettNo"].ToString().Trim().Substring(0, 7);
        // Worked split: a LastSettNo of "1234567A" gives Settno "1234567" and SettType "A".
        value[8] = System.Web.HttpContext.Current.Session["LastSettNo"].ToString().Trim().Substring(7, 1);
        // Exchange segment ids "2", "5" and "20" use the FO procedure, and every other id uses the
        // CommCurrency one. Both get the same nine parameters.
        if (Session["ExchangeSegmentID"].ToString().Trim() == "2" || Session["ExchangeSegmentID"].ToString().Trim() == "5" || Session["ExchangeSegmentID"].ToString().Trim() == "20")
        {
            ds = SQLProcedures.SelectProcedureArrDS("[Sp_ExpiryTradeGenerationFO]", key, datatype, value);
        }
        else
        {
            ds = SQLProcedures.SelectProcedureArrDS("[Report_ExpiryTradeGenerationCommCurrency]", key, datatype, value);
        }
        // The result must hold at least two tables. Rows in table 1 mean something was generated,
        // and then the status column of table 0's first row decides the message: "1" reports
        // missing rates, and any other value reports success.
        if (ds.Tables[1].Rows.Count > 0)
        {
            if (ds.Tables[0].Rows[0]["status"].ToString() == "1")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Rates For This Date Does Not Exists !');", true);
            }
            else
            {
               
                ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Generate Successfully !');", true);
            }
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('No Record Found !');", true);
        }
    }
    /// <summary>
    /// Takes ten parameters built from the page's filters. Unlike the futures path, the result is
    /// kept in ViewState, and a normal outcome shows 'Other' rather than a success message, because
    /// the positions are written later by InsertForOptions.
    /// </summary>
    private void SPOptGenerateCall()
    {
        string[] key = new string[10];
        string[] datatype = new string[10];
        string[] value = new string[10];
        key[0] = "segment";
        key[1] = "expirydate";
        key[2] = "MasterSegment";
        key[3] = "companyid";
        key[4] = "GENERATETYPE";
        key[5] = "Finyear";
        key[6] = "UNDERLYING";
        key[7] = "OPTIONTYPE";
        key[8] = "Expiry";
        key[9] = "INSTRUMENT";
        datatype[0] = "V";
        datatype[1] = "V";
        datatype[2] = "V";
        datatype[3] = "V";
        datatype[4] = "V";
        datatype[5] = "V";
        datatype[6] = "V";
        datatype[7] = "V";
        datatype[8] = "V";
        datatype[9] = "V";


        value[0] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
        value[1] = DtFor.Value.ToString().Trim();
        value[2] = System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString().Trim();
        value[3] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
        value[4] = DdlGenerationType.SelectedItem.Value.ToString().Trim();
        value[5] = System.Web.HttpContext.Current.Session["LastFinYear"].ToString().Trim();
        // With "all assets" selected, the procedure gets "ALL". Otherwise it gets the product
        // value the client placed in HiddenField_Product.
        if (rdAssetAll.Checked)
        {
            value[6] = "ALL";
        }
        else
        {
            value[6] =HiddenField_Product.Value.ToString().Trim();
        }
        // If neither Call nor Put is checked, value[7] stays null and is passed that way.
        if (ChkOptionTypeCall.Checked && ChkOptionTypePut.Checked)
        {
            value[7] = "BOTH";
        }
        else if (ChkOptionTypeCall.Checked && !ChkOptionTypePut.Checked)
        {
            value[7] = "CALL";
        }
        else if (!ChkOptionTypeCall.Checked && ChkOptionTypePut.Checked)
        {
            value[7] = "PUT";
        }
        if (rdbExpiryAll.Checked) // if Expiry Option All 
        {
            value[8] = "ALL";
        }
        else
        {
            // The hidden textbox holds the expiry the client selected. The same pattern fills the
            // scrip value below.
            value[8] =txtExpiry_hidden.Text.ToString().Trim();
        }
        if (rdbScripAll.Checked) // if Scrip Option All 
        {
            value[9] = "ALL";
        }
        else
        {
             value[9] = txtScrip_hidden.Text.ToString().Trim();
        }
        // Uses the same segment routing as the futures path, with the OPT procedures.
        if (Session["ExchangeSegmentID"].ToString().Trim() == "2" || Session["ExchangeSegmentID"].ToString().Trim() == "5" || Session["ExchangeSegmentID"].ToString().Trim() == "20")
        {
            ds = SQLProcedures.SelectProcedureArrDS("[ExpiryTradeGenerationOPTFO]", key, datatype, value);
        }
        else
        {
            ds = SQLProcedures.SelectProcedureArrDS("[ExpiryTradeGenerationOPTCommCurrency]", key, datatype, value);

        }
        
        // The DataSet is serialized into the page's view state. Export and InsertForOptions read
        // it back from there, and if no options Generate has run yet, the cast gives null and
        // their table access throws.
        ViewState["dataset"] = ds;
        if (ds.Tables[1].Rows.Count > 0)
        {
            if (ds.Tables[0].Rows[0]["status"].ToString() == "1")
            {
                ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Rates For This Date Does Not Exists !');", true);
            }
           
            else
            {
                // 'Other' is passed to the client handler instead of a message text.
                ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Other');", true);
            }
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('No Record Found !');", true);
        }
    }
    /// <summary>
    /// Flattens table 1 of the stored options result into a report. For each distinct scrip it
    /// writes one heading row, then one row per client for that scrip, and then exports it to Excel
    /// with a header and a footer.
    /// </summary>
    private void Export()
    {
        ds = (DataSet)ViewState["dataset"];

        DataTable dt = new DataTable();
        // All six report columns are strings, so the quantities are stored already formatted.
        dt.Columns.Add("Client Name", System.Type.GetType("System.String"));
        dt.Columns.Add("UCC", System.Type.GetType("System.String"));
        dt.Columns.Add("Open Buy Qty", System.Type.GetType("System.String"));
        dt.Columns.Add("Open Sell Qty", System.Type.GetType("System.String"));
        dt.Columns.Add("EXC Qty", System.Type.GetType("System.String"));
        dt.Columns.Add("ASN Qty", System.Type.GetType("System.String"));
        DataView dv = new DataView(ds.Tables[1]);
        // ToTable(true, ...) keeps only the distinct PRODUCTID and SCRIPNAME pairs, one per scrip.
        DataTable Script = dv.ToTable(true, "PRODUCTID", "SCRIPNAME");
        // cmbscrip is rebound only when scrips were found. The loop below walks the combo's items,
        // so the combo serves as the list of groups.
        if (Script.Rows.Count > 0)
        {
            cmbscrip.Items.Clear();
            cmbscrip.DataSource = Script;
            cmbscrip.DataValueField = "PRODUCTID";
            cmbscrip.DataTextField = "SCRIPNAME";
            cmbscrip.DataBind();
        }
        for (int i = 0; i < cmbscrip.Items.Count; i++)
        {
            DataRow drnew = dt.NewRow();
            // A heading row carries the scrip name and the fixed UCC "Test", and its quantity
            // columns stay empty.
            drnew["Client Name"] = "Scrip Name : " + cmbscrip.Items[i].Text.ToString().Trim();
            drnew["UCC"] = "Test";
            dt.Rows.Add(drnew);
            DataView dv1 = ds.Tables[1].DefaultView;
            // Setting RowFilter on table 1's DefaultView narrows it to the current product before
            // ToTable copies it. The filter stays set on that shared view after the loop ends.
            dv1.RowFilter = "PRODUCTID='" + cmbscrip.Items[i].Value + "'";
            DataTable dt1 = dv1.ToTable();

            for (int j = 0; j < dt1.Rows.Count; j++)
            {
                DataRow dr = dt.NewRow();
                dr["Client Name"] = dt1.Rows[j]["CLIENTNAME"].ToString().Trim();
                dr["UCC"] = dt1.Rows[j]["UCC"].ToString().Trim();
                // A DBNull quantity leaves its cell empty. Any other value is parsed as a decimal
                // and formatted with formatmoneyinUs.
                if (dt1.Rows[j]["BUYQTY"] != System.DBNull.Value)
                {
                    dr["Open Buy Qty"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt1.Rows[j]["BUYQTY"].ToString()));
                }
                if (dt1.Rows[j]["SELLQTY"] != System.DBNull.Value)
                {
                    dr["Open Sell Qty"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt1.Rows[j]["SELLQTY"].ToString()));
                }
                if (dt1.Rows[j]["EXCQTY"] != System.DBNull.Value)
                {
                    dr["EXC Qty"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt1.Rows[j]["EXCQTY"].ToString()));
                }
                if (dt1.Rows[j]["ASNQTY"] != System.DBNull.Value)
                {
                    dr["ASN Qty"] = oconverter.formatmoneyinUs(Convert.ToDecimal(dt1.Rows[j]["ASNQTY"].ToString()));
                }
                dt.Rows.Add(dr);
            }
        }
        DataTable dtnew = new DataTable();
        DataTable dtnew1 = new DataTable();
        // Single quotes in the company id are doubled before it goes into the filter text. The
        // next steps read Rows[0], so a matching company row must exist.
        DataTable dtCompany = oDBEngine.GetDataTable("tbl_master_company", "cmp_Name", " cmp_internalId='" + Session["LastCompany"].ToString().Replace("'", "''") + "'");

        // The header block is the company name, then the title with the formatted date, then three
        // blank rows that space it from the data.
        dtnew.Columns.Add(new DataColumn("Header", typeof(string)));
        DataRow drnew1 = dtnew.NewRow();
        drnew1[0] = dtCompany.Rows[0][0].ToString();
        dtnew.Rows.Add(drnew1);
        DataRow drnew12 = dtnew.NewRow();
        drnew12[0] = "Expiry Trade Generation For :" + oconverter.ArrangeDate2(DtFor.Value.ToString());
        dtnew.Rows.Add(drnew12);
        DataRow drnew13 = dtnew.NewRow();
        dtnew.Rows.Add(drnew13);
        DataRow drnew14 = dtnew.NewRow();
        dtnew.Rows.Add(drnew14);
        DataRow drnew15 = dtnew.NewRow();
        dtnew.Rows.Add(drnew15);


        // The footer is two blank rows followed by the end marker.
        dtnew1.Columns.Add(new DataColumn("Footer", typeof(string)));
        DataRow drnew16 = dtnew1.NewRow();
        dtnew1.Rows.Add(drnew16);
        DataRow drnew17 = dtnew1.NewRow();
        dtnew1.Rows.Add(drnew17);
        DataRow drnew18 = dtnew1.NewRow();
        drnew18[0] = "* * *  End Of Report * * *   ";
        dtnew1.Rows.Add(drnew18);

        // Passes the data table, the sheet title, the label "Total" and the header and footer
        // tables to the Excel helper.
        objExcel.ExportToExcelforExcel(dt, "Position Report","Total", dtnew, dtnew1);// To export xls file
	
    }
    /// <summary>
    /// This relies on an earlier options Generate, because Export reads that result from ViewState.
    /// </summary>
    protected void BtnExcel_Click(object sender, EventArgs e)
    {
        Export();
    }
    /// <summary>
    /// Does no server work and only tells the client to run its Cancel handling.
    /// </summary>
    protected void BtnCancel_Click(object sender, EventArgs e)
    {
        ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Cancel');", true);
    }
    protected void BtnGenerateOptPosition_Click(object sender, EventArgs e)
    {
     
            InsertForOptions();
       
    }
    /// <summary>
    /// Copies client, product and buy and sell quantities from the stored options result into a
    /// four-column table. That table is sent as XML in the first parameter of an insert procedure,
    /// routed by exchange segment as in generation.
    /// </summary>
    private void InsertForOptions()
    {
        ds = (DataSet)ViewState["dataset"];
        DataTable dt = new DataTable();
        dt.Columns.Add(new DataColumn("CLIENTID", typeof(string)));
        dt.Columns.Add(new DataColumn("PRODUCTID", typeof(string)));
        dt.Columns.Add(new DataColumn("BUYQTY", typeof(string)));
        dt.Columns.Add(new DataColumn("SELLQTY", typeof(string)));

        for (int i = 0; i < ds.Tables[1].Rows.Count; i++)
        {
            DataRow dr1 = dt.NewRow();           
            dr1["CLIENTID"] = ds.Tables[1].Rows[i]["CLIENTID"].ToString().Trim();
            dr1["PRODUCTID"] = ds.Tables[1].Rows[i]["PRODUCTID"].ToString().Trim();
            if (ds.Tables[1].Rows[i]["BUYQTY"] != System.DBNull.Value)
            {
                // The decimal is stored in a string column. A DBNull becomes the text "0", so the
                // XML always carries both quantities.
                dr1["BUYQTY"] = Convert.ToDecimal(ds.Tables[1].Rows[i]["BUYQTY"].ToString().Trim());
            }
            else
            {
                dr1["BUYQTY"] = "0";
            }
            if (ds.Tables[1].Rows[i]["SELLQTY"] != System.DBNull.Value)
            {
                dr1["SELLQTY"] = Convert.ToDecimal(ds.Tables[1].Rows[i]["SELLQTY"].ToString().Trim());
            }
            else
            {
                dr1["SELLQTY"] = "0";
            }
                
            dt.Rows.Add(dr1);            
        }

        string[] key = new string[9];
        string[] datatype = new string[9];
        string[] value = new string[9];
        key[0] = "TABLEReport";
        key[1] = "segment";
        key[2] = "MasterSegment";
        key[3] = "Companyid";
        key[4] = "Finyear";
        key[5] = "creatuser";
        key[6] = "Settno";
        key[7] = "SettType";
        key[8] = "expirydate";
        // The first parameter carries the XML from ConvertDataTableToXML and uses type "X". All
        // the others use "V".
        datatype[0] = "X";
        datatype[1] = "V";
        datatype[2] = "V";
        datatype[3] = "V";
        datatype[4] = "V";
        datatype[5] = "V";
        datatype[6] = "V";
        datatype[7] = "V";
        datatype[8] = "V";
       

        value[0] = oconverter.ConvertDataTableToXML(dt); 
        value[1] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
        value[2] = Session["ExchangeSegmentID"].ToString().Trim();
        value[3] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
        value[4] = System.Web.HttpContext.Current.Session["LastFinYear"].ToString().Trim();
        value[5] = System.Web.HttpContext.Current.Session["userid"].ToString().Trim();
        // The settlement number and type come from the same 7 plus 1 character split as in
        // SPFutGenerateCall.
        value[6] = System.Web.HttpContext.Current.Session["LastSettNo"].ToString().Trim().Substring(0, 7);
        value[7] = System.Web.HttpContext.Current.Session["LastSettNo"].ToString().Trim().Substring(7, 1);
        value[8] = DtFor.Value.ToString().Trim();

        // The insert follows the same segment routing as generation, so the data goes to the
        // procedure family that produced it.
        if (Session["ExchangeSegmentID"].ToString().Trim() == "2" || Session["ExchangeSegmentID"].ToString().Trim() == "5" || Session["ExchangeSegmentID"].ToString().Trim() == "20")
        {
            ds = SQLProcedures.SelectProcedureArrDS("[ExpiryTradeGenerationOPTFO_INSERT]", key, datatype, value);
        }
        else
        {
            ds = SQLProcedures.SelectProcedureArrDS("[ExpiryTradeGenerationOPTCommCurrency_INSERT]", key, datatype, value);

        }
        // The returned DataSet is not examined, so this message appears after any call that does
        // not throw.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Generate Successfully !');", true);

    }
    /// <summary>
    /// Uses the same dispatch as BtnGenerate_Click. Any instrument value other than Futures or
    /// Options does nothing.
    /// </summary>
    protected void BtnDelete_Click(object sender, EventArgs e)
    {
        if (DdlInstrumentType.SelectedItem.Value.ToString().Trim() == "Futures")
        {
            SPFutDeleteCall();
        }
        if (DdlInstrumentType.SelectedItem.Value.ToString().Trim() == "Options")
        {
            SPOptDeleteCall();
        }
    }
    /// <summary>
    /// Takes only segment, date, exchange segment and company. It calls one procedure for every
    /// exchange segment, with no routing.
    /// </summary>
    private void SPFutDeleteCall()
    {
        string[] key = new string[4];
        string[] datatype = new string[4];
        string[] value = new string[4];
        key[0] = "Segment";
        key[1] = "Expirydate";
        key[2] = "MasterSegment";
        key[3] = "Companyid";
        datatype[0] = "V";
        datatype[1] = "V";
        datatype[2] = "V";
        datatype[3] = "V";
        value[0] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
        value[1] = DtFor.Value.ToString().Trim();
        value[2] = Session["ExchangeSegmentID"].ToString().Trim();
        value[3] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();


        ds = SQLProcedures.SelectProcedureArrDS("[Delete_ExpiryTradeGenerationFutures]", key, datatype, value);

        // Any row in table 0 of the result counts as a successful delete. An empty table 0 reports
        // that nothing was found.
        if (ds.Tables[0].Rows.Count > 0)
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Delete Successfully !');", true);
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('No Record Found !');", true);
        }
    }
    /// <summary>
    /// Applies the same asset, option type, expiry and scrip filters as SPOptGenerateCall, but
    /// under the names Assetid, OptionType, Expiry and Scrip, with no Finyear, and always through
    /// one procedure.
    /// </summary>
    private void SPOptDeleteCall()
    {
        string[] key = new string[9];
        string[] datatype = new string[9];
        string[] value = new string[9];
        key[0] = "Segment";
        key[1] = "Expirydate";
        key[2] = "MasterSegment";
        key[3] = "Companyid";
        key[4] = "GenerateType";
        key[5] = "Assetid";
        key[6] = "OptionType";
        key[7] = "Expiry";
        key[8] = "Scrip";
        datatype[0] = "V";
        datatype[1] = "V";
        datatype[2] = "V";
        datatype[3] = "V";
        datatype[4] = "V";
        datatype[5] = "V";
        datatype[6] = "V";
        datatype[7] = "V";
        datatype[8] = "V";
        value[0] = System.Web.HttpContext.Current.Session["usersegid"].ToString().Trim();
        value[1] = DtFor.Value.ToString().Trim();
        value[2] = Session["ExchangeSegmentID"].ToString().Trim();
        value[3] = System.Web.HttpContext.Current.Session["LastCompany"].ToString().Trim();
        value[4] = DdlGenerationType.SelectedItem.Value.ToString().Trim();
        if (rdAssetAll.Checked)
        {
            value[5] = "ALL";
        }
        else
        {
            value[5] = HiddenField_Product.Value.ToString().Trim();
        }
        // If neither option type is checked, value[6] stays null.
        if (ChkOptionTypeCall.Checked && ChkOptionTypePut.Checked)
        {
            value[6] = "BOTH";
        }
        else if (ChkOptionTypeCall.Checked && !ChkOptionTypePut.Checked)
        {
            value[6] = "CALL";
        }
        else if (!ChkOptionTypeCall.Checked && ChkOptionTypePut.Checked)
        {
            value[6] = "PUT";
        }
        if (rdbExpiryAll.Checked) // if Expiry Option All 
        {
            value[7] = "ALL";
        }
        else
        {
            value[7] = txtExpiry_hidden.Text.ToString().Trim();
        }
        if (rdbScripAll.Checked) // if Scrip Option All 
        {
            value[8] = "ALL";
        }
        else
        {
            value[8] = txtScrip_hidden.Text.ToString().Trim();
        }
        ds = SQLProcedures.SelectProcedureArrDS("[Delete_ExpiryTradeGenerationOptions]", key, datatype, value);

        // As with the futures delete, the row count of table 0 decides between the two messages.
        if (ds.Tables[0].Rows.Count > 0)
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('Delete Successfully !');", true);
        }
        else
        {
            ScriptManager.RegisterStartupScript(this, this.GetType(), "RecordDisplay", "RecordDisplay('No Record Found !');", true);
        }
    }
}
