using System; 
using System.Security.Principal;
using System.Collections;
using System.Runtime.Remoting;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.WVH.ServicePlugin;
using Minonex.Lib.Backend;
using Minonex.Services.mail;
using MinonexBackendLib;

namespace Minonex.Services.mail.Backend
{
	/// <summary>
	/// Per-user mail component. Every remote call passes the domain (OUName) and the local part in
	/// m_username as its first two arguments, in that order.
	/// </summary>
	public class MailVirtualServiceComponentUser : VirtualServiceComponentUser
	{
		private mailRemotingInterface m_RemoteObject = null;
		private MinonexServiceBackend   m_eblib_RemoteObject = null;

		private UserData m_user = null;
		private string m_username = null;
		public  mailVSCUConfig        config = null;
		private mailVSCConfig         m_vscconfig = null;
		private string                m_stdout = null;

		private bool                  m_bbackwardcompatible = false;

		private const string          c_ua_xml = "useraliases.xml";
		private const string          c_ar_xml = "autoresponder.xml"; 
		private const string          c_uf_xml = "userforwards.xml";

		[Import("homedir", PluginType.User)]
		private StringProperty        HomeDirectory;

		#region Mail Plesk Instance SDPException

		public static string _(String str) { return str; }

		/// <summary>
		/// Wraps any failure as CatchAllMailException, carrying the API name and the original
		/// message. Callers therefore see a single exception type whatever the transport or backend
		/// error was.
		/// </summary>
		private void InvokeMailAPI(string apiname, string[] args, out string stdout)
		{
			try
			{
				m_RemoteObject.InvokeMailAPI(apiname, args, out stdout);
			}
			catch (System.Exception e)
			{
				throw new CatchAllMailException(apiname, e.Message);
			}
		}

		#endregion Mail Exception

		#region VirtualServiceComponentUser

		/// <summary>
		/// constructor
		/// </summary>
		/// <param name="data"></param>
		/// <param name="component"></param>
		/// <param name="service"></param>
		/// <param name="vsUser"></param>
		/// <param name="userData"></param>
		public MailVirtualServiceComponentUser(
			VirtualServiceComponentUserData       data,
			IVirtualServiceComponent              component, 
			IVirtualService                       service,
			IVirtualServiceUser                   vsUser,
			UserData                              userData) 
			: base(data, component, service, vsUser, userData)
		{
			m_user = userData;
			string[] s = m_user.UserName.Split(new Char[] {'@'});
			m_username = s[0];
			m_vscconfig = ((MailVirtualServiceComponent)(component)).config;

			// In unify mode both objects are remoting proxies on the server's port 19638.
			// Otherwise they run in-process. Both paths expose the same interfaces, so the rest of
			// the class does not care which one is used.
			if (Constants.UNIFY_MODE)
			{
				m_RemoteObject = (mailRemotingInterface)Activator.GetObject(typeof(mailRemotingInterface), "tcp://" + data.ServerName + ":19638/mail");
				m_eblib_RemoteObject = (MinonexServiceBackend)Activator.GetObject(typeof(MinonexBackendLib.ServiceBackendInterface), "tcp://" + data.ServerName + ":19638/MinonexServiceBackend");
			}
			else
			{
				mailBackendServer ms = new mailBackendServer();
				m_RemoteObject = (mailRemotingInterface)ms;
				m_eblib_RemoteObject = new MinonexBackendLib.MinonexServiceBackend();
			}

			// Queried once per instance. Every later call picks its argument list and output
			// format from this flag.
			m_bbackwardcompatible = m_RemoteObject.NeedBackwardCompatibility();
		}

