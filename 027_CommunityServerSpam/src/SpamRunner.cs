using System;
using System.Collections;
using CommunityServer;
using CommunityServer.Components;

namespace CommunityServer.Spam
{
	/// <summary>
	/// Scores a post by running every selected rule over three passes, keeping a running total,
	/// then marks the post as spam or pending moderation when the total reaches the configured
	/// thresholds.
	/// </summary>
	public class SpamRunner
	{
		private const int pass1 = 1;
		private const int pass2 = 2;
		private const int pass3 = 3;
		
		private const string bodyFormat = "Score: {0}\nSectionId: {1}\nUserId:{2}\nIP:{3}\nApplication:{4}\n\n{5}";
		
		private int autoModerate = 0;
		private int autoDelete = 0;
		private bool audit = false;
		private bool log = false;
		
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="autoModerate">The score threshold to automatically moderate a post.</param>
		/// <param name="autoDelete">The score threshold to automatically delete a post.</param>
		/// <param name="audit">True to save a summary of the scores in the post's audit string.</param>
		/// <param name="log">True to log the post moderation/deletion to the event log.</param>
		public SpamRunner(int autoModerate, int autoDelete, bool audit, bool log)
		{
			this.autoModerate = autoModerate;
			this.autoDelete = autoDelete;
			this.audit = audit;
			this.log = log;
		}
		
		/// <summary>
		/// Runs spam rules on a new post and calculates a spam score for the post.
		/// </summary>
		/// <param name="post">The new post.</param>
		/// <param name="e">The arguments describing each type of new post.</param>
		/// <returns>The post's spam score.</returns>
		public int RatePost(Post post, CSPostEventArgs e)
		{
			int score = 0;
			
			// Get the list of selected rules.
			ArrayList rules = SpamRules.GetSelectedRules();
			
			// Run the rules in passes.
			for (int pass = pass1; pass <= pass3; pass++)
			{
				// Each rule's filters see the total as it stands after earlier rules in the same
				// pass, so the order of rules in the list can change which later rules run.
				foreach (SpamRule rule in rules)
				{
					// Add the score from each rule to the post's total score.
					int ruleScore = RunRule(pass, score, rule, post, e);
					// Add clamps at int.MaxValue and int.MinValue, so a large rule score cannot
					// wrap a spam total into a negative one.
					score = Add(score, ruleScore);
				}
			}
			
			// Set the post's spam score
			post.SpamScore = score;
			
			// The delete threshold is checked first, so a score at or above both thresholds is
			// only marked as spam. If autoDelete is not above autoModerate, the moderate branch
			// can never be reached.
			if (score >= autoDelete)
			{
				// Auto-delete and log if needed
				post.PostStatus |= PostStatus.Spam;
				// Both outcomes unapprove the post. The status flag is OR-ed in, which keeps any
				// flags the post already had.
				post.IsApproved = false;
				
				if (log)
					Log(post, score, e.ApplicationType, false, audit);
			}
			else if (score >= autoModerate)
			{
				// Auto-moderate and log if needed
				post.PostStatus |= PostStatus.PendingModeration;
				post.IsApproved = false;
				
				if (log)
					Log(post, score, e.ApplicationType, true, audit);
			}

			return score;
		}

		/// <summary>
		/// Returns 0 unless the rule's pass, its sign-of-score filter and its status band all match
		/// the total so far. A rule whose filters don't match adds nothing and writes no audit
		/// entry.
		/// </summary>
		private int RunRule(int passIndex, int postScore, SpamRule rule, Post post, CSPostEventArgs e)
		{
			int score = 0;

			// Determine pass index
			if ((passIndex == pass1 && RunOnFirstPass(rule))
				|| (passIndex == pass2 && RunOnSecondPass(rule))
				|| (passIndex == pass3 && RunOnThirdPass(rule)))
			{
				// Determine whether to run based on current post score
				if ((postScore == 0 && RunOnZeroScore(rule))
					|| (postScore < 0 && RunOnNegativeScore(rule))
					|| (postScore > 0 && RunOnPositiveScore(rule)))
				{
					// Determine whether to run based on current post status
					if ((postScore < autoModerate && RunOnNotSpam(rule))
						|| ((postScore >= autoModerate && postScore < autoDelete) && RunOnPossibleSpam(rule))
						|| (postScore >= autoDelete && RunOnDefiniteSpam(rule)))
					{
						// Run the rule
						score = rule.RatePost(post, e);

						if (audit)
							AuditRuleScore(post, rule, score, passIndex);
					}
				}
			}

			return score;
		}

