/*
 * Handles keyboard shortcuts for the main window and switches the window to a named tiled layout.
 * OnViewKeyEvent reads the modifier state and acts directly on a fixed set of keys: focusing the
 * watchlist, earnings, dividends or options inputs, changing font size, cycling themes and showing
 * the about box. Any other key is turned into a normalized hotkey name and offered, in order, to
 * custom templates, tiled templates, chart indicator hotkeys, Alt toggle keys and general
 * shortcuts, stopping at the first that marks the event handled. ActivateView shows a wait cursor
 * and status text while a layout loads and restores both afterwards.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using BusinessServer;
using DataModel;
using MarketView;
using ModelView.Services;
using ModelView.ViewModels;
using Utility.Helpers;

namespace ModelView.Views
{
    public partial class MainView : Window
    {
        public async Task ActivateView(string layoutName)
        {
            // The flag stays set across both awaits and is cleared in the finally block, so it is
            // reset even if the layout load throws.
            arrangeTabGroupDisabled = true;
            // The current header is saved so the temporary loading text can be replaced with it
            // again.
            var header = feedbackMenuItem.Header;
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                feedbackMenuItem.Header = ResourceStrings.Lookup(220999);
                TilesLayout layout = TiledLayoutManager.GetLayout(layoutName);
                // Yielding gives the dispatcher a pass to show the wait cursor and loading text
                // before the load starts.
                await Dispatcher.Yield();
                await TiledLayoutManager.LoadTilesLayoutAsync(layout, null);
                // This is reached only when the load completes without throwing.
                PortfolioViewModel.MarkAsDirty();
            }
            finally
            {
                Mouse.OverrideCursor = null;
                arrangeTabGroupDisabled = false;
                feedbackMenuItem.Header = header;
            }
        }

        /// <summary>
        /// Because this is async void, the caller cannot await it. Only the default branch sets
        /// e.Handled, and it does so before any await, so the result is visible as soon as the
        /// method returns.
        /// </summary>
        async void OnViewKeyEvent(KeyEventArgs e)
        {
            var mainViewModel = ModelLocator.GetModel<MainViewModel>(this);

            // Most shortcuts below test leftCtrl specifically. Right Ctrl counts only through
            // ctrl, in Ctrl+Shift+M.
            bool leftCtrl = e.KeyboardDevice.IsKeyDown(Key.LeftCtrl);
            bool rightCtrl = e.KeyboardDevice.IsKeyDown(Key.RightCtrl);
            bool ctrl = leftCtrl | rightCtrl;
            bool shift = e.KeyboardDevice.IsKeyDown(Key.RightShift) || e.KeyboardDevice.IsKeyDown(Key.LeftShift);
            bool leftAlt = e.KeyboardDevice.IsKeyDown(Key.LeftAlt);
            // alt accepts either Alt key, but Alt+P below requires the left one.
            bool alt = e.KeyboardDevice.IsKeyDown(Key.RightAlt) || leftAlt;

            switch (e.Key)
            {
                case Key.L:
                    if (leftCtrl)
                    {
                        ViewTree.WatchlistItem.IsEnabled = true;
                        // The yield gives the dispatcher a pass to apply the enabled state before
                        // focus is moved into the view.
                        await Dispatcher.Yield();
                        ViewTree.WatchlistView.FocusInput();
                    }

                    break;

                case Key.E:
                    if (leftCtrl)
                    {
                        // When the earnings source is disabled, the item is not enabled and a
                        // warning is shown instead.
                        if (ViewTree.EarningsSource.IsEnabled)
                        {
                            ViewTree.EarningsItem.IsEnabled = true;
                            await Dispatcher.Yield();
                            ViewTree.EarningsView.FocusInput();
                        }
                        else
                        {
                            new MessageService().ShowWarning(ResourceStrings.Lookup(221018));
                        }
                    }

                    break;

                case Key.I:
                    if (leftCtrl)
                    {
                        marketPanel.DividendsItem.IsEnabled = true;
                        await Dispatcher.Yield();
                        marketPanel.DividendsPanel.DividendsView.FocusInput();
                    }

                    break;

                case Key.M:
                    // Shift with either Ctrl opens market properties. Only left Ctrl without Shift
                    // focuses the options view.
                    if (shift && ctrl)
                        ShowMarketPropertiesFor(mainViewModel.ActiveViewModel);
                    else if (leftCtrl)
                    {
                        ViewTree.OptionsItem.IsEnabled = true;
                        await Dispatcher.Yield();
                        ViewTree.OptionsView.FocusInput();
                    }

                    break;

                case Key.Add:
                    if (CanChangeFontSize() & leftCtrl)
                        SettingsViewModel.Instance.IncreaseFontSize();
                    break;

                // The two bracket keys cycle themes in opposite directions, passing true here and
                // false for Oem6.
                case Key.Oem4: //{ Key
                    if (leftCtrl)
                        Themes.ThemeHelper.SetNextTheme(true);
                    break;

                // The main-row minus and the keypad minus both shrink the font, just as OemPlus
                // and Add both enlarge it.
                case Key.OemMinus:
                case Key.Subtract:
                    if (CanChangeFontSize() & leftCtrl)
                        SettingsViewModel.Instance.DecreaseFontSize();
                    break;

                case Key.Oem6: //} Key
                    if (leftCtrl)
                        Themes.ThemeHelper.SetNextTheme(false);
                    break;

                case Key.OemPlus:
                    if (CanChangeFontSize() & leftCtrl)
                        SettingsViewModel.Instance.IncreaseFontSize();
                    break;

                case Key.A:
                    if (leftCtrl)
                        DispatcherHelper.InvokeOnUi(ApplicationServices.Instance.ShowAboutBox, DispatcherPriority.Normal);
                    break;

                default:
                    if (leftAlt)
                    {
                        // While Alt is held, WPF reports the key as Key.System and puts the real
                        // key in SystemKey.
                        if (e.SystemKey == Key.P)
                        {
                            var symbols = GetViewSymbols(mainViewModel.ActiveViewModel);
                            PortfolioViewModel.Instance.AddToPortfolio(symbols);
                            e.Handled = true;
                            break;
                        }
                    }

                    var vm = mainViewModel.ActiveViewModel;
                    var key = ModelLocator.GetKeyName(e);
                    // A null key skips template matching, but the indicator, toggle and shortcut
                    // handlers below still run with it.
                    if (key != null)
                    {
                        // Alt combinations are named from SystemKey so the letter, not "System",
                        // goes into the name.
                        var keys = ValueHelper.AsList(new KeyConverter().ConvertToString(e.Key == Key.System ? e.SystemKey : e.Key).Replace(ResourceStrings.Lookup(221065), ResourceStrings.Lookup(221078)));
                        if (Keyboard.Modifiers > 0)
                        {
                            // Modifiers is a flags enum whose ToString gives comma-separated
                            // names, such as "Control, Shift", so splitting and trimming yields
                            // one entry per modifier.
                            keys.AddRange(Keyboard.Modifiers.ToString().Split(',').Select(x => x.Trim()));
                        }
                        // Sorting makes the name independent of the order in which keys were
                        // collected, so it can match a template's HotKey string.
                        var filterName = LinqHelper.ToCSV(LinqHelper.Ordered(keys));

                        // Custom templates are tried before tiled ones. If one template with this
                        // hotkey fails to select, the next matching one gets a chance.
                        foreach (var template in from t in TemplateManager.Instance.Templates
                                                 where t.HotKey == filterName
                                                 select t)
                        {
                            e.Handled = TrySelectCustomView(template);
                            if (e.Handled)
                            {
                                break;
                            }
                        }

                        if (!e.Handled)
                        {
                            foreach (var template in from t in TemplateManager.Instance.TiledTemplates
                                                     where t.HotKey == filterName
                                                     select t)
                            {
                                e.Handled = TrySelectCustomView(template);
                                if (e.Handled)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    if (!e.Handled)
                        e.Handled = TryAddOrRemoveIndicatorByHotKey(vm as IChartTab, key);

                    if (!e.Handled)
                    {
                        // Toggle keys need Alt and no focused TextBox, and they read SystemKey
                        // because Alt is down.
                        if (!(Keyboard.FocusedElement is TextBox) && alt)
                        {
                            e.Handled = HandleToggleKey(e.SystemKey);
                        }
                    }

                    if (!e.Handled)
                    {
                        // General shortcuts are the last fallback, tried only when every earlier
                        // handler declined the key.
                        e.Handled = HandleKeyShortcut(e);
                    }

                    break;
            }
        }

        /// <summary>
        /// The font size keys act unless a text box has the keyboard, where they are typed.
        /// </summary>
        private static bool CanChangeFontSize() => !(Keyboard.FocusedElement is TextBox);
    }
}
