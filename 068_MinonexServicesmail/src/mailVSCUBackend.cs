/*
 * Gives user-level mail pages typed access to backend operations for forwards, the autoresponder,
 * user aliases and the user's mail name and URL. Each method forwards to the inherited Invoke with
 * the operation name and an argument array, then casts any result to the expected type.
 */
using Minonex.WVH.ServiceFrontendPlugin;

namespace Minonex.Services.mail
{
	public class mailVSCUBackend : VirtualServiceComponentUserBackendWrapper
	{
		public mailVSCUConfig Config;
		public mailVSCUBackend () { }

		public ForwardAddress [] GetForwardList () {
			return (ForwardAddress []) Invoke ("GetForwardList", new object [] {});
		}

		public void AddForward (string Forward) {
			Invoke ("AddForward", new object[] {Forward});
		}

		public void DeleteForward (string Forward) {
			Invoke ("DeleteForward", new object[] {Forward});
		}

		public AutoResponder GetAutoResponder () {
			// A single AutoResponder is read and written as a whole, not as a list.
			return (AutoResponder) Invoke ("GetAutoResponder", new object [] {});
		}

		public void SetAutoResponder (AutoResponder autoResponder) {
			Invoke ("SetAutoResponder", new object[] {autoResponder});
		}

		public UserAlias [] GetUserAliasList () {
			return (UserAlias [])Invoke ("GetUserAliasList", new object [] {});
		}
      
		public void AddUserAlias (string UserAlias) {
			Invoke ("AddUserAlias", new object[] {UserAlias});
		}

		public void DeleteUserAlias (string UserAlias) {
			Invoke ("DeleteUserAlias", new object[] {UserAlias});
		}

		public string GetMailUser () {
			return (string)Invoke ("GetMailUser", new object [] {});
		}

		public string GetMailUserUrl () {
			return (string)Invoke ("GetMailUserUrl",new object[] {});
		}
	}
}
