namespace ModelView.Features.ChartSimple
{
    using MarketView;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    using Utility.Wpf.Helpers;


    /// <summary>
    /// Stacks child sub-charts top to bottom, gives collapsed ones a fixed height, reserves room
    /// for x axes, and resizes an outer container when every child collapses or one expands again.
    /// </summary>
    public class SubChartRegionsPanel : Panel
    {
        /// <summary>
        /// height of xaxis on subchart
        /// </summary>
        private static readonly double XAxisHeight = 24d;

        /// <summary>
        /// min height of a subchart left with height auto
        /// </summary>
        private static readonly double MinRegionHeight = 18d;

        /// <summary>
        /// max height subchart opens with
        /// </summary>
        private static readonly double InitialCollapsedHeight = 34d;

        /// <summary>
        /// min height subchart can be resized to, when it needs to show the x axis
        /// </summary>
        private static readonly double MinRegionHeightWithAxis = 90d;

        /// <summary>
        /// dep property options
        /// </summary>
        private static readonly FrameworkPropertyMetadataOptions Options =
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange |
            FrameworkPropertyMetadataOptions.AffectsParentMeasure | FrameworkPropertyMetadataOptions.AffectsParentArrange |
            FrameworkPropertyMetadataOptions.AffectsRender;

        public static readonly DependencyProperty KeepLastUncollapsedProperty =
            DependencyProperty.Register(
                nameof(KeepLastUncollapsed), typeof(bool), typeof(SubChartRegionsPanel), new PropertyMetadata(false));

        /// <summary>
        /// when true, we make a subchart auto so that it takes all remaining space, but collapsed subcharts eat up
        /// space
        /// </summary>
        public static readonly DependencyProperty IsCollapsedProperty =
            DependencyProperty.RegisterAttached(
                "IsCollapsed", typeof(bool), typeof(SubChartRegionsPanel),
                new FrameworkPropertyMetadata(false, Options, IsCollapsedPropertyChanged));

        /// <summary>
        /// when true, we do not affect a sub chart's axis/offset. only default is just the axis
        /// </summary>
        public static readonly DependencyProperty IsXAxisOffsetPreservedProperty =
            DependencyProperty.RegisterAttached(
                "IsXAxisOffsetPreserved", typeof(bool), typeof(SubChartRegionsPanel),
                new FrameworkPropertyMetadata(false, Options));

        /// <summary>
        /// when a child is collapsed, its height becomes this
        /// </summary>
        public static readonly DependencyProperty CollapsedHeightProperty = DependencyProperty.Register(
            nameof(CollapsedHeight), typeof(double), typeof(SubChartRegionsPanel),
            new FrameworkPropertyMetadata(InitialCollapsedHeight, Options));

        /// <summary>
        /// the container whose height is adjusted when sub charts collapse or expand
        /// </summary>
        public static readonly DependencyProperty ResizableContainerProperty = DependencyProperty.Register(
            nameof(ResizableContainer), typeof(FrameworkElement), typeof(SubChartRegionsPanel));

        /// <summary>
        /// the minimal height of this panel, needed by charts, for the top level charts
        /// </summary>
        public static readonly DependencyProperty MinimalHeightProperty = DependencyProperty.Register(
            nameof(MinimalHeight), typeof(double), typeof(SubChartRegionsPanel), new FrameworkPropertyMetadata(0d));

        /// <summary>
        /// NaN means no height is remembered; any other value is the container height to restore
        /// once a child expands.
        /// </summary>
        private double resizableContainerHeightBeforeCollapse;

        public SubChartRegionsPanel()
        {
            // Must start as NaN, otherwise the first expansion would restore a zero container
            // height.
            this.ResizableContainerHeightBeforeCollapse = double.NaN;
        }

        public bool KeepLastUncollapsed
        {
            get => (bool)this.GetValue(KeepLastUncollapsedProperty);
            set => this.SetValue(KeepLastUncollapsedProperty, value);
        }

        public static void SetIsCollapsed(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCollapsedProperty, value);
        }

