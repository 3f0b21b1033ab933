using System.Collections.ObjectModel;
using System.Linq;
using BusinessServer;
using ModelView.Models;

namespace ModelView.ViewModel.Rollover
{
	/// <summary>
	/// The rollover view's model: the futures' category types as the tree's roots, with their
	/// categories and markets below them, and whether the futures roll over by the custom rules
	/// (UserSettingsManager) rather than by the data service's dates.
	/// </summary>
	internal sealed class RolloverMainViewModel : ObservableModelBase
	{
		private bool useCustomRollovers;

		public ObservableCollection<ViewCategoryType> CategoryTypes { get; } = new ObservableCollection<ViewCategoryType>();

		public bool UseCustomRollovers
		{
			get => useCustomRollovers;
			set => SetProperty(ref useCustomRollovers, value);
		}

		public void Load()
		{
			UseCustomRollovers = UserSettingsManager.Instance.CustomContractExpirations;
			CategoryTypes.Clear();
			var groups = MarketManager.Instance.GetAllComplexMarkets()
				.Select(market => market.CategoryId).Distinct()
				.Select(categoryId => MarketManager.Instance.GetGroupByCategoryId(categoryId, false))
				.Where(group => group != null && group.IsFuture)
				.GroupBy(group => group.Id).Select(same => same.First());
			foreach (var group in groups)
			{
				var type = new ViewCategoryType(group);
				CategoryTypes.Add(type);
				type.GetChildren();
			}
		}

		public void Save()
		{
			UserSettingsManager.Instance.CustomContractExpirations = UseCustomRollovers;
			UserSettingsManager.Instance.Save();
		}
	}
}
