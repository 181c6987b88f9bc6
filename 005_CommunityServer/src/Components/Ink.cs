namespace CommunityServer.Components
{
	/// <summary>
	/// Stores the ink drawings posts carry (see InkData).
	/// </summary>
	public static class Ink
	{
		/// <summary>
		/// Stores a new drawing and gives its ID.
		/// </summary>
		public static int Add(InkData ink)
		{
			InkData stored = CommonDataProvider.Instance().CreateUpdateDeleteInkData(ink, DataProviderAction.Create);
			if (stored != null)
				ink.InkID = stored.InkID;
			return ink.InkID;
		}

		public static void Update(InkData ink)
		{
			CommonDataProvider.Instance().CreateUpdateDeleteInkData(ink, DataProviderAction.Update);
		}

		public static void Delete(InkData ink)
		{
			CommonDataProvider.Instance().CreateUpdateDeleteInkData(ink, DataProviderAction.Delete);
		}

		/// <summary>
		/// The drawing, or null when there is none with that ID.
		/// </summary>
		public static InkData Get(int inkID)
		{
			if (inkID <= 0)
				return null;
			return CommonDataProvider.Instance().GetInkData(inkID);
		}
	}
}
