/*
 * Attached properties that set an element's Visibility from a bound value. Each property's change
 * callback reduces the value to a bool? and passes it, with the element and a target state, to one
 * of two shared helpers. VisibilityChanged applies the given Visibility when the value matches and
 * otherwise makes the element Visible. VisibilityWhenTrueChanged follows the same rule but falls
 * back to Hidden. WPF runs these callbacks only when the effective value changes, so a registered
 * default never acts on its own, and an element that never sets a property keeps its own
 * Visibility. The properties share no state, so on an element that sets several of them, the most
 * recent change wins.
 */
using System.Windows;

namespace Utility.Wpf
{
    public static class BooleanVisibility
    {
        /// <summary>
        /// A null value reaches the helper as null, which never equals false, so null leaves the
        /// element Visible and only false collapses it.
        /// </summary>
        public static readonly DependencyProperty CollapsedWhenFalseProperty =
            DependencyProperty.RegisterAttached("CollapsedWhenFalse", typeof(bool?), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, e.NewValue as bool?, false, Visibility.Collapsed)));

        public static bool? GetCollapsedWhenFalse(UIElement uiElement)
        {
            return (bool?)uiElement.GetValue(CollapsedWhenFalseProperty);
        }

        public static void SetCollapsedWhenFalse(UIElement uiElement, bool? value)
        {
            uiElement.SetValue(CollapsedWhenFalseProperty, value);
        }

        /// <summary>
        /// The == true comparison folds null into false, so both false and null collapse the
        /// element and only true shows it.
        /// </summary>
        public static readonly DependencyProperty CollapsedWhenFalseOrNullProperty =
            DependencyProperty.RegisterAttached("CollapsedWhenFalseOrNull", typeof(bool?), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, ((bool?)(e.NewValue)) == true, false, Visibility.Collapsed)));

        public static bool? GetCollapsedWhenFalseOrNull(UIElement uiElement)
        {
            return (bool?)uiElement.GetValue(CollapsedWhenFalseOrNullProperty);
        }

        public static void SetCollapsedWhenFalseOrNull(UIElement uiElement, bool? value)
        {
            uiElement.SetValue(CollapsedWhenFalseOrNullProperty, value);
        }

        /// <summary>
        /// Accepts any object: null gives false and collapses the element, while any non-null
        /// value, including false or an empty string, shows it.
        /// </summary>
        public static readonly DependencyProperty CollapsedWhenNullProperty =
            DependencyProperty.RegisterAttached("CollapsedWhenNull", typeof(object), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, e.NewValue != null, false, Visibility.Collapsed)));

        public static object GetCollapsedWhenNull(UIElement uiElement)
        {
            return uiElement.GetValue(CollapsedWhenNullProperty);
        }

        public static void SetCollapsedWhenNull(UIElement uiElement, object value)
        {
            uiElement.SetValue(CollapsedWhenNullProperty, value);
        }

        /// <summary>
        /// The reverse of CollapsedWhenNull: any non-null value gives true, which matches when and
        /// collapses the element, and setting the property back to null makes it Visible.
        /// </summary>
        public static readonly DependencyProperty CollapsedWhenAssignedProperty =
            DependencyProperty.RegisterAttached("CollapsedWhenAssigned", typeof(object), typeof(BooleanVisibility),
                new PropertyMetadata(false, (s, e) => VisibilityChanged((UIElement)s, e.NewValue != null, true, Visibility.Collapsed)));

        public static object GetCollapsedWhenAssigned(UIElement uiElement)
        {
            return uiElement.GetValue(CollapsedWhenAssignedProperty);
        }

        public static void SetCollapsedWhenAssigned(UIElement uiElement, object value)
        {
            uiElement.SetValue(CollapsedWhenAssignedProperty, value);
        }

        /// <summary>
        /// Registered as a non-nullable bool, so the cast in the callback never sees null. True
        /// collapses the element and false shows it.
        /// </summary>
        public static readonly DependencyProperty CollapsedWhenTrueProperty =
            DependencyProperty.RegisterAttached("CollapsedWhenTrue", typeof(bool), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, (bool)e.NewValue, true, Visibility.Collapsed)));

        public static bool GetCollapsedWhenTrue(UIElement uiElement)
        {
            return (bool)uiElement.GetValue(CollapsedWhenTrueProperty);
        }

        public static void SetCollapsedWhenTrue(UIElement uiElement, bool value)
        {
            uiElement.SetValue(CollapsedWhenTrueProperty, value);
        }

        /// <summary>
        /// Follows the CollapsedWhenFalse rule but uses Hidden, so a hidden element keeps its
        /// layout space. Null leaves the element Visible.
        /// </summary>
        public static readonly DependencyProperty HiddenWhenFalseProperty =
            DependencyProperty.RegisterAttached("HiddenWhenFalse", typeof(bool?), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, e.NewValue as bool?, false, Visibility.Hidden)));

        public static bool? GetHiddenWhenFalse(UIElement uiElement)
        {
            return (bool?)uiElement.GetValue(HiddenWhenFalseProperty);
        }

        public static void SetHiddenWhenFalse(UIElement uiElement, bool? value)
        {
            uiElement.SetValue(HiddenWhenFalseProperty, value);
        }

        /// <summary>
        /// Null counts as false, so false and null both hide the element with its space kept, and
        /// only true shows it.
        /// </summary>
        public static readonly DependencyProperty HiddenWhenFalseOrNullProperty =
            DependencyProperty.RegisterAttached("HiddenWhenFalseOrNull", typeof(bool?), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, ((bool?)(e.NewValue)) == true, false, Visibility.Hidden)));

        public static bool? GetHiddenWhenFalseOrNull(UIElement uiElement)
        {
            return (bool?)uiElement.GetValue(HiddenWhenFalseOrNullProperty);
        }

        public static void SetHiddenWhenFalseOrNull(UIElement uiElement, bool? value)
        {
            uiElement.SetValue(HiddenWhenFalseOrNullProperty, value);
        }

        /// <summary>
        /// A null value hides the element, and any non-null value shows it.
        /// </summary>
        public static readonly DependencyProperty HiddenWhenNullProperty =
            DependencyProperty.RegisterAttached("HiddenWhenNull", typeof(object), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, e.NewValue != null, false, Visibility.Hidden)));

        public static object GetHiddenWhenNull(UIElement uiElement)
        {
            return uiElement.GetValue(HiddenWhenNullProperty);
        }

        public static void SetHiddenWhenNull(UIElement uiElement, object value)
        {
            uiElement.SetValue(HiddenWhenNullProperty, value);
        }

        /// <summary>
        /// True hides the element and false shows it. The element's layout slot stays reserved in
        /// both cases.
        /// </summary>
        public static readonly DependencyProperty HiddenWhenTrueProperty =
            DependencyProperty.RegisterAttached("HiddenWhenTrue", typeof(bool), typeof(BooleanVisibility),
                new PropertyMetadata(true, (s, e) => VisibilityChanged((UIElement)s, (bool)e.NewValue, true, Visibility.Hidden)));

        public static bool GetHiddenWhenTrue(UIElement uiElement)
        {
            return (bool)uiElement.GetValue(HiddenWhenTrueProperty);
        }

        public static void SetHiddenWhenTrue(UIElement uiElement, bool value)
        {
            uiElement.SetValue(HiddenWhenTrueProperty, value);
        }

        /// <summary>
        /// Uses the second helper, so the fallback is Hidden rather than Visible: true shows the
        /// element, while false and null both hide it, because null compares unequal to true.
        /// </summary>
        public static readonly DependencyProperty VisibleWhenTrueProperty =
            DependencyProperty.RegisterAttached("VisibleWhenTrue", typeof(bool?), typeof(BooleanVisibility),
                new PropertyMetadata(false, (s, e) => VisibilityWhenTrueChanged((UIElement)s, e.NewValue as bool?, true, Visibility.Visible)));

        public static bool? GetVisibleWhenTrue(UIElement uiElement)
        {
            return (bool?)uiElement.GetValue(VisibleWhenTrueProperty);
        }

        public static void SetVisibleWhenTrue(UIElement uiElement, bool? value)
        {
            uiElement.SetValue(VisibleWhenTrueProperty, value);
        }

        /// <summary>
        /// Uses lifted equality between a bool? and a bool, so null never matches: for example,
        /// value null, when false, set Collapsed ends with Visible. Each outcome writes Visibility
        /// as a local value, which outranks style setters and triggers.
        /// </summary>
        private static void VisibilityChanged(UIElement element, bool? value, bool when, Visibility set)
        {
            if (value == when)
            {
                element.Visibility = set;
            }
            else
            {
                element.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Mirrors VisibilityChanged, except the non-matching branch hides the element instead of
        /// showing it. VisibleWhenTrue is its only caller.
        /// </summary>
        private static void VisibilityWhenTrueChanged(UIElement element, bool? value, bool when, Visibility set)
        {
            if (value == when)
            {
                element.Visibility = set;
            }
            else
            {
                element.Visibility = Visibility.Hidden;
            }
        }
    }
}