		/// <summary>
		/// create mail user
		/// </summary>
		public override void Provision()
		{
			ActionLog.Info(_("MSGID_WVH_1FE21C6D"), new string[] {m_user.UserName});

			// When no name part is set, the full name goes into FirstName so the backend still
			// gets a name to store.
			if ((m_user.FirstName == null || m_user.FirstName.Equals("")) &&
				(m_user.MiddleName == null || m_user.MiddleName.Equals("")) &&
				(m_user.LastName == null || m_user.LastName.Equals("")))
			{
				m_user.FirstName = m_user.FullName;
			}

            //
            // plesk 2.4 backward compatibility support
            //
            string[] args;

            // The backward-compatible API takes only six positional arguments. The newer one adds
            // the three feature flags as "1"/"0" in this fixed order. The same layout is repeated
            // in UpdateItems and ChangePassword.
            if (m_bbackwardcompatible)
            {
                args = new String[]  
                {
                    m_user.OUName,              // domain name
                    m_username,                 // user's login name
                    m_user.Password,            // user's password
				    m_user.FirstName,           // user's first name
				    m_user.MiddleName,          // user's middle name
				    m_user.LastName             // user's last name
                };
            }
            else
            {
                args = new String[]  
                {
                    m_user.OUName,                                      // domain name
                    m_username,                                         // user's login name
                    m_user.Password,                                    // user's password
				    m_user.FirstName,                                   // user's first name
				    m_user.MiddleName,                                  // user's middle name
				    m_user.LastName,                                    // user's last name
                    config.UserEnableForwards?"1":"0",                  // enable forwarding
                    config.UserEnableAutoresponders?"1":"0",            // enable autoresponders
                    config.UserEnableWebAccess?"1":"0"                  // enable webaccess
                };
            }

			InvokeMailAPI("EAddUser", args, out m_stdout);
			// Reached only if EAddUser did not throw, so the count grows only for users that were
			// actually created.
			m_vscconfig.CurrentUsersCount ++;
		}

		/// <summary>
		/// Destroy mail user
		/// </summary>
		public override void Destroy()
		{
			ActionLog.Info(_("MSGID_WVH_29D204C6"), new string[] {m_user.UserName});

			// delete all user aliases
			string[] args = new String[] {m_user.OUName, m_username};
			// Alias cleanup failures are logged and swallowed, so the user is still deleted even
			// if its aliases could not be listed or removed.
			try
			{
                string[] listArgs;

                //
                // Plesk 2.4 backward compatibility.
                //
                if (m_bbackwardcompatible)
                {
                    // The backward-compatible list call takes only the domain and returns aliases
                    // for every user in it. That is why the output is filtered by user below.
                    listArgs = new String[] {m_user.OUName};    
                }
                else
                {
                    listArgs = new String[] {m_user.OUName, m_username};
                }

                InvokeMailAPI("EGetUserAliasList", listArgs, out m_stdout);

                string[] userAliases = new string[]{};

                // Backward output has one line per user, in the form "name alias1,alias2". For
                // example, for user "bob" the line "Bob a1,a2" yields {"a1","a2"}. The match is
                // case-insensitive, and a line with no aliases part yields none.
                if (m_bbackwardcompatible)
                {
				    if (m_stdout != "")
				    {
					    string[] all = outputparser.ParseNLSeparatedData(m_stdout);
					    foreach (string a in all)
					    {
						    string[] l = outputparser.ParseData(a, ' ');
						    if (l[0].ToLower() == m_username.ToLower())
						    {
							    if (l.Length > 1)
								    userAliases = outputparser.ParseData(l[1], ',');
							    break;
						    }
					    }
				    }
                }
                else
                {
                    userAliases = outputparser.ParseNLSeparatedData(m_stdout);
                }

				ArrayList list = new ArrayList();
				foreach (string uap in userAliases)
				{
					UserAlias ua = new UserAlias(uap);
					list.Add(ua);
				}
				UserAlias[] array = (UserAlias[]) list.ToArray(typeof(UserAlias));
				foreach (UserAlias ua in array)
				{
					string[] uaargs = new String[] {m_user.OUName, m_username, ua.UserAliasName };
					InvokeMailAPI("EDeleteUserAlias", uaargs, out m_stdout);
				}
			}
			catch (System.Exception e)
			{
				ActionLog.Err(e.Message, new string[] {});
				//this allows user to be deleted, but results in wierd logs
			}

			// A failure here is only logged, for instance when the user has no mailbox, so Destroy
			// never throws.
			try
			{
				InvokeMailAPI("EDeleteUser", args, out m_stdout);
			}
			catch (System.Exception e)
			{
				// if no mailbox exists, no mail accout info for the user
                // need to delete
				ActionLog.Err(e.Message, new string[] {});
			}

			// The guard keeps the count from going below zero.
			if (m_vscconfig.CurrentUsersCount != 0)
				m_vscconfig.CurrentUsersCount --;
		}

