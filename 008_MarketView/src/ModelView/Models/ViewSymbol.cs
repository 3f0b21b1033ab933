using System.Collections.Generic;
using System.Linq;
using DataModel;
using MarketView;
using Shared;

namespace ModelView.Models
{
    /// <summary>
    /// A contract of a market as the market tree, the portfolio and the views show it: the
    /// DataModel symbol with its complex market, under the ViewMarket it belongs to.
    /// </summary>
    internal sealed class ViewSymbol : ObservableViewModel, ITreeNode
    {
        readonly ITreeNode parent;
        bool isDropTarget;

        /// <param name="isCurrent">Whether this is the contract that stands for the market today.</param>
        /// <param name="parent">The ViewMarket of the market.</param>
        public ViewSymbol(ComplexMarket market, Symbol symbol, bool isCurrent, ITreeNode parent)
        {
            Market = market;
            Symbol = symbol;
            IsCurrent = isCurrent;
            this.parent = parent;
        }

        /// <summary>
        /// The same contract under another ViewMarket of its market.
        /// </summary>
        public ViewSymbol(ITreeNode parent, ViewSymbol source)
            : this(source.Market, source.Symbol, source.IsCurrent, parent)
        {
        }

        public ComplexMarket Market { get; }

        public Symbol Symbol { get; }

        public bool IsCurrent { get; }

        public long Id => Symbol.Id;

        public long MarketId => Market?.MarketId ?? Symbol.MarketId;

        public string Name => Symbol.Name;

        public string Description => Symbol.Description;

        public string MarketName => Market?.MarketName ?? "";

        public string CategoryName => Market?.CategoryName ?? "";

        public bool IsExpired => Symbol.IsExpired;

        /// <summary>
        /// The bar duration the symbol is loaded with, where a loader sets one.
        /// </summary>
        public BarDuration Duration { get; set; }

        /// <summary>
        /// Set once a row of the intermarket view shows this symbol.
        /// </summary>
        public bool InViewIntermarket { get; set; }

        /// <summary>
        /// Set where the symbol stands for a chart or a grid view (the portfolio's saved views).
        /// </summary>
        public bool IsChart { get; set; }

        public bool IsGrid { get; set; }

        /// <summary>
        /// Marks the item under the mouse while portfolio items are dragged.
        /// </summary>
        public bool IsDropTarget
        {
            get => isDropTarget;
            set => SetProperty(ref isDropTarget, value);
        }

        /// <summary>
        /// A contract has quote data until it expires.
        /// </summary>
        public static bool HasData(Symbol symbol) => IsSymbolTradeable(symbol);

        public static bool IsSymbolTradeable(Symbol symbol) => symbol != null && !symbol.IsExpired;

        #region ITreeNode

        public bool IsRegistered => parent?.IsRegistered ?? false;

        public bool IsRegisteredByItself => parent?.IsRegisteredByItself ?? false;

        public bool? HasChildren => false;

        public bool? ShowChildren => false;

        public string NodeDescription => Description;

        public ITreeNode Parent => parent;

        public IEnumerable<ITreeNode> GetChildren() => Enumerable.Empty<ITreeNode>();

        public TreeButtonKind TreeButtonMode => TreeButtonKind.OpenDefaultAnddetails;

        public BadgeKind Badge => BadgeKind.None;

        public bool AlignToParent => true;

        #endregion

        public override string ToString() => Name;
    }
}
