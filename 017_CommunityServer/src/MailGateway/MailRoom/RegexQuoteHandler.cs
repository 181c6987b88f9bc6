/*
 * Finds where quoted earlier mail begins in a message body. Process keeps the smallest first-match
 * index over seven quote patterns, and QuoteLocation then exposes that index.
 */
namespace CommunityServer.MailGateway.MailRoom {
	using System.Text.RegularExpressions;
	using System.Diagnostics;
	using CommunityServer.Components;

	public class RegexQuoteHandler : IQuoteHandler {
		private int quoteLocation;
		
		public QuoteCollapseLocation CollapsePosition
		{
			get { return QuoteCollapseLocation.Before;	}
		}

		public int QuoteLocation
		{
			get { return this.quoteLocation; }
		}

		public bool Process(string body)
		{
			Regex[] expressions		= new Regex[] {
				CSRegex.QuoteEmail01Regex(),  
				CSRegex.QuoteEmail02Regex(),  
				CSRegex.QuoteEmail03Regex(),
				CSRegex.QuoteEmail04Regex(),
				CSRegex.QuoteEmail05Regex(),	
				CSRegex.QuoteEmail06Regex(),
				CSRegex.QuoteEmail07Regex()};
			MatchCollection match;
			// Body length marks 'no quote': for length 500 with matches at 120 and 80, the result
			// is 80 and Process returns true.
			this.quoteLocation = body.Length;

			foreach (Regex expression in expressions) {
				match = expression.Matches(body);

				if ((match.Count > 0 && match[0].Index < this.quoteLocation))
					this.quoteLocation = match[0].Index;
			}
			
			return this.quoteLocation != body.Length;
		}
	}
}
