using ModelView.Views;
using System;
using System.Windows;
using Utility.Wpf.Helpers;

namespace ModelView.Services
{
    public static class DialogHelper
    {
        /// <summary>
        /// Отображает модальное диалоговое окно с заданными данными и возвращает результат диалога.
        /// </summary>
        /// <typeparam name="T">Тип диалогового окна, которое будет отображено.</typeparam>
        /// <param name="data">Данные, передаваемые в диалоговое окно.</param>
        /// <returns>Результат диалога.</returns>
        public static bool? ShowDialog<T>(object data = default)
            where T : Window, new()
        {
            // The dialog is created fresh on each call, so every call shows a new window with its
            // own data context: the data given, else the one the window gives itself.
            var dialog = new T();
            dialog.DataContext = data ?? dialog.DataContext;

            // The main window becomes owner only when it is loaded and is not the dialog itself; a
            // window cannot own itself.
            if (dialog != Application.Current.MainWindow && Application.Current.MainWindow is { IsLoaded: true })
            {
                dialog.Owner = Application.Current.MainWindow;
            }
            else
            {
                dialog.Owner = null;
                dialog.ShowInTaskbar = true;
                // With no owner the dialog may open behind other windows, so it starts topmost and
                // shows in the taskbar.
                dialog.Topmost = true;

                // Topmost is dropped after the first render so the dialog stays on top only
                // briefly; the handler unsubscribes itself to run once.
                void OnContentRendered(object s, EventArgs e)
                {
                    if (s is Window window)
                    {
                        window.ContentRendered -= OnContentRendered;
                        window.Topmost = false;
                    }
                }

                dialog.ContentRendered += OnContentRendered;
            }

            // CenterOwner has nothing to center on without an owner, so the screen is used
            // instead.
            if (dialog.Owner == null && dialog.WindowStartupLocation == WindowStartupLocation.CenterOwner)
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return NetworkControlDialogHelper.ShowAppDialog(dialog.RemoveButtons(Utility.Wpf.Helpers.WindowSystemButtonsConfiguration.Standard));
        }

        /// <summary>
        /// Sets the result of a dialog shown by ShowDialog, which closes it unless it is already
        /// closing.
        /// </summary>
        public static void SetDialogResult(Window dialog, bool? result) => dialog.DialogResult = result;

        public static bool? DialogResult(Window dialog) => dialog.DialogResult;
    }
}
