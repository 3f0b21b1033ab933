/*
 * Shows an options strategy gauge: a needle and a value label that bounce into place according to
 * a score, and a vertical strip of strategy names that scrolls until the chosen strategy lines up.
 * The strip holds several back-to-back copies of every strategy name, so the scroll can run
 * through whole cycles and still stop on a matching entry. Animations are built on Loaded, using
 * the layout sizes available then, and are started through the visibility handler. SetLastUpdate
 * pushes fresh data into the shared StrategyOption data context and jumps the strip to the new
 * strategy without animating.
 */
using ModelView.Models;
using ModelView.Views.Controls;
using Shared;
using Shared.TODataService;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.ComponentModel;
using Utility.Helpers;

namespace MarketView
{
    internal sealed partial class GaugeIndicator : UserControl, IIndicatorHost
    {
        public static readonly DependencyProperty StrategyProperty = DependencyProperty.Register("Strategy", typeof(string), typeof(GaugeIndicator));
        public string Strategy { get => (string)GetValue(StrategyProperty); set => SetValue(StrategyProperty, value); }
        /// <summary>
        /// Array order sets both the order of names in the strip and the index that SetStrategy and
        /// InitStrategy look up, so the two always agree.
        /// </summary>
        private static readonly OptionsStrategy[] StrategyValues = EnumUtils.GetValues<OptionsStrategy>().ToArray();
        private ViewIndicator _Indicator;
        /// <summary>
        /// Number of full extra cycles the strip scrolls through; the strip holds rotations + 1
        /// copies of the list so the landing index stays inside it.
        /// </summary>
        private int rotations = 2;
        private Storyboard _ForegroundAnimation;
        private Storyboard _BackgroundAnimation;
        private DoubleAnimation _StrategyTransitionAnimation;
        public ViewIndicator Indicator { get => _Indicator; private set => _Indicator = value; }
        public PositionCriteria ActualPosition { get; set; }

        public GaugeIndicator(ViewIndicator Indicator)
        {
            InitializeComponent();

            this.Indicator = Indicator;
            this.DataContext = new StrategyOption();
            AddStrategies();
            this.Loaded += (s, e) =>
            {
                // Subscribed on every Loaded and removed on Unloaded, so repeated load and unload
                // cycles never stack duplicate handlers.
                this.Indicator.PropertyChanged += HandleIndicatorPropertyChanged;
                UpdateIndicatorSize();
                var score = (this.DataContext as StrategyOption)?.Score;
                // Built only once, so the score and element heights captured at the first load fix
                // the needle's travel for later runs.
                _ForegroundAnimation ??= CreateScoreStoryboard(needle, score);
                _BackgroundAnimation ??= CreateScoreStoryboard(valueLabel, score);
                _StrategyTransitionAnimation ??=
                    new()
                    {
                        Duration = new(TimeSpan.FromSeconds(2)),
                        EasingFunction = new PowerEase()
                        {
                            EasingMode = EasingMode.EaseOut,
                            Power = 3,
                        }
                    };
                HandleIsVisibleChanged(true);
            };
            this.Unloaded += (s, e) =>
            {
                this.Indicator.PropertyChanged -= HandleIndicatorPropertyChanged;
            };
        }

        private void AddStrategies()
        {
            // With rotations = 2 this adds three copies; the largest landing index, idx + Length *
            // 2, is always below 3 * Length.
            for (int i = 0; i < rotations + 1; i++)
            {
                StrategyValues.ForEach(strategy =>
                {
                    TextBlock background = new()
                    {
                        Text = StrategyOption.GetStrategyDisplayName(strategy),
                    };
                    if (strategy == OptionsStrategy.LongCall)
                    {
                        // Every copy of LongCall is drawn at half opacity.
                        background.Opacity = 0.5;
                    }
                    int actual_idx = scaleStack.Children.Add(background);
                });
            }
        }

        public event EventHandler? ElementsResized;

        public void SetLastUpdate(DateTime date)
        {
            if (Indicator.ViewModel is ChartViewModel2 layer)
            {
                if (this.DataContext is StrategyOption viewModel)
                {
                    // The layer fills the data context with the score and strategy for this date
                    // before the strip is repositioned.
                    layer.ApplyScoreAndStrategy(viewModel, Indicator, date);
                    InitStrategy(viewModel.Strategy);
                }
            }
        }
        private void UpdateIndicatorSize()
        {
            // A dashboard always uses the small size, whatever the indicator's own setting.
            var sizeCriteria = Indicator.InDashboard ? SizeCriteria.Small : Indicator.SizeCriteria;
            Width = GaugeIndicatorUtils.GetScaledValue(110, sizeCriteria);
            Height = GaugeIndicatorUtils.GetScaledValue(90, sizeCriteria);
            // Raised after every resize, including the first one on load.
            ElementsResized?.Invoke(this, EventArgs.Empty);

        }

