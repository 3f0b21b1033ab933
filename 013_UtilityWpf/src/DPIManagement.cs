/*
 * Adds an attached WholeDPIOnly flag for Image elements. When it is set true, the image gets a
 * ScaleTransform that cancels the fractional part of the main window's device scale, so it renders
 * at a whole multiple. When it is set false, or the scale is already whole, any render transform
 * is cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Utility.Wpf
{
    /// <summary>
    /// 附加属性：让图像只按整数倍的DPI缩放；显示缩放为整倍数时清除掉尺寸变换
    /// </summary>
    public class DPIManagement
    {
		/// <summary>
		/// Defaults to false. Changes go through WholeDPIOnlyChanged, which acts only on Image
		/// elements, so on any other element the value is stored with no effect.
		/// </summary>
		public static readonly DependencyProperty WholeDPIOnlyProperty =
            DependencyProperty.RegisterAttached("WholeDPIOnly", typeof(bool), typeof(DPIManagement), new PropertyMetadata(false, WholeDPIOnlyChanged));

        public static bool GetWholeDPIOnly(DependencyObject obj)
        {
            return (bool)obj.GetValue(WholeDPIOnlyProperty);
        }

        public static void SetWholeDPIOnly(DependencyObject obj, bool value)
        {
            obj.SetValue(WholeDPIOnlyProperty, value);
        }

        private static void WholeDPIOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(e.NewValue is bool value)
            {
				if (d is Image image)
				{
                    ScaleBackIfNeeded(image, value);
				}
			}
		}

        /// <summary>
        /// 当尺寸缩放不是整倍数时，左右和上下尺寸缩放后，图像会变形，尽管可能只有几个像素的误差。
        /// </summary>
        public static void ScaleBackIfNeeded(Image source, bool apply)
        {
            if (apply == false)
            {
                source.RenderTransformOrigin = new Point();
                source.RenderTransform = null;
                return;
            }
            // TransformToDevice holds the window's device scale, such as 1.5 at 144 DPI. If the
            // main window has no presentation source yet, the image is left as it is.
            Matrix? m = PresentationSource.FromVisual(Application.Current.MainWindow)?.CompositionTarget?.TransformToDevice; // dpi
            if (m == null)
            {
                return;
            }
            if (m.Value.M11 % 1 == 0 && m.Value.M22 % 1 == 0)
            {
                source.RenderTransformOrigin = new Point();
                source.RenderTransform = null;
                return;
            }
            // Worked example: a device scale of 1.5 rounds to 1, so the ratio is 1 / 1.5 * 1 ≈
            // 0.667, and the image is drawn as if the scale were 1.
            double ratioX = 1.0 / m.Value.M11 * Round(m.Value.M11);
            double ratioY = 1.0 / m.Value.M22 * Round(m.Value.M11);
            ScaleTransform t = new ScaleTransform(ratioX, ratioY);
            if (t.CanFreeze)
            {
                t.Freeze();
            }
            source.RenderTransform = t;
            // A centre origin makes the scale act around the middle of the image rather than its
            // top-left corner.
            source.RenderTransformOrigin = new Point(0.5, 0.5);
        }

        /// <summary>
        /// Rounds down unless the fraction is at least 0.75, so 1.5 gives 1, 1.75 gives 2 and 2.25
        /// gives 2.
        /// </summary>
        private static int Round(double value)
        {
            int v = (int)System.Math.Floor(value);
            if (value - v >= 0.75)
            {
                v++;
            }
            return v;
        }
    }
}
