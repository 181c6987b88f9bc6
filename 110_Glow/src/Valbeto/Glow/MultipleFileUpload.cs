/*
 * Provides a page control that renders a file input plus client script for sending several files
 * to a separate upload handler, with each batch tied to one upload context id. The id is created
 * on first read, stored in the rendered markup, and restored from posted data in LoadPostData so
 * that later postbacks see the same batch. At prerender the control registers the shared scripts
 * and a per-control startup script. That script carries the upload URL from
 * MultipleFileUploadUtils, the ViewState-backed settings and the names of files already uploaded.
 * UploadedFiles then reads the batch back through the configured file manager.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Valbeto.Glow
{
	public class MultipleFileUpload : Control, IPostBackDataHandler, INamingContainer
	{
		/// <summary>
		/// Null until first read of UploadContext or until LoadPostData supplies a posted value.
		/// </summary>
		internal string uploadContextId;
		/// <summary>
		/// Created in CreateChildControls; it is the fallback source when the manager holds no
		/// files for this context.
		/// </summary>
		internal HtmlInputFile fileInput;

		public string UploadContext
		{
			get
			{
				// If this is read before LoadPostData runs, a fresh GUID is made and then replaced
				// by the posted id.
				if(uploadContextId == null)
					uploadContextId = Guid.NewGuid().ToString();

				return uploadContextId;
			}
		}

		public UploadedFile[] UploadedFiles
		{
			get
			{
				// Guarantees fileInput exists before its PostedFile is read.
				EnsureChildControls();

				// Manager files win: if the batch holds any, a file posted through the plain input
				// is ignored, otherwise that single posted file is wrapped, and with neither an
				// empty array is returned.
				var uploadedFiles = MultipleFileUploadUtils.GetFileManager().GetFiles(UploadContext);
				
				if(uploadedFiles != null && uploadedFiles.Length > 0)
					return uploadedFiles;

				if(fileInput.PostedFile != null)
					return new UploadedFile[] { new UploadedFile(fileInput.PostedFile, UploadContext) };

				return new UploadedFile[0];
			}
		}

		public string UploadUrlQueryString { get { return (string) ViewState["UploadUrlQueryString"] ?? string.Empty; } set { ViewState["UploadUrlQueryString"] = value; } }

		public Unit Width { get { return (Unit) (ViewState["Width"] ?? new Unit(200)); } set { ViewState["Width"] = value; } }
		public Unit Height { get { return (Unit) (ViewState["Height"] ?? new Unit(100, UnitType.Percentage)); } set { ViewState["Height"] = value; } }

		public string OnUploadErrorClientFunction { get { return (string) ViewState["OnUploadErrorClientFunction"] ?? string.Empty; } set { ViewState["OnUploadErrorClientFunction"] = value; } }
		public string OnUploadingStartedClientFunction { get { return (string) ViewState["OnUploadingStartedClientFunction"] ?? string.Empty; } set { ViewState["OnUploadingStartedClientFunction"] = value; } }
		public string OnUploadingCompleteClientFunction { get { return (string) ViewState["OnUploadingCompleteClientFunction"] ?? string.Empty; } set { ViewState["OnUploadingCompleteClientFunction"] = value; } }

		public bool AutoUpload { get { return (bool) (ViewState["AutoUpload"] ?? false); } set { ViewState["AutoUpload"] = value; } }
		public string AllowedFileTypes { get { return (string) ViewState["AllowedFileTypes"] ?? "*.*"; } set { ViewState["AllowedFileTypes"] = value; } }
		public string AllowedFileTypesDescription { get { return (string) ViewState["AllowedFileTypesDescription"] ?? "All Files"; } set { ViewState["AllowedFileTypesDescription"] = value; } }
		/// <summary>
		/// Values not below the runtime maximum are silently dropped, so the getter keeps returning
		/// any earlier stored value or the maximum; for example with a maximum of 4096, setting
		/// 5000 leaves the value at 4096.
		/// </summary>
		public int AllowedFileSize { get { return (int) (ViewState["AllowedFileSize"] ?? this.GetMaxAllowedFileSize()); } set { if(value < this.GetMaxAllowedFileSize()) ViewState["AllowedFileSize"] = value; } }
		public int AllowedNumberOfFiles { get { return (int) (ViewState["AllowedNumberOfFiles"] ?? 0); } set { ViewState["AllowedNumberOfFiles"] = value; } }

		protected override void CreateChildControls()
		{
			base.CreateChildControls();

			fileInput = new HtmlInputFile {ID = StringDecoder.Decode("ᓒᓗᓙᓞᓝᒯᓒᓕᓎ")};
			Controls.Add(fileInput);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// The opening markup is formatted with ClientID, then children render, then closing
			// markup formatted with the HTML-encoded UniqueID and the upload context.
			writer.Write(StringDecoder.Decode("ᒥᓍᓒᓟᒉᓒᓍᒦᒋᓤᒙᓦᓈᓌᓘᓗᓝᓊᓒᓗᓎᓛᒋᒧ"), ClientID);
			base.Render(writer);
			writer.Write(StringDecoder.Decode("ᒥᒘᓍᓒᓟᒧᒥᓒᓗᓙᓞᓝᒉᓝᓢᓙᓎᒦᒋᓑᓒᓍᓍᓎᓗᒋᒉᓗᓊᓖᓎᒦᒋᓤᒙᓦᒋᒉᓟᓊᓕᓞᓎᒦᒋᓤᒚᓦᒋᒉᒘᒧ"), HttpUtility.HtmlEncode(UniqueID), HttpUtility.HtmlEncode(UploadContext));
		}

		protected override void OnPreRender(EventArgs e)
		{
			MultipleFileUploadUtils.RegisterScripts(this);

			// Builds a comma-separated list of JavaScript-encoded file names, each wrapped in the
			// same delimiter, so two files give name1 and name2 joined by one comma.
			var uploadedFilesBuilder = new StringBuilder();

			foreach(var uploadedFile in UploadedFiles)
			{
				if(uploadedFilesBuilder.Length > 0)
					uploadedFilesBuilder.Append(",");

				uploadedFilesBuilder.Append(StringDecoder.Decode("ᒐ"));
				uploadedFilesBuilder.Append(WebControlUtils.EncodeForJavaScript(uploadedFile.FileName));
				uploadedFilesBuilder.Append(StringDecoder.Decode("ᒐ"));
			}

			// Keyed by ClientID, so each control instance on the page gets its own startup script;
			// empty client callback names are replaced by a fixed literal rather than an empty
			// argument.
			ClientScripts.RegisterStartupScript(this, typeof (MultipleFileUpload), ClientID,
				string.Format(
					StringDecoder.Decode("ᒥᓜᓌᓛᓒᓙᓝᒉᓝᓢᓙᓎᒦᒋᓝᓎᓡᓝᒘᓓᓊᓟᓊᓜᓌᓛᓒᓙᓝᒋᒧᑳᒘᒘᒉᒥᒊᓄᒬᒭᒪᒽᒪᓄᑳᓠᓒᓗᓍᓘᓠᒗᓤᒙᓦᒉᒦᒉᓗᓎᓠᒉᒽᓎᓕᓕᓒᓐᓎᓗᓝᓈᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒑᒐᓤᒙᓦᒐᒕᒐᓤᒚᓦᒐᒕᓤᒛᓦᒕᒐᓤᒜᓦᒐᒕᒐᓤᒝᓦᒐᒕᓤᒞᓦᒕᒐᓤᒟᓦᒐᒕᒐᓤᒠᓦᒐᒕᓤᒡᓦᒕᓤᒢᓦᒕᓤᒚᒙᓦᒕᓤᒚᒚᓦᒕᒐᓤᒚᒛᓦᒐᒕᓗᓎᓠᒉᒪᓛᓛᓊᓢᒑᓤᒚᒜᓦᒒᒒᒤᑳᒘᒘᒉᓆᓆᒧᑳᒥᒘᓜᓌᓛᓒᓙᓝᒧ"),
					ClientID,
					ClientID + StringDecoder.Decode("ᓈᓌᓘᓗᓝᓊᓒᓗᓎᓛ"),
					AutoUpload.ToString().ToLower(),
					WebControlUtils.EncodeForJavaScript(AllowedFileTypes),
					WebControlUtils.EncodeForJavaScript(AllowedFileTypesDescription),
					AllowedFileSize.ToString(),
					WebControlUtils.EncodeForJavaScript(Width.ToString()),
					WebControlUtils.EncodeForJavaScript(Height.ToString()),
					AllowedNumberOfFiles.ToString(),
					OnUploadErrorClientFunction == string.Empty ? StringDecoder.Decode("ᓗᓞᓕᓕ") : OnUploadErrorClientFunction,
					OnUploadingStartedClientFunction == string.Empty ? StringDecoder.Decode("ᓗᓞᓕᓕ") : OnUploadingStartedClientFunction,
					OnUploadingCompleteClientFunction == string.Empty ? StringDecoder.Decode("ᓗᓞᓕᓕ") : OnUploadingCompleteClientFunction,
					WebControlUtils.EncodeForJavaScript(MultipleFileUploadUtils.GetUploadUrl(this)),
					uploadedFilesBuilder.ToString()), false);

			base.OnPreRender(e);
		}

		public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
		{
			var postedUploadContext = postCollection[postDataKey];

			// Only a non-empty posted value replaces the id, so a missing field keeps whatever id
			// already exists.
			if(!string.IsNullOrEmpty(postedUploadContext))
				uploadContextId = postedUploadContext;

			// Returning false means the framework never calls RaisePostDataChangedEvent, which is
			// why that method is empty.
			return false;
		}

		public void RaisePostDataChangedEvent()
		{
		}

		public void ClearUploadedFiles()
		{
			// Removes only the files of the current context; other controls' batches are
			// untouched.
			MultipleFileUploadUtils.GetFileManager().RemoveFiles(UploadContext);
		}

		internal int GetMaxAllowedFileSize()
		{
			var cacheKey = StringDecoder.Decode("ᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒣᒶᓊᓡᒻᓎᓚᓞᓎᓜᓝᒵᓎᓗᓐᓝᓑ");
			// The limit is cached application-wide with a 30-minute sliding expiration, so
			// configuration changes may take that long to show.
			var cachedValue = Context.Cache.Get(cacheKey);

			if(cachedValue != null)
				return (int) cachedValue;

			try
			{
				var runtimeSection = ConfigurationManager.GetSection(StringDecoder.Decode("ᓜᓢᓜᓝᓎᓖᒗᓠᓎᓋᒘᓑᓝᓝᓙᒻᓞᓗᓝᓒᓖᓎ")) as HttpRuntimeSection;

				// A default runtime section supplies the framework default when none is
				// configured.
				if(runtimeSection == null)
					runtimeSection = new HttpRuntimeSection();

				Context.Cache.Add(cacheKey, runtimeSection.MaxRequestLength, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 30, 0), CacheItemPriority.Normal, null);
				return runtimeSection.MaxRequestLength;
			}
			catch
			{
				// Any failure reading configuration caches int.MaxValue, effectively lifting the
				// size limit until the cache entry expires.
				Context.Cache.Add(cacheKey, int.MaxValue, null, Cache.NoAbsoluteExpiration, new TimeSpan(0, 30, 0), CacheItemPriority.Normal, null);
				return int.MaxValue;
			}
		}
	}
}
