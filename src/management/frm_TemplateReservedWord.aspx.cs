/*
 * Shows or hides two table rows by the Type query-string value: AL and EM show both, CL hides
 * both, and any other value leaves them as the markup sets them.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class management_frm_TemplateReservedWord : System.Web.UI.Page
{

    protected void Page_Load(object sender, EventArgs e)
    {
        if (Request.QueryString["Type"].ToString() == "AL")
        {
            tr1.Visible = true;
            tr2.Visible = true;
        }

        else if (Request.QueryString["Type"].ToString() == "EM")
        {
            tr1.Visible = true;
            tr2.Visible = true;
        }
        else if (Request.QueryString["Type"].ToString() == "CL")
        {
            tr1.Visible = false;
            tr2.Visible = false;
        }

    }
}
