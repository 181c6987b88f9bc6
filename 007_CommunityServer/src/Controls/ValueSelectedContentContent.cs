/*
 * Base class for the option controls of a ValueSelectedContent. Before rendering, it walks up the
 * parent chain and throws InvalidOperationException unless some ancestor, at any depth, is a
 * ValueSelectedContent. An option placed anywhere else therefore fails the page instead of
 * rendering on its own.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using CommunityServer.Components;

namespace CommunityServer.Controls
{
    /// <summary>
    /// Base class for value options
    /// </summary>
    public abstract class ValueSelectedContentContent : Control
    {
        protected override void OnPreRender(EventArgs e)
        {
            bool inValidContainer = false;
            for (Control parent = Parent; parent != null; parent = parent.Parent)
            {
                if (parent is ValueSelectedContent)
                {
                    inValidContainer = true;
                    break;
                }
            }

            if (!inValidContainer)
                throw new InvalidOperationException(this.GetType().Name + " controls can only be defined within a ValueSelectedContent control");

            base.OnPreRender(e);
        }
    }
}
