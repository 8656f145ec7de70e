/*
 * Lists FX conversion premium rates in a grid, exports them to an Excel file, and deletes rates
 * that have no till date. Every request rebinds the grid through one stored procedure called with
 * Action "Show", and it stores the returned table in session so the export handler can reuse it.
 * Row deletion bypasses the grid's own delete. The handler checks the till date, deletes directly
 * in the database, cancels the grid operation and rebinds. Each data row also gets a clickable
 * ninth cell that calls the client Changestatus function with the row's ID.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Data;
using DevExpress.Web.Data;
using System.Collections.Generic;
using DevExpress.Web.ASPxClasses;
using DevExpress.Web.ASPxGridView.Export;



public partial class management_FXCoversionPremiumRateEntry : System.Web.UI.Page
{
    

    DBEngine oDBEngine = new DBEngine(string.Empty);
    DataTable dt = new DataTable();
    DataSet ds = new DataSet();
    GenericMethod OGM;  
    protected void Page_preinit(object sender, EventArgs e)
    {
        string[] constraints ={ "null" };
        OGM = new GenericMethod();
        OGM.PageInitializer(GenericMethod.WhichCall.Constructor, constraints);
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        if (HttpContext.Current.Session["userid"] == null)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");
            // The grid is rebound on every request, including postbacks and callbacks, so the
            // session copy is also replaced each time before any event handler runs.
            BindGrid();
    }
    protected void BindGrid()
    {
        // There are 18 parameters: Action, then seven insert, seven update and three delete
        // fields. For a Show call the other slots carry placeholder values, 1900-01-01 for dates
        // and 0 for numbers.
        string[] FieldsKey = new string[18];
        string[] FieldsType = new string[18];
        string[] FieldsVal = new string[18];

        FieldsKey[0] = "Action";
        FieldsType[0] = "V";
        FieldsVal[0] = "Show";

        FieldsKey[1] = "Insert_RateDate";
        FieldsKey[2] = "Insert_FromCurrency";
        FieldsKey[3] = "Insert_ToCurrency";
        FieldsKey[4] = "Insert_CreateUser";
        FieldsKey[5] = "Insert_CreateDateTime";
        FieldsKey[6] = "Insert_ProfitRate";
        FieldsKey[7] = "Insert_LossRate";

        FieldsType[1] = "D";
        FieldsType[2] = "I";
        FieldsType[3] = "I";
        FieldsType[4] = "I";
        FieldsType[5] = "D";
        FieldsType[6] = "DE";
        FieldsType[7] = "DE";

        FieldsVal[1] = "1900-01-01";
        FieldsVal[2] = "0";
        FieldsVal[3] = "0";
        FieldsVal[4] = "0";
        FieldsVal[5] = "1900-01-01";
        FieldsVal[6] = "0";
        FieldsVal[7] = "0";

        FieldsKey[8] = "Update_RateDate";
        FieldsKey[9] = "Update_FromCurrency";
        FieldsKey[10] = "Update_ToCurrency";
        FieldsKey[11] = "Update_ModifyUser";
        FieldsKey[12] = "Update_ModifyDateTime";
        FieldsKey[13] = "Update_ProfitRate";
        FieldsKey[14] = "Update_LossRate";

        FieldsType[8] = "D";
        FieldsType[9] = "I";
        FieldsType[10] = "I";
        FieldsType[11] = "I";
        FieldsType[12] = "D";
        FieldsType[13] = "DE";
        FieldsType[14] = "DE";

        FieldsVal[8] = "1900-01-01";
        FieldsVal[9] = "0";
        FieldsVal[10] = "0";
        FieldsVal[11] = "0";
        FieldsVal[12] = "1900-01-01";
        FieldsVal[13] = "0";
        FieldsVal[14] = "0";

        FieldsKey[15] = "Delete_RateDate";
        FieldsKey[16] = "Delete_FromCurrency";
        FieldsKey[17] = "Delete_ToCurrency";

        FieldsType[15] = "D";
        FieldsType[16] = "I";
        FieldsType[17] = "I";

        FieldsVal[15] = "1900-01-01";
        FieldsVal[16] = "0";
        FieldsVal[17] = "0";


        DataTable dtGrid = SQLProcedures.SelectProcedureArr("InsertFetchUpDel_FXCoversionPremiumRate", FieldsKey, FieldsType, FieldsVal);
        // The session entry and the grid share the same DataTable object.
        // cmbExport_SelectedIndexChanged reads it back from session.
        Session["EXLFxCPRateData"] = dtGrid;
        GridFXPR.DataSource = dtGrid;
        GridFXPR.DataBind();

    }
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Only the item value 1 starts an export, in "2007" format. Other numeric values do
        // nothing.
        int Check = Int32.Parse(cmbExport.SelectedItem.Value.ToString());

        if (Check == 1)
        {
            ExportToExcel_Generic((DataTable)Session["EXLFxCPRateData"], "2007");
        }
    }
    private void ExportToExcel_Generic(DataTable Dt, string ExcelVersion)
    {

        // An empty table exports nothing and shows no message.
        if (Dt.Rows.Count > 0)
        {
            // Dt is the session table itself, so these removals change it. Page_Load stores a
            // fresh table on each request, so every export starts from the full column set.
            if (Dt.Columns.Contains("FxPremium_ID"))
            {
                Dt.Columns.Remove("FxPremium_ID");
            }
            if (Dt.Columns.Contains("FromCurrencyID"))
            {
                Dt.Columns.Remove("FromCurrencyID");
            }
            if (Dt.Columns.Contains("ToCurrencyID"))
            {
                Dt.Columns.Remove("ToCurrencyID");
            }
            if (Dt.Columns.Contains("ToDateChk"))
            {
                Dt.Columns.Remove("ToDateChk");
            }
            if (Dt.Columns.Contains("change"))
            {
                Dt.Columns.Remove("change");
            }


            Dt.AcceptChanges();

            GenericExcelExport objGenericExcelExport = new GenericExcelExport();

            string FC_Path;

            // The renames assume the first seven remaining columns come in this order: rate date,
            // till date, from and to currency, profit rate, loss rate and create user.
            Dt.Columns[0].ColumnName = "Rate Date";
            Dt.Columns[1].ColumnName = "Rate Till Date";
            Dt.Columns[2].ColumnName = "From Currency";
            Dt.Columns[3].ColumnName = "To Currency";
            Dt.Columns[4].ColumnName = "Fx Premium Profit Rate";
            Dt.Columns[5].ColumnName = "Fx Premium Loss Rate";
            Dt.Columns[6].ColumnName = "Create User";


            // Srl No is moved to position 0, so the eight entries of the type, size and width
            // arrays below line up. Index 5 and index 6 are the profit and loss rates, typed "D"
            // with size "20,8".
            DataColumn dc = Dt.Columns.Add("Srl No", System.Type.GetType("System.String"));
            dc.SetOrdinal(0);

            // Rw is 1-based, so row index 0 gets serial 1 and row index 4 gets serial 5.
            for (int Rw = 1; Rw <= Dt.Rows.Count; Rw++)
            {
                Dt.Rows[Rw - 1]["Srl No"] = Rw;
            }
            Dt.AcceptChanges();


            string[] columnTypes ={"V","V","V","V","V","D","D","V"};
            string[] columnSizes ={"50","50","50","50","50","20,8","20,8","50"};
            string[] ColumnWidth ={"10","10","20","15","15","15","15","15"};

            string dateText = oDBEngine.GetDate(113);
            // The server date text with colons and spaces removed becomes part of the file name.
            // The unchanged text goes into rptDataInfo as the report date.
            string date_now = dateText.Replace(":", "");
            date_now = date_now.Replace(" ", "");

            string fileName = "FxCoversionPremiumRate_" + date_now;
            FC_Path = "~/Documents/";
            string[] rptDataInfo ={dateText, "", "FX Coversion Premium Rate"};


            objGenericExcelExport.ExportToExcel(columnTypes, columnSizes, ColumnWidth, Dt, Server.MapPath(FC_Path), ExcelVersion, fileName, rptDataInfo, null);
        }
    }

    protected void GridFXPR_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {

        // Every callback clears the sort and rebinds. "s" then turns on the filter row and "All"
        // clears the filter expression. Any other parameter only resets the sort.
        GridFXPR.ClearSort();
        BindGrid();
        {
            if (e.Parameters == "s")
            {
                GridFXPR.Settings.ShowFilterRow = true;
            }
            if (e.Parameters == "All")
            {
                GridFXPR.FilterExpression = string.Empty;
            }

        }
    }

    protected void GridFXPR_RowDeleting(object sender, ASPxDataDeletingEventArgs e)
    {
        DBEngine objEngine = new DBEngine("");
        string FxPremium_ID = e.Keys[0].ToString();
        // The message is cleared first so a refusal from an earlier delete is not shown again.
        GridFXPR.JSProperties["cpMessage"] = "";
        long premiumId;
        // A key that is not a whole number cancels the delete silently and rebinds. Otherwise the
        // parsed value is reused in both statements below.
        if (!long.TryParse(FxPremium_ID, out premiumId))
        {
            e.Cancel = true;
            BindGrid();
            return;
        }
        FxPremium_ID = premiumId.ToString();
        DataTable dlt = objEngine.GetDataTable("select FxPremium_DateTo from Trans_FxPremium where FxPremium_ID='" + FxPremium_ID + "'");
        // A row with any non-blank till date is refused with a message. If no row matches the ID,
        // the delete branch still runs.
        if (dlt.Rows.Count > 0 && dlt.Rows[0]["FxPremium_DateTo"].ToString().Trim() != "")
        {
            GridFXPR.JSProperties["cpMessage"] = "Record is not allow to Delete as there is Rate Till Date exists.";
        }
        else
        {
            objEngine.DeleteValue("Trans_FxPremium", " FxPremium_ID=" + FxPremium_ID);
        }
        // Cancel is always set so the grid does not run its own delete. The rebind shows whatever
        // the database now holds.
        e.Cancel = true;
        BindGrid();
    }

    protected void GridFXPR_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {
        // Only data rows are changed. Cells[8] is the ninth cell, and its onclick passes the row's
        // FxPremium_ID to Changestatus.
        if (e.RowType != GridViewRowType.Data) return;
        string fxPremiumId = e.GetValue("FxPremium_ID").ToString();
        e.Row.Cells[8].Style.Add("cursor", "hand");
        e.Row.Cells[8].ToolTip = "Click here to Change !";
        e.Row.Cells[8].Attributes.Add("onclick", "javascript:Changestatus('" + fxPremiumId + "');");
        e.Row.Cells[8].Style.Add("color", "Blue");
    }
}
