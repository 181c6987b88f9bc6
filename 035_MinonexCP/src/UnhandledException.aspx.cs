/*
 * Shows a one-time error message taken from the session entry "errorMessage". If there is no such
 * entry, it redirects to Logout.aspx instead. Page_Load builds a two-row table holding a title and
 * the HTML-encoded message. CreateChildControls inserts a stylesheet link into the page head,
 * choosing the file from the CssFileType value that Page_Load stores in _cssfiletype.
 */
using System;
using System. Collections;
using System. ComponentModel;
using System. Data;
using System. Drawing;
using System. Web;
using System. Web. SessionState;
using System. Web. UI;
using System. Web. UI. WebControls;
using System. Web. UI. HtmlControls;
using System. Diagnostics;

using Minonex. CP. Lib;
using Minonex. Lib. UI;

namespace Minonex. CP. login
{
	public class UnhandledException: System.Web.UI.Page
	{
		/// <summary>
		/// Holds the CssFileType request value. Null or "ISPCss" selects the default skin
		/// stylesheet, and any other value is passed to BrandingHelper.
		/// </summary>
		private string _cssfiletype;

		private void Page_Load(object sender, System.EventArgs e)
		{
			Response.Cache.SetCacheability(HttpCacheability.NoCache);
            _cssfiletype = Request["CssFileType"];
			string errorMessage;
			object obj = Context.Session["errorMessage"];
			// The entry is removed after reading, so a refresh finds nothing and goes to logout
			// rather than showing the same error again.
			Context.Session.Remove("errorMessage");

			if (null == obj)
			{
				// then we come here from deep in space, just go to login
				Response.Redirect("Logout.aspx", false);
				return;
			}
			
			// The session value is either an ErrorHandler or a string; any other type makes the
			// string cast throw InvalidCastException.
			if (obj is ErrorHandler)
			{
				ErrorHandler e1 = (ErrorHandler)obj;
				errorMessage = e1.getMessage();
			}
			else
				errorMessage = (string)obj;

			Table t = new Table();
			t.CssClass = "FormTable";

			TableRow tr = new TableRow();
			tr.CssClass = "Title";
			t.Rows.Add(tr);

			TableCell tc = new TableCell();
			tr.Cells.Add(tc);
			tc.CssClass = "Title";

			Label titleLabel = new Label();
			titleLabel.Text =  "Unhandled error";
			tc.Controls.Add(titleLabel);

			Label message = new Label();
			// Encoding makes any markup in the message display as text.
			message.Text = HttpUtility.HtmlEncode(errorMessage);

			tr = new TableRow();
			t.Rows.Add(tr);

			tc = new TableCell();
			tr.Cells.Add(tc);

			tc.Controls.Add(message);			

			Controls.Add(t);
		}
		protected override void CreateChildControls()
		{
			base.CreateChildControls();
			bool stylesheetLinkInjected = false;

			// find the stylesheet tag and insert about here
			foreach (Control c in this.Controls)
			{
				if (c is LiteralControl)
				{
					LiteralControl lc = (LiteralControl)c;
					if (stylesheetLinkInjected == false)
					{
						// The lowercase tag is tried first, then the uppercase one; a mixed-case
						// tag such as "</Head>" matches neither, so no link is added.
						int pos = lc.Text.IndexOf("</head>");
						if (pos == -1)
							pos = lc.Text.IndexOf("</HEAD>");
						if (pos != -1)
						{
							string stylefile;
							if (_cssfiletype == null || _cssfiletype == "ISPCss") 
							{
                                stylefile = Context.Request.ApplicationPath + "/styles/" + Minonex.WVH.Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css";
							}
							else
							{
								
								// Both an exception from BrandingHelper and a null result fall
								// back to the default skin path below.
								try
								{
									string[] args = new string[1];
									stylefile = BrandingHelper.getInstance().GetBrandingFile(args, _cssfiletype);
								}
								catch(Exception)
								{
									stylefile = null;
								}

								if(stylefile == null)
								{
		                            stylefile = Context.Request.ApplicationPath + "/styles/" + Minonex.WVH.Constants.SYSTEMS_DEFAULT_SKIN + "/styles.css";

								}
							}
							String L3String = "<LINK href=\"" + HttpUtility.HtmlAttributeEncode(stylefile) + "\" type=text/css rel=stylesheet>";
							// Inserting at pos places the link immediately before the closing head
							// tag.
							lc.Text = lc.Text.Insert(pos, L3String);
							// Setting the flag means only the first literal containing a head end
							// tag receives the link.
							stylesheetLinkInjected = true;
						}
					}
				}				
			}
		}

		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{	

			this.Load += new System.EventHandler(this.Page_Load);

		}
	}
}
