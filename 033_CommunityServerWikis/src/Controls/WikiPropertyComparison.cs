/*
 * Binds the property-comparison base to a Wiki. The getter falls back to the current wiki from the
 * page context and caches it. The setter accepts only a Wiki and throws InvalidCastException for
 * anything else, including null.
 */
using System;

using CommunityServer.Controls;
using CommunityServer.Wikis.Components;

namespace CommunityServer.Wikis.Controls
{
	public class WikiPropertyComparison : PropertyComparisonBase
	{
    private Wiki _dataSource;

    public override object DataSource
    {
      get
      {
        if (this._dataSource == null)
        {
          this._dataSource = WikiControlUtility.Instance().GetCurrentWiki(this);
        }
        return this._dataSource;
      }
      set
      {
        if (value is Wiki)
        {
          this._dataSource = (Wiki) value;
        }
        else
        {
          throw new System.InvalidCastException("DataSource must be a valid Wiki object");
        }
      }
    }
	}
}
