/*
 * A mutable struct of public fields holding a date, X/Y values and original scale, size, chart
 * size and interval readings; assigning it copies every field.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.Editors;

namespace ModelView.Controls
{
    public struct ChartAnnotationLink
    {
        public DateTime Date;
        public double ValueX, ValueY;
        public double OriginalScaleX, OriginalScaleY, OriginalWidth, OriginalHeight, OriginalChartWidth, OriginalChartHeight;
        public double OriginalScaleOneX, OriginalScaleOneY, OriginalIntervalX, OriginalIntervalY;
    }
}
