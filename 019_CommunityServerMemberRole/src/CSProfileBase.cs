/*
 * Wraps one ProfileBase, fixed at construction, behind the IProfileBase interface. Property reads,
 * writes and Save are forwarded to it unchanged.
 */
using Microsoft.ScalableHosting.Profile;

using CommunityServer.Components;

namespace CommunityServer.MemberRole{
	public class CSProfileBase : IProfileBase
	{
		private ProfileBase _pb;

		public CSProfileBase(ProfileBase pb)
		{
			_pb = pb;
		}

		public object GetPropertyValue(string propertyKey)
		{
			return _pb.GetPropertyValue(propertyKey);
		}

		public void SetPropertyValue(string propertyKey, object obj)
		{
			_pb.SetPropertyValue(propertyKey, obj);
		}

		public void Save()
		{
			_pb.Save();
		}

	}
}
