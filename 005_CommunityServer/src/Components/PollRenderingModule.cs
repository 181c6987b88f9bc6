/*
 * Adds inline polls to posts by handling two application events. Before a post that has a poll is
 * saved, the post's formatted body is given a Poll token if it does not already have one. Before a
 * post is rendered, each text part named "poll" is replaced with markup from ProcessInlinePoll.
 * For web targets that markup is a full poll block: it records a vote submitted through the form,
 * then shows radio buttons or results bars, footer links and a small toggle script. Quoted posts
 * and other targets get a short notice in place of the poll.
 */
using System;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using System.Web;
using Valbeto.Components;

namespace CommunityServer.Components
{
	public class PollRenderingModule : ICSModule
	{
		#region ICSModule Members

		/// <summary>
		/// Registers both handlers on the application, and the same instance serves every post.
		/// </summary>
		public void Init(CSApplication csa, XmlNode node)
		{
			csa.PrePostUpdate += new CSPostEventHandler(csa_PrePostUpdate);
			csa.PreRenderPost += new CSPostEventHandler(csa_PreRenderPost);
		}

		#endregion

		private void csa_PrePostUpdate(IContent content, CSPostEventArgs e)
		{
			Post post = content as Post;
			// Deletions, non-Post content and posts without a poll are skipped, so only saved poll
			// posts gain a token.
			if (post == null || e.State == ObjectState.Delete || !post.HasPoll)
				return;

			TextToken token = new TextToken();
			token.Token = "Poll";

			// The token pattern comes from TextToken, and "[Poll]" is appended only when no match
			// is found, so repeated saves don't add duplicate tokens.
			if (!Regex.IsMatch(post.FormattedBody, token.Pattern, RegexOptions.Compiled|RegexOptions.IgnoreCase))
				post.FormattedBody += "[Poll]";
		}

		private void csa_PreRenderPost(IContent content, CSPostEventArgs e)
		{
			Post post = content as Post;
			if (post == null || !post.HasPoll)
				return;

			foreach (TextPart tp in e.TextParts)
			{
				// The name match is case-insensitive, and every poll part in the body is replaced
				// with a freshly rendered poll.
				if (tp.Name.ToLower() == "poll")
				{
					string s = ProcessInlinePoll(post, e.Target);
					content.FormattedBody = tp.Replace(content.FormattedBody, s);
				}
			}
		}
		
