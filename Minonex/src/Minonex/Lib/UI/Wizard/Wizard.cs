using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.Wizard
{
	/// <summary>What a wizard does with its data: make a new object, or change a stored one.</summary>
	public enum WizardMode
	{
		Insert, Update,
		Add = Insert, Edit = Update
	}

	/// <summary>The buttons a wizard page shows.</summary>
	[Flags]
	public enum WizardNavigation
	{
		None = 0,
		Previous = 1,
		Next = 2,
		/// <summary>Goes on through the following pages (keeping their defaults) to the last one.</summary>
		Summary = 4,
		Done = 8,
		Cancel = 16,
		/// <summary>The page's title stands where the Previous button would be (a first page).</summary>
		PreviewTitle = 32,
		Back = Previous
	}

	/// <summary>
	/// A form spread over pages. The wizard keeps its data (Data: one table, filled with DoSetDefaults at
	/// the start, each page saving its part) and the stack of pages shown in the session, between the
	/// requests of one run. Each page names the page after it (NextPage); Done raises Submit and goes to
	/// DoneUrl, Cancel drops the data and goes to CancelUrl.
	/// </summary>
	public abstract class Wizard : WebControl, INamingContainer
	{
		private const string StateKeyField = "__wizardkey";
		private const string PagesKey = "__pages";

		public string Title;
		public string CancelUrl;
		public string DoneUrl;
		public event EventHandler Submit;

		private WizardMode mode;
		private Type firstPageType;
		private IDictionary data;
		private WizardPage currentPage;
		private string stateKey;

		protected Wizard() : this(WizardMode.Insert) { }

		protected Wizard(WizardMode mode) : base(HtmlTextWriterTag.Div)
		{
			this.mode = mode;
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public WizardMode Mode
		{
			get { return mode; }
		}

		public Type FirstPageType
		{
			get { return firstPageType; }
			set { firstPageType = value; }
		}

		/// <summary>The wizard's data: what DoSetDefaults put in and what the pages saved.</summary>
		public IDictionary Data
		{
			get
			{
				if (data == null)
					LoadState();
				return data;
			}
		}

		public object this[string key]
		{
			get { return Data[key]; }
			set { Data[key] = value; }
		}

		/// <summary>The number of the page shown (1 for the first page).</summary>
		public int CurrentPageNumber
		{
			get { return Pages.Count; }
		}

		private ArrayList Pages
		{
			get { return (ArrayList)Data[PagesKey]; }
		}

		/// <summary>Puts the start values of a new run into the wizard's data.</summary>
		protected virtual void DoSetDefaults(IDictionary defaultValues) { }

		/// <summary>The session key of this run: posted back in a hidden field, new on a first showing.</summary>
		private void LoadState()
		{
			System.Web.HttpContext context = System.Web.HttpContext.Current;
			string posted = context.Request.Form[StateKeyField];
			if (posted != null)
				data = context.Session[posted] as IDictionary;
			if (data == null)
			{
				stateKey = "wizard:" + Guid.NewGuid().ToString();
				data = new Hashtable();
				data[PagesKey] = new ArrayList();
				DoSetDefaults(data);
				context.Session[stateKey] = data;
				Pages.Add(firstPageType);
			}
			else
				stateKey = posted;
		}

		private WizardPage CreatePage(Type type)
		{
			return (WizardPage)Activator.CreateInstance(type, new object[] { this });
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			Type type = (Type)Pages[Pages.Count - 1];
			currentPage = CreatePage(type);
			currentPage.ID = "page" + Pages.Count;
			if (Title != null)
				Controls.Add(new LiteralControl("<div class=\"wizard-title\">" + HtmlUtil.Encode(Title) + "</div>"));
			Controls.Add(new LiteralControl("<div class=\"wizard-page-title\">" + HtmlUtil.Encode(currentPage.Title)
				+ "</div><div class=\"wizard-page-description\">" + HtmlUtil.Encode(currentPage.Description) + "</div>"));
			Controls.Add(currentPage);
			currentPage.Load_Data(Data);
			Controls.Add(new LiteralControl("<input type=\"hidden\" name=\"" + StateKeyField + "\" value=\"" + HtmlUtil.Encode(stateKey) + "\" />"));
			Panel buttons = new Panel();
			buttons.CssClass = "wizard-buttons";
			WizardNavigation nav = currentPage.Navigation;
			if ((nav & WizardNavigation.Previous) != 0 && Pages.Count > 1)
				AddButton(buttons, "previous", "< Previous", false);
			if ((nav & WizardNavigation.Next) != 0)
				AddButton(buttons, "next", "Next >", true);
			if ((nav & WizardNavigation.Summary) != 0)
				AddButton(buttons, "summary", "Summary", true);
			if ((nav & WizardNavigation.Done) != 0)
				AddButton(buttons, "done", "Done", true);
			AddButton(buttons, "cancel", "Cancel", false);
			Controls.Add(buttons);
		}

		private void AddButton(Panel panel, string command, string text, bool validates)
		{
			Button button = new Button();
			button.ID = command;
			button.Text = text;
			button.CommandName = command;
			button.CausesValidation = validates;
			button.Command += new CommandEventHandler(Button_Command);
			panel.Controls.Add(button);
		}

		private void Button_Command(object sender, CommandEventArgs e)
		{
			System.Web.HttpContext context = System.Web.HttpContext.Current;
			switch (e.CommandName)
			{
				case "cancel":
					context.Session.Remove(stateKey);
					if (CancelUrl != null)
						context.Response.Redirect(CancelUrl, true);
					return;
				case "previous":
					currentPage.Save_Data(Data);
					Pages.RemoveAt(Pages.Count - 1);
					break;
				case "next":
					if (!Page.IsValid)
						return;
					currentPage.Save_Data(Data);
					Type next = currentPage.NextPage;
					// A page with no page after it is the last one: going on from it finishes the wizard.
					if (next == null)
						goto case "done";
					Pages.Add(next);
					break;
				case "summary":
					if (!Page.IsValid)
						return;
					currentPage.Save_Data(Data);
					WizardPage page = currentPage;
					// Each following page keeps what it holds (its defaults on a first visit) on the way.
					while ((page.Navigation & (WizardNavigation.Next | WizardNavigation.Summary)) != 0 && page.NextPage != null)
					{
						Pages.Add(page.NextPage);
						page = CreatePage((Type)Pages[Pages.Count - 1]);
						page.Load_Data(Data);
						page.Save_Data(Data);
					}
					break;
				case "done":
					if (!Page.IsValid)
						return;
					currentPage.Save_Data(Data);
					if (Submit != null)
						Submit(this, EventArgs.Empty);
					context.Session.Remove(stateKey);
					if (DoneUrl != null)
						context.Response.Redirect(DoneUrl, true);
					return;
			}
			ChildControlsCreated = false;
			EnsureChildControls();
		}
	}

	/// <summary>One page of a Wizard: its controls, the part of the wizard's data it loads and saves, the page after it.</summary>
	public abstract class WizardPage : Control, INamingContainer
	{
		public string Title;
		public string Description;
		public WizardNavigation Navigation = WizardNavigation.Previous | WizardNavigation.Next;

		private Wizard wizard;

		protected WizardPage(Wizard wizard)
		{
			this.wizard = wizard;
		}

		public Wizard Wizard
		{
			get { return wizard; }
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>The type of the page after this one (null on the last page).</summary>
		public virtual Type NextPage
		{
			get { return null; }
		}

		/// <summary>Fills the page's controls from the wizard's data.</summary>
		protected virtual void LoadPageData(IDictionary data) { }

		/// <summary>Keeps what the page's controls hold in the wizard's data.</summary>
		protected virtual void SavePageData(IDictionary data) { }

		internal void Load_Data(IDictionary data)
		{
			EnsureChildControls();
			LoadPageData(data);
		}

		internal void Save_Data(IDictionary data)
		{
			EnsureChildControls();
			SavePageData(data);
		}
	}

	/// <summary>A wizard page that is one form; its values are kept in the wizard's data under DataKey.</summary>
	public abstract class SingleFormTableWizardPage : WizardPage
	{
		private string dataKey;
		private FormTable.FormTable form;

		protected SingleFormTableWizardPage(Wizard wizard, string dataKey) : base(wizard)
		{
			this.dataKey = dataKey;
		}

		public string DataKey
		{
			get { return dataKey; }
		}

		public FormTable.FormTable Form
		{
			get
			{
				EnsureChildControls();
				return form;
			}
		}

		/// <summary>Adds the page's rows to the form.</summary>
		protected abstract void PrepareForm(FormTable.FormTable Form);

		/// <summary>The form's values on a first visit.</summary>
		protected virtual void SetDefaultPageData(IDictionary data) { }

		protected override void CreateChildControls()
		{
			Controls.Clear();
			form = new FormTable.FormTable();
			form.ID = "form";
			form.HasButtons = false;
			PrepareForm(form);
			Controls.Add(form);
		}

		protected override void LoadPageData(IDictionary data)
		{
			IDictionary values = data[DataKey] as IDictionary;
			if (values == null)
			{
				values = new Hashtable();
				SetDefaultPageData(values);
				data[DataKey] = values;
			}
			Form.SetFormProperties(values);
		}

		protected override void SavePageData(IDictionary data)
		{
			IDictionary values = data[DataKey] as IDictionary;
			if (values == null)
				data[DataKey] = values = new Hashtable();
			foreach (DictionaryEntry entry in Form.GetFormProperties())
				values[entry.Key] = entry.Value;
		}
	}
}
