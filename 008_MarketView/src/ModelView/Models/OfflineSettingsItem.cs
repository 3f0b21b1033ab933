/*
 * Defines items that track whether a piece of content (a portfolio path or a category type) is
 * available offline, with a status, last-sync time, last error and download progress. Setting
 * LastUpdate, Status or ProgressPct raises a change notification for StatusText, so bound views
 * refresh the derived text. Copy clones the shared state into a new instance, and subclasses add
 * their own key. ExpireIfStale can move a stale item to Disabled.
 */
using System;
using MarketView;
using System.Xml.Serialization;
using static Utility.Helpers.ValueHelper;

namespace ModelView.Models
{
	public abstract class OfflineSettingsItem : ObservableModelBase
	{
		protected OfflineSettingsItem()
		{
		}

		private DateTime? _LastUpdate;
		public DateTime? LastUpdate
		{
			get => _LastUpdate;
			set
			{
				if (SetProperty(ref _LastUpdate, value, nameof(LastUpdate)))
					OnPropertyChanged(nameof(StatusText));
			}
		}

		private string _LastErrorMessage;
		public string LastErrorMessage
		{
			get => _LastErrorMessage;
			set => SetProperty(ref _LastErrorMessage, value, nameof(LastErrorMessage));
		}

		private OfflineStatus _Status;
		public OfflineStatus Status
		{
			get => _Status;
			set
			{
				if (SetProperty(ref _Status, value, nameof(Status)))
				{
					// Logged only when the value actually changes, because SetProperty returns
					// false for an equal value.
					Logger.TraceMessage($"Changing {nameof(Status)} to {value}");
					OnPropertyChanged(nameof(StatusText));
				}
			}
		}
        public override string ToString()
        {
			return $"{ItemName}: {Status}";
		}

		public abstract string ItemName { get; }

		[XmlIgnore]
		public string StatusText
		{
			get
			{
				switch (Status)
				{
					case OfflineStatus.UpdateFailed:
						return "Update failed";

					case OfflineStatus.DownloadInProgress:
						// ProgressPct is raised for StatusText, so this text tracks download
						// progress.
						return $"Download in progress ({ProgressPct}% complete)";

					case OfflineStatus.NotUpToDate:
						if (LastUpdate == null)
							return $"{ItemName} needs to be updated for offline availability";
						else
						{
							var diff = DateTime.Now - LastUpdate.Value;
							// Days are rounded, so a gap of 1.6 days reads as 2 days ago.
							return $"{ItemName} contents are out-of-date; they were last synchronized {Math.Round(diff.TotalDays)} days ago";
						}

					case OfflineStatus.UpToDate:
						{
							// A null LastUpdate becomes DateTime.MinValue here, which gives a very
							// large hour count.
							var diff = DateTime.Now - LastUpdate.GetValueOrDefault();
							return $"{ItemName} contents are up-to-date; they were last synchronized {Math.Round(diff.TotalHours)} hours ago";
						}

					case OfflineStatus.Disabled:
						return "Not enabled for offline use";

					default:
						return "Unknown status";
				}
			}
		}

		public virtual T Copy<T>() where T : OfflineSettingsItem, new()
		{
			var ret = new T();

			// Status goes through its setter, so the new instance logs and notifies. The other
			// fields are written directly without notification. ProgressPct is not copied.
			ret.Status = Status;
			ret._LastErrorMessage = _LastErrorMessage;
			ret._LastUpdate = _LastUpdate;

			return ret;
		}

		public abstract string ItemKey { get; }

		private int _ProgressPct;
		[XmlIgnore]
		public int ProgressPct
		{
			get => _ProgressPct;
			set
			{
				if (SetProperty(ref _ProgressPct, value, nameof(ProgressPct)))
					OnPropertyChanged(nameof(StatusText));
			}
		}

		internal void ExpireIfStale()
		{
			// A download in progress is never expired.
			if (Status == OfflineStatus.DownloadInProgress)
				return;

			// No LastUpdate counts as infinitely old, so the item is disabled.
			var lastUpdateDateTime = LastUpdate ?? DateTime.MinValue;
			var daysSinceLastUpdate = (DateTime.Now - lastUpdateDateTime).TotalDays;

			if (daysSinceLastUpdate < 3)
			{
				// Walks forward one day at a time until the weekday matches today, taking one day
				// off for each Saturday or Sunday passed. For example, Friday 17:00 to Monday
				// 09:00 is 2.67 days, reduced to 0.67, so the item stays enabled.
				while (lastUpdateDateTime.DayOfWeek != DateTime.Now.DayOfWeek)
				{
					if (lastUpdateDateTime.DayOfWeek.In(DayOfWeek.Saturday, DayOfWeek.Sunday))
						daysSinceLastUpdate--;

					lastUpdateDateTime = lastUpdateDateTime.AddDays(1);
				}
			}

			if (daysSinceLastUpdate > 1)
				Status = OfflineStatus.Disabled;
		}
	}

	public class PortfolioOfflineSettingsItem : OfflineSettingsItem
	{
		private string _PortfolioPath;

		public PortfolioOfflineSettingsItem()
		{ }

		public PortfolioOfflineSettingsItem(string portfolioPath)
		{
			PortfolioPath = portfolioPath;
		}

		public string PortfolioPath
		{
			get => _PortfolioPath;
			set => _PortfolioPath = value;
		}

		/// <summary>
		/// The display name is derived from the path, while ItemKey keeps the raw path.
		/// </summary>
		public override string ItemName => PortfolioPath.DisplayNameFromServerName();

		public override string ItemKey => PortfolioPath;

		public override T Copy<T>()
		{
			var ret = base.Copy<T>();

			// The base creates T, so the path is copied only when T is this type.
			if (ret is PortfolioOfflineSettingsItem poi)
				poi.PortfolioPath = PortfolioPath;

			return ret;
		}
	}

	public class CategoryTypeOfflineSettingsItem : OfflineSettingsItem
	{
		private string _CategoryTypeName;

		public CategoryTypeOfflineSettingsItem()
		{ }

		public CategoryTypeOfflineSettingsItem(string categoryTypeName)
		{
			CategoryTypeName = categoryTypeName;
		}

		public string CategoryTypeName
		{
			get => _CategoryTypeName;
			set => _CategoryTypeName = value;
		}

		public override string ItemName => CategoryTypeName;

		public override string ItemKey => CategoryTypeName;

		public override T Copy<T>()
		{
			var ret = base.Copy<T>();

			if (ret is CategoryTypeOfflineSettingsItem coi)
				coi.CategoryTypeName = CategoryTypeName;

			return ret;
		}
	}
}
