/*
 * Arranges chart view models as tiles in one grid tab, whose capacity and shape come from a
 * TilesLayout. InsertTile and RemoveTile keep each chart's back-reference, set through
 * SetTiledTab, in step with its place in the private list. ReflowTiles refills tiles from the
 * portfolio's eligible open charts after the layout changes. Selecting a tile moves the
 * IsSelectedTile flag and sets the main view model's active view, while the display name and stale
 * state read through to the selected tile. A LayoutMessage, subscribed to in the constructor,
 * re-raises the row and column notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using ModelView;
using ModelView.ViewModels;
using Utility;
using Utility.Messaging;

namespace MarketView
{
    internal sealed class TiledTabViewModel : BusyTracker, IViewContainer, IBarPageSelection, IDisposable, ICanStale
    {
        ChartViewModel2 selectedTile = null;
        readonly List<ChartViewModel2> views = new List<ChartViewModel2>();
        TiledTemplate _tiledTemplate = null;
        readonly string _serializationId = null;
        TilesLayout layout;

        protected TiledTabViewModel(string id) : base()
        {
            _serializationId = id;

            // The subscription sits in the protected constructor, which both public constructors
            // chain to, so every instance is registered.
            Messenger.Default.Register<LayoutMessage>(this, this.OnClearTileLayout);
        }

        public TiledTabViewModel(TiledTemplate tiledTemplate, string id) : this (id)
        {
            TiledTemplate = tiledTemplate;
            Layout = tiledTemplate.Layout;
        }

        public TiledTabViewModel(TilesLayout layout, string id): this (id)
        {
            Layout = layout;
        }

        public TiledTemplate TiledTemplate { get => _tiledTemplate; private set => _tiledTemplate = value; }

        public bool IsTemplated => TiledTemplate != null;

        /// <summary>
        /// Assign an existing view to a position in this tab, counting from 0.
        /// </summary>
        /// <param name="window"></param>
        /// <param name="position"></param>
        public bool InsertTile(ChartViewModel2 window, int position)
        {
            // The tab is full.
            if (views.Count >= Layout.Count())
            {
                // Capacity is Layout.Count(); with four tiles and four views the call returns
                // false and changes nothing.
                return false;
            }

            if (position < 0)
                position = 0;

            // A position at or past the end appends, and the chart stores its real index, not the
            // requested one: with two views, position 5 stores index 2.
            if (position >= views.Count)
            {
                views.Add(window);
                window.SetTiledTab(this, views.Count - 1);
            }
            else
            {
                views.Insert(position, window);
                window.SetTiledTab(this, position);
            }

            Notify(nameof(Views));

            return true;
        }

        /// <summary>
        /// Remove a view from this tab.
        /// </summary>
        /// <param name="window"></param>
        public bool RemoveTile(ChartViewModel2 window)
        {
            bool result = views.Remove(window);

            if (result == true)
            {
                // The chart's tab reference is cleared only if it was in the list, but Views is
                // notified either way.
                window.SetTiledTab(null, 0);
            }

            Notify(nameof(Views));

            return result;
        }
        public void ReflowTiles(List<ChartViewModel2> toRemove, TiledTabViewModel tvm, TilesLayout newLayout)
        {
            if (IsTemplated)
            {
                throw new InvalidOperationException("UpdateTileViews() should not be called when TileGridView is templated.");
            }

            Layout = newLayout;

            // Eligible charts are taken in portfolio order; the first Layout.Count() of them keep
            // or gain tiles, and the rest are detached.
            List<ChartViewModel2> openViewModels = PortfolioViewModel.Instance.OpenViews.OfType<ChartViewModel2>().Where(ivm => ivm.IsEligibleForAggregation).ToList();
            
            var j = 0;
            var i = 0;
            var max = Layout.Count();
            // Clearing first means toRemove holds only the charts detached by this call.
            toRemove.Clear();
            foreach (var w in openViewModels)
            {
                j++;
                // With max 4 and six eligible charts, charts five and six are added to toRemove
                // and removed from tvm if they were tiled, while charts one to four that are not
                // yet tiled are inserted at running position i.
                if (j > max)
                {
                    if (w.IsPartOfTiledTab)
                    {
                        toRemove.Add(w);
                        tvm.RemoveTile(w);
                    }
                    continue;
                }

                if (!w.IsPartOfTiledTab)
                {
                    tvm.InsertTile(w, i);
                }

                i++;
            }

            OnPropertyChangedEx(nameof(RowsFirst), nameof(Rows), nameof(Cols), nameof(Views));
        }

        /// <summary>
        /// The SerializationId is used to identify the tiling settings.
        /// </summary>
        public string SerializationId => _serializationId;
        public TilesLayout Layout 
        { 
            get => layout;
            private set=> layout = value;
        }
        public int Rows => layout.Rows();
        public int Cols => layout.Cols();
        /// <summary>
        /// Only the three-rows-by-two-columns layout is ordered rows first.
        /// </summary>
        public bool RowsFirst => layout == TilesLayout.ThreeRowsTwoCols;
        public IEnumerable<IChartTab> Views => views;
        public IChartTab SelectedView => selectedTile;
        public ChartViewModel2 Selected
        {
            get => selectedTile;
            set
            {
                // The old tile loses its flag before the field changes, so only the new selection
                // ends up flagged.
                if (selectedTile != null) {
                    selectedTile.IsSelectedTile = false;
                }

                SetPropertyWithDependents(ref selectedTile, value, nameof(TabDisplayName), 
                                                     nameof(Views),
                                                     nameof(SelectedView),
                                                     nameof(Rows),
                                                     nameof(Cols),
                                                     nameof(RowsFirst));

                if (selectedTile != null)
                {
                    selectedTile.IsSelectedTile = true;
                }
                // This runs even when value is null, so clearing the selection also clears the
                // active view.
                MainViewModel.Instance.ActiveViewModel = value;
            }
           
        }

        /// <summary>
        /// A selected tile titled Chart A in a 2x2 layout gives "Chart A [2x2]". With no selection
        /// the first view's name is used, and with no views only the bracket remains.
        /// </summary>
        public string TabDisplayName => $"{(SelectedView ?? Views.FirstOrDefault())?.TabDisplayName} [{Layout.Rows()}x{Layout.Cols()}]";

        public bool IsViewDirty => (Selected == null) ? false : Selected.IsViewDirty;
       
        /// <summary>
        /// Each view is removed from the portfolio's open views before it is disposed.
        /// </summary>
        public void Dispose()
        {
            foreach (IChartTab vm in Views)
            {
                PortfolioViewModel.Instance.RemoveViewModelFromOpenViews(vm);
                vm.Dispose();
            }
        }

        public bool IsStale
        {
            get => (Selected == null) ? false : Selected.IsStale;
            set {
                if (Selected != null)
                {
                    Selected.IsStale = value;
                }
            }
        }
        
        /// <summary>
        /// Concatenates the update entries of every view that implements ICanStale.
        /// </summary>
        public (long Id, DateTime Date)[] LastUpdateInfo => Views.OfType<ICanStale>().SelectMany(x => x.LastUpdateInfo).ToArray();

        /// <summary>
        /// The flag is passed to every ChartViewModel2 view as its visibility, and other views are
        /// skipped.
        /// </summary>
        public void PropagateStale(bool visible)
        {
            foreach (IChartTab view in Views)
            {
                if (view is ChartViewModel2 chart)
                {
                    chart.SetVisible(visible);
                }
            }
        }

        internal void NotifyLayoutChanged()
        {
            OnPropertyChanged(nameof(Views));
        }

        /// <summary>
        /// The layout is replaced only when the tile count differs, and no property notification is
        /// raised here.
        /// </summary>
        internal void SetLayoutById(int tileCount)
        {
            if (Layout.Count() != tileCount)
            {
                Layout = TilesLayoutUtils.FromCount(tileCount);
            }
        }

        // Private methods
        private void OnClearTileLayout(LayoutMessage item)
        {
            // The message content is not read; only the grid-shape properties are re-notified.
            OnPropertyChangedEx(nameof(Rows), nameof(Cols), nameof(RowsFirst));
        }
       
    }
}
