/*
 * Variant of the branding upload form whose rows take GIF logo images instead of style sheets. The
 * upload checks, the byte collection and the status message all come from BrandingForm.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Minonex.CP.Lib;
using Minonex.Lib;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.DataBase;
using Minonex.WVH;

using Connection = Minonex.CP.ConnectionManager;

namespace Minonex.CP.ispadmin.branding
{
	public class UploadLogoForm : BrandingForm
	{
		public UploadLogoForm(bool EnableSubResellers) : base(EnableSubResellers)
		{
		}

		/// <summary>
		/// Overrides OnInit without calling the base version, so only these logo rows are built.
		/// The reseller row appears only for ISP pages, or Operations pages with sub-resellers,
		/// which gives nFileRows 2 or 3.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			int i = 0;
			vectors = new ArrayList(4);
			Rows.Add(new SubtitleRow(_("MSGID_834")));

			if (Globals.IsISP || (Globals.IsOperations && EnableSubResellers))
			{
				RInputFileRow[i] = new InputFileRow("resellerlogofile", _("MSGID_333"), "Branding/ResellerLogoFile", new string[] {".gif"});
				Rows.Add((FormTableRow)RInputFileRow[i++]);
			}

			RInputFileRow[i] = new InputFileRow("sitelogofile", _("MSGID_679"), "Branding/OrganizationLogoFile", new string[] {".gif"});
			Rows.Add(RInputFileRow[i++]);

			RInputFileRow[i] = new InputFileRow("userlogofile", _("MSGID_705"), "Branding/UserLogoFile", new string[] {".gif"});
			Rows.Add(RInputFileRow[i++]);

			nFileRows = i;
		}
	}
}
