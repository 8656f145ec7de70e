/*
 * Lists the asset mappings of the exchange segment held in Session["ExchangeSegmentID"] in the
 * gridasset grid, with export, filtering and delete. FillGridView runs a single Config_AssetMap
 * query that resolves product, exchange, unit, currency and broker names through subqueries.
 * Page_Load, the custom callback and the delete handler each call it, so the grid is rebound on
 * every request. Segment "47" shows columns 9 to 20 and puts the Modify link in cell 20. Other
 * segments hide columns 10 to 20 and use cell 9 for the link.
 */
using System;
using System.Linq;
using System.Data;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxGridView.Export;
using DevExpress.Web.ASPxEditors;
public partial class management_AssetMap : System.Web.UI.Page
{
    /// <summary>
    /// Uses an empty connection string and serves FillGridView's query.
    /// </summary>
    private DBEngine oDBEngine = new DBEngine(string.Empty);
    /// <summary>
    /// Replaced on each FillGridView call. Its DefaultView is the grid's data source.
    /// </summary>
    private DataTable dt = new DataTable();
    private DataSet ds = new DataSet();
    GenericMethod OGM;
    protected void Page_preinit(object sender, EventArgs e)
    {
        string[] strAuthenticate = new string[] { "null" };
        OGM = new GenericMethod();
        // Runs the shared page initialisation for a page load, with an array holding the single
        // string "null".
        OGM.PageInitializer(GenericMethod.WhichCall.ForPageLoad, strAuthenticate);
    }
    protected void Page_Load(object sender, System.EventArgs e)
    {
        /*CHECKING FOR SESSIONS WHEN PAGE LOAD*/
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            this.Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        }
        /*END*/
        this.Page.ClientScript.RegisterStartupScript(this.GetType(), "heightL", "<script>height();</script>");

        // Column 3 is hidden for every segment.
        gridasset.Columns[3].Visible = false;

