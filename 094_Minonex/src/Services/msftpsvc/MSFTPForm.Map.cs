using System.Collections;

namespace Minonex.Services.msftpsvc
{
	// The other half of the partial MSFTPForm: the mapping LoadForm(MSFTPVSCConfig) calls, the
	// reverse of mapTomsftpsvcMetaProperties (same row keys as LoadForm()).
	public partial class MSFTPForm
	{
		public SortedList mapFrommsftpsvcMetaProperties(MSFTPVSCConfig info)
		{
			SortedList values = new SortedList();
			values.Add("URL", info.URL);
			values.Add("SiteLogs", info.SiteLogs);
			values.Add("AllowAnonymous", info.AnonymousConnections);
			values.Add("ConnectionTimeout", info.Timeout);
			// The unlimited connection count reads as unlimited (-1) in the form.
			values.Add("MaxConnections", info.MaxConnections >= UNLIMITED_CONNECTIONS ? -1 : info.MaxConnections);
			values.Add("FTPPort", info.FtpPort);
			values.Add("LogType", info.LogType);
			values.Add("Read", info.IISPermRead);
			values.Add("Write", info.IISPermWrite);
			values.Add("MessageWelcome", info.MessageWelcome);
			values.Add("MessageExit", info.MessageExit);
			values.Add("MessageMaxClients", info.MessageMaxClients);
			return values;
		}
	}
}
