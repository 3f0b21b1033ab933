/*
 * Four annotation kinds; Free is zero, so a default AnnotationKind is Free.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Infragistics.Controls.Charts;

namespace ModelView.Controls
{
    public enum AnnotationKind
    {
        Free,
        Text,
        Rectangle,
        Ellipse
    }
}