		private string ProcessInlinePoll(Post post, PostTarget target)
		{
			// Only Web and Unknown targets get the interactive markup, because it depends on the
			// current request and user.
			if (target == PostTarget.Web || target == PostTarget.Unknown)
			{
				StringBuilder pollBody = new StringBuilder();
				PollSummary poll = Polls.GetPoll(post);

				CSContext csContext = CSContext.Current;
				
				bool hasVoted = poll.HasVoted( csContext.User.UserID );

				int totalVotes = 0;
				double pollItemPercentage;

				// Vote permission decides both whether a submitted vote is accepted and whether
				// the vote form is shown.
				bool showVoteArea = Permissions.ValidatePermissions(
					post.Section,
					Permission.Vote,
					csContext.User,
					post);

				if (showVoteArea)
				{
					// have they selected an answer from the form
					if ( !poll.IsExpired && csContext.IsWebRequest && !Globals.IsNullorEmpty( csContext.Context.Request.Form["PollVoteCommand"] ) && !Globals.IsNullorEmpty( csContext.Context.Request.Form["PollVote"] ) && !poll.HasVoted( csContext.User.UserID ) )
					{
						// A vote is taken only when the poll is open, the request is a web
						// request, both PollVoteCommand and PollVote were posted, and the user has
						// not voted. An answer ID that matches no item is ignored.
						PollItem selectedPollItem = poll.GetPollItemByAnswerID( csContext.Context.Request.Form["PollVote"] );
						if ( selectedPollItem != null )
						{
							// save the vote, increment the count, set local variables...
							Polls.Vote(post.PostID, csContext.User.UserID, selectedPollItem.AnswerID);
							// The in-memory poll is updated along with the stored vote, so this
							// same render already shows the new count and the user's choice.
							poll.Voters[csContext.User.UserID] = selectedPollItem.AnswerID;
							selectedPollItem.Increment();
							hasVoted = true;
						}
					}
				}

				// Tally votes
				foreach (PollItem pollItem in poll.Answers)
				{
					// Totals are summed after any vote above, so they include it.
					totalVotes += pollItem.Total;
				}

				// start rendering html
				pollBody.AppendFormat("<div class=\"CommonPollArea\">"
										+ "<h4 class=\"CommonPollQuestion\">{0}</h4>"
										+ "<div class=\"CommonPollContent\">"
										+ "<div class=\"CommonPollDescription\">{1}</div>",
										HttpUtility.HtmlEncode(poll.Question),
										HttpUtility.HtmlEncode(poll.Description));

				// show voting area
				if (showVoteArea && !hasVoted && !poll.IsExpired)
				{
					// The vote form appears only when the user may vote, has not voted and the
					// poll is open. The results area below uses the exact opposite condition, so
					// exactly one of the two starts out visible.
					pollBody.Append("<div id=\"PollVoteArea\" class=\"CommonPollSwitchedContent\" style=\"display: block;\">"
									+ "<ul class=\"CommonPollAnswerList\">");

					foreach (PollItem pollItem in poll.Answers)
					{
						pollBody.AppendFormat("<li>"
												+ "<table cellpadding=\"0\" cellspacing=\"0\" border=\"0\">"
												+ "<tr>"
												+ "<td><input type=\"radio\" name=\"PollVote\" value=\"{0}\" /></td>"
												+ "<td class=\"CommonPollAnswer\">{1}</td>"
												+ "</tr>"
												+ "</table>",
												HttpUtility.HtmlEncode(pollItem.AnswerID.ToString()),
												HttpUtility.HtmlEncode(pollItem.Answer));
					}

					pollBody.Append(string.Format("</ul>"
													+ "<input name=\"PollVoteCommand\" type=\"submit\" value=\"{0}\" />"
													+ "</div>",
													ResourceManager.GetString("PollModule_Vote")));
				}

				// show results area
				pollBody.Append("<div id=\"PollResultsArea\" class=\"CommonPollSwitchedContent\" style=\"display: ");
				if (!showVoteArea || hasVoted || poll.IsExpired)
				{
					pollBody.Append("block");
				}
				else
				{
					pollBody.Append("none");
				}
				pollBody.Append(";\"><ul class=\"CommonPollAnswerList\">");

				foreach (PollItem pollItem in poll.Answers)
				{
					// Percentages are rounded for display by "#0.#". For example, with answers at
					// 3 and 1 votes the total is 4, giving "75" and "25", and 1 of 3 gives "33.3".
					// With no votes every item shows 0.
					if (totalVotes > 0)
						pollItemPercentage = ((double)pollItem.Total / (double)totalVotes) * 100;
					else
						pollItemPercentage = 0;

					pollBody.AppendFormat("<li>"
											+ "<div class=\"CommonPollAnswer\">{0} ({1}%)</div>"
											+ "<div class=\"CommonPollResultGraph\">",
											HttpUtility.HtmlEncode(pollItem.Answer),
											pollItemPercentage.ToString("#0.#"));

					pollBody.Append("<img src=\"");
					pollBody.Append(Globals.GetSkinPath());
					pollBody.Append("/images/poll_a_start.gif");
					pollBody.Append("\" height=\"19\" />");

					// The filled bar segments are drawn only for a non-zero share.
					if (pollItemPercentage > 0)
					{
						pollBody.Append("<img src=\"");
						pollBody.Append(Globals.GetSkinPath());
						pollBody.Append("/images/poll_a_mid.gif");
						pollBody.Append("\" height=\"19\" width=\"");
						// The filled width is the share of 250 pixels, truncated. For 75% that is
						// (int)(0.75*250) = 187.
						pollBody.Append(((int)((pollItemPercentage / 100) * 250)).ToString());
						pollBody.Append("\" />");

						pollBody.Append("<img src=\"");
						pollBody.Append(Globals.GetSkinPath());
						pollBody.Append("/images/poll_a_end.gif");
						pollBody.Append("\" height=\"19\" />");
					}

					pollBody.Append("<img src=\"");
					pollBody.Append(Globals.GetSkinPath());
					pollBody.Append("/images/poll_none_mid.gif");
					pollBody.Append("\" height=\"19\" width=\"");
					// The empty segment takes the rest of 250, for example 62 for 75%, and a fixed
					// 257 when the share is zero.
					if (pollItemPercentage > 0)
					{
						pollBody.Append(((int)((1 - (pollItemPercentage / 100)) * 250)).ToString());
					}
					else
					{
						pollBody.Append("257");
					}
					pollBody.Append("\" />");

					pollBody.Append("<img src=\"");
					pollBody.Append(Globals.GetSkinPath());
					pollBody.Append("/images/poll_none_end.gif");
					pollBody.Append("\" height=\"19\" />");

					pollBody.Append("</div></li>");
				}

				pollBody.Append("</ul>");

				// Shows the user's chosen answer inside the PollModule_UserVote resource format,
				// which is only reached when a vote is on record or was just cast.
				if (hasVoted)
				{
					pollBody.Append("<div class=\"CommonPollUserVote\">");
					pollBody.AppendFormat(ResourceManager.GetString("PollModule_UserVote"),
											HttpUtility.HtmlEncode((poll.GetUserVote(csContext.User.UserID)).Answer));
					pollBody.Append("</div>");
				}

				// close results area, poll content area
				pollBody.Append("</div></div>");

				// show footer items
				pollBody.Append("<div class=\"CommonPollFooter\"><ul class=\"CommonPollFooterList\">");

				// The "view results" link is shown under the same condition as the vote form,
				// since it toggles between the two areas.
				if (showVoteArea && !hasVoted && !poll.IsExpired)
				{
					pollBody.Append("<li><a href=\"#\" onclick=\"TogglePollSwitchedAreas(this); return false;\">");
					pollBody.Append(ResourceManager.GetString("PollModule_ViewResults"));
					pollBody.Append("</a></li>");
				}

				pollBody.Append("<li>");
				pollBody.AppendFormat(ResourceManager.GetString("PollModule_TotalVotes"), totalVotes);
				pollBody.Append("</li>");
				
				// The expiration line is shown only for polls that expire, worded by whether that
				// date has passed.
				if (poll.PollExpires)
				{
					pollBody.Append("<li>");
					if (!poll.IsExpired)
					{
						pollBody.AppendFormat(ResourceManager.GetString("PollModule_PollExpires"), poll.ExpirationDate);
					}
					else
					{
						pollBody.AppendFormat(ResourceManager.GetString("PollModule_PollExpired"), poll.ExpirationDate);
					}
					pollBody.Append("</li>");
				}

				// Administrators get a link to the per-user vote report, which opens in a new
				// window.
				if (csContext.User.IsAdministrator)
				{
					pollBody.Append("<li><a href=\"");
					pollBody.Append(SiteUrls.Instance().PollVoteReport(post.PostID, post.Section.ApplicationType));
					pollBody.Append("\" target=\"_blank\">");
					pollBody.Append(ResourceManager.GetString("PollModule_ViewUserVotes"));
					pollBody.Append("</a></li>");
				}
									
				pollBody.Append("</ul></div>");

				// add JS TogglePollsSwitchedAreas method
				pollBody.Append("</div>");
				if (showVoteArea && !hasVoted && !poll.IsExpired)
				{
					// Doubled braces emit literal JavaScript braces through AppendFormat. The
					// script swaps the display of PollVoteArea and PollResultsArea and sets the
					// link text to the vote or view-results resource string.
					pollBody.AppendFormat("<script type=\"text/javascript\">\n// <![CDATA[\nfunction "
											+ "TogglePollSwitchedAreas(element) {{ var voteArea = document.getElementById('PollVoteArea'); "
											+ "var resultsArea = document.getElementById('PollResultsArea'); if (voteArea && resultsArea) {{"
											+ "\tif (voteArea.style.display == 'block') {{ voteArea.style.display = 'none'; resultsArea.style.display = 'block';"
											+ "\telement.innerHTML = '{0}'; }} else {{ voteArea.style.display = 'block'; resultsArea.style.display = 'none'; "
											+ "element.innerHTML = '{1}'; }} }} }} \n// ]]>\n</script>",
											ResourceManager.GetString("PollModule_Vote"),
											ResourceManager.GetString("PollModule_ViewResults"));
				}

				return pollBody.ToString();
			}
			else
			{
				// Quoted posts get a quoted-poll notice, and every other non-web target gets a
				// notice to visit the site.
				if (target == PostTarget.WebQuote)
				{
					return string.Format("<p align=\"center\">{0}</p>",
											ResourceManager.GetString("PollModule_QuotedPoll"));
				}

				return string.Format("<p align=\"center\">{0}</p>",
										ResourceManager.GetString("PollModule_VisitSiteToAccessPoll"));
			}
		}
	}
}
