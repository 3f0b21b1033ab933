/*
 * Connects a WPF scroll bar to a chart view model whose position is a time. The bar's Value is
 * read as an OLE Automation date, converted to DateTime ticks and pushed to the bound
 * ChartViewModel2. Scroll events and thumb drags both feed the model. Starting a drag opens the
 * bar's tooltip, mouse moves during the drag slide it and update the visible range, and finishing
 * the drag closes it and sets the page end. Handled scroll events also mark the portfolio dirty.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using ModelView.ViewModels;

namespace MarketView
{
    #region User Classes

    internal sealed partial class ChartScrollBar : System.Windows.Controls.Primitives.ScrollBar
    {
        /// <summary>
        /// Shared by OnApplyTemplate and HandleLoaded so the thumb drag handlers are attached at
        /// most once per instance.
        /// </summary>
        private bool _isLoaded;

        public ChartScrollBar()
        {
            this.Style = ResourceLookup.GetScrollBarStyle(this);
            this.Loaded += new RoutedEventHandler(HandleLoaded);
            this.Scroll += new ScrollEventHandler((s, e) => 
            {
                this.SimpleChartModelScrollCallback(e.ScrollEventType, e.NewValue);
            });
            this.CommandBindings.AddRange(new CommandBinding[]
             {
                new CommandBinding(ScrollBar.LineUpCommand, ExtendRight),

                new CommandBinding(ScrollBar.LineDownCommand, ExtendLeft),

                new CommandBinding(ScrollBar.PageUpCommand, ShiftRight),

                new CommandBinding(ScrollBar.PageDownCommand, ShiftLeft),
            });
        }

        /// <summary>
        /// Registered with no default value, so SimpleChartModel is null until bound or set, and
        /// each model call below guards against that.
        /// </summary>
        public static readonly DependencyProperty SimpleChartModelProperty = DependencyProperty.Register(
            nameof(SimpleChartModel), typeof(ChartViewModel2), typeof(ChartScrollBar));

        public ChartViewModel2 SimpleChartModel
        {
            get { return (ChartViewModel2)GetValue(SimpleChartModelProperty); }
            set { SetValue(SimpleChartModelProperty, value); }
        }

        /// <summary>
        /// The scrollbar's Value, an OLE Automation date, as DateTime ticks.
        /// </summary>
        private double ResolvedValue => DateTime.FromOADate(Value).Ticks;

        private void ExtendRight(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void ExtendLeft(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void ShiftRight(object sender, ExecutedRoutedEventArgs e)
        {

        }

        private void ShiftLeft(object sender, ExecutedRoutedEventArgs e)
        {

        }

        #region Control Overriding

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Returns early when there is no Track yet or handlers are already attached. The flag
            // is set before subscribing so a later Loaded does not subscribe again.
            if (this.Track == null | this._isLoaded) return;
            this._isLoaded = true;

            this.Track.Thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
            this.Track.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
            this.Track.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        }

        private void HandleLoaded(object sender, RoutedEventArgs e)
        {
            if (this.Track == null | this._isLoaded) return;
            this._isLoaded = true;

            // Detaches itself only after a successful attach. If Track was null, the handler stays
            // subscribed and tries again on the next Loaded.
            this.Loaded -= new RoutedEventHandler(HandleLoaded);

            this.Track.Thumb.DragStarted += new DragStartedEventHandler(Thumb_DragStarted);
            this.Track.Thumb.DragCompleted += new DragCompletedEventHandler(Thumb_DragCompleted);
            this.Track.Thumb.MouseMove += new MouseEventHandler(Thumb_MouseMove);
        }

        private void SimpleChartModelScrollCallback(ScrollEventType type, double newValue)
        {
            // Without a bound model nothing happens and the portfolio is not marked dirty.
            if (SimpleChartModel == null) return;

            switch (type)
            {
                case ScrollEventType.ThumbPosition:
                    {
                            // Uses the bar's current Value through ResolvedValue. For example, a
                            // Value whose fractional part is 0.5 yields a DateTime at noon of that
                            // day.
                            var newScrollTime = new DateTime((long)this.ResolvedValue);
                            SimpleChartModel.SetPageEnd(newScrollTime);
                    }
                    break;

                case ScrollEventType.First:
                    {
                        SimpleChartModel.GoToPreviousPage();
                    }
                    break;

                case ScrollEventType.Last:
                    {
                        SimpleChartModel.GoToNextPage();
                    }
                    break;

                case ScrollEventType.SmallDecrement:
                    {
                        SimpleChartModel.ShowCustomRange();
                    }
                    break;

                case ScrollEventType.LargeDecrement:
                    {
                        SimpleChartModel.GoToFirstPage();
                    }
                    break;

                case ScrollEventType.SmallIncrement:
                    {
                        SimpleChartModel.ShowStandardRange();
                    }
                    break;

                case ScrollEventType.LargeIncrement:
                    {
                        SimpleChartModel.GoToLastPage();
                    }
                    break;

                // Other event types, such as ThumbTrack and EndScroll, return here and skip
                // MarkAsDirty.
                default:
                    return;
            }

            // Reached only after one of the seven handled cases.
            PortfolioViewModel.MarkAsDirty();
        }

        #endregion

        #region Thumb Event Handling

        private void Thumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            ((ToolTip)this.ToolTip).IsOpen = false;

            // The final thumb position becomes the page end, the same as a ThumbPosition scroll
            // event.
            var newValue = new DateTime((long)ResolvedValue);
            SimpleChartModel?.SetPageEnd(newValue);
        }

        private void Thumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            // Anchoring the tooltip to the bar makes the horizontal offset set in Thumb_MouseMove
            // relative to the bar.
            var toolTip = this.ToolTip as ToolTip;
            toolTip.PlacementTarget = this;
            toolTip.IsOpen = true;
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.Track.Thumb.IsDragging)
            {
                // position tooltip
                var toolTip = this.ToolTip as ToolTip;
                // Relative placement lets the mouse X coordinate, measured from the bar's left
                // edge, move the tooltip along with the thumb.
                toolTip.Placement = PlacementMode.RelativePoint;
                var point = e.GetPosition(this);
                toolTip.HorizontalOffset = point.X;
                // Passes the position both as DateTime ticks and as the raw OLE Automation value.
                SimpleChartModel?.SetVisibleRange(ResolvedValue, Value);
            }
        }

        #endregion

        #region ToolTip Handling

        protected override void OnToolTipClosing(ToolTipEventArgs e)
        {
            // Marking the closing event handled keeps the tooltip open while the thumb is still
            // being dragged. Otherwise normal closing applies.
            if (this.Track.Thumb.IsDragging)
            {
                e.Handled = true;
            }
            else
            {
                base.OnToolTipClosing(e);
            }
        }

        #endregion
    }

    #endregion
}
