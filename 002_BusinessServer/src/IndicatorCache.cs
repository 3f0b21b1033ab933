/*
 * Holds the business server's indicator definitions, with their chart lines and grid columns keyed
 * by item key, and reads and writes all three as one XML document. ReadXml loads three optional
 * sections in order (Indicators, Lines, Columns), drops indicators that are optional or whose
 * signature does not match, and then patches files saved by older versions. The UI-facing methods
 * add, replace and remove entries and hand out IDs as the current maximum plus one. The copy
 * methods split the cache into originals and copies by CopyId, or merge copies back in, through
 * BuildSubCache. The default-line and default-column tables fill in entries that are missing for
 * known item keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using DataModel;
using Shared;
using Utility.Helpers;
using Utility.Logging;

namespace BusinessServer
{
	/// <summary>
	/// One cache instance owns three collections that are kept in step: removing or replacing an
	/// indicator also removes the lines and columns that belong to it.
	/// </summary>
	[Serializable]
	public class IndicatorCache : IXmlSerializable
	{
		#region Fields

		/// <summary>
		/// Not readonly because SetIndicators swaps the whole list; GetIndicators returns this same
		/// list, so a caller's edits change the cache.
		/// </summary>
		private List<Indicator> indicators;
		/// <summary>
		/// Keyed by Line.ItemKey; Dictionary.Add throws on a repeated key, so every insert path
		/// checks for or overwrites an existing key.
		/// </summary>
		private readonly Dictionary<string, Line> lines;
		/// <summary>
		/// Keyed by Column.ItemKey, with the same duplicate-key rule as lines.
		/// </summary>
		private readonly Dictionary<string, Column> columns;

		#endregion

		#region Construction

		/// <summary>
		/// All collections start empty; ReadXml adds to them, so reading into an instance that is
		/// already filled appends to what is there.
		/// </summary>
		public IndicatorCache()
		{
			indicators = new List<Indicator>();
			lines = new Dictionary<string, Line>();
			columns = new Dictionary<string, Column>();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Set only by ReadXml; stays null when the attribute is absent, which turns off the
		/// version patches.
		/// </summary>
		public string VersionAttribute { get; private set; }

		#endregion

		#region IXmlSerializable Implementation

		public System.Xml.Schema.XmlSchema GetSchema()
		{
			return null;
		}

		public void ReadXml(System.Xml.XmlReader reader)
		{
			// The attribute has to be read while the reader is still on the root start element,
			// because ReadStartElement moves past it.
			this.VersionAttribute = reader.GetAttribute("Version");

			reader.ReadStartElement();

			if (reader.IsStartElement("Indicators"))
			{
				reader.MoveToContent();

				// When this succeeds, the loop ends with ReadToNextSibling returning false and the
				// reader on </Indicators>, which ReadEndElement then consumes; an element with no
				// Indicator children goes to Skip instead.
				if (reader.ReadToDescendant("Indicator"))
				{
					do
					{
						var indicator = new Indicator();
						indicator.ReadXml(reader);

						if (!indicator.IsOptional) // optional indicators are not loaded
						{
							// The stored Signature must equal the hash of type, trimmed name and
							// trimmed license code; an indicator whose fields no longer match is
							// silently left out.
							if (ComputeHash(indicator) == indicator.Signature)
							{
								indicators.Add(indicator);
							}
						}
					}
					while (reader.ReadToNextSibling("Indicator"));

					reader.ReadEndElement();
				}
				else
				{
					reader.Skip();
				}
			}

			if (reader.IsStartElement("Lines"))
			{
				reader.MoveToContent();

				if (reader.ReadToDescendant("Line"))
				{
					do
					{
						var line = new Line();
						line.ReadXml(reader);

						// A second Line with the same ItemKey makes Dictionary.Add throw, which
						// aborts the whole read.
						lines.Add(line.ItemKey, line);
					}
					while (reader.ReadToNextSibling("Line"));

					reader.ReadEndElement();
				}
				else
				{
					reader.Skip();
				}
			}

			if (reader.IsStartElement("Columns"))
			{
				reader.MoveToContent();

				if (reader.ReadToDescendant("Column"))
				{
					do
					{
						var column = new Column();
						column.ReadXml(reader);

						// Same duplicate rule as lines: a repeated column ItemKey throws. As in
						// the other sections the end element is read after the loop.
						this.columns.Add(column.ItemKey, column);
					}
					while (reader.ReadToNextSibling("Column"));

					reader.ReadEndElement();
				}
				else
				{
					reader.Skip();
				}
			}
			// Runs only after every section is loaded, so the patches see the complete indicator
			// list.
			PatchPreviousVersionIndicators();
		}

		/// <summary>
		/// Trimming the name and license code keeps leading or trailing whitespace from changing
		/// the result compared against Signature.
		/// </summary>
		private static string ComputeHash(Indicator indicator)
		{
			string trimmedName = indicator.Name.Trim();
			return Crypto.ComputeHash((int)indicator.GroupType, trimmedName, indicator.LicenseCode.Trim());

		}

		private void PatchPreviousVersionIndicators()
		{
			// A "+" is removed before conversion, so "10.0.2311.159+" is compared as
			// 10.0.2311.159.
			var version = this.VersionAttribute?.Replace("+", "").ToVersion();
			if (version is null) { return; }

			// Files saved at or below this version get the patch; for example 10.0.2311.100 is
			// patched and 10.0.2312.0 is not.
			if (version <= new Version(10, 0, 2311, 159))
			{
				PatchAISentimentRegion();
			}
		}

		private void PatchAISentimentRegion()
		{
			// Only the first indicator whose abbreviation matches is patched.
			var indicator = indicators.FirstOrDefault(i => i.Abbreviation.IsSame("AISentiment"));
			if (indicator is null) { return; }

			if (indicator.Region == Region.US)
			{
				var defaultIndicator = IndicatorManager.Instance.LoadFactoryDefaultIndicator(indicator);
				// Uses the factory default's region, falling back to USGC when there is no factory
				// default or when NullIfDefault turns its region into null.
				var region = defaultIndicator?.Region.NullIfDefault() ?? Region.USGC;
				Log.Info($"AISentiment indicator region changed to {region}");
				indicator.Region = region;
			}
		}


		public void WriteXml(System.Xml.XmlWriter writer)
		{
			// Writes the running application's version, not VersionAttribute, so a file saved
			// again is patched on the next read only if that version is still at or below the
			// threshold.
			writer.WriteAttributeString("Version", VersionInfo.FormatApplicationVersion());

			// All three sections are written even when empty; ReadXml handles an empty section
			// through its Skip branch.
			writer.WriteStartElement("Indicators");
			foreach (var indicator in indicators)
			{
				writer.WriteStartElement("Indicator");

				indicator.WriteXml(writer);

				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteStartElement("Lines");
			foreach (var line in lines.Values)
			{
				writer.WriteStartElement("Line");

				line.WriteXml(writer);

				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteStartElement("Columns");
			foreach (var column in columns.Values)
			{
				writer.WriteStartElement("Column");

				column.WriteXml(writer);

				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		#endregion

		#region Public Methods

		#region Cache Interface for UI 

		public void AddOrUpdateIndicator(Indicator indicator)
		{
			if (indicator == null)
			{
				throw new ArgumentException("indicator");
			}
			// ID 0 marks an unsaved indicator; it gets the current maximum ID plus one, so with
			// IDs 3 and 7 present it becomes 8.
			if (indicator.ID == 0)
			{
				//new indicator
				indicator.ID = NextIndicatorId();
				indicators.Add(indicator);
			}
			else
			{
				// An existing entry matches on both ID and CopyId, so an original and its copy
				// with the same ID are kept apart.
				Indicator replace = indicators.FirstOrDefault(x => indicator.ID == x.ID && indicator.CopyId == x.CopyId);
				bool removed = false;
				// If the same instance is passed again, replace equals indicator, removed stays
				// false and nothing is added, so the list never holds it twice.
				if (replace != null && replace != indicator) // override
				{
					removed = indicators.Remove(replace);

					// The keys of the lines and columns to remove are built from the incoming
					// indicator together with each item of the entry being replaced.
					foreach (IndicatorItem item in replace.GetIndicatorItems())
					{
						lines.Remove(IndicatorAbbreviationsHelper.FullAbbreviation(indicator, item));
						columns.Remove(IndicatorAbbreviationsHelper.FullAbbreviation(indicator, item));
					}
				}
				// A nonzero ID with no match is added as given, without a new ID.
				if (replace == null || removed) // new with id or override
				{
					indicators.Add(indicator);
				}
			}
		}

		public void AddOrUpdateIndicatorItem(Indicator indicator, IndicatorItem item)
		{
			if (indicator == null)
			{
				throw new ArgumentException("indicator");
			}
			if (item == null)
			{
				throw new ArgumentException("item");
			}
			// Item IDs are numbered per indicator, taken from the highest item ID of the
			// indicators in the cache that have this indicator's ID.
			if (item.ID == 0)
			{
				//new item
				item.ID = NextIndicatorItemId(indicator.ID);
				indicator.AddIndicatorItem(item);
			}
			else
			{
				// Within one indicator, items match on ID alone.
				IndicatorItem replace = indicator.GetIndicatorItems().FirstOrDefault(x => item.ID == x.ID);
				bool removed = false;
				if (replace != null && replace != item) // override
				{
					// Removes through the collection returned by GetIndicatorItems, then adds the
					// incoming item through AddIndicatorItem.
					removed = indicator.GetIndicatorItems().Remove(replace);
				}
				if (replace == null || removed) // new with id or override
				{
					indicator.AddIndicatorItem(item);
				}
			}
		}

		public Indicator GetIndicatorByID(long id, string copyId)
		{
			return indicators.FirstOrDefault(a => a.Id == id && a.CopyId == copyId);
		}

		/// <summary>
		/// Returns the live list, not a copy.
		/// </summary>
		public List<Indicator> GetIndicators()
		{
			return indicators;
		}

		/// <summary>
		/// Replaces only the indicator list; lines and columns stay as they are.
		/// </summary>
		public void SetIndicators(List<Indicator> indicators)
		{
			this.indicators = indicators;
		}
		#endregion


		/// <summary>
		/// A new list on each call, though the Line objects in it are shared with the cache.
		/// </summary>
		public List<Line> GetLines()
		{
			return lines.Values.ToList();
		}

		/// <summary>
		/// Returns null for an unknown key; a null key makes TryGetValue throw.
		/// </summary>
		public Line GetLine(string itemKey)
		{
			Line result;
			if (lines.TryGetValue(itemKey, out result))
			{
				return result;
			}
			return null;
		}

		public Column GetColumn(string itemKey)
		{
			Column result;
			if (columns.TryGetValue(itemKey, out result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// Does nothing when the key is absent.
		/// </summary>
		public void RemoveLines(string itemKey)
		{
			if (lines.ContainsKey(itemKey))
			{
				lines.Remove(itemKey);
			}
		}

		public void RemoveColumns(string itemKey)
		{
			if (columns.ContainsKey(itemKey))
			{
				columns.Remove(itemKey);
			}
		}

		/// <summary>
		/// A line whose key is already stored takes over the stored ID and replaces the stored
		/// object; a new key gets max line ID plus one. If newLines repeats a key, the later line
		/// replaces the earlier one and takes its just-assigned ID.
		/// </summary>
		public void AddOrUpdateLines(List<Line> newLines)
		{
			foreach (Line line in newLines)
			{
				if (lines.Keys.Contains(line.ItemKey))
				{
					line.ID = lines[line.ItemKey].ID;
					line.AcceptChanges();
					lines[line.ItemKey] = line;
				}
				else
				{
					line.ID = NextLineId();
					line.AcceptChanges();
					lines.Add(line.ItemKey, line);
				}
			}
		}

		public List<Column> GetColumns()
		{
			return columns.Values.ToList();
		}

		/// <summary>
		/// Same rules as AddOrUpdateLines, with IDs from NextColumnId.
		/// </summary>
		public void AddOrUpdateColumns(List<Column> newColumns)
		{
			foreach (Column column in newColumns)
			{
				if (columns.Keys.Contains(column.ItemKey))
				{
					column.ID = columns[column.ItemKey].ID;
					column.AcceptChanges();
					columns[column.ItemKey] = column;
				}
				else
				{
					column.ID = NextColumnId();
					column.AcceptChanges();
					this.columns.Add(column.ItemKey, column);
				}
			}
		}

		/// <summary>
		/// Does nothing unless currentIndicator is in the list; a null newIndicator makes this a
		/// pure removal, and the new indicator is appended at the end.
		/// </summary>
		public void ReplaceIndicator(Indicator currentIndicator, Indicator newIndicator)
		{
			if (indicators.Contains(currentIndicator))
			{
				// Keys are collected with ToList first, because removing entries while enumerating
				// the dictionary would throw.
				var linesToDelete = lines.Where(pair => IndicatorAbbreviationsHelper.BelongsTo(pair.Value, currentIndicator)).Select(x => x.Key).ToList();
				foreach (var s in linesToDelete)
				{
					lines.Remove(s);
				}
				var columnsToDelete = columns.Where(pair => IndicatorAbbreviationsHelper.BelongsTo(pair.Value, currentIndicator)).Select(x => x.Key).ToList();
				foreach (var s in columnsToDelete)
				{
					columns.Remove(s);
				}
				indicators.Remove(currentIndicator);
				if (newIndicator != null)
				{
					indicators.Add(newIndicator);
				}
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Max plus one over the current list, so an empty list gives 1, and removing the highest
		/// entry lets its ID be handed out again.
		/// </summary>
		private long NextIndicatorId()
		{
			long result = 0;
			foreach (Indicator indicator in indicators)
			{
				if (indicator.ID > result)
				{
					result = indicator.ID;
				}
			}
			return result + 1;
		}

		/// <summary>
		/// Every indicator with a matching ID is scanned, so items of copies that share the ID are
		/// counted too.
		/// </summary>
		private long NextIndicatorItemId(long indicatorID)
		{
			long result = 0;
			bool foundIndicator = false;
			foreach (Indicator indicator in indicators)
			{
				if (indicator.ID == indicatorID)
				{
					foundIndicator = true;
					foreach (IndicatorItem item in indicator.GetIndicatorItems())
					{
						if (item.ID > result)
						{
							result = item.ID;
						}
					}
				}
			}
			if (!foundIndicator)
			{
				//have to return invalid to signal to caller that indicator isn't in this cache.
				return 0;
			}
			return result + 1;
		}

		/// <summary>
		/// Same max-plus-one rule as NextIndicatorId, over the stored lines.
		/// </summary>
		private long NextLineId()
		{
			long result = 0;
			foreach (Line line in lines.Values)
			{
				if (line.ID > result)
				{
					result = line.ID;
				}
			}
			return result + 1;
		}

		private long NextColumnId()
		{
			long maxId = 0;
			foreach (Column column in columns.Values)
			{
				if (column.ID > maxId)
				{
					maxId = column.ID;
				}
			}
			return maxId + 1;
		}

		#endregion

		#region Copies

		/// <summary>
		/// Takes from copiesCache only the copies whose Id matches an indicator already here,
		/// together with their lines and columns from copiesCache. On a key clash the entry already
		/// in this cache wins and the clash is logged.
		/// </summary>
		internal void AddCopiesCache(IndicatorCache copiesCache)
		{
			var copies = copiesCache.indicators.Where(x => indicators.Any(xx => xx.Id == x.Id)).ToList();
			IndicatorCache copiesSubCache = copiesCache.BuildSubCache(copies);

			this.indicators.AddRange(copiesSubCache.indicators);
			foreach (var lineEntry in copiesSubCache.lines)
			{
				if (!lines.ContainsKey(lineEntry.Key))
				{
					lines.Add(lineEntry.Key, lineEntry.Value);
				}
				else
				{
					Log.Error("Indicator Copies already have line with key='" + lineEntry.Key + "'");
				}
			}
			foreach (var columnEntry in copiesSubCache.columns)
			{
				if (!columns.ContainsKey(columnEntry.Key))
				{
					columns.Add(columnEntry.Key, columnEntry.Value);
				}
				else
				{
					Log.Error("Indicator Copies already have column with key='" + columnEntry.Key + "'");
				}
			}

		}

		/// <summary>
		/// The sub-cache shares the same Indicator, Line and Column objects rather than copying
		/// them, and its VersionAttribute is left null.
		/// </summary>
		internal IndicatorCache OriginalIndicators()
		{
			var originals = indicators.Where(x => string.IsNullOrEmpty(x.CopyId));
			return BuildSubCache(originals);
		}

		internal IndicatorCache IndicatorCopies()
		{
			var copies = indicators.Where(x => !string.IsNullOrEmpty(x.CopyId));
			return BuildSubCache(copies);
		}

		/// <summary>
		/// A line or column that belongs to more than one member is added once, under the first
		/// member, and later matches are only logged.
		/// </summary>
		private IndicatorCache BuildSubCache(IEnumerable<Indicator> members)
		{
			IndicatorCache subCache = new IndicatorCache();

			foreach (Indicator indicator in members)
			{
				subCache.indicators.Add(indicator);
				var linesToAdd = lines.Where(x => IndicatorAbbreviationsHelper.BelongsTo(x.Value, indicator));
				foreach (var lineEntry in linesToAdd)
				{
					if (subCache.lines.ContainsKey(lineEntry.Key))
					{
						Log.Info("Duplicate key in Indicator Cache for line " + lineEntry.Key);
					}
					else
					{
						subCache.lines.Add(lineEntry.Key, lineEntry.Value);
					}
				}
				var columnsToAdd = columns.Where(x => IndicatorAbbreviationsHelper.BelongsTo(x.Value, indicator));
				foreach (var columnEntry in columnsToAdd)
				{
					if (subCache.columns.ContainsKey(columnEntry.Key))
					{
						Log.Info("Duplicate key in Indicator Cache for column " + columnEntry.Key);
					}
					else
					{
						subCache.columns.Add(columnEntry.Key, columnEntry.Value);
					}
				}
			}
			return subCache;
		}

		internal void RemoveDuplicates()
		{
			// Keeps the first occurrence of each indicator in list order, using Indicator's own
			// equality.
			indicators = indicators.Distinct().ToList();
		}

		#endregion

		#region For 6.0.0

		/// <summary>
		/// Only the first indicator whose abbreviation starts with "StrikePrices" is handled: it
		/// keeps its R1 and S1 items, relabelled, and loses all others.
		/// </summary>
		internal void SpecialCases()
		{
			var strikePriceIndicator = indicators.FirstOrDefault(x => x.Abbreviation.StartsWith("StrikePrices"));
			if (strikePriceIndicator != null)
			{
				var itemsToRemove = new List<IndicatorItem>();
				foreach (var item in strikePriceIndicator.GetIndicatorItems())
				{
					if (StringHelper.IsSame(item.Abbreviation, "StrikePricesR1"))
					{
						item.Label = "Strike Above";
						item.Heading = "Strike Above";
					}
					else if (StringHelper.IsSame(item.Abbreviation, "StrikePricesS1"))
					{
						item.Label = "Strike Below";
						item.Heading = "Strike Below";
					}
					else
					{
						itemsToRemove.Add(item);
					}
				}
				// Removal is done after the loop so the item collection is not changed while it is
				// enumerated.
				foreach (var itemToRemove in itemsToRemove)
				{
					strikePriceIndicator.RemoveIndicatorItem(itemToRemove);
				}
			}

		}
		#endregion

		#region Default Lines

		/// <summary>
		/// Maps an "Indicator.Item" key to the visibility a newly created default line gets; every
		/// entry is currently hidden.
		/// </summary>
		private static readonly Dictionary<string, bool> _defaultLines = new Dictionary<string, bool>()
		{
			{"WilEMAI.ZeroLine", false},
			{"AICoreStrength.RSI50", false},
			{"AICoreStrength.MACD", false},
			{"AICoreStrength.DiffC", false},
			{"AICoreStrength.TripleC", false},
			{"AICoreStrength.LongP", false},
			{"AICoreStrength.Neural", false},
			{"AICoreStrength.Combined", false},
			{"AIMomentum.Combined", false},
			{"AIMomentum.LowVIX", false},
			{"AIMomentum.HighRangeDay", false},
			{"AIMomentum.Gap", false},
			{"AIMomentum.PullBack", false},
			{"AIMomentum.UpTrend", false},
			{"CoveredCall.IVRank", false},
			{"CoveredCall.Vol", false},
			{"CoveredCall.LTDiff", false},
			{"CoveredCall.MACDDiffChange", false},
			{"CoveredCall.MACDDiff", false},
			{"CoveredCall.LastDay", false},
			{"CoveredCall.ResProx", false},
			{"CoveredCall.Combined", false},
			{"SNRBounce.Combined", false},
			{"SNRBounce.PHighLowRatio", false},
			{"SNRBounce.NeuralXStrengthDiff", false},
			{"SNRBounce.TermDifference", false},
			{"SNRBounce.MACDDiffChange", false},
			{"SNRBounce.MACDDiff", false},
			{"SNRBounce.LastDay", false},
			{"SNRBounce.Proximity", false},
			{"SNRBounce.SNRLowerThreshold", false},
			{"SNRBounce.SNRUpperThreshold", false},
			{"MoneyFlow.Combined", false},
			{"MoneyFlow.OBVSign", false},
			{"MoneyFlow.MFISign", false},
			{"MoneyFlow.VOMOSign", false},
			{"Ichimoku.Tenkan", false},
			{"Ichimoku.Kijun", false},
			{"AISentiment.AISentimentTrend", false},
            {"OI.OILine", false},
        };

		/// <summary>
		/// Same key form for columns; a key such as Ichimoku.Kijun can appear in both tables and
		/// then gets both a line and a column.
		/// </summary>
		private static readonly Dictionary<string, bool> _defaultColumns = new Dictionary<string, bool>
		{
			{"WilEMAI.DaysSameSign", false},
			{"NeuralXStrength.ZeroLine", false},
			{"PLow.PLowOffset", false},
			{"XTLongDiff.ZeroLine", false},
			{"XTLongDiff.XTLongDiffMax", false},
			{"XTLongDiff.XTLongDiffROC", false},
			{"XTMediumDiff.ZeroLine", false},
			{"XTMediumDiff.XTMediumDiffMax", false},
			{"XTMediumDiff.XTMediumDiffROC", false},
			{"XTShortDiff.ZeroLine", false},
			{"XTShortDiff.XTMediumDiffMax", false},
			{"XTShortDiff.XTMediumDiffROC", false},
			{"PHigh.PHighOffset", false},
			{"TrendMTDiff.Periods", false},
			{"TrendSTDiff.Periods", false},
			{"TrendLTDiff.Periods", false},
			{"CrossMedium.CrossValue", false},
			{"Ichimoku.Kijun", false},
			{"Ichimoku.Tenkan", false},
			{"Ichimoku.KijunROC", false},
			{"Ichimoku.TenkanROC", false},
			{"Ichimoku.BaseConversionDirection", false},
            {"JPOBVCross.DiffROC", false},
        };

		/// <summary>
		/// Creates only the keys that are missing, so existing user settings are kept and repeated
		/// calls add nothing.
		/// </summary>
		internal void CreateAllDefaultLinesAndColumns()
		{
			foreach (var key in _defaultColumns.Keys)
			{
				if (!columns.ContainsKey(key))
				{
					CreateDefaultColumn(key);
				}
			}
			foreach (var key in _defaultLines.Keys)
			{
				if (!lines.ContainsKey(key))
				{
					CreateDefaultLine(key);
				}
			}
		}


		internal void CreateDefaultLinesAndColumns(Indicator indicator, IndicatorItem item)
		{
			// The item's full key is looked up in both tables, so an item gets a default entry
			// only if it is listed there.
			string fullKey = IndicatorAbbreviationsHelper.FullKey(indicator, item.Abbreviation);
			if (_defaultColumns.ContainsKey(fullKey) && !columns.ContainsKey(fullKey))
			{
				CreateDefaultColumn(fullKey);
			}
			if (_defaultLines.ContainsKey(fullKey) && !lines.ContainsKey(fullKey))
			{
				CreateDefaultLine(fullKey);
			}
		}

		/// <summary>
		/// CreateDefaultLine and CreateDefaultColumn both use Add, which throws if the key exists,
		/// so each caller checks the dictionary first; both stamp Updated with local time.
		/// </summary>
		private void CreateDefaultLine(string key)
		{
			var line = new Line();
			line.BeginConstructing();
			line.ItemKey = key;
			line.IsVisible = _defaultLines[key];
			line.ChartId = 0;
			line.Updated = DateTime.Now;
			line.EndConstructing();
			lines.Add(key, line);
		}

		private void CreateDefaultColumn(string key)
		{
			var column = new Column();
			column.BeginConstructing();
			column.ItemKey = key;
			column.IsVisible = _defaultColumns[key];
			column.Heading = "";
			column.Ordinal = -1;
			column.SortOrder = -1;
			column.Width = -1;
			column.Updated = DateTime.Now;
			column.EndConstructing();
			this.columns.Add(key, column);
		}
		#endregion

	}
}
