/*
 * Declares a text token: a Pattern and a FormatText transform of input text.
 */
namespace CommunityServer.Components
{
	public interface ITextToken
	{
		string Pattern {get;}
		string FormatText(string text);
	}
}
