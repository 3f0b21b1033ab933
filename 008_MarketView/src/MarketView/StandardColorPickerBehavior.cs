/*
 * Defines an attached boolean property. Setting it to true on a XamColorPicker makes that picker's
 * first palette a fixed set of ten colors when the picker loads. Setting the property only
 * subscribes a Loaded handler. The handler detaches itself and then writes the palette, so each
 * true assignment leads to one rewrite.
 */
using System.Windows;
using System.Windows.Media;
using Infragistics.Controls.Editors;

namespace MarketView
{
	internal sealed class StandardColorPickerBehavior
	{
		public static readonly DependencyProperty IsStandardProperty = DependencyProperty.RegisterAttached(ResourceStrings.Lookup(170897), typeof(bool), typeof(StandardColorPickerBehavior), new UIPropertyMetadata(false, new PropertyChangedCallback(StandardColorPickerBehavior.IsStandardPropertyChanged)));
		public StandardColorPickerBehavior()
		{
		}
		public static bool GetIsStandard(DependencyObject obj)
		{
			return (bool)obj.GetValue(StandardColorPickerBehavior.IsStandardProperty);
		}
		public static void SetIsStandard(DependencyObject obj, bool value)
		{
			obj.SetValue(StandardColorPickerBehavior.IsStandardProperty, value);
		}
		private static void IsStandardPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			XamColorPicker xamColorPicker = sender as XamColorPicker;
			// Targets that are not pickers, and false values, are ignored. Switching back to false
			// does not restore the old palette or remove a pending handler.
			if (xamColorPicker != null && e.NewValue is bool && (bool)e.NewValue)
			{
				xamColorPicker.Loaded += StandardColorPickerBehavior.onEditorLoaded;
			}
		}
		private static void onEditorLoaded(object sender, RoutedEventArgs e)
		{
			XamColorPicker xamColorPicker = sender as XamColorPicker;
			if (xamColorPicker != null)
			{
				// Unsubscribing first stops later Loaded events, such as after the picker is
				// re-added to a visual tree, from rewriting the palette again.
				xamColorPicker.Loaded -= StandardColorPickerBehavior.onEditorLoaded;
				StandardColorPickerBehavior.applyStandardPalette(xamColorPicker);
			}
		}
		private static void applyStandardPalette(XamColorPicker editor)
		{
			// This needs ColorPalettes to hold at least one palette, or index 0 throws. Any colors
			// already in that palette are discarded.
			editor.ColorPalettes[0].Colors.Clear();
			editor.ColorPalettes[0].Colors.Add(Colors.Black);
			editor.ColorPalettes[0].Colors.Add(Colors.White);
			editor.ColorPalettes[0].Colors.Add(Colors.Red);
			editor.ColorPalettes[0].Colors.Add(Colors.Orange);
			editor.ColorPalettes[0].Colors.Add(Colors.Yellow);
			editor.ColorPalettes[0].Colors.Add(Colors.Green);
			editor.ColorPalettes[0].Colors.Add(Colors.Blue);
			editor.ColorPalettes[0].Colors.Add(Colors.Purple);
			editor.ColorPalettes[0].Colors.Add(Colors.Gray);
			editor.ColorPalettes[0].Colors.Add(Colors.Brown);
			// A palette the picker already has is kept; only a missing current palette is set to
			// the rewritten first one.
			if (editor.CurrentPalette == null)
			{
				editor.CurrentPalette = editor.ColorPalettes[0];
			}
			editor.ShowDerivedColorPalettes = true;
			editor.DerivedPalettesCount = 3;
		}
	}
}
