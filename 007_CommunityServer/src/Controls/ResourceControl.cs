using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.IO;
using CommunityServer.Components;
using CommunityServer.Controls;

namespace CommunityServer.Controls
{
	/// <summary>
	///		Renders a text resource based on the specified resource name and file, optionally, it can also perform string formatting on the resource.
	///		<para>
	///			Text resources are located in the ResourceFile with a key of the ResourceName.  Therefore, if you wanted to display the
	///			"Username:" label in the Log In form control, you would set ResourceName="LoginForm_Username" and ResourceFile="SiteResources"
	///			since "LoginForm_Username" is the key name of the resource in the"SiteResources" file.  You could then use HTML within
	///			the displayed string to add further formatting.
	///		</para>
	///		<para>
	///			When using this control with resources that contain string format tokens (such as ResourceName="Ratings_ImRating", ResourceFile="SiteGlobals"),
	///			in addition to specifying the required ResourceFile and ResourceName attributes, you can also use ParameterTemplates to add inner
	///			content for each numbered token.  For instance, the resource Ratings_ImRating contains the following string:  "{0} rated PostName with {1}".
	///			Therefore, if you wanted to show a rating for a specific post, you would place two Parameter item Templates (Parameter1Template and
	///			Parameter2Template) with Literal strings of the Users name and the Rating.  If Parameter1Template is specified, it will replace
	///			the {0} token in the resource string (Parameter2Template will replace {1} and so on).
	///		</para>
	///		<para>
	///		 Alternatively, you can specify the data via Parameter attributes (Parameter1, Parameter2, etc...)
	///		</para>
	///		<para>
	///			<strong>The simplest way to display a given resource is to not specify any parameter templates and to simply set ResourceName and ResourceFile.</strong>
	///		</para>
	///		<example title="Example" description="The following example demonstrates the use of all the ParameterTemplates to allow flexible display of a rating above a post.  In this specific example, a sitewide resource of Ratings_ImRating is formatted as follows in the resource file:  '{0} rated {1} with voted value {2}'">
	///		  When the following WeblogPost2 form control is embedded in any blog post template node, the <c>&lt;BodyTemplate&gt;</c> will be rendered first (on the row after postBody).<code lang="HTML">
	///			&lt;BodyTemplate&gt;
	///				&lt;cs:ResourceControl runat="server" ID="schrescontrol1" Encoding="None" 
	///				ResourceName="Ratings_ImRating" ResourceFile="SiteGlobals"&gt;
	///					&lt;Parameter1Template&gt;
	///						&lt;cs:UserPanel runat="server" DataSource='&lt;%# CSContext.Current.User %&gt;' /&gt;
	///					&lt;/Parameter1Template&gt;
	///					&lt;Parameter3Template&gt;
	///						&lt;cs:PostPanel runat="server" DataSource='&lt;%# (CommunityServer.Components.Post)Eval("GenericContent") %&gt;' /&gt;
	///					&lt;/Parameter3Template&gt;
	///					&lt;Parameter2Template&gt;
	///						&lt;cs:RatingResultsControl runat="server" Visible="True" ContentId="postBody"&gt;
	///							&lt;DataTemplate&gt;
	///								&lt;cs:SelectedRating runat="server" ID="SelectedRating1" /&gt;
	///							&lt;/DataTemplate&gt;
	///						&lt;/cs:RatingResultsControl&gt;
	///					&lt;/Parameter2Template&gt;
	///				&lt;/cs:ResourceControl&gt;
	///			&lt;/BodyTemplate&gt;
	///		</code>
	///	</example>
	/// </summary>
	public class ResourceControl : WrappedContentBase
	{
		/// <summary>
		/// Gets or sets the name of the resource stored in the resource file to display.
		/// </summary>
		/// <value>The name of the resource to display.</value>
		[
			Category("Appearance"),
			Bindable(true),
			DefaultValue(""),
			Description("Gets or sets the name of the resource to display.")
		]
		public virtual string ResourceName
		{
			get
			{
				object resourceName = ViewState["ResourceName"];
				if ( resourceName != null )
					return (string)resourceName;
				return "";
			}
			set
			{
				ViewState["ResourceName"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the resource file.
		/// </summary>
		/// <value>The name of the resource file.</value>
		[
			Category("Appearance"),
			Bindable(true),
			DefaultValue((string)null),
			Description("Gets or sets the name of the resource file.")
		]
		public virtual string ResourceFile
		{
			get
			{
				object resourceFile = ViewState["ResourceFile"];
				if ( resourceFile != null )
					return (string)resourceFile;
				return "";
			}
			set
			{
				ViewState["ResourceFile"] = value;
			}
		}

		/// <summary>
		/// The XSS filtering encoding to use when outputting the resource to the page
		/// </summary>
		public virtual ContentEncoding Encoding
		{
			get { return (ContentEncoding)(ViewState["Encoding"] ?? ContentEncoding.None); }
			set { ViewState["Encoding"] = value; }
		}

		#region Properties

		public string Parameter1
		{
			get { return (string)ViewState["Parameter1"] ?? string.Empty; }
			set { ViewState["Parameter1"] = value; }
		}

		public string Parameter2
		{
			get { return (string)ViewState["Parameter2"] ?? string.Empty; }
			set { ViewState["Parameter2"] = value; }
		}

		public string Parameter3
		{
			get { return (string)ViewState["Parameter3"] ?? string.Empty; }
			set { ViewState["Parameter3"] = value; }
		}

		public string Parameter4
		{
			get { return (string)ViewState["Parameter4"] ?? string.Empty; }
			set { ViewState["Parameter4"] = value; }
		}

		public string Parameter5
		{
			get { return (string)ViewState["Parameter5"] ?? string.Empty; }
			set { ViewState["Parameter5"] = value; }
		}

		public string Parameter6
		{
			get { return (string)ViewState["Parameter6"] ?? string.Empty; }
			set { ViewState["Parameter6"] = value; }
		}

		public string Parameter7
		{
			get { return (string)ViewState["Parameter7"] ?? string.Empty; }
			set { ViewState["Parameter7"] = value; }
		}

		public string Parameter8
		{
			get { return (string)ViewState["Parameter8"] ?? string.Empty; }
			set { ViewState["Parameter8"] = value; }
		}

		public string Parameter9
		{
			get { return (string)ViewState["Parameter9"] ?? string.Empty; }
			set { ViewState["Parameter9"] = value; }
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter1Template
		{
			get
			{
				return _parameterTemplates[1] as ITemplate;
			}
			set
			{
				_parameterTemplates[1] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter2Template
		{
			get
			{
				return _parameterTemplates[2] as ITemplate;
			}
			set
			{
				_parameterTemplates[2] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter3Template
		{
			get
			{
				return _parameterTemplates[3] as ITemplate;
			}
			set
			{
				_parameterTemplates[3] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter4Template
		{
			get
			{
				return _parameterTemplates[4] as ITemplate;
			}
			set
			{
				_parameterTemplates[4] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter5Template
		{
			get
			{
				return _parameterTemplates[5] as ITemplate;
			}
			set
			{
				_parameterTemplates[5] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter6Template
		{
			get
			{
				return _parameterTemplates[6] as ITemplate;
			}
			set
			{
				_parameterTemplates[6] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter7Template
		{
			get
			{
				return _parameterTemplates[7] as ITemplate;
			}
			set
			{
				_parameterTemplates[7] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter8Template
		{
			get
			{
				return _parameterTemplates[8] as ITemplate;
			}
			set
			{
				_parameterTemplates[8] = value;
			}
		}

		[PersistenceMode(System.Web.UI.PersistenceMode.InnerProperty)]
		[DefaultValue(null)]
		[Browsable(false)]
		public virtual ITemplate Parameter9Template
		{
			get
			{
				return _parameterTemplates[9] as ITemplate;
			}
			set
			{
				_parameterTemplates[9] = value;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// Renders the resource string to the page (formatting the string with parameters if required)
		/// </summary>
		/// <param name="control">The control the output is stored in</param>
		protected override void BindDefaultContent(Control control, IDataItemContainer dataItemContainer)
		{
			// The raw resource text is used as the format string, so any literal braces in it must
			// be doubled once parameters are present.
			string resourceOutput = ResourceManager.GetString(ResourceName, ResourceFile);

			// Render any templates containing formatting parameters
			foreach (Control parameterTemplateWrapper in _parameterTemplateWrappers.Values)
			{
				// Wrappers are made visible only for the duration of this method so they can be
				// rendered into strings below; they are hidden again afterwards.
				parameterTemplateWrapper.Visible = true;
			}

			// Do string formatting if required
			if (HasFormattingParameters())
			{
				// A template takes precedence over the matching attribute; Parameter1 or
				// Parameter1Template fills {0}, Parameter2 fills {1}, and so on up to {8}. With
				// "{0} rated {1}", Parameter1="Ann" and Parameter2="5", the result is "Ann rated
				// 5".
				resourceOutput = String.Format(
					resourceOutput,
					GetParameterTemplateValue(1) ?? Parameter1,
					GetParameterTemplateValue(2) ?? Parameter2,
					GetParameterTemplateValue(3) ?? Parameter3,
					GetParameterTemplateValue(4) ?? Parameter4,
					GetParameterTemplateValue(5) ?? Parameter5,
					GetParameterTemplateValue(6) ?? Parameter6,
					GetParameterTemplateValue(7) ?? Parameter7,
					GetParameterTemplateValue(8) ?? Parameter8,
					GetParameterTemplateValue(9) ?? Parameter9
					);
			}

			// Template output is already HTML, so with an encoding other than None the rendered
			// markup of the templates is encoded along with the resource text.
			control.Controls.Add(new LiteralControl(CSControlUtility.Instance().Encode(resourceOutput, Encoding)));

			// Stop templates from being rendered again
			foreach (Control parameterTemplateWrapper in _parameterTemplateWrappers.Values)
			{
				// Without this the wrappers, which are also children of this control, would render
				// a second time outside the formatted string.
				parameterTemplateWrapper.Visible = false;
			}

		}

		/// <summary>
		/// Checks to see if any formatting parameters have been used
		/// </summary>
		/// <returns>Whether or not formatting parameters are available</returns>
		protected virtual bool HasFormattingParameters()
		{
			// A single template or a single non-empty attribute is enough to trigger formatting;
			// without either, the resource text is output as is and its braces are left alone.
			return (_parameterTemplateWrappers.Count > 0
				|| !string.IsNullOrEmpty(Parameter1)
				|| !string.IsNullOrEmpty(Parameter2)
				|| !string.IsNullOrEmpty(Parameter3)
				|| !string.IsNullOrEmpty(Parameter4)
				|| !string.IsNullOrEmpty(Parameter5)
				|| !string.IsNullOrEmpty(Parameter6)
				|| !string.IsNullOrEmpty(Parameter7)
				|| !string.IsNullOrEmpty(Parameter8)
				|| !string.IsNullOrEmpty(Parameter9)
				);
		}

		/// <summary>
		/// Creates the child controls
		/// </summary>
		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			// Template keys run from 1 to 9 to match the Parameter property names, not from 0 like
			// the format tokens.
			for (int counter = 1; counter <= 9; counter++)
			{

				ITemplate template = _parameterTemplates[counter] as ITemplate;
				if (template != null)
				{
					Control parameterWrapper = _parameterTemplateWrappers[counter] as Control;
					// An existing wrapper is reused and cleared so that recreating the child
					// controls does not stack a second copy of the template content.
					if (parameterWrapper == null)
					{
						parameterWrapper = new Control();
						_parameterTemplateWrappers[counter] = parameterWrapper;
					}
					else
					{
						parameterWrapper.Controls.Clear();
					}
					// The wrapper must sit in the control tree before the template is instantiated
					// into it so that the template's controls take part in the page lifecycle.
					Controls.Add(parameterWrapper);

					template.InstantiateIn(parameterWrapper);
				}
			}
		}

		/// <summary>
		/// Gets rendered value of the template
		/// </summary>
		/// <param name="index">The number of the parameter template</param>
		/// <returns>The rendered template, or null if there is no template for the index</returns>
		protected virtual string GetParameterTemplateValue(int index)
		{
			// use the index values to get the templates from the hashtable
			Control parameterTemplateWrapper = _parameterTemplateWrappers[index] as Control;

			// if there is a template present:
			if ( parameterTemplateWrapper != null )
			{
				// The template is data bound and rendered into a string, and the result is trimmed
				// so that the whitespace in the markup around it does not appear inside the
				// formatted text.
				StringWriter outputWriter = new StringWriter();
				HtmlTextWriter writer = new HtmlTextWriter(outputWriter);

				// Bind/render the template
				parameterTemplateWrapper.DataBind();
				parameterTemplateWrapper.RenderControl(writer);
				writer.Flush();
				// Return the rendered template as a string
				return outputWriter.ToString().Trim();
			}

			// A null result lets the caller fall back to the matching ParameterN attribute.
			return null;
		}

		#endregion

		#region Inner Collections
		/// <summary>
		/// Used to store the inner parameter template wrappers containing the Controls
		///	generated by parameter templates.  Used to add literal string parameters.
		/// </summary>
		private Hashtable _parameterTemplateWrappers = new Hashtable(9);
		/// <summary>
		/// Used to store the parameter Item Templates
		/// </summary>
		private Hashtable _parameterTemplates = new Hashtable(9);
		#endregion

	}

}
