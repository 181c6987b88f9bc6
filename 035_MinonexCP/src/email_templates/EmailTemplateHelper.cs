/*
 * Builds an HTML table listing the placeholder variables available to each kind of e-mail
 * template, each next to a localized description. A single shared instance holds pairs of parallel
 * arrays, one of variable names and one of descriptions per template type. GetValuesTable picks
 * the pair for a type, and CreateValuesTable turns it into rows. The descriptions are resolved
 * through the static _ helper once, when the instance is created, not on each call.
 */
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.WVH;
using Minonex.Lib.UI;
using Minonex.CP.Lib;
using Minonex.Lib.UI.I18N;


namespace Minonex.CP.email_templates
{
	/// <summary>
	/// Singleton class containing a collection of strings and corresponding usage descriptions.
	/// </summary>
	public class EmailTemplateHelper 
	{
        // Singleton
        public static readonly EmailTemplateHelper INSTANCE = new EmailTemplateHelper();

        /// <summary>
        /// Each variable array is paired with one values array in GetValuesTable. The two must be
        /// equally long, since CreateValuesTable reads values[n] for every index of the variable
        /// array.
        /// </summary>
        private string[] resvariables = { "$CPServers", "$MyOrg", "$NewSiteName", "$NewSiteDomainName", "$Login", "$Password",};
        private string[] ispvariables = { "$CPServers", "$MyOrg", "$NewResellerName", "$NewSiteName", "$Login", "$Password", };
        private string[] ispvalues = {_("MSGID_341"), _("MSGID_588"), _("MSGID_1123"),
			_("MSGID_254"), _("MSGID_151"), _("MSGID_479")};
        private string[] resvalues = { _("MSGID_341"), _("MSGID_588"), _("MSGID_254"),
															  _("MSGID_13A52453"),
															  _("MSGID_283A1970"),
                                                              _("MSGID_11545AE6")};
        private string[] delete_reseller_vars = { "$ResellerName", "$MyOrg" };
        private string[] delete_reseller_values = { _("MSGID_23099155"), _("MSGID_12F77343") };
        private string[] delete_org_vars = { "$OrgName", "$MyOrg" };
        private string[] delete_org_values = { _("MSGID_2EFB90BD"), _("MSGID_12F77343") };
        private string[] orgvariables = { "$CPServers", "$MyOrg", "$NewUserName", "$Login", "$Password", };
        private string[] orgvalues = { _("MSGID_341"), _("MSGID_419"), _("MSGID_169"), 
		    _("MSGID_432"), _("MSGID_519")};
        private string[] delete_user_vars = { "$UserName", "$MyOrg" };
        private string[] delete_user_values = { _("MSGID_2C37C29E"), _("MSGID_12F77343") };
        private string[] pwd_comm_vars = { "$UserName", "$MyOrg", "$Password", "$IPAddress" };
        private string[] pwd_comm_values = { _("MSGID_2C37C29E"), _("MSGID_419"), 
			_("MSGID_10482259"), _("MSGID_34163601") };
        private string[] pwd_threshold_vars = { "$UserName", "$MyOrg", "$Threshold", "$IPAddress" };
        private string[] pwd_threshold_values = { _("MSGID_2C37C29E"), _("MSGID_419"), 
			_("MSGID_541C2D8"), _("MSGID_34163601") };
        private string[] site_pwd_comm_vars = { "$UserName", "$MyOrg", "$Password", "$IPAddress" };
        private string[] site_pwd_comm_values = { _("MSGID_2C37C29E"), _("MSGID_419"), 
			_("MSGID_10482259"), _("MSGID_34163601") };
        private string[] site_pwd_threshold_vars = { "$UserName", "$MyOrg", "$Threshold", "$IPAddress" };
        private string[] site_pwd_threshold_values = { _("MSGID_2C37C29E"), _("MSGID_419"), 
			_("MSGID_541C2D8"), _("MSGID_34163601") };

        /// <summary>
        /// Enummeration that distinguishes the available email template types.
        /// </summary>
        public enum EmailTemplateType {
            None,
            Add_Reseller_Template,
            Delete_Reseller_Template,
            Add_Organization_Template,
            Delete_Organization_Template,
            Add_User_Template,
            Delete_User_Template,
            Password_Communication_Template,
            Password_Retrieval_Threshold_Template,
			Site_Password_Communication_Template,
			Site_Password_Retrieval_Threshold_Template
        }

