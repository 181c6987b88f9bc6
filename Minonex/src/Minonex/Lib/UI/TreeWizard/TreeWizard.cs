using System;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI.FormTable;
using Minonex.Lib.UI.I18N;

namespace Minonex.Lib.UI.TreeWizard
{
	/// <summary>
	/// A wizard whose pages stand in a tree (Root): nodes group steps, each step a page or a node, and a
	/// node may name its steps from what the pages before saved. The pages are shown in the tree's order;
	/// each node and page keeps its data in a table under its id in its parent's table, the root's table
	/// (Data) staying in the session between the requests of one run. Done raises Submit and goes to
	/// DoneUrl, Cancel drops the data and goes to CancelUrl.
	/// </summary>
	public abstract class TreeWizard : WebControl, INamingContainer
	{
		private const string StateKeyField = "__treewizardkey";
		private const string PositionKey = "__position";

		public string Title;
		public string CancelUrl;
		public string DoneUrl;
		public event EventHandler Submit;

		private FormTableMode mode;
		private Hashtable data;
		private string stateKey;
		private WizardPage currentPage;

		protected TreeWizard(FormTableMode mode) : base(HtmlTextWriterTag.Div)
		{
			this.mode = mode;
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		public FormTableMode Mode
		{
			get { return mode; }
		}

		/// <summary>The root node of the wizard's pages.</summary>
		protected abstract TreeNode Root();

		/// <summary>Puts the start values of a new run into the wizard's data.</summary>
		protected virtual void DoSetDefaults(IDictionary defaultValues) { }

		/// <summary>The data of the run: one table per node and page, by id.</summary>
		public Hashtable Data
		{
			get
			{
				if (data == null)
					LoadState();
				return data;
			}
		}

		private void LoadState()
		{
			System.Web.HttpContext context = System.Web.HttpContext.Current;
			string posted = context.Request.Form[StateKeyField];
			if (posted != null)
				data = context.Session[posted] as Hashtable;
			if (data == null)
			{
				stateKey = "treewizard:" + Guid.NewGuid().ToString();
				data = new Hashtable();
				data[PositionKey] = 0;
				DoSetDefaults(data);
				context.Session[stateKey] = data;
			}
			else
				stateKey = posted;
		}

		/// <summary>The pages in the order shown, as the tree names them now.</summary>
		private ArrayList PageSteps()
		{
			TreeNode root = Root();
			root.SetWizard(this, Data);
			ArrayList pages = new ArrayList();
			root.CollectPages(pages);
			return pages;
		}

		private int Position
		{
			get { return (int)Data[PositionKey]; }
			set { Data[PositionKey] = value; }
		}

		/// <summary>The number of the page shown (1 for the first page).</summary>
		public int CurrentPageNumber
		{
			get { return Position + 1; }
		}

		protected override void CreateChildControls()
		{
			Controls.Clear();
			ArrayList pages = PageSteps();
			if (Position >= pages.Count)
				Position = pages.Count - 1;
			currentPage = (WizardPage)pages[Position];
			currentPage.ID = "page" + Position;
			if (Title != null)
				Controls.Add(new LiteralControl("<div class=\"wizard-title\">" + HtmlUtil.Encode(Title) + "</div>"));
			Controls.Add(new LiteralControl("<div class=\"wizard-page-title\">" + HtmlUtil.Encode(currentPage.Title)
				+ "</div><div class=\"wizard-page-description\">" + HtmlUtil.Encode(currentPage.Description) + "</div>"));
			Controls.Add(currentPage);
			currentPage.Load_Data();
			Controls.Add(new LiteralControl("<input type=\"hidden\" name=\"" + StateKeyField + "\" value=\"" + HtmlUtil.Encode(stateKey) + "\" />"));
			Panel buttons = new Panel();
			buttons.CssClass = "wizard-buttons";
			if (Position > 0)
				AddButton(buttons, "previous", "< Previous", false);
			if (Position < pages.Count - 1)
				AddButton(buttons, "next", "Next >", true);
			else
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
			if (e.CommandName == "cancel")
			{
				context.Session.Remove(stateKey);
				if (CancelUrl != null)
					context.Response.Redirect(CancelUrl, true);
				return;
			}
			if (e.CommandName != "previous" && !Page.IsValid)
				return;
			currentPage.Save_Data();
			if (e.CommandName == "previous")
				Position = Position - 1;
			else if (e.CommandName == "next")
				Position = Position + 1;
			else if (e.CommandName == "done")
			{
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

	/// <summary>
	/// A node of a TreeWizard: its steps (pages or nodes, AddStep in InitializeBaseSteps) and the table
	/// their data stands in.
	/// </summary>
	public class TreeNode
	{
		private string id;
		private TreeNode parent;
		private Hashtable data;
		private TreeWizard wizard;
		private ArrayList steps = new ArrayList();

		public TreeNode(string id, TreeNode parent, Hashtable data)
		{
			this.id = id;
			this.parent = parent;
			this.data = data;
			if (parent != null)
				wizard = parent.Wizard;
		}

		public string Id
		{
			get { return id; }
		}

		public TreeNode Parent
		{
			get { return parent; }
		}

		/// <summary>The node's data: its steps' tables by id.</summary>
		public Hashtable Data
		{
			get { return data; }
		}

		public TreeWizard Wizard
		{
			get { return wizard; }
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		internal void SetWizard(TreeWizard wizard, Hashtable data)
		{
			this.wizard = wizard;
			this.data = data;
		}

		/// <summary>Names the node's steps (AddStep), in order.</summary>
		protected virtual void InitializeBaseSteps() { }

		/// <summary>Adds a step: a WizardPage or a TreeNode type, built with (id, this node, its data table).</summary>
		protected void AddStep(string id, Type type)
		{
			steps.Add(new object[] { id, type });
		}

		/// <summary>The data table of the step with the id (made on first use).</summary>
		protected Hashtable StepData(string id)
		{
			Hashtable table = data[id] as Hashtable;
			if (table == null)
				data[id] = table = new Hashtable();
			return table;
		}

		internal void CollectPages(ArrayList pages)
		{
			steps.Clear();
			InitializeBaseSteps();
			foreach (object[] step in steps)
			{
				string stepId = (string)step[0];
				Type type = (Type)step[1];
				object made = Activator.CreateInstance(type, new object[] { stepId, this, StepData(stepId) });
				TreeNode node = made as TreeNode;
				if (node != null)
					node.CollectPages(pages);
				else
				{
					WizardPage page = (WizardPage)made;
					page.Initialize(StepData(stepId));
					pages.Add(page);
				}
			}
		}
	}

	/// <summary>A page of a TreeWizard: its controls and the table of its data.</summary>
	public abstract class WizardPage : Control, INamingContainer
	{
		public string Title;
		public string Description;

		private string pageId;
		private TreeNode node;
		private Hashtable data;

		protected WizardPage(string id, TreeNode t, Hashtable data)
		{
			pageId = id;
			node = t;
			this.data = data;
		}

		/// <summary>The page's id in its node.</summary>
		public string PageId
		{
			get { return pageId; }
		}

		public TreeNode TreeNode
		{
			get { return node; }
		}

		public TreeWizard Wizard
		{
			get { return node.Wizard; }
		}

		public string _(string str)
		{
			return GlobalStrings.GetString(str);
		}

		/// <summary>Sets the page up (title, description) from its data table, once it is made.</summary>
		public virtual void Initialize(Hashtable initData) { }

		/// <summary>The page's values on a first visit.</summary>
		public virtual void SetDefaultPageData(IDictionary data) { }

		/// <summary>Fills the page's controls from its data.</summary>
		protected virtual void LoadPageData(IDictionary data) { }

		/// <summary>Keeps what the page's controls hold in its data.</summary>
		protected virtual void SavePageData(IDictionary data) { }

		private const string VisitedKey = "__visited";

		internal void Load_Data()
		{
			EnsureChildControls();
			if (data[VisitedKey] == null)
			{
				SetDefaultPageData(data);
				data[VisitedKey] = true;
			}
			LoadPageData(data);
		}

		internal void Save_Data()
		{
			EnsureChildControls();
			SavePageData(data);
		}
	}

	/// <summary>A TreeWizard page that is one form; its values are the page's data.</summary>
	public abstract class SingleFormTableWizardPage : WizardPage
	{
		private FormTable.FormTable form;

		protected SingleFormTableWizardPage(string id, TreeNode t, Hashtable data) : base(id, t, data) { }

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

		protected override void CreateChildControls()
		{
			Controls.Clear();
			form = new FormTable.FormTable();
			form.ID = "form";
			form.HasButtons = false;
			form.Mode = Wizard == null ? FormTableMode.Edit : Wizard.Mode == FormTableMode.View ? FormTableMode.Edit : Wizard.Mode;
			PrepareForm(form);
			Controls.Add(form);
		}

		protected override void LoadPageData(IDictionary data)
		{
			Form.SetFormProperties(data);
		}

		protected override void SavePageData(IDictionary data)
		{
			foreach (DictionaryEntry entry in Form.GetFormProperties())
				data[entry.Key] = entry.Value;
		}
	}
}
