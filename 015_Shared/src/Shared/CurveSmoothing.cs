namespace Shared
{
    /// <summary>
    /// Contains functions that handle smoothing values
    /// using curve fitting and other values.
    /// </summary>
    /// 检数曲线拟合平滑（CurveSmoothing）
    internal class CurveSmoothing
    {
        #region Preliminary Smoothing Functions
        /// <summary>
        /// Smooths the peaks for the specified array of values.
        /// </summary>
        /// <param name="vals">The values to smooth.</param>
        /// <param name="nextVals">The next values to smooth.</param>
        internal static void SmoothPeaks(float[] vals, float[] nextVals)
        {
            // A bar is replaced only where the step from the previous value and the step to
            // nextVals change direction. In that case it becomes the midpoint of its neighbours,
            // which flattens single-bar spikes.
            for (int i = 1; i < vals.Length; i++)
            {
                float nextValDelta = (nextVals[i] - vals[i]);
                float curValDelta = (vals[i] - vals[i - 1]);

                if (float.IsNaN(nextValDelta) || float.IsNaN(curValDelta) || nextValDelta == 0 || curValDelta == 0 ||
                    (nextValDelta > 0 && curValDelta > 0) || (nextValDelta < 0 && curValDelta < 0))
                {
                    continue;
                }
                vals[i] = (nextVals[i] + vals[i - 1]) / 2f;
            }
        }

        /// <summary>
        /// Smooths the trend change for the specified array of values.
        /// </summary>
        /// <param name="vals">The values to smooth.</param>
        internal static void SmoothTrendChange(float[] vals)
        {
            // A reversal between the last two steps halves the latest step. Because vals is
            // updated in place, later indices see the smoothed values.
            for (int i = 2; i < vals.Length; i++)
            {
                float prevValDelta1 = (vals[i] - vals[i - 1]);
                float prevValDelta2 = (vals[i - 1] - vals[i - 2]);

                if (float.IsNaN(prevValDelta1) || float.IsNaN(prevValDelta2) || prevValDelta1 == 0 || prevValDelta2 == 0 ||
                    (prevValDelta1 > 0 && prevValDelta2 > 0) || (prevValDelta1 < 0 && prevValDelta2 < 0))
                {
                    continue;
                }
                vals[i] = (vals[i] + vals[i - 1]) / 2f;
            }
        }

        #endregion

        #region Weighted Smoothing
 
        /// <summary>
        /// Smooth value for the specified array.
        /// </summary>
        /// <param name="vals">The values to smooth.</param>
        internal static void Smooth(float[] vals)
        {
            // The filter is applied in place, so each step reads already-smoothed earlier values.
            // It acts recursively rather than as a plain FIR.
            for (int i = 4; i < vals.Length; i++)//用当前值与前四个周期的值一起计算当前值，具有平均走势的效果。
            {
                float smooth = SmoothP4F0(vals[i - 4], vals[i - 3], vals[i - 2], vals[i - 1], vals[i]);

                // A NaN in any of the five inputs leaves the original value in place.
                if (float.IsNaN(smooth)) continue;

                vals[i] = smooth;
            }
        }

        /// <summary>
        /// Smooth short trend for the specified arrays of values.
        /// </summary>
        /// <param name="maShort">The values of the short moving average.</param>
        /// <param name="pmaShort">The values of the short pre moving average.</param>
        /// <param name="pmaMedium">The values of the medium pre moving average.</param>
        internal static void SmoothShortTrend1(float[] maShort, float[] pmaShort, float[] pmaMedium)
        {
            for (int i = 2; i < pmaShort.Length; i++)//这个短期价格趋势的处理，通过参考价格短期趋势均均线和中期的趋势来进行调整趋势跟踪的状态。
            {
                float smooth = SmoothP3F1(maShort[i - 2], maShort[i - 1], maShort[i], pmaShort[i], pmaMedium[i]);

                if (float.IsNaN(smooth)) continue;

                pmaShort[i] = smooth;
            }
        }

        /// <summary>
        /// Smooth medium trend for the specified arrays of values.
        /// </summary>
        /// <param name="maMedium">The values of the medium moving average.</param>
        /// <param name="pmaMedium1">The values of the first medium pre moving average.</param>
        /// <param name="pmaMedium2">The values of the second medium pre moving average.</param>
        /// <param name="pmaMedium3">The values of the third medium pre moving average.</param>
        internal static void SmoothMediumTrend(float[] maMedium, float[] pmaMedium1, float[] pmaMedium2, float[] pmaMedium3)
        {
            // SmoothMediumTrend and SmoothLongTrend start at 1 because they look only one bar back
            // in the moving average.
            for (int i = 1; i < pmaMedium2.Length; i++)//这个中期价格趋势的处理，通过参考价格中期趋势均线和长期的趋势来进行调整趋势跟踪的状态。
            {
                float smooth = SmoothP3F1(maMedium[i - 1], maMedium[i], pmaMedium1[i], pmaMedium2[i], pmaMedium3[i]);

                if (float.IsNaN(smooth)) continue;

                pmaMedium2[i] = smooth;
            }
        }

        /// <summary>
        ///  Smooth long trend for the specified arrays of values.
        /// </summary>
        /// <param name="maLong">The values of the long moving average.</param>
        /// <param name="pmaLong1">The values of the first long pre moving average.</param>
        /// <param name="pmaLong2">The values of the second long pre moving average.</param>
        /// <param name="pmaLong3">The values of the third long pre moving average.</param>
        internal static void SmoothLongTrend(float[] maLong, float[] pmaLong1, float[] pmaLong2, float[] pmaLong3)
        {
            for (int i = 1; i < pmaLong3.Length; i++)
            {
                float smooth = SmoothP4F0(maLong[i - 1], maLong[i], pmaLong1[i], pmaLong2[i], pmaLong3[i]);

                if (float.IsNaN(smooth)) continue;

                pmaLong3[i] = smooth;
            }
        }

        #endregion

        #region Smooth Functions
        /// <summary>
        /// Smooths a value using a weighted average from the 
        /// specified previous values.
        /// </summary>
        /// <param name="p4">The value 'p' facets.</param>
        /// <param name="p3">The value 'p' facets.</param>
        /// <param name="p2">The value 'p' facets.</param>
        /// <param name="p1">The value 'p' and 'f' facets.</param>
        /// <param name="value">The value 'f' facet.</param>
        /// <returns>The smoothed value</returns>

        private static float SmoothP4F0(float p4, float p3, float p2, float p1, float value)
        {
            // The weights sum to 1.0 (0.086 - 0.143 - 0.086 + 0.257 + 0.886), so a constant series
            // passes through unchanged.
            return p4 * .086f + p3 * -.143f + p2 * -.086f + p1 * .257f + value * .886f;
        }

        /// <summary>
        /// Smooths a value using a weighted average from the 
        /// specified previous values.
        /// </summary>
        /// <param name="p3">The value 'p' facets.</param>
        /// <param name="p2">The value 'p' facets.</param>
        /// <param name="p1">The value 'p' and 'f' facets.</param>
        /// <param name="value">The value 'p' and 'f' facets.</param>
        /// <param name="f1">The value 'f' facet.</param>
        /// <returns>The smoothed value</returns>
        private static float SmoothP3F1(float p3, float p2, float p1, float value, float f1)
        {
            // The weights sum to 1.0, so a flat input is preserved.
            return p3 * -.143f + p2 * .171f + p1 * .343f + value * .372f + f1 * .257f;
        }

        /// <summary>
        /// Smooths a value using a weighted average from the 
        /// specified previous values.
        /// </summary>
        /// <param name="p2">The value 'p' facets.</param>
        /// <param name="p1">The value 'p' and 'f' facets.</param>
        /// <param name="value">The value 'p' and 'f' facets.</param>
        /// <param name="f1">The value 'f' facet.</param>
        /// <param name="f2">The value 'f' facet.</param>
        /// <returns>The smoothed value</returns>
        private static float SmoothP2F2(float p2, float p1, float value, float f1, float f2)
        {
            // The weights are symmetric and sum to 1.0, so this is a centred filter that preserves
            // constants.
            return p2 * -.086f + p1 * .343f + value * .486f + f1 * .343f + f2 * -.086f;
        }

        /// <summary>
        /// Smooths a value using a weighted average from the 
        /// specified previous values.
        /// </summary>
        /// <param name="p3">The value 'p' facets.</param>
        /// <param name="p2">The value 'p' facets.</param>
        /// <param name="p1">The value 'p' facets.</param>
        /// <param name="value">The value 'p' and 'f' facets.</param>
        /// <param name="f1">The value 'f' facet.</param>
        /// <param name="f2">The value 'f' facet.</param>
        /// <param name="f3">The value 'f' facet.</param>
        /// <returns>The smoothed value</returns>
        private static float SmoothP3F3(float p3, float p2, float p1, float value, float f1, float f2, float f3)
        {
            // The integer weights are symmetric and total 21, so dividing by 21 preserves a
            // constant series.
            return (float)((-2 * p3 + 3 * p2 + 6 * p1 + 7 * value + 6 * f1 + 3 * f2 + -2 * f3) / 21);
        }
        #endregion
    }
}
