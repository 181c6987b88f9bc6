/*
 * Serves a Power Tool type's image as the raw response body. Images are cached per type ID in a
 * process-wide static store, so the backend is asked only once for each type that has an image.
 */
using System;
using System.Web.UI;
using Minonex.WVH;

namespace Minonex.Services.PowerTools.Frontend.OrgAdmin
{
	public class PowerToolImagePage : PowerToolsOrgAdminPage
	{
		protected PowerToolTypeKey _pttypekey;

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Without a typeid, or when the backend has no image, nothing is written beyond the
			// page's normal output.
			if (_pttypekey != null)
			{
				PowerToolImage image = PowerToolImageStore.GetImage(VSCBackend, _pttypekey);
				if (image != null)
				{
					Response.Clear();
					Response.ContentType = image.MimeType;
					Response.OutputStream.Write(image.Data, 0, image.Data.Length);
				}
			}
		}
		
		protected override void ReadQueryString()
		{
			if (Request["typeid"] != null)
			{
				int typeid = int.Parse(Request["typeid"]);
				_pttypekey = new PowerToolTypeKey(typeid);
			}
			base.ReadQueryString ();
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
			this.Load += new EventHandler(this.Page_Load);
		}

	}

	class PowerToolImageStore
	{
		private static System.Collections.IDictionary _Images = new System.Collections.Hashtable();

		public static PowerToolImage GetImage(PowerToolsVSCBackend backend, PowerToolTypeKey key)
		{
			// The lock lets concurrent requests share the static table, and only one of them
			// fetches a given image.
			lock(typeof(PowerToolImageStore))
			{
				PowerToolImage image = _Images[key.ID] as PowerToolImage;

				if (image != null)
					return image;

				image = backend.GetPowerToolImage(key);

				// Null results are not cached, so a missing image is requested from the backend
				// again on each call.
				if (image == null)
					return null;

				_Images[key.ID] = image;

				return image;
			}
		}
	}
}
