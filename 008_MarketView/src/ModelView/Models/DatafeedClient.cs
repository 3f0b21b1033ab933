using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BusinessServer;
using DataModel;
using Shared;
using Utility.Logging;

namespace ModelView.Models
{
	/// <summary>
	/// The offline side of the data feed, over BusinessMgr: downloads daily bars into the local
	/// bars cache, and once a day, when the data service's last data pull of the exchanges has
	/// passed (the market close), clears that cache out unless a TimeMarketClosed handler holds it.
	/// </summary>
	internal sealed class DatafeedClient
	{
		private static readonly TimeSpan CheckInterval = TimeSpan.FromMinutes(1);
		private readonly Lazy<TimeSpan?> closeTimeUtc = new Lazy<TimeSpan?>(ReadCloseTime);
		private readonly System.Threading.Timer timer;
		private DateTime lastClearout = DateTime.UtcNow.Date;

		private DatafeedClient()
		{
			timer = new System.Threading.Timer(_ => CheckMarketClose(), null, CheckInterval, CheckInterval);
		}

		public static DatafeedClient Instance { get; } = new DatafeedClient();

		/// <summary>
		/// Raised at the market close before the cache is cleared out; setting Cancel holds the
		/// clearout until the next check.
		/// </summary>
		public event CancelEventHandler TimeMarketClosed;

		/// <summary>
		/// True once today's last data pull (UTC) has passed; false while the schedules are unknown.
		/// </summary>
		public bool IsTimeMarketClosed => closeTimeUtc.Value is TimeSpan close && DateTime.UtcNow.TimeOfDay >= close;

		/// <summary>
		/// The bars cache skips what it already holds, so a download starts at the requested date.
		/// </summary>
		public DateTime GetLocalDataStart(DateTime start, BarDuration duration, long marketId, DateTime today, bool isDelayed) => start;

		public void DownloadOfflineData(IEnumerable<Symbol> symbols, BarDuration duration, DateTime from, DateTime to) =>
			BusinessMgr.Instance.GetBarsInBatch(symbols, duration, from, to);

		public void DownloadOfflineData(Symbol symbol, ComplexMarket market, BarDuration duration, DateTime from, DateTime to) =>
			DownloadOfflineData(new[] { symbol }, duration, from, to);

		private void CheckMarketClose()
		{
			if (!IsTimeMarketClosed || lastClearout == DateTime.UtcNow.Date)
				return;
			var args = new CancelEventArgs();
			TimeMarketClosed?.Invoke(this, args);
			if (args.Cancel)
				return;
			lastClearout = DateTime.UtcNow.Date;
			BusinessMgr.Instance.ClearCache();
		}

		private static TimeSpan? ReadCloseTime()
		{
			try
			{
				return DownloadTODS.GetExchangeSchedulesFromTODS()?.Max(schedule => schedule.DataPullTimeUTCField);
			}
			catch (Exception ex)
			{
				Log.Warning(ex, "The exchange schedules could not be read");
				return null;
			}
		}
	}
}
