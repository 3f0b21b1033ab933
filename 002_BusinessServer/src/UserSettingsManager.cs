/*
 * Keeps the user's settings as strings in a cache held by the base settings manager, with typed
 * properties that convert on each read and write. Every getter and setter takes the _syncRoot
 * lock, so reads and writes from different threads are serialized. Dates and integers are written
 * and parsed with the invariant culture, so what a setter writes, the matching getter reads back.
 * Booleans are stored as bool.ToString text, and most getters treat any text other than "True" as
 * false. InitializeSettings runs the base defaults first and then overwrites the keys specific to
 * this class.
 */
using System;
using System.Globalization;

namespace BusinessServer
{
	public sealed class UserSettingsManager : SettingsManager<UserSettingsManager>
	{
		// Nested type(s) --------------------------------------------------
		#region MarketPropertiesTabKind

		public enum MarketPropertiesTabKind
		{
			Market,
			Symbols,
			Intermarket,
			Correlation,
			Seasonality
		}
		#endregion

		// Constructor(s) --------------------------------------------------
		private UserSettingsManager()
		{
			// The constructor is private, so it runs only through Instance. It takes the settings
			// file path from the PathManager singleton at that moment.
			_filePath = Shared.ThreadsafeSingleton<Shared.PathManager>.Instance.UserSettingsFilePath;
		}

		#region Initializer

		/// <summary>
		/// The base call must come first, because the writes below are meant to replace its
		/// defaults. The template key is written only when a standard template exists; otherwise it
		/// keeps whatever the base set.
		/// </summary>
		protected override void InitializeSettings()
		{
			// Let the base populate with defaults
			base.InitializeSettings();

			// Override any UserSettings-specific defaults
			if (null != DataMgr.StandardTemplate)
			{
				cache.SetValue(@"DefaultTemplate", DataMgr.StandardTemplate.RefID.ToString());
			}
			// No initial SearchHistory
			cache.SetValue(@"SearchHistory", string.Empty);

			cache.SetValue(@"DefaultBarRange", string.Empty);
			cache.SetValue(@"DefaultBarDuration", string.Empty);
			// Both custom dates start at DateTime.MinValue.
			cache.SetValue(@"CustomDateFrom", DateTime.MinValue.ToString());
			cache.SetValue(@"CustomDateTo", DateTime.MinValue.ToString());

			cache.SetValue(@"MarketPropertiesTab", string.Empty);
			cache.SetValue(@"MarketPropertiesShowGraph", false.ToString());
			// The seeded "0" equals the value the getter falls back to on unparsable text.
			cache.SetValue(@"MarketPropertiesGraphColorMapping", "0");
		}

		#endregion

		#region Public properties

        public Guid DefaultTemplate
		{
            get
            {
                lock (_syncRoot)
                {
                    string guidStr = cache.GetValue("DefaultTemplate");
                    // A null or empty stored value gives Guid.Empty. Any other text goes to
                    // Guid.Parse, which throws FormatException if it is not a GUID.
                    if (string.IsNullOrEmpty(guidStr))
                    {
                        return Guid.Empty;
                    }
                    return Guid.Parse(guidStr);
                }
            }
            set
            {
                lock (_syncRoot)
                {
                    cache.SetValue(@"DefaultTemplate", value.ToString());
                }
            }
		}

		public string DefaultBarRange
		{
			get { lock (_syncRoot)
				{
					return cache.GetValue(@"DefaultBarRange");
				}
			}
			set { lock (_syncRoot)
				{
					cache.SetValue(@"DefaultBarRange", value);
				}
			}
		}

