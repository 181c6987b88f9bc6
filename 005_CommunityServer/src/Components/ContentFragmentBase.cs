/*
 * Base class for content fragments. It implements IContentFragment explicitly, and each interface
 * member forwards to a public abstract or virtual member, so subclasses override ordinary members
 * rather than interface ones. The fragment ID and order number are stored here and can be reached
 * only through the interface.
 */
using System;

namespace CommunityServer.Components
{
	public abstract class ContentFragmentBase : IContentFragment
	{
		private Guid _id;
		private int _orderNumber;
		public abstract void AddContentControls( System.Web.UI.Control control );
		public abstract string FragmentName { get; }
		public abstract string FragmentDescription { get; }
		/// <summary>
		/// Returns null by default, which GetRelatedApplicationTypes passes straight on to
		/// interface callers.
		/// </summary>
		public virtual ApplicationType[] GetApplicationTypes() { return null; }
		/// <summary>
		/// The header defaults to the fragment name, and the "more" URL defaults to an empty
		/// string.
		/// </summary>
		public virtual string GetFragmentHeader( System.Web.UI.Control control ) { return FragmentName; }
		public virtual string GetFragmentMoreUrl( System.Web.UI.Control control ) { return string.Empty; }
		#region IContentFragment Members

		void IContentFragment.AddContentControls( System.Web.UI.Control control )
		{
			AddContentControls( control );
		}

		string IContentFragment.GetFragmentHeader( System.Web.UI.Control control )
		{
			return GetFragmentHeader( control );
		}

		string IContentFragment.GetFragmentMoreUrl( System.Web.UI.Control control )
		{
			return GetFragmentMoreUrl( control );
		}

		Guid IContentFragment.FragmentID
		{
			get { return _id; }
			set { _id = value; }
		}

		int IContentFragment.OrderNumber
		{
			get { return _orderNumber; }
			set { _orderNumber = value; }
		}

		string IContentFragment.FragmentName
		{
			get { return FragmentName; }
		}

		string IContentFragment.FragmentDescription
		{
			get { return FragmentDescription; }
		}

		ApplicationType[] IContentFragment.GetRelatedApplicationTypes()
		{
			return GetApplicationTypes();
		}

		#endregion
	}
}
