/*
 * Provides a base page that shows one server resource, plus a form row for choosing a process
 * pool. SingleServerPage finds the resource ID or name from the query string or from login-level
 * session data, loads the resource once from the provisioning engine, and caches it in fields for
 * the rest of the request. Subclasses render through RenderCanvas and can prepare controls in
 * InitializePage. PoolSelectionRow puts two radio choices around the inherited drop-down: pick an
 * existing pool, or type a new pool name. It converts between those controls and a
 * PoolSelectionData object.
 */
using Minonex.CP.Lib;
using Minonex.CP.Security;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.ResourceManager;
using Minonex.WVH;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using PoolSelectionData = Minonex.CP.ispadmin.sdpmgmt.PoolSelectionData;

namespace Minonex.CP.ispadmin.rm.server {
/// <summary>
/// Subclasses must implement RenderCanvas. The properties below cache their results only for the
/// lifetime of one page instance.
/// </summary>
public abstract class SingleServerPage: ISPAdminPage
{
    /// <summary>
    /// Stays null until ResourceDetails has loaded it successfully; the setter can also preload or
    /// replace it.
    /// </summary>
    private ResourceDetails _resource = null;
    private ServiceInfo _serviceInfo = null;
    private string _serverName = null;

    #region render

    protected abstract void RenderCanvas(ref Html html);

    protected virtual void InitializePage() {}

    /// <summary>
    /// Runs only on the first request, not on postbacks. EnsureChildControls is called before
    /// InitializePage so the subclass can work with controls that already exist.
    /// </summary>
    private void Page_Load(object sender, System.EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            try
            {
                EnsureChildControls();
                InitializePage();
            }
            catch (Exception ex)
            {
                SetErrorMessage(_("MSGID_543"), ex);
            }
        }  
    }

    /// <summary>
    /// The fresh Html is passed by ref, so RenderCanvas may replace it. Any exception shows an
    /// error message instead of the rendered canvas.
    /// </summary>
    public override void RenderForm()
    {
        try
        {
            Html html = new Html();
            RenderCanvas(ref html);
            SetHtml(html);            
        }
        catch (Exception ex)
        {
            SetErrorMessage(ex);                
        }
    }

    #endregion

    protected ResourceDetails ResourceDetails {
        get {
            if (_resource != null)
                return _resource;

            try {
                ResourceData rdata = new ResourceData();
                // ServerID is 0 when neither the query string nor the session holds an ID, because
                // Convert.ToInt32 turns a missing (null) value into 0. In that case the resource
                // is looked up by name instead.
                if (ServerID == 0)
                    rdata.name = ServerName;
                else
                    rdata.id = ServerID;
                IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
                _resource = pec.GetResource(rdata, true);
            } catch (Exception e) {
                // On failure the error is kept in the session so the list page can show it after
                // the redirect.
                SetSessionErrorMessage(_("MSGID_207"), e);
                Response.Redirect("resource_list.aspx");
            }
            return _resource;
        }

        set
        {
            _resource = value;
        }
    }

    protected ResourceData Resource {
        get { return ResourceDetails.Resource; }
    }

    protected bool IsCurrentOwner
    {        
        get {
            // The current user counts as owner only when the resource has no childId.
            if (Resource.childId != null)
                return false;
            else
                return true;
        }
    }
        