		/// <summary>
		/// start mail user
		/// </summary>
		public override void Start()
		{
			ActionLog.Info(_("MSGID_WVH_6760765"), new string[] {m_user.UserName});

			string[] args = new String[] 
				{
					m_user.OUName, /// domain name
					m_username     /// user's local part of email address,
								   /// as _l ogin user name when create it.
				};

			InvokeMailAPI("EResumeUser", args, out m_stdout);
		}

		/// <summary>
		/// stop mail user
		/// </summary>
		public override void Stop()
		{
			ActionLog.Info(_("MSGID_WVH_37D059D7"), new string[] {m_user.UserName});
			string[] args = new String[] 
				{
					m_user.OUName, /// domain name
					m_username     /// user's local part of email address,
								   /// as _l ogin user name when create it.
				};

			InvokeMailAPI("ESuspendUser", args, out m_stdout);
		}

		/// <summary>
		/// refresh mail user
		/// </summary>
		public override void Refresh()
		{
			ActionLog.Info(_("MSGID_WVH_1DD3E9EE"), new string[] {m_user.UserName});
		}

		/// <summary>
		/// modify mail user
		/// </summary>
		/// <param name="items"></param>
		protected override void UpdateItems(string[] items)
		{
			ActionLog.Info(_("MSGID_WVH_22E96FE4"), new string[] {m_user.UserName});

			foreach (String item in items)
			{
				ActionLog.Info(_("MSGID_WVH_3A78376"), new string[] {item});
			}

            string []args;

            if (m_bbackwardcompatible)
            {
                args = new String[] 
                {
				    m_user.OUName,    // domain name
				    m_username,       // user's local part of email address,
				                      // as _l ogin user name when create it.
				    m_user.Password,  // Set password to current password
				    m_user.FirstName, // user's first name
				    m_user.MiddleName,// user's middle name
				    m_user.LastName   // user's last name
			    };
            }
            else
            {
                args = new String[] 
                {
				    m_user.OUName,                                      // domain name
				    m_username,                                         // user's local part of email address,
				                                                        // as _l ogin user name when create it.
				    m_user.Password,                                    // Set password to current password
				    m_user.FirstName,                                   // user's first name
				    m_user.MiddleName,                                  // user's middle name
				    m_user.LastName,                                    // user's last name
                    config.UserEnableForwards?"1":"0",                  // enable forwarding
                    config.UserEnableAutoresponders?"1":"0",            // enable autoresponders
                    config.UserEnableWebAccess?"1":"0"                  // enable webaccess
                };
            }

			InvokeMailAPI("EEditUser", args, out m_stdout);
		}

		/// <summary>
		/// password change
		/// </summary>
		/// <param name="newPassword"></param>
		public override void ChangePassword(string newPassword)
		{
			ActionLog.Info(_("MSGID_WVH_2BB8A27B"), new string[] {m_user.UserName});

            string []args;

            if (m_bbackwardcompatible)
            {
                args = new String[] 
                {
				    m_user.OUName,             // domain name
				    m_username,                // user's local part of email 
				                               //	address, as login user name 
				                               //	when create it.
				    newPassword,               // set new password,
				    m_user.FirstName,          // user's first name
				    m_user.MiddleName,         // user's middle name
				    m_user.LastName            // user's last name
			    };
            }
            else
            {
                args = new String[] 
                {
				    m_user.OUName,                                      // domain name
				    m_username,                                         // user's local part of email 
				                                                        //  address, as login user name 
				                                                        // when create it.
				    newPassword,                                        // set new password,
				    m_user.FirstName,                                   // user's first name
				    m_user.MiddleName,                                  // user's middle name
				    m_user.LastName,                                    // user's last name
                    config.UserEnableForwards?"1":"0",                  // enable forwarding
                    config.UserEnableAutoresponders?"1":"0",            // enable autoresponders
                    config.UserEnableWebAccess?"1":"0"                  // enable webaccess
                };
            }

			InvokeMailAPI("EEditUser", args, out m_stdout);
		}

