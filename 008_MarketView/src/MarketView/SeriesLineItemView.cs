/*
 * Exposes one series line of an indicator as editable "Line" properties. It covers a strong and a
 * light color for both the positive and the negative side, plus an opacity. The constructor reads
 * these five values from the line's style into fields. Each style setter updates its field and
 * calls Commit, which rebuilds a style from all five fields and serializes it into the line's
 * Style. Label and visibility setters write directly to the item and line. Any effective change
 * marks the host as changed and raises a notification.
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

    internal sealed class SeriesLineItemView : IndicatorViewModelBase
    {
        private readonly ModelView.Models.ViewIndicatorItem Item;
        private readonly DataModel.Line Line;
        private Style MarkerStyle;
        private Color mPositiveBrush;
        private Color mNegativeBrush;
        private Color mPositiveBrush2;
        private Color mNegativeBrush2;
        /// <summary>
        /// The four colors and the opacity are the only style values this view keeps. Commit writes
        /// exactly these back and nothing else.
        /// </summary>
        private double mOpacity;

        public SeriesLineItemView(ViewIndicator model, ViewIndicatorItem item, DataModel.Line line, Style targetStyle) : base(model)
        {
            Item = item;
            Line = line;

            // A line whose Style holds raw style text keeps its own saved style; any other
            // line starts from the supplied style.
            if (StyleExtensions.IsRawStyleText(Line.Style))
                MarkerStyle = StyleExtensions.ParseStyleText(Line.Style, targetStyle) ?? targetStyle;
            else
                MarkerStyle = targetStyle;

            // The positive strong color is read through Series.BrushProperty, not a marker brush.
            // Its third argument is the muted brush's color, or Green if that lookup gives null.
            // The negative strong color uses the hover brush, or Red.
            mPositiveBrush = StyleExtensions.GetStyleColor(MarkerStyle, Series.BrushProperty, ResourceLookup.GetMutedBrush()?.Color ?? Colors.Green);
            mNegativeBrush = StyleExtensions.GetStyleColor(MarkerStyle, ItemAttachedProperties.NegativeBrushProperty, ResourceLookup.GetHoverBrush()?.Color ?? Colors.Red);

            // The light colors use their own attached properties. Their third arguments are the
            // selection brush's color or LightGreen, and the axis brush's color or LightPink.
            mPositiveBrush2 = StyleExtensions.GetStyleColor(MarkerStyle, ItemAttachedProperties.PositiveBrush2Property, ResourceLookup.GetSelectionBrush()?.Color ?? Colors.LightGreen);
            mNegativeBrush2 = StyleExtensions.GetStyleColor(MarkerStyle, ItemAttachedProperties.NegativeBrush2Property, ResourceLookup.GetAxisBrush()?.Color ?? Colors.LightPink);
            // Opacity still comes from MarkerSeries.OpacityProperty even though this is a series
            // line, and Commit writes it under the same property. It has no default, so a value
            // outside 0.1 to 1 can come in here.
            mOpacity = StyleExtensions.GetStyleDouble(MarkerStyle, MarkerSeries.OpacityProperty);
        }

        /// <summary>
        /// Call Commit only after updating a field. It reads all five fields, so an earlier change
        /// to one color is never lost when another is edited.
        /// </summary>
        private void Commit()
        {
            Style basedOn;

            basedOn = MarkerStyle.BasedOn;
            // A new Style keeps the target type and base but starts with no setters, because WPF
            // refuses changes to a sealed Style. Setters from the parsed style that are not among
            // the five written below do not survive.
            MarkerStyle = new Style(MarkerStyle.TargetType);
            MarkerStyle.BasedOn = basedOn;

            // Each color becomes a new SolidColorBrush, so brushes taken from the old style are
            // not shared with the new one.
            MarkerStyle.Setters.Add(new Setter(Series.BrushProperty, new SolidColorBrush(mPositiveBrush)));
            MarkerStyle.Setters.Add(new Setter(ItemAttachedProperties.NegativeBrushProperty, new SolidColorBrush(mNegativeBrush)));

            MarkerStyle.Setters.Add(new Setter(ItemAttachedProperties.PositiveBrush2Property, new SolidColorBrush(mPositiveBrush2)));
            MarkerStyle.Setters.Add(new Setter(ItemAttachedProperties.NegativeBrush2Property, new SolidColorBrush(mNegativeBrush2)));

            MarkerStyle.Setters.Add(new Setter(MarkerSeries.OpacityProperty, mOpacity));

            // Line.Style is what persists. MarkerStyle and the fields last only as long as this
            // view.
            Line.Style = StyleExtensions.SerializeStyle(MarkerStyle);

            // A style edit therefore raises two notifications: this one from Commit and then the
            // setter's own.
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
            set
            {
                // Editing the label touches only the item, so the style is not rebuilt.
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

                    // The item's IsActive is kept equal to the visibility set here.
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
                // Color equality compares channel values, so setting an equal color skips Commit
                // and does not mark the host changed.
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

        [DisplayName("Positive Light Color")]
        [CategoryAttribute("Line")]
        public Color PositiveBrush2
        {
            get => mPositiveBrush2;
            set
            {
                // The light colors follow the same sequence as the strong ones: update the field,
                // rebuild and store the style, flag the host, then notify.
                if (value != mPositiveBrush2)
                {
                    mPositiveBrush2 = value;
                    Commit();
                    Host.IsChanged = true;
                    OnPropertyChanged(ResourceStrings.Lookup(122336));
                }
            }
        }

        [DisplayName("Negative Light Color")]
        [CategoryAttribute("Line")]
        public Color NegativeBrush2
        {
            get => mNegativeBrush2;
            set
            {
                if (value != mNegativeBrush2)
                {
                    mNegativeBrush2 = value;
                    Commit();
                    Host.IsChanged = true;
                    OnPropertyChanged(ResourceStrings.Lookup(122365));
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
                // The accepted range is 0.1 to 1 inclusive. For example, 0.5 passes, while 0 or
                // 1.2 throws with the field untouched. An out-of-range current value cannot be
                // re-assigned without throwing.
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
