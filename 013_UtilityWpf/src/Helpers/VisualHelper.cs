/*
 * Checks whether an element lies fully inside a container. It also renders a FrameworkElement into
 * a RenderTargetBitmap scaled to the device DPI of its presentation source, with an optional
 * padding border filled by a background brush. Both render methods return null for a null or
 * zero-sized element, and log and return null on any exception, so callers must check the result.
 */
using Utility.Logging;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Utility.Wpf.Helpers
{
    public static class VisualHelper
    {
        /// <summary>
        /// Shrinks the element's own rectangle by margin on every side, maps it into container
        /// coordinates and checks both corners. Example: a 10 by 10 element with margin 2 tests the
        /// rectangle from (2,2) to (8,8). TransformToAncestor throws if container is not a visual
        /// ancestor of element.
        /// </summary>
        public static bool IsShownInContainer(this FrameworkElement element, FrameworkElement container, double? margin = null)
        {
            // Test if element is total inside container (assumes they're mapped to the same visual)
            if (element is null || container is null || !element.IsVisible) return false;
            var containerBounds = new Rect(0, 0, container.ActualWidth, container.ActualHeight);
            var bounds = new Rect(0, 0, element.ActualWidth, element.ActualHeight);
            if (margin != null) bounds.Inflate(-margin.Value, -margin.Value);
            var transformedBounds = element.TransformToAncestor(container).TransformBounds(bounds);
            return containerBounds.Contains(transformedBounds.TopLeft) && containerBounds.Contains(transformedBounds.BottomRight);
        }

        public static RenderTargetBitmap GetImageSource(this FrameworkElement visual, Thickness padding, Brush background)
        {
            if (visual is null || visual.ActualWidth == 0 || visual.ActualHeight == 0) return null;

            try
            {
                var pres = PresentationSource.FromVisual(visual);
                // TransformToDevice holds the scale from 96-dpi units to device pixels, for
                // example 1.25 at 120 dpi; an element not attached to a presentation source falls
                // back to 1.0.
                var dpiX = pres?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;  //dpi scale factor X
                var dpiY = pres?.CompositionTarget?.TransformToDevice.M22 ?? 1.0;  //dpi scale factor Y

                var bounds = new Rect(0, 0, (visual.ActualWidth + padding.Left + padding.Right) * dpiX, (visual.ActualHeight + padding.Top + padding.Bottom) * dpiY);
                var renderBounds = new Rect(padding.Left * dpiX, padding.Top * dpiX, visual.ActualWidth * dpiY, visual.ActualHeight * dpiY);

                var renderTargetBitmap = new RenderTargetBitmap((int)(bounds.Width * dpiX), (int)(bounds.Height * dpiY), dpiX * 96, dpiY * 96, PixelFormats.Default);

                var drawingVisual = new DrawingVisual();
                // Nearest-neighbour scaling and aliased edges are set on the drawing visual, the
                // latter through the non-public VisualEdgeMode property. If reflection finds no
                // such property, the null result throws and the catch returns null.
                drawingVisual.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.NearestNeighbor);
                typeof(Visual).GetProperty("VisualEdgeMode", BindingFlags.Instance | BindingFlags.NonPublic)
                    .SetValue(drawingVisual, EdgeMode.Aliased);
                using (var drawingContext = drawingVisual.RenderOpen())
                {
                    // The background fills the whole padded area, then a VisualBrush of the
                    // element is drawn over the rectangle offset by the padding.
                    drawingContext.DrawRectangle(background, null, bounds);
                    var visualBrush = new VisualBrush(visual);
                    drawingContext.DrawRectangle(visualBrush, null, renderBounds);
                }
                renderTargetBitmap.Render(drawingVisual);

                return renderTargetBitmap;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in creating image source");
                return null;
            }
        }
        public static RenderTargetBitmap GetImageFromVisual(this FrameworkElement visual, Thickness padding, Brush background)
        {
            if (visual is null || visual.ActualWidth == 0 || visual.ActualHeight == 0) return null;

            try
            {
                var pres = PresentationSource.FromVisual(visual);
                var dpiX = pres?.CompositionTarget?.TransformToDevice.M11 ?? 1.0;  //dpi scale factor X
                var dpiY = pres?.CompositionTarget?.TransformToDevice.M22 ?? 1.0;  //dpi scale factor Y

                // Bitmap size is rounded up to whole device pixels: for example, a 100.5-wide
                // element at scale 1.25 needs 125.625 and gets 126 pixels at 120 dpi.
                var renderTargetBitmap = new RenderTargetBitmap(
                                    (int)Math.Ceiling(visual.ActualWidth * dpiX),
                                    (int)Math.Ceiling(visual.ActualHeight * dpiY),
                                    96 * dpiX,
                                    96 * dpiY,
                                    PixelFormats.Pbgra32);
                renderTargetBitmap.Render(visual);

                // With zero padding the direct render is returned and no second bitmap is made.
                if (padding.Left == 0 && padding.Top == 0 && padding.Right == 0 && padding.Bottom == 0) return renderTargetBitmap;

                var bounds = new Rect(0, 0, (visual.ActualWidth + padding.Left + padding.Right) * dpiX, (visual.ActualHeight + padding.Top + padding.Bottom) * dpiY);
                var drawingVisual = new DrawingVisual();
                drawingVisual.SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.NearestNeighbor);
                typeof(Visual).GetProperty("VisualEdgeMode", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(drawingVisual, EdgeMode.Aliased);

                using (var drawingContext = drawingVisual.RenderOpen())
                {
                    // Composes the padded image by filling the background and drawing the first
                    // bitmap offset by the padding, then renders that drawing into a second
                    // bitmap.
                    drawingContext.DrawRectangle(background, new Pen(Brushes.Black, 0), bounds);
                    var renderBounds = new Rect(padding.Left * dpiX, padding.Top * dpiY, visual.ActualWidth * dpiX, visual.ActualHeight * dpiY);
                    drawingContext.DrawImage(renderTargetBitmap, renderBounds);
                }
                var rtb = new RenderTargetBitmap(
                                    (int)Math.Ceiling(bounds.Width * dpiX),
                                    (int)Math.Ceiling(bounds.Height * dpiY),
                                    dpiX * 96,
                                    dpiY * 96,
                                    PixelFormats.Pbgra32);
                rtb.Render(drawingVisual);
                return rtb;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error in creating image source");
                return null;
            }
        }
    }
}
