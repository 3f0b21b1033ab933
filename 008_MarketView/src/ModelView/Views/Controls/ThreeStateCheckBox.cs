/*
 * A checkbox whose user toggle skips the indeterminate state: unchecked or indeterminate becomes
 * checked, and checked becomes unchecked.
 */
namespace ModelView.Views.Controls
{
    using System.Windows.Controls;

    public class ThreeStateCheckBox : CheckBox
    {
        public ThreeStateCheckBox()
        {
        }

        protected override void OnToggle()
        {
            IsChecked = (IsChecked != true);
        }
    }
}