		/// <summary>
		/// The pre and post hooks wrap three independent exports. A failure in one section is
		/// logged as a warning and does not stop the others.
		/// </summary>
		public override void Export(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_16265B84"), new string[] {});
			ActionLog.Info(_("MSGID_WVH_25E2CB15"), new string[] {datafolderpath});

			// get fully qualified cmd
			string[] args = GetExportImportArg(datafolderpath);

			// call mail pre export user method
			try
			{
				InvokeMailAPI("EPreExportUser", args, out m_stdout);
			}
			catch (System.Exception e)
			{
				string msg = e.Message;
				// A backend that does not implement the hook is silently skipped. Any other
				// failure is warned about.
				if (IsExportImportAPIImplemented(msg))
					ActionLog.Warn(_("MSGID_WVH_3B1E751E"), new string[] {msg});				
			}

			// export all sensitive data of mail service objects
			string filename = "";

			// export user alias
			try
			{
				filename = GetXMLFileName(datafolderpath, c_ua_xml);
				ExportUserAliases(filename);
			}
			catch (System.Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1285D432"), new string[] {filename, e.Message});
			}

			// export user forward
			try
			{
				filename = GetXMLFileName(datafolderpath, c_uf_xml);
				ExportUserForwards(filename);
			}
			catch (System.Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_D96062F"), new string[] {filename, e.Message});
			}

			// export user responder
			try
			{
				filename = GetXMLFileName(datafolderpath, c_ar_xml);
				ExportUserAutoResponders(filename);
			}
			catch (System.Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_4950033"), new string[] {filename, e.Message});
			}

			// call mail post export user method
			try
			{
				InvokeMailAPI("EPostExportUser", args, out m_stdout);
			}
			catch (System.Exception e)
			{
				string msg = e.Message;
				if (IsExportImportAPIImplemented(msg))
					ActionLog.Warn(_("MSGID_WVH_2183CF28"), new string[] {msg});				
			}
		}
		/// <summary>
		/// Import goes through AddUserAlias, AddForward and SetAutoResponder. Entries that already
		/// exist are therefore added to, not cleared first.
		/// </summary>
		public override void Import(string datafolderpath)
		{
			ActionLog.Info(_("MSGID_WVH_31C8AF0B"), new string[] {}); 
			ActionLog.Info(_("MSGID_WVH_25E2CB15"), new string[] {datafolderpath});

			// get fully qualified cmd
			string[] args = GetExportImportArg(datafolderpath);

			// mail pre import user
			try
			{
				InvokeMailAPI("EPreImportUser", args, out m_stdout);
			}
			catch (System.Exception e)
			{
				string msg = e.Message;
				if (IsExportImportAPIImplemented(msg))
					ActionLog.Warn(_("MSGID_WVH_87F91C"), new string[] {msg});				
			}

			// import all sensitive data of mail service objects
			string filename = "";

			// import user alias
			try
			{
				filename = GetXMLFileName(datafolderpath, c_ua_xml);
				ImportUserAliases(filename);
			}
			catch (System.Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_1B85EBC2"), new string[] {filename, e.Message});
			}

			// import user forward
			try
			{
				filename = GetXMLFileName(datafolderpath, c_uf_xml);
				ImportUserForwards(filename);
			}
			catch (System.Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_2AF331BE"), new string[] {filename, e.Message});
			}

			// import user responder
			try
			{
				filename = GetXMLFileName(datafolderpath, c_ar_xml);
				ImportUserAutoResponders(filename);
			}
			catch (System.Exception e)
			{
				ActionLog.Warn(_("MSGID_WVH_2414DB77"), new string[] {filename, e.Message});
			}

			// call mail post import user method
			try
			{
				InvokeMailAPI("EPostImportUser", args, out m_stdout);
			}
			catch (System.Exception e)
			{
				string msg = e.Message;
				if (IsExportImportAPIImplemented(msg))
					ActionLog.Warn(_("MSGID_WVH_374DF73D"), new string[] {msg});				
			}
		}

		#endregion VirtualServiceComponentUser

