using System;
using System.Security.Principal;
// using Minonex.Lib.DataTypes; (nothing of it is used here)
using Minonex.WVH;
using Minonex.WVH.ServicePlugin;
using Minonex.WVH.ServiceBackendPlugin;
// using Minonex.WVH.DbInterface; (nothing of it is used here)
using Minonex.Lib.Backend;
using Minonex.Services.mail;
using Minonex.Services.mail.Backend;

namespace Minonex.Services.mail.Backend
{
	/// <summary>
	/// Summary description for mailServiceComponentInstance.
	/// </summary>
	public class MailServiceComponentInstance : ServiceComponentInstance
	{
		/// <summary>
		/// Service-wide instance that starts and stops the whole mail server rather than one user.
		/// </summary>
		private mailRemotingInterface    m_RemoteObject = null;
		private string m_stdout = null;

		#region Mail Qmail Instance SDPException

		public static string _(String str) { return str; }

		/// <summary>
		/// Any failure is rethrown as CatchAllMailException, carrying the API name and the original
		/// message.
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

		#region ServiceComponentInstance

		/// <summary>
		/// Constructor of mailServiceComponentInstance.
		/// </summary>
		/// <param name="data"></param>
		public MailServiceComponentInstance(ServiceComponentInstanceData data):
						base(data)
		{
			// Uses the same endpoint choice as the user component: a remoting proxy on port 19638
			// in unify mode, otherwise an in-process server.
			if (Constants.UNIFY_MODE)
			{
				m_RemoteObject = (mailRemotingInterface)Activator.GetObject(typeof(mailRemotingInterface), "tcp://" + data.ServerName + ":19638/mail");
			}
			else
			{
				mailBackendServer ms = new mailBackendServer();
				m_RemoteObject = (mailRemotingInterface)ms;
			}
		}

		/// <summary>
		/// Start the mail service.
		/// </summary>
		public override void Start()
		{
			ActionLog.Info(_( "MSGID_WVH_3624DFB6"), new string[] {});
			
			// Start and stop take no arguments because they act on the server as a whole.
			string[] args = new String[] {};

			InvokeMailAPI("EStartMailServer", args, out m_stdout);
		}

		/// <summary>
		/// Stop the mail service.
		/// </summary>
		public override void Stop()
		{
			ActionLog.Info(_( "MSGID_WVH_139E2830"), new string[] {});

			string[] args = new String[] {};

			InvokeMailAPI("EStopMailServer", args, out m_stdout);
		}

		#endregion ServiceComponentInstance
	}
}