		/// <summary>
		/// Appends one "Name:score [Pass #n];" entry to the post's SpamScoreAudit attribute per
		/// rule run. Log later splits on ':' and ';', so a rule name holding either character would
		/// garble the formatted audit.
		/// </summary>
		private void AuditRuleScore(Post post, SpamRule rule, int score, int pass)
		{
			string detailFormat = "{0}:{1} [Pass #{2}];";
			string detail = string.Format(detailFormat, rule.Name, score, pass);
			post.SetExtendedAttribute("SpamScoreAudit", post.GetExtendedAttribute("SpamScoreAudit") + detail);
		}
		
		/// <summary>
		/// Logs post moderations and deletions.
		/// </summary>
		/// <param name="post">The post.</param>
		/// <param name="score">The post's spam score.</param>
		/// <param name="atype">The post's content type.</param>
		/// <param name="isModerated">True if the post is moderated (versus deleted).</param>
		/// <param name="audit">True to include a summary of the post's scores.</param>
		private void Log(Post post, int score, ApplicationType atype, bool isModerated, bool audit)
		{
			// The logged user ID comes from the current request context, not from the post.
			CSContext ctx = CSContext.Current;

			string body = string.Format(bodyFormat,
			                            score,
			                            post.SectionID,
			                            ctx.User.UserID,
			                            post.UserHostAddress,
			                            atype.ToString(),
			                            post.Body);
			
			if (audit)
				body = string.Format("{0}\n\n\nSpam Score Audit\n{1}", 
				                     body, 
				                     post.GetExtendedAttribute("SpamScoreAudit").Replace(":", ": ").Replace(";", "\n"));

			if (isModerated)
				EventLogs.Info(body, "Spam: Auto Moderate", 901, ctx.SettingsID);
			else
				EventLogs.Warn(body, "Spam: Auto Delete", 900, ctx.SettingsID);
		}


		/// <summary>
		/// Utility method to add spam scores. Adjusts final score to prevent values outside of 
		/// the int.MinValue and int.MaxValue range.
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns></returns>
		private int Add(int x, int y)
		{
			// Overflow can only occur when both operands have the same sign. A same-sign sum that
			// flips sign means it wrapped, for example int.MaxValue + 1 becomes int.MinValue, and
			// it is clamped to the matching bound.
			if ((x >= 0 && y >= 0) && ((x + y) < 0))
				return int.MaxValue;
			
			// With both operands zero or below, a positive sum can only come from wrapping, as in
			// int.MinValue + -1.
			if ((x <= 0 && y <= 0) && ((x + y) > 0))
				return int.MinValue;
			
			return x + y;
		}

		#region Rule Run Criteria Checking Methods
		/// <summary>
		/// Each rule belongs to exactly one pass, because each check compares PassCriteria for
		/// equality with a single value.
		/// </summary>
		private bool RunOnFirstPass(SpamRule rule)
		{
			return (rule.PassCriteria == PassCriteria.FirstPass);
		}
		
		private bool RunOnSecondPass(SpamRule rule)
		{
			return (rule.PassCriteria == PassCriteria.SecondPass);
		}
		
		private bool RunOnThirdPass(SpamRule rule)
		{
			return (rule.PassCriteria == PassCriteria.ThirdPass);
		}
		
		private bool RunOnZeroScore(SpamRule rule)
		{
			return (rule.ScoreCriteria == ScoreCriteria.AnyScore || rule.ScoreCriteria == ScoreCriteria.ZeroScore);
		}
		
		private bool RunOnNegativeScore(SpamRule rule)
		{
			return (rule.ScoreCriteria == ScoreCriteria.AnyScore || rule.ScoreCriteria == ScoreCriteria.NegativeScore);
		}
		
		private bool RunOnPositiveScore(SpamRule rule)
		{
			return (rule.ScoreCriteria == ScoreCriteria.AnyScore || rule.ScoreCriteria == ScoreCriteria.PositiveScore);
		}
		
		private bool RunOnNotSpam(SpamRule rule)
		{
			return (rule.StatusCriteria == StatusCriteria.AnyStatus || rule.StatusCriteria == StatusCriteria.NotSpam);
		}
		
		private bool RunOnPossibleSpam(SpamRule rule)
		{
			return (rule.StatusCriteria == StatusCriteria.AnyStatus || rule.StatusCriteria == StatusCriteria.PossibleSpam);
		}

		private bool RunOnDefiniteSpam(SpamRule rule)
		{
			return (rule.StatusCriteria == StatusCriteria.AnyStatus || rule.StatusCriteria == StatusCriteria.DefiniteSpam);
		}
		#endregion
	}
}
