/*
 * Declares three WPF attached properties that describe an indicator list: whether deleting is
 * allowed, whether moving is allowed, and a header string. Each is registered with the Inherits
 * option, so a value set on an ancestor element reaches every descendant that has no value of its
 * own. The defaults are false, false and an empty string. Each Get/Set pair is the static accessor
 * that XAML attached-property syntax needs.
 */
namespace ModelView.Views.Controls {
    /// <summary>
    /// 指标列表属性
    /// </summary>
    public static class IndicatorListProperties {
        #region 是否允许删除指标
        /// <summary>
        /// 是否允许删除指标
        /// </summary>
        public readonly static System.Windows.DependencyProperty AllowDeleteProperty = System.Windows.DependencyProperty.RegisterAttached(@"AllowDelete", typeof(bool), typeof(IndicatorListProperties), new System.Windows.FrameworkPropertyMetadata(false, System.Windows.FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// 是否允许删除指标
        /// </summary>
        /// <param name="target"></param>
        /// <returns>允许删除指标返回<see langword="true"/></returns>
        public static bool GetAllowDelete(System.Windows.DependencyObject target) {
            // The cast cannot fail because the property is registered as bool. With no local
            // value, this returns the value inherited from the nearest ancestor, or false if none.
            return (bool)target.GetValue(AllowDeleteProperty);
        }
        /// <summary>
        /// 是否允许删除指标
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value">允许删除指标返回<see langword="true"/></param>
        public static void SetAllowDelete(System.Windows.DependencyObject target, bool value) {
            // Sets a local value on target. It overrides any inherited value and in turn flows
            // down to target's children.
            target.SetValue(AllowDeleteProperty, value);
        }
        #endregion
        #region 是否允许移动指标
        /// <summary>
        /// 是否允许移动指标
        /// </summary>
        public readonly static System.Windows.DependencyProperty AllowMoveProperty = System.Windows.DependencyProperty.RegisterAttached(@"AllowMove", typeof(bool), typeof(IndicatorListProperties), new System.Windows.FrameworkPropertyMetadata(false, System.Windows.FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// 是否允许移动指标
        /// </summary>
        /// <param name="target"></param>
        /// <returns>允许移动指标返回<see langword="true"/></returns>
        public static bool GetAllowMove(System.Windows.DependencyObject target) {
            // Works like GetAllowDelete: the nearest ancestor's value is inherited, and the
            // default is false.
            return (bool)target.GetValue(AllowMoveProperty);
        }
        /// <summary>
        /// 是否允许移动指标
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value">允许移动指标返回<see langword="true"/></param>
        public static void SetAllowMove(System.Windows.DependencyObject target, bool value) {
            // A value set on a container enables moving for every nested element that does not set
            // its own.
            target.SetValue(AllowMoveProperty, value);
        }
        #endregion
        #region 标题
        /// <summary>
        /// 标题
        /// </summary>
        public readonly static System.Windows.DependencyProperty HeaderProperty = System.Windows.DependencyProperty.RegisterAttached(@"Header", typeof(string), typeof(IndicatorListProperties), new System.Windows.FrameworkPropertyMetadata(string.Empty, System.Windows.FrameworkPropertyMetadataOptions.Inherits));
        /// <summary>
        /// 标题
        /// </summary>
        /// <param name="target"></param>
        /// <returns>标题</returns>
        public static string GetHeader(System.Windows.DependencyObject target) {
            // Returns string.Empty when no element in the chain sets a value. It can return null
            // if SetHeader stored null.
            return (string)target.GetValue(HeaderProperty);
        }
        /// <summary>
        /// 标题
        /// </summary>
        /// <param name="target"></param>
        /// <param name="value">标题</param>
        public static void SetHeader(System.Windows.DependencyObject target, string value) {
            // A string property accepts null, so the value is not checked here.
            target.SetValue(HeaderProperty, value);
        }
        #endregion
    }
}
