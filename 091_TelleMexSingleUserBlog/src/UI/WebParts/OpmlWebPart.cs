/*
 * Renders an OPML outline inside a web part by transforming the OPML XML with an XSLT and writing
 * the result through a Literal. The OPML is fetched from OpmlPath through TrackingHelper.ReadUrl.
 * The XSLT comes from OpmlXsltPath or, if that is empty, from an embedded resource. The OPML, the
 * XSLT and the transformed output are each cached under a key built from the control's ClientID.
 * Load or transform errors are traced as warnings and stored as an empty string, so a broken
 * source renders nothing instead of failing the page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.WebControls;
using System.Xml;
using System.Xml.Xsl;
using System.Text;
using System.IO;

using TelleMex.SingleUserBlog.Common;
using TelleMex.SingleUserBlog.Resources;

namespace TelleMex.SingleUserBlog.UI.WebParts
{
	public class OpmlWebPart : WebPart
	{
		private string _opmlPath;
		private string _opmlXsltPath;

		#region Public Members and settings

		/// <summary>
		/// Personalizable and WebBrowsable, so the path can be set through the web part editor and
		/// is saved with personalization data.
		/// </summary>
		[WebDescription("A path to an opml xml file.")]
		[Personalizable]
        [WebBrowsable]
		public string OpmlPath
		{
			get
			{
				return _opmlPath;
			}
			set
			{
				_opmlPath = value;
			}
		}

		[Personalizable]
		[WebDescription("A path to an XSLT to use to display the opml xml file.")]
		[WebBrowsable]
		public string OpmlXsltPath
		{
			get
			{
				return _opmlXsltPath;
			}
			set
			{
				_opmlXsltPath = value;
			}
		}
		#endregion

		#region Private Members

		private string GetTransformedString()
		{
			string cacheKey = ClientID + "_TransformedOPML";

			string opmlString = GetOPMLString();

			string opmlXslt = GetOPMLXsltString();

			// When either input is missing, nothing is transformed or cached and an empty string
			// is rendered.
			if (string.IsNullOrEmpty(opmlString) || string.IsNullOrEmpty(opmlXslt))
				return string.Empty;

			// The output is cached apart from its inputs, so a new OpmlPath or XSLT does not
			// change the rendered HTML while this entry stays in the cache.
			string transformedOpmlString = System.Web.HttpRuntime.Cache[cacheKey] as string;

		    if (string.IsNullOrEmpty(transformedOpmlString))
			{
				// Create the Xml Source
				try
				{
                    XmlDocument document = new XmlDocument();
                    // A null XmlResolver stops external entities and references in the fetched
                    // documents from being resolved.
                    document.XmlResolver = null;
                    document.LoadXml(opmlString);

					XmlDocument xslDoc = new XmlDocument();
					xslDoc.XmlResolver = null;
					XslCompiledTransform xlsTran = new XslCompiledTransform();

					// Create the output text
					xslDoc.LoadXml(opmlXslt);
					xlsTran.Load(xslDoc);

					StringBuilder sb = new StringBuilder();
					using (XmlTextWriter writer = new XmlTextWriter(new StringWriter(sb)))
					{
						xlsTran.Transform(document, writer);
						writer.Flush();

						transformedOpmlString = sb.ToString();
					}
				}
				catch(Exception e)
				{
					// Trace the error
					System.Web.HttpContext.Current.Trace.Warn(e.ToString());

					transformedOpmlString = string.Empty;
				}

				// An empty result from a failed transform is cached as well.
				CacheHelper.Insert(cacheKey, transformedOpmlString);
			}

			return transformedOpmlString;
		}

		private string GetOPMLString()
		{
			string cacheKey = ClientID + "_OPML";

			string opmlString = System.Web.HttpRuntime.Cache[cacheKey] as string;

		    if (string.IsNullOrEmpty(opmlString))
			{
				if (string.IsNullOrEmpty(OpmlPath))
				{
					CacheHelper.Insert(cacheKey, string.Empty);
				}
				else
				{
					try
					{
						XmlDocument document = new XmlDocument();
						document.XmlResolver = null;
                        string data = TrackingHelper.ReadUrl(OpmlPath);

                        // If the fetched text does not start with '<', exactly one leading
                        // character is removed before parsing; more than one such character still
                        // fails to parse.
                        if (data.Trim().Length > 0 && data[0] != '<')
                            data = data.Substring(1);

                        document.LoadXml(data);

						// Transform it to our xml
						opmlString = document.OuterXml;

						// The OPML is stored re-serialised through OuterXml rather than as the raw
						// fetched text.
						CacheHelper.Insert(cacheKey, opmlString);
					}
					catch(Exception e)
					{
						// Trace the error
						System.Web.HttpContext.Current.Trace.Warn(e.ToString());

						CacheHelper.Insert(cacheKey, string.Empty);
					}
				}
			}

			// Returns null or empty when no path is set or loading failed, which
			// GetTransformedString treats as nothing to render.
			return opmlString;
		}

		private string GetOPMLXsltString()
		{
 		    string cacheKey = ClientID + "_OPMLXslt";

			string opmlXsltString = System.Web.HttpRuntime.Cache[cacheKey] as string;

		    if (string.IsNullOrEmpty(opmlXsltString))
			{
				if (string.IsNullOrEmpty(OpmlXsltPath))
				{
					// Nothing, load the embedded resouce
					opmlXsltString = WebPartResources.OpmlXslt;

					CacheHelper.Insert(cacheKey, opmlXsltString);
				}
				else
				{
					try
					{
						XmlDocument document = new XmlDocument();
						document.XmlResolver = null;

						XmlReaderSettings settings = new XmlReaderSettings();
						// DTDs in the XSLT file are parsed, but with a null resolver no external
						// DTD parts are fetched.
						settings.DtdProcessing = DtdProcessing.Parse;
						settings.XmlResolver = null;

						// XmlReader.Create accepts OpmlXsltPath as a URI or a file path.
						using (XmlReader reader = XmlReader.Create(OpmlXsltPath, settings))
						{
							document.Load(reader);
						}

						// Transform it to our xml
						opmlXsltString = document.OuterXml;

						CacheHelper.Insert(cacheKey, opmlXsltString);
					}
					catch(Exception e)
					{
						// Trace the error
						System.Web.HttpContext.Current.Trace.Warn(e.ToString());

						CacheHelper.Insert(cacheKey, string.Empty);
					}
				}
			}

			return opmlXsltString;
		}
		#endregion

		#region Overriden Members

		protected override void Render(HtmlTextWriter writer)
		{
			// Base rendering comes first, then the transformed HTML is written through the
			// Literal.
			base.Render(writer);

			Literal control = new Literal();
			control.Text = GetTransformedString();
			control.RenderControl(writer);
		}
		#endregion
	}
}
