using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace MarketView
{
    /// <summary>
    /// A search text box with a results popup. For each typed term it reports the changed term
    /// (TermChanged) and asks its owner to fill the results (OnFillSearchResults); a chosen
    /// result is reported as selected (click or Enter), to open (double-click or Ctrl+Enter) or for its
    /// details (Shift+Enter), and Enter with no result chosen as OnSelectionUndefined. Earlier terms
    /// are kept as a history, saved as one text separated by ';'.
    /// </summary>
    internal sealed class SearchBox : UserControl
    {
        private readonly ListBox results = new ListBox();
        private readonly Popup popup = new Popup { StaysOpen = false };
        private List<string> history = new List<string>();

        public SearchBox()
        {
            var panel = new DockPanel();
            panel.Children.Add(TextBox);
            popup.PlacementTarget = TextBox;
            popup.Child = results;
            panel.Children.Add(popup);
            Content = panel;

            TextBox.TextChanged += (s, e) => HandleTermChanged();
            TextBox.PreviewKeyDown += HandleKeyDown;
            results.MouseLeftButtonUp += (s, e) => Choose(OnSelectionDefined);
            results.MouseDoubleClick += (s, e) => Choose(OnOpenSelection);
        }

        /// <summary>Text of the summary row added when a search finds more results than are shown.</summary>
        public static string TooManyResults => UiStrings.SearchBoxTooManyResults;

        public event EventHandler<List<AnnotatedItem>> OnFillSearchResults;
        public event EventHandler<AnnotatedItem> OnSelectionDefined;
        public event EventHandler<AnnotatedItem> OnOpenSelection;
        public event EventHandler<AnnotatedItem> OnDetailsClick;
        public event EventHandler<string> OnSelectionUndefined;

        /// <summary>Raised first for each typed term, before the other handlers run (SearchMediator).</summary>
        public event EventHandler<string> TermChanged;

        public TextBox TextBox { get; } = new TextBox();

        public string TermInput => TextBox.Text;

        public bool IsOpen
        {
            get => popup.IsOpen;
            set => popup.IsOpen = value;
        }

        /// <summary>The search history as saved: the terms separated by ';'.</summary>
        public string SearchHistory
        {
            get => string.Join(";", history);
            set => SetupHistory(value);
        }

        public IReadOnlyList<string> HistoryItems => history;

        public void SetupHistory(string savedHistory)
        {
            history = (savedHistory ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Trim()).Where(x => x.Length > 0).Distinct().ToList();
        }

        /// <summary>Re-reads the theme resources the box and its popup use.</summary>
        public void RefreshTheme()
        {
            TextBox.InvalidateVisual();
            results.Items.Refresh();
            InvalidateVisual();
        }

        private void HandleTermChanged()
        {
            TermChanged?.Invoke(this, TermInput);
            var found = new List<AnnotatedItem>();
            OnFillSearchResults?.Invoke(this, found);
            results.ItemsSource = found;
            results.DisplayMemberPath = nameof(AnnotatedItem.Text);
            popup.IsOpen = found.Count > 0;
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Down && results.Items.Count > 0)
            {
                results.SelectedIndex = Math.Min(results.SelectedIndex + 1, results.Items.Count - 1);
                e.Handled = true;
            }
            else if (e.Key == Key.Up && results.SelectedIndex > 0)
            {
                results.SelectedIndex--;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                popup.IsOpen = false;
            }
            else if (e.Key == Key.Enter)
            {
                // Enter with no result chosen hands the typed term to the owner's own search.
                if (results.SelectedItem == null)
                    OnSelectionUndefined?.Invoke(this, TermInput);
                else
                    Choose(Keyboard.Modifiers.HasFlag(ModifierKeys.Control) ? OnOpenSelection
                        : Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) ? OnDetailsClick : OnSelectionDefined);
                e.Handled = true;
            }
        }

        private void Choose(EventHandler<AnnotatedItem> handler)
        {
            if (!(results.SelectedItem is AnnotatedItem item) || item.Data == null)
                return;
            popup.IsOpen = false;
            if (!string.IsNullOrWhiteSpace(TermInput))
            {
                history.Remove(TermInput);
                history.Insert(0, TermInput);
            }
            handler?.Invoke(this, item);
        }
    }
}
