/*
 * A web part zone that adds, for authenticated requests only, an add button and a custom edit
 * verb. Its header renders an 'Add To This Zone' button that opens a client-side catalog dialog,
 * passing it a postback reference to this zone. RaisePostBackEvent then treats arguments beginning
 * with 'catalog:' as a type name, creates that web part and appends it to the zone. OnCreateVerbs
 * replaces the framework's Edit verb with its own, whose handler switches the page into edit
 * display mode for the clicked part.
 */
namespace TelleMex.SingleUserBlog.UI.WebParts
{
    using System;
    using System.Collections.ObjectModel;
    using System.Web;
    using System.Web.Compilation;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls.WebParts;

    public class SUBWebPartZone : WebPartZone
    {
        public SUBWebPartZone()
            : base()
        {
        }

        /// <summary>
        /// Returning true makes the framework call RenderHeader for this zone.
        /// </summary>
        protected override bool HasHeader
        {
            get { return true; }
        }

        protected override void RenderHeader(System.Web.UI.HtmlTextWriter writer)
        {
            HttpContext context = HttpContext.Current;
            if (context.Request.IsAuthenticated)
            {
                HtmlInputButton button = new HtmlInputButton();
                button.ID = "mybutton1";
                button.Value = "Add To This Zone";

                System.Web.UI.ClientScriptManager cm = Page.ClientScript;
                // The postback argument starts with 'catalog:' so that RaisePostBackEvent takes
                // the custom branch. When it posts back, the text after the last ':' must be the
                // web part type name.
                string postbackEvent = cm.GetPostBackEventReference(this, "catalog:[[WEBPART]]");

                button.Attributes.Add("onclick", String.Format(@"ShowCatalogDialog(""WebPartZone1"", ""{0}"")", postbackEvent));

                button.RenderControl(writer);
                writer.WriteBreak();
            }
        }

        protected override void OnCreateVerbs(WebPartVerbsEventArgs e)
        {
            // used to create verbs that are placed in the verbs menu of each web part (like Edit or Delete)
            base.OnCreateVerbs(e);
            // Hides the built-in Edit verb. e.Verbs is then replaced with only the custom verb, or
            // with an empty collection for anonymous requests.
            this.EditVerb.Visible = false;

            Collection<WebPartVerb> verbs = new Collection<WebPartVerb>();
            HttpContext context = HttpContext.Current;
            if (context.Request.IsAuthenticated)
            {
                // create an Edit verb for authenticated users
                WebPartVerb vb = new WebPartVerb("editVerb", HandleEditClick);
                verbs.Add(vb);
                if (WebPartManager.Personalization.Scope == PersonalizationScope.Shared)
                {
                    vb.Text = "Edit Shared Web Part";
                }
                else
                {
                    vb.Text = "Edit Web Part";
                }
            }

            e.Verbs = new WebPartVerbCollection(verbs);
        }

        protected override void RaisePostBackEvent(string eventArgument)
        {
            WebPartManager manager = WebPartManager.GetCurrentWebPartManager(Page);
            if (eventArgument.StartsWith("catalog:"))
            {
                try
                {
                    // this is how we instantiate UI-only widgets and insert them into the zone
                    string[] tokens = eventArgument.Split(new Char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    // For example, 'catalog:MyParts.Clock' splits into 'catalog' and
                    // 'MyParts.Clock'. The last token is resolved case-insensitively, and an
                    // unknown type throws, which ends up in the catch below.
                    Type t = BuildManager.GetType(tokens[tokens.Length - 1], true, true);
                    if (!typeof(WebPart).IsAssignableFrom(t))
                    {
                        throw new InvalidCastException(String.Format("Type '{0}' is not a web part.", t.FullName));
                    }
                    WebPart part = (WebPart)Activator.CreateInstance(t);
                    // Inserting at WebParts.Count puts the new part after all existing ones.
                    manager.AddWebPart(part, this, this.WebParts.Count);
                }
                catch (Exception e)
                {
                    System.Console.WriteLine(e.Message);
                }
            }
            else
            {
                // otherwise, defer to the default action by the framework
                base.RaisePostBackEvent(eventArgument);
            }
        }

        private void HandleEditClick(object sender, WebPartEventArgs e)
        {
            WebPartManager.DisplayMode = WebPartManager.EditDisplayMode;

            WebPart wp = e.WebPart;
            // BeginWebPartEditing is skipped when the clicked part is already the selected one.
            if (wp != null && wp != WebPartManager.SelectedWebPart)
                WebPartManager.BeginWebPartEditing(wp);
        }
    }
}