        /// <summary>
        /// Private so that INSTANCE stays the only instance.
        /// </summary>
        private EmailTemplateHelper() { }

		/// <summary>
		/// Looks up a message id in GlobalStrings; it is static so the field initializers above can
		/// call it.
		/// </summary>
		public static string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>
		/// Helper method that returns a table that lists the variables and their meanings for a given e-mail template type.
		/// </summary>
		/// <param name="e_type">the e-mail template type</param>
		/// <returns>an HTML table for local ouput</returns>
        public Table GetValuesTable(EmailTemplateType e_type) 
        {
            // Maps each template type to its variable/description pair. None, and any other value,
            // falls to the default and gets an empty table with no rows.
            switch (e_type) 
            {
                // Add_Organization_Template shows the res arrays and Add_Reseller_Template the isp
                // arrays, so the two lists differ: only the isp list has $NewResellerName, and
                // only the res list has $NewSiteDomainName.
                case EmailTemplateType.Add_Organization_Template:
                    return CreateValuesTable(resvariables,resvalues);
                case EmailTemplateType.Add_Reseller_Template:
                    return CreateValuesTable(ispvariables, ispvalues);
                case EmailTemplateType.Delete_Reseller_Template:
                    return CreateValuesTable(delete_reseller_vars, delete_reseller_values);
                case EmailTemplateType.Delete_Organization_Template:
                    return CreateValuesTable(delete_org_vars, delete_org_values);
                case EmailTemplateType.Add_User_Template:
                    return CreateValuesTable(orgvariables, orgvalues);
                case EmailTemplateType.Delete_User_Template:
                    return CreateValuesTable(delete_user_vars, delete_user_values);
                case EmailTemplateType.Password_Communication_Template:
                    return CreateValuesTable(pwd_comm_vars, pwd_comm_values);
                case EmailTemplateType.Password_Retrieval_Threshold_Template:
                    return CreateValuesTable(pwd_threshold_vars, pwd_threshold_values);
				case EmailTemplateType.Site_Password_Communication_Template:
					return CreateValuesTable(site_pwd_comm_vars, site_pwd_comm_values);
				case EmailTemplateType.Site_Password_Retrieval_Threshold_Template:
					return CreateValuesTable(site_pwd_threshold_vars, site_pwd_threshold_values);
    			default:
                    return new Table();
            }
        }

        /// <summary>
        /// Builds a full-width table with a one-cell title row, followed by one two-cell row per
        /// variable: the name cell at 20% width and the description cell taking the rest.
        /// </summary>
        private Table CreateValuesTable(string[] variables, string[] values) {
            // Each call creates a new Table, so the caller owns it and can add it to the page's
            // controls.
            Table t = new Table();
            t.CssClass = "fliplist";
            t.Width = Unit.Percentage(100);
            t.BorderWidth = Unit.Pixel(1);
            t.CellPadding = 3;
            t.CellSpacing = 0;

            // The title row carries a single cell, so it fills only the first column of the
            // two-column rows below.
            TableRow tr = new TableRow();
            tr.BorderStyle = System.Web.UI.WebControls.BorderStyle.None;
            t.Rows.Add(tr);
            TableCell tc = new TableCell();
            tc.CssClass = "title";
            tc.Text = _("MSGID_797");
            tr.Cells.Add(tc);

            for (int n = 0; n < variables.Length; n++) {
                tr = new TableRow();
                // Rows alternate styles from the first variable: index 0 gets the -a divider, 1
                // the -b, and 2 the -a again.
                if (n%2 == 0) {
                    tr.CssClass = "tableContent-rowDivider-a";
                } else {
                    tr.CssClass = "tableContent-rowDivider-b";
                }
                t.Rows.Add(tr);

                tc = new TableCell();
                tc.Text = variables[n];
                tc.Width = Unit.Percentage(20);
                tr.Cells.Add(tc);

                tc = new TableCell();
                // Throws IndexOutOfRangeException if values is shorter than variables.
                tc.Text = values[n];
                tr.Cells.Add(tc);
            }
            return t;
        }
	}
}
