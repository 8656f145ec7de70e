/*
 * Checks page access on the first request and adjusts a DevExpress grid through custom callbacks.
 * A parameter of "s" turns on the filter row, "All" clears the filter expression, and any other
 * value leaves the grid as it is. Each load adds a sign-off script when the session has no user
 * id.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using DevExpress.Data.Helpers;
using DevExpress.Web.ASPxGridView;

public partial class management_frmNsdlCalendar_Show : System.Web.UI.Page
{
     #region PreInit
    protected void Page_PreInit(object sender, EventArgs e)
    {

        if (!IsPostBack)
        {
            oDBEngine.Call_CheckPageaccessebility(HttpContext.Current.Request.Url.ToString());


        }
    }
    #endregion

    /// <summary>
    /// The field initializer builds this when the page is constructed, so it already exists when
    /// Page_PreInit runs.
    /// </summary>
    DBEngine oDBEngine = new DBEngine(string.Empty);
    protected void Page_Load(object sender, EventArgs e)
    {
        if (System.Web.HttpContext.Current.Session["userid"] == null)
            Page.ClientScript.RegisterStartupScript(this.GetType(), "SighOff", "<script>SignOff();</script>");
        Page.ClientScript.RegisterStartupScript(GetType(), "heightL", "<script>height();</script>");

    }
    protected void gridProduct_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
    {
        if (e.Parameters == "s")
        {
            gridProduct.Settings.ShowFilterRow = true;
        }

        if (e.Parameters == "All")
        {
            gridProduct.FilterExpression = string.Empty;

        }
    }

}