        public static bool GetIsCollapsed(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCollapsedProperty);
        }

        private static void IsCollapsedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AfterChange(d, e);
        }

        public static void SetIsXAxisOffsetPreserved(DependencyObject obj, bool value)
        {
            obj.SetValue(IsXAxisOffsetPreservedProperty, value);
        }

        public static bool GetIsXAxisOffsetPreserved(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsXAxisOffsetPreservedProperty);
        }

        public double CollapsedHeight
        {
            get => (double)this.GetValue(CollapsedHeightProperty);
            set => this.SetValue(CollapsedHeightProperty, value);
        }

        public FrameworkElement ResizableContainer
        {
            get => (FrameworkElement)this.GetValue(ResizableContainerProperty);
            set => this.SetValue(ResizableContainerProperty, value);
        }

        public double ResizableContainerHeightBeforeCollapse
        {
            get
            {
                return this.resizableContainerHeightBeforeCollapse;
            }

            private set
            {
                this.resizableContainerHeightBeforeCollapse = value;
            }
        }

        public double ComputedResizableContainerHeight
        {
            get
            {
                // While a height is remembered, report that height instead of the container's
                // current, shrunken height.
                if (!double.IsNaN(this.ResizableContainerHeightBeforeCollapse))
                {
                    return this.ResizableContainerHeightBeforeCollapse;
                }

                // Throws if no container is set.
                return this.ResizableContainer.ActualHeight;
            }
        }

        public double MinimalHeight
        {
            get => (double)this.GetValue(MinimalHeightProperty);
            set => this.SetValue(MinimalHeightProperty, value);
        }

        protected override void OnChildDesiredSizeChanged(UIElement child)
        {
            base.OnChildDesiredSizeChanged(child);
            // Counts children whose chart preserves its x axis offset, even though the variable
            // name suggests collapsed children.
            int nonCol = this.Children.OfType<UIElement>().Count(GetHasXAxis);
            // Worked example: 3 children, one with an axis, gives 2 * 18 + 1 * 90 = 126.
            this.MinimalHeight = 
                        (this.Children.Count - nonCol) * MinRegionHeight
                        + nonCol * MinRegionHeightWithAxis;
        }

        /// <summary>
        /// isCollapsed changed, update the heights
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void AfterChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is attached to a chart inside the panel, so the panel is found by
            // walking up the visual tree.
            var panel = GetSubChartRegionsPanel(d);
            if (panel?.ResizableContainer != null)
            {
                var isCollapsed = (bool)e.NewValue;
                var keepLastUncollapsed = panel?.KeepLastUncollapsed ?? false;
                int totalCnt = panel.Children.Count;
                // Runs after the new value is stored, so this count already includes the child
                // that just changed.
                var collapsedCount = panel != null ? panel.Children.OfType<UIElement>().Count(GetIsCollapsed) : 0;
                // Reached when the last expanded child collapses. It can also be reached with
                // isCollapsed false if the panel's children carry their own collapse flags.
                if (collapsedCount == totalCnt)
                {
                    //all of them are collapsed
                    if (isCollapsed && keepLastUncollapsed)
                    {
                        // undo change, keep this last one to be uncollapsed
                        Utility.Wpf.Helpers.DependencyObjectHelper.FindFirstChild<ChartPanel>(d, null)
                            .SetValue(ChartPanel.IsCollapsedProperty, !isCollapsed);
                    }
                    else
                    {
                        // remember current (first collapse in a row)
                        panel.ResizableContainerHeightBeforeCollapse =
                            panel.ResizableContainer.ActualHeight;
                        // Worked example: 3 children at the default 34 gives a container height of
                        // 102.
                        panel.ResizableContainer.Height = totalCnt * panel.CollapsedHeight;
                    }
                }
                else if (totalCnt - collapsedCount == 1)
                {
                    // One expanded child means this change just expanded the first child after all
                    // were collapsed, so the remembered height is restored only once and then
                    // cleared.
                    if (!double.IsNaN(panel.ResizableContainerHeightBeforeCollapse))
                    {
                        panel.ResizableContainer.Height = panel.ResizableContainerHeightBeforeCollapse;
                        panel.ResizableContainerHeightBeforeCollapse = double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// just to make drag functionality working:, if not collapsed, nothing, otherwise, try to keep it collapsed
        /// </summary>
        public void SetHeight(double height)
        {
            // With no container set, a drag has nothing to resize.
            if (this.ResizableContainer == null)
            {
                return;
            }

            var collapsedCount = this.Children.OfType<UIElement>().Count(GetIsCollapsed);
            // When every child is collapsed, the dragged height is stored for later use and the
            // container stays at the stacked collapsed height.
            if (this.Children.Count == collapsedCount)
            {
                // all collapsed, continue like so
                this.ResizableContainerHeightBeforeCollapse = height;
                this.ResizableContainer.Height = collapsedCount * this.CollapsedHeight;
            }
            else
            {
                this.ResizableContainer.Height = height;
                // Clears the remembered height so a later expansion does not overwrite this
                // dragged height.
                this.ResizableContainerHeightBeforeCollapse = double.NaN;
            }
        }

        /// <summary>
        /// find the sub chart reg pan in parent
        /// </summary>
        private static SubChartRegionsPanel GetSubChartRegionsPanel(DependencyObject d)
        {
            if (d == null)
            {
                return null;
            }

            if (d is SubChartRegionsPanel panel)
            {
                return panel;
            }

            // Recursion ends at the visual tree root, where null is returned.
            return GetSubChartRegionsPanel(System.Windows.Media.VisualTreeHelper.GetParent(d));
        }

        /// <summary>
        /// whether the chart in this child shows an x axis
        /// </summary>
        private static bool GetHasXAxis(UIElement element)
        {
            // A child may be the chart itself or may wrap one; only the first chart found is
            // checked.
            if (element is ChartPanel chart)
            {
                return GetIsXAxisOffsetPreserved(chart);
            }

            var child = DependencyObjectHelper.FindFirstChild<ChartPanel>(element, null);
            if (child != null)
            {
                return GetIsXAxisOffsetPreserved(child);
            }

            return false;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            var desiredWidth = 0d;
            var sumExpanded = 0d;
            var sumDefault = 0d;
            var uncollapsedNr = this.Children.Count;

            foreach (var child in this.Children.OfType<UIElement>())
            {
                // Every child is measured with the full available size, so a child's own desired
                // height does not depend on its position in the stack.
                child.Measure(availableSize);
                var childDesired = child.DesiredSize;
                if (GetIsCollapsed(child))
                {
                    // A collapsed child counts only as the fixed collapsed height, plus room for
                    // its axis if it has one.
                    sumExpanded += this.CollapsedHeight;
                    if (GetHasXAxis(child))
                    {
                        sumExpanded += XAxisHeight;
                    }

                    // Starts at the child count and is decreased for each collapsed child, leaving
                    // the number that are expanded.
                    --uncollapsedNr;
                }
                else
                {
                    sumDefault += childDesired.Height;
                    if (GetHasXAxis(child))
                    {
                        sumDefault += XAxisHeight;
                    }
                }

                desiredWidth = Math.Max(desiredWidth, childDesired.Width);
            }

            if (!double.IsInfinity(availableSize.Width))
            {
                // Fill the full width whenever it is finite.
                desiredWidth = Math.Max(availableSize.Width, desiredWidth);
            }

            // Rounded up to match arrange, which advances each row by a ceiling height.
            var desiredHeight = Math.Ceiling(sumExpanded + sumDefault);
            if (!double.IsInfinity(availableSize.Height) && uncollapsedNr > 0)
            {
                // if any subchart is not collapsed, take all available height
                desiredHeight = availableSize.Height;
            }

            return new Size(desiredWidth, desiredHeight);
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // only collapsable subcharts are children, the ones that are not
            // must be defined outside the panel
            List<UIElement> children = this.Children.OfType<UIElement>().ToList();

            // how many children are collapsed
            var collapsed = children.Count(GetIsCollapsed);

            // the total size they take
            var collapsedHeight = collapsed * this.CollapsedHeight;

            // finalsize.height is what remains
            var sizeAvailForContents = finalSize.Height - collapsedHeight;
            // Counts only expanded children with an axis.
            var anyUncollapsedCount = children.Count(c => !GetIsCollapsed(c) && GetHasXAxis(c));

            // remove the space needed by a x axis
            sizeAvailForContents -= anyUncollapsedCount * XAxisHeight;

            var sizePerNonCollapsedChild = 0d;
            var isXAxisMissing = false;

            int nonCollapsedChildren = this.Children.Count - collapsed;
            if (nonCollapsedChildren > 0)
            {
                // Example: height 400, one of three children collapsed (34), one child with an
                // axis: (400 - 34 - 24) / 2 = 171 for each expanded child.
                sizePerNonCollapsedChild = sizeAvailForContents / nonCollapsedChildren;

                // but we never down sample. there are some cases when 
                // the size is too small for elements to display their
                // x axes. we make sure it's not smaller than MinRegionHeightWithAxis
                isXAxisMissing = sizePerNonCollapsedChild < MinRegionHeightWithAxis;
                // When the even share falls below 90, each axis chart gets exactly 90 and the
                // remaining charts split what is left.
                if (isXAxisMissing)
                {
                    // reserve the minimal height for all charts with an axis and divide the rest
                    // among the other charts
                    sizeAvailForContents = finalSize.Height - collapsedHeight
                                          - anyUncollapsedCount * MinRegionHeightWithAxis;
                    nonCollapsedChildren -= anyUncollapsedCount;
                    // Clamped at 0 so the heights never go negative when the axis charts alone use
                    // up all the space.
                    sizePerNonCollapsedChild = Math.Max(
                        0, nonCollapsedChildren == 0 ? 0 : sizeAvailForContents / nonCollapsedChildren);
                }
            }

            var accH = 0d;

            foreach (UIElement child in children)
            {
                bool isCollapsed = GetIsCollapsed(child);
                var sz = child.DesiredSize;
                if (isCollapsed)
                {
                    // the available space for this chart is the collapsed value
                    sz.Height = this.CollapsedHeight;
                }
                else
                {
                    // otherwise, it can fit everything that's left
                    var actualH = sizePerNonCollapsedChild;
                    if (GetHasXAxis(child))
                    {
                        if (isXAxisMissing)
                        {
                            actualH = MinRegionHeightWithAxis;
                        }
                        else
                        {
                            // The x axis room taken off earlier is added back only to the charts
                            // that show an axis.
                            actualH = sizePerNonCollapsedChild + XAxisHeight;
                        }
                    }

                    sz.Height = actualH;
                }

                // Every child spans the full panel width whatever width it asked for.
                sz.Width = finalSize.Width;
                var rect = new Rect(new Point(0, accH), sz);

                // Update the child rectangle. we arrange each, cause also those not visible
                // are children (to account for animation at least)
                child.Arrange(rect);
                // Rounding up avoids fractional offsets but can push the total stack height past
                // the final height.
                accH += Math.Ceiling(sz.Height);
            }

            return finalSize;
        }
    }
}
