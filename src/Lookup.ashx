<%@ WebHandler Language="C#" Class="Lookup" %>
using System.Configuration;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Web.SessionState;

// The type-ahead lists of js/common.js: GET Lookup.ashx?list=<name>&q=<typed text>[&arg=<4th argument>]
// answers one "value<TAB>text" line per matching row (at most 20), or "<TAB>No Record Found" when none match.
// The value is what the page reads from the box's hidden partner.
public class Lookup : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable { get { return true; } }

    // Each list: value and text of the rows whose name (or code) starts with @q, case aside.
    static string Sql(string list, string arg)
    {
        switch (list)
        {
            case "SearchAccount":
                return @"select cast(MainAccount_ReferenceID as varchar), MainAccount_Name + ' [' + isnull(MainAccount_AccountCode,'') + ']' from Master_MainAccount
                    where upper(MainAccount_Name) like upper(@q) + '%' or upper(MainAccount_AccountCode) like upper(@q) + '%' order by 2";
            case "GenericAjaxList": // arg from GenericMethod: "Exchanges" or "UnderlyingAssets~<segment>"
                if (arg == "Exchanges")
                    return @"select cast(Exchange_ID as varchar) + '~' + isnull(Exchange_ShortName,''), isnull(Exchange_ShortName,'') + ' - ' + isnull(Exchange_Name,'') from Master_Exchange
                        where upper(Exchange_ShortName) like upper(@q) + '%' or upper(Exchange_Name) like upper(@q) + '%' order by 2";
                if (arg.StartsWith("UnderlyingAssets~"))
                    return @"select cast(Products_ID as varchar) + '~' + isnull(Products_ShortName,''), Products_Name + ' [' + isnull(Products_ShortName,'') + ']' from Master_Products
                        where Products_ExchangeSegmentID = @seg and (upper(Products_Name) like upper(@q) + '%' or upper(Products_ShortName) like upper(@q) + '%') order by 2";
                return null;
            case "SchemeDetail_new":
                return "select prds_internalid, prds_description from tbl_master_products where upper(prds_description) like upper(@q) + '%' order by 2";
            case "getCompanyByLetters":
                return "select insu_internalid, insu_nameOfCompany from tbl_master_insurername where upper(insu_nameOfCompany) like upper(@q) + '%' order by 2";
            case "GroupHrchyCH": // the charge groups that management_fee shows as Name[Code]; it keeps the bare code
                return @"select ChargeGroup_Code, isnull(ChargeGroup_Name,'') + '[' + ChargeGroup_Code + ']' from Master_ChargeGroup
                    where ChargeGroup_Type = '2' and (upper(ChargeGroup_Name) like upper(@q) + '%' or upper(ChargeGroup_Code) like upper(@q) + '%') order by 2";
            case "SearchClientIdbyDpId": // value "<hiddenbenaccno>~<hiddenSegment n|c>~<hiddenclientdpid>" (see db/70_depository.sql)
                return @"select v, t from (
                    select NsdlClients_BenAccountID + '~n~' + NsdlClients_DPID as v, NsdlClients_BenFirstHolderName + ' [NSDL ' + NsdlClients_DPID + NsdlClients_BenAccountID + ']' as t
                    from Master_NsdlClients where upper(NsdlClients_BenFirstHolderName) like upper(@q) + '%' or NsdlClients_BenAccountID like @q + '%'
                    union all
                    select substring(CdslClients_BOID, 4, 13) + '~c~' + CdslClients_DPID, CdslClients_FirstHolderName + ' [CDSL ' + CdslClients_BOID + ']'
                    from Master_CdslClients where upper(CdslClients_FirstHolderName) like upper(@q) + '%' or CdslClients_BOID like @q + '%') x order by t";
            case "Clients": // for CallPicker (Trade_Processingiframe's client choice)
                return @"select cnt_internalid, ltrim(isnull(cnt_firstname,'') + ' ' + isnull(cnt_lastname,'')) + ' [' + isnull(cnt_ucc,'') + ']' from tbl_master_contact
                    where upper(cnt_firstname) like upper(@q) + '%' or upper(cnt_lastname) like upper(@q) + '%' or upper(cnt_ucc) like upper(@q) + '%' order by 2";
        }
        return null;
    }

    public void ProcessRequest(HttpContext context)
    {
        string list = context.Request["list"], arg = context.Request["arg"] ?? "", sql = Sql(list, arg);
        context.Response.ContentType = "text/plain";
        if (context.Session["userid"] == null || sql == null) { context.Response.StatusCode = 400; return; }
        StringBuilder rows = new StringBuilder();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            cmd.Parameters.AddWithValue("@q", (context.Request["q"] ?? "").Trim());
            int seg;
            cmd.Parameters.AddWithValue("@seg", int.TryParse(arg.Substring(arg.IndexOf('~') + 1), out seg) ? seg : 0);
            con.Open();
            using (SqlDataReader r = cmd.ExecuteReader())
                for (int n = 0; n < 20 && r.Read(); n++)
                    rows.Append(Clean(r[0]) + "\t" + Clean(r[1]) + "\n");
        }
        context.Response.Write(rows.Length > 0 ? rows.ToString() : "\tNo Record Found\n");
    }

    static string Clean(object value)
    {
        return value.ToString().Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ').Trim();
    }
}
