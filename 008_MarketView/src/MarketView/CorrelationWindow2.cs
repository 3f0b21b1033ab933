/*
 * Shows a correlation view for a set of symbols through a CorrelationViewModel, and saves and
 * restores the window's placement through application settings. The constructor that takes symbols
 * first runs the parameterless one, so the static converter, the placement and the Loaded handler
 * for centring are in place before the view model exists. That constructor then loads the symbols
 * and starts the data fetch when the window loads. Buttons and commands either pass work to the
 * view model (reload, clear filter, highlight mode) or open chart and grid views for a clicked
 * symbol. A flip toggle collapses the left column.
 */
using ModelView.Commands;
using ModelView.Models;
using ModelView.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ModelView.Views.Helpers;

namespace MarketView
{
    /// <summary>
    /// Interaction logic for CorrelationView.xaml
    /// </summary>
    internal sealed partial class CorrelationWindow2 : Window
    {
        /// <summary>
        /// Serves both as the DataContext and as the target of every handler; it is assigned only
        /// in the constructor that takes symbols, so it is null when only the parameterless
        /// constructor runs.
        /// </summary>
        private readonly CorrelationViewModel LoaderRowColumn;

        #region Constructors

        public CorrelationWindow2()
        {
            // Set before InitializeComponent, so the static converter already points at this
            // window while the markup is built; constructing another window replaces it for all
            // users of the property.
            LastColumnWidth = new ColumnWidthConverter(this);
            this.InitializeComponent();

            // Restores the saved placement, falling back to 1000 by 800; a window saved as
            // minimized is reopened as Normal so it is visible.
            WindowPlacementHelper.ApplySettings(this, ModelView.Properties.Settings.Default.CorrelationWindow, new Size(1000, 800));
            if (this.WindowState == WindowState.Minimized)
                this.WindowState = WindowState.Normal;
            this.Loaded += HandleLoaded;
            this.Closing += (s, e) =>
            {
                // Captured in Closing, while the window still has its final size and position.
                ModelView.Properties.Settings.Default.CorrelationWindow = WindowPlacementHelper.GetSettings(this);
            };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CorrelationWindow2"/> class.
        /// </summary>
        public CorrelationWindow2(IEnumerable<ViewSymbol> source) : this()
        {
            this.DataContext = LoaderRowColumn = new CorrelationViewModel();

            // Both commands reload the data and differ only in the flag passed to LoadData.
            this.CommandBindings.AddRange(new[]
                {
                    new CommandBinding(ViewCommands.RetryLoadData, (s, e) => LoaderRowColumn.LoadData(true)),
                    new CommandBinding(ViewCommands.IgnoreLoadDataError, (s, e) => LoaderRowColumn.LoadData(false))
                });

            LoaderRowColumn.Load(source, true);

            // The fetch waits for Loaded, after Load has given the view model its symbols; this
            // handler runs after HandleLoaded, which was subscribed first.
            this.Loaded += async (s, e) => await LoaderRowColumn.LoadDataAsync();
        }

        #endregion //Constructors

        #region Event Handlers

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            WindowPlacementHelper.CenterOnScreen(this, 40, 30);
        }

        private async void HandleApply(object sender, RoutedEventArgs e)
        {
            await LoaderRowColumn.LoadDataAsync();
        }

        private void HandleClearFilter(object sender, RoutedEventArgs e)
        {
            LoaderRowColumn.FilterText = "";
        }

        private async void HandleHighlightSignClick(object sender, RoutedEventArgs e)
        {
            if (sender is RadioButton btn)
            {
                // A Tag of "Contains" selects Positive, "MatchCase" selects Negative, and any
                // other or missing tag selects All.
                if (btn.Tag?.ToString() == "Contains")
                {
                    await LoaderRowColumn.SetHighlightMode(CorrelationViewModel.HighlightMode.Positive);
                }
                else if (btn.Tag?.ToString() == "MatchCase")
                {
                    await LoaderRowColumn.SetHighlightMode(CorrelationViewModel.HighlightMode.Negative);
                }
                else
                {
                    await LoaderRowColumn.SetHighlightMode(CorrelationViewModel.HighlightMode.All);
                }
            }
        }

        #endregion //Event Handlers

        #region Command Handlers

        private void OpenItem(object item, ViewKind kind)
        {
            if (item is ViewSymbol cell)
            {
                CollectionHelper.OpenViewsForSymbol(kind, cell);
            }
        }

        private void OpenChart(object sender, ExecutedRoutedEventArgs e) => OpenItem(e.Parameter, ViewKind.Chart);

        /// <summary>
        /// Reloads the view model with new symbols, passing false where the constructor passes
        /// true.
        /// </summary>
        internal void SetSymbols(List<ViewSymbol> source) => LoaderRowColumn.Load(source, false);

        private void OpenGrid(object sender, ExecutedRoutedEventArgs e) => OpenItem(e.Parameter, ViewKind.Grid);
        /// <summary>
        /// The combined flags open both a chart and a grid for the symbol.
        /// </summary>
        private void OpenAll(object sender, ExecutedRoutedEventArgs e) => OpenItem(e.Parameter, ViewKind.Chart | ViewKind.Grid);

        #endregion //Command Handlers

        #region Flip

        private void HandleFlip(object sender, RoutedEventArgs e)
        {
            this.Flip();
        }
        private double pLeftWidth;
        private bool flipped = false;

        /// <summary>
        /// Each call toggles the state. Flipping on saves the left column's width, shrinks it to a
        /// 15 pixel strip and hides the panels. Flipping back restores that width and a 260 pixel
        /// minimum, so pLeftWidth is only meaningful after a flip on.
        /// </summary>
        void Flip()
        {
            flipped = !flipped;
            if (flipped)
            {
                pLeftWidth = ContentGrid.ColumnDefinitions[0].ActualWidth;
                ContentGrid.ColumnDefinitions[0].Width = new GridLength(15.0);
                ContentGrid.ColumnDefinitions[0].MinWidth = 0;
                FlipTransform.Angle = 180;
                DetailsGrid.Visibility = ContentSplitter.Visibility = SymbolList.Visibility = Visibility.Collapsed;
            }
            else
            {
                ContentGrid.ColumnDefinitions[0].MinWidth = 260;
                ContentGrid.ColumnDefinitions[0].Width = new GridLength(pLeftWidth);
                FlipTransform.Angle = 0;
                DetailsGrid.Visibility = ContentSplitter.Visibility = SymbolList.Visibility = Visibility.Visible;
            }
        }

        #endregion //Flip

        #region Properties

        public static ColumnWidthConverter LastColumnWidth { get; private set; }
        public sealed class ColumnWidthConverter : System.Windows.Data.IValueConverter
        {
            private readonly CorrelationWindow2 pMyParent;
            public ColumnWidthConverter(CorrelationWindow2 parent)
            {
                pMyParent = parent;
            }
            public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (pMyParent.FirstColumn.Width == 0)
                {
                    return System.Windows.Data.Binding.DoNothing;
                }
                // Gives the last column the space that remains; for example, a value of 900 with
                // columns of 200 and 150 yields 900 - 200 - 150 - 50 = 500. A zero first column
                // returns DoNothing and leaves the target unchanged.
                return ((double)value) - pMyParent.SecondColumn.Width - pMyParent.FirstColumn.Width - 50;
            }
            public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The converter works one way only.
                throw new System.NotSupportedException();
            }
        }

        #endregion //Properties
    }
}
