/*
 * Lets a change made in the drop-down be undone: opening the drop-down stores SelectedColor, and
 * Escape, or a left press over an element whose text matches a resource string, writes it back.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Editors;
using MarketView;

namespace ModelView.Views.Controls
{
    public class ChartCustomLineColorPicker : XamColorPicker
    {
        #region Member Variables

        /// <summary>
        /// Null until the drop-down first opens, so a cancel before then sets SelectedColor to
        /// null.
        /// </summary>
        private Color? _valueOnEditEnter;

        #endregion //Member Variables

        #region Constructors

        /// <summary>
        /// Creates a new instance of the ChartCustomLineColorPicker class.
        /// </summary>
        public ChartCustomLineColorPicker()
        {
            // Preview (tunnelling) events reach the picker before its child elements handle the
            // input.
            this.PreviewMouseLeftButtonDown += this.HandlePreviewMouseLeftButtonDown;
            this.PreviewKeyDown += this.HandlePreviewKeyDown;
            this.DropDownOpening += this.HandleDropDownOpening;
        }

        #endregion //Constructors

        #region Methods

        #region Private
        private void HandleDropDownOpening(object sender, CancelEventArgs e)
        {
            this.StartEdit();
        }

        private void HandlePreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.CancelEdit();
        }

        private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The topmost element under the pointer, which can be a part inside the picker rather
            // than the picker itself.
            IInputElement sourceElement = Mouse.DirectlyOver;

            if (sourceElement != null)
            {
                // Compares the element's ToString text with the resource entry.
                if (sourceElement.ToString() == ResourceStrings.Lookup(200478))
                    this.CancelEdit();
            }
        }
        #endregion //Private

        #region Protected

        /// <summary>
        /// Restores the value when editing is canceled.
        /// </summary>
        protected virtual void CancelEdit()
        {
            this.SelectedColor = _valueOnEditEnter;
        }

        /// <summary>
        /// Saves the current value for use when editing is canceled.
        /// </summary>
        protected virtual void StartEdit()
        {
            // Runs on every opening, so each one replaces the earlier snapshot.
            _valueOnEditEnter = this.SelectedColor;
        }

        #endregion //Protected

        #endregion //Methods
    }
}
