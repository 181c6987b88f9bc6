/*
 * Holds the static helpers shared by the upload control. GetFileManager creates the file manager
 * from a type name in appSettings on first use and then serves that same instance to every control
 * and handler. RegisterScripts adds the common scripts, an embedded script resource and a
 * page-level init script under a fixed key. GetUploadUrl builds the handler URL from appSettings,
 * carrying the control's upload context in the query string, which is where
 * MultipleUploadFileHandler reads it back.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.UI;

namespace Valbeto.Glow
{
	public static class MultipleFileUploadUtils
	{
		/// <summary>
		/// Process-wide instance, so the chosen manager must serve all requests and all upload
		/// contexts.
		/// </summary>
		internal static IMultipleUploadFileManager fileManager;

		public static IMultipleUploadFileManager GetFileManager()
		{
			if(fileManager == null) {
				var managerType = ConfigurationManager.AppSettings[StringDecoder.Decode("ᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒗᒯᓒᓕᓎᒶᓊᓗᓊᓐᓎᓛᒹᓛᓘᓟᓒᓍᓎᓛ")];

				if (string.IsNullOrEmpty(managerType))
					throw new InvalidOperationException(StringDecoder.Decode("ᒽᓑᓎᒉᓟᓊᓕᓞᓎᒉᓘᓏᒉᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒗᒯᓒᓕᓎᒶᓊᓗᓊᓐᓎᓛᒹᓛᓘᓟᓒᓍᓎᓛᒉᓌᓘᓞᓕᓍᒉᓗᓘᓝᒉᓋᓎᒉᓛᓎᓝᓛᓒᓎᓟᓎᓍᒗ"));

				// If the type name does not resolve, Type.GetType returns null and CreateInstance
				// throws instead of reaching the null check below; that check only catches types
				// that do not implement the interface.
				fileManager = Activator.CreateInstance(Type.GetType(managerType)) as IMultipleUploadFileManager;

				if(fileManager == null)
					throw new InvalidOperationException(StringDecoder.Decode("ᒽᓑᓎᒉᓍᓎᓏᓒᓗᓎᓍᒉᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒗᒯᓒᓕᓎᒶᓊᓗᓊᓐᓎᓛᒹᓛᓘᓟᓒᓍᓎᓛᒉᓌᓘᓞᓕᓍᒉᓗᓘᓝᒉᓋᓎᒉᓒᓗᓜᓝᓊᓗᓝᓒᓊᓝᓎᓍᒗ"));
			}

			return fileManager;
		}

		public static void RegisterScripts(MultipleFileUpload control)
		{
			ClientScripts.RegisterScriptsForCommon(control);
			ClientScripts.RegisterClientScriptResource(control, typeof (MultipleFileUploadUtils),
				StringDecoder.Decode("ᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᓝᓎᓕᓕᓒᓐᓎᓗᓝᓈᓖᓞᓕᓝᓒᓙᓕᓎᓏᓒᓕᓎᓞᓙᓕᓘᓊᓍᒗᓓᓜ"));
			
			// Registered under a fixed key rather than the control's ClientID, so it is meant to
			// serve the whole page.
			ClientScripts.RegisterStartupScript(control, typeof (MultipleFileUploadUtils), StringDecoder.Decode("ᓖᓞᓕᓝᓒᓙᓕᓎᓏᓒᓕᓎᓞᓙᓕᓘᓊᓍᒖᓒᓗᓒᓝ"),
				string.Format(
					StringDecoder.Decode("ᒥᓜᓌᓛᓒᓙᓝᒉᓝᓢᓙᓎᒦᒋᓝᓎᓡᓝᒘᓓᓊᓟᓊᓜᓌᓛᓒᓙᓝᒋᒧᑳᒘᒘᒉᒥᒊᓄᒬᒭᒪᒽᒪᓄᑳᒽᓎᓕᓕᓒᓐᓎᓗᓝᓈᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒗᒲᓗᓒᓝᓒᓊᓕᓒᓣᓎᒑᒐᓤᒙᓦᒐᒒᒤᑳᒘᒘᒉᓆᓆᒧᑳᒥᒘᓜᓌᓛᓒᓙᓝᒧ"),
					WebControlUtils.EncodeForJavaScript(
						control.Page.ClientScript.GetWebResourceUrl(typeof ( MultipleFileUploadUtils),
							StringDecoder.Decode("ᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᒼᓀᒯᒾᓙᓕᓘᓊᓍᒗᓜᓠᓏ")))), false);
		}

		public static string GetUploadUrl(MultipleFileUpload control)
		{
			var handlerPath = ConfigurationManager.AppSettings[StringDecoder.Decode("ᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒗᒾᓙᓕᓘᓊᓍᒱᓊᓗᓍᓕᓎᓛᒾᓛᓕ")];

			if(string.IsNullOrEmpty(handlerPath))
			{
				throw new InvalidOperationException(StringDecoder.Decode("ᒽᓑᓎᒉᓟᓊᓕᓞᓎᒉᓘᓏᒉᒽᓎᓕᓕᓒᓐᓎᓗᓝᒗᒰᓕᓘᓠᒗᒶᓞᓕᓝᓒᓙᓕᓎᒯᓒᓕᓎᒾᓙᓕᓘᓊᓍᒗᒾᓙᓕᓘᓊᓍᒱᓊᓗᓍᓕᓎᓛᒾᓛᓕᒉᓌᓘᓞᓕᓍᒉᓗᓘᓝᒉᓋᓎᒉᓛᓎᓝᓛᓒᓎᓟᓎᓍᒗ"));
			}

			// Paths with this prefix are resolved through ApplyAppPathModifier before the query
			// string is added.
			if(handlerPath.StartsWith(StringDecoder.Decode("ᓧᒘ")))
				handlerPath = control.Page.Response.ApplyAppPathModifier(handlerPath);

			// Example: handler "upload.ashx?x=1", context "abc" and UploadUrlQueryString "?y=2"
			// produce "upload.ashx?x=1&UploadContext=abc&y=2"; a leading "?" or "&" in the extra
			// string is stripped.
			if(handlerPath.Contains("?"))
				handlerPath = handlerPath + @"&UploadContext=" + control.UploadContext;
			else handlerPath = handlerPath + @"?UploadContext=" + control.UploadContext;

			if(!string.IsNullOrEmpty(control.UploadUrlQueryString))
			{
				if(control.UploadUrlQueryString.StartsWith("?") || control.UploadUrlQueryString.StartsWith("&"))
					handlerPath = handlerPath + @"&" + control.UploadUrlQueryString.Substring(1);
				else handlerPath = handlerPath + "&" + control.UploadUrlQueryString;
			}
			
			return handlerPath;
		}
	}
}
