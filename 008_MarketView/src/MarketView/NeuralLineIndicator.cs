/*
 * Acts as the property-grid view model for one indicator line on a chart, tying a
 * ViewIndicatorItem to a Line whose Style is kept as text. The constructor builds a WPF Style
 * either by parsing that text or by deriving one from the supplied base style, then reads the
 * colours, position, opacity and height back into cache fields. Each styling setter changes its
 * cache field, calls styleUpdate to rebuild a Style from every cache field and write it back to
 * the Line as text, and flags the Host as changed. FilterProperty decides which properties the
 * grid shows and puts each one under a category built for this item.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using DataModel;
using ModelView.Models;
using CustomSeries = ModelView.CustomSeries;

namespace MarketView
{
    sealed class NeuralLineIndicator : IndicatorViewModelBase
    {
        ViewIndicatorItem ViewItem;
        Line ChartLineRef;
        Style ChartLineRefStyle;
        /// <summary>
        /// These cache fields hold the values the grid shows and edits; after the constructor fills
        /// them, only the property setters change them, and styleUpdate reads all six at once.
        /// </summary>
        Color cacheClr;
        Color cacheNegClr;
        Color cacheNeuClr;
        double cacheOpacity;
        double cacheHeight;
        CustomSeries.TriStatePositionSimple cachePos;
        
        public NeuralLineIndicator(ViewIndicator Ref, ViewIndicatorItem Item, Line Obj, Style Styling) : base(Ref)
        {
            ViewItem = Item;
            ChartLineRef = Obj;

            // When the line already carries style text, it is parsed against Styling; if parsing
            // yields null, Styling itself is used, so a later styleUpdate bases its new style on
            // Styling's own BasedOn rather than on Styling.
            if (StyleExtensions.IsRawStyleText(ChartLineRef.Style))
            {
                ChartLineRefStyle = StyleExtensions.ParseStyleText(ChartLineRef.Style, Styling) ?? Styling;
            }
            else
            {
                // Otherwise a new style based on Styling is made, and each of the six values is
                // copied from Styling into an explicit setter, so that the read-back below and
                // later rebuilds see concrete values.
                ChartLineRefStyle = new Style(Styling.TargetType);

                ChartLineRefStyle.BasedOn = Styling;

                ChartLineRefStyle.Setters.Add(
                    new Setter(CustomSeries.TriStateSeries.PositiveBrushProperty,
                        new SolidColorBrush(
                            StyleExtensions.GetStyleColor(Styling, CustomSeries.TriStateSeries.PositiveBrushProperty))));

                ChartLineRefStyle.Setters.Add(
                    new Setter(CustomSeries.TriStateSeries.NegativeBrushProperty,
                        new SolidColorBrush(
                            StyleExtensions.GetStyleColor(Styling, CustomSeries.TriStateSeries.NegativeBrushProperty))));

                ChartLineRefStyle.Setters.Add(
                    new Setter(CustomSeries.TriStateSeries.NeutralBrushProperty,
                        new SolidColorBrush(
                            StyleExtensions.GetStyleColor(Styling, CustomSeries.TriStateSeries.NeutralBrushProperty))));

                ChartLineRefStyle.Setters.Add(
                    new Setter(CustomSeries.TriStateSeries.PositionProperty,
                        StyleExtensions.GetTriStatePositionSimple(Styling, CustomSeries.TriStateSeries.PositionProperty)));


                ChartLineRefStyle.Setters.Add(
                    new Setter(FrameworkElement.HeightProperty,
                        StyleExtensions.GetStyleDouble(Styling, FrameworkElement.HeightProperty)));



                ChartLineRefStyle.Setters.Add(
                    new Setter(UIElement.OpacityProperty,
                        StyleExtensions.GetStyleDouble(Styling, UIElement.OpacityProperty)));
            }

            // The values are read from ChartLineRefStyle, not from Styling, so values parsed from
            // the line's own text take priority over the defaults.
            cacheClr = StyleExtensions.GetStyleColor(ChartLineRefStyle, CustomSeries.TriStateSeries.PositiveBrushProperty);
            cacheNegClr = StyleExtensions.GetStyleColor(ChartLineRefStyle, CustomSeries.TriStateSeries.NegativeBrushProperty);
            cacheNeuClr = StyleExtensions.GetStyleColor(ChartLineRefStyle, CustomSeries.TriStateSeries.NeutralBrushProperty);
            cachePos = StyleExtensions.GetTriStatePositionSimple(ChartLineRefStyle, CustomSeries.TriStateSeries.PositionProperty);
            cacheOpacity = StyleExtensions.GetStyleDouble(ChartLineRefStyle, UIElement.OpacityProperty);
            cacheHeight = StyleExtensions.GetStyleDouble(ChartLineRefStyle, FrameworkElement.HeightProperty);
        }

        #region UI Properties
        #region Core Properties
        [DisplayName("Name"), Category("Neural")]
        public string Name { get { return ViewItem.Name; } }
        #endregion

        [DisplayName("Constant Value"), Category("Neural")]
        public float ConstantValue
        {
            // The getter narrows the stored value to float; the setter compares and stores the
            // incoming float as given.
            get { return (float)ViewItem.ConstantValue; }
            set
            {
                if (ViewItem.ConstantValue != value)
                {
                    ViewItem.ConstantValue = value;
                    // Only this setter also sets Host.IsRecalculate; the other setters just mark
                    // the host as changed.
                    Host.IsChanged = true;
                    Host.IsRecalculate = true;
                    OnPropertyChanged("ConstantValue");
                }
            }
        }

        #region Standard Properties
        [DisplayName("Label"), Category("Neural")]
        public string Label
        {
            get { return ViewItem.Label; }
            set
            {
                if (ViewItem.Label != value)
                {
                    ViewItem.Label = value;
                    Host.IsChanged = true;
                    OnPropertyChanged("Label");
                }
            }
        }

        [DisplayName("Visible"), Category("Neural")]
        public bool LineIsVisible
        {
            // Visibility lives on the Line itself and is mirrored into ViewItem.IsActive; it does
            // not touch the style, so styleUpdate is not called.
            get { return ChartLineRef.IsVisible; }
            set
            {
                if (ChartLineRef.IsVisible != value)
                {
                    ChartLineRef.IsVisible = value;
                    ViewItem.IsActive = value;
                    Host.IsChanged = true;
                    OnPropertyChanged("LineIsVisible");
                }
            }
        }

        [DisplayName("Position"), Category("Neural")]
        public CustomSeries.TriStatePositionSimple Position
        {
            get { return cachePos; }
            set
            {
                // The cache must be assigned before styleUpdate runs, because styleUpdate rebuilds
                // the style from the cache fields; setting the same value again does nothing and
                // raises no notification.
                if (cachePos != value)
                {
                    cachePos = value;
                    styleUpdate();

                    Host.IsChanged = true;

                    OnPropertyChanged("Position");
                }
            }
        }

        [DisplayName("Positive Color"), Category("Neural")]
        public Color PostiveColorBrush
        {
            get { return cacheClr; }
            set
            {
                if (value != cacheClr)
                {
                    cacheClr = value;

                    styleUpdate();

                    Host.IsChanged = true;

                    OnPropertyChanged("PostiveColorBrush");
                }
            }
        }

        [DisplayName("Negative Color"), Category("Neural")]
        public Color NegativeColorBrush
        {
            get { return cacheNegClr; }
            set
            {
                if (value != cacheNegClr)
                {
                    cacheNegClr = value;

                    styleUpdate();
                    Host.IsChanged = true;
                    OnPropertyChanged("NegativeColorBrush");
                }
            }
        }


        [DisplayName("Neutral Color"), Category("Neural")]
        public Color NeutralColorBrush
        {
            get { return cacheNeuClr; }
            set
            {
                if (value != cacheNeuClr)
                {
                    cacheNeuClr = value;
                    styleUpdate();

                    Host.IsChanged = true;
                    OnPropertyChanged("NeutralColorBrush");
                }
            }
        }


        [DisplayName("Opacity"), Category("Neural")]
        public double Opacity
        {
            get { return cacheOpacity; }
            set
            {
                // Opacity is limited to 0.0 through 1.0 inclusive and is checked before anything
                // changes; for example, 1.2 throws and leaves cacheOpacity and the style as they
                // were.
                if (value < 0.0 || value > 1.0)
                {
                    throw new ArgumentOutOfRangeException("Opacity inforcement");
                }

                if (value != cacheOpacity)
                {
                    cacheOpacity = value;
                    styleUpdate();

                    Host.IsChanged = true;
                    OnPropertyChanged("Opacity");
                }
            }
        }

        [DisplayName("Height"), Category("Neural")]
        public double Height
        {
            get { return cacheHeight; }
            set
            {
                // Height is limited to 5 through 50 inclusive; for example, 4.9 throws before the
                // cache or style is touched, while 50 is accepted.
                if (value < 5 || value > 50)
                {
                    throw new ArgumentOutOfRangeException("Height inforcement");
                }

                if (value != cacheHeight)
                {
                    cacheHeight = value;
                    styleUpdate();

                    Host.IsChanged = true;

                    OnPropertyChanged("Height");
                }
            }
        }
        #endregion
        #endregion

        protected override System.ComponentModel.PropertyDescriptor FilterProperty(System.ComponentModel.PropertyDescriptor propertyDescriptor)
        {
            // A negative SeriesIndex hides Label, and any other index hides ConstantValue; for
            // example, SeriesIndex -1 shows ConstantValue but not Label, and SeriesIndex 0 shows
            // Label but not ConstantValue.
            if (ViewItem.SeriesIndex < 0)
            {
                if (propertyDescriptor.Name == "Label") return null;
            }
            else if (propertyDescriptor.Name == "ConstantValue") return null;

            // The prefix s stays empty unless the item's parent is a TreeViewIndicator, in which
            // case a looked-up resource string is used.
            string s = string.Empty;

            if (ViewItem.Parent is TreeViewIndicator) s = ResourceStrings.Lookup(122434);


            // Every property that is not hidden is wrapped in a new descriptor whose Category
            // comes from a looked-up format string filled with the prefix and the item name, so
            // all of this item's properties group under one heading before the base filter runs.
            PropertyDescriptor propertyDescriptorMode = TypeDescriptor.CreateProperty(GetType(), propertyDescriptor, new Attribute[] { new CategoryAttribute(string.Format(ResourceStrings.Lookup(94949), s, ViewItem.Name)) });

            return base.FilterProperty(propertyDescriptorMode);
        }

        void styleUpdate()
        {
            // A WPF Style cannot take new setters once it has been sealed by use, so a fresh one
            // is built on each change. It keeps the old BasedOn, so repeated edits do not stack
            // one style on top of another.
            Style cache = ChartLineRefStyle.BasedOn;
            Style style = new Style(ChartLineRefStyle.TargetType);
            style.BasedOn = cache;
            ChartLineRefStyle = style;


            // All six setters are written from the cache fields every time, so a change to one
            // property also rewrites the current values of the other five.
            style.Setters.Add(new Setter(CustomSeries.TriStateSeries.PositiveBrushProperty, new SolidColorBrush(cacheClr)));
            style.Setters.Add(new Setter(CustomSeries.TriStateSeries.NegativeBrushProperty, new SolidColorBrush(cacheNegClr)));
            style.Setters.Add(new Setter(CustomSeries.TriStateSeries.NeutralBrushProperty, new SolidColorBrush(cacheNeuClr)));
            style.Setters.Add(new Setter(CustomSeries.TriStateSeries.PositionProperty, cachePos));
            style.Setters.Add(new Setter(UIElement.OpacityProperty, (double)cacheOpacity));
            style.Setters.Add(new Setter(FrameworkElement.HeightProperty, (double)cacheHeight));
           
            // The rebuilt style is serialized back into the Line's Style text, the same kind of
            // text the constructor's parse branch reads, so edits carry over to the next time this
            // view model is built.
            ChartLineRef.Style = StyleExtensions.SerializeStyle(ChartLineRefStyle);

            OnPropertyChanged(ResourceStrings.Lookup(122175));
        }
    }





}
