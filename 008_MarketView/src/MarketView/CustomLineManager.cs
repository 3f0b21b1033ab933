/*
 * Lets the user draw, select, drag and delete straight lines over one chart region, and keeps each
 * line's pixel position in step with a model stored as bar times and price values. Mouse events on
 * the drawing canvas's parent drive the gestures. A left press records the point and either starts
 * a vertical or horizontal line at once, or looks for a line under the pointer. Moves then grow
 * the new line, or start and continue a drag once the system drag distance is passed. Release
 * finishes the drag or turns the drawn line into a new model. PositionLine converts models to
 * pixels after every chart refresh, and SaveLineToModel converts pixels back to models. The fields
 * currentControl, newControl and hitControl hold the state of the gesture in progress.
 */
namespace MarketView
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Infragistics.Controls.Charts;
    using Utility.Helpers;
    using Shared;
    using ModelView.Features.ChartSimple;
    using ModelView.Features.PropertyView;
    using ModelView.Models;
    using ModelView.ViewModels;
    using ModelView.Views;

    internal sealed class CustomLineManager : IDisposable
    {
        /// <summary>
        /// Every line control gets this Z-index when it is created, but updateControlZIndex later
        /// renumbers the lines from 0 on each selection.
        /// </summary>
        public static readonly int LineZIndex = 1_000;

        private readonly ChartSimpleView igView;
        /// <summary>
        /// Caller-supplied handlers. OnChartMouseMove forwards every move to the first, and
        /// doc_MouseLeftButtonDown forwards every press except those in line-adding mode to the
        /// second, always with the canvas as sender.
        /// </summary>
        private readonly MouseEventHandler mouseMove;
        private readonly MouseButtonEventHandler mouseLeftButtonDown;
        private readonly RegionAxisManager rcc;
        private readonly Canvas doc;
        private readonly Panel panel;
        private readonly XamDataChart chart;
        private readonly CustomLegend cls;
        private readonly Region region;

        /// <summary>
        /// Line being dragged. It is set in StartDrag, cleared at the end of EndDrag, and while its
        /// model is dragging UpdateAllCustomLines does nothing.
        /// </summary>
        private CustomLineControl currentControl;
        /// <summary>
        /// Pointer position when the drag began; deltas are measured from here, not from the
        /// previous move.
        /// </summary>
        private double lastMouseX;
        private double lastMouseY;
        /// <summary>
        /// Line being drawn. UpdateNewLine creates it lazily and FinishNewLine always clears it.
        /// </summary>
        private CustomLineControl newControl;
        private bool disposed;

        // In canvas coordinates
        private Point lastMouseButtonDown;
        /// <summary>
        /// Endpoints at drag start. Deltas are added to these rather than to the live endpoints, so
        /// moves don't accumulate, and EndDrag restores them when a linked line cannot be applied.
        /// </summary>
        private Point dragStartEndpoint1;
        private Point dragStartEndpoint2;

        /// <summary>
        /// Cached copy of rcc.DefaultYAxis; DefaultYAxis() compares against it to detect an axis
        /// change.
        /// </summary>
        private CustomNumericYAxis defaultYAxis;
        /// <summary>
        /// Line under the pointer at the last left press; it becomes currentControl only after the
        /// drag threshold is passed.
        /// </summary>
        private CustomLineControl hitControl;
        /// <summary>
        /// Ids of models that already have a control on this canvas. RebuildLines skips them,
        /// FinishNewLine adds to them and RemoveControl removes from them.
        /// </summary>
        private readonly HashSet<long> addedLineIds = new HashSet<long>();
        /// <summary>
        /// OnChartMouseMove acts only while this is false. It is cleared only by a left press made
        /// while a default Y axis exists, and set again on release.
        /// </summary>
        private bool mouseIsUp = true;

        /// <summary>
        /// Fields are assigned before DefaultYAxis() runs, because a newly seen axis makes it
        /// reposition all lines using ViewModel, doc and chart. Handlers are attached last.
        /// </summary>
        internal CustomLineManager(ChartSimpleView view, RegionAxisManager regionAxisManager, MouseEventHandler mouseMoveHandler, MouseButtonEventHandler mouseLeftButtonDownHandler, bool isReportMode)
        {
            igView = view;
            rcc = regionAxisManager;
            ViewModel = igView.DataContext as ChartViewModel2;
            IsReportMode = isReportMode;
            doc = rcc.RegionChartControl.DrawingCanvas;
            chart = rcc.RegionChartControl.Chart;
            // Null if the chart's parent is not a Panel.
            panel = chart.Parent as Panel;
            cls = regionAxisManager.Legend;
            region = rcc.Region;

            mouseMove = mouseMoveHandler;
            mouseLeftButtonDown = mouseLeftButtonDownHandler;

            CustomNumericYAxis yAxis = DefaultYAxis();
            add_event_handlers();
        }

        /// <summary>
        /// Raised with the model from ApplySelection when a line's selection actually changes, and
        /// with null whenever RemoveControl takes a line off the canvas.
        /// </summary>
        public event EventHandler<CustomLine2> SelectedLineChanged;

        /// <summary>
        /// Reads rcc.DefaultYAxis on every call. When the reference differs from the cache, it
        /// stores the axis cast to CustomNumericYAxis (null if it is another type). If that is
        /// non-null, it runs UpdateAllCustomLines through the current thread's dispatcher. The
        /// field is set before that run, so the nested DefaultYAxis calls made while repositioning
        /// see no change and do not recurse.
        /// </summary>
        private CustomNumericYAxis DefaultYAxis()
        {
            if (!ReferenceEquals(defaultYAxis, rcc.DefaultYAxis))
            {
                defaultYAxis = rcc.DefaultYAxis as CustomNumericYAxis;
                if (defaultYAxis != null)
                {
                    Dispatcher.CurrentDispatcher.Invoke(new Action(UpdateAllCustomLines), DispatcherPriority.Normal);
                }
            }
            return defaultYAxis;
        }

        /// <summary>
        /// Actual canvas size, which is 0 before layout. It is used to clamp new endpoints, to size
        /// controls and for the outside-canvas test.
        /// </summary>
        double chartCanvasHeight
        {
            get { return this.doc.ActualHeight; }
        }

        double chartCanvasWidth
        {
            get { return this.doc.ActualWidth; }
        }

        /// <summary>
        /// Without a default Y axis, only the point is recorded and the press is forwarded, so
        /// mouseIsUp stays true and later moves do nothing here.
        /// </summary>
        private void doc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            lastMouseButtonDown = e.GetPosition(doc);
            if (DefaultYAxis() != null)
            {
                mouseIsUp = false;
                if (ViewModel.AddingVerticalLine)
                {
                    Point position = e.GetPosition(doc);
                    // In vertical or horizontal mode, a zero-length line is created at the press
                    // point right away, and only if no drag is running and the view model allows
                    // more lines. The method returns without forwarding the press.
                    if (currentControl == null && CanStartNewLine())
                    {
                        UpdateNewLine(position);
                        newControl.Kind = CustomLineKind.Vertical;
                    }
                    return;
                }
                if (ViewModel.AddingHorizontalLine)
                {
                    Point position = e.GetPosition(doc);
                    if (currentControl == null && CanStartNewLine())
                    {
                        UpdateNewLine(position);
                        newControl.Kind = CustomLineKind.Horizontal;
                    }
                    return;
                }
                // In normal mode, it only remembers which line was hit; OnChartMouseMove decides
                // later whether this becomes a drag.
                hitControl = FindLineAt(lastMouseButtonDown);
            }
            this.mouseLeftButtonDown(this.doc, e);
        }

        /// <summary>
        /// Capture is released first. Then a running drag ends, or else the drawn line is finished,
        /// which does nothing when newControl is null. Both gesture flags are reset afterwards.
        /// </summary>
        private void doc_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            showCaptureMouse(false);
            if (currentControl != null)
                EndDrag(currentControl);
            else
                FinishNewLine();
            hitControl = null;
            mouseIsUp = true;
        }

        private void doc_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right-click on bare canvas while no line is being drawn clears the selection. With
            // a null control, SetSelection deselects every line.
            if (VisualTreeHelper.HitTest(doc, e.GetPosition(doc)) == null && newControl == null)
            {
                SetSelection(null, false, true);
            }
        }

        /// <summary>
        /// Finds the control by model reference, takes it off the canvas and legend, and disposes
        /// it. The view model is notified even when no control was found.
        /// </summary>
        internal void RemoveLine(CustomLine2 model)
        {
            var customLine = customLineForModel(model);
            if (customLine != null)
            {
                RemoveControl(customLine);
                customLine.Dispose();
            }
            ViewModel.NotifyCustomLinesChanged();
        }

        internal void RemoveAllLines()
        {
            // The list is copied first because RemoveControl changes doc.Children while controls()
            // walks the visual tree.
            var controlList = controls().ToList<CustomLineControl>();
            foreach (var control in controlList)
            {
                RemoveControl(control);
                control.Dispose();
            }
            ViewModel.NotifyCustomLinesChanged();
        }

        void Line_SelectedChanged(object sender, EventArgs e)
        {
            CustomLine2 line = sender as CustomLine2;
            // Only a line becoming selected is handled. It is then selected on its control and
            // every other line is deselected, so the deselections this causes do not recurse.
            if (line.IsSelected)
            {
                var control = customLineForModel(line);
                SetSelection(control, line.IsSelected, true);
            }
        }

        void CustomLine_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            SetSelection(sender as CustomLineControl, true, true);
        }

        void CustomLine_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            CustomLineControl clicked = sender as CustomLineControl;
            // Shift or Ctrl toggles this line and keeps the rest of the selection. A plain click
            // selects it alone.
            if ((Keyboard.IsKeyDown(Key.LeftShift)) || (Keyboard.IsKeyDown(Key.RightShift)) || (Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))
            {
                ToggleSelection(clicked);
            }
            else
            {
                SetSelection(clicked, true, true);
            }

            chart.Focus();

            // The click is then passed to the canvas press handler, so the same press can start a
            // drag of this line.
            doc_MouseLeftButtonDown(sender, e);
        }

        /// <summary>
        /// Creates a legend entry whose content and DataContext come from the line. Its Tag holds
        /// the model id as a string. Its visibility follows a control property, one way, through a
        /// binding whose path comes from a resource lookup.
        /// </summary>
        internal void AddLegendItem(CustomLineControl control)
        {
            ItemLegend cusItem = new ItemLegend();
            cusItem.Content = control.Model;
            cusItem.Style = ResourceLookup.GetDefaultStyle();
            cusItem.Tag = control.Model.Id.ToString();
            cusItem.DataContext = control.DataContext;
            cusItem.Cursor = Cursors.Hand;

            Binding visibilityBinding = new Binding(ResourceStrings.Lookup(150984));
            visibilityBinding.Mode = BindingMode.OneWay;
            visibilityBinding.Source = control;
            cusItem.SetBinding(UIElement.VisibilityProperty, visibilityBinding);

            // Pressing the legend entry flips the line's selection and deselects others; releasing
            // it opens the Properties command for the model.
            cusItem.MouseLeftButtonDown += delegate (object sender, MouseButtonEventArgs e)
            {
                this.SetSelection(control, !control.Model.IsSelected, true);
            };
            cusItem.MouseLeftButtonUp += delegate (object sender, MouseButtonEventArgs e)
            {
                ApplicationCommands.Properties.Execute(control.Model, null);
            };
            cusItem.ContextMenu = control.ContextMenu;
            this.cls.AddChild(cusItem);
        }

        /// <summary>
        /// The pointer origin passed in is the original press point, so the first delta already
        /// includes the distance moved before the threshold was passed. Setting IsDragging stops
        /// chart refreshes from repositioning lines while the drag runs.
        /// </summary>
        private void StartDrag(Point point, CustomLineControl control)
        {
            lastMouseX = point.X;
            lastMouseY = point.Y;
            dragStartEndpoint1 = control.Endpoint1;
            dragStartEndpoint2 = control.Endpoint2;
            currentControl = control;
            currentControl.Model.IsDragging = true;
            ViewModel.NotifyCustomLinesChanged();
        }

        /// <summary>
        /// A new line needs both permission from the view model and a default Y axis, since its Y
        /// values are converted through that axis.
        /// </summary>
        private bool CanStartNewLine()
        {
            if (ViewModel.CanAddCustomLine())
            {
                return DefaultYAxis() != null;
            }
            return false;
        }

        /// <summary>
        /// Creates controls for view-model lines not yet on this canvas, positions them from their
        /// stored coordinates and adds a legend entry for each Free line. Calling it again only
        /// picks up models whose ids are not in addedLineIds.
        /// </summary>
        internal void RebuildLines()
        {
            string dateFormat = ViewModel.DateFormat;
            // The Region of each line is checked with ValueHelper.In against this manager's region
            // number and 0. Models already in addedLineIds are skipped.
            var lines = ViewModel.CustomLines.Where(line => ValueHelper.In(line.Region, new int[] { (int)region, 0 }) && !addedLineIds.Contains(line.Id));
            foreach (var model in lines)
            {
                DataModel.Market market = ViewModel.MarketFromSymbol(ViewModel.Symbol);
                // The id is recorded before anything else, so this model is never built twice.
                addedLineIds.Add(model.Id);
                if (!IsReportMode)
                {
                    // Report mode gets no formatters and no selection handler. The date format was
                    // captured once before the loop, and a null market makes values format as an
                    // empty string.
                    model.ConvertDateTimeFunc = dt => dt.ToString(dateFormat);
                    model.ConvertValueFunc = value => market?.Format((float)value) ?? "";
                    model.SelectedChanged += Line_SelectedChanged;
                    model.RaiseChanged();
                }

                // The control starts with all endpoints at 0; PositionLine below sets the real
                // ones from the model.
                CustomLineControl control = new CustomLineControl(this, 0d, 0d, 0d, 0d, model.GetLineStyle(), model.UseDefaultColor, model.UseDefaultThickness);
                control.SetModel(model);
                control.UpdateSize(chartCanvasWidth, chartCanvasHeight);
                control.Focusable = true;
                control.DataContext = model;

                bool isSegment = model.Kind == CustomLineKind.Free;
                // Free lines in the main region get the chart context menu; every other line gets
                // the series menu.
                if (region == Region.Main & isSegment)
                {
                    control.ContextMenu = ResourceLookup.GetChartContextMenu();
                    control.ContextMenuOpening += CustomLine_ContextMenuOpening;
                }
                else
                {
                    control.ContextMenu = ResourceLookup.GetSeriesContextMenu();
                    control.ContextMenuOpening += CustomLine_ContextMenuOpening;
                }
                control.MouseLeftButtonDown += CustomLine_MouseLeftButtonDown;
                control.SetValue(Panel.ZIndexProperty, LineZIndex);
                UpdateCustomLineLockState(control, model.LinkType);
                PositionLine(model, control, chart.ActualWindowRect, chart.ViewportRect, rcc.XAxis, (NumericYAxis)DefaultYAxis());
                control.RefreshFromModel();
                control.UpdateSize(chartCanvasWidth, chartCanvasHeight);
                doc.Children.Add(control);
                // handledEventsToo is true, so the line is saved after a thumb drag even when that
                // event was already marked handled.
                control.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(CustomLine_DragCompleted), true);
                // Only Free lines get a legend entry; RemoveControl and RefreshLegendItem follow
                // the same rule.
                if (isSegment)
                {
                    AddLegendItem(control);
                }
            }
        }

        private void BeginNewLine(Point point)
        {
            newControl = CreateLineControl(point);
        }

        /// <summary>
        /// Both endpoints start at the press point and the control covers the whole canvas. It has
        /// no model yet; FinishNewLine adds the model, the legend entry and the delete binding.
        /// </summary>
        private CustomLineControl CreateLineControl(Point point)
        {
            var (useDefaultColor, lineStyle) = ViewModel.CustomLineParameters;
            CustomLineControl control = new CustomLineControl(this, point.X, point.Y, point.X, point.Y, lineStyle, useDefaultColor, true)
            {
                Height = doc.ActualHeight,
                Width = doc.ActualWidth
            };
            control.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(NewLine_DragCompleted), true);
            control.ContextMenuOpening += CustomLine_ContextMenuOpening;
            control.MouseLeftButtonDown += CustomLine_MouseLeftButtonDown;
            control.SetValue(Panel.ZIndexProperty, LineZIndex);
            doc.Children.Add(control);
            return control;
        }

        /// <summary>
        /// Units and selection come from the line flagged as the last profit-unit edit. If no line
        /// is flagged, both come from ProfitCache for this symbol and market type.
        /// </summary>
        internal (decimal, string) GetProfitCalcUnits()
        {
            ViewSymbol symbol = ViewModel.Symbol;
            MarketType marketType = symbol.Market.MarketType;
            CustomLine2 lastEdited = ViewModel.CustomLines.FirstOrDefault(line => line.IsProfitCalcUnitsLastEdit);
            (decimal defaultUnits, string defaultSelection) = ProfitCache.GetEntry(symbol.Id, marketType);
            decimal units = lastEdited?.ProfitCalcUnits ?? defaultUnits;
            string selection = lastEdited?.ProfitCalcUnitsSelection ?? defaultSelection;
            return (units, selection);
        }

        /// <summary>
        /// A thumb drag on a line still being drawn only reapplies its link. Saving happens in
        /// FinishNewLine.
        /// </summary>
        private void NewLine_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            CustomLine2 model = ((CustomLineControl)sender).Model;
            if (model.LinkType != CustomLineLinkType.None)
            {
                UpdateLinkedLine(model);
            }
        }

        /// <summary>
        /// For an existing line, the link is applied first, then the control's final position is
        /// written to the model.
        /// </summary>
        private void CustomLine_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            CustomLineControl control = (CustomLineControl)sender;
            CustomLine2 model = control.Model;
            if (model.LinkType != CustomLineLinkType.None)
            {
                UpdateLinkedLine(model);
            }
            SaveLineToModel(model, control);
        }

        /// <summary>
        /// Uses the first visible NumericYAxis on the chart, not the cached default axis, and
        /// returns 0 when no axis is visible.
        /// </summary>
        public double ConvertPixelToValue(double pixel)
        {
            NumericYAxis yAxis = chart.Axes.OfType<NumericYAxis>().FirstOrDefault(axis => axis.IsVisible);
            if (yAxis == null)
            {
                return 0d;
            }
            return yAxis.GetUnscaledValue(pixel, new ScalerParams(chart.ActualWindowRect, chart.ViewportRect, false));
        }

        /// <summary>
        /// The first call creates the line at the press point and captures the mouse so moves
        /// outside the canvas still arrive. Endpoint2 is clamped to the canvas, so on an 800x400
        /// canvas a pointer at (-20, 450) gives (0, 400).
        /// </summary>
        private void UpdateNewLine(Point point)
        {
            if (DefaultYAxis() == null)
            {
                return;
            }
            if (newControl == null)
            {
                BeginNewLine(lastMouseButtonDown);
                showCaptureMouse(true);
            }
            newControl.Endpoint2 = new Point(Math.Min(Math.Max(0d, point.X), chartCanvasWidth), Math.Min(Math.Max(0d, point.Y), chartCanvasHeight));
        }

        private void FinishNewLine()
        {
            if (newControl == null)
            {
                return;
            }

            // A Free line is discarded when both endpoints match, such as (10,10) and (10,10). It
            // is also discarded when its render width is at most 5, its height at least 5 and both
            // coordinates differ. Vertical and horizontal lines are never too small.
            bool isTooSmall;
            if (newControl.Kind == CustomLineKind.Free)
            {
                Size size = newControl.RenderSize;
                Point endpoint1 = newControl.Endpoint1;
                Point endpoint2 = newControl.Endpoint2;
                isTooSmall = (size.Width <= 5d && size.Height >= 5d && endpoint1.X != endpoint2.X && endpoint1.Y != endpoint2.Y)
                    || (endpoint1.X == endpoint2.X && endpoint1.Y == endpoint2.Y);
            }
            else
            {
                isTooSmall = false;
            }

            if (isTooSmall || IsOutsideCanvas(newControl))
            {
                RemoveControl(newControl);
            }
            else
            {
                string id = Guid.NewGuid().ToString();
                // Vertical lines are stored with region 0 and all others with this manager's
                // region; RebuildLines also tests region 0 as well as its own.
                int lineRegion = newControl.Kind == CustomLineKind.Vertical ? 0 : (int)region;
                CustomLine2 model = new CustomLine2(id, ViewModel.Duration, newControl.LineStyle, lineRegion);
                model.Kind = newControl.Kind;
                model.ConvertDateTimeFunc = DateFormat;
                DataModel.Market market = ViewModel?.MarketFromSymbol(ViewModel.Symbol);
                model.ConvertValueFunc = value => market?.Format((float)value) ?? "";
                // Added before AddCustomLine so a later RebuildLines does not create a second
                // control for this model.
                addedLineIds.Add(model.Id);
                // Converts the drawn pixels to bar times and values before the model is added to
                // the view model.
                SaveLineToModel(model, newControl);
                model.JustAddedByUser = true;
                model.SelectedChanged += Line_SelectedChanged;
                newControl.SetModel(model);
                newControl.DataContext = model;
                if (region == Region.Main && newControl.Kind == CustomLineKind.Free)
                {
                    newControl.ContextMenu = ResourceLookup.GetChartContextMenu();
                }
                else
                {
                    newControl.ContextMenu = ResourceLookup.GetSeriesContextMenu();
                }
                if (model.Kind == CustomLineKind.Free)
                {
                    AddLegendItem(newControl);
                }
                // Pressing Delete while the control has focus runs the Delete command with the
                // model as parameter.
                InputBinding deleteBinding = new InputBinding(ApplicationCommands.Delete, new KeyGesture(Key.Delete));
                deleteBinding.CommandParameter = model;
                newControl.InputBindings.Add(deleteBinding);
                model.Name = ViewModel.GetNewCustomLineName();
                ViewModel.AddCustomLine(model);
                if (model.Kind == CustomLineKind.Vertical)
                {
                    igView.UpdateCustomLinesForRegion(region);
                }
            }
            newControl = null;
        }

        /// <summary>
        /// Returns quietly if the model, its units, its selection, the symbol or the market is
        /// missing. Otherwise it records the choice only when the amount differs from the market
        /// type's default or the selection is non-empty. In that case this model becomes the only
        /// line flagged as last edit and the cache entry is written, so GetProfitCalcUnits prefers
        /// it.
        /// </summary>
        internal void UpdateProfitCalcUnits(CustomLine2 model)
        {
            decimal? units = model?.ProfitCalcUnits;
            if (!units.HasValue)
                return;

            decimal amount = units.Value;
            string selection = model?.ProfitCalcUnitsSelection;
            if (selection == null)
                return;

            ViewSymbol symbol = ViewModel?.Symbol;
            if (symbol == null)
                return;

            DataModel.Market market = ViewModel.MarketFromSymbol(symbol);
            if (market == null)
                return;

            if (amount != (decimal)ProfitCache.GetProfitCalcAmount(market.MarketType) || !string.IsNullOrEmpty(selection))
            {
                foreach (var line in ViewModel.CustomLines)
                {
                    line.IsProfitCalcUnitsLastEdit = false;
                }
                model.IsProfitCalcUnitsLastEdit = true;
                ProfitCache.SetEntry(symbol.Id, market.MarketType, amount, selection);
            }
        }

        /// <summary>
        /// Floors a category-axis value and clamps it into the bar range. With 5 bars, 7.6 gives 4
        /// and -0.3 gives 0.
        /// </summary>
        private int determineTick(double value)
        {
            return Math.Min(Math.Max(0, (int)Math.Floor(value)), ViewModel.ViewBars.Count - 1);
        }

        /// <summary>
        /// Converts a pixel X to a category-axis value, never below 0.
        /// </summary>
        private double ToUnscaledX(CategoryXAxis xAxis, Rect windowRect, Rect viewportRect, double pixel)
        {
            return Math.Max(0d, xAxis.GetUnscaledValue(pixel, new ScalerParams(windowRect, viewportRect, false)));
        }

        /// <summary>
        /// Hidden when there are no bars or the line belongs to another duration. Horizontal lines
        /// are otherwise always shown. Other lines are hidden when they start after the last bar or
        /// end at or before the first bar, so with bars 10:00 to 15:00, a line from 09:00 to 10:00
        /// is hidden.
        /// </summary>
        private bool IsHiddenForView(CustomLine2 model)
        {
            if (LinqHelper.IsNone(ViewModel.ViewBars) || model.Duration != ViewModel.Duration)
            {
                return true;
            }
            if (model.Kind == CustomLineKind.Horizontal)
            {
                return false;
            }
            DateTime start = model.DataPointX1 <= model.DataPointX2 ? model.DataPointX1 : model.DataPointX2;
            DateTime end = model.DataPointX2 > model.DataPointX1 ? model.DataPointX2 : model.DataPointX1;
            DateTime firstDate = ViewModel.ViewBars.First().StartTime;
            DateTime lastDate = ViewModel.ViewBars.Last().StartTime;
            if (!(start > lastDate))
            {
                return end <= firstDate;
            }
            return true;
        }

        private bool IsValidPoint(Point point)
        {
            return !double.IsNaN(point.X) && !double.IsInfinity(point.X) && !double.IsNaN(point.Y) && !double.IsInfinity(point.Y);
        }

        /// <summary>
        /// Outside only when both endpoints lie beyond the same edge. A line running from left of
        /// the canvas to right of it counts as inside.
        /// </summary>
        private bool IsOutsideCanvas(CustomLineControl control)
        {
            Point endpoint1 = control.Endpoint1;
            Point endpoint2 = control.Endpoint2;
            if (endpoint1.X < 0d && endpoint2.X < 0d)
                return true;
            if (endpoint1.X > chartCanvasWidth && endpoint2.X > chartCanvasWidth)
                return true;
            if (endpoint1.Y < 0d && endpoint2.Y < 0d)
                return true;
            return endpoint1.Y > chartCanvasHeight && endpoint2.Y > chartCanvasHeight;
        }

        private bool AreValidPoints(Point point1, Point point2)
        {
            if (IsValidPoint(point1))
            {
                return IsValidPoint(point2);
            }
            return false;
        }

        /// <summary>
        /// The hit visual must be a Shapes.Line whose logical parent is a line control. A control
        /// without a model, such as a line still being drawn, is ignored.
        /// </summary>
        private CustomLineControl FindLineAt(Point point)
        {
            HitTestResult result = VisualTreeHelper.HitTest(doc, point);
            CustomLineControl control = null;
            if (result != null && result.VisualHit is System.Windows.Shapes.Line)
            {
                control = (result.VisualHit as FrameworkElement)?.Parent as CustomLineControl;
            }
            if (control == null || control.Model == null)
            {
                return null;
            }
            return control;
        }

        private void updateDraggedLine(Point point)
        {
            if (currentControl == null)
            {
                return;
            }
            // Vertical lines move only in X and horizontal lines only in Y. For a press at
            // (100,50) and a pointer at (130,45), a horizontal line shifts up 5 pixels.
            double deltaX = point.X - lastMouseX;
            double deltaY = point.Y - lastMouseY;
            switch (currentControl.Kind)
            {
                case CustomLineKind.Vertical:
                    deltaY = 0d;
                    break;
                case CustomLineKind.Horizontal:
                    deltaX = 0d;
                    break;
            }
            Rect viewport = chart.ViewportRect;
            Point endpoint1 = new Point(dragStartEndpoint1.X + deltaX, dragStartEndpoint1.Y + deltaY);
            Point endpoint2 = new Point(dragStartEndpoint2.X + deltaX, dragStartEndpoint2.Y + deltaY);
            // The move is accepted only if both endpoints stay inside the chart viewport.
            // Otherwise the line stays where it was and the cursor shows No.
            if (viewport.Contains(endpoint1) && viewport.Contains(endpoint2))
            {
                currentControl.Endpoint1 = endpoint1;
                currentControl.Endpoint2 = endpoint2;
                if (currentControl.Model.Kind == CustomLineKind.Vertical)
                {
                    // A vertical line passes its new X to the view so it can be scaled in other
                    // regions while it moves.
                    igView.ScaleCustomLinesForRegion(region, currentControl.Model, currentControl.Endpoint1.X);
                }
                chart.Cursor = null;
                return;
            }
            chart.Cursor = Cursors.No;
        }

        private void RemoveLegendItem(CustomLineControl control)
        {
            if (control == null || control.Model == null)
            {
                return;
            }
            ItemLegend item = rcc.Legend.GetItemLegendById(control.Model.Id);
            rcc?.Legend.RemoveChild(item);
        }

        /// <summary>
        /// Dropping the id means RebuildLines will recreate a control if the model is still in the
        /// view model. Listeners get a null selection change.
        /// </summary>
        private void RemoveControl(CustomLineControl control)
        {
            if (control.Model != null && addedLineIds.Contains(control.Model.Id))
            {
                addedLineIds.Remove(control.Model.Id);
            }
            doc.Children.Remove(control);
            if (control.Kind == CustomLineKind.Free)
            {
                RemoveLegendItem(control);
            }
            this.SelectedLineChanged?.Invoke(this, null);
        }

        /// <summary>
        /// Attaches the handlers to the canvas's parent. remove_event_handlers must detach the same
        /// set, and Dispose calls it.
        /// </summary>
        private void add_event_handlers()
        {
            var uiElement = (UIElement)doc.Parent;

            uiElement.MouseLeftButtonDown += doc_MouseLeftButtonDown;
            uiElement.MouseLeftButtonUp += doc_MouseLeftButtonUp;
            uiElement.MouseMove += Chart_MouseMove;
            uiElement.MouseRightButtonDown += doc_MouseRightButtonDown;
            AttachRefreshHandler();
            ViewModel.UpdateUIAfterCustomLineDeleted += CustomLines_on_CustomLineDeleted;
        }

        private void remove_event_handlers()
        {
            var uiElement = (UIElement)doc.Parent;

            uiElement.MouseLeftButtonDown -= doc_MouseLeftButtonDown;
            uiElement.MouseLeftButtonUp -= doc_MouseLeftButtonUp;
            uiElement.MouseMove -= Chart_MouseMove;
            uiElement.MouseRightButtonDown -= doc_MouseRightButtonDown;
            DetachRefreshHandler();
            ViewModel.UpdateUIAfterCustomLineDeleted -= CustomLines_on_CustomLineDeleted;
        }

        /// <summary>
        /// Attached and detached on its own; while detached, chart refreshes no longer move the
        /// lines.
        /// </summary>
        internal void AttachRefreshHandler()
        {
            this.chart.RefreshCompleted += chart_RefreshCompleted;
        }

        internal void DetachRefreshHandler()
        {
            this.chart.RefreshCompleted -= chart_RefreshCompleted;
        }

        /// <summary>
        /// A deletion in the view model removes the matching control.
        /// </summary>
        void CustomLines_on_CustomLineDeleted(object sender, CustomLine2 model)
        {
            RemoveLine(model);
        }

        /// <summary>
        /// Reapplies every line's style and refreshes its legend entry.
        /// </summary>
        internal void ReapplyLineStyles()
        {
            foreach (var control in doc.Children.OfType<CustomLineControl>())
            {
                control.ApplyStyle();
                RefreshLegendItem(control);
            }
        }

        internal void RefreshLineThickness()
        {
            foreach (var control in doc.Children.OfType<CustomLineControl>())
            {
                control.RefreshControlThickness();
                RefreshLegendItem(control);
            }
        }

        void Chart_MouseMove(object sender, MouseEventArgs e)
        {
            OnChartMouseMove(e);
        }

        /// <summary>
        /// After every chart refresh, lines are repositioned for the new window and viewport, then
        /// the region's overlays are redrawn.
        /// </summary>
        private void chart_RefreshCompleted(object sender, EventArgs e)
        {
            UpdateAllCustomLines();
            rcc.RegionChartControl.RefreshOverlays();
        }

        internal void PositionLine(CustomLine2 model)
        {
            var customLine = customLineForModel(model);
            PositionLine(model, customLine);
        }

        /// <summary>
        /// Sets both endpoints to the given X and keeps their Y. The model is not saved here.
        /// </summary>
        internal void MoveLineVertically(CustomLine2 model, double x)
        {
            var customLine = customLineForModel(model);
            if (customLine != null)
            {
                Point endpoint1 = new Point(x, customLine.Endpoint1.Y);
                Point endpoint2 = new Point(x, customLine.Endpoint2.Y);
                customLine.Endpoint1 = endpoint1;
                customLine.Endpoint2 = endpoint2;
            }
        }

        /// <summary>
        /// The view model applies the link, which may change the model. The control is repositioned
        /// from the model either way. EndDrag uses a false result to revert the drag.
        /// </summary>
        internal bool UpdateLinkedLine(CustomLine2 model)
        {
            if (model == null)
                return false;

            bool linkApplied = this.ViewModel.ApplyLineLink(model, model.LinkType);
            var customLine = customLineForModel(model);
            if (customLine != null)
            {
                PositionLine(model, customLine);
            }
            return linkApplied;
        }

        /// <summary>
        /// All line controls in the canvas's visual tree, including a line still being drawn whose
        /// Model may be null.
        /// </summary>
        private IEnumerable<CustomLineControl> controls()
        {
            return Utility.Wpf.Helpers.DependencyObjectHelper.VisualDescendants<CustomLineControl>(this.doc);
        }

        private CustomLineControl customLineForModel(CustomLine2 model)
        {
            // Matches by model reference, and SingleOrDefault throws if two controls share a
            // model.
            return controls().SingleOrDefault(cntl => cntl.Model == model);
        }

        /// <summary>
        /// Flips one line without deselecting others; a control without a model is set to not
        /// selected.
        /// </summary>
        private void ToggleSelection(CustomLineControl control)
        {
            CustomLine2 model = control?.Model;
            bool select = model != null && !model.IsSelected;
            SetSelection(control, select, false);
        }

        /// <summary>
        /// Applies the state to this control, then, if asked, clears IsSelected on every other
        /// view-model line. A null control therefore deselects all lines.
        /// </summary>
        private void SetSelection(CustomLineControl control, bool isSelected, bool deselectOthers = true)
        {
            CustomLine2 model = control?.Model;
            ApplySelection(control, model, isSelected);

            if (deselectOthers)
            {
                foreach (var other in ViewModel.CustomLines)
                {
                    if (control == null || other != control.Model)
                    {
                        other.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// SetSelected reports whether the state changed, and only a change raises
        /// SelectedLineChanged. The control is still refreshed and brought to the front either way.
        /// </summary>
        private void ApplySelection(CustomLineControl control, CustomLine2 model, bool isSelected)
        {
            bool selectionChanged = false;
            if (model != null)
            {
                selectionChanged = model.SetSelected(isSelected);
                control.RefreshFromModel();
                updateControlZIndex(control);
            }

            if (selectionChanged)
            {
                this.SelectedLineChanged?.Invoke(this, model);
            }
        }

        private void updateControlZIndex(CustomLineControl cusLine)
        {
            var controls = doc.Children.OfType<CustomLineControl>()
                .Where((cntl) => cntl != cusLine)
                .OrderBy((cntl) => Panel.GetZIndex(cntl)).ToList();
            int zindex = 0;
            foreach (var cntl in controls)
            {
                Panel.SetZIndex(cntl, zindex++);
            }
            Panel.SetZIndex(cusLine, zindex);
        }

        /// <summary>
        /// Converts a model's stored bar times and values to canvas pixels. A line hidden for the
        /// view is collapsed. A line whose bars cannot be found, or whose axis range is unknown,
        /// keeps its old endpoints.
        /// </summary>
        private void PositionLine(CustomLine2 model, CustomLineControl cusLine, Rect windowRect, Rect viewportRect, CategoryXAxis xAxis, NumericYAxis yAxis)
        {
            if ((cusLine == null) || (model == null))
                return;

            cusLine.IsLinked = model.LinkType != CustomLineLinkType.None;
            if (IsHiddenForView(model))
            {
                cusLine.Visibility = Visibility.Collapsed;
                return;
            }

            Point point1 = default(Point), point2 = default(Point);

            var scalerParams = new ScalerParams(windowRect, viewportRect, false);

            if (model.Kind != CustomLineKind.Horizontal)
            {
                var dataPointIndexStart = -1;
                var dataPointIndexEnd = -1;

                IBar iFirst = ViewModel.ViewBars.First();
                IEnumerable<IBar> bars = ViewModel.GetVisibleBars();
                // The reference comparison is true when the visible bars do not start with the
                // first view bar. timeOffset then counts the visible bars at or before that first
                // bar, minus one, and its pixel value is subtracted from both endpoints.
                bool compareTimeOffset = (iFirst != bars.First());
                int timeOffset = -1;

                // All times are compared in UTC. Start counts bars starting at or before
                // DataPointX1. End counts bars up to the first one after DataPointX2, where the
                // loop stops. Both counts start at -1.
                foreach (var iBars in bars)
                {
                    if (compareTimeOffset && iBars.StartTime.ToUniversalTime() <= iFirst.StartTime.ToUniversalTime())
                        timeOffset++;

                    if (iBars.StartTime.ToUniversalTime() <= model.DataPointX1.ToUniversalTime())
                        dataPointIndexStart++;

                    if (iBars.StartTime.ToUniversalTime() > model.DataPointX2.ToUniversalTime())
                    {
                        break;
                    }

                    dataPointIndexEnd++;
                }

                if ((dataPointIndexStart < 0) || (dataPointIndexEnd < 0) || ((compareTimeOffset) && (timeOffset < 0)))
                {
                    return;
                }

                var scaledOffsetValue = xAxis.GetScaledValue(timeOffset, scalerParams);

                // The pixel X of each endpoint is rebuilt from a bar index plus the stored
                // fractional distance into that bar. For example, with dataPointIndexStart 3 and
                // DataPointDistanceX1 0.4, the scaled value is taken at 3.4. The end index is
                // used the same way, as the zero-based index of the last bar at or before
                // DataPointX2.
                point1.X = xAxis.GetScaledValue(dataPointIndexStart + model.DataPointDistanceX1, scalerParams) - scaledOffsetValue;
                point2.X = xAxis.GetScaledValue(dataPointIndexEnd + model.DataPointDistanceX2, scalerParams) - scaledOffsetValue;
            }
            else
            {
                // Horizontal lines have no time coordinates; X is 0 and the control's drawing
                // decides the extent.
                point1.X = 0;
                point2.X = 0;
            }

            if (model.Kind != CustomLineKind.Vertical)
            {
                // Refreshes the cached axis, which may reposition every line if it changed. The Y
                // values below still use the yAxis argument.
                DefaultYAxis();
                if (yAxis != null)
                {
                    point1.Y = yAxis.GetScaledValue(model.Y1, scalerParams);
                    point2.Y = yAxis.GetScaledValue(model.Y2, scalerParams);
                }
            }
            else
            {
                point1.Y = 0;
                point2.Y = 0;
            }

            if (yAxis != null)
            {
                // Endpoints are set only when the axis range is known and all coordinates are
                // finite, but the control is made visible either way.
                if (!double.IsNaN(yAxis.MinimumValue) && !double.IsNaN(yAxis.MaximumValue))
                {
                    this.SetCustomLineEndpoints(cusLine, point1, point2);
                }
            }

            cusLine.Visibility = Visibility.Visible;
            cusLine.UpdateSize(chartCanvasWidth, chartCanvasHeight);
        }

        private void UpdateCustomLineLockState(CustomLineControl cusLine, CustomLineLinkType linkType)
        {
            cusLine.IsLinked = linkType != CustomLineLinkType.None;
        }

        private void SetCustomLineEndpoints(CustomLineControl cusControl, Point point1, Point point2)
        {
            if (AreValidPoints(point1, point2))
            {
                cusControl.SetEndPoints(point1.X, point1.Y, point2.X, point2.Y);
            }
        }

        /// <summary>
        /// Content is set to null first because setting the same model object again would not count
        /// as a change, so the legend entry would not re-render.
        /// </summary>
        private void RefreshLegendItem(CustomLineControl cusLine)
        {
            if (cusLine?.Model != null && cusLine != null)
            {
                if (cusLine.Kind == CustomLineKind.Free)
                {
                    var item = rcc.Legend.GetItemLegendById(cusLine.Model.Id);
                    if (item != null)
                    {
                        item.Content = null;
                        item.Content = cusLine.Model;
                    }
                }
            }
        }

        /// <summary>
        /// Skipped during a drag: the dragged model is saved only in EndDrag, so repositioning now
        /// would snap the line back to its old place. An exception is logged and stops the
        /// remaining lines.
        /// </summary>
        private void UpdateAllCustomLines()
        {
            CustomLineControl cusLine = currentControl;
            bool isDragging = cusLine != null && cusLine.Model.IsDragging;
            if (isDragging)
                return;

            try
            {
                foreach (var cntl in this.controls().ToList<CustomLineControl>())
                {
                    PositionLine(cntl.Model, cntl, chart.ActualWindowRect, chart.ViewportRect, rcc.XAxis, (NumericYAxis)DefaultYAxis());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex, ResourceStrings.Lookup(151005), Array.Empty<object>());
            }
        }

        /// <summary>
        /// Writes each control's current pixels into its model, and only when a default Y axis
        /// exists.
        /// </summary>
        public void SyncAllLinesFromModel()
        {
            var customYAxis = DefaultYAxis();
            if (this.defaultYAxis != null)
            {
                var controlList = this.controls().ToList();
                foreach (var control in controlList)
                {
                    SaveLineToModel(control.Model, control);
                }
            }
        }

        /// <summary>
        /// Runs once. Handlers are detached and every view-model line's selection handler is
        /// removed before the controls are disposed and the canvas is cleared.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            remove_event_handlers();
            foreach (var line in ViewModel.CustomLines)
                line.SelectedChanged -= Line_SelectedChanged;
            if (doc != null)
            {
                var lineControls = controls().ToList();
                foreach (var control in lineControls)
                    control.Dispose();
                doc.Children.Clear();
            }
        }

        public void PositionLine(CustomLine2 model, CustomLineControl control)
        {
            if (this.chart != null)
            {
                PositionLine(model, control, chart.ActualWindowRect, chart.ViewportRect, rcc.XAxis, (NumericYAxis)DefaultYAxis());
            }
        }

        /// <summary>
        /// The inverse of PositionLine, run between BeginUpdate and EndUpdate. EndUpdate and the
        /// legend refresh run even if a step throws.
        /// </summary>
        public void SaveLineToModel(CustomLine2 model, CustomLineControl cntl)
        {
            model.BeginUpdate();
            try
            {
                model.UseDefaultColor = cntl.UseDefaultColor;
                model.UseDefaultThickness = cntl.UseDefaultThickness;
                model.Stroke = cntl.Stroke;
                // The width is truncated to an int before becoming a LineSize.
                model.StrokeThickness = (LineSize)(int)cntl.LineWidth;
                model.ProfitCalcLeft = cntl.ProfitCalcLeft;
                model.ProfitCalcTop = cntl.ProfitCalcTop;

                var scalerParams = new ScalerParams(chart.ActualWindowRect, chart.ViewportRect, false);
                bool isPointReversed = false;
                double x1Old = double.NaN;
                double x2Old = double.NaN;
                double y1Old = double.NaN;
                double y2Old = double.NaN;

                if (model.Kind != CustomLineKind.Horizontal)
                {
                    // Each pixel X becomes a category value such as 3.4, which is split into bar 3
                    // and a fractional distance of 0.4. The model stores that bar's StartTime and
                    // 0.4. Beyond the last bar the index is clamped, so 12.7 with 10 bars gives
                    // bar 9 and distance 3.7.
                    x1Old = ToUnscaledX(rcc.XAxis, chart.ActualWindowRect, chart.ViewportRect, cntl.Endpoint1.X);
                    x2Old = ToUnscaledX(rcc.XAxis, chart.ActualWindowRect, chart.ViewportRect, cntl.Endpoint2.X);

                    int iTickOne = determineTick(x1Old);
                    int iTickTwo = determineTick(x2Old);

                    // Endpoints are ordered so X1 is never after X2, and the Y values are swapped
                    // with them so each pair stays together.
                    isPointReversed = x1Old > x2Old;
                    if (isPointReversed)
                    {
                        ValueHelper.Swap(ref x1Old, ref x2Old);
                        ValueHelper.Swap(ref iTickOne, ref iTickTwo);
                    }
                    var distanceX1 = x1Old - iTickOne;
                    var barX1 = ViewModel.ViewBars[iTickOne].StartTime;
                    double epsilon = 0.00000001;
                    // The portfolio is marked dirty only when a distance moves by more than 1e-8
                    // or the bar time changes.
                    if (Math.Abs(model.DataPointDistanceX1 - distanceX1) > epsilon || model.DataPointX1 != barX1)
                    {
                        PortfolioViewModel.MarkAsDirty();
                    }

                    model.DataPointDistanceX1 = distanceX1;
                    model.DataPointX1 = barX1;
                    var distanceX2 = x2Old - iTickTwo;
                    var barX2 = ViewModel.ViewBars[iTickTwo].StartTime;
                    if (Math.Abs(model.DataPointDistanceX2 - distanceX2) > epsilon || model.DataPointX2 != barX2)
                    {
                        PortfolioViewModel.MarkAsDirty();
                    }
                    model.DataPointDistanceX2 = distanceX2;
                    model.DataPointX2 = barX2;
                }

                if (model.Kind != CustomLineKind.Vertical)
                {
                    var yAxis = DefaultYAxis();
                    if (yAxis != null)
                    {
                        y1Old = yAxis.GetUnscaledValue(cntl.Endpoint1.Y, scalerParams);
                        y2Old = yAxis.GetUnscaledValue(cntl.Endpoint2.Y, scalerParams);
                        if (isPointReversed)
                        {
                            ValueHelper.Swap(ref y1Old, ref y2Old);
                        }

                        // Y values are stored only when the axis has a known range; otherwise the
                        // old Y1 and Y2 stay.
                        if (double.IsNaN(yAxis.MinimumValue) == false && double.IsNaN(yAxis.MaximumValue) == false)
                        {
                            model.Y1 = y1Old;
                            model.Y2 = y2Old;
                        }
                    }
                }

                // A sloped Free line stores its pixel slope, dy/dx, which is the same whichever
                // endpoint is first. Points (100,200) and (300,100) give -0.5. Its start bar and
                // distance are stored too. Other lines get NaN, MinValue and NaN.
                if (model.Kind == CustomLineKind.Free
                    && cntl.Endpoint2.Y != cntl.Endpoint1.Y
                    && cntl.Endpoint2.X != cntl.Endpoint1.X)
                {
                    model.InitialAngle = (cntl.Endpoint2.Y - cntl.Endpoint1.Y) / (cntl.Endpoint2.X - cntl.Endpoint1.X);
                    model.OriginalStartDate = model.DataPointX1;
                    model.OriginalStartXDelta = model.DataPointDistanceX1;
                }
                else
                {
                    model.InitialAngle = double.NaN;
                    model.OriginalStartDate = DateTime.MinValue;
                    model.OriginalStartXDelta = double.NaN;
                }

                model.RaiseChanged();
            }
            finally
            {
                model.EndUpdate();
                RefreshLegendItem(cntl);
            }
        }

        public bool IsReportMode
        {
            get;
            private set;
        }

        public CustomNumericYAxis GetYAxis()
        {
            return DefaultYAxis();
        }

        /// <summary>
        /// Acts only while the left button is down after a recorded press. On a hit line, the drag
        /// starts once movement reaches the system drag distance, and smaller jitter does nothing.
        /// A press off any line draws a new one. The caller's handler is always called afterwards.
        /// </summary>
        public void OnChartMouseMove(MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !mouseIsUp)
            {
                var temppoint = e.GetPosition(doc);
                Vector diffPoint = temppoint - this.lastMouseButtonDown;
                var pastThreshold = Math.Abs(diffPoint.X) >= SystemParameters.MinimumHorizontalDragDistance || Math.Abs(diffPoint.Y) >= SystemParameters.MinimumVerticalDragDistance;
                if (currentControl == null && hitControl != null && pastThreshold)
                {
                    StartDrag(this.lastMouseButtonDown, hitControl);
                }

                if (currentControl == null && hitControl == null && CanStartNewLine())
                {
                    UpdateNewLine(temppoint);
                    e.Handled = true;
                }
                else if (currentControl != null)
                {
                    updateDraggedLine(temppoint);
                    e.Handled = true;
                }
            }
            this.mouseMove(this.doc, e);
        }

        public bool MouseCaptured
        {
            get;
            private set;
        }

        /// <summary>
        /// Changes capture only when the state differs, capturing to the canvas or releasing it.
        /// </summary>
        private void showCaptureMouse(bool capture)
        {
            if (capture != MouseCaptured)
            {
                MouseCaptured = capture;
                Mouse.Capture(capture ? doc : null);
            }
        }

        /// <summary>
        /// IsDragging is cleared first so refreshes resume. A line dropped wholly beyond one edge
        /// is deleted through the Delete command. Otherwise it is saved, and if its link cannot be
        /// applied it returns to its drag-start position, which is saved and linked again.
        /// </summary>
        public void EndDrag(CustomLineControl control)
        {
            currentControl = control;
            if (chart == null || currentControl == null)
            {
                return;
            }
            chart.Cursor = null;
            currentControl.Model.IsDragging = false;
            if (IsOutsideCanvas(currentControl))
            {
                ApplicationCommands.Delete.Execute(currentControl, chart);
            }
            else
            {
                SaveLineToModel(currentControl.Model, currentControl);
                if (currentControl.Model.LinkType != CustomLineLinkType.None)
                {
                    if (!UpdateLinkedLine(currentControl.Model))
                    {
                        currentControl.Endpoint1 = dragStartEndpoint1;
                        currentControl.Endpoint2 = dragStartEndpoint2;
                        SaveLineToModel(currentControl.Model, currentControl);
                        UpdateLinkedLine(currentControl.Model);
                    }
                }
            }
            // A vertical line's final position is applied to other regions before the drag state
            // is reset.
            if (currentControl.Model.Kind == CustomLineKind.Vertical)
            {
                igView.ApplyCustomLinesForRegion(region, currentControl.Model);
            }
            lastMouseX = 0d;
            lastMouseY = 0d;
            currentControl = null;
            ViewModel.NotifyCustomLinesChanged();
        }

        public void ShowLineProperties(CustomLine2 model)
        {
            PropertiesView.ShowPropertiesDialog(new object[] { ViewModel, model });
        }

        public ChartViewModel2 ViewModel { get; private set; }

        /// <summary>
        /// Bars the line controls use; RecentBars are only the visible ones.
        /// </summary>
        public IList<IBar> ViewBars
        {
            get { return this.ViewModel.ViewBars; }
        }

        public IEnumerable<IBar> RecentBars
        {
            get { return this.ViewModel.GetVisibleBars(); }
        }

        public RegionChartControl RegionChartControl
        {
            get { return rcc.RegionChartControl; }
        }

        internal void SelectLine(CustomLineControl control)
        {
            SetSelection(control, true, true);
        }

        /// <summary>
        /// Used as the date formatter for lines drawn by the user. It reads the view model's format
        /// on each call, while RebuildLines captures the format once.
        /// </summary>
        private string DateFormat(DateTime dt)
        {
            return dt.ToString(ViewModel?.DateFormat ?? "");
        }
    }
}
