/*
 * Edits the first-holder fields of an offline client record kept as an XML file per user and
 * client ID. On the first request the file named from the session userid and KeyVal is read into a
 * DataSet. That DataSet fills the controls and is stored in session together with the file path.
 * Later postbacks restore both from session. The save handler then writes the control values into
 * row 0 of the NsdlOfflineAccountNew table and rewrites the file. A request with id=ADD hides all
 * other tabs before the page loads.
 */
using System;
using System.Data;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using BusinessLogicLayer;
using DevExpress.Web.ASPxTabControl;

public partial class management_OfflineClient_FirstHolder : System.Web.UI.Page
{
    /// <summary>
    /// Relative path of the client's XML file. It is set by ValueAllocationFromXML on the first
    /// request and restored from session on postbacks.
    /// </summary>
    public string OfflineClient_XMLPATH = String.Empty;
    DBEngine oDBEngine = new DBEngine(ConfigurationManager.AppSettings["DBConnectionDefault"]);

    DataSet EditClientDataSet = new DataSet();
    DataTable EditClient = new DataTable();

    /// <summary>
    /// Only used on the first request to build the file name.
    /// </summary>
    private int ID;
    DataTable NsdlOfflineAccountNew;
    DataSet DataInserted;

    #region PAGE INIT
    protected override void OnPreInit(EventArgs e) // PAGE INIT FUNCTION
    {
        // Only the first request whose id query value is exactly "ADD" hides the tabs.
        if (IsPostBack == false)
        {
            if (Request.QueryString["id"] == "ADD")
            {
                DisableTabPages();
            }            
        }
        base.OnPreInit(e);
    } // PAGE INIT FUNCTION

    /// <summary>
    /// Each named tab must exist in ASPxPageControl1. A failed lookup returns null, and setting
    /// Visible on it throws.
    /// </summary>
    public void DisableTabPages()
    {
        TabPage tabPage;
        tabPage = ASPxPageControl1.TabPages.FindByName("General");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("SecondHolder");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("ThirdHolder");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("Nominee");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("BankRelated");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("Address");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("AuthorizedSignatories");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("POADetail");
        tabPage.Visible = false;

        tabPage = ASPxPageControl1.TabPages.FindByName("Signature");
        tabPage.Visible = false;
    }
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        if (Session["userid"] == null)
        {
            ClientScript.RegisterStartupScript(GetType(), "SighOff", "<script>SignOff();</script>");
            // The early return skips all session restore and field filling.
            return;
        }
        // DataInserted is in session only if the first request found and read the file. Restoring
        // it here lets the save handler write into the same DataSet and table objects.
        if (Session["DataInserted"] != null)
        {
            DataInserted = (DataSet)Session["DataInserted"];
            NsdlOfflineAccountNew = DataInserted.Tables["NsdlOfflineAccountNew"];
            OfflineClient_XMLPATH = System.Web.HttpContext.Current.Session["OfflineClient_XMLPATH"].ToString();
        }

