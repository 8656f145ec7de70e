/*
 * Runs the Process_DailyCMDeliveryJV stored procedure for a chosen date range and a
 * generate-or-delete choice, and hands the procedure's first result cell back to the browser
 * through the grid's client properties. Page_Load reads the date from the database server on every
 * request, seeds both date pickers on the first request only, and keeps that date for the cancel
 * handler later in the same request. The procedure runs only from a grid callback whose first
 * parameter segment is "Show".
 */
using BusinessLogicLayer;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxGridView;
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Configuration;

public partial class management_DailyCMDeliveryJV : System.Web.UI.Page
{
    string strCon = System.Configuration.ConfigurationManager.AppSettings["DBConnectionDefault"].ToString();
    DataTable DT = new DataTable();
    /// <summary>
    /// Holds the server date as yyyy-MM-dd text. It is set in every Page_Load and reused by
    /// CancelBtn_Click, which runs later in the same postback.
    /// </summary>
    string CurrentDateTime = string.Empty;    
    DBEngine oDBEngine;

    protected void Page_Load(object sender, EventArgs e)
    {
        // With no user in session, only a client SignOff script is registered and the rest of
        // Page_Load still runs.
        if (HttpContext.Current.Session["userid"] == null)
        {
            ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        oDBEngine = new BusinessLogicLayer.DBEngine(strCon);
        // The date comes from the database server rather than the web server clock, and the format
        // keeps only the date part.
        CurrentDateTime = Convert.ToDateTime(oDBEngine.GetDate()).ToString("yyyy-MM-dd");
        oDBEngine = null;

        // Only the first request sets the pickers, so postbacks keep the range the user picked.
        if (!IsPostBack)
        {
            DtFrom.Date = Convert.ToDateTime(CurrentDateTime);
            DtTo.Date = Convert.ToDateTime(CurrentDateTime);
        }
    }   

    #region Grid Methods /*---------- Grid Methods-----------------*/ 
    private void GenerateDeleteDailyCMDeliveryJV()
    {
        // The three arrays are parallel: index i in each gives the name, type code and value of
        // one procedure parameter.
        string[] FieldsKey = new string[8];
        string[] FieldsType = new string[8];
        string[] FieldsVal = new string[8];

        FieldsKey[0] = "Company";
        FieldsVal[0] = Session["LastCompany"].ToString();
        FieldsType[0] = "V";

        FieldsKey[1] = "SegmentID";
        FieldsVal[1] = Session["UserSegID"].ToString();
        FieldsType[1] = "I";

        FieldsKey[2] = "DateFrom";
        FieldsVal[2] = DtFrom.Date.ToString();
        FieldsType[2] = "D";

        FieldsKey[3] = "DateTo";
        FieldsVal[3] = DtTo.Date.ToString();
        FieldsType[3] = "D";

        FieldsKey[4] = "FinYear";
        FieldsVal[4] = Session["LastFinYear"].ToString();
        FieldsType[4] = "V";

        FieldsKey[5] = "User";
        FieldsVal[5] = Session["UserID"].ToString();
        FieldsType[5] = "I";

        FieldsKey[6] = "GenrationType";
        FieldsVal[6] = ForGenOrDel.SelectedItem.Value;
        FieldsType[6] = "C";

        FieldsKey[7] = "MasterSegmentID";
        FieldsVal[7] = Session["ExchangeSegmentID"].ToString().Trim();
        FieldsType[7] = "V";       

        DataSet dsInst = SQLProcedures.SelectProcedureArrDS("Process_DailyCMDeliveryJV", FieldsKey, FieldsType, FieldsVal);
        if (dsInst != null)
        {
            if (dsInst.Tables.Count > 0)
            {
                // Only column 0 of row 0 of the first table is sent. An empty or missing result
                // leaves cpShowUpdateDeleteStatus unset for this callback.
                if (dsInst.Tables[0].Rows.Count > 0) GvDateDtl.JSProperties["cpShowUpdateDeleteStatus"] = dsInst.Tables[0].Rows[0][0].ToString();
            }
            dsInst.Dispose();
        }
    }   

    protected void GvDateDtl_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Parameters are tilde-separated and only the first segment is checked. Any other leading
        // word makes the callback do nothing.
        string[] arrPara = e.Parameters.Split('~');
        if (arrPara[0] == "Show")
        {            
            GenerateDeleteDailyCMDeliveryJV();
        }
    }

    #endregion 

    /// <summary>
    /// Resets both pickers to the server date read by Page_Load earlier in this same postback.
    /// </summary>
    protected void CancelBtn_Click(object sender, EventArgs e)
    {
        DtFrom.Date = Convert.ToDateTime(CurrentDateTime);
        DtTo.Date = Convert.ToDateTime(CurrentDateTime);
    }
}
