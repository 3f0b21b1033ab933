/*
 * Defines attached properties that put display text, an image, colour brushes, width values and a
 * double-click command on any WPF element. Description, Header and Image inherit down the element
 * tree. The others hold plain per-element values with fixed defaults. Setting
 * MouseDoubleClickCommand hooks the Control's MouseDoubleClick event. The shared handler then
 * reads the command and its parameter from the clicked element at click time, and runs the command
 * only when an ancestor binds the grid's ShowEditControlDialog command.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System;
using System.Windows.Media;
using System.Linq;

namespace MarketView
{
	#region ItemAttachedProperties
	/// <summary>
	/// All members are static and store their values on the target element through the property
	/// system, not on an instance of this class.
	/// </summary>
	internal sealed class ItemAttachedProperties : DependencyObject
	{
		/// <summary>
		/// A null element is ignored rather than throwing, whereas the brush, style and width
		/// accessors call the element directly.
		/// </summary>
		public static void SetDescription(DependencyObject element, string value)
		{
			if (element != null)
			{
				element.SetValue(DescriptionProperty, value);
			}
		}
	
		/// <summary>
		/// Returns null for a null element. Otherwise it returns the local or inherited value, or
		/// string.Empty when neither the element nor any ancestor has set it.
		/// </summary>
		public static string GetDescription(DependencyObject element)
		{
			return (string)(element != null ? element.GetValue(DescriptionProperty) : null);
		}
	
		public static void SetHeader(DependencyObject element, string value)
		{
			if (element != null)
			{
				element.SetValue(HeaderProperty, value);
			}
		}
	
		/// <summary>
		/// Same null rule and inheritance as GetDescription, so a Header set on a container is seen
		/// by its descendants.
		/// </summary>
		public static string GetHeader(DependencyObject element)
		{
			return (string)(element != null ? element.GetValue(HeaderProperty) : null);
		}
	
		public static void SetImage(DependencyObject element, ImageSource value)
		{
			if (element != null)
			{
				element.SetValue(ImageProperty, value);
			}
		}
	
		public static ImageSource GetImage(DependencyObject element)
		{
			// Yields null both for a null element and for an unset image, since the registered
			// default is null.
			return (ImageSource)(element != null ? element.GetValue(ImageProperty) : null);
		}
	
		/// <summary>
		/// The handler is attached only on a change from null to a command, and detached only on a
		/// change from a command to null. Replacing one command with another keeps the existing
		/// subscription, so the handler is never added twice. That is enough because the handler
		/// reads the current command at click time.
		/// </summary>
		private static void OnMouseDoubleClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			ICommand commandOld = args.OldValue as ICommand;
			ICommand commandNew = args.NewValue as ICommand;
	
			if (commandOld == null && commandNew == null)
			{
				return;
			}
			else if (commandOld != null && commandNew != null)
			{
				return;
			}
	
			Control control = d as Control;
	
			if (commandOld != null)
			{
				// Detaching uses the same static method that was attached, so the earlier
				// subscription is removed.
				control.MouseDoubleClick -= ItemAttachedProperties.HandleMouseDoubleClick;
			}
	
			if (commandNew != null)
			{
				control.MouseDoubleClick += ItemAttachedProperties.HandleMouseDoubleClick;
			}
		}
	
		/// <summary>
		/// One handler serves every element that has the command set, and the element is identified
		/// through sender.
		/// </summary>
		private static void HandleMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DependencyObject senderControl = sender as DependencyObject;
	
			// Read at click time rather than at subscription, so a replaced command or parameter
			// takes effect on the next click.
			ICommand command = senderControl.GetValue(ItemAttachedProperties.MouseDoubleClickCommandProperty) as ICommand;
			object parameter = senderControl.GetValue(ItemAttachedProperties.MouseDoubleClickCommandParameterProperty);
	
			// One parent is taken here and another at the top of each loop pass before the test,
			// so the first element tested is the sender's grandparent. The walk stops at the first
			// UIElement whose CommandBindings hold ShowEditControlDialog. If it reaches the root
			// instead, nothing runs and the event stays unhandled.
			DependencyObject control = VisualTreeHelper.GetParent(senderControl);
	
			while (control != null)
			{
				control = VisualTreeHelper.GetParent(control);
				UIElement cntrl = control as UIElement;
				if (cntrl != null && cntrl.CommandBindings.OfType<CommandBinding>().FirstOrDefault(p => p.Command == Infragistics.Windows.DataPresenter.DataGridCommands.ShowEditControlDialog) != null)
				{
					// Only a ClickCount of exactly 2 runs the command. Any other count still
					// reaches the Handled line below.
					if (e.ClickCount == 2)
					{
						// A RoutedCommand is executed with the found ancestor as its target, so
						// routing starts at that ancestor and its bindings. Any other ICommand is
						// simply called with the parameter.
						RoutedCommand routedCommand = command as RoutedCommand;
						if (routedCommand != null)
						{
							routedCommand.Execute(parameter, cntrl);
						}
						else
						{
							command.Execute(parameter);
						}
					}
	
					// Set whenever a matching ancestor exists, even when the command did not run,
					// so the double-click stops bubbling here.
					e.Handled = true;
					return;
				}
			}
		}
	
		/// <summary>
		/// Calls obj directly, so a null obj throws, unlike the Description, Header and Image
		/// accessors. An unset element reads Brushes.Pink.
		/// </summary>
		public static System.Windows.Media.Brush GetNegativeBrush(DependencyObject obj)
		{
			return (System.Windows.Media.Brush)obj.GetValue(ItemAttachedProperties.NegativeBrushProperty);
		}
	
		public static void SetNegativeBrush(DependencyObject obj, System.Windows.Media.Brush value)
		{
			obj.SetValue(ItemAttachedProperties.NegativeBrushProperty, value);
		}
	
		/// <summary>
		/// An unset element reads Brushes.White.
		/// </summary>
		public static System.Windows.Media.Brush GetNeutralBrush(DependencyObject obj)
		{
			return (System.Windows.Media.Brush)obj.GetValue(ItemAttachedProperties.NeutralBrushProperty);
		}
	
		public static void SetNeutralBrush(DependencyObject obj, System.Windows.Media.Brush value)
		{
			obj.SetValue(ItemAttachedProperties.NeutralBrushProperty, value);
		}
	
		/// <summary>
		/// The default is a boxed false, so the unboxing cast also works on an element that never
		/// had the value set.
		/// </summary>
		public static bool GetIsCustomStyle(DependencyObject obj)
		{
			return (bool)obj.GetValue(ItemAttachedProperties.IsCustomStyleProperty);
		}
	
		public static void SetIsCustomStyle(DependencyObject obj, bool value)
		{
			obj.SetValue(ItemAttachedProperties.IsCustomStyleProperty, value);
		}
	
		/// <summary>
		/// An unset element returns double.NaN, which marks a missing factor apart from every real
		/// number. Test it with double.IsNaN, because NaN compares unequal even to itself.
		/// </summary>
		public static double GetWidthFactor(DependencyObject obj)
		{
			return (double)obj.GetValue(ItemAttachedProperties.WidthFactorProperty);
		}
	
		public static void SetWidthFactor(DependencyObject obj, double value)
		{
			obj.SetValue(ItemAttachedProperties.WidthFactorProperty, value);
		}
	
		/// <summary>
		/// Also NaN by default. This accessor only stores and reads the value and derives nothing
		/// from WidthFactor.
		/// </summary>
		public static double GetWidthAfterFactorApplied(DependencyObject obj)
		{
			return (double)obj.GetValue(ItemAttachedProperties.WidthAfterFactorAppliedProperty);
		}
	
		public static void SetWidthAfterFactorApplied(DependencyObject obj, double value)
		{
			obj.SetValue(ItemAttachedProperties.WidthAfterFactorAppliedProperty, value);
		}
	
		/// <summary>
		/// Same Pink default as NegativeBrush, but typed as SolidColorBrush, so the cast here
		/// returns a brush whose Color can be read directly.
		/// </summary>
		public static System.Windows.Media.SolidColorBrush GetNegativeBrush2(DependencyObject obj)
		{
			return (System.Windows.Media.SolidColorBrush)obj.GetValue(ItemAttachedProperties.NegativeBrush2Property);
		}
	
		public static void SetNegativeBrush2(DependencyObject obj, System.Windows.Media.SolidColorBrush value)
		{
			obj.SetValue(ItemAttachedProperties.NegativeBrush2Property, value);
		}
	
		/// <summary>
		/// An unset element reads Brushes.White, the same default as NeutralBrush.
		/// </summary>
		public static System.Windows.Media.SolidColorBrush GetPositiveBrush2(DependencyObject obj)
		{
			return (System.Windows.Media.SolidColorBrush)obj.GetValue(ItemAttachedProperties.PositiveBrush2Property);
		}
	
		public static void SetPositiveBrush2(DependencyObject obj, System.Windows.Media.SolidColorBrush value)
		{
			obj.SetValue(ItemAttachedProperties.PositiveBrush2Property, value);
		}
		
		// Element: Description | Type: string
		public static DependencyProperty DescriptionProperty = DependencyProperty.RegisterAttached("Description", typeof(string), typeof(ItemAttachedProperties), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits));
	
		// Element: Header | Type: string
		public static DependencyProperty HeaderProperty = DependencyProperty.RegisterAttached("Header", typeof(string), typeof(ItemAttachedProperties), new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.Inherits));
	
		// Element: Image | Type: ImageSource
		public static DependencyProperty ImageProperty = DependencyProperty.RegisterAttached("Image", typeof(ImageSource), typeof(ItemAttachedProperties), new FrameworkPropertyMetadata(null as ImageSource, FrameworkPropertyMetadataOptions.Inherits));
	
		// Element: MouseDoubleClickCommand | Type: System.Windows.Input.ICommand
		public static DependencyProperty MouseDoubleClickCommandProperty = DependencyProperty.RegisterAttached("MouseDoubleClickCommand", typeof(ICommand), typeof(ItemAttachedProperties), new PropertyMetadata(null as ICommand, new PropertyChangedCallback(OnMouseDoubleClickCommandChanged)));
	
		// Element: MouseDoubleClickCommandParameter | Type: object
		public static DependencyProperty MouseDoubleClickCommandParameterProperty = DependencyProperty.RegisterAttached("MouseDoubleClickCommandParameter", typeof(object), typeof(ItemAttachedProperties), new PropertyMetadata(null as object));
	
		// Element: NegativeBrush | Type: System.Windows.Media.Brush
		public static readonly DependencyProperty NegativeBrushProperty = DependencyProperty.RegisterAttached("NegativeBrush", typeof(System.Windows.Media.Brush), typeof(ItemAttachedProperties), new PropertyMetadata(System.Windows.Media.Brushes.Pink));
	
		// Element: NeutralBrush | Type: System.Windows.Media.Brush
		public static readonly DependencyProperty NeutralBrushProperty = DependencyProperty.RegisterAttached("NeutralBrush", typeof(System.Windows.Media.Brush), typeof(ItemAttachedProperties), new PropertyMetadata(System.Windows.Media.Brushes.White));
	
		// Element: IsCustomStyle | Type: bool
		public static readonly DependencyProperty IsCustomStyleProperty = DependencyProperty.RegisterAttached("IsCustomStyle", typeof(bool), typeof(ItemAttachedProperties), new PropertyMetadata((object)false));
	
		// Element: WidthFactor | Type: double
		public static readonly DependencyProperty WidthFactorProperty = DependencyProperty.RegisterAttached("WidthFactor", typeof(double), typeof(ItemAttachedProperties), new PropertyMetadata((object)(double.NaN)));

		// Element: WidthAfterFactorApplied | Type: double
		public static readonly DependencyProperty WidthAfterFactorAppliedProperty = DependencyProperty.RegisterAttached("WidthAfterFactorApplied", typeof(double), typeof(ItemAttachedProperties), new PropertyMetadata((object)(double.NaN)));
	
		// Element: NegativeBrush2 | Type: System.Windows.Media.SolidColorBrush
		public static readonly DependencyProperty NegativeBrush2Property = DependencyProperty.RegisterAttached("NegativeBrush2", typeof(System.Windows.Media.SolidColorBrush), typeof(ItemAttachedProperties), new PropertyMetadata(System.Windows.Media.Brushes.Pink));
	
		// Element: PositiveBrush2 | Type: System.Windows.Media.SolidColorBrush
		public static readonly DependencyProperty PositiveBrush2Property = DependencyProperty.RegisterAttached("PositiveBrush2", typeof(System.Windows.Media.SolidColorBrush), typeof(ItemAttachedProperties), new PropertyMetadata(System.Windows.Media.Brushes.White));
	
	}
	#endregion ItemAttachedProperties
}