        if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47")
        {
            gridasset.Columns[10].Visible = false;
            gridasset.Columns[11].Visible = false;
            gridasset.Columns[12].Visible = false;
            gridasset.Columns[13].Visible = false;
            gridasset.Columns[14].Visible = false;
            gridasset.Columns[15].Visible = false;
            gridasset.Columns[16].Visible = false;
            gridasset.Columns[17].Visible = false;
            gridasset.Columns[18].Visible = false;
            gridasset.Columns[19].Visible = false;
            gridasset.Columns[20].Visible = false;
        }
        else
        {
            // Column 9 is made visible only in this branch. For other segments it keeps the
            // visibility set in markup.
            gridasset.Columns[9].Visible = true;
            gridasset.Columns[10].Visible = true;
            gridasset.Columns[11].Visible = true;
            gridasset.Columns[12].Visible = true;
            gridasset.Columns[13].Visible = true;
            gridasset.Columns[14].Visible = true;
            gridasset.Columns[15].Visible = true;
            gridasset.Columns[16].Visible = true;
            gridasset.Columns[17].Visible = true;
            gridasset.Columns[18].Visible = true;
            gridasset.Columns[19].Visible = true;
            gridasset.Columns[20].Visible = true;
            gridasset.Width = System.Web.UI.WebControls.Unit.Percentage(100);
        }
        // Rebinding on every request, postbacks included, gives exports, callbacks and row events
        // data to work on.
        FillGridView();
        

    }
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Values 1 to 4 write PDF, XLS, RTF or CSV to the response. Any other number returns
        // without output, and a non-numeric value makes int.Parse throw.
        int indexval = int.Parse(cmbExport.SelectedItem.Value.ToString());
        switch (indexval)
        {

            case 1:
                exporter.WritePdfToResponse();
                break;
            case 2:
                exporter.WriteXlsToResponse();
                break;
            case 3:
                exporter.WriteRtfToResponse();
                break;
            case 4:
                exporter.WriteCsvToResponse();
                break;
            default:
                return;
        }
    }




    public void FillGridView()
    {
        

        // Vendor code columns use isnull, so they read as empty strings rather than NULL.
        // Tradlotuom casts the trading lot to int, so 10.75 shows as "10 [" plus the unit short
        // name plus "]". If no Master_UOM row matches, the concatenation yields NULL for that
        // column.
        dt = oDBEngine.GetDataTable("select AssetMap_ID, (select (isnull(Products_Name,''))+'[' + ltrim(rtrim(Products_ShortName))+' ]' from Master_Products where Products_ID=AssetMap_ProductID) as Assetname,(select Exchange_ShortName from Master_Exchange where Exchange_ID=AssetMap_Exchange) as exchangeid,AssetMap_Code as Astcode,AssetMap_TradingLot as Tradlot,AssetMap_PriceLot as Qlot,'Modify' as change,cast(cast(AssetMap_TradingLot as int) as varchar)+' [' +(select uom_shortname from Master_UOM where UOM_ID=AssetMap_TradingLotUOM)+']' as Tradlotuom,cast(AssetMap_PriceLot as varchar)+' [' +(select uom_shortname from Master_UOM where UOM_ID=AssetMap_PriceLotUOM)+' ]' as Qlotuom,(select isnull(rtrim(Currency_Name),'')+' ['+isnull(rtrim(Currency_AlphaCode),'')+']' from Master_Currency where Currency_ID=AssetMap_QuoteCurrency) as Qcurrency,(select isnull(rtrim(cnt_firstName),'')+' '+isnull(rtrim(cnt_middlename),'')+' '+isnull(rtrim(cnt_lastName),'')+' ['+isnull(rtrim(cnt_ucc),'')+']' from tbl_master_contact where cnt_internalId=AssetMap_Broker ) as Brokername,isnull(AssetMap_RTSCode,'') AssetMap_RTSCode,isnull(AssetMap_XCode,'') AssetMap_XCode,isnull(AssetMap_AarnaCode,'') as AssetMap_AarnaCode,isnull(AssetMap_BerkCode,'') as AssetMap_BerkCode,isnull(AssetMap_PhillipCode,'') as AssetMap_PhillipCode,isnull(AssetMap_DGCXCode,'') as AssetMap_DGCXCode,isnull(AssetMap_OrientCode,'') as AssetMap_OrientCode,isnull(AssetMap_BPICode,'') as AssetMap_BPICode,isnull(AssetMap_EDFCode,'') as AssetMap_EDFCode,isnull(AssetMap_NseFOCode,'') as AssetMap_NseFOCode,isnull(AssetMap_NseCDCode,'') as AssetMap_NseCDCode,isnull(AssetMap_MCXCode,'') as AssetMap_MCXCode,isnull(AssetMap_KGICode,'') as AssetMap_KGICode from Config_AssetMap where AssetMap_Segment='" + Session["ExchangeSegmentID"] + "'");
        gridasset.DataSource = dt.DefaultView;
        gridasset.DataBind();
    }

    protected void gridasset_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        // Sort is cleared and the data refetched before the parameter is applied. "s" shows the
        // filter row and "All" clears the filter.
        gridasset.ClearSort();
        FillGridView();
        if (e.Parameters == "s")
        {
            gridasset.Settings.ShowFilterRow = true;
        }
        if (e.Parameters == "All")
        {
            gridasset.FilterExpression = String.Empty;
        }

    }

    protected void gridasset_RowDeleting(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
    {       
        DBEngine dbEngine = new DBEngine(string.Empty);
        // Round-tripping the key through long and invariant formatting means only an integer's
        // digits reach the delete condition.
        long assetMapId = Convert.ToInt64(e.Keys[0]);
        string key = assetMapId.ToString(System.Globalization.CultureInfo.InvariantCulture);
        dbEngine.DeleteValue("Config_AssetMap", " AssetMap_ID=" + key);
        // The row is already removed by DeleteValue, so the grid's own delete is cancelled and the
        // grid is refilled instead.
        e.Cancel = true;
        FillGridView();
    }

    protected void gridasset_HtmlRowCreated(object sender, ASPxGridViewTableRowEventArgs e)
    {

        // Header, footer and group rows carry no AssetMap_ID, so only data rows get the link.
        if (e.RowType != GridViewRowType.Data)
            return;
        string AssetId = e.GetValue("AssetMap_ID").ToString();

        // The link's cell follows the column layout chosen in Page_Load: cell 9 normally, cell 20
        // for segment "47".
        if (System.Web.HttpContext.Current.Session["ExchangeSegmentID"].ToString() != "47")
        {
            e.Row.Cells[9].Style.Add("cursor", "hand");
            e.Row.Cells[9].ToolTip = "Click here to Modify !";
            e.Row.Cells[9].Attributes.Add("onclick", "javascript:Changestatus('" + AssetId + "');");
            e.Row.Cells[9].Style.Add("color", "Blue");
        }
        else
        {
            e.Row.Cells[20].Style.Add("cursor", "hand");
            e.Row.Cells[20].ToolTip = "Click here to Modify !";
            e.Row.Cells[20].Attributes.Add("onclick", "javascript:Changestatus('" + AssetId + "');");
            e.Row.Cells[20].Style.Add("color", "Blue");
        }

    }
}
