/*
 * Lets a property grid edit a chart line's three gradient colours and its opacity, and stores the
 * result as serialized style text on the Line model. CreateStyle builds the starting style either
 * by parsing the line's stored text or by deriving one from the default style. The constructor
 * then reads the brush and opacity back out of that style. Each setter validates its input and
 * changes the cached brush or opacity. CommitStyle then stacks a new style over the previous one
 * and writes its serialized form back to the line, after which the setter marks the host changed
 * and raises a notification.
 */
using System;
using Infragistics.Controls.Charts;
using DataModel;
using System.Windows.Media;
using System.Windows;
using System.ComponentModel;
using System.Linq;
using Utility.Helpers;
using ModelView.Models;

namespace MarketView
{
    class LineColorItem : IndicatorViewModelBase
    {
        #region Private field members

        private ViewIndicatorItem viewIndicatorItem;
        private Line legacyLine;
        private Style style;
        /// <summary>
        /// SetColor changes this brush's gradient stops in place, and the number of stops sets
        /// which colour indexes are valid.
        /// </summary>
        private LinearGradientBrush brush;
        private double opacity;

        #endregion
    
        #region Constructor

        public LineColorItem(ViewIndicator ownerParam, ViewIndicatorItem viewIndicatorItem, Line line, Style _defaultStyle)
            : base(ownerParam)
        {
            this.viewIndicatorItem = viewIndicatorItem;
            this.legacyLine = line;
            this.style = CreateStyle(line, _defaultStyle);

            //Extract setting from style
            brush = StyleExtensions.GetStyleLinearBrush(style, Series.BrushProperty);
            opacity = StyleExtensions.GetStyleDouble(style, LineSeries.OpacityProperty);
        }
        #endregion

        #region Public static methods

        public static Style CreateStyle(Line line, Style _defaultStyle)
        {
            Style newStyle;

            // Stored raw style text is parsed against the default style; if parsing returns null,
            // the default style itself is used.
            if (StyleExtensions.IsRawStyleText(line.Style))
            {
                newStyle = StyleExtensions.ParseStyleText(line.Style, _defaultStyle) ?? _defaultStyle;
            }
            else
            {
                // Otherwise, a style based on the default gets explicit brush and opacity setters
                // copied from it, so the constructor can read both values back.
                newStyle = new Style(_defaultStyle.TargetType);
                newStyle.BasedOn = _defaultStyle;

                newStyle.Setters.Add(new Setter(Series.BrushProperty, StyleExtensions.GetStyleLinearBrush(_defaultStyle, Series.BrushProperty)));
                newStyle.Setters.Add(new Setter(LineSeries.OpacityProperty, StyleExtensions.GetStyleDouble(_defaultStyle, LineSeries.OpacityProperty)));
            }

            return newStyle;
        }

        #endregion

        #region Private methods

        private void CommitStyle()
        {
            Style thisStyle = style;
        
            // Each commit wraps the previous style as BasedOn rather than editing it, so the chain
            // grows by one level per commit. The new brush setter uses a fresh brush built from
            // the current stops and points.
            style = new Style(thisStyle.TargetType);
            style.BasedOn = thisStyle;
            style.Setters.Add(new Setter(Series.BrushProperty, new LinearGradientBrush(brush.GradientStops, brush.StartPoint, brush.EndPoint)));
            style.Setters.Add(new Setter(LineSeries.OpacityProperty, opacity));
       
            // The serialized text is what CreateStyle receives from line.Style the next time an
            // item is built for this line.
            legacyLine.Style = StyleExtensions.SerializeStyle(style);
        }

        private void CheckIndex(int index)
        {
            // Valid indexes run from 0 to Count-1. With three stops Color3 (index 2) works; with
            // two stops, reading or writing Color3 throws.
            if (index < 0 || index >= brush.GradientStops.Count)
                throw new ArgumentOutOfRangeException(Strings.TaInvalidColorIndex);
        }

        private Color GetColor(int index)
        {
            CheckIndex(index);

            return brush.GradientStops[index].Color;
        }

        private void SetColor(int index, Color color)
        {
            CheckIndex(index);

            // An unchanged colour skips the commit, the dirty flag and the notification.
            if (!color.Equals(GetColor(index)))
            {
                brush.GradientStops[index].Color = color;

                CommitStyle();

                Host.IsChanged = true;
                OnPropertyChanged(Strings.TaPropertyChanged);
            }
        }
        #endregion

        #region Public properties
        
        [Category("Line")]
        [DisplayName("Color1")]
        public Color Color1
        {
            get { return GetColor(0); }
            set { SetColor(0, value); }
        }

        [Category("Line")]
        [DisplayName("Color2")]
        public Color Color2
        {
            get { return GetColor(1); }
            set { SetColor(1, value); }
        }

        [Category("Line")]
        [DisplayName("Color3")]
        public Color Color3
        {
            get { return GetColor(2); }
            set { SetColor(2, value); }
        }

        [Category("Line")]
        [DisplayName("Opacity")]
        public double Opacity
        {
            get { return opacity; }
            set
            {
                // Values outside 0..1 throw before any state changes; for example, 1.5 throws
                // while 1.0 is accepted.
                if (value < 0 || value > 1)
                    throw new ArgumentOutOfRangeException(Strings.TaInvalidOpacity);

                if (opacity != value)
                {
                    opacity = value;

                    CommitStyle();

                    Host.IsChanged = true;
                    OnPropertyChanged(Strings.TaPropertyChanged);
                }
            }
        }
        #endregion
    }
}
