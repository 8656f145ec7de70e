/*
 * Lists settlement fee settings for the company and segment held in session, with export to four
 * formats. PreInit checks access for the requested URL. Load finds the company's exchange
 * membership whose segment name matches the session segment, builds the grid's select command
 * filtered on that id and binds it. The rows and exports come from that command, and rows with an
 * end date get their command buttons disabled.
 */
using System;
using System.Linq;
using System.Web;
using DevExpress.Web.ASPxGridView.Export;
using System.Configuration;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.Data;

public partial class management_SettlementFee : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    DBEngine oDBEngine = new DBEngine(String.Empty);
    protected void Page_PreInit(object sender, EventArgs e)
    {
        string myURL = System.Web.HttpContext.Current.Request.Url.ToString();
        oDBEngine.Call_CheckPageaccessebility(myURL);
    }
    protected void Page_Load(object sender, EventArgs e)
    {

        // Without a user the sign-off script is sent, the grid is hidden and loading stops before
        // any query.
        if (System.Web.HttpContext.Current.Session["userid"] == null)
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            ServiceTaxGrid.Visible = false;
            return;
        }
        DBEngine dbEngine = new DBEngine(System.Configuration.ConfigurationSettings.AppSettings["DBConnectionDefault"]);

        // Stays "0" when the lookup's first cell comes back as "n".
        string segmentId = "0";
        // Names each membership as exchange short name plus "-" plus segment id, or its membership
        // type when no exchange matches, and keeps those whose trimmed name equals the session
        // segment's name; single quotes in session values are doubled.
        string[,] segmentIds = dbEngine.GetFieldValue(@"(select A.EXCH_INTERNALID AS exch_internalId ,isnull((TME.EXH_ShortName + '-' + A.EXCH_SEGMENTID),exch_membershipType) AS segment_name
        from (SELECT TMCE.* FROM TBL_MASTER_COMPANYEXCHANGE AS TMCE WHERE  TMCE.EXCH_COMPID='" + Session["LastCompany"].ToString().Replace("'", "''") + @"' ) AS A
                 LEFT OUTER JOIN  
                 TBL_MASTER_EXCHANGE AS TME ON TME.EXH_CNTID=A.EXCH_EXCHID) as K",
                "exch_internalId", " ltrim(rtrim(segment_name)) in(select ltrim(rtrim(seg_name)) from tbl_master_segment where seg_id='" + System.Web.HttpContext.Current.Session["userlastsegment"].ToString().Replace("'", "''") + "')", 1);
        if (segmentIds[0, 0] != "n")
            segmentId = segmentIds[0, 0];

        // Adds the company name and an exchange_segment label to each fee row; the rate is cast to
        // decimal(10,4), a missing product shows "All" and STApplicable "Y" shows as "Yes",
        // anything else as "No".
        ServiceTaxDataSource.SelectCommand = @"SELECT b.*,c.ddd 
        FROM 
            (SELECT a.*,MC.cmp_Name
                FROM (SELECT ST.SettlementFee_CompanyID,ST.SettlementFee_ID,Convert(varchar(12),SettlementFee_DateTo,106) as SettlementFee_DateTo,cast(SettlementFee_Rate as decimal(10,4))as SettlementFee_Rate,Convert(varchar(12),SettlementFee_DateFrom,106) as SettlementFee_DateFrom,isnull((select Products_Name from Master_Products as prd where prd.Products_ID=ST.SettlementFee_ProductID),'All')as Product,isnull((select Exchange_Name from Master_Exchange as exc where exc.Exchange_ID=ST.SettlementFee_ExchangeID),'')as Exchange,isnull((select Currency_Name from Master_Currency as cur where cur.Currency_ID=ST.SettlementFee_ChargeCurrency),'')as currency,
                        case when st.SettlementFee_STApplicable='Y' then 'Yes' else 'No' end as STApplicable, st.SettlementFee_SegmentID as SettlementFee_SegmentID,(select ChargeGroup_Name from Master_ChargeGroup as mcg where mcg.ChargeGroup_Code=ST.SettlementFee_GroupCode and mcg.ChargeGroup_Type='2')as r FROM Config_SettlementFee AS ST) AS a
						LEFT OUTER JOIN 
                            tbl_master_company as MC ON a.SettlementFee_CompanyID=MC.cmp_internalid)as b
            LEFT OUTER JOIN
                (SELECT TMCE.exch_internalID,convert(varchar,TME.exh_shortName)+'_' +convert(varchar,TMCE.exch_segmentId) as 'ddd' 
						FROM tbl_master_companyExchange AS TMCE 
                        LEFT OUTER JOIN 
                            tbl_master_exchange AS TME ON TME.exh_cntId=TMCE.exch_exchId) AS C ON b.SettlementFee_SegmentID=c.exch_internalID where  SettlementFee_SegmentID=" + segmentId;
        ServiceTaxGrid.DataBind();
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");
    }
    protected void cmbExport_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null) return;
        // 1 writes PDF, 2 XLS, 3 RTF and 4 CSV; other values write nothing, and a non-numeric
        // value throws FormatException.
        int exportFormat = int.Parse(cmbExport.SelectedItem.Value.ToString());
        switch (exportFormat)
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
        }
    }
    protected void ServiceTaxGrid_CustomCallback(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCustomCallbackEventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null) return;
        // Clears the sort before rebinding with the select command set in Page_Load.
        ServiceTaxGrid.ClearSort();
        ServiceTaxGrid.DataBind();
    }
    protected void ServiceTaxGrid_CustomJSProperties(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewClientJSPropertiesEventArgs e)
    {
        // Sent to the client on every grid round trip.
        e.Properties["cpEND"] = "2";
    }
    /// <summary>
    /// Disables a row's command buttons once SettlementFee_DateTo has text; a null end date
    /// converts to "" and leaves them enabled.
    /// </summary>
    protected void ServiceTaxGrid_CommandButtonInitialize(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewCommandButtonEventArgs e)
    {
        int index = e.VisibleIndex;
        string EXPIRYDATE;
        EXPIRYDATE = ServiceTaxGrid.GetRowValues(index, "SettlementFee_DateTo").ToString();
        if (EXPIRYDATE != "")
        {
            e.Enabled = false;
        }
    }
}
