/*
 * Lets a reseller administrator change a reseller's suspended state, its administrative access
 * and, where multi-level reselling exists, its right to create sub-resellers. RenderCanvas builds
 * an AccessControlForm and gives it the current reseller data. InitializePageData then fills the
 * checkboxes from ResellerInfo, and the form's save command leads to UpdateAccessControlInfo. That
 * method suspends or resumes the reseller through ProvEngine when the enabled box changed,
 * refreshes the stored info, writes the other two settings with SetResellerInfo, and returns to
 * ReturnUrl.
 */
namespace Minonex.CP.ispadmin.reseller
{
    using System;
    using System.Collections;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    using Minonex.WVH;
    using Minonex.CP;
    using Minonex.CP.Lib;
    using Minonex.CP.Lib.UI;
    using Minonex.Lib.UI;
    using Minonex.Lib.UI.FormTable;
    using Minonex.HostingPlatform;
    using Minonex.HostingPlatform.HostingService;

    [SecRoleAccess(SecondaryLoginRole.RESELLER_ADMIN)]
    public class access_control : ResellerBasePage
    {
        private AccessControlForm _access_control_form;

        protected override void InitializePageData()
        {
            // Depends on RenderCanvas having already created _access_control_form; before that the
            // field is null.
            _access_control_form.LoadForm(ResellerInfo);
        }

        protected override void RenderCanvas()
        {
            Html html = new Html();
            _access_control_form = new AccessControlForm();
            _access_control_form.Title = _("MSGID_20");
            HelpId = "access_control";
            _access_control_form.Mode = FormTableMode.Edit;
            _access_control_form.Command += new CommandEventHandler(FormTable_Command);
            // Must be set before the form's OnInit runs, because OnInit reads ResellerData to
            // choose the edit style of the sub-reseller checkbox.
            _access_control_form.ResellerData = ResellerInfo.Reseller;
            html += _access_control_form;
            SetHtml(html);

        }

        private void FormTable_Command(object sender, CommandEventArgs e)
        {
            switch (e.CommandName)
            {
                case "cancel":
                    // Passing false leaves the response running instead of ending the request at
                    // this line.
                    Response.Redirect(ReturnUrl.ToString(), false);
                    break;
                case "save":
                    // Validators must pass before anything is written; an invalid save does
                    // nothing here.
                    if (Page.IsValid)
                        UpdateAccessControlInfo();
                    break;
                default:
                    break;
            }
        }

        private void UpdateAccessControlInfo()
        {
            // The mapped info only carries the checkbox values; every other field of newInfoData
            // is the fresh object's default.
            ResellerInfo newInfo = _access_control_form.mapToResellerInfo();
            ResellerData newInfoData = newInfo.Reseller;
            ResellerData oldData = ResellerInfo.Reseller;
            bool result = false;


            // The form has no field for enabled services, so the current value is carried over.
            newInfoData.EnableServices = oldData.EnableServices;

            bool oldSuspended = oldData.IsSuspended;
            bool oldAdmAccess = oldData.AdministrativeAccess;
            bool oldEnableSubResellers = ResellerInfo.Reseller.EnableSubResellers;

            // Example: the reseller was active and the enabled box is now cleared, so IsSuspended
            // becomes true and SuspendReseller is called; an unchanged box skips both engine calls
            // and leaves result false.
            if (newInfoData.IsSuspended != oldSuspended)
            {
                if (newInfoData.IsSuspended)
                {
                    try
                    {
                        ProvEngine.SuspendReseller(ResellerInfo.Reseller.OUID);
                        result = true;
                    }
                    catch (Exception exn)
                    {
                        // On failure result stays false, and since the redirect passes false the
                        // method continues into the access update below.
                        SetErrorMessage(_("MSGID_604"), exn);
                        Response.Redirect("access_control.aspx", false);
                    }
                }
                else
                {
                    try
                    {
                        ProvEngine.ResumeReseller(ResellerInfo.Reseller.OUID);
                        result = true;
                    }
                    catch (Exception exn)
                    {
                        SetErrorMessage(_("MSGID_725"), exn);
                        Response.Redirect("access_control.aspx", false);
                    }
                }
            }
            if (result)
                RefreshResellerInfo();//need to refresh if there has been a suspended action

            // Administrative access is written whenever it changes, but sub-reseller permission
            // only counts when it goes from off to on; clearing it in the form never triggers this
            // update.
            if (newInfoData.AdministrativeAccess != oldAdmAccess ||
                (!oldEnableSubResellers && newInfoData.EnableSubResellers != oldEnableSubResellers))
            {
                if (result) RefreshResellerInfo(); //need to refresh if there has been a suspended action

                // Starts from the stored reseller data rather than the mapped object, so only
                // administrative access and, when newly granted, sub-reseller permission come from
                // the form.
                newInfo.Reseller = ResellerInfo.Reseller;
                newInfo.Reseller.AdministrativeAccess = newInfoData.AdministrativeAccess;

                if(!newInfo.Reseller.EnableSubResellers && newInfoData.EnableSubResellers)
                    newInfo.Reseller.EnableSubResellers = newInfoData.EnableSubResellers;
    
                newInfo.Services = ResellerInfo.Services;

                try
                {
                    // Empty service arrays are passed, so no service entries are sent along with
                    // the reseller data.
                    ProvEngine.SetResellerInfo(ResellerInfo.Reseller.OUID,
                        newInfo.Reseller, new CreateResellerServiceInfo[] { }, new ResellerServiceKey[] { });

                }
                catch (Exception exn)
                {
                    SetErrorMessage(_("MSGID_548"), exn);
                    Response.Redirect("access_control.aspx", false);
                }
            }

            // Reached on every path, including the error ones above, because none of the earlier
            // redirects end the request.
            Response.Redirect(ReturnUrl.ToString(), false);
        }
    }


