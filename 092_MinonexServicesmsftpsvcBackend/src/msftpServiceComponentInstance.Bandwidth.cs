using System;
using Minonex.Lib;
using Minonex.WVH;
using Minonex.WVH.ServiceBackendPlugin;
using Minonex.RemoteService;

namespace Minonex.Services.msftpsvc.Backend
{
	// The FTP server's bandwidth sampling interval (hours), kept like the web server's in HKLM\<panel key>\BandWidthMonitoring
	// (the usage pages and the WebHosting server object read it).
	public partial class msftpServiceComponentInstance
	{
		const string c_bandwidthvaluename = "MSFTPSVCBWidthCollectInterval";

		private RemoteUtilitiesInterface Utilities
		{
			get
			{
				if (Constants.APPLIANCE_MODE)
					return new Minonex.RemoteService.Utilities();
				return (RemoteUtilitiesInterface)Activator.GetObject(typeof(RemoteUtilitiesInterface), "tcp://" + Data.ServerName + ":19638/Utilities");
			}
		}

		[SvcMethod(UpdateMode.UNIFY)]
		public void UpdateBWTimeInterval(int timeInterval)
		{
			ActionLog.Info("Setting {0}\\{1} to {2}", Constants.SDPKEY + @"\BandWidthMonitoring", c_bandwidthvaluename, timeInterval.ToString());
			Utilities.UpdateHKLMRegistryKey(Constants.SDPKEY + @"\BandWidthMonitoring", c_bandwidthvaluename, timeInterval.ToString());
		}

		[SvcMethod(UpdateMode.UNIFY)]
		public string GetBWTimeInterval()
		{
			return Utilities.GetHKLMRegistryKey(Constants.SDPKEY + @"\BandWidthMonitoring", c_bandwidthvaluename);
		}
	}
}
