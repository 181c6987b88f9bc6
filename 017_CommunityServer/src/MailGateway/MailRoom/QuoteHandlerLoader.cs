/*
 * Finds the implementations of IQuoteHandler through the inherited TypeFinder lookup and returns
 * them as a typed list of IQuoteHandler instances.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using System.Net.Mail;
using System.Security.Cryptography;

using Valbeto.Common.Components;

using CommunityServer.Components;
using CommunityServer.MailGateway;

namespace CommunityServer.MailGateway.MailRoom
{
	[Serializable]
	internal class QuoteHandlerLoader : TypeFinder
	{
		public List<IQuoteHandler> LoadQuoteHandlers()
		{
			// FindType yields an untyped collection, so ToArray with the interface type builds a
			// typed array that the list constructor then copies.
			return new List<IQuoteHandler>((IQuoteHandler[])FindType(typeof(IQuoteHandler)).ToArray(typeof(IQuoteHandler)));
		}
	}
}