    /// <summary>
    /// Builds a narrowed copy of the engine's service info. It keeps only the components the
    /// resource has instances of, in the engine's order. Example: the engine lists A, B, C and the
    /// resource has C, A, so the array becomes [A, C]. The array size equals the instance count, so
    /// an instance with no matching component leaves a null slot at the end.
    /// </summary>
    protected ServiceInfo ServiceInfo {
        get {
            if (_serviceInfo != null)
                return _serviceInfo;

            try {
                ServiceInfo serviceInfo;
                IProvEngineConn pec = ConnectionManager.CurrentProvEngine();
                serviceInfo = pec.GetServiceInfo (new ServiceKey (ResourceDetails.Service));
                // _serviceInfo is assigned before the loops, so an exception after this point
                // leaves a partly filled object cached and returned.
                _serviceInfo = new ServiceInfo();
                _serviceInfo.Service = serviceInfo.Service;
                _serviceInfo.ServiceComponents =
                                new ServiceComponentData [ResourceDetails.ServiceComponents.Length];
                int index = 0;
                foreach (ServiceComponentData scd in serviceInfo.ServiceComponents)
                {
                    foreach (ServiceComponentInstanceData scid in ResourceDetails.ServiceComponents)
                    {
                        /* Find the matching service component data */
                        if (scd.ServiceComponentID.ID != scid.ServiceComponentID.ID)
                            continue;
                        _serviceInfo.ServiceComponents [index++] = scd;
                        break;
                    }
                }

                // Reuses the counter to collect one quota type per service quota. These are
                // wrapped in a single quota group built from the resource's quota group data.
                index = 0;
                {
                    QuotaTypeData [] qtypes = new QuotaTypeData [ResourceDetails.ServiceQuotas.Length];
                    foreach (QuotaData qd in ResourceDetails.ServiceQuotas)
                        qtypes [index++] = qd.quotaTypeData;
                    _serviceInfo.QuotaGroups = new QuotaGroupDetails [1];
                    _serviceInfo.QuotaGroups [0] = new QuotaGroupDetails (Resource.quotaGroupData, qtypes);
                }
            }
            catch (Exception e) {
                // The error is only recorded; there is no redirect here, so callers may get null.
                SetSessionErrorMessage (_("MSGID_811"), e);
            }
            return _serviceInfo;
        }
    }

    /// <summary>
    /// Gets the resource ID based on cross post from resource list page, or by using back button.
    /// </summary>
    protected int ServerID
    {
        // The result is not cached, so every read checks the query string again. Example: with
        // ?ResourceID=42 the value 42 is returned and stored; a later request without the
        // parameter reads 42 from the session. A non-numeric value makes Convert.ToInt32 throw.
        get {
            int id;
            string requestID = Request.QueryString ["ResourceID"];
            if (requestID != null) {
                id = Convert.ToInt32 (requestID);
                Globals.LoginLevelData ["selectedResourceID"] = id;
            } else {
                id = Convert.ToInt32 (Globals.LoginLevelData ["selectedResourceID"]);
            }
            return id;
        }
    }

    /// <summary>
    /// Gets the resource name based on cross post from resource list page, or by using back button.
    /// </summary>
    protected string ServerName
    {
        // The lookup order is query string, then session, then the loaded resource's name. A name
        // from the query string is also saved in the session for later requests.
        get {
            if (_serverName != null)
                return _serverName;

            /* First try query string */        
            _serverName = Request.QueryString ["ResourceName"];
            if (_serverName != null) {
                Globals.LoginLevelData ["selectedResourceName"] = _serverName;
                return _serverName;
            }

            /* Now try session data */
            _serverName = Globals.LoginLevelData ["selectedResourceName"] as string;
            if (_serverName != null)
                return _serverName;

            /* Finally try using server id */
            ResourceData resource = Resource;
            _serverName = resource.name;
            return _serverName;
        }
    }   
        
    /// <summary>
    /// The Load handler is attached before base.OnInit runs.
    /// </summary>
    override protected void OnInit(EventArgs e)
    {
        //CODEGEN: This call is required by the ASP.NET Web Form Designer.
        InitializeComponent();
        base.OnInit(e);
    }
        
    /// <summary>
    ///		Required method for Designer support - do not modify
    ///		the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {    
        this.Load += new System.EventHandler(this.Page_Load);
    }
}

/*********************** Pool Selection Row ***************************/

/**
 * The row for selecting whether to use an existing
 * process pool or create a newly named pool.
 */
public class PoolSelectionRow : DropDownListRow {

        /// <summary>
        /// These controls are created in CreateRightEditColumn, so OnDataItem and GetDataItem need
        /// that method to have run first.
        /// </summary>
        HtmlInputRadioButton _rbUseExistingPool;
        HtmlInputRadioButton _rbCreateNewPool;
        TextBox _newPool;

