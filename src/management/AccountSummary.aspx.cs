/*
 * Lets a user choose an account and opens frm_AccountSummary.aspx for it, and also backs an
 * opening debit/credit grid bound to SqlDsAccountGroup. The account id comes from the hidden field
 * txtAccountName_hidden, which supplies the redirect id, the grid's reload filter and the insert
 * key. Grid edits pass through ParseValue, which turns blank cells into decimal zero, then
 * RowValidating, and are saved by RowInserting or RowUpdating through stored procedures. Page_Load
 * hides the grid and resets the search box on every request, so later event handlers decide what
 * is shown.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.Data;
using System.Data.SqlClient;
using System.Configuration;


public partial class management_AccountSummary : System.Web.UI.Page
{
    DataTable DT = new DataTable();
    /// <summary>
    /// Reads its connection string from the DBConnectionDefault app setting; it is used only by
    /// StartRowEditing to check for an existing summary row.
    /// </summary>
    DBEngine oDBEngine=new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);
    /// <summary>
    /// Built with an empty connection string and used only for the access check in Page_PreInit.
    /// </summary>
    DBEngine aDBEngine = new DBEngine(string.Empty);
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // The page access check runs on every request, postbacks included.
        string path = HttpContext.Current.Request.Url.ToString();
        aDBEngine.Call_CheckPageaccessebility(path);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        /*CHECKING FOR SESSIONS WHEN PAGE LOAD*/
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            // The sign-off script is queued but Page_Load still runs to the end.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        /*END*/
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        // Each key press passes the textbox, the search type 'SearchAccount' and the key event to
        // the client function CallList.
        txtAccountName.Attributes.Add("onkeyup", "CallList(this,'SearchAccount',event)");
        // Page_Load runs on postbacks too, so these resets happen on every request. The radio
        // handler runs after Load and can show the box again.
        txtAccountName.Text = "";
        AccountGroup.Visible = false;
        txtAccountName.Style["Display"] = "None";
        
    }
    protected void OnSelectedIndexChanged_RadioButtonSelect(object sender, EventArgs e)
    {
        // "S" shows the account search box. Any other value hides it.
        if (RadioButtonSelect.SelectedItem.Value == "S")
        {
            txtAccountName.Style["Display"] = "Inline";
        }
        else
        {
            txtAccountName.Style["Display"] = "None";
        }
    }
    protected void btnGo_Click(object sender, EventArgs e)
    {
        // Both branches send the hidden field's value as id. Only the name flag differs: S when
        // the search option is chosen, A otherwise.
        if (RadioButtonSelect.SelectedItem.Value == "S")
        {
            Response.Redirect("frm_AccountSummary.aspx?id=" + txtAccountName_hidden.Value.ToString() + "&name=S");
        }
        else
        {
            Response.Redirect("frm_AccountSummary.aspx?id=" + txtAccountName_hidden.Value.ToString() + "&name=A");
        }
    }
    protected void AccountGroup_OnHtmlFooterCellPrepared(object sender, ASPxGridViewTableFooterCellEventArgs e)
    {
    }
    protected void AccountGroup_HtmlEditFormCreated(object sender, ASPxGridViewEditFormEventArgs e)
    {
      
    }
    protected void AccountGroup_RowValidating(object sender, ASPxDataValidationEventArgs e)
    {
        // For a new row, both values must be non-null, and at most one may have the text "0". For
        // example, CR 500 with DR 0 passes, while CR 500 with DR 200 is rejected. A value typed as
        // 0.00 keeps its decimal scale, so its text is "0.00" and it counts as a value here.
        if (AccountGroup.IsNewRowEditing)
        {
            if (e.NewValues["openingCR"] != null && e.NewValues["openingDR"] != null)
            {
                if (e.NewValues["openingCR"].ToString() != "0" && e.NewValues["openingDR"].ToString() != "0")
                {
                    e.RowError = "Please Enter only one field value";
                }
            }
            else
            {
                e.RowError = "Please Enter at least  one field value";
            }
            
        }
        else
        {
            // For an existing row, an error is set only when both openingCR and openingDR are
            // null. A non-null value on either side passes.
            if (e.NewValues["openingCR"] != null)
            {
                if (e.NewValues["openingCR"] != null)
                {
                    String val = e.NewValues["openingCR"].ToString();
                }
                else
                {
                    e.RowError = "You have to enter at least one Value ";
                }
            }
            else
            {
                if (e.NewValues["openingDR"] != null)
                {
                    if (e.NewValues["openingDR"] != null)
                    {
                        String val = e.NewValues["openingDR"].ToString();
                    }
                }
                else
                {
                    e.RowError = "You have to enter at least one Value ";
                }
                
            }
            
        }
    }
    protected void AccountGroup_RowUpdating(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
    {
        SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
        con.Open();
        SqlCommand command = new SqlCommand("UpdateTransMainAccountSummary", con);
        try
        {
            command.CommandType = CommandType.StoredProcedure;
            // The first grid key is the row's MainAccount_ReferenceID and is converted to a 64-bit
            // integer.
            command.Parameters.Add("@MainAccount_ReferenceID", SqlDbType.BigInt).Value = Convert.ToInt64(e.Keys[0].ToString());

            // Blank cells have already become 0 in ParseValue, so a cleared field is sent as 0
            // rather than as an empty string.
            command.Parameters.Add("@openingDR", SqlDbType.Decimal).Value = Convert.ToDecimal(e.NewValues["openingDR"].ToString());

            command.Parameters.Add("@openingCR", SqlDbType.Decimal).Value = Convert.ToDecimal(e.NewValues["openingCR"].ToString());

            command.ExecuteNonQuery();
        }
        finally
        {
            command.Dispose();
            con.Close();
            con.Dispose();
        }
        // After the update, the data source is re-pointed at the account in the hidden field. Its
        // select joins Master_MainAccount with Trans_MainAccountSummary on the reference id.
        SqlDsAccountGroup.SelectParameters.Clear();
        SqlDsAccountGroup.SelectParameters.Add("ReferenceID", txtAccountName_hidden.Value.ToString());
        SqlDsAccountGroup.SelectCommand = "select a.mainAccount_Name as AccountName,a.MainAccount_ReferenceID,a.MainAccount_accountCode as AccountCode,b.MainAccountSummary_MainAccountID,b.MainAccountSummary_OpeningDr as openingDR,b.MainAccountSummary_OpeningCr as openingCR from Master_MainAccount as a, Trans_MainAccountSummary as b where b.MainAccountSummary_MainAccountID=a.MainAccount_ReferenceID and a.MainAccount_ReferenceID=@ReferenceID";
        
    }
    protected void AccountGroup_ParseValue(object sender, DevExpress.Web.Data.ASPxParseValueEventArgs e)
    {
        // A null value is left unchanged. An empty string becomes 0m, and any other value goes
        // through Convert.ToDecimal. A conversion failure is replaced by an exception with a
        // readable message.
        if (e.FieldName == "openingDR" && e.Value != null)
        {
            if (e.Value.ToString() == "")
            {
                try
                {
                    e.Value = Convert.ToDecimal("0");
                }
                catch (Exception exc)
                {
                    throw new Exception("Opening DR Value must be a number");
                }

            }
            else
            {
                try
                {
                    e.Value = Convert.ToDecimal(e.Value);
                }
                catch (Exception exc)
                {
                    throw new Exception("Opening DR Value must be a number");
                }
            }
            
        }
        // Applies the same rules to openingCR: null stays null, empty becomes 0m, and other values
        // are converted to decimal.
        if (e.FieldName == "openingCR" && e.Value != null)
        {
            
            if (e.Value.ToString() == "")
            {
                try
                {
                    e.Value = Convert.ToDecimal("0");
                }
                catch (Exception exc)
                {
                    throw new Exception("Opening DR Value must be a number");
                }

            }
            else
            {
                try
                {
                    e.Value = Convert.ToDecimal(e.Value);
                }
                catch (Exception exc)
                {
                    throw new Exception("Opening DR Value must be a number");
                }
            }
        }
    }
    protected void AccountGroup_StartRowEditing(object sender, DevExpress.Web.Data.ASPxStartRowEditingEventArgs e)
    {
        // Looks up summary rows for the selected account, with single quotes doubled inside the
        // literal. No rows switches the grid to adding a new row. Otherwise row validation runs on
        // the current edit.
        DataTable dt = oDBEngine.GetDataTable("Trans_MainAccountSummary", "MainAccountSummary_MainAccountID", "MainAccountSummary_MainAccountID='" + txtAccountName_hidden.Value.ToString().Replace("'", "''") + "' ");
        if (dt.Rows.Count == 0)
        {
             AccountGroup.AddNewRow();
        }
        else
        {          
            AccountGroup.DoRowValidation();
        }       
    }
    protected void AccountGroup_RowInserting(object sender, ASPxDataInsertingEventArgs e)
    {
        SqlConnection con = new SqlConnection(ConfigurationSettings.AppSettings["DBConnectionDefault"]);
        con.Open();
        SqlCommand command = new SqlCommand("InsertTransMainAccountSummary", con);
        try
        {
            command.CommandType = CommandType.StoredProcedure;
            // The financial year comes from Session["LastFinYear"]. The account id comes from the
            // hidden field, not from a grid key.
            command.Parameters.Add("@FinancialYear", SqlDbType.VarChar).Value = HttpContext.Current.Session["LastFinYear"].ToString();
            command.Parameters.Add("@MainAccount_ReferenceID", SqlDbType.BigInt).Value = Convert.ToInt64(txtAccountName_hidden.Value.ToString());
            // The parsed decimals are sent as their text in VarChar parameters, for example "0"
            // for a cleared field.
            command.Parameters.Add("@openingDR", SqlDbType.VarChar).Value = e.NewValues["openingDR"].ToString();
            command.Parameters.Add("@openingCR", SqlDbType.VarChar).Value = e.NewValues["openingCR"].ToString();
            command.ExecuteNonQuery();
        }
        finally
        {
            command.Dispose();
            con.Close();
            con.Dispose();
        }

    
    }
}