		#region Plesk Specific Method
		/// <summary>
		/// 	Get a List of e-mail forwarding addresses
		/// </summary>
		[ActionLog("MSGID_MAIL_29C31E14")]
		[SvcMethod(UpdateMode.READ)]
		public ForwardAddress[] GetForwardList()
		{
			string[] forwards;
			string[] args = new String[] {m_user.OUName, m_username};
			InvokeMailAPI("EGetForwardList", args, out m_stdout);

            // The backward-compatible output is a single line "name addr1,addr2". Only the part
            // after the first space is split on commas, so a non-empty output is expected to
            // contain a space.
            if (m_bbackwardcompatible)
            {
			    if (m_stdout != "")
			    {
				    string[] all = m_stdout.TrimEnd('\n').Split(' ');
                	forwards = outputparser.ParseData(all[1], ',');
                }
                else
                {
                    forwards = new string[]{};
                }
            }
            else
            {
                forwards = outputparser.ParseNLSeparatedData(m_stdout);
            }

			ArrayList list = new ArrayList();
			foreach (string f in forwards)
			{
				ForwardAddress fa = new ForwardAddress(f);
				list.Add(fa);
			}
			ForwardAddress[] allfa = (ForwardAddress[]) list.ToArray(typeof(ForwardAddress));

			return allfa;
		}

		/// <summary>
		/// 	Add a e-mail forwarding address
		/// </summary>
		/// <param name="Forward"></param>
		[SvcMethod(UpdateMode.READ)]
		[ActionLog("MSGID_MAIL_36C50FB5")]
		public void AddForward(string Forward)
		{
			string[] args = new String[] {m_user.OUName, m_username, Forward};
			InvokeMailAPI("EAddForward", args, out m_stdout);
		}

		/// <summary>
		/// 	Delete a e-mail forwarding address
		/// </summary>
		/// <param name="Forward"></param>
		[ActionLog("MSGID_MAIL_148D0A8D")]
		[SvcMethod(UpdateMode.READ)]
		public void DeleteForward(string Forward)
		{
			string[] args = new String[] {m_user.OUName, m_username, Forward};
			InvokeMailAPI("EDeleteForward", args, out m_stdout);
		}

		/// <summary>
		/// 	Get the autoresponder setting for a given user
		/// </summary>
		[ActionLog("MSGID_MAIL_1BF80209")]
		[SvcMethod(UpdateMode.READ)]
		public AutoResponder GetAutoResponder()
		{
			string[] args;
			string[] userinfo = null;
			AutoResponder autoResponder = new AutoResponder();
            // In backward-compatible mode, field 5 of the colon-separated user info is the on/off
            // state. "0" returns a disabled, empty responder without reading the message.
            if (m_bbackwardcompatible)
            {
			    args = new String[] {m_user.OUName, m_username};
			    InvokeMailAPI("EGetUserInfo", args, out m_stdout);
			    userinfo = outputparser.ParseData(m_stdout, ':');
    			
			    // autoresponder state
			    if (userinfo[5] == "0")      
			    {
                    autoResponder.bAutoResponder = false;
                    autoResponder.AutoResponderMessage = autoResponder.AutoResponderSubject = "";
			        return autoResponder;
			    }
            }
			
			args = new String[] {m_user.OUName, m_username};
			InvokeMailAPI("EGetAutoResponder", args, out m_stdout);

			// Empty output means no autoresponder is set.
			if(m_stdout.Length == 0)
			{
				autoResponder.bAutoResponder = false;
                autoResponder.AutoResponderMessage = autoResponder.AutoResponderSubject = "";
			}
			else
			{
				autoResponder.bAutoResponder = true;
                autoResponder.AutoResponderSubject = "";
				// The output "\r\n\r\n" means enabled with an empty subject and message. Otherwise
				// the first line is the subject and the rest is the message, with each line ending
				// in "\n". For example, "Away\nL1\nL2" gives subject "Away" and message
				// "L1\nL2\n".
				if (m_stdout != "\r\n\r\n")
				{
					userinfo = outputparser.ParseNLSeparatedData(m_stdout);
                    autoResponder.AutoResponderSubject = userinfo[0];

                    autoResponder.AutoResponderMessage = "";
					for (int i = 1; i < userinfo.Length; i ++)
					{
						autoResponder.AutoResponderMessage += userinfo[i] + "\n";
					}
				}     
			}
			
			return autoResponder;
		}