        public PoolSelectionRow (string id, string label) : base (id, label) {               
        }

        /// <summary>
        /// This row cannot be shown in overview (read-only) mode.
        /// </summary>
        public override void CreateRightOverviewColumn(TableCell cell) {
            throw new NotImplementedException ("overview for pool selection");
        }

        protected void addHorizontalSpaces (Control c, int n) {
                for (int i=0; i<n; i++)
                        c.Controls.Add (HtmlUtil.nbsp ());            
        }

        protected void addVerticalSpaces (Control c, int n) {
                for (int i=0; i<n; i++)
                        c.Controls.Add (HtmlUtil.Br ());
        }        

        /// <summary>
        /// The base call builds the drop-down in m_dataControl. The cell is then cleared and the
        /// drop-down is added again, indented under the first radio button.
        /// </summary>
        public override void CreateRightEditColumn (TableCell cell) {
                base.CreateRightEditColumn (cell);
                cell.Controls.Clear();

                _rbUseExistingPool = new HtmlInputRadioButton();
                _rbUseExistingPool.Name = "RadioGroup" + ID;  // IE needs the name specific to the radio button group
                _rbUseExistingPool.ID = "rbUseExisting";

                cell.Controls.Add (_rbUseExistingPool);
                cell.Controls.Add (new Minonex.Lib.UI.Controls.EncLabel(_("MSGID_21D7A0D5")));
                addVerticalSpaces (cell, 1);
                addHorizontalSpaces (cell, 5);
                cell.Controls.Add (m_dataControl);
                addVerticalSpaces (cell, 2);

                _rbCreateNewPool = new HtmlInputRadioButton();
                // Both radio buttons share the same Name, which makes the browser treat them as
                // one group where only one can be chosen.
                _rbCreateNewPool.Name = "RadioGroup" + ID;
                _rbCreateNewPool.ID = "rbCreateNewPool";

                cell.Controls.Add (_rbCreateNewPool);
                cell.Controls.Add (new Minonex.Lib.UI.Controls.EncLabel(_("MSGID_10ABC923")));
                addVerticalSpaces (cell, 1);
                addHorizontalSpaces (cell, 5);

                _newPool = new TextBox();
                _newPool.ID = "newpool";
                cell.Controls.Add (_newPool);

                RadioButtonTextBoxValidator rtv = new RadioButtonTextBoxValidator ();
                rtv.TextBoxControl = _newPool;
                rtv.RadioButtonControl = _rbCreateNewPool;
                rtv.ErrorMessage = "New Pool Name cannot be empty ";
                // With Display None, the validator shows nothing inline, so its message can only
                // appear somewhere else, such as a validation summary.
                rtv.Display=ValidatorDisplay.None;

                cell.Controls.Add (rtv);
        }

        protected override void OnDataItem (object item) {

                // Any item that is not a PoolSelectionData becomes null here, and reading
                // data.CreateNewPool then throws.
                PoolSelectionData data = item as PoolSelectionData;
                if (data.CreateNewPool) {
                        _rbUseExistingPool.Checked = false;
                        _rbCreateNewPool.Checked = true;
                        _newPool.Text = data.PoolName;
                } else {
                        _rbCreateNewPool.Checked = false;
                        _rbUseExistingPool.Checked = true;
                        // For an existing pool, the pool name is passed to the base drop-down,
                        // which selects it.
                        base.OnDataItem (data.PoolName);
                }
        }

        protected override object GetDataItem () {

                PoolSelectionData data = new PoolSelectionData ();
                // If neither radio button is checked, the row is read as creating a new pool,
                // using whatever is in the text box.
                if (_rbUseExistingPool.Checked) {
                        data.CreateNewPool = false;
                        data.PoolName = base.GetDataItem () as string;
                } else {
                        data.CreateNewPool = true;
                        data.PoolName = _newPool.Text;
                }
                return data;
        }
}
}
