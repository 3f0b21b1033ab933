/*
 * A multi-select drop-down control that shows the selected options as one comma-joined summary
 * text and filters the visible list through a search box. Assigning Options moves change
 * subscriptions from the old list's items to the new list's items, then rebuilds both the summary
 * text and the filtered ViewOptions. When any option changes, the summary is refreshed and
 * OptionsChanged is raised. Typing in the search box rebuilds only ViewOptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Utility.Helpers;

namespace MarketView
{
	internal sealed partial class MultiSelectComboBox
	{
		static MultiSelectComboBox()
		{
			LabelTextProperty = DependencyProperty.Register("LabelText", typeof(string), typeof(MultiSelectComboBox));
			OptionsTextProperty = DependencyProperty.Register("OptionsText", typeof(string), typeof(MultiSelectComboBox));
			// Options is the only property with a change callback, and its default is an empty
			// list; the other three properties are plain storage read by the markup.
			OptionsProperty = DependencyProperty.Register("Options", typeof(List<SelectableOption>), typeof(MultiSelectComboBox), new PropertyMetadata(new List<SelectableOption>(), (d, e) => OptionsPropertyChanged((MultiSelectComboBox) d, e)));
			ViewOptionsProperty = DependencyProperty.Register("ViewOptions", typeof(List<SelectableOption>), typeof(MultiSelectComboBox));
		}

		public static readonly DependencyProperty LabelTextProperty;
		public static readonly DependencyProperty OptionsTextProperty;
		public static readonly DependencyProperty OptionsProperty;
		public static readonly DependencyProperty ViewOptionsProperty;

		public event EventHandler OptionsChanged;

		public MultiSelectComboBox()
		{
			InitializeComponent();
		}

		public string LabelText
		{
			get => (string) GetValue(LabelTextProperty);
			set => SetValue(LabelTextProperty, value);
		}

		public string OptionsText
		{
			get => (string) GetValue(OptionsTextProperty);
			set => SetValue(OptionsTextProperty, value);
		}

		public List<SelectableOption> Options
		{
			get => (List<SelectableOption>) GetValue(OptionsProperty);
			set => SetValue(OptionsProperty, value);
		}

		public List<SelectableOption> ViewOptions
		{
			get => (List<SelectableOption>) GetValue(ViewOptionsProperty);
			set => SetValue(ViewOptionsProperty, value);
		}

		private static void OptionsPropertyChanged(MultiSelectComboBox sender, DependencyPropertyChangedEventArgs e)
		{
			// A null old or new value counts as an empty list, so the loops simply skip it;
			// unsubscribing the old items stops options that were replaced from still updating
			// this control.
			foreach (var component in e.OldValue as List<SelectableOption> ?? new List<SelectableOption>())
				component.PropertyChanged -= sender.HandleOptionPropertyChanged;

			foreach (var component in e.NewValue as List<SelectableOption> ?? new List<SelectableOption>())
				component.PropertyChanged += sender.HandleOptionPropertyChanged;

			sender.UpdateOptionsText();
			sender.UpdateViewOptions();
		}

		/// <summary>
		/// Runs for any subscribed option's PropertyChanged; it refreshes the summary and notifies
		/// listeners but leaves ViewOptions as it is.
		/// </summary>
		private void HandleOptionPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			UpdateOptionsText();

			OptionsChanged?.Invoke(this, EventArgs.Empty);
		}

		private void UpdateOptionsText()
		{
			// Example: options A (selected), B and C (selected) give "A, C". With none selected
			// the text falls back to a looked-up resource string, and with no Options list it is
			// null.
			var selectedText = Options == null ? null : LinqHelper.Join(Options.Where(a => a.Selected).Select(a => a.Text), ", ");
			OptionsText = Options == null ? null : string.IsNullOrEmpty(selectedText) ? ResourceStrings.Lookup(189176) : selectedText;
		}

		private void UpdateViewOptions()
		{
			ViewOptions = Options?.Where(a => FilterMatches(a)).ToList();
		}

		/// <summary>
		/// Matching is a case-sensitive substring test on the option text; a null or empty search
		/// keeps every option.
		/// </summary>
		private bool FilterMatches(SelectableOption a)
		{
			return string.IsNullOrEmpty(SearchBox.Text) || a.Text.Contains(SearchBox.Text);
		}

		private void HandleClearSearchClick(object sender, RoutedEventArgs e)
		{
			// If the box had text, clearing it raises TextChanged, which rebuilds ViewOptions
			// through HandleSearchTextChanged.
			SearchBox.Text = null;
		}

		private void HandleSearchTextChanged(object sender, TextChangedEventArgs e)
		{
			UpdateViewOptions();
		}
	}
}
