/*
 * A follow toggle that shows and changes whether the current user follows a wiki page. IsOn reads
 * the follow state through DoesUserFollowPage once and caches it. Setting IsOn calls FollowPage or
 * UnfollowPage and then updates that cache. The page comes from DataSource or, if none was
 * assigned, from the current request. The control hides itself for anonymous users and when there
 * is no page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Controls;
using CommunityServer.Wikis.Components;
using CommunityServer.Components;
using Valbeto.Components;

namespace CommunityServer.Wikis.Controls
{
	public class PageSubscriptionToggleButton : PreTemplatedToggleButtonBase
	{
    private bool _isOn;
    /// <summary>
    /// Keeps IsOn from querying the follow state more than once per control instance. With no page
    /// it stays false, and IsOn then returns the default false.
    /// </summary>
    private bool _isOnLoaded = false;
    private Components.Page _page = null;

     protected override void BindDefaultOffContent(Control control, IDataItemContainer dataItemContainer)
      {
        control.Controls.Add(new LiteralControl(ResourceManager.GetString("No")));
        return;
      }

    public override void BindDefaultOnContent(Control control, IDataItemContainer dataItemContainer)
    {
      control.Controls.Add(new LiteralControl(ResourceManager.GetString("Yes")));
    }

    public override void BindDefaultProcessingContent(Control control, IDataItemContainer dataItemContainer)
    {
        control.Controls.Add(new LiteralControl("..."));
    }

    protected override bool IsOn
    {
        get 
        { 

      Components.Page p = this.DataSource as Components.Page;

      if ((!_isOnLoaded) && (p != null))
            {
                CSContext csContext = WikiControlUtility.Instance().GetCurrentCSContext(this.Page);
                _isOn = Components.Wikis.DoesUserFollowPage(p, csContext.User);
                _isOnLoaded = true;
            }
            return _isOn;
        }
        set 
        {  
          Components.Page p = this.DataSource as Components.Page;

          if (p != null)
          {
            CSContext csContext = WikiControlUtility.Instance().GetCurrentCSContext(this.Page);
            // Reading IsOn here loads the state first, so assigning an unchanged value makes no
            // follow or unfollow call. Flipping _isOn afterwards keeps the cache in step with the
            // call just made.
            if (IsOn != value)
            {
              if (value == true)
              {
                Components.Wikis.FollowPage(p, csContext.User);
              }
              else
              {
                Components.Wikis.UnfollowPage(p, csContext.User);
              }
              _isOn = !_isOn;
            }
          }
        }
    }

    protected override void OnInit(System.EventArgs e)
    {
      // Enables state changes through callbacks, and is set before base.OnInit runs.
      EnableChangeStateCallback = true;
        base.OnInit(e);
    }

    public override bool Visible
    {
      get
      {
        Components.Page p = this.DataSource as Components.Page;
        
        if (p == null || WikiControlUtility.Instance().GetCurrentCSContext(this.Page).User.IsAnonymous)
        {
          return false;
        }
        else
        {
          return base.Visible;
        }
      }
      set
      {
        base.Visible = value;
      }
    }
    
    public override object DataSource
    {
      get
      {
        if (_page == null)
        {
          _page = WikiControlUtility.Instance().GetCurrentPage(this);
        }
        return _page;
      }
      set
      {
        // Null fails the is test, so assigning null throws. The getter's fallback to the current
        // page applies only while nothing has been assigned.
        if (value is Components.Page)
        {
          _page = value as Components.Page;
        }
        else
        {
          throw new System.InvalidCastException("DataSource must be a valid Page object");
        }
      }
    }
	}
}
