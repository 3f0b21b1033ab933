/*
 * Draws one earnings report as a clickable marker on a chart and manages a detail panel for it on
 * a separate canvas. The constructor copies the record into an EarningPointData object. It fills
 * in a quarter-end date when none is given and hides EPS and surprise for reports still in the
 * future. A click toggles the panel, writes the selected date into the shared ChartViewModel2, and
 * broadcasts a PanelOpenedMessage so any other open marker closes itself. The panel is centred on
 * the marker and kept within the parent's bounds whenever its size changes, and the two dial
 * properties turn the AI earnings index into path markup for a two-part ring.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Utility.Messaging;

namespace MarketView
{
    internal sealed partial class EarningPointControl : UserControl
    {
        /// <summary>
        /// These are dependency properties so the panel's Visibility binding can follow them.
        /// IsOpen controls whether the detail panel shows. IsHighlighted is set on hover and while
        /// this point is selected.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(EarningPointControl));
        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register("IsHighlighted", typeof(bool), typeof(EarningPointControl));

        private readonly EarningsRecord _record;
        /// <summary>
        /// Shared with the other markers on the chart. Its SelectedEarningPointDate holds the open
        /// point's date, or null when none is open.
        /// </summary>
        private readonly ChartViewModel2 ModelBag;
        private readonly Canvas _outerCanvas;
        /// <summary>
        /// Horizontal bounds of the parent in absolute coordinates, used to keep the panel within
        /// the parent's extent.
        /// </summary>
        private readonly double _parentAbsoluteLeft;
        private readonly double _parentAbsoluteRight;
        private readonly ContentControl ExpandPanel;
        /// <summary>
        /// Dial geometry is a 30-unit circle with a ring 6 units thick, so the outer arc has radius
        /// 15 and the inner one radius 9.
        /// </summary>
        private readonly float DialWidth = 6;
        private readonly float DialDiam = 30;

        public EarningPointControl(
            double parentAbsoluteLeft,
            double parentAbsoluteRight,
            Canvas outerCanvas,
            ChartViewModel2 modelBag,
            EarningsRecord data,
            bool isFuturePoint
        )
        {
            InitializeComponent();
            _parentAbsoluteLeft = parentAbsoluteLeft;
            _parentAbsoluteRight = parentAbsoluteRight;
            _outerCanvas = outerCanvas;
            // A null modelBag or data throws, but a null outerCanvas is accepted.
            if ( modelBag == null )
                throw new ArgumentNullException("modelBag");
            ModelBag = modelBag;
            if ( data == null )
                throw new ArgumentNullException("data");
            _record = data;
            Data.Date = _record.Date;
            Data.DateText = Data.Date.ToString("d");
            Data.DateEndText = data.DateEnd;
            // A marker built while its date is already selected starts open and highlighted. No
            // message is sent here, so other markers stay as they are.
            IsHighlighted = IsOpen = ModelBag.SelectedEarningPointDate != null
                && ModelBag.SelectedEarningPointDate.Value == Data.Date;
            Data.IsFuturePoint = isFuturePoint;
            if (Data.DateEndText == null)
            {
                int y = data.Date.Year;
                // Maps the report month to the previous quarter's end month. For example, May
                // gives (5-1)/3 = 1, which becomes March. December gives 3, which becomes
                // September. March gives 0, which wraps to December of the prior year.
                int q = (data.Date.Month - 1) / 3;
                if (q < 1)
                {
                    q = 4;
                    y -= 1;
                }
                Data.DateEndText = new DateTime(y, q * 3, 1).ToString("d");
            }
            Data.Estimate = data.Estimate;
            Data.EPS = data.EPS;
            Data.Surprise = data.Surprise;
            Data.TimeOfDayCode = PositionToTime(data.TimeOfDayCode);
            Data.AIEarningIndex = data.AIEarningIndex;
            if (data.Date > DateTime.Now)
            {
                Data.EPS = null;
                Data.Surprise = null;

                // Uses the local clock. A report 2.7 days ahead gives 2, while one less than a day
                // ahead gives 0 and leaves FutureDays null.
                int futureDays = (int)(data.Date - DateTime.Now).TotalDays;
                if (futureDays > 0)
                {
                    Data.FutureDays = futureDays.ToString();
                }
            }
            Data.ToolTip = String.Format("Date: {0:d}", Data.Date);
            // Without an outer canvas no panel is made and ExpandPanel stays null.
            if (outerCanvas != null)
            {
                ExpandPanel = CreateExpandPanel();
                _outerCanvas.Children.Add(ExpandPanel);
            }

            // Registering on Loaded and dropping all of this control's registrations on Unloaded
            // limits the subscription to the time the marker is in the visual tree.
            Loaded += (s, e) =>
            {
                Messenger.Default.Register<PanelOpenedMessage>(this, HandleEarningsPointSelected);
            };
            Unloaded += (s, e) =>
            {
                Messenger.Default.Unregister(this);
            };
        }

        /// <summary>
        /// The constructor fills this before the panel is created. The class raises no change
        /// notifications, so later edits would not reach bindings already read.
        /// </summary>
        public EarningPointData Data { get; } = new EarningPointData();

        void HandleEarningsPointSelected(PanelOpenedMessage m)
        {
            // Acts only on messages from other markers and only when this one is open, so a merely
            // hovered marker keeps its highlight. The shared selection is left alone because the
            // sender has already written its own date.
            if (!ReferenceEquals(m.Control, this))
            {
                if (IsOpen)
                {
                    IsOpen = false;
                    IsHighlighted = false;
                }
            }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public bool IsHighlighted
        {
            get { return (bool)GetValue(IsHighlightedProperty); }
            set { SetValue(IsHighlightedProperty, value); }
        }

        ContentControl CreateExpandPanel()
        {
            var panel = new ContentControl();
            panel.DataContext = Data;
            panel.ContentTemplate = Resources["ExpandPanel"] as DataTemplate;
            // Visibility follows IsOpen on this control, while the template reads from Data.
            panel.SetBinding(VisibilityProperty, new Binding("IsOpen")
            {
                Source = this,
                Converter = new BooleanToVisibilityConverter()
            });
            Canvas.SetZIndex(panel, CustomLineManager.LineZIndex + 10);
            // ActualWidth is known only after layout, so the panel is repositioned on every size
            // change rather than once.
            panel.SizeChanged += (s, e) =>
            {
                SetCoordinates();
            };
            return panel;
        }

        private void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            IsHighlighted = true;
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            // Keeps the highlight when the pointer leaves the selected marker.
            if (ModelBag.SelectedEarningPointDate == null || (ModelBag.SelectedEarningPointDate.Value != Data.Date))
            {
                IsHighlighted = false;
            }
        }

        private void HandleMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            IsOpen = !IsOpen;
            SendEarningsMessage();
        }

        /// <summary>
        /// The selection is written before the broadcast, so the model already names this date when
        /// other markers close. Closing clears the selection and sends nothing.
        /// </summary>
        void SendEarningsMessage() {
            if (IsOpen)
            {
                ModelBag.SelectedEarningPointDate = Data.Date;
                Messenger.Default.Send(new PanelOpenedMessage(this));
            }
            else
            {
                ModelBag.SelectedEarningPointDate = null;
            }
        }

        void SetCoordinates()
        {
            // Converts this marker's top-left corner into outer-canvas coordinates, while the top
            // offset stays fixed.
            var p = TranslatePoint(new Point(0, 0), _outerCanvas);
            double left = CalculatePanelAbsoluteLeft(p.X);
            Canvas.SetLeft(ExpandPanel, left);
            Canvas.SetTop(ExpandPanel, 37);
        }

        /// <summary>
        /// Centres the panel on the point, then shifts it by whatever passes absolute 0 on the left
        /// or the parent's right bound. For example, with a point at 10, width 200 and parent left
        /// 50, left is -90 and absoluteLeft is -40, so left becomes -50 and the panel's absolute
        /// left edge lands at 0. The right check uses the unshifted right edge.
        /// </summary>
        private double CalculatePanelAbsoluteLeft(double pointAbsoluteLeft)
        {
            double halfExpPanelWidth = ExpandPanel.ActualWidth / 2;
            double left = pointAbsoluteLeft - halfExpPanelWidth;
            double absoluteLeft = _parentAbsoluteLeft + left;
            double absoluteRight = absoluteLeft + halfExpPanelWidth * 2;
            if (absoluteLeft < 0)
                left -= absoluteLeft;
            if (absoluteRight > _parentAbsoluteRight)
                left -= absoluteRight - _parentAbsoluteRight;
            return left;
        }

        private void HandleCloseInfoPanel(object sender, RoutedEventArgs e)
        {
            IsOpen = false;
            SendEarningsMessage();
        }

        /// <summary>
        /// Recomputed on every read, and null when the record has no AI index.
        /// </summary>
        public string DialPath1Data
        {
            get { return CreateDialPathData(Data.AIEarningIndex); }
        }

        /// <summary>
        /// The dial code works in degrees, and these helpers convert to radians before calling
        /// Math.
        /// </summary>
        private double GetRadian(double angle)
        {
            return Math.PI * angle / 180;
        }

        private double GetSin(double angle)
        {
            return Math.Sin(GetRadian(angle));
        }

        private double GetCos(double angle)
        {
            return Math.Cos(GetRadian(angle));
        }

        /// <summary>
        /// Each unit is 3.6 degrees, so 100 is a full turn, and value 0 (angle 270) lands at (-r,
        /// 0) from the centre. withGap true uses radius 15 and false uses radius 9. The (cos, sin)
        /// offset is perpendicular to the radius, so it slides the point along the tangent by half
        /// the 3-unit stroke, with def0 picking the direction. The last offset moves the origin to
        /// the box's top-left.
        /// </summary>
        private Point GetPoint(float val, bool withGap, bool def0)
        {
            float radius = DialDiam / 2;
            if (!withGap) radius = radius - DialWidth;
            const float dialStroke = 3;
            float angle = 270 - 3.6f * val;

            var pt = new Point(GetSin(angle) * radius, -GetCos(angle) * radius);
            double mx = GetCos(angle) * dialStroke / 2;
            double my = GetSin(angle) * dialStroke / 2;
            if (def0)
                pt.Offset(mx, my);
            else
                pt.Offset(-mx, -my);
            pt.Offset(DialDiam / 2, DialDiam / 2);
            return pt;
        }

        /// <summary>
        /// Computes 4 per unit minus 200, clamped to 7..93. For example, 50 or less gives 7, 60
        /// gives 40, 70 gives 80, and 80 gives 93, so the split never reaches 0 or 100.
        /// </summary>
        private float ValToDegree(float val)
        {
            return Math.Min(Math.Max(7f, val * 4 - 200), 93f);
        }

        /// <summary>
        /// Draws the segment from 0 to cv as an outer arc from p1 to p2, a line in to p3, then an
        /// inner arc back to p4 with the opposite sweep before closing. The large-arc flag is set
        /// from cv 50 up, since 50 units is 180 degrees.
        /// </summary>
        private string CreateDialPathData(float? aiIndex)
        {
            if (!aiIndex.HasValue) return null;

            float cv = ValToDegree(aiIndex.Value);
            float radius = DialDiam / 2;
            float gap = radius - DialWidth;

            var p1 = GetPoint(0, true, true);
            var p2 = GetPoint(cv, true, false);
            var p3 = GetPoint(cv, false, false);
            var p4 = GetPoint(0, false, true);
            int par = (cv >= 50 ? 1 : 0);

            return String.Format("M {0},{1} A {2},{3} 0 {4},1, {5},{6} L {7},{8} A {9},{10} 0 {11},0 {12},{13} z",
                    p1.X, p1.Y, radius, radius, par, p2.X, p2.Y, p3.X, p3.Y, gap, gap, par, p4.X, p4.Y);
        }

        public string DialPath2Data
        {
            get { return CreateDial2PathData(Data.AIEarningIndex); }
        }

        /// <summary>
        /// Draws the complementary segment from cv to 100, starting on the inner radius. Its
        /// large-arc flag is set when cv is below 50, because the remainder then exceeds half the
        /// circle.
        /// </summary>
        private string CreateDial2PathData(float? aiIndex)
        {
            if (!aiIndex.HasValue) return null;

            float cv = ValToDegree(aiIndex.Value);
            float radius = DialDiam / 2;
            float gap = radius - DialWidth;

            var p1 = GetPoint(100, false, false);
            var p2 = GetPoint(cv, false, true);
            var p3 = GetPoint(cv, true, true);
            var p4 = GetPoint(100, true, false);
            int par = (cv < 50 ? 1 : 0);

            return String.Format("M {0},{1} A {2},{3} 0 {4},0 {5},{6} L {7},{8} A {9},{10} 0 {11},1 {12},{13} z",
                    p1.X, p1.Y, gap, gap, par, p2.X, p2.Y, p3.X, p3.Y, radius, radius, par, p4.X, p4.Y);
        }

        /// <summary>
        /// The text for a report's time-of-day code: the description of its EearningTOD member
        /// ("BTO", "AMC", "N/A"), as the earnings indicator values show it; any other code is shown
        /// as it is.
        /// </summary>
        private static string PositionToTime(string code)
        {
            // The parse is case-insensitive and also accepts numeric text, so IsDefined rejects
            // numbers that name no member. A null code fails the parse and is returned as null.
            if (Enum.TryParse(code?.Trim(), true, out Shared.EearningTOD timeOfDay) && Enum.IsDefined(typeof(Shared.EearningTOD), timeOfDay))
                return Utility.Helpers.EnumUtils.Description(timeOfDay);
            return code;
        }

        /// <summary>
        /// Serves as the detail panel's DataContext, letting future points hide EPS and surprise
        /// without changing the record.
        /// </summary>
        internal sealed class EarningPointData
        {
            public DateTime Date { get; set; }
            public string DateText { get; set; }
            public string DateEndText { get; set; }
            public string Estimate { get; set; }
            public string EPS { get; set; }
            public string Surprise { get; set; }
            public bool IsFuturePoint { get; set; }
            public string FutureDays { get; set; }
            public string TimeOfDayCode { get; set; }
            public float? AIEarningIndex { get; set; }
            public string ToolTip { get; set; }
        }
    }
}
