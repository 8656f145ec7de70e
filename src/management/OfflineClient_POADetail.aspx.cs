/*
 * Shows POA detail tabs for an offline client. The record key is read from Session["KeyVal"] on
 * each load, and on the first request with query id "ADD" all named tabs are hidden.
 */
using System;
using System.Web;
using DevExpress.Web.ASPxTabControl;

public partial class management_OfflineClient_POADetail : System.Web.UI.Page
{
    private int ID; 
    protected void Page_Load(object sender, EventArgs e)
    {
        // A missing Session["KeyVal"] converts to 0.
        ID = Convert.ToInt32(HttpContext.Current.Session["KeyVal"]);
    }
    protected override void OnPreInit(EventArgs e)
    {
        // Runs before base.OnPreInit and only on the first request for an "ADD" page.
        if (!IsPostBack && Request.QueryString["id"] == "ADD")
        {
            DisableTabPages();
        }
        base.OnPreInit(e);
    }

    public void DisableTabPages()
    {
        // Nine tabs are hidden one after another, from General through Signature.
        TabPage userTab = ASPxPageControl1.TabPages.FindByName("General");
        userTab.Visible = false;

        //First Holder
        userTab = ASPxPageControl1.TabPages.FindByName("FirstHolder");
        userTab.Visible = false;

        //Second Holder
        userTab = ASPxPageControl1.TabPages.FindByName("SecondHolder");
        userTab.Visible = false;

        //Third Holder
        userTab = ASPxPageControl1.TabPages.FindByName("ThirdHolder");
        userTab.Visible = false;

        //Nominee
        userTab = ASPxPageControl1.TabPages.FindByName("Nominee");
        userTab.Visible = false;


        //BankRelated
        userTab = ASPxPageControl1.TabPages.FindByName("BankRelated");
        userTab.Visible = false;

        //Address
        userTab = ASPxPageControl1.TabPages.FindByName("Address");
        userTab.Visible = false;
        
        //Authorized Signatories
        userTab = ASPxPageControl1.TabPages.FindByName("AuthorizedSignatories");
        userTab.Visible = false;
        //Signature
        userTab = ASPxPageControl1.TabPages.FindByName("Signature");
        userTab.Visible = false;
    }

    protected void POADetailGrid_CellEditorInitialize(object sender, DevExpress.Web.ASPxGridView.ASPxGridViewEditorEventArgs e)
    {
    }
}