        private static Storyboard CreateScoreStoryboard(FrameworkElement element, int? score)
        {
            // Travel range is the parent canvas's height minus the element's own height, so a score
            // of 100 moves the element to the bottom edge; before layout both heights may be 0,
            // which gives no movement.
            var parentSize = ((Canvas)element.Parent).ActualHeight - element.ActualHeight;
            // Example: a canvas 100 high and an element 20 high give 80, so each score point is
            // 0.8; a score of 50 animates Top from -40 to 40.
            var pointsPerHeight = (parentSize / 100.0);
            // A null score leaves both To and From null.
            var yTo = score is { } someScore ? pointsPerHeight * someScore : (double?)null;
            var yFrom = pointsPerHeight * -score;

            DoubleAnimation ani = new()
            {
                To = yTo,
                From = yFrom,
                Duration = new Duration(TimeSpan.FromSeconds(1)),
                EasingFunction = new BounceEase()
                {
                    Bounces = 4,
                    EasingMode = EasingMode.EaseOut,
                    Bounciness = 4,
                }
            };

            Storyboard.SetTarget(ani, element);
            Storyboard.SetTargetProperty(ani, new($"(Canvas.{Canvas.TopProperty.Name})"));

            // Runs alongside the movement and fades the element in over the same second.
            DoubleAnimation animation = new()
            {
                To = 1,
                From = 0,
                Duration = new Duration(TimeSpan.FromSeconds(1)),
            };

            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, new($"(Grid.{UIElement.OpacityProperty.Name})"));

            Storyboard storyboard = new();
            storyboard.Children.Add(ani);
            storyboard.Children.Add(animation);
            return storyboard;
        }

        private void HandleIsVisibleChanged(bool isVisible)
        {
            if (isVisible)
            {
                var viewModel = this.DataContext as StrategyOption;
                _ForegroundAnimation?.Begin();
                _BackgroundAnimation?.Begin();
                // Starts the long scroll to the current strategy; it does nothing before the
                // transition animation exists.
                SetStrategy(viewModel?.Strategy);
            }
            else
            {
                _ForegroundAnimation?.Pause();
                _BackgroundAnimation?.Pause();
            }
        }
        private void SetStrategy(OptionsStrategy? strategy)
        {
            if (strategy is null)
            {
                return;
            }
            var idx = StrategyValues.IndexOf(strategy.Value);
            if (idx is -1 || _StrategyTransitionAnimation is null)
            {
                return;
            }

            var element = scaleStack.Children[0] as TextBlock;
            // The offset assumes every TextBlock shares the first one's height.
            var itemHeight = element!.ActualHeight;
            var startIndex = idx + 1;
            var endIndex = idx + StrategyValues.Length * rotations;
            // Example: with 5 strategies, idx 2 and items 20 high, the strip scrolls from -60 to
            // -240. Index 12 is the third copy of the same strategy, reached after two full
            // cycles.
            _StrategyTransitionAnimation.From = -itemHeight * startIndex;
            _StrategyTransitionAnimation.To = -itemHeight * endIndex;
            scaleStack.BeginAnimation(Canvas.TopProperty, _StrategyTransitionAnimation);
        }
        private void InitStrategy(OptionsStrategy strategy)
        {
            var idx = StrategyValues.IndexOf(strategy);
            if (idx is -1 || _StrategyTransitionAnimation is null)
            {
                return;
            }

            var element = scaleStack.Children[0] as TextBlock;
            var itemHeight = element!.ActualHeight;
            var endIndex = idx + StrategyValues.Length * rotations;
            // Clearing the running animation first is needed; otherwise its held value would hide
            // the SetValue below.
            scaleStack.BeginAnimation(Canvas.TopProperty, null);
            // Jumps straight to the same end position that SetStrategy animates to, so later
            // animations line up with it.
            scaleStack.SetValue(Canvas.TopProperty,  - itemHeight * endIndex);
        }

        private void HandleIndicatorPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            UpdateIndicatorSize();
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Forwards the control's current IsVisible, so the needle animations are paused while
            // hidden and restarted when shown.
            HandleIsVisibleChanged(IsVisible);
        }
    }
}
