/*
 * Server-side check for an SMTP host entry. Empty input and localhost are accepted, and over 63
 * characters or more than one colon is rejected. Any port must parse as an integer. The host must
 * then be four numeric parts from 0 to 255 or dotted labels of letters, digits and hyphens.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Minonex.Lib.UI;
using Minonex.Lib.UI.I18N;
using Minonex.Lib.UI.FormTable;
using System.Net.Sockets;

namespace Minonex.Services.FrontPage
{
public class SMTPValidator : MinonexBaseValidator 
{
	private string usertext;

	public SMTPValidator(Control c, string textmsg) : base(c, textmsg) 
	{
		usertext = textmsg;
	}

	protected override void MinonexEvaluateIsValid() 
	{
	}

	protected override bool EvaluateIsValid() 
	{
		string input = base.GetControlValidationValue (base.ControlToValidate);

		if ( input == "" )
			return true;
		// chekc len first
		int ip_len = input.Length;

		if (ip_len > 63) 
		{
			base.ErrorMessage = String.Format(_("MSGID_WVH_1F08A5B0") /* {0} has more characters than allowed. */ , usertext);
			return false;
		}
		


		string testip = string.Copy(input);

		// check the port number
		string[] port_split = testip.Split(new char[] { ':'} );

		if (port_split.GetLength(0) > 2) 
		{
			 base.ErrorMessage = String.Format(_("MSGID_WVH_1E35B3E") /* {0} is invalid. */ , usertext);
			 return false;
		}

		// This runs before port parsing, so "localhost:abc" passes. Upper-casing both sides makes
		// the comparison case-insensitive.
		if (port_split.GetLength(0) <= 2 && port_split[0].ToUpper().CompareTo("LocalHost".ToUpper()) == 0)
		{
			return true;
		}

		if (port_split.GetLength(0) == 2) 
		{
			int port_no;

			try 
			{
				// For "mail.example.com:25", 25 converts; for "host:x", the conversion throws and
				// the entry fails.
				port_no = Convert.ToInt32( port_split[1] );
			}
			catch (Exception) 
			{
				base.ErrorMessage = String.Format(_("MSGID_WVH_3B3DA824") /* {0} is not a valid number */ , usertext);
				return false;
			}
		}

		// split it at the decimals


		string[] groups = port_split[0].Split(new char[] { '.' } );

		

		// A single label such as "mailhost" yields one group and is rejected, since localhost has
		// already returned.
		if (groups.Length < 2) 
		{
			base.ErrorMessage = String.Format(_("MSGID_WVH_1E35B3E") /* {0} is invalid. */ , usertext);
			return false;
		}
		else 
		{
		//  check if the address is xxx.xxx.xxx.xxx
			short is_legal_ip = 0;
			// is_legal_ip is 0 when all four groups are numbers from 0 to 255 and 1 when one is
			// out of range. It is -1 when a group is not numeric, which sends the input on to the
			// label check.
			if (groups.Length == 4) 
			{

				foreach (string group in groups)	
				{

					int match;
					try 
					{
						match = Convert.ToInt32(group);
					}
					catch (System.Exception )
					{
						is_legal_ip = -1;
						break;
					}

					if (match < 0 || match > 255) 
					{
						is_legal_ip = 1;
						break;
					}
				}
				if (is_legal_ip == 0) 
				{
					base.ErrorMessage = String.Format(_("MSGID_WVH_1E35B3E") /* {0} is invalid. */ , usertext);
					return true;
				}
				else if (is_legal_ip == 1)	
				{
					base.ErrorMessage = String.Format(_("MSGID_WVH_1E35B3E") /* {0} is invalid. */ , usertext);
					return false;
				}
				
			}		// end for groups.length = 4
			else	
			{
				is_legal_ip = -1;		// not an IP			
			}
			
		
			if (is_legal_ip != -1) 
			{
				return false;
			}

			

		
			// separate the groups by .
			// and execute domain check on each one.

			string pat = @"[a-zA-Z0-9-]+";
			
				
				
			// Each label must be non-empty and must not start with a hyphen, and the first regex
			// match must equal the whole label. So "mail..com" fails on its empty label, and
			// "mail_x.com" fails because the match stops at the underscore.
			foreach (string group in groups) 
			{
				if (group.StartsWith("-")) 
				{
					 base.ErrorMessage = String.Format(_("MSGID_WVH_1E35B3E") /* {0} is invalid. */ , usertext);
					return false;
				}
				if (group.Length == 0) 
				{
					 base.ErrorMessage = String.Format(_("MSGID_WVH_1E35B3E") /* {0} is invalid. */ , usertext);
					return false;
				}

				Match grp_match = Regex.Match(group, pat);
				string grp_temp = grp_match.ToString();
						

				if (grp_temp != group) 
				{
					base.ErrorMessage = String.Format (_("MSGID_WVH_1A4C87E8"), usertext);
					return false;
				}

			}	// end foreach group.
			return true;
		}
	}
}
}
