/*
 * Shows modal message boxes and confirmations for the application, always on the UI thread and
 * always with an owner window, and builds a row-limit or subscription-renewal notice from a set of
 * symbols. Every public entry point funnels into Display, which re-posts itself to the UI
 * dispatcher when called from another thread, picks an owner window, shows the box and maps the
 * result back to a bool or bool?. The renewal path instead goes through a private ShowError
 * overload that shows a custom box with a clickable link. An owner set through SetOwner applies to
 * the next dialog only, since Display clears it after showing.
 */
using MarketView;
using ModelView.Models;
using ModelView.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Utility.Helpers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace ModelView.Services
{
    /// <summary>
    /// Exported to MEF under the IMessageService contract, so importers receive it through that
    /// interface.
    /// </summary>
    [Export(typeof(IMessageService))]
    public class MessageService : IMessageService
    {
        /// <summary>
        /// One-shot owner for the next Display call; reset to null after every shown box.
        /// </summary>
        private Window _owner;

        private const string RENEW_SUBSCRIPTION_LINK = "Click here to renew subscription...";
        private const string CUSTOMER_PORTAL_LINK = "https://customer.portal.example/product/stock-club/";
        RequestNavigateEventHandler _CpLinkHandler;
        Window _parentWin;

        public MessageService()
        {
            // The handler is kept in a field so each renewal box receives the same delegate
            // instance.
            _CpLinkHandler = OpenHyperlink;
        }

        public void ShowMessage(string message)
        {
            _ = Display(message, MessageBoxImage.Information, MessageBoxButton.OK);
        }

        public void ShowWarning(string message)
        {
            _ = Display(message, MessageBoxImage.Warning, MessageBoxButton.OK);
        }

        public void ShowError(string message)
        {
            // CurrentDispatcher belongs to the calling thread; once that dispatcher is shutting
            // down the error is dropped silently.
            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            if (dispatcher?.HasShutdownStarted ?? false)
                return;

            _ = Display(message, MessageBoxImage.Stop, MessageBoxButton.OK);
        }
        public bool ShowErrorYesNo(string message)
        {
            var dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
            // During shutdown no box is shown and the answer counts as No.
            if (dispatcher?.HasShutdownStarted ?? false)
                return false;

            return Display(message, MessageBoxImage.Stop, MessageBoxButton.YesNo) == MessageBoxResult.Yes;

        }

        public void ShowError(Exception ex)
        {
            ShowError(ex.Message);
        }

        public void SetOwner(Window owner)
        {
            _owner = owner;
        }

        public bool ConfirmYesNo(string message)
        {
            return Display(message, MessageBoxImage.Question, MessageBoxButton.YesNo) == MessageBoxResult.Yes;
        }

        public bool? ConfirmYesNoCancel(string message)
        {
            var result = Display(message, MessageBoxImage.Question, MessageBoxButton.YesNoCancel);

            // Cancel, and a None result from closing the box, both fall through to null.
            switch (result)
            {
                case MessageBoxResult.Yes: return true;
                case MessageBoxResult.No: return false;
            }

            return null;
        }

        private MessageBoxResult Display(string msg, MessageBoxImage image, MessageBoxButton button)
        {
            // Only error boxes (Stop icon) get the product version appended to the caption.
            var strInfo = (image == MessageBoxImage.Stop) ? string.Format("ModelView Version {0}", System.Windows.Forms.Application.ProductVersion) : string.Empty;
            var result = MessageBoxResult.None;
            // Off the UI thread the call is re-posted at ApplicationIdle priority. A plain OK box
            // returns None at once; a question waits on the UI dispatcher for the user's answer.
            if (RequiresDispatch())
            {
                if (button == MessageBoxButton.OK)
                {
                    DispatcherHelper.BeginInvokeOnUi(() => result = Display(msg, image, button), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                    return result;
                }
                return Application.Current.Dispatcher.Invoke(() => Display(msg, image, button), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
            }

            // Owner choice order: the SetOwner window, then the active window, then the main
            // window, then a throwaway window.
            Window win = this._owner;
            if (win == null)
            {
                win = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive)
                    ?? Application.Current?.MainWindow;
            }

            if (win == null)
            {
                // A zero-size, borderless, transparent window shown only so the message box has an
                // owner to centre on and stay above.
                win = new Window()
                {
                    ShowActivated = true,
                    Background = Brushes.Transparent,
                    WindowStyle = WindowStyle.None,
                    Height = 0,
                    Width = 0,
                    Opacity = 1,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                win.Show();
            }

            result = MessageBox.Show(win, msg, System.Windows.Forms.Application.ProductName + strInfo, button, image, MessageBoxResult.None, Get_MessageBoxOptions);

            // Clearing here makes SetOwner affect exactly one dialog; later calls fall back to the
            // active or main window.
            this._owner = null;

            return result;
        }

        private static bool RequiresDispatch()
        {
            // With no WPF Application or dispatcher there is nothing to marshal to, so the box is
            // shown on the calling thread.
            if (Application.Current == null)
                return false;

            var dispatcher = Application.Current.Dispatcher;
            if (dispatcher == null)
                return false;

            return !dispatcher.CheckAccess();
        }

        private static MessageBoxOptions Get_MessageBoxOptions
        {
            get
            {
                // Right-to-left UI cultures get mirrored message box text; all others use default
                // options.
                if (CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
                    return MessageBoxOptions.RtlReading;
                else
                    return MessageBoxOptions.None;

            }
        }

        private void ShowMaxRowsError(int count)
        {
            // The sign of count is ignored for the text: count = -5 gives rows = 5 and the plural
            // message with 5.
            var rows = Math.Abs(count);

            // Zero rows means no overflow to report.
            if (count == 0)
                return;

            var msg = rows == 1 ? "The result set exceeds Microsoft's maximum row size of 1,048,576 rows.  Only the first row was imported." : string.Format("The result set exceeds Microsoft's maximum row size of 1,048,576 rows.  Only the first {0:N0} rows were imported.", rows);
            this.ShowMessage(msg);


        }

        internal void ShowSymbolsMessage(IEnumerable<ViewSymbol> symbols)
        {
            // An empty or missing symbol set produces no message.
            if (symbols.IsNone())
                return;

            var totalSymbols = symbols.Count();

            // Without a valid subscription only the row-limit notice is shown, using the total
            // symbol count.
            if (!StockClubMarkets.HasValidSubscription())
            {
                this.ShowMaxRowsError(totalSymbols);
                return;
            }


            // Counts the symbols whose market text passes the market-path check; only these
            // trigger the renewal notice.
            int eligibleSymbolsCount = symbols.Count(x => StockClubMarkets.IsStockClubPath(x.Market.ToString()));



            if (eligibleSymbolsCount == 0)
            {
                this.ShowMaxRowsError(totalSymbols);
                return;
            }
            // Singular or plural wording by eligible count: 1 gives the singular sentence, 2 or
            // more the plural one.
            var baseMsg = eligibleSymbolsCount == 1 ? "A TaskID was supported for renewal after the subscription expired." : "A TaskIDs were supported for renewal after the subscription expired.";
            var msgHeader = "The result set exceeds Microsoft's maximum row size of 1,048,576 rows. ";
            var msgFooter = string.Empty;
            var msg = msgHeader + baseMsg + msgFooter;
            // When the latest pack is due the sentence is extended, and the end date is appended
            // only if one is known.
            if (StockClubMarkets.IsLatestPackDue())
            {
                msg = msg + " Your";
                if (StockClubMarkets.EndOfPeriod.HasValue)
                    msg = msg + " subscription expired on " + StockClubMarkets.EndOfPeriod.Value.ToString();
            }
            this.ShowRenewalMessage(msg);

        }

        internal void ShowRenewalMessage(string message)
        {
            // Routes the notice to the hyperlink-capable box, with the link text, the target and
            // the shared click handler.
            this.ShowError(message, RENEW_SUBSCRIPTION_LINK, CUSTOMER_PORTAL_LINK, _CpLinkHandler);
        }

        private void ShowError(string message, string warning, string address, RequestNavigateEventHandler handler)
        {
            // Always asynchronous off the UI thread, since this overload returns nothing to wait
            // for.
            if (RequiresDispatch())
            {
                DispatcherHelper.BeginInvokeOnUi(() => ShowError(message, warning, address, handler), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                return;
            }

            // Same owner fallback as Display, but starting from _parentWin, which is cleared after
            // the box is shown.
            Window win = this._parentWin;
            if (win == null)
            {
                win = Application.Current?.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive) 
                    ?? Application.Current?.MainWindow;
            }

            if (win == null)
            {
                win = new Window()
                {
                    ShowActivated = true,
                    Background = Brushes.Transparent,
                    WindowStyle = WindowStyle.None,
                    Height = 0,
                    Width = 0,
                    Opacity = 1,
                    ShowInTaskbar = false,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                win.Show();
            }

            MessageBoxCustom.ShowMessageWithHyperLink(win, message, warning, address, handler);

            this._parentWin = null;

        }

        private static void OpenHyperlink(object sender, RequestNavigateEventArgs e)
        {
            // Hands the clicked link's absolute URI to Process.Start so an outside program opens
            // it.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
        }
    }
}