		/// <summary>
		/// 	Set the autoresponder setting for a given user
		/// </summary>
		/// <param name="autoResponder"></param>
		[SvcMethod(UpdateMode.READ)]
		[ActionLog("MSGID_MAIL_1B40125D")]
		public void SetAutoResponder(AutoResponder autoResponder)
		{
            string[] args;
            string AutoResponderMessage;

			if (autoResponder.bAutoResponder)
			{
                // The backward-compatible API takes the message as one line, so newlines are sent
                // as '#'.
                if (m_bbackwardcompatible)
                {
                    AutoResponderMessage = autoResponder.AutoResponderMessage.Replace("\n", "#");
                }
                else
                {
                    AutoResponderMessage = autoResponder.AutoResponderMessage;
                }

				args = new String[] 
					{
						m_user.OUName,
						m_username,
						autoResponder.AutoResponderSubject, 
						AutoResponderMessage
					};
					
				InvokeMailAPI("ESetAutoResponder", args, out m_stdout);
			}
			else
			{
				args = new String[]
					{
						m_user.OUName,
						m_username
					};
					
				InvokeMailAPI("EDeleteAutoResponder", args, out m_stdout);
			}
		}

		#endregion Plesk Specific Method

		#region QMail Specific Methods
		/// <summary>
		///		Gets an array of UserAlias objects that represent the user
		///		aliases for this user.
		/// </summary>
		[ActionLog("MSGID_MAIL_C4305D2")]
		[SvcMethod(UpdateMode.READ)]
		public UserAlias[] GetUserAliasList()
		{
			string[] args;
            if (m_bbackwardcompatible)
            {
                args = new String[] {m_user.OUName};
            }
            else
            {
                args = new String[] {m_user.OUName, m_username};
            }

			InvokeMailAPI("EGetUserAliasList", args, out m_stdout);

			string[] userAliases = new string[]{};

            // Same per-user line filtering as in Destroy.
            if (m_bbackwardcompatible)
            {
				if (m_stdout != "")
				{
					string[] all = outputparser.ParseNLSeparatedData(m_stdout);
					foreach (string a in all)
					{
						string[] l = outputparser.ParseData(a, ' ');
						if (l[0].ToLower() == m_username.ToLower())
						{
							if (l.Length > 1)
								userAliases = outputparser.ParseData(l[1], ',');
							break;
						}
					}
				}
			}
			else
			{
				userAliases = outputparser.ParseNLSeparatedData(m_stdout);
			}

			ArrayList list = new ArrayList();
			foreach (string uap in userAliases)
			{
				UserAlias ua = new UserAlias(uap);
				list.Add(ua);
			}
			UserAlias[] array = (UserAlias[]) list.ToArray(typeof(UserAlias));
			return array;
		}

		/// <summary>
		///		Adds an alias to the user.
		/// </summary>
		/// <param name="UserAlias">
		///		The name of the alias.  NOTE: DO NOT include anything after
		///		the '@' sign, as the domain name defaults to this server
		/// </param>
		[SvcMethod(UpdateMode.READ)]
		[ActionLog("MSGID_MAIL_37AAA1E3")]
		public void AddUserAlias(string UserAlias)
		{
			string[] args = new String[] {m_user.OUName, m_username, UserAlias};
			InvokeMailAPI("EAddUserAlias", args, out m_stdout);
		}

		/// <summary>
		///		Deletes the user alias for the user.
		/// </summary>
		/// <param name="UserAlias">
		///		The name of the alias.  NOTE: DO NOT include anything after
		///		the '@' sign, as the domain name defaults to this server
		/// </param>
		[ActionLog("MSGID_MAIL_3B538AFA")]
		[SvcMethod(UpdateMode.READ)]
		public void DeleteUserAlias(string UserAlias)
		{
			string[] args =  new String[] {m_user.OUName, m_username, UserAlias};
			InvokeMailAPI("EDeleteUserAlias", args, out m_stdout);
		}

		/// <summary>
		///		Gets the Username of the user
		/// </summary>
		[SvcMethod(UpdateMode.READ)]
		public string GetMailUser()
		{
			return m_username + "@" + m_user.OUName;
		}

		/// <summary>
		///		Gets the url to the webmailer software
		/// </summary>
		[SvcMethod(UpdateMode.READ)]
		public string GetMailUserUrl()
		{
			// Without web access no backend call is made and the result is "". Otherwise the first
			// line of the output is the URL.
			if (config.UserEnableWebAccess)
			{
				string[] args = new String[] {m_user.OUName};
				InvokeMailAPI("EGetMailUrl", args, out m_stdout);
				string[] str = outputparser.ParseNLSeparatedData(m_stdout);
				return str[0];
				
			}
			else
			{
				return "";
			}
		}

		#endregion QMail Specific Methods
		
