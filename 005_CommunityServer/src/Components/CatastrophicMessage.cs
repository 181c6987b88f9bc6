using System;
using System.IO;
using System.Web;

using CommunityServer;
using CommunityServer.Components;
using CommunityServer.Configuration;

namespace CommunityServer.Components
{
	public class CatastrophicMessage
	{
		//We don't want this class to be instantiated.
		private CatastrophicMessage()
		{
		}

		/// <summary>
		/// This will directly write Bytes to the output stream object
		/// </summary>
		/// <param name="context">HttpContext</param>
		/// <param name="csException">CSException</param>
		/// <param name="filter">The filter that identifies where in the HTML to replace the errorMessage.</param>
		/// <param name="errorFile">The HTML file that will written to the output stream.</param>
		public static void Write(HttpContext context, CSException csException, string filter, string errorFile)
		{
            string defaultLanguage, errorPath;
            CSConfiguration csConfig;

            //Set the default language
            csConfig = CSConfiguration.GetConfig();
            defaultLanguage = csConfig.DefaultLanguage;

			// With language "en-US" and file "a.htm" this maps ~/Languages/en-US/errors/a.htm.
			errorPath = "~/Languages/{0}/errors/{1}";

			//Read the HTML file from the file system
			StreamReader reader = new StreamReader(context.Server.MapPath(
                string.Format(errorPath, defaultLanguage, errorFile)));

			//Store the contents of the file to a string variable
			string message = reader.ReadToEnd();
			reader.Close();

			//Add the error message
			if (filter != null && filter.Trim().Length > 0)
			{
				// The message goes in as is, without HTML encoding.
				message = message.Replace( filter, csException.Message);
			}

			//Write the HTML to the output stream
			context.Response.Write(message);

			//End the response stream
			context.Response.End();
		}
	}
}
