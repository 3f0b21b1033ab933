/*
 * A menu item whose submenu opens only when the pointer enters the template part
 * "overButtonBorder" or the Right key is pressed; any other opening is closed again by the
 * SubmenuOpened handler. The private flag _isSubmenuOpen links these handlers: the activation and
 * key handlers set it, and the leave and closed handlers clear it. A left press anywhere in the
 * item walks up the visual tree to the enclosing menu item and runs its command. That walk stops
 * at the border or triangle, so pressing the arrow area runs nothing. OnApplyTemplate must find
 * the border for hover opening to work.
 */
namespace MarketView
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    internal class SubmenuMenuItem : MenuItem
    {
        /// <summary>
        /// Permission flag checked when the submenu opens; it is separate from the IsSubmenuOpen
        /// property.
        /// </summary>
        private bool _isSubmenuOpen;
        /// <summary>
        /// Template parts; each stays null if the template has no part of that name and type.
        /// </summary>
        private Border overButtonBorder;
        private Path overTriangle;

        static SubmenuMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SubmenuMenuItem), new 
                FrameworkPropertyMetadata(typeof(SubmenuMenuItem)));
        }

        public SubmenuMenuItem()
        {
            this.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(this.HandlePreviewMouseLeftButtonDown);
            this.PreviewKeyDown += new KeyEventHandler(this.HandleMenuItemPreviewKeyDown);
            this.SubmenuOpened += new RoutedEventHandler(this.HandleSubMenuOpened);
            this.SubmenuClosed += new RoutedEventHandler(this.HandleSubMenuClosed);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.overButtonBorder = this.GetTemplateChild("overButtonBorder") as Border;
            this.overTriangle = this.GetTemplateChild("overTriangle") as Path;
            if (this.overButtonBorder != null)
            {
                this.overButtonBorder.MouseEnter += new MouseEventHandler(this.HandleSubmenuActivationAreaEnter);
                this.overButtonBorder.MouseLeave += new MouseEventHandler(this.HandleSubmenuActivationAreaLeave);
            }
        }

        private void HandleSubmenuActivationAreaLeave(object sender, MouseEventArgs e)
        {
            // Only the permission is withdrawn; an open submenu stays open, but any later opening
            // is closed until the area is entered again.
            this._isSubmenuOpen = false;
        }

        private void HandleSubmenuActivationAreaEnter(object sender, MouseEventArgs e)
        {
            // The flag is assigned first, so it is already true when setting IsSubmenuOpen raises
            // SubmenuOpened, and the open is not cancelled.
            this.IsSubmenuOpen = this._isSubmenuOpen = true;
        }

        private void HandleSubMenuClosed(object sender, RoutedEventArgs e)
        {
            this._isSubmenuOpen = false;
        }

        private void HandleSubMenuOpened(object sender, RoutedEventArgs e)
        {
            // Cancels any opening that the activation area or Right key did not permit, such as
            // the base item's own hover or click.
            if (!this._isSubmenuOpen)
            {
                this.IsSubmenuOpen = false;
            }
        }

        /// <summary>
        /// Acts as a filter on each step of the upward walk: returning null for the arrow border or
        /// triangle ends the walk before any menu item is found.
        /// </summary>
        private DependencyObject GetVisualParent(object childObject)
        {
            Border thumb = childObject as Border;
            if ((thumb != null) && (thumb == this.overButtonBorder))
            {
                return null;
            }
            if (childObject is Path && (((Path)childObject) == this.overTriangle))
            {
                return null;
            }
            return childObject as DependencyObject;
        }

        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = this.GetVisualParent(e.OriginalSource);
            // Stops at the first MenuItem of any kind; if that item is not a SubmenuMenuItem, or
            // the tree runs out, nothing is executed.
            while ((!(parent is System.Windows.Controls.MenuItem) && (parent != null)))
            {
                parent = this.GetVisualParent(VisualTreeHelper.GetParent(parent));
            }
            SubmenuMenuItem parentMenuItem = parent as SubmenuMenuItem;
            if (parentMenuItem != null && parentMenuItem.Command != null)
            {
                parentMenuItem.Command.Execute(parentMenuItem.CommandParameter);
            }
            // Every left press is marked handled, even when no command ran, so the base MenuItem
            // click behaviour does not happen.
            e.Handled = true;
        }

        private void HandleMenuItemPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Right)
            {
                // The key is left unhandled, so the base item opens the submenu itself, and the
                // flag stops that opening from being cancelled.
                this._isSubmenuOpen = true;
            }
            else if (e.Key == Key.Return && this.Command != null)
            {
                this.Command.Execute(CommandParameter);
                e.Handled = true;
            }
        }

        private void HandleMenuItemMouseEnter(object sender, MouseEventArgs e)
        {
            this.IsSubmenuOpen = false;
        }

        private void HandleLostFocus(object sender, RoutedEventArgs e)
        {
            this.IsSubmenuOpen = false;
        }
    }
}
