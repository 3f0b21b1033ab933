/*
 * Legend panel that keeps indicator entries in three ordered groups: primary-base indicators
 * first, then base-code-six indicators, then every other indicator, with CustomLine2 entries
 * appended at the end. Three counters hold the size of each group, and insertion indices are
 * computed from them. AddChild increments the matching counter and RemoveChild decrements it, so
 * children must leave the panel through RemoveChild or later indices drift. On load the scroll
 * presenter's margin is adjusted, and the arrow handlers scroll the legend through Actions.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using MarketView;

namespace ModelView.Views
{
    /// <summary>
    /// Interaction logic for CustomLegend.xaml
    /// </summary>
    public partial class CustomLegend
    {
        #region PrivateVariables

        /// <summary>
        /// Group sizes; together they mark where each group ends in ItemsPanel.Children.
        /// </summary>
        private int horizLines;
        private int minmaxLines;
        private int otherBorders;
        #endregion

        #region InternalMethods

        public CustomLegend()
        {
            InitializeComponent();
            Loaded += ScrollEnableSizer;
        }

        private void ScrollEnableSizer(object s, RoutedEventArgs e)
        {
            // Takes the first ScrollContentPresenter found under this control; if none is found,
            // nothing changes.
            var foundSCP = Utility.Wpf.Helpers.DependencyObjectHelper.FindFirstChild<ScrollContentPresenter>(this);
            
            //the mechanism is the height of the scrollviewer is shorter than the content
            //it seems to work right if we put the content half outside
            if (foundSCP != null)
            {
                foundSCP.Margin = new Thickness(0, 0, 0, -180);
            }
        }

        public void AddChild(Control child)
        {
            var indicator = child.DataContext as IChartIndicator;

            if (indicator != null)
            {
                if(IndicatorHelpers.IsPrimaryBase(indicator.GetViewIndicator())){
                    // Example: with horizLines 2 and minmaxLines 1, a new primary entry goes to
                    // index 2, ahead of the base-code-six entry, and horizLines becomes 3.
                    InsertAt(child, horizLines++);
                    return;
                }

                if (IndicatorHelpers.IsBaseCodeSix(indicator.GetViewIndicator()))
                {
                    InsertAt(child, horizLines + minmaxLines++);
                    return;
                }

                // Example: with counts 2, 1 and 0, the entry lands at index 3 and otherBorders
                // becomes 1.
                InsertAt(child, horizLines + minmaxLines+otherBorders++);
                return;
            }

            // A child whose DataContext is neither an indicator nor a CustomLine2 is not added.
            if (child.DataContext is CustomLine2)
                ItemsPanel.Children.Add(child);
        }

        private void InsertAt(Control child, int index)
        {
            // Appends when the computed index reaches or passes the current child count.
            if (index < ItemsPanel.Children.Count)
            {
                ItemsPanel.Children.Insert(index, child);
                return;
            }

            ItemsPanel.Children.Add(child);
        }

        public void RemoveChild(Control child)
        {
            // A child that is not in the panel is ignored, and no counter changes.
            if (ItemsPanel.Children.Contains(child))
            {
                ItemsPanel.Children.Remove(child);
                var indicator = child.DataContext as IChartIndicator;
                if (indicator != null)
                {
                    // Uses the same checks in the same order as AddChild, so the counter
                    // decremented is the one that was incremented.
                    if (IndicatorHelpers.IsPrimaryBase(indicator.GetViewIndicator()))
                        horizLines--;
                    else if (IndicatorHelpers.IsBaseCodeSix(indicator.GetViewIndicator()))
                        minmaxLines--;
                    else
                        otherBorders--;
                }

            }
        }

        public ItemLegend GetItemLegendById(long id)
        {
            // Returns null when no ItemLegend has a Tag equal to the id's string form.
            return ItemsPanel.Children.OfType<ItemLegend>().FirstOrDefault(il => il.Tag.Equals(id.ToString()));
        }

        #endregion

        private void RightScrollClick(object sender, RoutedEventArgs e)
        {
            Actions.ScrollRightAction(LegendScroller);
        }

        private void LeftScrollClick(object sender, RoutedEventArgs e)
        {
            Actions.ScrollLeftAction(LegendScroller);
        }
    }
}
