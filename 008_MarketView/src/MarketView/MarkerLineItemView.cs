/*
 * Exposes one marker line of an indicator as editable "Line" properties. The constructor reads a
 * positive color, a negative color and an opacity from the line's style into fields. Each of those
 * setters updates its field and then calls Commit, which rebuilds the style from the fields and
 * writes it back to the line as text. Label and visibility setters write straight to the item and
 * the line instead. Every effective change marks the host as changed and raises a change
 * notification.
 */
namespace MarketView
{
    using Infragistics.Controls.Charts;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using ModelView.Models;
    using DataModel;
    using Infragistics.Windows.DataPresenter;
    using DataProvider;
    using System.Windows.Media;

    internal sealed class MarkerLineItemView : IndicatorViewModelBase
    {
        private readonly ModelView.Models.ViewIndicatorItem Item;
        private readonly DataModel.Line Line;
        private Style MarkerStyle;
        private Color mPositiveBrush;
        private Color mNegativeBrush;
        private double mOpacity;
        public MarkerLineItemView(ViewIndicator model, ViewIndicatorItem item, DataModel.Line line, Style targetStyle) : base(model)
        {
            Item = item;
            Line = line;

            // A line whose Style holds raw style text keeps its own saved style; any other
            // line starts from the style passed in.
            if (StyleExtensions.IsRawStyleText(Line.Style))
                MarkerStyle = StyleExtensions.ParseStyleText(Line.Style, targetStyle) ?? targetStyle;
            else
                MarkerStyle = targetStyle;

            // The third argument is the accent brush's color, or Green when that lookup returns
            // null; the negative color uses the foreground brush, or Red.
            mPositiveBrush = StyleExtensions.GetStyleColor(MarkerStyle, MarkerSeries.MarkerBrushProperty, ResourceLookup.GetAccentBrush()?.Color ?? Colors.Green);
            mNegativeBrush = StyleExtensions.GetStyleColor(MarkerStyle, ItemAttachedProperties.NegativeBrushProperty, ResourceLookup.GetForegroundBrush()?.Color ?? Colors.Red);
            // No default is passed here, so whatever GetStyleDouble returns is kept, even a value
            // outside the 0.1 to 1 range that the Opacity setter enforces.
            mOpacity = StyleExtensions.GetStyleDouble(MarkerStyle, MarkerSeries.OpacityProperty);
        }

        /// <summary>
        /// Must run after a field changes and before the setter's own notification, so listeners
        /// see the updated Line.Style.
        /// </summary>
        private void Commit()
        {
            Style basedOn;

            basedOn = MarkerStyle.BasedOn;
            // A fresh Style with the same target type and base replaces the old one instead of
            // being mutated, because WPF seals a Style once it is in use and then rejects new
            // setters. Any other setters the old style held are dropped.
            MarkerStyle = new Style(MarkerStyle.TargetType);
            MarkerStyle.BasedOn = basedOn;

            MarkerStyle.Setters.Add(new Setter(MarkerSeries.MarkerBrushProperty, new SolidColorBrush(mPositiveBrush)));
            MarkerStyle.Setters.Add(new Setter(ItemAttachedProperties.NegativeBrushProperty, new SolidColorBrush(mNegativeBrush)));
            MarkerStyle.Setters.Add(new Setter(MarkerSeries.OpacityProperty, mOpacity));

            Line.Style = StyleExtensions.SerializeStyle(MarkerStyle);

            // Because Commit notifies here, a color or opacity change raises two notifications:
            // this one and the setter's own.
            OnPropertyChanged(ResourceStrings.Lookup(122175));
        }

        [DisplayName("Name")]
        [CategoryAttribute("Line")]
        public string Name => Item.Name;

        [DisplayName("Label")]
        [CategoryAttribute("Line")]
        public string Label
        {
            get => Item.Label;
            // Label lives on the item, not the line, so it needs no Commit.
            set
            {
                if (Item.Label != value)
                {
                    Item.Label = value;

                    Host.IsChanged = true;
                    OnPropertyChanged(ResourceStrings.Lookup(122186));
                }
            }
        }

        [DisplayName("Visible")]
        [CategoryAttribute("Line")]
        public bool LineIsVisible
        {
            get => Line.IsVisible;
            set
            {
                if (Line.IsVisible != value)
                {
                    Line.IsVisible = value;

                    // The item's IsActive follows the visibility set here.
                    Item.IsActive = value;

                    Host.IsChanged = true;
                    OnPropertyChanged(ResourceStrings.Lookup(122197));
                }
            }
        }

        [DisplayName("Positive Strong Color")]
        [CategoryAttribute("Line")]
        public Color Brush
        {
            get => mPositiveBrush;
            set
            {
                // Color equality compares channel values, so assigning an equal color skips Commit
                // and leaves the host unchanged.
                if (value != mPositiveBrush)
                {
                    mPositiveBrush = value;
                    Commit();
                    Host.IsChanged = true;
                    OnPropertyChanged(ResourceStrings.Lookup(122224));
                }
            }
        }

        [DisplayName("Negative Strong Color")]
        [CategoryAttribute("Line")]
        public Color NegativeBrush
        {
            get => mNegativeBrush;
            set
            {
                if (value != mNegativeBrush)
                {
                    mNegativeBrush = value;
                    Commit();
                    Host.IsChanged = true;
                    OnPropertyChanged(ResourceStrings.Lookup(122235));
                }
            }
        }

        [DisplayName("Opacity")]
        [CategoryAttribute("Line")]
        public double Opacity
        {
            get => mOpacity;
            set
            {
                // Both bounds are inclusive: 0.1 and 1 pass, while 0.05 or 1.5 throw before
                // anything changes. The range check comes before the equality check, so
                // re-assigning an out-of-range current value also throws.
                if (value < 0.1 || value > 1)
                {
                    throw new ArgumentException(ResourceStrings.Lookup(122262));
                }
                else
                {
                    if (value != mOpacity)
                    {
                        mOpacity = value;
                        Commit();
                        Host.IsChanged = true;
                        OnPropertyChanged(ResourceStrings.Lookup(122321));
                    }
                }

            }
        }
    }
}
