using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
	/// <summary>
	/// View of many markets at once.
	/// Primary Data:
	///		Symbols
	///		Indicators
	/// </summary>
	[Serializable]
	public class MultiMarketView : View, IMultiMarketView, IPredictiveView
	{
		private MultiMarketView.MyData current;
		private Nullable<MultiMarketView.MyData> backup;

		public MultiMarketView()
			: base()
		{
		}

		#region Xml Read/Write

		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			element.ForEachItem("Symbols", "Symbol", symbolElement =>
			{
				var symbol = new Symbol();
				symbol.ReadXml(symbolElement, this);
				current.Symbols.Add(symbol);
			});
			element.ForEachItem("Indicators", "Indicator", indicatorElement =>
			{
				var indicator = new Indicator();
				indicator.ReadXml(indicatorElement, this);
				current.Indicators.Add(indicator);
			});
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);

			writer.WriteStartElement("Symbols");
			foreach (var symbol in current.Symbols)
			{
				writer.WriteStartElement("Symbol");
				symbol.WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();

			writer.WriteStartElement("Indicators");
			foreach (var indicator in current.Indicators)
			{
				writer.WriteStartElement("Indicator");
				indicator.WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		#endregion

		#region Entity override

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			if (source is MultiMarketView view)
			{
				current = view.current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();
			current.Symbols = new List<Symbol>();
			current.Indicators = new List<Indicator>();
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
			var data = current;
			data.Symbols = new List<Symbol>(current.Symbols);
			data.Indicators = new List<Indicator>(current.Indicators);
			backup = data;
		}

		protected override void DoClearBackupData()
		{
			base.DoClearBackupData();
			backup = null;
		}

		protected override void DoRestoreInstanceData()
		{
			base.DoRestoreInstanceData();
			current = backup.Value;
			backup = null;
		}

		protected override void Validate()
		{
			base.Validate();
			ValidateCollection(nameof(Symbol), current.Symbols);
			ValidateCollection(nameof(Indicator), current.Indicators);
		}

		/// <summary>
		/// Symbols belong to the document, not to the template, so only the indicators are
		/// compared beside the base view.
		/// </summary>
		public override bool MatchesTemplate(View view)
		{
			return view is MultiMarketView other
				&& base.MatchesTemplate(view)
				&& Indicator.IndicatorsMatchTemplate(other.current.Indicators, current.Indicators);
		}

		#endregion

		#region Symbols

		public Symbol[] GetSymbols()
		{
			return current.Symbols.ToArray();
		}

		public bool SetSymbols(List<Symbol> symbols)
		{
			if (symbols == null)
				return false;

			NotifyPropertyChanging("Symbols");
			current.Symbols = new List<Symbol>(symbols);
			NotifyPropertyChanged("Symbols");
			return true;
		}

		public Symbol GetSymbol(long id)
		{
			return current.Symbols.FirstOrDefault(s => s.ID == id);
		}

		public Symbol GetSymbol(string name)
		{
			return current.Symbols.FirstOrDefault(s => s.Name == name);
		}

		public bool AddSymbol(Symbol symbol)
		{
			if (symbol == null || HasSymbol(symbol))
				return false;

			NotifyPropertyChanging("Symbols");
			current.Symbols.Add(symbol);
			NotifyPropertyChanged("Symbols");
			return true;
		}

		public bool RemoveSymbol(Symbol symbol)
		{
			if (!HasSymbol(symbol))
				return false;

			NotifyPropertyChanging("Symbols");
			current.Symbols.Remove(symbol);
			NotifyPropertyChanged("Symbols");
			return true;
		}

		public bool HasSymbol(Symbol symbol)
		{
			return symbol != null && current.Symbols.Contains(symbol);
		}

		public bool ClearSymbols()
		{
			if (current.Symbols.IsNone()) return false;

			NotifyPropertyChanging("Symbols");
			current.Symbols.Clear();
			NotifyPropertyChanged("Symbols");
			return true;
		}

		#endregion

		#region Indicators

		/// <summary>
		/// Replaces an equal indicator in place or else appends it, as the single market views do.
		/// </summary>
		public bool AddIndicator(Indicator indicator)
		{
			if (indicator == null) return false;
			var index = current.Indicators.IndexOf(indicator);
			if (index >= 0)
				current.Indicators[index] = indicator;
			else
				current.Indicators.Add(indicator);
			return true;
		}

		public bool RemoveIndicator(Indicator indicator)
		{
			return current.Indicators.Remove(indicator);
		}

		public Indicator[] GetIndicators()
		{
			return current.Indicators.ToArray();
		}

		public Indicator GetIndicator(long id)
		{
			return current.Indicators.FirstOrDefault(ind => ind.ID == id);
		}

		public bool HasIndicator(Indicator indicator)
		{
			return current.Indicators.Contains(indicator);
		}

		public bool ClearIndicators()
		{
			if (current.Indicators.IsNone()) return false;

			NotifyPropertyChanging("Indicators");
			current.Indicators.Clear();
			NotifyPropertyChanged("Indicators");
			return true;
		}

		public Indicator GetIndicatorByAbbreviation(string abbreviation)
		{
			return current.Indicators.FirstOrDefault(ind => ind.Abbreviation == abbreviation);
		}

		public Indicator GetIndicatorFromItemKey(string itemKey)
		{
			return GetIndicatorByAbbreviation(itemKey.Split('.').First());
		}

		public IndicatorItem GetIndicatorItemFromItemKey(string itemKey)
		{
			var itemKeyParts = itemKey.Split('.');
			var indicator = GetIndicatorByAbbreviation(itemKeyParts[0]);
			return indicator?.GetIndicatorItems().FirstOrDefault(i => i.Abbreviation == itemKeyParts[1]);
		}

		#endregion

		private struct MyData
		{
			public List<Symbol> Symbols;
			public List<Indicator> Indicators;
		}
	}
}
