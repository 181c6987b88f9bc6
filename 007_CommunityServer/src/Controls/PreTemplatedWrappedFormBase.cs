using CommunityServer;
using CommunityServer.Controls;
using System.Web.UI;

namespace CommunityServer.Controls
{
	/// <summary>
	/// Abstract Base Class for creating Templated controls with the
	/// supplied form control added by default.  If the Control
	/// needs a default, complex form to accompany it, or requires
	/// the concept of wizard steps, then it should inherit from this class,
	/// saving it the PUITA of creating the default control.  This
	/// also protects the consumers of the control in case there is a Template
	/// issue, and the default form is displayed.
	/// </summary>
	public abstract class PreTemplatedWrappedFormBase : WrappedFormBase
	{
		/// <summary>
		/// Gets the form template.
		/// </summary>
		/// <returns>The form template to use.</returns>
		protected override ITemplate GetFormTemplate() 
		{
			// Falls back to the built-in layout when no template is supplied, so the form still
			// renders.
			if(this.FormTemplate == null) {
				return this.DefaultFormTemplate;
			}
			return this.FormTemplate;
		}

		protected abstract void CreateDefaultForm(Control control);

		protected virtual ITemplate DefaultFormTemplate
		{
			get
			{
				// A new template is built on each read, binding through BindDefaultForm and
				// creating controls through CreateDefaultForm.
				return new SingleBoundItemTemplate(
					new SingleBoundItemTemplate.DataBinder(BindDefaultForm),
					new SingleBoundItemTemplate.ChildControlCreator(CreateDefaultForm));
			}
		}

		/// <summary>
		/// Does nothing by default; override it to bind data into the default form.
		/// </summary>
		protected virtual void BindDefaultForm(Control control, IDataItemContainer dataItemContainer)
		{
		}
	}
}
