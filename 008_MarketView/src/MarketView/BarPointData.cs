/*
 * Carries one annotation's placement and style for SpotAnnotationRenderer: the bar index and price
 * set where a shape or line lands on the chart, and the brushes, thickness and opacity are copied
 * onto the created element.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using Infragistics.Controls.Charts;
using Shared;

namespace MarketView
{
    internal sealed class BarPointData
    {
        /// <summary>
        /// The renderer scales BarIndex + 0.5 on the category axis, so bar 3 is placed at 3.5, the
        /// middle of its category.
        /// </summary>
        int barIndex;
        float yValue;
        /// <summary>
        /// When true, the polygon gets a 180 degree rotation about the spot, so a shape drawn below
        /// the price points upward instead; bar lines ignore this flag and Fill.
        /// </summary>
        bool inverted;
        System.Windows.Media.Brush stroke;
        System.Windows.Media.Brush fill;
        double strokeThickness = 1.0;
        double opacity = 1.0;

        public int BarIndex
        {
            get { return barIndex; }
            set { barIndex = value; }
        }

        public float YValue
        {
            get { return yValue; }
            set { yValue = value; }
        }

        public Boolean Inverted
        {
            get { return inverted; }
            set { inverted = value; }
        }

        public System.Windows.Media.Brush Stroke
        {
            get { return stroke; }
            set { stroke = value; }
        }

        public System.Windows.Media.Brush Fill
        {
            get { return fill; }
            set { fill = value; }
        }

        public double StrokeThickness
        {
            get { return strokeThickness; }
            set { strokeThickness = value; }
        }

        public double Opacity
        {
            get { return opacity; }
            set { opacity = value; }
        }
    }
}
