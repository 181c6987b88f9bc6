/*
 * Restricts the tag sub-form's data source to a wiki Page or null. Any other value throws
 * InvalidCastException, while reads pass straight through to the base control.
 */
using System;
using System.Web.UI;

using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PageTagsSubForm : TaggableContentTagsSubForm
	{
    public override object DataSource
    {
      get
      {
        return base.DataSource;
      }
      set
      {
        if (value is Components.Page || value == null)
        {
          base.DataSource = value;
        }
        else
        {
          throw new System.InvalidCastException("DataSource must be a valid Page object");
        }
      }
    }
	}
}
