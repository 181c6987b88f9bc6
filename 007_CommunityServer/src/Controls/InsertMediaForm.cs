/*
 * Drives a form that inserts media into content, either from a typed URL or from an uploaded file,
 * and produces the embed markup for it. AttachChildControls finds the child controls by their
 * configured ids and chooses the path. With a URL box, the select button runs client script that
 * asks for markup through a callback: RaiseCallbackEvent, then GetCallbackResult, then
 * GetRenderHTML. Without one, the button posts back to SelectButton_Click, which saves the file
 * and emits a startup script. Both paths use IsValid and GetEmbedCode, and DataBind hides the file
 * input where uploads cannot be stored.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CommunityServer.Components;
using System.Globalization;

namespace CommunityServer.Controls
{
    public class InsertMediaForm : WrappedFormBase, ICallbackEventHandler
    {
        #region Properties

        /// <summary>
        /// The id of the FILE input element
        /// </summary>
        public string FileHtmlInputFileId
        {
            get
            {
                return (ViewState["FileHtmlInputFileId"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["FileHtmlInputFileId"] = value;
            }
        }

        /// <summary>
        /// The id of the TEXT input element
        /// </summary>
        public virtual string UrlTextBoxId
        {
            get
            {
                return (ViewState["UrlTextBoxId"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["UrlTextBoxId"] = value;
            }
        }

        /// <summary>
        /// Id of an optional text control. When it resolves, SaveUserFile writes an HTML-encoded
        /// exception message into it; when it does not, save errors leave no message.
        /// </summary>
        public string MessageTextId
        {
            get
            {
                return (ViewState["MessageTextId"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["MessageTextId"] = value;
            }
        }

        /// <summary>
        /// The id for the width text box
        /// </summary>
        public virtual string WidthTextBoxId
        {
            get
            {
                return (ViewState["WidthTextBoxId"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["WidthTextBoxId"] = value;
            }
        }

        
        /// <summary>
        /// The id for the height text box
        /// </summary>
        public virtual string HeightTextBoxId
        {
            get
            {
                return (ViewState["HeightTextBoxId"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["HeightTextBoxId"] = value;
            }
        }


        /// <summary>
        /// The id of the button that will select the file or url shown in the TEXT input element.
        /// </summary>
        public virtual string SelectButtonId
        {
            get
            {
                return (ViewState["SelectButtonId"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["SelectButtonId"] = value;
            }
        }

        /// <summary>
        /// The name of the function to execute on the client after the media has been inserted.  Takes one parameter, which will be the embed code to insert. 
        /// </summary>
        public virtual string MediaInsertedClientFunction
        {
            get
            {
                return (ViewState["MediaInsertedClientFunction"] as string) ?? string.Empty;
            }
            set
            {
                ViewState["MediaInsertedClientFunction"] = value;
            }
        }

        /// <summary>
        /// Unknown means "not resolved yet", so the getter repeats resolution on every read until
        /// some source gives a real type.
        /// </summary>
        private CommunityServer.Components.ApplicationType _currentApplicationType = CommunityServer.Components.ApplicationType.Unknown;
        private CommunityServer.Components.ApplicationType CurrentApplicationType
        {
            get
            {
                if (_currentApplicationType == CommunityServer.Components.ApplicationType.Unknown)
                {
                    // Asks the control hierarchy first. Only when that yields Unknown does it read
                    // the AppType query-string value, which is parsed case-insensitively by member
                    // name. A value that names no member makes Enum.Parse throw, and a missing
                    // value leaves Unknown.
                    _currentApplicationType = CSControlUtility.Instance().GetCurrentApplicationType(this);
                    if (_currentApplicationType != CommunityServer.Components.ApplicationType.Unknown)
                        return _currentApplicationType;

                    CommunityServer.Components.CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

                    string appTypeKey = context.QueryString["AppType"];
                    if (!string.IsNullOrEmpty(appTypeKey))
                        _currentApplicationType = (ApplicationType)System.Enum.Parse(typeof(ApplicationType), appTypeKey, true);
                    
                }

                return _currentApplicationType;
            }
        }
      
        #endregion

        #region Child Controls

        /// <summary>
        /// Filled by AttachChildControls. Any of these can be null when its id does not resolve,
        /// except SelectButton, whose absence throws.
        /// </summary>
        HtmlInputFile FileHtmlInputFile;
        System.Web.UI.WebControls.TextBox UrlTextBox;
        System.Web.UI.WebControls.TextBox WidthTextBox;
        System.Web.UI.WebControls.TextBox HeightTextBox;
        IButton SelectButton;
        IText MessageText;

        #endregion

        #region Overridden methods

        protected override void AttachChildControls()
        {
            FileHtmlInputFile = CSControlUtility.Instance().FindControl(this, FileHtmlInputFileId) as HtmlInputFile;
            UrlTextBox = CSControlUtility.Instance().FindControl(this, UrlTextBoxId) as System.Web.UI.WebControls.TextBox;
            WidthTextBox = CSControlUtility.Instance().FindControl(this, WidthTextBoxId) as System.Web.UI.WebControls.TextBox;
            HeightTextBox = CSControlUtility.Instance().FindControl(this, HeightTextBoxId) as System.Web.UI.WebControls.TextBox;
            SelectButton = CSControlUtility.Instance().FindButtonControl(this, SelectButtonId);
            MessageText = CSControlUtility.Instance().FindTextControl(this, MessageTextId);

            // Needs at least one input source and the select button. The URL box takes precedence:
            // when both inputs exist, the button is wired to client script and the server click
            // handler for uploads is never attached.
            if ((UrlTextBox == null && FileHtmlInputFile == null) || SelectButton == null)
                throw new InvalidOperationException("UrlTextBoxId or FileHtmlInputFileId, and SelectButtonId must be valid controls to render an InsertMediaForm");

            // The onclick calls RenderUrl on the client object that OnPreRender registers under
            // ClientID. It then returns false, which stops the postback.
            if (UrlTextBox != null)
                SelectButton.Attributes.Add("onclick", string.Format("window.{0}.RenderUrl(); return false;", ClientID));
            else
                SelectButton.Click += new EventHandler(SelectButton_Click);
        }

        public override void DataBind()
        {
            base.DataBind();

            CommunityServer.Components.CSContext cntx = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

            if ((FileHtmlInputFile != null) && (cntx.User.IsAnonymous))
                FileHtmlInputFile.Visible = false;


            // Looks up the application record for the resolved type. A null record means an upload
            // could only go to per-user file storage, which the checks below rely on, matching the
            // upload rules in IsValid.
            CommunityServer.Components.CSApplicationData appData = CommunityServer.Components.ApplicationSet.Applications[CurrentApplicationType];

            if ((FileHtmlInputFile != null) && (cntx.User.IsAnonymous))
                FileHtmlInputFile.Visible = false;

            //If there is no app record and there is no "user file" storage, hide the file input.
            if ((FileHtmlInputFile != null) && (appData == null) && (!cntx.SiteSettings.EnableUserFileStorage))
                FileHtmlInputFile.Visible = false;

            //If the app record exists and the app does not support file storage and there is no "user file" storage, hide the file input.
            else if (FileHtmlInputFile != null && appData != null && appData.SupportsFileStorage == false && cntx.SiteSettings.EnableUserFileStorage == false)
                FileHtmlInputFile.Visible = false;

            // The size boxes get the application's maximum media width and height only on the
            // first request. On postbacks and callbacks they are left alone, so values the user
            // typed are kept.
            if (!this.Page.IsPostBack && !this.Page.IsCallback)
            {
                if (WidthTextBox != null && appData != null)
                    WidthTextBox.Text = appData.GetMaximumMediaWidth().ToString();

                if (HeightTextBox != null && appData != null)
                    HeightTextBox.Text = appData.GetMaximumMediaHeight().ToString();
            }
        }

       

        #endregion

        #region Public render methods

        /// <summary>
        /// Builds embed markup for the URL path. It returns empty when validation fails or there is
        /// no URL box. The child controls are ensured before the text box is read. The text is
        /// resolved against the current request URL, so a relative entry such as /files/a.mp4
        /// becomes an absolute URL on the same host, and an absolute entry is kept.
        /// </summary>
        public virtual string GetRenderHTML()
        {
            EnsureChildControls();

            if (!IsValid())
                return string.Empty;

            Uri mediaUri = null;

            // Malformed text makes the Uri constructor throw a UriFormatException here.
            if (UrlTextBox != null)
                mediaUri = new Uri(Context.Request.Url, UrlTextBox.Text);

            if (mediaUri == null)
                return string.Empty;

            return GetEmbedCode(mediaUri);
        }

        #endregion

        #region ICallbackEventHandler Members

        /// <summary>
        /// Set by RaiseCallbackEvent and read by GetCallbackResult. ASP.NET calls these two in that
        /// order within a single callback request.
        /// </summary>
        protected string CallbackArgument;

        public string GetCallbackResult()
        {
            if(!string.IsNullOrEmpty(CallbackArgument))
            {
                // Only the exact argument "GetRenderHTML" is recognised. Any other argument, or
                // none, returns an empty string.
                switch(CallbackArgument)
                {
                    case "GetRenderHTML":
                        return this.GetRenderHTML();
                }
            }

            return string.Empty;
        }

        public void RaiseCallbackEvent(string eventArgument)
        {
            this.CallbackArgument = eventArgument;
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Server-side path for file uploads. It validates, saves the posted file, resolves the
        /// saved file's URL against the request URL, and passes the embed markup to client script
        /// in a startup block keyed by ClientID.
        /// </summary>
        void SelectButton_Click(object sender, EventArgs e)
        {
            if(!this.IsValid())
                return;

            Uri mediaUri = null;

            if (FileHtmlInputFile != null)
                mediaUri = new Uri(Context.Request.Url, SaveAndGetUrlFromFile());

            if (mediaUri == null)
                return;

            // Without a configured client function, the markup goes to a callback function on the
            // parent window, if one exists, and the parent's modal is closed. Otherwise the named
            // function is called directly with the JavaScript-encoded markup.
            if (string.IsNullOrEmpty(MediaInsertedClientFunction))
            {
                CSControlUtility.Instance().RegisterStartupScript(this, typeof(InsertMediaForm), ClientID, string.Format(CultureInfo.InvariantCulture, "<script type=\"text/javascript\">\n// <![CDATA[\nif (window.parent.ContentSelectorCallbackFunction) window.parent.ContentSelectorCallbackFunction('{0}');\n{1}\n// ]]>\n</script>", JavaScript.Encode(GetEmbedCode(mediaUri)), "window.parent.Valbeto_Modal.Close();"), false);
            }
            else
                CSControlUtility.Instance().RegisterStartupScript(this, typeof(InsertMediaForm), ClientID, string.Format(CultureInfo.InvariantCulture, "<script type=\"text/javascript\">\n// <![CDATA[\n{0}('{1}');\n// ]]>\n</script>", MediaInsertedClientFunction, JavaScript.Encode(GetEmbedCode(mediaUri))), false);
        }



        #endregion

        #region Control overrides

        /// <summary>
        /// Registers the client script library on every render. Only in URL mode does it create the
        /// client object named by ClientID, passing the insertion function (or null) and a Function
        /// that wraps the page's callback reference, so that client code can request GetRenderHTML.
        /// </summary>
        protected override void OnPreRender(EventArgs e)
        {
            CSControlUtility.Instance().RegisterClientScriptResource(this, typeof(InsertMediaForm), "CommunityServer.Controls.Forms.InsertMediaForm.js");

            if(this.UrlTextBox != null)
                CSControlUtility.Instance().RegisterStartupScript(this, typeof(InsertMediaForm), ClientID, string.Format(CultureInfo.InvariantCulture, "<script type=\"text/javascript\">\n// <![CDATA[\nvar {0} = new InsertMediaForm('{0}',{1},{2});\n// ]]>\n</script>", ClientID, (string.IsNullOrEmpty(MediaInsertedClientFunction) ? "null" : MediaInsertedClientFunction), "new Function('action', 'callback', '"+JavaScript.Encode(Page.ClientScript.GetCallbackEventReference(this, "action", "callback", ""))+"')"), false);

            base.OnPreRender (e);
        }
      
        #endregion

        #region Private Methods

        /// <summary>
        /// Rejects an empty URL box. When a file input exists, it also rejects anonymous users, a
        /// missing or zero-length upload, and the two cases with no storage target. Only after
        /// these checks does it defer to the base validation.
        /// </summary>
        public override bool IsValid()
        {
            CommunityServer.Components.CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

            if (UrlTextBox != null && string.IsNullOrEmpty(UrlTextBox.Text))
                return false;

            if (FileHtmlInputFile != null)
            {
                if ((context.User.IsAnonymous) || (FileHtmlInputFile.PostedFile == null || FileHtmlInputFile.PostedFile.ContentLength <= 0))
                    return false;
            }

            CommunityServer.Components.CSApplicationData appData = CommunityServer.Components.ApplicationSet.Applications[CurrentApplicationType];

            //If there is no app record and there is no "user file" storage, don't allow upload.
            if ((FileHtmlInputFile != null) && (appData == null) && (!context.SiteSettings.EnableUserFileStorage))
                return false;

            //If the app record exists and the app does not support file storage and there is no "user file" storage, don't allow upload.
            if ((FileHtmlInputFile != null) && (appData != null) && appData.SupportsFileStorage == false && context.SiteSettings.EnableUserFileStorage == false)
                return false;

            return base.IsValid();
        }

        /// <summary>
        /// Width and height come from the optional boxes, and missing or unparsable text leaves 0.
        /// Video URLs get the file viewer's rendered embed. Anything else gets a [View:...] token
        /// that carries a size only when either dimension is positive: width 400 with an empty
        /// height gives [View:url:400:0], and both 0 give [View:url].
        /// </summary>
        private string GetEmbedCode(Uri url)
        {
            int width = 0;
            int height = 0;

            if (WidthTextBox != null)
            {
                try
                {
                    width = int.Parse(WidthTextBox.Text);
                }
                catch { }
            }

            if (HeightTextBox != null)
            {
                try
                {
                    height = int.Parse(HeightTextBox.Text);
                }
                catch { }
            }

            return CommunityServer.Components.FileViewers.GetMediaType(url, CommunityServer.Components.FileViewType.Embed) == CommunityServer.Components.PostMediaType.Video
                ? CommunityServer.Components.FileViewers.Render(url, CommunityServer.Components.FileViewType.Embed, width, height)
                : (width > 0 || height > 0 ? "[View:" + url.ToString() + ":" + width.ToString() + ":" + height.ToString() + "]" : "[View:" + url.ToString() + "]");
        }

        /// <summary>
        /// Files go to the application's own storage when its record supports it, and the result is
        /// a generic download URL. Otherwise the file goes to the user's file area.
        /// </summary>
        private string SaveAndGetUrlFromFile()
        {
            CommunityServer.Components.CSApplicationData appData = CommunityServer.Components.ApplicationSet.Applications[CurrentApplicationType];

            if (appData == null || appData.SupportsFileStorage == false)
                return SaveUserFile();

            CommunityServer.Components.ICentralizedFile file = appData.AddFile(FileHtmlInputFile.PostedFile.FileName, FileHtmlInputFile.PostedFile.InputStream, FileHtmlInputFile.PostedFile.ContentLength);
            return CommunityServer.Components.CentralizedFileStorageProvider.GetGenericDownloadUrl(file);
        }

        /// <summary>
        /// Finds or creates the user's attachment folder, whose name comes from resources. It
        /// returns an empty string for anonymous users, disabled user storage, a folder belonging
        /// to another user, or an empty upload.
        /// </summary>
        private string SaveUserFile()
        {
            CommunityServer.Components.CSContext context = CSControlUtility.Instance().GetCurrentCSContext(this.Page);

            string folderName = CommunityServer.Components.ResourceManager.GetString("UserFile_AttachFolder");
            UserFolder userFolder = UserFiles.GetUserFolder(context.User.UserID, folderName);
            if (userFolder == null)
            {
                userFolder = UserFiles.AddFolder(context.User.UserID, folderName);
            }

            if (context.User.IsAnonymous || context.SiteSettings.EnableUserFileStorage == false || (userFolder != null && userFolder.UserID != context.User.UserID) || (FileHtmlInputFile.PostedFile == null || FileHtmlInputFile.PostedFile.ContentLength <= 0))
                return string.Empty;

            // Only CSException is caught. Its message goes to the message control when one exists,
            // and the method falls through to return an empty string; any other exception
            // propagates.
            try
            {
                string filename = FileHtmlInputFile.PostedFile.FileName;
                CommunityServer.Components.UserFile userFile = UserFiles.AddUserFile(userFolder.UserID, filename, FileHtmlInputFile.PostedFile.InputStream, userFolder, true);

                if (userFile != null)
                    return userFile.Url;
            }
            catch (CommunityServer.Components.CSException ex)
            {
                if (MessageText != null)
                    MessageText.Text = CommunityServer.Components.Globals.HtmlEncode(ex.Message);
            }

            return string.Empty;
        }

        #endregion

        #region Public static methods

        /// <summary>
        /// Uses no initialisation script; see the two-argument overload.
        /// </summary>
        public static string GetOpenScript(string setContentScript)
        {
            return GetOpenScript(string.Empty, setContentScript);
        }

        /// <summary>
        /// Builds client script that stores setContentScript as the window's content callback, runs
        /// initializeScript, and opens the insert-media modal. The application type comes from the
        /// context, or from the current container when the context's type is Unknown.
        /// </summary>
        public static string GetOpenScript(string initializeScript, string setContentScript)
        {
            CommunityServer.Components.CSContext context = CommunityServer.Components.CSContext.Current;
            CommunityServer.Components.IContentContainer container = context.GetCurrent<CommunityServer.Components.IContentContainer>();

            CommunityServer.Components.ApplicationType currentApplicationType = context.ApplicationType;
            if (currentApplicationType == ApplicationType.Unknown && container != null)
                currentApplicationType = container.ApplicationType;
            string url = SiteUrls.Instance().InsertMediaModal(currentApplicationType.ToString());

            //Pass through any querystrings passed into this page UNLESS the url already has a query string.  This is a print page issue.
            System.Text.StringBuilder queryString = new System.Text.StringBuilder();
            // Each query-string pair of the current request is URL-encoded and forwarded; for
            // example, keys a=1 and b=2 become "a=1&b=2".
            foreach(string key in context.QueryString.AllKeys)
            {
                if(queryString.Length > 0) queryString.Append("&");
                queryString.Append(CommunityServer.Components.Globals.UrlEncode(key));
                queryString.Append("=");
                queryString.Append(CommunityServer.Components.Globals.UrlEncode(context.QueryString[key]));
            }

            if(queryString.Length > 0)
            {
                url = CSControlUtility.Instance().ApplyUrlModification(url, queryString.ToString(), null);
            }

            // Single quotes in setContentScript are backslash-escaped because it is placed inside
            // a single-quoted Function body. initializeScript is inserted unescaped.
            return "window.ContentSelectorCallbackFunction = new Function('media', '" + setContentScript.Replace("'", "\\'") + "');" + initializeScript + "; Valbeto_Modal.Open('" + url + "', 550, 440, null);";
        }

        #endregion
    }
}
