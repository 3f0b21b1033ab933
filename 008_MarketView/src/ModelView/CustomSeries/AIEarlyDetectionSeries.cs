/*
 * Draws filled signal bands and vertical confirmation lines for one direction of a chart series,
 * chosen by Up, from ComputedValueHolder items. CreateUIElements sorts the items by TimeStamp.
 * DrawPrimitiveLines then passes each item's TD2U or TD2D value through a small phase state
 * machine. It builds polygons either from the TD1R/TD2R curves in the indicator region or from the
 * AMA2/AMA3 curves in the price region (ShowInPriceRegion), and it records the x positions of
 * confirmation lines. MergeRanges joins touching polygons of the same kind, DrawNegativeLine puts
 * the lines straight onto each region's drawing canvas, and the merged polygons are yielded as
 * UIElements. Item j of the sorted list sits at x = j + 0.5, and fills are built from
 * half-segments so that neighbouring fills meet exactly at item centres and midpoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Media;
using Infragistics.Controls.Charts;
using Infragistics.Controls.Primitives;
using ModelView.ViewModels;
using Shared;
using ModelView.Models;
using System.ComponentModel;
using MarketView;
using Utility.Helpers;

namespace ModelView.CustomSeries
{
    public class AIEarlyDetectionSeries : CustomHorizontalAnchoredCategorySeriesBase
    {
        /// <summary>
        /// Up2 fills and lines are drawn at half the series opacity, and Up2 lines are 2 px wide.
        /// Down fills and lines use the full opacity, and Down lines are 3 px wide. None only marks
        /// "no group yet" while ranges are being merged.
        /// </summary>
        private enum SignalKind
        {
            None = 0,
            Up2 = 1,
            Down = 2,
        }

        /// <summary>
        /// Supplies ConfirmationLines and IsActive. Its PropertyChanged is hooked in OnLoaded and
        /// unhooked in OnUnloaded, so a value assigned after the series has loaded is not listened
        /// to until the next load.
        /// </summary>
        Models.ViewIndicator myViewIndicator = null;
        internal ModelView.Models.ViewIndicator ViewIndicator
        {
            get
            {
                return myViewIndicator;
            }
            set
            {
                myViewIndicator = value;
            }
        }

        const string UP_LINES_TAG = "E7A75429-E6B8-40BF-BD19-5C63742D5CB1";
        const string DOWN_LINES_TAG = "D7DA6509-FCDE-4184-B7B0-E58637A059EC";
        /// <summary>
        /// Pixel thickness of a price-region band. AddScaledPolygon offsets the return edge by this
        /// many pixels, upwards for Up and downwards otherwise.
        /// </summary>
        const double Y_SHIFT = 40;

        /// <summary>
        /// Tag values stored on the vertical lines. They let ClearSignalLines remove only one
        /// direction's lines when an Up series and a down series draw on the same canvas.
        /// </summary>
        public const string UpValueKey = "UpValue";
        public const string DownValueKey = "DownValue";

        public const string MediumDiffKey = "MediumDiffKey";
        public const string LongDiffKey = "LongDiffKey";
        /// <summary>
        /// Key under which each ComputedValueHolder links to its earlier item. TryGetSegment reads
        /// the start of every segment through this link, not through list order.
        /// </summary>
        public const string PreviousItemKey = "PreviousItemKey";
        public const string PMAKey = "PMAKey";
        public const string AMAKey = "AMAKey";

        /// <summary>
        /// Direction of this series. True reads TD2U, fills towards the top and tags lines with
        /// UpValueKey. False reads TD2D, fills towards the bottom and tags lines with DownValueKey.
        /// </summary>
        public static readonly DependencyProperty UpProperty = DependencyProperty.Register(nameof(Up), typeof(bool), typeof(AIEarlyDetectionSeries), new PropertyMetadata(false));
        public bool Up
        {
            get
            {
                return (bool)GetValue(UpProperty);
            }
            set
            {
                SetValue(UpProperty, value);
            }
        }

        /// <summary>
        /// Decides which directions get vertical lines; see CheckViewIndicatorIsLBT. When no
        /// ViewIndicator is set, it falls back to the enum's default value.
        /// </summary>
        public ConfirmationLines ConfirmationLines => ViewIndicator?.ConfirmationLines ?? default;
        /// <summary>
        /// Source of the regions whose drawing canvases receive the vertical lines.
        /// DrawNegativeLine dereferences it without a null check, so it must be set before the
        /// series renders.
        /// </summary>
        RegionAxisManager myRegionModel = null;
        internal RegionAxisManager RegionModel
        {
            get
            {
                return myRegionModel;
            }
            set
            {
                myRegionModel = value;
            }
        }
        public AIEarlyDetectionSeries()
        {
            // The subscription to the view indicator follows the visual lifetime, so after
            // Unloaded the indicator's events no longer reach this series.
            this.Loaded += new RoutedEventHandler(this.OnLoaded);
            this.Unloaded += new RoutedEventHandler(this.OnUnloaded);
        }

        /// <summary>
        /// Only IsActive is handled here, because DrawNegativeLine reads IsActive when deciding
        /// whether to draw vertical lines. All other property changes are ignored.
        /// </summary>
        void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ModelView.Models.ViewIndicator.IsActive))
            {
                this.SetValue(BindingHelper.IsDataBoundPropertyKey, false);
                PortfolioViewModel.MarkAsDirty();
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The fills are decoration only. The root canvas is excluded from hit testing, so
            // pointer input goes to the elements beneath it.
            this.RootCanvas.IsHitTestVisible = false;
        }

        /// <summary>
        /// Switches both the data and the geometry. The price region uses AMA2/AMA3 and scales
        /// polygons to pixels while building them; the indicator region uses TD1R/TD2R and scales
        /// them at the end in CreateUIElements.
        /// </summary>
        bool myShowInPriceRegion = false;
        public bool ShowInPriceRegion
        {
            get
            {
                return myShowInPriceRegion;
            }
            set
            {
                myShowInPriceRegion = value;
            }
        }

        /// <summary>
        /// Returns null for every point, so this series never reports a data item under the
        /// pointer.
        /// </summary>
        public override object GetItem(Point worldPoint)
        {
            return null;
        }

        /// <summary>
        /// Finds the smallest and largest value of one field across all items. For an empty list,
        /// both outputs are 0 and the result is false. The Select is lazy, so Min and Max each
        /// convert the field again.
        /// </summary>
        bool GetItemValues(List<ComputedValueHolder> items, string fieldName, out float min, out float max)
        {
            min = max = 0;
            IEnumerable<float> values = items.Select(x => StringHelper.To<float>(x[fieldName], 0f));
            if (values.IsNone())
                return false;

            min = values.Min();
            max = values.Max();

            return true;
        }

        /// <summary>
        /// This is an iterator: nothing here runs, including the vertical-line drawing, until the
        /// chart enumerates the result. It yields no elements when ItemsSource is not a
        /// ComputedValueHolder sequence or when that sequence is empty.
        /// </summary>
        protected override IEnumerable<UIElement> CreateUIElements()
        {
            IEnumerable<ComputedValueHolder> source = ItemsSource as IEnumerable<ComputedValueHolder>;
            if (source == null)
                yield break;

            Rect windowRect = this.SeriesViewer.ActualWindowRect;
            Rect viewport = this.Viewport;
            ScalerParams xParams = new ScalerParams(windowRect, viewport, this.XAxis.IsInverted);
            ScalerParams yParams = new ScalerParams(windowRect, viewport, this.YAxis.IsInverted);

            // Sorting by TimeStamp makes the list position the x coordinate that every helper
            // uses, with item j at x = j + 0.5.
            List<ComputedValueHolder> items = source.OrderBy(x => x.TimeStamp).ToList();
            if (GetItemValues(items, "TD1R", out float td1Min, out float td1Max) == false)
                yield break;

            if (GetItemValues(items, "TD2R", out float td2Min, out float td2Max) == false)
                yield break;

            // The bounds are twice the extreme TD1R/TD2R values, so a fill closed at them reaches
            // past the curves. For example, TD1R in [-3, 5] and TD2R in [-1, 4] give upperBound 10
            // and lowerBound -6.
            float upperBound = 2 * Math.Max(td1Max, td2Max);
            float lowerBound = 2 * Math.Min(td1Min, td2Min);

            // DrawPrimitiveLines fills this list with the world x of each vertical line and its
            // kind.
            List<(double, SignalKind)> confirmationLinesData = new List<(double, SignalKind)>();

            List<(List<Point>, SignalKind)> ranges = DrawPrimitiveLines(out List<(List<Point>, SignalKind)> segments, confirmationLinesData, xParams, yParams, items, upperBound, lowerBound);

            // Runs after DrawPrimitiveLines because it needs the finished line list. It also
            // clears this direction's old lines on every region, even when no new lines are drawn.
            DrawNegativeLine(confirmationLinesData, xParams, yParams);

            foreach ((List<Point> points, SignalKind kind) in ranges)
            {
                // Price-region points are already in pixels (see AddScaledPolygon), so only
                // indicator-region points go through ToLocalPoint.
                yield return CreateLineConfirmation(ShowInPriceRegion == false ? ToLocalPoint(points, xParams, yParams) : points, kind);
            }
        }

        /// <summary>
        /// For every region, first removes this direction's previous lines. It then draws the new
        /// ones only when ConfirmationLines allows this direction, the list is not empty, and
        /// IsActive is null or true.
        /// </summary>
        private void DrawNegativeLine(List<(double, SignalKind)> lineData, ScalerParams xParams, ScalerParams yParams)
        {
            foreach (RegionAxisManager region in this.RegionModel.AllRegions.Values)
            {
                ClearSignalLines(region, Up);
                if (CheckViewIndicatorIsLBT() == true)
                {
                    if (lineData.IsAny() == true)
                    {
                        // A null IsActive counts as active.
                        if (ViewIndicator.IsActive == null || ViewIndicator.IsActive == true)
                            DrawNegativeLine(region, lineData, xParams, yParams);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the direction to the tag stored on vertical lines: false gives DownValueKey, true
        /// gives UpValueKey.
        /// </summary>
        static string GetUpValueKey(bool up)
        {
            if (up == false)
                return DownValueKey;

            return UpValueKey;
        }

        /// <summary>
        /// Adds one full-height vertical Line per entry, converting the world x to canvas pixels
        /// with the series' x axis. A canvas whose ActualHeight is 0 or NaN gets nothing, since the
        /// lines would have no length.
        /// </summary>
        private void DrawNegativeLine(RegionAxisManager model, List<(double, SignalKind)> lines, ScalerParams xParams, ScalerParams yParams)
        {
            Canvas cv = model.RegionChartControl.DrawingCanvas;
            if (!HasValue(cv.ActualHeight))
                return;

            foreach ((double, SignalKind) line in lines)
            {
                double x = this.XAxis.GetScaledValue(line.Item1, xParams);
                Line l = new Line();
                l.X1 = x;
                l.Y1 = 0;
                l.X2 = x;
                l.Y2 = cv.ActualHeight;
                l.Stroke = this.Brush;
                // Down lines are 3 px at the series opacity, and Up2 lines are 2 px at half
                // opacity, matching the opacities CreateLineConfirmation gives the fills.
                l.StrokeThickness = line.Item2 == SignalKind.Down ? 3 : 2;
                l.Fill = this.Brush;
                l.Opacity = line.Item2 == SignalKind.Down ? Opacity : Opacity / 2;
                l.Tag = GetUpValueKey(Up);
                cv.Children.Add(l);
            }
        }

        /// <summary>
        /// Removes the lines of both directions from one region's canvas.
        /// </summary>
        internal static void ClearSignalLines(RegionAxisManager model)
        {
            ClearSignalLines(model, true);
            ClearSignalLines(model, false);
        }

        private static void ClearSignalLines(RegionAxisManager model, bool up)
        {
            Canvas cv = model.RegionChartControl.DrawingCanvas;
            if (cv == null)
                return;

            // The ToList snapshot lets lines be removed from Children below without changing the
            // collection that is being iterated.
            List<Line> lines = cv.Children?.OfType<Line>().ToList();
            if (lines.IsAny() == false)
                return;

            string upValueKey = GetUpValueKey(up);
            lines.Where(l => l.Tag != null && l.Tag.ToString() == upValueKey).ForEach(l => cv.Children.Remove(l));
        }

        /// <summary>
        /// Both shows lines for both directions. Bullish shows them only for the Up
        /// series, and Bearish only for the down series.
        /// </summary>
        bool CheckViewIndicatorIsLBT()
        {
            if (this.ConfirmationLines == ConfirmationLines.Both)
                return true;

            if ((this.Up == true && this.ConfirmationLines == ConfirmationLines.Bullish) || (this.Up == false && this.ConfirmationLines == ConfirmationLines.Bearish))
                return true;

            return false;
        }

        /// <summary>
        /// Walks the items in time order, reading TD2U or TD2D for each one. Two flags track the
        /// run: an absolute value of 1 means the first phase, 2 the second, and 0 ends any run.
        /// Values strictly between 1 and 2 draw a partial Down fill without touching the flags.
        /// Values between 0 and 1, or above 2, draw nothing. A drawn item usually gets two
        /// half-segments, one from the midpoint before it to its centre and one from its centre to
        /// the next midpoint, so fills of neighbouring items touch and can be merged.
        /// </summary>
        private List<(List<Point>, SignalKind)> DrawPrimitiveLines(out List<(List<Point>, SignalKind)> segments, List<(double, SignalKind)> lineData, ScalerParams xParams, ScalerParams yParams, List<ComputedValueHolder> items, float upperBound, float lowerBound)
        {
            segments = new List<(List<Point>, SignalKind)>();
            // Drops any entries already in the list, so it describes only this pass.
            lineData.Clear();

            double? lastPrice;
            double? partialPrice;
            bool inFirstPhase = false;
            bool inSecondPhase = false;
            string key = Up ? "TD2U" : "TD2D";
            for (int i = 0; i < items.Count; ++i)
            {
                double value = StringHelper.To<double>(items[i][key], 0d);

                // A zero closes any run, so the next 1 starts a new first phase with a fresh
                // crossing check.
                if (value == 0)
                {
                    if (inFirstPhase | inSecondPhase)
                        inFirstPhase = inSecondPhase = false;
                }
                else if (Math.Abs(value) == 1)
                {
                    // Entering the first phase. If the curves cross between item i-1 and item i,
                    // the fill and the Up2 line start at the crossing. Otherwise both start at the
                    // midpoint x = i; for example, i = 4 without a crossing puts the line at x = 4
                    // and fills from 4 to 5.
                    if (!inFirstPhase)
                    {
                        inFirstPhase = true;
                        inSecondPhase = false;
                        // TryDrawIntersection returns true only after setting lastPrice to the
                        // crossing x, so the else-if branch below can use the value directly.
                        if (!TryDrawIntersection(segments, items, i, lowerBound, upperBound, xParams, yParams, out lastPrice))
                        {
                            // lastPrice stays null when the half-segment cannot be drawn (a zero
                            // or NaN among its values, or an index out of range), and then no line
                            // is added.
                            DrawHalfSegment(segments, items, i - 1, SignalKind.Up2, lowerBound, upperBound, false, xParams, yParams, out lastPrice);
                            if (this.CheckViewIndicatorIsLBT() == true)
                            {
                                if (lastPrice.HasValue)
                                    lineData.Add((lastPrice.Value, SignalKind.Up2));
                            }
                        }
                        else if (this.CheckViewIndicatorIsLBT() == true)
                            lineData.Add((lastPrice.Value, SignalKind.Up2));

                        // The second half, from item i's centre to the next midpoint, is drawn
                        // whether or not a crossing was found.
                        DrawHalfSegment(segments, items, i, SignalKind.Up2, lowerBound, upperBound, true, xParams, yParams, out lastPrice);
                    }
                    else
                    {
                        // Inside a first-phase run no lines are added; the two halves only extend
                        // the fill.
                        DrawHalfSegment(segments, items, i - 1, SignalKind.Up2, lowerBound, upperBound, false, xParams, yParams, out lastPrice);
                        DrawHalfSegment(segments, items, i, SignalKind.Up2, lowerBound, upperBound, true, xParams, yParams, out lastPrice);
                    }
                }
                else if (Math.Abs(value) == 2)
                {
                    // True only on the first item of a second-phase run, so one Down line marks
                    // where phase two starts.
                    bool _addLineAtTopOfTriangle = !inSecondPhase;

                    // When a 2 follows a 0 directly, with no first phase in between,
                    // FillSupportTwo draws a short Up2 fill in the quarter before the midpoint,
                    // and the Down line moves there. For i = 6 this fills x 5.75 to 6, puts the
                    // line at 5.75, and clears the flag so no second line is added at 6. If that
                    // fill cannot be drawn, the flag stays set and the line falls back to x = i.
                    if (!inFirstPhase && i > 0)
                    {
                        if (StringHelper.To<double>(items[i - 1][key], 0d) == 0)
                        {
                            FillSupportTwo(segments, items, i, lowerBound, upperBound, xParams, yParams, out lastPrice);
                            if (_addLineAtTopOfTriangle == true)
                            {
                                if (CheckViewIndicatorIsLBT() == true)
                                {
                                    if (lastPrice.HasValue)
                                    {
                                        lineData.Add((lastPrice.Value, SignalKind.Down));
                                        _addLineAtTopOfTriangle = false;
                                    }
                                }
                            }
                        }
                    }

                    inFirstPhase = false;
                    inSecondPhase = true;
                    // Here lastPrice is the start of this half, the midpoint x = i, which is used
                    // for the line if the flag is still set.
                    DrawHalfSegment(segments, items, i - 1, SignalKind.Down, lowerBound, upperBound, false, xParams, yParams, out lastPrice);
                    if (_addLineAtTopOfTriangle == true)
                    {
                        if (CheckViewIndicatorIsLBT() == true)
                        {
                            if (lastPrice.HasValue)
                                lineData.Add((lastPrice.Value, SignalKind.Down));
                        }
                    }

                    // After this call, lastPrice is the start of the second half, item i's centre
                    // at i + 0.5.
                    DrawHalfSegment(segments, items, i, SignalKind.Down, lowerBound, upperBound, true, xParams, yParams, out lastPrice);

                    if (CheckViewIndicatorIsLBT() == true)
                    {
                        if (lastPrice.HasValue)
                        {
                            // On the last item of a second-phase run, where the next value is 0, a
                            // closing Down line goes at lastPrice + 0.5, the end of the fill; for
                            // i = 6 that is 6.5 + 0.5 = 7. Nothing is added on the list's last
                            // item, because there is no next value to test.
                            if (i < items.Count - 1)
                            {
                                if (StringHelper.To<double>(items[i + 1][key], 0d) == 0)
                                {
                                    lineData.Add((lastPrice.Value + 0.5, SignalKind.Down));
                                }
                            }
                        }
                    }
                }
                else if (Math.Abs(value) > 1)
                {
                    // The fraction |value| - 1 sets how far past item i the fill reaches. For i =
                    // 5 and value 1.5, the half-segment covers 5 to 5.5, the partial fill covers
                    // 5.5 to 6, and the Down line is placed at 6.
                    if (Math.Abs(value) < 2)
                    {
                        DrawHalfSegment(segments, items, i - 1, SignalKind.Down, lowerBound, upperBound, false, xParams, yParams, out _);

                        DrawPartialLine(segments, items, i, SignalKind.Down, lowerBound, upperBound, (float)Math.Abs(value) - 1f, xParams, yParams, out partialPrice);

                        if (CheckViewIndicatorIsLBT() == true)
                        {
                            if (partialPrice.HasValue)
                            {
                                lineData.Add((partialPrice.Value, SignalKind.Down));
                            }
                        }
                    }
                }
            }
            // Merging depends on ShowInPriceRegion because the two kinds of polygon are laid out
            // differently.
            return MergeRanges(segments);
        }

        /// <summary>
        /// Joins consecutive indicator polygons of the same kind when one starts where the previous
        /// one ended, within 1e-6 in x. Each polygon is first cut back to its curve points: Count -
        /// 3 matches the three closing points FillSupport appends, which are two bound corners and
        /// the repeated first point. AddMergedRange then closes the joined outline. A change of
        /// kind, or a gap, starts a new group.
        /// </summary>
        private List<(List<Point>, SignalKind)> MergeIndicatorRanges(List<(List<Point>, SignalKind)> ranges)
        {
            List<(List<Point>, SignalKind)> result = new List<(List<Point>, SignalKind)>();
            if (ranges.IsNone())
                return result;

            SignalKind current = SignalKind.None;
            List<List<Point>> group = null;
            for (int i = 0; i < ranges.Count; ++i)
            {
                (List<Point> points, SignalKind kind) = ranges[i];
                // group is read only when current equals kind. That cannot happen on the first
                // pass, because current starts at None and the ranges built here carry only Up2 or
                // Down.
                if (current == kind && Math.Abs(points.First().X - group.Last().Last().X) <= 1e-06)
                {
                    group.Add(ValueHelper.Range(points, 0, points.Count - 3).ToList());
                    continue;
                }

                if (current != SignalKind.None)
                    AddMergedRange(result, current, group);

                current = kind;
                group = new List<List<Point>>();
                group.Add(ValueHelper.Range(points, 0, points.Count - 3).ToList());
            }

            if (current != SignalKind.None)
            {
                if (group.IsAny())
                    AddMergedRange(result, current, group);
            }

            return result;
        }

        /// <summary>
        /// Joins consecutive price-region bands. Each band from AddScaledPolygon holds n curve
        /// points followed by the same points reversed and shifted, so half = n splits it into the
        /// curve edge and, reversed back to forward order, the shifted edge. Touching bands of the
        /// same kind have both edges concatenated. Each group is emitted as its first edge followed
        /// by its second edge reversed, which closes the outline.
        /// </summary>
        private List<(List<Point>, SignalKind)> MergePriceRanges(List<(List<Point>, SignalKind)> ranges)
        {
            List<(List<Point>, SignalKind)> result = new List<(List<Point>, SignalKind)>();
            if (ranges.IsNone())
                return result;

            SignalKind current = SignalKind.None;
            IEnumerable<Point> upper = Enumerable.Empty<Point>();
            IEnumerable<Point> lower = Enumerable.Empty<Point>();
            for (int i = 0; i < ranges.Count; ++i)
            {
                (List<Point> points, SignalKind kind) = ranges[i];
                // For a band of 6 points, half = 3: points 0 to 2 are the curve edge and points 3
                // to 5 are the shifted edge in reverse.
                int half = points.Count / 2;
                // The points are already in pixels here, so the 1e-6 tolerance compares the pixel
                // x values of half-segments that share a midpoint or a centre.
                if (current == kind && Math.Abs(points.First().X - upper.Last().X) <= 1e-06)
                {
                    upper = upper.Concat(ValueHelper.Range(points, 0, half));
                    lower = lower.Concat(Enumerable.Reverse(ValueHelper.Range(points, half, half)));
                    continue;
                }

                if (current != SignalKind.None)
                    result.Add((upper.Union(lower.Reverse()).ToList(), current));

                current = kind;
                upper = ValueHelper.Range(points, 0, half);
                lower = Enumerable.Reverse(ValueHelper.Range(points, half, half));
            }

            if (current != SignalKind.None)
            {
                if (upper.IsAny())
                    result.Add((upper.Union(lower.Reverse()).ToList(), current));
            }

            return result;
        }

        private List<(List<Point>, SignalKind)> MergeRanges(List<(List<Point>, SignalKind)> ranges)
        {
            if (!ShowInPriceRegion)
                return MergeIndicatorRanges(ranges);

            return MergePriceRanges(ranges);
        }

        /// <summary>
        /// Closes a merged indicator outline with two points at the extreme int value, at the top
        /// for Up and at the bottom otherwise, under the last and first x. This makes the fill run
        /// from the curve to far past any plotted value.
        /// </summary>
        private void AddMergedRange(List<(List<Point>, SignalKind)> result, SignalKind kind, List<List<Point>> group)
        {
            List<Point> points = group.SelectMany(x => x).ToList();
            Point first = points.First();
            Point last = points.Last();
            int bound = Up ? int.MaxValue : int.MinValue;
            points.Add(new Point(last.X, bound));
            points.Add(new Point(first.X, bound));
            result.Add((points, kind));
        }

        /// <summary>
        /// Builds an indicator-region polygon in world units: the curve points, then corners at
        /// upperBound (for Up) or lowerBound (otherwise) under the last and first x, then the first
        /// point again. Fewer than two points add nothing.
        /// </summary>
        void FillSupport(List<(List<Point>, SignalKind)> result, SignalKind color, float lowerBound, float upperBound, params Point[] points)
        {
            if (points.IsNone() || points.Length < 2)
                return;

            List<Point> polygon = points.ToList();

            Point first = points.First();
            Point last = points.Last();

            if (Up == true)
            {
                polygon.Add(new Point(last.X, upperBound));
                polygon.Add(new Point(first.X, upperBound));
            }
            else
            {
                polygon.Add(new Point(last.X, lowerBound));
                polygon.Add(new Point(first.X, lowerBound));
            }

            polygon.Add(first);

            result.Add((polygon, color));
        }

        /// <summary>
        /// Like DrawHalfSegment, but it covers only the first fraction of the segment after index. It
        /// does nothing on the last bar, because that bar has no next item. For example, index 3
        /// and fraction 0.25 give x from 3.5 to 3.75, and lastPrice = 3.75.
        /// </summary>
        private void DrawPartialLine(List<(List<Point>, SignalKind)> result, List<ComputedValueHolder> values, int index, SignalKind kind, float lowerBound, float upperBound, float fraction, ScalerParams sx, ScalerParams sy, out double? lastPrice)
        {
            lastPrice = null;
            if (index == values.Count - 1)
                return;

            double x1, x2, td1Start, td2Start, td1End, td2End, ama2Start, ama3Start, ama2End, ama3End;
            Point td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint, ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint;
            if (!TryGetSegment(values, index, out x1, out x2, out td1Start, out td2Start, out td1End, out td2End, out ama2Start, out ama3Start, out ama2End, out ama3End, out td1StartPoint, out td1EndPoint, out td2StartPoint, out td2EndPoint, out ama2StartPoint, out ama2EndPoint, out ama3StartPoint, out ama3EndPoint))
                return;

            Point? point = new Point?();
            if (ShowInPriceRegion == true)
            {
                // The sign product is negative only when the AMA2/AMA3 order differs at the two
                // ends, meaning the curves swap inside the segment; only then is the intersection
                // point computed.
                bool amaCrossing = Math.Sign(ama2Start - ama3Start) * Math.Sign(ama2End - ama3End) < 0 && GeometryHelper.LineIntersectsLine(ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint, out point);
                double partialX = x1 + (x2 - x1) * fraction;
                double partialAma2 = x1.MapValue(ama2Start, x2, ama2End, partialX);
                double partialAma3 = x1.MapValue(ama3Start, x2, ama3End, partialX);
                x2 = partialX;
                ama2End = partialAma2;
                ama3End = partialAma3;
                // The crossing is found on the full segment, so it is kept only if it lies before
                // the cut-off x2; otherwise the edge stays a straight max or min line between the
                // two ends.
                if (amaCrossing)
                    amaCrossing = point.Value.X < x2;

                // lastPrice is the x where the partial fill ends, and the caller uses it for a
                // Down line.
                lastPrice = x2;
                if (Up == true)
                {
                    if (amaCrossing == true)
                        this.AddScaledPolygon(result, kind, sx, sy, new Point(x1, Math.Max(ama2Start, ama3Start)), point.Value, new Point(x2, Math.Max(ama2End, ama3End)));
                    else
                        this.AddScaledPolygon(result, kind, sx, sy, new Point(x1, Math.Max(ama2Start, ama3Start)), new Point(x2, Math.Max(ama2End, ama3End)));
                }
                else if (amaCrossing == true)
                    this.AddScaledPolygon(result, kind, sx, sy, new Point(x1, Math.Min(ama2Start, ama3Start)), point.Value, new Point(x2, Math.Min(ama2End, ama3End)));
                else
                    this.AddScaledPolygon(result, kind, sx, sy, new Point(x1, Math.Min(ama2Start, ama3Start)), new Point(x2, Math.Min(ama2End, ama3End)));
                return;
            }

            // Same cut-off logic as the price branch, but using TD1R/TD2R and closing the fill at
            // the bounds through FillSupport instead of adding a pixel band.
            bool crossing = Math.Sign(td1Start - td2Start) * Math.Sign(td1End - td2End) < 0 && GeometryHelper.LineIntersectsLine(td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint, out point);
            double partialPosition = x1 + (x2 - x1) * fraction;
            double partialTd1 = x1.MapValue(td1Start, x2, td1End, partialPosition);
            double partialTd2 = x1.MapValue(td2Start, x2, td2End, partialPosition);
            x2 = partialPosition;
            td1End = partialTd1;
            td2End = partialTd2;
            if (crossing)
                crossing = point.Value.X < x2;

            lastPrice = partialPosition;
            if (Up == true)
            {
                if (crossing == true)
                    this.FillSupport(result, kind, lowerBound, upperBound, new Point(x1, Math.Max(td1Start, td2Start)), point.Value, new Point(x2, Math.Max(td1End, td2End)));
                else
                    this.FillSupport(result, kind, lowerBound, upperBound, new Point(x1, Math.Max(td1Start, td2Start)), new Point(x2, Math.Max(td1End, td2End)));
            }
            else if (crossing == true)
                this.FillSupport(result, kind, lowerBound, upperBound, new Point(x1, Math.Min(td1Start, td2Start)), point.Value, new Point(x2, Math.Min(td1End, td2End)));
            else
                this.FillSupport(result, kind, lowerBound, upperBound, new Point(x1, Math.Min(td1Start, td2Start)), new Point(x2, Math.Min(td1End, td2End)));
        }

        /// <summary>
        /// Converts world points to pixels with the current axes; it is used only for
        /// indicator-region polygons.
        /// </summary>
        private List<Point> ToLocalPoint(List<Point> points, ScalerParams xParams, ScalerParams yParams)
        {
            return points.Select(x => new Point(this.XAxis.GetScaledValue(x.X, xParams), this.YAxis.GetScaledValue(x.Y, yParams))).ToList();
        }

        /// <summary>
        /// Turns one merged outline into a filled Polygon with zero stroke width. Up2 fills get
        /// half the series opacity, so they read lighter than Down fills.
        /// </summary>
        private UIElement CreateLineConfirmation(List<Point> points, SignalKind color)
        {
            Brush seriesFillBrush = this.Brush;
            double opacity = color == SignalKind.Up2 ? Opacity / 2 : Opacity;
            Polygon polygon = new Polygon();
            polygon.Points = new PointCollection(points);
            polygon.StrokeDashArray = this.DashArray;
            polygon.Stroke = seriesFillBrush;
            polygon.StrokeThickness = 0;
            polygon.Fill = seriesFillBrush;
            polygon.Opacity = opacity;
            return polygon;
        }

        /// <summary>
        /// NaN and 0 both count as missing, so a genuine zero reading also causes a half-segment to
        /// be skipped.
        /// </summary>
        private static bool HasValue(double value)
        {
            return value != 0d && !double.IsNaN(value);
        }

        /// <summary>
        /// Narrows the segment from TryGetSegment to one half. With toMiddle, it keeps the half
        /// from item index's centre to the midpoint; otherwise, the half from the midpoint to item
        /// index + 1. For index 2 that is 2.5 to 3, or 3 to 3.5. Midpoint values come from
        /// MapValue. Returns false if the segment is missing or any of the eight TD/AMA values is 0
        /// or NaN, even though the points are filled in first.
        /// </summary>
        private bool TryGetHalfSegment(List<ComputedValueHolder> values, int index, bool toMiddle, out double x1, out double x2, out double td1Start, out double td2Start, out double td1End, out double td2End, out double ama2Start, out double ama3Start, out double ama2End, out double ama3End, out Point td1StartPoint, out Point td1EndPoint, out Point td2StartPoint, out Point td2EndPoint, out Point ama2StartPoint, out Point ama2EndPoint, out Point ama3StartPoint, out Point ama3EndPoint)
        {
            td1StartPoint = td1EndPoint = td2StartPoint = td2EndPoint = ama2StartPoint = ama2EndPoint = ama3StartPoint = ama3EndPoint = new Point();
            if (TryGetSegment(values, index, out x1, out x2, out td1Start, out td2Start, out td1End, out td2End, out ama2Start, out ama3Start, out ama2End, out ama3End) == false)
                return false;

            double xMean = (x1 + x2) / 2;
            double td1Mean = x1.MapValue(td1Start, x2, td1End, xMean);
            double td2Mean = x1.MapValue(td2Start, x2, td2End, xMean);
            double ama2Mean = x1.MapValue(ama2Start, x2, ama2End, xMean);
            double ama3Mean = x1.MapValue(ama3Start, x2, ama3End, xMean);

            if (toMiddle == true)
            {
                x2 = xMean;
                td1End = td1Mean;
                td2End = td2Mean;
                ama2End = ama2Mean;
                ama3End = ama3Mean;
            }
            else
            {
                x1 = xMean;
                td1Start = td1Mean;
                td2Start = td2Mean;
                ama2Start = ama2Mean;
                ama3Start = ama3Mean;
            }

            td1StartPoint = new Point(x1, td1Start);
            td1EndPoint = new Point(x2, td1End);
            td2StartPoint = new Point(x1, td2Start);
            td2EndPoint = new Point(x2, td2End);
            ama2StartPoint = new Point(x1, ama2Start);
            ama2EndPoint = new Point(x2, ama2End);
            ama3StartPoint = new Point(x1, ama3Start);
            ama3EndPoint = new Point(x2, ama3End);

            if (HasValue(td1Start))
                if (HasValue(td1End))
                    if (HasValue(td2Start))
                        if (HasValue(td2End))
                            if (HasValue(ama2Start))
                                if (HasValue(ama2End))
                                    if (HasValue(ama3Start))
                                        return HasValue(ama3End);
            return false;
        }

        /// <summary>
        /// Draws one half-segment for either region. It returns the half's start x in lastPrice, or
        /// null when the half cannot be drawn.
        /// </summary>
        private void DrawHalfSegment(List<(List<Point>, SignalKind)> result, List<ComputedValueHolder> values, int index, SignalKind kind, float lowerBound, float upperBound, bool toMiddle, ScalerParams sx, ScalerParams sy, out double? lastPrice)
        {
            lastPrice = null;
            double x1, x2, td1Start, td2Start, td1End, td2End, ama2Start, ama3Start, ama2End, ama3End;
            Point td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint, ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint;
            if (TryGetHalfSegment(values, index, toMiddle, out x1, out x2, out td1Start, out td2Start, out td1End, out td2End, out ama2Start, out ama3Start, out ama2End, out ama3End, out td1StartPoint, out td1EndPoint, out td2StartPoint, out td2EndPoint, out ama2StartPoint, out ama2EndPoint, out ama3StartPoint, out ama3EndPoint) == false)
                return;

            lastPrice = x1;
            if (ShowInPriceRegion == true)
            {
                DrawPriceRegionSegment(result, kind, x1, x2, ama2Start, ama2End, ama3Start, ama3End, ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint, sx, sy);
                return;
            }

            DrawIndicatorRegionSegment(result, kind, lowerBound, upperBound, x1, x2, td1Start, td2Start, td1End, td2End, td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint);
        }

        /// <summary>
        /// Builds a price-region band. It scales the points to pixels, then appends them again in
        /// reverse order shifted by Y_SHIFT, giving a band 40 px thick on the outer side of the
        /// curve: upwards in screen coordinates for Up, downwards otherwise. Fewer than two points
        /// add nothing.
        /// </summary>
        private void AddScaledPolygon(List<(List<Point>, SignalKind)> result, SignalKind kind, ScalerParams sx, ScalerParams sy, params Point[] points)
        {
            if (points.IsNone() || points.Length < 2)
                return;

            List<Point> polygon = points.Select(p => new Point(this.XAxis.GetScaledValue(p.X, sx), this.YAxis.GetScaledValue(p.Y, sy))).ToList();
            double offset = Up ? -Y_SHIFT : Y_SHIFT;
            points.Reverse().ForEach(p => polygon.Add(new Point(this.XAxis.GetScaledValue(p.X, sx), this.YAxis.GetScaledValue(p.Y, sy) + offset)));
            result.Add((polygon, kind));
        }

        /// <summary>
        /// Price-region fill for one half-segment. It follows max(AMA2, AMA3) for Up or min for the
        /// other direction. When the curves swap inside the half, it inserts the intersection point
        /// so that the edge bends where they cross.
        /// </summary>
        private void DrawPriceRegionSegment(List<(List<Point>, SignalKind)> result, SignalKind kind, double xFirstStart, double xLastEnd, double ama2Start, double ama2End, double ama3Start, double ama3End, Point ama2StartPoint, Point ama2EndPoint, Point ama3StartPoint, Point ama3EndPoint, ScalerParams sx, ScalerParams sy)
        {
            Point? point = new Point?();
            bool crossing = Math.Sign(ama2Start - ama3Start) * Math.Sign(ama2End - ama3End) < 0 && GeometryHelper.LineIntersectsLine(ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint, out point);
            if (Up == true)
            {
                if (crossing)
                    this.AddScaledPolygon(result, kind, sx, sy, new Point(xFirstStart, Math.Max(ama2Start, ama3Start)), point.Value, new Point(xLastEnd, Math.Max(ama2End, ama3End)));
                else
                    this.AddScaledPolygon(result, kind, sx, sy, new Point(xFirstStart, Math.Max(ama2Start, ama3Start)), new Point(xLastEnd, Math.Max(ama2End, ama3End)));
            }
            else if (crossing)
                this.AddScaledPolygon(result, kind, sx, sy, new Point(xFirstStart, Math.Min(ama2Start, ama3Start)), point.Value, new Point(xLastEnd, Math.Min(ama2End, ama3End)));
            else
                this.AddScaledPolygon(result, kind, sx, sy, new Point(xFirstStart, Math.Min(ama2Start, ama3Start)), new Point(xLastEnd, Math.Min(ama2End, ama3End)));
        }

        /// <summary>
        /// Indicator-region counterpart of DrawPriceRegionSegment. It uses TD1R/TD2R and closes
        /// each polygon at the bounds through FillSupport.
        /// </summary>
        private void DrawIndicatorRegionSegment(List<(List<Point>, SignalKind)> result, SignalKind kind, float lowerBound, float upperBound, double xFirstStart, double xLastEnd, double td1Start, double td2Start, double td1End, double td2End, Point td1StartPoint, Point td1EndPoint, Point td2StartPoint, Point td2EndPoint)
        {
            Point? point = new Point?();
            bool crossing = Math.Sign(td1Start - td2Start) * Math.Sign(td1End - td2End) < 0 && GeometryHelper.LineIntersectsLine(td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint, out point);
            if (Up == true)
            {
                if (crossing)
                    this.FillSupport(result, kind, lowerBound, upperBound, new Point(xFirstStart, Math.Max(td1Start, td2Start)), point.Value, new Point(xLastEnd, Math.Max(td1End, td2End)));
                else
                    this.FillSupport(result, kind, lowerBound, upperBound, new Point(xFirstStart, Math.Max(td1Start, td2Start)), new Point(xLastEnd, Math.Max(td1End, td2End)));
            }
            else if (crossing)
                this.FillSupport(result, kind, lowerBound, upperBound, new Point(xFirstStart, Math.Min(td1Start, td2Start)), point.Value, new Point(xLastEnd, Math.Min(td1End, td2End)));
            else
                this.FillSupport(result, kind, lowerBound, upperBound, new Point(xFirstStart, Math.Min(td1Start, td2Start)), new Point(xLastEnd, Math.Min(td1End, td2End)));
        }

        /// <summary>
        /// Reads the raw segment from the item linked as earlier to values[index + 1] up to
        /// values[index + 1]. index may be as low as -2, where the end item is the one linked
        /// before values[0], and it must stay below Count - 1. On failure, every output is NaN.
        /// </summary>
        bool TryGetSegment(List<ComputedValueHolder> values, int index, out double x1, out double x2, out double td1Start, out double td2Start, out double td1End, out double td2End, out double ama2Start, out double ama3Start, out double ama2End, out double ama3End)
        {
            x1 = x2 = td1Start = td2Start = td1End = td2End = ama2Start = ama3Start = ama2End = ama3End = double.NaN;
            if (index < -2 || index >= values.Count - 1)
                return false;

            ComputedValueHolder cvh = (index == -2) ? (ComputedValueHolder)values[0]?[PreviousItemKey] : values[index + 1];
            if (cvh == null)
                return false;

            ComputedValueHolder previousCVH = (ComputedValueHolder)cvh[PreviousItemKey];
            if (previousCVH == null)
                return false;

            // Item j sits at x = j + 0.5, so index 2 spans 2.5 to 3.5, from item 2's centre to
            // item 3's centre.
            x1 = index + 0.5;
            x2 = index + 1.5;

            td1Start = StringHelper.To<double>(previousCVH["TD1R"], 0d);
            td2Start = StringHelper.To<double>(previousCVH["TD2R"], 0d);
            td1End = StringHelper.To<double>(cvh["TD1R"], 0d);
            td2End = StringHelper.To<double>(cvh["TD2R"], 0d);
            ama2Start = StringHelper.To<double>(previousCVH["AMA2"], 0d);
            ama3Start = StringHelper.To<double>(previousCVH["AMA3"], 0d);
            ama2End = StringHelper.To<double>(cvh["AMA2"], 0d);
            ama3End = StringHelper.To<double>(cvh["AMA3"], 0d);

            return true;
        }

        /// <summary>
        /// Same as the overload above, but also returns the eight endpoints as Points for the
        /// intersection tests.
        /// </summary>
        bool TryGetSegment(List<ComputedValueHolder> values, int index, out double x1, out double x2, out double td1Start, out double td2Start, out double td1End, out double td2End, out double ama2Start, out double ama3Start, out double ama2End, out double ama3End, out Point td1StartPoint, out Point td1EndPoint, out Point td2StartPoint, out Point td2EndPoint, out Point ama2StartPoint, out Point ama2EndPoint, out Point ama3StartPoint, out Point ama3EndPoint)
        {
            td1StartPoint = td1EndPoint = td2StartPoint = td2EndPoint = ama2StartPoint = ama2EndPoint = ama3StartPoint = ama3EndPoint = new Point();
            if (this.TryGetSegment(values, index, out x1, out x2, out td1Start, out td2Start, out td1End, out td2End, out ama2Start, out ama3Start, out ama2End, out ama3End) == false)
                return false;
            td1StartPoint = new Point(x1, td1Start);
            td1EndPoint = new Point(x2, td1End);
            td2StartPoint = new Point(x1, td2Start);
            td2EndPoint = new Point(x2, td2End);
            ama2StartPoint = new Point(x1, ama2Start);
            ama2EndPoint = new Point(x2, ama2End);
            ama3StartPoint = new Point(x1, ama3Start);
            ama3EndPoint = new Point(x2, ama3End);
            return true;
        }

        /// <summary>
        /// Draws the Up2 fill used when a second phase starts right after a 0. On segment index - 1
        /// it covers the quarter from mean2 to the midpoint mean, reads the curve values there with
        /// MapValue, and returns mean2 in lastPrice. For index 2 that is x 1.75 to 2, with
        /// lastPrice 1.75.
        /// </summary>
        private void FillSupportTwo(List<(List<Point>, SignalKind)> result, List<ComputedValueHolder> values, int index, float lowerBound, float upperBound, ScalerParams sx, ScalerParams sy, out double? lastPrice)
        {
            lastPrice = null;
            if (index < 0 || index > values.Count - 1)
                return;

            double x1, x2, td1Start, td2Start, td1End, td2End, ama2Start, ama3Start, ama2End, ama3End;
            Point td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint, ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint;
            if (!TryGetSegment(values, index - 1, out x1, out x2, out td1Start, out td2Start, out td1End, out td2End, out ama2Start, out ama3Start, out ama2End, out ama3End, out td1StartPoint, out td1EndPoint, out td2StartPoint, out td2EndPoint, out ama2StartPoint, out ama2EndPoint, out ama3StartPoint, out ama3EndPoint))
                return;

            double mean = (x1 + x2) / 2;
            double td1Mean = x1.MapValue(td1Start, x2, td1End, mean);
            double td2Mean = x1.MapValue(td2Start, x2, td2End, mean);
            double ama2Mean = x1.MapValue(ama2Start, x2, ama2End, mean);
            double ama3Mean = x1.MapValue(ama3Start, x2, ama3End, mean);
            double mean2 = (x1 + mean) / 2;

            // The values at mean2 are mapped between x1 and the midpoint, using the midpoint
            // values computed just above.
            double td1Mean2 = x1.MapValue(td1Start, mean, td1Mean, mean2);
            double td2Mean2 = x1.MapValue(td2Start, mean, td2Mean, mean2);
            double ama2Mean2 = x1.MapValue(ama2Start, mean, ama2Mean, mean2);
            double ama3Mean2 = x1.MapValue(ama3Start, mean, ama3Mean, mean2);

            lastPrice = mean2;
            if (ShowInPriceRegion == true)
            {
                if (Up == true)
                {
                    this.AddScaledPolygon(result, SignalKind.Up2, sx, sy, new Point(mean2, Math.Max(ama2Mean2, ama3Mean2)), new Point(mean, Math.Max(ama2Mean, ama3Mean)));
                    return;
                }
                this.AddScaledPolygon(result, SignalKind.Up2, sx, sy, new Point(mean2, Math.Min(ama2Mean2, ama3Mean2)), new Point(mean, Math.Min(ama2Mean, ama3Mean)));
                return;
            }

            if (Up == true)
            {
                this.FillSupport(result, SignalKind.Up2, lowerBound, upperBound, new Point(mean2, Math.Max(td1Mean2, td2Mean2)), new Point(mean, Math.Max(td1Mean, td2Mean)));
                return;
            }
            this.FillSupport(result, SignalKind.Up2, lowerBound, upperBound, new Point(mean2, Math.Min(td1Mean2, td2Mean2)), new Point(mean, Math.Min(td1Mean, td2Mean)));
        }

        /// <summary>
        /// Used on the first item of a first phase. If the two curves intersect on segment index -
        /// 1, between the earlier item and item index, it draws an Up2 fill from the crossing to
        /// item index's centre and returns the crossing x. It returns false and draws nothing on
        /// the last item, on a negative index, or when there is no intersection; the caller then
        /// falls back to a half-segment.
        /// </summary>
        private bool TryDrawIntersection(List<(List<Point>, SignalKind)> result, List<ComputedValueHolder> values, int index, float lowerBound, float upperBound, ScalerParams sx, ScalerParams sy, out double? lastPrice)
        {
            lastPrice = null;
            if (index < 0 || index >= values.Count - 1)
                return false;

            double x1, x2, td1Start, td2Start, td1End, td2End, ama2Start, ama3Start, ama2End, ama3End;
            Point td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint, ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint;
            if (this.TryGetSegment(values, index - 1, out x1, out x2, out td1Start, out td2Start, out td1End, out td2End, out ama2Start, out ama3Start, out ama2End, out ama3End, out td1StartPoint, out td1EndPoint, out td2StartPoint, out td2EndPoint, out ama2StartPoint, out ama2EndPoint, out ama3StartPoint, out ama3EndPoint) == false)
                return false;

            Point? point = new Point?();
            if (ShowInPriceRegion == true)
            {
                if (GeometryHelper.LineIntersectsLine(ama2StartPoint, ama2EndPoint, ama3StartPoint, ama3EndPoint, out point) == false)
                    return false;

                lastPrice = point.Value.X;
                if (Up == true)
                    this.AddScaledPolygon(result, SignalKind.Up2, sx, sy, point.Value, new Point(x2, Math.Max(ama2End, ama3End)));
                else
                    this.AddScaledPolygon(result, SignalKind.Up2, sx, sy, point.Value, new Point(x2, Math.Min(ama2End, ama3End)));
            }
            else
            {
                if (GeometryHelper.LineIntersectsLine(td1StartPoint, td1EndPoint, td2StartPoint, td2EndPoint, out point) == false)
                    return false;

                lastPrice = point.Value.X;
                if (Up == true)
                    this.FillSupport(result, SignalKind.Up2, lowerBound, upperBound, point.Value, new Point(x2, Math.Max(td1End, td2End)));
                else
                    this.FillSupport(result, SignalKind.Up2, lowerBound, upperBound, point.Value, new Point(x2, Math.Min(td1End, td2End)));
            }
            return true;
        }

        /// <summary>
        /// Hooks the indicator only if it is already set when the series loads.
        /// </summary>
        private void OnLoaded(object s, RoutedEventArgs e)
        {
            if (this.ViewIndicator != null)
            {
                this.ViewIndicator.PropertyChanged += this.HandlePropertyChanged;
            }
        }

        private void OnUnloaded(object s, RoutedEventArgs e)
        {
            if (this.ViewIndicator != null)
            {
                this.ViewIndicator.PropertyChanged -= this.HandlePropertyChanged;
            }
        }
    }
}
