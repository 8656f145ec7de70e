/*
 * Code-behind for a page that adds or edits insurance commission slabs in
 * Master_InsCommissionSlab. The "id" query string picks the mode: "ADD" starts a new slab
 * structure, and any other value is read as the numeric slab ID to edit. Page_Load wires the
 * client handlers and, on the first request, calls ShowForm to fill the controls from the stored
 * row or with default ranges. btnSave_Click sends adds, and edits flagged by the LastInsert hidden
 * field, to InsertBrokerageSlab. Other edits are saved by an in-place update that then reshapes
 * the slabs after the edited one. After each insert the form is pre-filled with the next amount
 * band or tenure band, so a structure is built one save at a time.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;


public partial class management_frm_insurancecommissionslab_Add : System.Web.UI.Page
{
    DataTable DT = new DataTable();
    DBEngine oDBEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

    Converter OConvert = new Converter();

    /// <summary>
    /// Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. O'Neil becomes
    /// O''Neil; null passes through as null.
    /// </summary>
    private static string SqlString(string value)
    {
        return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// Parses with the invariant culture and writes the number back out, so only a numeric literal
    /// reaches the concatenated SQL, e.g. " 1,250.50 " becomes 1250.50. Empty or non-numeric text
    /// throws a FormatException.
    /// </summary>
    private static string SqlNumber(string value)
    {
        return decimal.Parse(value.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Edit-format strings and key handlers are set on every request; the form filling and the
    /// "ADD" startup script run only on the first GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        txtFromDate.EditFormatString = OConvert.GetDateFormat("Date");
        txtToDate.EditFormatString = OConvert.GetDateFormat("Date");
       
        txtScheme.Attributes.Add("onkeyup", "show_Scheme(this,'SchemeDetail_new',event,'Scheme')");
        txtInsurerCompany.Attributes.Add("onkeyup", "InsurerCompany(this,'getCompanyByLetters',event,'Insurance-Life')");
        btnSave.Attributes.Add("Onclick", "Javascript:return CheckInsurerAndScheme();");
        
        if (!IsPostBack)
        {
            // "0" means the next save on an edit page updates the existing row; btnSave_Click sets
            // it to "1" when a new slab must be inserted instead.
            LastInsert.Value = "0";


            ShowForm();

            txtslabcode.Attributes.Add("onkeyup", "makeupper()");
            txtrate.Attributes.Add("onkeyup", "disablefixedamt1()");
            txtfixedamt.Attributes.Add("onkeyup", "disableminrate()");
            // Reads the query string without a null check, so the page expects an "id" parameter
            // on every request.
            if (Request.QueryString["id"].ToString().Trim() == "ADD")
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "pageload", "<script>Page_Load();</script>");
            }
        }
        else
        {
            // On postbacks the minimum tenure and the notes can no longer be typed into.
            txtmint.ReadOnly = true;
            txtNote.ReadOnly = true;
        }

    }
    /// <summary>
    /// In edit mode this loads one row by ID and locks the insurer, scheme and mode controls. In
    /// add mode it seeds the default ranges that InsertBrokerageSlab later steps through.
    /// </summary>
    protected void ShowForm()
    {
        if (Request.QueryString["id"].ToString().Trim() != "ADD")
        {
            // The two subqueries turn the stored company and scheme IDs into display names; the
            // raw IDs are also selected for the hidden fields.
            DataTable dtmastersettings = oDBEngine.GetDataTable(" [Master_InsCommissionSlab] ",
              " [InsCommissionSlab_Code],[InsCommissionSlab_Type],[InsCommissionSlab_MinAmount],[InsCommissionSlab_MaxAmount],[InsCommissionSlab_MinPPT],[InsCommissionSlab_MaxPPT],[InsCommissionSlab_Rate],[InsCommissionSlab_FixedAmount],InsCommissionSlab_Notes,InsCommissionSlab_ORC "
              + ",(select insu_nameofCompany from tbl_master_insurername where insu_internalid=InsCommissionSlab_Company) as Company,"
              + "(select prds_description  from tbl_master_products where prds_internalid=InsCommissionSlab_Scheme)as PlanName"
              + ",InsCommissionSlab_Company,InsCommissionSlab_Scheme,InsCommissionSlab_Mode" + " ,InsCommissionSlab_EffctiveFrom,InsCommissionSlab_EffectiveTo",
              " InsCommissionSlab_ID=" + SqlNumber(Request.QueryString["id"].ToString().Trim()));

            // When no row matches the ID, only the EditClose script is registered and the controls
            // stay empty.
            if (dtmastersettings.Rows.Count > 0)
            {
                txtScheme.Enabled = false;
                txtInsurerCompany.Enabled = false;
                drpTranMode.Enabled = false;
                txtslabcode.Text = dtmastersettings.Rows[0]["InsCommissionSlab_Code"].ToString();
                ddltype.Value = dtmastersettings.Rows[0]["InsCommissionSlab_Type"].ToString();
                txtmin.Text = dtmastersettings.Rows[0]["InsCommissionSlab_MinAmount"].ToString();
                txtmax.Text = dtmastersettings.Rows[0]["InsCommissionSlab_MaxAmount"].ToString();
                txtmint.Text = dtmastersettings.Rows[0]["InsCommissionSlab_MinPPT"].ToString();
                txtmaxt.Text = dtmastersettings.Rows[0]["InsCommissionSlab_MaxPPT"].ToString();
                // A stored zero in the fixed amount or the rate is shown as a blank box, which
                // matches how the save paths write 0 for a blank entry.
                if (decimal.Parse(dtmastersettings.Rows[0]["InsCommissionSlab_FixedAmount"].ToString()) != 0)
                {
                    txtfixedamt.Text = dtmastersettings.Rows[0]["InsCommissionSlab_FixedAmount"].ToString();
                }
                else
                {
                    txtfixedamt.Text = "";
                }

                if (decimal.Parse(dtmastersettings.Rows[0]["InsCommissionSlab_Rate"].ToString()) != 0)
                {
                    txtrate.Text = dtmastersettings.Rows[0]["InsCommissionSlab_Rate"].ToString();
                }
                else
                {
                    txtrate.Text = "";
                }

                txtNote.Text = dtmastersettings.Rows[0]["InsCommissionSlab_Notes"].ToString();
                txtORC.Text = dtmastersettings.Rows[0]["InsCommissionSlab_ORC"].ToString();

                txtInsurerCompany.Text = dtmastersettings.Rows[0]["Company"].ToString();
                txtScheme.Text = dtmastersettings.Rows[0]["PlanName"].ToString();
                txtInsurerCompany_hidden.Value = dtmastersettings.Rows[0]["InsCommissionSlab_Company"].ToString();
                txtScheme_hidden.Value = dtmastersettings.Rows[0]["InsCommissionSlab_Scheme"].ToString();
                drpTranMode.SelectedValue = dtmastersettings.Rows[0]["InsCommissionSlab_Mode"].ToString();

                // A database null converts to an empty string here, so a missing effective date
                // leaves the date box empty instead of failing in Convert.ToDateTime.
                if (dtmastersettings.Rows[0]["InsCommissionSlab_EffctiveFrom"].ToString() == "")
                {
                    txtFromDate.Value = "";
                }
                else
                {
                    txtFromDate.Value = Convert.ToDateTime(dtmastersettings.Rows[0]["InsCommissionSlab_EffctiveFrom"].ToString());
                }
                if (dtmastersettings.Rows[0]["InsCommissionSlab_EffectiveTo"].ToString() == "")
                {
                    txtToDate.Value = "";
                }
                else
                {
                    txtToDate.Value = Convert.ToDateTime(dtmastersettings.Rows[0]["InsCommissionSlab_EffectiveTo"].ToString());
                }

                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Edit", "<script>Edit();</script>");


            }
            else
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "EditClose", "<script>EditClose();</script>");
            }

        }
        else
        {
            // Defaults span the full tenure range 1–100 and the full amount range
            // 0.01–999999999999, with type "B". The cap 999999999999 marks the last amount band in
            // a group.
            HttpContext.Current.Session["KeyVal"] = 0;
            ddltype.Value = "B";
            txtmint.Text = "1";
            txtmaxt.Text = "100";
            txtmin.Text = "0.01";
            txtmax.Text = "999999999999";
            txtrate.Text = "";
            txtfixedamt.Text = "";
            txtORC.Text = "";
        }
    }

    /// <summary>
    /// In add mode the range checks are left to InsertBrokerageSlab. In edit mode they run here
    /// before either the insert or the update path.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        if (Request.QueryString["id"].ToString().Trim() == "ADD")
        {
            InsertBrokerageSlab();

        }
        else
        {
            // Equal bounds are rejected as well, so each band has a width greater than zero.
            if (Convert.ToDecimal(txtmin.Text.ToString()) >= Convert.ToDecimal(txtmax.Text.ToString()))
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "Etestjs", "<script>alert('Maximum Range Should Be Greater Than Minimum Range')</script>");
                return;
            }

            if (Convert.ToDecimal(txtmax.Text.ToString()) > Convert.ToDecimal("999999999999"))
            {
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "testj", "<script>alert('Maximum Range Should Be less OR equal to 99999999999.99')</script>");
                return;
            }

            // LastInsert is "1" after an earlier edit save found that the group did not reach the
            // cap. That save pre-filled the next band, and this save inserts it.
            if (LastInsert.Value == "1")
            {
                InsertBrokerageSlab();
            }
            else
            {

                string updateField = "";
                string getFrom = "";
                string Id = "0";
                string updateField1 = "";
                txtmaxt.Enabled = false;
                // Only the maximum amount of the edited slab is changed by this update. The
                // minimum amount of the following slab is then set from it, through updateField1.
                updateField = " InsCommissionSlab_MaxAmount";
                getFrom = "999999999999";
                updateField1 = "InsCommissionSlab_MinAmount";

                string slabId = SqlNumber(Request.QueryString["id"].ToString().Trim());
                string slabCodeValue = SqlString(txtslabcode.Text);
                string slabTypeValue = SqlString(Convert.ToString(ddltype.Value));

                // A blank fixed amount or rate is saved as 0, while a blank ORC or note is saved
                // as null.
                string UpdateSlab = updateField + "=" + SqlNumber(txtmax.Text);




                if (txtfixedamt.Text != "")
                {

                    UpdateSlab = UpdateSlab + ",InsCommissionSlab_FixedAmount=" + SqlNumber(txtfixedamt.Text);

                }
                else
                {

                    UpdateSlab = UpdateSlab + ",InsCommissionSlab_FixedAmount=0";

                }
                if (txtrate.Text != "")
                {

                    UpdateSlab = UpdateSlab + ", InsCommissionSlab_Rate=" + SqlNumber(txtrate.Text);
                }
                else
                {
                    UpdateSlab = UpdateSlab + ", InsCommissionSlab_Rate=0";
                }

                if (txtORC.Text == "")
                {
                    UpdateSlab = UpdateSlab + ", InsCommissionSlab_ORC=null";
                }
                else
                {
                    UpdateSlab = UpdateSlab + ", InsCommissionSlab_ORC=" + SqlNumber(txtORC.Text);
                }

                if (txtNote.Text == "")
                {
                    UpdateSlab = UpdateSlab + ", InsCommissionSlab_Notes=null";
                }
                else
                {
                    UpdateSlab = UpdateSlab + ", InsCommissionSlab_Notes='" + SqlString(txtNote.Text) + "'";
                }


                // A date box with no value writes SQL null. Otherwise the date is written as
                // yyyy-MM-dd, so the literal does not depend on the server culture.
                UpdateSlab = UpdateSlab + ",InsCommissionSlab_ModifyUser=" + HttpContext.Current.Session["userid"].ToString() + ",InsCommissionSlab_ModifyDateTime=getdate()," +
                      "InsCommissionSlab_EffctiveFrom=" + (txtFromDate.Value == null ? "null" : "'" + txtFromDate.Date.ToString("yyyy-MM-dd") + "'") +
                      ",InsCommissionSlab_EffectiveTo=" + (txtToDate.Value == null ? "null" : "'" + txtToDate.Date.ToString("yyyy-MM-dd") + "'") + " ";






                oDBEngine.SetFieldValue(" [Master_InsCommissionSlab]", UpdateSlab, " InsCommissionSlab_ID=" + slabId);
                // Reads the maximum amounts of slabs sharing this code, type and tenure band,
                // ordered by tenure and amount. The cast to numeric(18,0) drops the decimals, so
                // the capped value compares as the exact text "999999999999".
                string[,] ResultVal = oDBEngine.GetFieldValue(" Master_InsCommissionSlab ",
                   " cast(" + updateField + " as numeric(18,0))", " InsCommissionSlab_Code='" + slabCodeValue + "' and InsCommissionSlab_Type='" + slabTypeValue + "' and InsCommissionSlab_MinPPT=" + SqlNumber(txtmint.Text) + " and InsCommissionSlab_MaxPPT=" + SqlNumber(txtmaxt.Text), 1, " InsCommissionSlab_MinPPT,InsCommissionSlab_MinAmount,InsCommissionSlab_MaxAmount ");


                // The result has one column, so Length equals the row count and [Len - 1, 0] is
                // the maximum of the last slab in that order.
                int Len = ResultVal.Length;
                // If the group already ends at the cap, the later slabs are trimmed to fit the new
                // maximum. If not, the user is sent to insert a closing band.
                if (ResultVal[Len - 1, 0] == getFrom)
                {
                    int delStr = 0;

                    // Fetches maximum amount and ID, two columns, for slabs of the same group
                    // created after the edited one (higher ID). Length / 2 therefore gives the row
                    // count.
                    string[,] ResultVal1 = oDBEngine.GetFieldValue(" Master_InsCommissionSlab ", updateField + ",InsCommissionSlab_ID", " InsCommissionSlab_Code='" + slabCodeValue + "' and InsCommissionSlab_ID > " + slabId + " and InsCommissionSlab_Type='" + slabTypeValue + "' and InsCommissionSlab_MinPPT=" + SqlNumber(txtmint.Text) + " and InsCommissionSlab_MaxPPT=" + SqlNumber(txtmaxt.Text), 2);
                    // A first cell of "n" stops the loop before it starts. Each later slab whose
                    // maximum is at or below the new maximum is deleted, because the edited slab
                    // now covers its whole range.
                    for (int i = 0; ResultVal1[0, 0] != "n" && i < ResultVal1.Length / 2; i++)
                    {
                        // Example: edited max 5000, later slabs with max 3000 and 8000. The 3000
                        // slab is deleted and the 8000 slab is kept.
                        if (Convert.ToDecimal(txtmax.Text) >= Convert.ToDecimal(ResultVal1[i, 0].ToString()))
                        {
                            oDBEngine.DeleteValue(" Master_InsCommissionSlab ", " InsCommissionSlab_ID=" + ResultVal1[i, 1]);
                            delStr++;
                        }
                    }
                    // Picks the first later slab that survived the deletions; it becomes the band
                    // directly above the edited one.
                    string[,] ResultID = oDBEngine.GetFieldValue(" Master_InsCommissionSlab ", " Top 1 InsCommissionSlab_ID ", " InsCommissionSlab_Code='" + slabCodeValue + "' and InsCommissionSlab_ID > " + slabId + "  and InsCommissionSlab_Type='" + slabTypeValue + "' and InsCommissionSlab_MinPPT=" + SqlNumber(txtmint.Text) + " and InsCommissionSlab_MaxPPT=" + SqlNumber(txtmaxt.Text), 1, " InsCommissionSlab_MinPPT,InsCommissionSlab_MinAmount,InsCommissionSlab_MaxAmount ");



                    // If no later slab remains, Id stays "0" and the update below is addressed to
                    // ID 0.
                    if (ResultID[0, 0] != "n")
                    {
                        Id = ResultID[0, 0];
                    }

                    // Makes the next band start one cent above the edited maximum, e.g. 5000 gives
                    // a new minimum of 5000.01, so the bands stay contiguous.
                    string UpdateSlab1 = updateField1 + "='" + Convert.ToString(Convert.ToDecimal(txtmax.Text) + Convert.ToDecimal("0.01")) + "'";

                    oDBEngine.SetFieldValue(" Master_InsCommissionSlab ", UpdateSlab1, " InsCommissionSlab_ID='" + SqlString(Id) + "'");


                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "close", "<script>EditClose();</script>");
                }


                else
                {
                    // Pre-fills the band from max + 0.01 up to the cap and sets LastInsert, so the
                    // next save inserts that band through InsertBrokerageSlab.
                    this.Page.ClientScript.RegisterStartupScript(this.GetType(), "tjs", "<script>alert('Please insert')</script>");
                    txtmin.Text = Convert.ToString(Convert.ToDecimal(txtmax.Text) + Convert.ToDecimal("0.01"));
                    txtmax.Text = getFrom;
                    LastInsert.Value = "1";
                }

            }
        }

    }

    /// <summary>
    /// Inserts one slab through the InsuranceCommissionSlab_Insert procedure. It builds a slab code
    /// when none was entered, then advances the form to the next amount or tenure band.
    /// </summary>
    public void InsertBrokerageSlab()
    {
        DataTable dtvalue = new DataTable();
        string slabCode = string.Empty;
        int ExistingStructureNo;
        string newCode = string.Empty;

        // Code generation: the first three letters of the insurer name in upper case, plus a
        // number one higher than the largest existing code with that prefix. Example: prefix ABC
        // and max ABC007 give ABC008. Substring(0, 3) requires the company text to have at least
        // three characters.
        if (txtslabcode.Text == "")
        {


            slabCode = txtInsurerCompany.Text.ToString().Substring(0, 3).ToUpper();
            dtvalue = oDBEngine.GetDataTable("Master_InsCommissionSlab", "max(InsCommissionSlab_Code) ", "" +
                    "InsCommissionSlab_Code like '" + SqlString(slabCode.ToString().Trim()) + "%' ");
            if (dtvalue.Rows.Count > 0)
            {
                // A group with no matching codes returns a null max, which turns into an empty
                // string. That case, like an empty table, starts the numbering at 001.
                if (dtvalue.Rows[0][0].ToString().Length != 0)
                {
                    int Len = dtvalue.Rows[0][0].ToString().Length;
                    int newPortion = Len - 3;

                    // Everything after the three-letter prefix is parsed as an integer, so an
                    // existing code must be the prefix followed by digits only.
                    ExistingStructureNo = Convert.ToInt32(dtvalue.Rows[0][0].ToString().Substring(3, newPortion)) + 1;
                    if (ExistingStructureNo.ToString().Length > 0)
                    {

                        // Pads to three digits: 8 becomes 008 and 42 becomes 042. From 1000 upward
                        // the number is used as is, e.g. ABC1000.
                        if (ExistingStructureNo.ToString().Length == 1)
                        {

                            newCode = "00" + ExistingStructureNo.ToString();
                        }
                        else if (ExistingStructureNo.ToString().Length == 2)
                        {

                            newCode = "0" + ExistingStructureNo.ToString();
                        }
                        else
                        {
                            newCode = ExistingStructureNo.ToString();

                        }
                        slabCode = slabCode.ToString().Trim() + newCode.ToString().Trim();
                    }

                }
                else
                {
                    slabCode = slabCode.ToString().Trim() + "001";

                }


            }
            else
            {
                slabCode = slabCode.ToString().Trim() + "001";

            }

            // Written back to the text box because the procedure call below reads the code from
            // txtslabcode, and later saves reuse it.
            txtslabcode.Text = slabCode.ToString();


        }

        if (Convert.ToDecimal(txtmin.Text.ToString()) >= Convert.ToDecimal(txtmax.Text.ToString()))
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "testjs", "<script>alert('Maximum Range Should Be Greater Than Minimum Range')</script>");
            return;
        }

        if (Convert.ToDecimal(txtmax.Text.ToString()) > Convert.ToDecimal("999999999999"))
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "testj", "<script>alert('Maximum Range Should Be less OR equal to 99999999999.99')</script>");
            return;
        }
      
        // The connection is opened before the try block. The finally block disposes the command
        // and closes the connection even if ExecuteNonQuery throws.
        SqlConnection objConn = new SqlConnection(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);
        objConn.Open();
        SqlCommand objCmd = new SqlCommand("InsuranceCommissionSlab_Insert", objConn);

        objCmd.CommandType = CommandType.StoredProcedure;
        // Output parameter of one character that the procedure sets. Its value is passed to the
        // MessageAlert script after the insert.
        SqlParameter resultSlab = new SqlParameter("@ResultSlab", SqlDbType.Char, 1);
        resultSlab.Direction = ParameterDirection.Output;
        try
        {
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_Code", txtslabcode.Text.ToString());
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_Type", ddltype.SelectedItem.Value);
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_MinAmount", (txtmin.Text.ToString()));
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_MaxAmount", (txtmax.Text.ToString()));
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_MinPPT", txtmint.Text);
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_MaxPPT", txtmaxt.Text);
            // A blank rate or fixed amount is sent as 0, and a blank ORC as 0. The notes are
            // always sent as text, blank included.
            if (txtrate.Text != "")
            {
                objCmd.Parameters.AddWithValue("@InsCommissionSlab_Rate", Convert.ToDecimal(txtrate.Text));
            }
            else
            {
                objCmd.Parameters.AddWithValue("@InsCommissionSlab_Rate", Convert.ToDecimal("0"));
            }
            if (txtfixedamt.Text != "")
            {
                objCmd.Parameters.AddWithValue("@InsCommissionSlab_FixedAmount", Convert.ToDecimal(txtfixedamt.Text));
            }
            else
            {
                objCmd.Parameters.AddWithValue("@InsCommissionSlab_FixedAmount", Convert.ToDecimal("0"));
            }
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_CreateUser", Convert.ToInt32(HttpContext.Current.Session["userid"].ToString()));
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_Notes", txtNote.Text);
            if (txtORC.Text == "")
            {
                objCmd.Parameters.AddWithValue("@InsCommissionSlab_ORC", 0);
            }
            else
            {
                objCmd.Parameters.AddWithValue("@InsCommissionSlab_ORC", txtORC.Text);
            }
            // Tells the procedure whether this insert comes from a new structure ("Add") or from
            // the closing-band step of an edit ("Edit").
            if (Request.QueryString["id"].ToString().Trim() == "ADD")
            {
                objCmd.Parameters.AddWithValue("@EntryType", "Add");
            }
            else
            {
                objCmd.Parameters.AddWithValue("@EntryType", "Edit");
            }

            objCmd.Parameters.AddWithValue("@InsurerCompany", txtInsurerCompany_hidden.Value);
            objCmd.Parameters.AddWithValue("@InsurerScheme", txtScheme_hidden.Value);
            objCmd.Parameters.AddWithValue("@Mode", drpTranMode.SelectedItem.Value);
            // Session["SlabType"] must already be set by another page; a missing value throws
            // here, inside the try block.
            objCmd.Parameters.AddWithValue("@SlabType", Session["SlabType"].ToString());

            // An empty date box sends DBNull, so the procedure stores null for the missing
            // effective date.
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_EffctiveFrom", txtFromDate.Value ?? DBNull.Value);
            objCmd.Parameters.AddWithValue("@InsCommissionSlab_EffectiveTo", txtToDate.Value ?? DBNull.Value);
        
            objCmd.Parameters.Add(resultSlab);



            objCmd.ExecuteNonQuery();
        }
        finally
        {
            objCmd.Dispose();
            objConn.Close();
        }

       
        string SaveMode = "";



        // Band stepping after a save. If the saved maximum is below the cap, the next amount band
        // follows (mode "S"). For example, a save with max 10000 pre-fills min 10000.01 and max
        // 999999999999.
        if (txtmax.Text != "999999999999")
        {
            txtmin.Text = Convert.ToString(Convert.ToDecimal(txtmax.Text) + Convert.ToDecimal("0.01"));
            txtmax.Text = "999999999999";
            txtmint.Enabled = false;
            txtmaxt.Enabled = false;
            SaveMode = "S";   //SET SAVE MODE FOR AMOUNT WISE ADD
            txtslabcode.Enabled = false;
            ddltype.Enabled = false;
            txtrate.Text = "";
            txtfixedamt.Text = "";
            txtORC.Text = "";

            // Tenure and identity fields are locked so that the next band stays in the same code,
            // type and tenure group.
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "JScript", "<script>MessageAlert('" + resultSlab.Value.ToString() + "','" + ddltype.SelectedItem.Value + "','" + SaveMode + "')</script>");
        }

        else
        {
            if (Request.QueryString["id"].ToString().Trim() == "ADD")
            {
                // The amount range for this tenure band is complete. If the maximum tenure is
                // below 100, the next tenure band starts one above it (mode "P"). For example,
                // maxt 20 gives mint 21 and maxt 100, with the amounts reset to the full range.
                if (txtmaxt.Text != "100")
                {
                    txtmint.Text = Convert.ToString(Convert.ToInt32(txtmaxt.Text) + 1);
                    txtmaxt.Text = "100";
                    txtmint.Enabled = false;
                    txtmaxt.Enabled = true;
                    txtmin.Text = "0.01";
                    txtmax.Text = "999999999999";
                    SaveMode = "P"; //SET SAVE MODE FOR TENURE WISE ADD
                }
                // When the tenure also reaches 100, SaveMode stays empty, which signals to the
                // client script that the structure covers the full grid.
                txtslabcode.Enabled = false;
                ddltype.Enabled = false;
                txtrate.Text = "";
                txtfixedamt.Text = "";
                txtORC.Text = "";
                txtInsurerCompany.Enabled = false;
    
                txtScheme.Enabled = false;
                drpTranMode.Enabled = false;

                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "1", "<script>MessageAlert('" + resultSlab.Value.ToString() + "','" + ddltype.SelectedItem.Value + "','" + SaveMode + "')</script>");
            }
            else
            {
                // This branch is reached only from an edit page after a closing band has been
                // inserted. It sends '2' in place of the procedure's result code.
                this.Page.ClientScript.RegisterStartupScript(this.GetType(), "2", "<script>MessageAlert('2','" + ddltype.SelectedItem.Value + "','" + SaveMode + "')</script>");
            }
        }
    }
}
