using System;
using Shared.TODataService;

namespace ModelView.Loaders
{
	/// <summary>
	/// The vendor's site, which serves the data service and its shop.
	/// </summary>
	internal static class ServicePointsHelperInfo
	{
		/// <summary>
		/// The scheme and host of the data service's address; empty while none is set.
		/// </summary>
		public static string GetCoreSite() =>
			string.IsNullOrEmpty(DataServiceClient.Address) ? string.Empty : new Uri(DataServiceClient.Address).GetLeftPart(UriPartial.Authority);
	}

	/// <summary>
	/// Where in the program a shop link was opened, as the shop's placement parameter tells it.
	/// </summary>
	internal static class ShopPlacement
	{
		public const string BuyServicePointsAccessExtentErrorControl = nameof(BuyServicePointsAccessExtentErrorControl);
	}
}