    ///<summary>
    ///This is the form for the Customer accessControl
    ///</summary>
    class AccessControlForm : FormTable
    {
        private CheckBoxRow m_enable_resellers;
        private ResellerData m_ResellerData;

        /// <summary>
        /// Reads the ResellerData property, so a NullReferenceException follows if that property
        /// was not set before OnInit.
        /// </summary>
        protected bool HasEnabledSubResellers
        {
            get { return ResellerData.EnableSubResellers; }
        }

        public ResellerData ResellerData
        {
            get { return m_ResellerData; }
            set { m_ResellerData = value; }
        }
        protected override void OnInit(EventArgs e)
        {
            Rows.Add(new SubtitleRow(_("MSGID_291")));
            CheckBoxRow r1 = new CheckBoxRow("isenabled", _("MSGID_158"), Globals.LoginLevelData["IconPath"].ToString());
            r1.EmbeddedHelpMsg = _("MSGID_37F68901");
            Rows.Add(r1);
            Rows.Add(new SubtitleRow(_("MSGID_152")));
            CheckBoxRow r2 = new CheckBoxRow("administrativeaccess", _("MSGID_444"), Globals.LoginLevelData["IconPath"].ToString());
            r2.EmbeddedHelpMsg = _("MSGID_3111AD1");

            Rows.Add(r2);
            ///Enable ResellerS
            if (ResellerAdminGlobals.HasNLevelResellers)
            {
                Rows.Add(new SubtitleRow(_("MSGID_857")));
                m_enable_resellers = new CheckBoxRow("createsubresellers", _("MSGID_1063"), Globals.LoginLevelData["IconPath"].ToString());
                // A reseller that already has sub-resellers enabled gets the CHECK_BOX_BLANK edit
                // style on this row instead of the default one.
                if (HasEnabledSubResellers)
                    m_enable_resellers.EditStyle = FormTableRowStyle.CHECK_BOX_BLANK;

                Rows.Add(m_enable_resellers);
            }
        }

        /// <summary>
        /// Values are keyed by the row names from OnInit; isenabled is the inverse of IsSuspended.
        /// </summary>
        public void LoadForm(ResellerInfo info)
        {
            SortedList prop = new SortedList();
            // This local shares the field's name but reads from the info argument, leaving the
            // ResellerData property as it was.
            ResellerData m_ResellerData = info.Reseller;
            prop.Add("isenabled", !m_ResellerData.IsSuspended);
            prop.Add("administrativeaccess", m_ResellerData.AdministrativeAccess);

            ///EnableResellers
            prop.Add("createsubresellers", m_ResellerData.EnableSubResellers);

            SetFormProperties(prop);
        }

        public ResellerInfo mapToResellerInfo()
        {
            IDictionary prop = GetFormProperties();
            ResellerInfo info = new ResellerInfo();
            ResellerData m_ResellerData = new ResellerData();
            info.Reseller = m_ResellerData;
            // Inverts the checkbox back: a ticked isenabled gives IsSuspended false.
            m_ResellerData.IsSuspended = !(bool)prop["isenabled"];
            m_ResellerData.AdministrativeAccess = (bool)prop["administrativeaccess"];

            ///EnableResellers
            if (ResellerAdminGlobals.HasNLevelResellers)
                m_ResellerData.EnableSubResellers = (bool)prop["createsubresellers"];

            return info;
        }
    }
}
