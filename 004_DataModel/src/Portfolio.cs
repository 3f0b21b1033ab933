using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
	/// <summary>
	/// Entity for a saved portfolio: its symbols, the charts and history grids open on them, and
	/// the workspace layout.
	/// </summary>
	[Serializable]
	public class Portfolio : Entity
	{
		struct MyData
		{
			public string WorkspaceLayout;
			public List<Symbol> Symbols;
			public List<Chart> Charts;
			public List<HistoryGrid> HistoryGrids;
			public List<MarketDetails> OpenMarkets;
			public bool StartPage;
			public bool IovType;
		}

		MyData? backup;
		MyData current;

		public Portfolio()
			: base()
		{
		}

		protected override void DoReadXml(XElement element)
		{
			base.DoReadXml(element);
			current.WorkspaceLayout = XmlHelper.GetStringValue(element, "WorkspaceLayout");
			current.StartPage = element.GetBoolValue("StartPage");
			current.IovType = element.GetBoolValue("IovType");

			XmlHelper.ForEachItem(element, "Symbols", "Symbol", itemElement =>
			{
				Symbol symbol = new Symbol();
				symbol.ReadXml(itemElement, this);
				current.Symbols.Add(symbol);
			});
			XmlHelper.ForEachItem(element, "Charts", "Chart", itemElement =>
			{
				Chart chart = new Chart();
				chart.ReadXml(itemElement, this);
				current.Charts.Add(chart);
			});
			XmlHelper.ForEachItem(element, "HistoryGrids", "HistoryGrid", itemElement =>
			{
				HistoryGrid grid = new HistoryGrid();
				grid.ReadXml(itemElement, this);
				current.HistoryGrids.Add(grid);
			});
			XmlHelper.ForEachItem(element, "OpenMarkets", "MarketDetails", itemElement =>
			{
				MarketDetails details = new MarketDetails();
				details.ReadXml(itemElement, this);
				current.OpenMarkets.Add(details);
			});
		}

		protected override void DoWriteXml(XmlWriter writer)
		{
			base.DoWriteXml(writer);
			XmlHelper.WriteCDataElement(writer, "WorkspaceLayout", current.WorkspaceLayout);
			writer.WriteElementBool("StartPage", current.StartPage);
			writer.WriteElementBool("IovType", current.IovType);
			WriteItems(writer, "Symbols", "Symbol", current.Symbols);
			WriteItems(writer, "Charts", "Chart", current.Charts);
			WriteItems(writer, "HistoryGrids", "HistoryGrid", current.HistoryGrids);
			WriteItems(writer, "OpenMarkets", "MarketDetails", current.OpenMarkets);
		}

		private static void WriteItems<T>(XmlWriter writer, string collectionName, string itemName, List<T> items) where T : Entity
		{
			writer.WriteStartElement(collectionName);
			foreach (T item in items)
			{
				writer.WriteStartElement(itemName);
				item.WriteXml(writer);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		protected override void DoCopy(Entity source)
		{
			base.DoCopy(source);
			if (source is Portfolio portfolio)
			{
				current = portfolio.current;
			}
		}

		protected override void InitializeData()
		{
			base.InitializeData();

			current.WorkspaceLayout = string.Empty;
			current.Symbols = new List<Symbol>();
			current.Charts = new List<Chart>();
			current.HistoryGrids = new List<HistoryGrid>();
			current.OpenMarkets = new List<MarketDetails>();
		}

		protected override void DoBackupInstanceData()
		{
			base.DoBackupInstanceData();
			var data = current;
			data.Symbols = new List<Symbol>(current.Symbols);
			data.Charts = new List<Chart>(current.Charts);
			data.HistoryGrids = new List<HistoryGrid>(current.HistoryGrids);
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
			ValidateCollection("Symbol", current.Symbols);
			ValidateCollection("Chart", current.Charts);
			ValidateCollection("HistoryGrid", current.HistoryGrids);
		}

		protected override bool IncludeXmlVersion { get { return true; } }

		#region Public

		public int ChartCount => current.Charts.Count;

		public int HistoryGridCount => current.HistoryGrids.Count;

		public int SymbolCount => current.Symbols.Count;

		public string WorkspaceLayout
		{
			get { return current.WorkspaceLayout ?? string.Empty; }
			set { SetWithNotification(ref current.WorkspaceLayout, value ?? string.Empty); }
		}

		/// <summary>
		/// Whether the start page was open when the portfolio was saved.
		/// </summary>
		public bool StartPage => current.StartPage;

		public void SetStartPage(bool open)
		{
			SetWithNotification(ref current.StartPage, open, nameof(StartPage));
		}

		/// <summary>
		/// Whether the other page (the pane beside the start page) was open when the portfolio
		/// was saved.
		/// </summary>
		public bool IovType => current.IovType;

		public void SetIovType(bool open)
		{
			SetWithNotification(ref current.IovType, open, nameof(IovType));
		}

		public List<Symbol> GetSymbols()
		{
			return current.Symbols;
		}

		public List<Chart> GetCharts()
		{
			return current.Charts;
		}

		public List<HistoryGrid> GetHistoryGrids()
		{
			return current.HistoryGrids;
		}

		/// <summary>
		/// The market properties windows open when the portfolio was saved, reopened with it.
		/// </summary>
		public List<MarketDetails> OpenMarkets => current.OpenMarkets;

		public void SetMarkets(IEnumerable<MarketDetails> markets)
		{
			NotifyPropertyChanging("OpenMarkets");
			current.OpenMarkets = new List<MarketDetails>(markets);
			NotifyPropertyChanged("OpenMarkets");
		}

		/// <summary>
		/// A symbol already in the portfolio is not added twice.
		/// </summary>
		public bool AddSymbol(Symbol symbol)
		{
			if (symbol == null || current.Symbols.Contains(symbol))
				return false;

			NotifyPropertyChanging("Symbols");
			current.Symbols.Add(symbol);
			NotifyPropertyChanged("Symbols");
			return true;
		}

		/// <summary>
		/// The chart gets the next free ID before it is added, as the scans of an IntelliScan do.
		/// </summary>
		public void AddChart(Chart chart)
		{
			chart.ID = current.Charts.MaxOrDefault(c => c.ID) + 1;

			NotifyPropertyChanging("Charts");
			current.Charts.Add(chart);
			NotifyPropertyChanged("Charts");
		}

		public void AddHistoryGrid(HistoryGrid grid)
		{
			grid.ID = current.HistoryGrids.MaxOrDefault(g => g.ID) + 1;

			NotifyPropertyChanging("HistoryGrids");
			current.HistoryGrids.Add(grid);
			NotifyPropertyChanged("HistoryGrids");
		}

		#endregion
	}
}
