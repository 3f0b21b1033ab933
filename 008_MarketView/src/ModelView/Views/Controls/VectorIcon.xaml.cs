/*
 * A Viewbox that exposes primary, secondary and disabled brushes for its drawing to bind to.
 * Changes to IsEnabled swap the primary and secondary brushes between normal and disabled resource
 * references. The primary brush in use at disabling is kept in a field and restored on
 * re-enabling.
 */
namespace ModelView.Views.Controls
{
    using MarketView;
    using ModelView.ViewModels;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class VectorIcon : Viewbox
    {
        /// <summary>
        /// The primary brush saved at the last disable; it stays null until the icon has been
        /// disabled once.
        /// </summary>
        Brush enableColor;
        /// <summary>
        /// Each default brush instance is shared by every VectorIcon that does not set its own.
        /// </summary>
        public static readonly DependencyProperty PrimaryColorProperty =
            DependencyProperty.Register("PrimaryColor", typeof(Brush), typeof(VectorIcon),
            new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty SecondaryColorProperty =
            DependencyProperty.Register("SecondaryColor", typeof(Brush), typeof(VectorIcon),
            new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty DisabledColorProperty =
            DependencyProperty.Register("DisabledColor", typeof(Brush), typeof(VectorIcon),
            new PropertyMetadata(new SolidColorBrush(Colors.LightGray)));

        public VectorIcon()
        {
            // The null check covers the case where no resource is found, leaving the light gray
            // default.
            Brush disabled = (Brush)this.GetResource("foldingDisabledBackgroundBrush");
            if (disabled != null)
                DisabledColor = disabled;

            IsEnabledChanged += new DependencyPropertyChangedEventHandler(HandleEnableChanged);
        }

        public Brush PrimaryColor
        {
            get { return (Brush)GetValue(PrimaryColorProperty); }
            set { SetValue(PrimaryColorProperty, value); }
        }

        public Brush SecondaryColor
        {
            get { return (Brush)GetValue(SecondaryColorProperty); }
            set { SetValue(SecondaryColorProperty, value); }
        }

        public Brush DisabledColor
        {
            get { return (Brush)GetValue(DisabledColorProperty); }
            set { SetValue(DisabledColorProperty, value); }
        }

        private void HandleEnableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsEnabled)
            {
                // Restores the primary brush saved at the last disable; if the icon was never
                // disabled, the current one is kept.
                if (enableColor != null)
                    PrimaryColor = enableColor;
                // The secondary brush is not restored from a saved value; it is bound to this
                // resource on each enable, replacing any value set earlier.
                SetResourceReference(SecondaryColorProperty, "foldingBorderBackgroundBrush");
            }
            else
            {
                // Must be saved before the next line, because the resource reference replaces the
                // local primary value.
                enableColor = PrimaryColor;
                SetResourceReference(PrimaryColorProperty, "foldingDisabledBackgroundBrush");
                SetResourceReference(SecondaryColorProperty, "foldingDisabledBackgroundBrush");
            }
        }

    }
}
