/*
 * Extension that replaces the selected text of a TextBox, or inserts at the selection start when
 * nothing is selected, and then clears the selection.
 */
using System.Windows.Controls;
using Utility.Helpers;

namespace Utility.Wpf.Helpers
{
    public static class TextBoxHelper
    {
        public static void ReplaceSelection(this TextBox textBox, string replaceText)
        {
            if (!StringHelper.IsEmpty(replaceText))
            {
                var text = textBox.Text;
                var selectionStart = textBox.SelectionStart;
                var caretIndex = textBox.CaretIndex;
                var newText = text.Substring(0, selectionStart) + replaceText + text.Substring(selectionStart + textBox.SelectionLength);
                textBox.Text = newText;
                // The caret moves forward by the inserted length from its previous index, not from
                // the selection start.
                textBox.CaretIndex = caretIndex + replaceText.Length;
                textBox.SelectionLength = 0;
            }
        }
    }
}
