/*
 * Marked obsolete; it inherits all behavior from GoToCurrentContentContainerAction and adds
 * nothing.
 */
using System;
using System.ComponentModel.Design;
using CommunityServer.Components;
using System.Web.UI;

namespace CommunityServer.Controls
{
	[Obsolete("Use GoToCurrentContentContainerAction Instead")]
	public class GoToCurrentSectionAction : GoToCurrentContentContainerAction
    {
	}
}