		public DateTime CustomDateFrom
		{
			get
			{
				lock (_syncRoot)
				{
					DateTime dateFrom;
					// If the stored text does not parse as an invariant-culture date, the getter
					// returns DataModel.Entity.BaseStartDate instead.
					if (!DateTime.TryParse(cache.GetValue(@"CustomDateFrom"),
									  CultureInfo.InvariantCulture, DateTimeStyles.None, out dateFrom))
					{
						dateFrom = DataModel.Entity.BaseStartDate;
					}

					return dateFrom;
				}
			}
			set
			{
				lock (_syncRoot)
				{
					// Writing with the invariant culture keeps the value readable by the getter's
					// invariant parse, whatever the machine's culture.
					cache.SetValue(@"CustomDateFrom", value.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		public DateTime CustomDateTo
		{
			get
			{
				lock (_syncRoot)
				{
					DateTime dateTo;
					// The parse result is ignored here. On failure TryParse leaves dateTo at
					// DateTime.MinValue, so that is what the getter returns, not BaseStartDate as
					// in CustomDateFrom.
					DateTime.TryParse(cache.GetValue(@"CustomDateTo"),
									  CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTo);


                    return dateTo;
                }
			}
			set
			{
				lock (_syncRoot)
				{
					cache.SetValue(@"CustomDateTo", value.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		public bool IsCustomDateToNow
		{
			get
			{
				lock (_syncRoot)
				{
					bool isNow;
					// A missing or unparsable value reads as false, because TryParse leaves isNow
					// false on failure.
					bool.TryParse(cache.GetValue(@"IsCustomDateToNow"), out isNow);
					return isNow;
				}
			}
			set
			{
				lock (_syncRoot)
				{
					// bool.ToString writes "True" or "False", which bool.TryParse in the getter
					// reads back.
					cache.SetValue(@"IsCustomDateToNow", value.ToString());
				}
			}
		}

		/// <summary>
		/// Whether the user lets crash reports be sent; any stored text other than "True" reads as
		/// false.
		/// </summary>
		public bool CrashReporting
		{
			get
			{
				lock (_syncRoot)
				{
					return cache.GetValue(@"CrashReporting") == true.ToString();
				}
			}
			set
			{
				lock (_syncRoot)
				{
					cache.SetValue(@"CrashReporting", value.ToString());
				}
			}
		}

		public bool CustomContractExpirations
		{
			get
			{
				bool retval;
				lock (_syncRoot)
				{
					// The flag reads true only when the stored text is exactly "True", as
					// bool.ToString writes it. A missing key or any other text reads false.
					retval = cache.GetValue(@"CustomContractExpirations") == true.ToString();
				}

				return retval;
			}
			set
			{
				lock (_syncRoot)
				{
					cache.SetValue(@"CustomContractExpirations", value.ToString());
				}
			}
		}

		public string DefaultBarDuration
		{
			get { lock (_syncRoot)
				{
					return cache.GetValue(@"DefaultBarDuration");
				}
			}
			set { lock (_syncRoot)
				{
					cache.SetValue(@"DefaultBarDuration", value);
				}
			}
		}

		/// <summary>
		/// Previous search (matching root symbol, description, start of string).
		/// </summary>
		public string SearchHistory
		{
			get { lock (_syncRoot)
				{
					return cache.GetValue(@"SearchHistory");
				}
			}
			set { lock (_syncRoot)
				{
					cache.SetValue(@"SearchHistory", value);
				}
			}
		}

		/// <summary>
		/// Previous indicator search (matching root symbol, description, start of string).
		/// </summary>
		public string IndicatorSearchHistory
		{
			get
			{
				lock (_syncRoot)
				{
					return cache.GetValue(@"IndicatorSearchHistory");
				}
			}
			set
			{
				lock (_syncRoot)
				{
					cache.SetValue(@"IndicatorSearchHistory", value);
				}
			}
		}

		/// <summary>
		/// Current MarketProperties tab.
		/// </summary>
		public string MarketPropertiesTab
		{
			get { lock (_syncRoot)
				{
					return cache.GetValue(@"MarketPropertiesTab");
				}
			}
			set { lock (_syncRoot)
				{
					cache.SetValue(@"MarketPropertiesTab", value);
				}
			}
		}

		/// <summary>
		/// Show the graph on the MarketProperties' Market tab.
		/// </summary>
		public bool MarketPropertiesShowGraph
		{
			get
			{
				bool retval;
				lock (_syncRoot)
				{
					retval = cache.GetValue(@"MarketPropertiesShowGraph") == true.ToString();
				}
				return retval;
			}
			set { lock (_syncRoot)
				{
					cache.SetValue(@"MarketPropertiesShowGraph", value.ToString());
				}
			}
		}

		/// <summary>
		/// Show the graph color mapping on the MarketProperties' Market tab.
		/// </summary>
		public int MarketPropertiesGraphColorMapping
		{
			get
			{
				lock (_syncRoot)
				{
					int retval;
					// A missing or non-integer value gives 0.
					if (int.TryParse(cache.GetValue(@"MarketPropertiesGraphColorMapping"), NumberStyles.Integer, CultureInfo.InvariantCulture, out retval))
					{
						return retval;
					}
					return 0;
				}
			}
			set { lock (_syncRoot)
				{
					cache.SetValue(@"MarketPropertiesGraphColorMapping", value.ToString(CultureInfo.InvariantCulture));
				}
			}
		}

		/// <summary>
		/// Correllation period on the MarketProperties' Intermarket tab.
		/// </summary>
		public int MarketPropertiesCorrelationPeriod
		{
			get
			{
				lock (_syncRoot)
				{
					int retval;
					// InitializeSettings here seeds no value for this key. Until something sets
					// it, the getter depends on what the base stored, and it falls back to 0 when
					// the text does not parse.
					if (int.TryParse(cache.GetValue(@"MarketPropertiesCorrelationPeriod"), NumberStyles.Integer, CultureInfo.InvariantCulture, out retval))
					{
						return retval;
					}
					return 0;
				}
			}
			set { lock (_syncRoot)
				{
					cache.SetValue(@"MarketPropertiesCorrelationPeriod", value.ToString(CultureInfo.InvariantCulture));
				}
			}
		}
		#endregion

		#region Class overrides

		/// <summary>
		/// Display name of these settings.
		/// </summary>
		/// <returns></returns>
		protected override string GetName()
		{
			return @"User settings";
		}
		#endregion

		/// <summary>
		/// The static initializer builds the single instance once, when the class is first used. It
		/// calls the private constructor, which reads the file path.
		/// </summary>
		public static UserSettingsManager Instance { get; } = new UserSettingsManager();
    }
}