        if (this.Page.IsPostBack != true)
        {
            // Convert.ToInt32 turns a missing KeyVal into 0. The file looked for then ends in
            // "offlineClientID0.xml".
            ID = Convert.ToInt32(System.Web.HttpContext.Current.Session["KeyVal"]);
            ValueAllocationFromXML(ID);
        }
    }
    protected void btnSave_Click(object sender, EventArgs e)
    {
        AddDataToXMLFile_FirstHolder();
    }
    protected void btnCancel_Click(object sender, EventArgs e)
    {
    }
    /// <summary>
    /// Fills the controls from row 0, columns 0 to 10, of a string array. Any exception, such as an
    /// array with fewer than 11 columns, is swallowed and leaves the later fields unset.
    /// </summary>
    public void ValueAllocation(string[,] ContactData)
    {
        try
        {
            //  FIRST HOLDER
            FirstHolderName.Text = ContactData[0, 0];
            FirstHolderFatherHusbandName.Text = ContactData[0, 1];
            FirstHolderPAN.Text = ContactData[0, 2];
            FirstHolderPOAMappingN.Text = ContactData[0, 3];
            FirstHolderEmail.Text = ContactData[0, 4];
            FirstHolderMobile.Text = ContactData[0, 5].Trim();

            // For these flags "Y" selects index 1 and "N" selects index 0. Any other value leaves
            // the current selection unchanged.
            switch (ContactData[0, 6])
            {
                case "Y":
                    FirstHolderSMSFacility.SelectedIndex = 1;
                    break;
                case "N":
                    FirstHolderSMSFacility.SelectedIndex = 0;
                    break;
                default:
                    break;
            }

            switch (ContactData[0, 7])
            {
                case "Y":
                    FirstHolderAuthFlag.SelectedIndex = 1;
                    break;
                case "N":
                    FirstHolderAuthFlag.SelectedIndex = 0;
                    break;
                default:
                    break;
            }

            switch (ContactData[0, 8])
            {
                case "Y":
                    FirstHolderPANFlag.SelectedIndex = 1;
                    break;
                case "N":
                    FirstHolderPANFlag.SelectedIndex = 0;
                    break;
                default:
                    break;
            }

            // This flag maps the other way round: "Y" selects index 0 and "N" selects index 1.
            switch (ContactData[0, 9])
            {
                case "Y":
                    FirstHolderNoNominationFlag.SelectedIndex = 0;
                    break;
                case "N":
                    FirstHolderNoNominationFlag.SelectedIndex = 1;
                    break;
                default:
                    break;
            }

            FirstHolderAuthSignatoriesN.Text = ContactData[0, 10];
        }
        catch { }
    }

    private void AddDataToXMLFile_FirstHolder()
    {
        // The table is null when no file was loaded on the first request. Nothing is saved in that
        // case and an alert is shown instead.
        if (NsdlOfflineAccountNew == null)
        {
            ClientScript.RegisterStartupScript(GetType(), "SaveError", "<script>alert('The client details could not be saved');</script>");
            return;
        }
        // FIRST HOLDER
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderName"] = FirstHolderName.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderFatherHusbandName"] = FirstHolderFatherHusbandName.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderPAN"] = FirstHolderPAN.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderPOAMappingN"] = FirstHolderPOAMappingN.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderEmail"] = FirstHolderEmail.Text.Trim();
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderMobile"] = FirstHolderMobile.Text.Trim();
        // List controls store their SelectedValue. ValueAllocationFromXML matches these same item
        // values with FindByValue when reading the file back.
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderSMSFacility"] = FirstHolderSMSFacility.SelectedValue;
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderAuthFlag"] = FirstHolderAuthFlag.SelectedValue;
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderPANFlag"] = FirstHolderPANFlag.SelectedValue;
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderNoNominationFlag"] = FirstHolderNoNominationFlag.SelectedValue;
        NsdlOfflineAccountNew.Rows[0]["NsdlOfflineAccount_FirstHolderAuthSignatoriesN"] = FirstHolderAuthSignatoriesN.Text.Trim();

        Session["DataInserted"] = DataInserted;
        // Any existing file is deleted first, and a failed delete is ignored. WriteXml below is
        // not inside the try, so its own errors are not caught.
        try
        {
            if (System.IO.File.Exists(Server.MapPath(OfflineClient_XMLPATH)))
            {
                System.IO.File.Delete(Server.MapPath(OfflineClient_XMLPATH));
            }
        }
        catch (System.Exception ex)
        { }

        // Only the NsdlOfflineAccountNew table is written, not the whole DataSet.
        DataInserted.Tables["NsdlOfflineAccountNew"].WriteXml(Server.MapPath(OfflineClient_XMLPATH));
    }

    public void ValueAllocationFromXML(int ID)
    {
        // With userid "12" and ID 5 the path is
        // "../Documents/NSDLOfflineClientXML/12offlineClientID5.xml". The session entry is cleared
        // first, so a missing file leaves no data from an earlier client.
        OfflineClient_XMLPATH = "../Documents/NSDLOfflineClientXML/" + System.Web.HttpContext.Current.Session["userid"].ToString() + "offlineClientID" + ID.ToString() + ".xml";
        Session["DataInserted"] = null;

        try
        {
            if (System.IO.File.Exists(Server.MapPath(OfflineClient_XMLPATH)))
            {
                System.Xml.XmlReaderSettings xmlSettings = new System.Xml.XmlReaderSettings();
                // With no resolver, the reader does not fetch external resources referenced by the
                // document.
                xmlSettings.XmlResolver = null;
                using (System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(Server.MapPath(OfflineClient_XMLPATH), xmlSettings))
                {
                    EditClientDataSet.ReadXml(xmlReader);
                }
                // If the file has no NsdlOfflineAccountNew table, EditClient is null. The first
                // Rows access then throws into the catch below.
                EditClient = EditClientDataSet.Tables["NsdlOfflineAccountNew"];
                Session["DataInserted"] = EditClientDataSet;
                Session["OfflineClient_XMLPATH"] = OfflineClient_XMLPATH;

                // FIRST HOLDER
                FirstHolderName.Text = EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderName"].ToString();
                FirstHolderFatherHusbandName.Text = EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderFatherHusbandName"].ToString();
                FirstHolderPAN.Text = EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderPAN"].ToString();
                FirstHolderPOAMappingN.Text = EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderPOAMappingN"].ToString();
                FirstHolderEmail.Text = EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderEmail"].ToString();
                FirstHolderMobile.Text = EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderMobile"].ToString();
                // When no item has the stored value, FindByValue returns null and IndexOf returns
                // -1, so the selection is cleared.
                FirstHolderSMSFacility.SelectedIndex = FirstHolderSMSFacility.Items.IndexOf(FirstHolderSMSFacility.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderSMSFacility"].ToString()));
                FirstHolderAuthFlag.SelectedIndex = FirstHolderAuthFlag.Items.IndexOf(FirstHolderAuthFlag.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderAuthFlag"].ToString()));
                FirstHolderPANFlag.SelectedIndex = FirstHolderPANFlag.Items.IndexOf(FirstHolderPANFlag.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderPANFlag"].ToString()));
                FirstHolderNoNominationFlag.SelectedIndex = FirstHolderNoNominationFlag.Items.IndexOf(FirstHolderNoNominationFlag.Items.FindByValue(EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderNoNominationFlag"].ToString()));
                FirstHolderAuthSignatoriesN.Text = EditClient.Rows[0]["NsdlOfflineAccount_FirstHolderAuthSignatoriesN"].ToString();

            }
        }
        catch (System.Exception ex)
        { ClientScript.RegisterStartupScript(GetType(), "XmlError", "<script>alert('The saved client details could not be read');</script>"); }
    }
}
