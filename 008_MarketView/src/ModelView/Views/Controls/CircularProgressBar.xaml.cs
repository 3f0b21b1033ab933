/*
 * Starts the "spin" storyboard from the control's XAML resources whenever the control becomes
 * visible and stops it when hidden; Animate can also be called directly with the desired state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace ModelView.Views.Controls
{
    public partial class CircularProgressBar : UserControl
    {
        private readonly Storyboard _storyboard;

        public CircularProgressBar()
        {
            InitializeComponent();
            // The resource must exist and be a Storyboard, or the cast or later Begin call fails.
            _storyboard = (Storyboard) Resources["spin"];
            IsVisibleChanged += HandleIsVisibleChanged;
        }

        private void HandleIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Animate(IsVisible);
        }

        public void Animate(bool value)
        {
            if (value)
            {
                _storyboard.Begin();
                return;
            }
            
            // Stop removes the animation's effect, returning animated properties to their base
            // values.
            _storyboard.Stop();
        }
    }
}