		#region ExportImportHelperRoutine
		// user aliases
		private void ExportUserAliases(string filename)
		{
			// get list of user alias and transform into serializable arraylist
			UserAlias[] allUserAliases = this.GetUserAliasList();
			// Only alias names are serialized. Import rebuilds each alias from its name alone.
			ArrayList list = new ArrayList(allUserAliases.Length);
			
			foreach (UserAlias u in allUserAliases)
			{
				list.Add(u.UserAliasName);
			}
			
			SerializeHelper(filename, list);
		}

		private void ImportUserAliases(string filename)
		{
			// deserialize 
			ArrayList list = DeserializeHelper(filename);
			foreach(string name in list.ToArray())
			{
				// set it
				AddUserAlias(name);
			}
		}

		// user forwards
		private void ExportUserForwards(string filename)
		{
			// get array of forwards and transform into serlaizable arraylist
			ForwardAddress[] allFA = this.GetForwardList();
			ArrayList list = new ArrayList(allFA.Length);

			foreach (ForwardAddress fa in allFA)
			{
				list.Add(fa.EmailAddress);
			}

			SerializeHelper(filename, list);
		}

		private void ImportUserForwards(string filename)
		{
			ArrayList list = DeserializeHelper(filename);
			foreach (string address in list.ToArray())
			{
				// set it
				AddForward(address);
			}
		}

		// user responder
		private void ExportUserAutoResponders(string filename)
		{
			// get auto responder and transform into serlaizable hashtable
			AutoResponder autoResponder = this.GetAutoResponder();
			// These keys must match what ImportUserAutoResponders reads back. A missing
			// "bAutoResponder" would make its bool cast fail.
			Hashtable table = new Hashtable(3);
			
			table["AutoResponderMessage"] = autoResponder.AutoResponderMessage;
			table["AutoResponderSubject"] = autoResponder.AutoResponderSubject;
			table["bAutoResponder"] = autoResponder.bAutoResponder;

			m_eblib_RemoteObject.SerializeToFile(filename, table);
		}

		private void ImportUserAutoResponders(string filename)
		{
			// Serialization goes through the backend library object, so in unify mode the file is
			// read and written on the server side.
			Hashtable table = (Hashtable)m_eblib_RemoteObject.DeserializeFromFile(filename);
			
			AutoResponder autoResponder = new AutoResponder();
			autoResponder.AutoResponderMessage = (string)table["AutoResponderMessage"];
			autoResponder.AutoResponderSubject = (string)table["AutoResponderSubject"];
			autoResponder.bAutoResponder = (bool)table["bAutoResponder"];
			
			SetAutoResponder(autoResponder);
		}
		
		private void SerializeHelper(string filename, ArrayList list)
		{
			m_eblib_RemoteObject.SerializeToFile(filename, list);
		}
		private ArrayList DeserializeHelper(string filename)
		{
			return (ArrayList)m_eblib_RemoteObject.DeserializeFromFile(filename);
		}
		private string GetXMLFileName(string exportpath, string filename)
		{
			return string.Format("{0}\\{1}", exportpath, filename);
		}

		private string[] GetExportImportArg(string datafolderpath)
		{
			// The mail data sits in a "mail" subfolder of the user's home directory.
			string homedir = HomeDirectory.Invoke() + "\\mail";
			// prepare arguement to call plugin
			string[] args = new String[] 
				{
					m_user.OUName,                                      // domain name
					m_username,                                         // user's login name
					homedir,											// user mail home directory
					datafolderpath,                                     // user data folder path
                    config.UserEnableForwards?"1":"0",                  // enable forwarding
                    config.UserEnableAutoresponders?"1":"0",            // enable autoresponders
                    config.UserEnableWebAccess?"1":"0"                  // enable webaccess
				};
			
			return args;
		}
	
	    /// <summary>
	    /// Returns true unless the message contains the vendor's "not implemented" phrase. Matching
	    /// is by text, so that phrase has to stay exact.
	    /// </summary>
	    private bool IsExportImportAPIImplemented(string errmsg)
	    {	   
		    const string excluded = "is not implemented by the mail vendor";	   
		    if (errmsg.IndexOf(excluded) == -1)	       
			    return true;	   
		    return false;
	    }

		#endregion ExportImportHelperRoutine
	}
}
