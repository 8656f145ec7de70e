/*
 * Shows the Libor rate list in a DevExpress grid, and lets users delete rows and export the list
 * to Excel. Every page load and every grid callback fetches the rows again through the
 * InsertFetchUpDel_LiborRate procedure in "Show" mode, binds them and puts the same table in
 * session. Because Page_Load runs before the export handler, the export reads a table fetched
 * earlier in that same request. Deletion first checks for a rate-till date and always cancels the
 * grid's own delete, rebinding instead. Each data row's sixth cell calls the client script
 * Changestatus with that row's Libor_ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxPopupControl;


public partial class management_LiborRateEntry : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Used here only to get the date string that becomes the export header and file name.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(String.Empty);
    DataTable dt = new DataTable();
    DataSet ds = new DataSet();
    GenericMethod OGM;
    protected void Page_preinit(object sender, EventArgs e)
    {
        string[] callType = new string[] { "null" };
        OGM = new GenericMethod();
        OGM.PageInitializer(GenericMethod.WhichCall.DetailsCall, callType);
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        
        // With no userid the client is told to sign off, but loading goes on and the grid is still
        // bound.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
        }
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");

        // Runs on every request, postbacks and callbacks included, so the grid and the session
        // copy always hold freshly fetched rows.
        BindGrid();

    }

    protected void BindGrid()
    {
        
        // The three arrays are parallel: each index gives a parameter name, its type code and its
        // default value. Only Action carries a working value, "Show", and the rest pass fixed
        // defaults; the trailing null entries are passed as they stand.
        string[] FetchColumnName = { "Action", "Insert_RateDate", "Insert_FromCurrency", "Insert_CreateUser", "Insert_CreateDateTime", "Insert_Rate", "Update_RateDate", "Update_FromCurrency", "Update_ModifyUser", "Update_ModifyDateTime", "Update_Rate", "Delete_RateDate", "Delete_FromCurrency", null, null, null };
        string[] FetchDataTypes = { "V", "D", "I", "I", "D", "DE", "D", "I", "I", "D", "DE", "D", "I", null, null, null };
        string[] FetchDefaultValue = { "Show", "1900-01-01", "0", "0", "1900-01-01", "0", "1900-01-01", "0", "0", "1900-01-01", "0", "1900-01-01", "0", null, null, null };
        DataTable dt = SQLProcedures.SelectProcedureArr("InsertFetchUpDel_LiborRate", FetchColumnName, FetchDataTypes, FetchDefaultValue);
        // Kept in session so cmbExport_SelectedIndexChanged can export without querying again.
        Session["EXLLiborRateData"] = dt;
        GridFXMR.DataSource = dt;
        GridFXMR.DataBind();
    }

    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // A non-numeric value throws FormatException; any number other than 1 does nothing.
        int selectionValue = int.Parse((cmbExport.SelectedItem.Value).ToString());
        if (selectionValue == 1)
        {
            ExportToExcel_Generic((DataTable)Session["EXLLiborRateData"], "2007");
        }
    }



    /// <summary>
    /// Works on the table passed in, which is the session table itself, so the removals and renames
    /// change that stored copy; an empty table is left untouched and no file is written.
    /// </summary>
    private void ExportToExcel_Generic(DataTable Dt, string ExcelVersion)
    {
        if (Dt.Rows.Count > 0)
        {
            // The ID and change columns are dropped so they don't reach the spreadsheet.
            if (Dt.Columns.Contains("Libor_ID"))
            {
                Dt.Columns.Remove("Libor_ID");
            }
            if (Dt.Columns.Contains("FromCurrencyID"))
            {
                Dt.Columns.Remove("FromCurrencyID");
            }
            if (Dt.Columns.Contains("change"))
            {
                Dt.Columns.Remove("change");
            }
            Dt.AcceptChanges();
            GenericExcelExport objGridToExcelConverter = new GenericExcelExport();
            String location = "";
            // Renames by position, so this relies on the procedure's column order once the three
            // columns above are gone.
            Dt.Columns[0].ColumnName = "Rate Date";
            Dt.Columns[1].ColumnName = "From Currency";
            Dt.Columns[2].ColumnName = "Fx Margin Rate";
            Dt.Columns[3].ColumnName = "Create User";

            // A text column inserted at position 0 numbers the rows from 1; with three rows it
            // holds "1", "2" and "3".
            DataColumn SrlNo = Dt.Columns.Add("Srl No", System.Type.GetType("System.String"));
            SrlNo.SetOrdinal(0);
            for (int i = 1; i <= Dt.Rows.Count; i++)
            {
                Dt.Rows[i - 1]["Srl No"] = i;

            }
            Dt.AcceptChanges();
            // Five settings arrays passed straight through to GenericExcelExport, which defines
            // what each entry means.
            string[] DatatypeSetting = { "V", "V", "V", "D", "V" };
            string[] HeadercolumnSetting = { "50", "50", "50", "20,8", "50" };
            string[] Columns = { "10", "20", "15", "15", "15" };

            string Datetime = oDBEngine.GetDate(113);

            // Colons and spaces are stripped so the date text can sit in a file name; "a b:c"
            // would become "abc".
            string strdatetime = Datetime.Replace(":", "");
            strdatetime = strdatetime.Replace(" ", "");
            string FileName = "LiborRate_" + strdatetime;

            location = "~/Documents/";

            // Three header lines: the date text, a blank line and the report title.
            string[] HeaderCaption = { Datetime, "", "Libor Rate" };
            objGridToExcelConverter.ExportToExcel(DatatypeSetting, HeadercolumnSetting, Columns, Dt, Server.MapPath(location), ExcelVersion, FileName, HeaderCaption, null);

        }

    }


    /// <summary>
    /// Clears sorting and rebinds on every callback; "s" also shows the filter row, "All" clears
    /// the filter, and any other parameter only rebinds.
    /// </summary>
    protected void GridFXMR_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        GridFXMR.ClearSort();
        BindGrid();

        if (e.Parameters == "s")
            GridFXMR.Settings.ShowFilterRow = true;


        if (e.Parameters == "All")
        {
            GridFXMR.FilterExpression = string.Empty;
        }
    }

    protected void GridFXMR_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {
        DBEngine objDbEngine = new DBEngine(string.Empty);
        string LiborId = e.Keys[0].ToString();
        GridFXMR.JSProperties["cpMessage"] = "";

        long liborIdNumber;
        // A key that isn't a whole number cancels the delete before any database call.
        if (!long.TryParse(LiborId, out liborIdNumber))
        {
            e.Cancel = true;
            BindGrid();
            return;
        }
        // Rebuilt from the parsed number, so the SQL strings below hold only its digits.
        LiborId = liborIdNumber.ToString();

        DataTable ChkDT = objDbEngine.GetDataTable("select Libor_DateTo from Trans_Libor where Libor_ID='" + LiborId + "'");
        // A non-empty Libor_DateTo blocks the delete and sends cpMessage to the client; when no
        // row matches, the delete call below still runs.
        if (ChkDT.Rows.Count > 0 && ChkDT.Rows[0]["Libor_DateTo"].ToString().Trim() != "")
        {
            GridFXMR.JSProperties["cpMessage"] = "Record is not allow to Delete as there is Rate Till Date exists.";
        }
        else
        {
            objDbEngine.DeleteValue("Trans_Libor", " Libor_ID=" + LiborId);
        }

        // Cancelled in every case so the grid runs no data-source delete of its own; the rebind
        // shows the result.
        e.Cancel = true;
        BindGrid();
    }
    protected void GridFXMR_HtmlRowCreated(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewTableRowEventArgs e)
    {
        // Only data rows get the click behavior; header, footer and group rows are skipped.
        if (e.RowType != GridViewRowType.Data) return;


        string liborId = e.GetValue("Libor_ID").ToString();


        e.Row.Cells[5].Style.Add("cursor", "hand");
        e.Row.Cells[5].ToolTip = "Click here to Modify !";
        e.Row.Cells[5].Attributes.Add("onclick", "javascript:Changestatus('" + liborId + "');");
        e.Row.Cells[5].Style.Add("color", "Blue");

    }
}
