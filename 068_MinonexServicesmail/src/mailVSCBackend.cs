 
/*
 * Gives the organisation-level mail pages typed access to backend operations. Each method packs
 * its arguments into an object array, calls the inherited Invoke with the operation's name and
 * casts the result to the expected type. It covers domain aliases, distribution lists and their
 * members, mailing lists and their members, spam filters, the catch-all user and the mail URL. The
 * Config field carries the component's settings alongside.
 */
using Minonex.WVH.ServiceFrontendPlugin;
 
namespace Minonex.Services.mail
{
	public class mailVSCBackend : VirtualServiceComponentBackendWrapper
	{
		public mailVSCConfig Config;
		public mailVSCBackend () { }

		public DomainAlias [] GetDomainAliasList () {
			// Invoke returns object, so the cast throws InvalidCastException if the backend
			// returns any other type. A null result passes the cast as null.
			return (DomainAlias [])Invoke ("GetDomainAliasList", new object [] {});
		}
      
		public void AddDomainAlias (string DomainAlias) {
			// The first argument to Invoke is the operation name, and the array holds that
			// operation's arguments in order.
			Invoke ("AddDomainAlias", new object[] {DomainAlias});
		}

		public void DeleteDomainAlias (string DomainAlias) {
			Invoke ("DeleteDomainAlias", new object[] {DomainAlias});
		}

		public DistributionList [] GetDistributionListList () {
			return (DistributionList [])Invoke ("GetDistributionListList", new object [] {});
		}
      
		public void AddDistributionList (string DistributionList) {
			Invoke ("AddDistributionList", new object[] {DistributionList});
		}

		public void DeleteDistributionList (string DistributionList) {
			Invoke ("DeleteDistributionList", new object[] {DistributionList});
		}

		public DistributionListMember [] GetDistributionListMemberList (string DistributionList) {
			return (DistributionListMember [])Invoke ("GetDistributionListMemberList", new object [] {DistributionList});
		}
      
		/// <summary>
		/// Arguments go in list-then-member order, the same order the member page passes them.
		/// </summary>
		public void AddDistributionListMember (string DistributionList, string MemberAddress) {
			Invoke ("AddDistributionListMember", new object[] {DistributionList, MemberAddress});
		}

		public void DeleteDistributionListMember (string DistributionList, string MemberAddress) {
			Invoke ("DeleteDistributionListMember", new object[] {DistributionList, MemberAddress});
		}

		public MailingList [] GetMailingListList () {
			return (MailingList [])Invoke ("GetMailingListList", new object [] {});
		}

		public void AddMailingList (string MailingList) {
			Invoke ("AddMailingList", new object[] {MailingList});
		}

		public void DeleteMailingList (string MailingList) {
			Invoke ("DeleteMailingList", new object[] {MailingList});
		}

		public MailingListMember [] GetMailingListMemberList (string MailingList) {
			return (MailingListMember [])Invoke ("GetMailingListMemberList", new object [] {MailingList});
		}
      
		public void AddMailingListMember (string MailingList, MailingListMember mailingListMember) {
			// Unlike the other add methods, this one passes a MailingListMember object rather than
			// a plain address string.
			Invoke ("AddMailingListMember", new object[] {MailingList, mailingListMember});
		}

		public void DeleteMailingListMember (string MailingList, string MailingListMemberEmail) {
			Invoke ("DeleteMailingListMember", new object[] {MailingList, MailingListMemberEmail});
		}

		public SpamFilter [] GetSpamFilterList () {
			return (SpamFilter [])Invoke ("GetSpamFilterList", new object [] {});
		}
    
		public void AddSpamFilter (string SpamFilterAddress) {
			Invoke ("AddSpamFilter", new object[] {SpamFilterAddress});
		}

		public void DeleteSpamFilter (string SpamFilterAddress) {
			Invoke ("DeleteSpamFilter", new object[] {SpamFilterAddress});
		}
    
		public void SetCatchallUser (string strUser) {
			Invoke ("SetCatchallUser", new object[] {strUser});
		}

		public string GetCatchallUser () {
			return (string)Invoke ("GetCatchallUser", new object [] {});
		}

		public string GetMailUrl () {
			return (string)Invoke ("GetMailUrl",new object[] {});
		}
	}
}
