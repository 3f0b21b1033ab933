using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BusinessServer;
using Utility.Logging;

namespace ModelView
{
	/// <summary>
	/// The newest data date of each exchange, read from the data service's exchange schedules
	/// (DownloadTODS). While a refresh cycle runs they are read again every five minutes, and
	/// OnRefresh follows each read.
	/// </summary>
	internal sealed class ExchangeLiveData
	{
		private static readonly TimeSpan RefreshInterval = TimeSpan.FromMinutes(5);
		private readonly object _sync = new object();
		private Timer _timer;
		private IReadOnlyList<ExchangeData> _exchanges = new ExchangeData[0];

		internal sealed class ExchangeData
		{
			public ExchangeData(long id, DateTime? dataDate)
			{
				Id = id;
				DataDate = dataDate;
			}

			public long Id { get; }

			/// <summary>
			/// Local time of the exchange's last data pull; null when there has been none.
			/// </summary>
			public DateTime? DataDate { get; }
		}

		public event EventHandler OnRefresh;

		public IReadOnlyList<ExchangeData> Exchanges => _exchanges;

		/// <summary>
		/// Reads the current dates, so the views tracked later record the dates they were loaded
		/// with.
		/// </summary>
		public void Initialize() => Read();

		public void StartRefreshCycle()
		{
			lock (_sync)
			{
				if (_timer == null)
					_timer = new Timer(_ => Refresh(), null, RefreshInterval, RefreshInterval);
			}
		}

		public void StopRefreshCycle()
		{
			lock (_sync)
			{
				_timer?.Dispose();
				_timer = null;
			}
		}

		/// <summary>
		/// DateTime.MinValue for an unknown exchange or one without a data pull.
		/// </summary>
		public DateTime GetDataDate(long exchangeId) =>
			Exchanges.FirstOrDefault(exchange => exchange.Id == exchangeId)?.DataDate ?? DateTime.MinValue;

		private void Refresh()
		{
			Read();
			OnRefresh?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Without credentials or on a failure the dates read last are kept.
		/// </summary>
		private void Read()
		{
			try
			{
				var schedules = DownloadTODS.GetExchangeSchedulesFromTODS();
				if (schedules != null)
					_exchanges = schedules.Select(s => new ExchangeData(s.ExchangeID, s.LastPullDateTimeUTCField?.ToLocalTime())).ToList();
			}
			catch (Exception ex)
			{
				Log.Warning(ex, "The exchanges' data dates could not be read");
			}
		}
	}
}
