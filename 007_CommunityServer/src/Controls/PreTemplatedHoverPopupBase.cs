/*
 * Hover popup base whose activator and popup content can be given as templates in page markup.
 * When a template is not set, a default template is built around the subclass's bind and create
 * methods.
 */
#region Using Directives

using System.ComponentModel;
using CommunityServer.Components;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;

#endregion

namespace CommunityServer.Controls
{
	public abstract class PreTemplatedHoverPopupBase : HoverPopupBase
	{
		private ITemplate _popupActivatorTemplate;
		private ITemplate _popupContentTemplate;

		#region Templates

		/// <summary>
		/// InnerProperty lets the template be written as a child element of the control in markup.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null), Browsable(false)]
		public virtual ITemplate PopupActivatorTemplate
		{
			get { return _popupActivatorTemplate; }
			set { _popupActivatorTemplate = value; }
		}

		[PersistenceMode(PersistenceMode.InnerProperty), DefaultValue(null), Browsable(false)]
		public virtual ITemplate PopupContentTemplate
		{
			get { return _popupContentTemplate; }
			set { _popupContentTemplate = value; }
		}

		/// <summary>
		/// Falls back to the default template when none is set in markup.
		/// </summary>
		protected override ITemplate GetHoverPopupActivatorTemplate()
		{
			if (PopupActivatorTemplate == null)
				return DefaultPopupActivatorTemplate;

			return PopupActivatorTemplate;
		}

		protected override ITemplate GetHoverPopupContentTemplate()
		{
			if (PopupContentTemplate == null)
				return DefaultPopupContentTemplate;

			return PopupContentTemplate;
		}

		/// <summary>
		/// Every read builds a new template object around the subclass's bind and create methods.
		/// </summary>
		protected virtual ITemplate DefaultPopupActivatorTemplate
		{
			get
			{
				return new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultPopupActivator), new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultPopupActivatorControls));
			}
		}

		protected virtual ITemplate DefaultPopupContentTemplate
		{
			get
			{
				return new SingleBoundItemTemplate(new SingleBoundItemTemplate.DataBinder(BindDefaultPopupContent), new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultPopupContentControls));
			}
		}
		#endregion

	}
}
