/*
 * Single-field form for the site data partition name. LoadData pushes a value into the form and
 * GetData reads the edited value back, both under the key sitedatapath that OnInit gives the text
 * row.
 */
using System;
using System.Web;
using System.Collections;
using Minonex.Lib.UI;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.Validator;
using Minonex.WVH;

namespace Minonex.CP.ispadmin.appliance
{
/// <summary>
/// Form for editing the site data partition name.
/// </summary>
    public class EditSiteDataPathForm : FormTable
    {
        protected override void OnInit(EventArgs e)
	{
		TextBoxRow sitedatapathrow = new TextBoxRow("sitedatapath", _("SiteData Partition Name"));
		
		Rows.Add(sitedatapathrow);

	}

	public void LoadData(string sitedatapath)
	{
		Hashtable nameServerProperties = new Hashtable();

		nameServerProperties.Add("sitedatapath", sitedatapath);
		SetFormProperties(nameServerProperties);
	}

	public Hashtable GetData()
	{
		Hashtable props = new Hashtable();
		Hashtable sitedata = (Hashtable) GetFormProperties();
		// Copies only that one key, so the returned table never carries other form properties.
		props["sitedatapath"] = sitedata["sitedatapath"];
		return props;
	}
    }
}
