/*
 * Keeps an editable copy of a swing-series line's look (color, thickness, opacity, dash pattern,
 * confirmation zones, point style) and writes each change back into the line as serialized style
 * text. The constructor builds a working Style, either by parsing the line's own style text or by
 * layering a new Style over the supplied base style, then reads each setting from that Style into
 * a field. Each property setter checks its input, stores the field and calls ApplyStyle.
 * ApplyStyle rebuilds the Style from all the fields, stores it on the line and raises a
 * notification. The setter then marks the host as changed and raises its own notification.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DataModel;
using Infragistics.Controls.Charts;
using ModelView.CustomSeries;
namespace MarketView
{
    /// <summary>
    /// Exposes its settings through Category and DisplayName attributes, so they are grouped and
    /// labelled when shown in a property grid.
    /// </summary>
    sealed class SwingSeriesLineStyle : IndicatorViewModelBase
    {
        ModelView
            .Models
            .ViewIndicatorItem
            indicatorItem;
        Style
            style;
        Line
            line;
        Color
            brush;
        ModelView
            .Models
            .LineSize
            thickness;
        /// <summary>
        /// The setter keeps this between 0 and 1, but the constructor stores whatever the style
        /// holds.
        /// </summary>
        double opacity;
        ModelView.Models.LineType lineType;
        ModelView.CustomSeries.PointStyleOptions pointStyle;
        /// <summary>
        /// The setter allows only 1 to 3, but the constructor takes the style's value unchecked.
        /// </summary>
        int numberOfConfirmationZones;

        public
        SwingSeriesLineStyle
        (
            ModelView.Models.ViewIndicator
            indicator,
            ModelView
            .Models
            .ViewIndicatorItem
            item,
            Line
            indicatorLine,
            Style
            baseStyle
        )
        : base(indicator)
        {
            indicatorItem = item;

            line = indicatorLine;

            // The line's style text wins over the base style when it is in raw form.
            if
            (
                StyleExtensions.IsRawStyleText(indicatorLine.Style)
            )
            {
                // If parsing gives null, the base style itself becomes the working style, so
                // ApplyStyle later keeps the base style's own BasedOn.
                style
                    =
                    StyleExtensions.ParseStyleText
                    (
                        line.Style,
                        baseStyle
                    )
                    ?? baseStyle;
            }
            else
            {
                // Copies brush, thickness, opacity and dash array from the base style into
                // explicit setters; BasedOn still supplies every other value from the base.
                style
                    =
                    new Style
                    (
                        baseStyle.TargetType
                    );
                style.BasedOn = baseStyle;
                
                style.Setters.Add
                (
                    new Setter(SwingSeries.BrushProperty, new SolidColorBrush(StyleExtensions.GetStyleColor(baseStyle, SwingSeries.BrushProperty)))
                );
                style.Setters.Add
                (
                    new Setter(SwingSeries.ThicknessProperty, StyleExtensions.GetStyleDouble(baseStyle, SwingSeries.ThicknessProperty))
                );
                style.Setters.Add
                (
                    new Setter(SwingSeries.OpacityProperty, StyleExtensions.GetStyleDouble(baseStyle, SwingSeries.OpacityProperty))
                );
                style.Setters.Add(
                    new Setter(
                        SwingSeries.DashArrayProperty,
                        StyleExtensions.GetStyleValue<DoubleCollection>
                        (
                            baseStyle,
                            SwingSeries.DashArrayProperty,
                            typeof(SwingSeries)
                        )
                    )
                );
            }


            brush
                =
                StyleExtensions.GetStyleColor(style, Series.BrushProperty);
            // The stored dash array is turned back into a LineType, so the field holds a line kind
            // rather than raw dash lengths.
            lineType
                    = StyleExtensions.GetLineType(StyleExtensions.GetStyleValue<DoubleCollection>(style, Series.DashArrayProperty, typeof(SwingSeries)));
            // The double is truncated before the enum cast, so a stored thickness of 2.7 becomes
            // LineSize value 2.
            thickness
                = (ModelView.Models.LineSize)(int)StyleExtensions.GetStyleDouble(style, Series.ThicknessProperty);
            opacity
                =
                StyleExtensions.GetStyleDouble(style, UIElement.OpacityProperty);
            numberOfConfirmationZones
                =
                StyleExtensions.GetStyleValue<int>(style, ModelView.CustomSeries.SwingSeries.NumberOfConfirmationZonesProperty, null);
            pointStyle
                =
                StyleExtensions.GetPointStyleOptions(style, ModelView.CustomSeries.SwingSeries.PointStyleProperty);
        }

        [System.ComponentModel.Category("Other")]
        [System.ComponentModel.DisplayName("Zones")]
        public int NumberOfConfirmationZones
        {
            get
            {
                return numberOfConfirmationZones;
            }
            set
            {
                // Accepts 1, 2 or 3; a value such as 0 or 4 throws before any field or style
                // changes.
                if (value <= 0 || value > 3)
                    throw new ArgumentException(ResourceStrings.Lookup(169217));

                // An equal value skips the rebuild, the host flag and the notification.
                if (value != numberOfConfirmationZones)
                {
                    numberOfConfirmationZones = value;
                    // The style is rebuilt and written to the line before the host is marked
                    // changed, so the line text is already current when IsChanged is set.
                    ApplyStyle();
                    Host.IsChanged = true;

                    OnPropertyChanged(ResourceStrings.Lookup(168967));
                }
            }
        }
        [System.ComponentModel.Category("Other")]
        [System.ComponentModel.DisplayName("Point Style")]
        public ModelView.CustomSeries.PointStyleOptions PointStyle
        {
            get
            {
                return pointStyle;
            }
            set
            {

                // No range check here; any PointStyleOptions value is stored and written to the
                // style.
                if (value != pointStyle)
                {
                    pointStyle = value;
                    ApplyStyle();
                    Host.IsChanged = true;

                    OnPropertyChanged(ResourceStrings.Lookup(169018));
                }
            }
        }

        [System.ComponentModel.Category("Line")]
        [System.ComponentModel.DisplayName("Color")]
        public Color Brush
        {
            get
            {
                return brush;
            }
            set
            {
                // Colors are compared by value, so setting the same color again does nothing.
                if (value != brush)
                {
                    brush = value;
                    ApplyStyle();
                    Host.IsChanged = true;

                    OnPropertyChanged(ResourceStrings.Lookup(122224));
                }
            }
        }
        [System.ComponentModel.DisplayName("Thickness")]
        [System.ComponentModel.Category("Line")]
        public ModelView.Models.LineSize Thickness
        {
            get
            {
                return thickness;
            }
            set
            {
                // The check uses the enum's integer value, so 0 through 30 inclusive pass and 31
                // throws.
                if ((int)value < 0 || (int)value > 30)
                    throw new ArgumentException(ResourceStrings.Lookup(130832));

                if (value != thickness)
                {
                    thickness = value;
                    ApplyStyle();
                    Host.IsChanged = true;

                    OnPropertyChanged(ResourceStrings.Lookup(128224));
                }
            }
        }

        [System.ComponentModel.Category("Line")]
        [System.ComponentModel.DisplayName("Opacity")]
        public double Opacity
        {
            get
            {
                return opacity;
            }
            set
            {
                // Both ends are allowed: 0 and 1 pass, while 1.5 or -0.1 throw.
                if (value < 0 || value > 1)
                    throw new ArgumentException(ResourceStrings.Lookup(123998));

                if (value != opacity)
                {
                    opacity = value;
                    ApplyStyle();
                    Host.IsChanged = true;

                    OnPropertyChanged(ResourceStrings.Lookup(122321));
                }
            }
        }
        [System.ComponentModel.Category("Line")]
        [System.ComponentModel.DisplayName("Type")]
        public ModelView
            .Models
            .LineType
            LineType
        {
            get
            {
                return lineType;
            }
            set
            {

                // Like PointStyle, any LineType is accepted without checking.
                if (value != lineType)
                {
                    lineType = value;
                    ApplyStyle();
                    Host.IsChanged = true;

                    OnPropertyChanged(ResourceStrings.Lookup(130885));
                }
            }
        }

        /// <summary>
        /// Rebuilds the whole style from the current fields, so one setter change rewrites all six
        /// values on the line.
        /// </summary>
        private void
        ApplyStyle()
        {

            // Only BasedOn is carried over; every setter from the previous build is dropped.
            Style
                previousBase
                    =
                    style.BasedOn;
            // A fresh Style is built so each property gets exactly one setter instead of piling up
            // entries on every call.
            style = new Style(style.TargetType);
            style.BasedOn = previousBase;

            // Wraps the stored Color in a new SolidColorBrush for the brush setter.
            Color
                color
                    =
                    brush;

            style.Setters.Add
            (
                new Setter(SwingSeries.BrushProperty, new SolidColorBrush(color))
            );
            // LineSize goes through int to double, so LineSize value 3 is written as 3.0.
            style.Setters.Add
            (
                new Setter(SwingSeries.ThicknessProperty, (double)(int)thickness)
            );
            style.Setters.Add
            (
                new Setter(SwingSeries.OpacityProperty, (double)opacity)
            );

            // The dash pattern is built from lineType by StyleExtensions, the reverse direction of
            // the read in the constructor.
            System.Windows.Media.DoubleCollection dashArray = StyleExtensions.CreateDashArray(lineType);
            style.Setters.Add(
                    new Setter(
                        SwingSeries.DashArrayProperty,
                        dashArray
                    )
                );
            
            // Zones and point style are written on every rebuild, even when only a line property
            // changed.
            style.Setters.Add
            (
                new Setter
                (
                    SwingSeries.NumberOfConfirmationZonesProperty,
                    numberOfConfirmationZones
                )
            );

            
            style.Setters.Add
            (
                new Setter
                (
                    SwingSeries.PointStyleProperty,
                    pointStyle
                )
            );

            // The line receives the style as serialized text rather than as the Style object.
            line.Style = StyleExtensions.SerializeStyle(style);

            // Raised after the line has been updated, so listeners see the new style text.
            OnPropertyChanged(ResourceStrings.Lookup(122175));
        }
    }
}
