using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DockManager;
using ModelView.Models;
using ModelView.Views.Helpers;

namespace MarketView
{
    /// <summary>
    /// Finds the model behind a view (its DataContext, or the data of an ObjectDataProvider set as
    /// DataContext) and binds views and panes to it. An instance watches the model of one view and
    /// reports when it starts and ends loading bars and when it starts adding indicators.
    /// </summary>
    internal sealed class ModelLocator : IDisposable
    {
        private ViewModelBase model;
        private bool isLoading;

        public ModelLocator(FrameworkElement view)
        {
            model = GetModel<ViewModelBase>(view);
            if (model != null)
                model.PropertyChanged += OnModelPropertyChanged;
        }

        /// <summary>
        /// The model started requesting bars.
        /// </summary>
        public event EventHandler LoadingStarted;

        /// <summary>
        /// The model has its bars.
        /// </summary>
        public event EventHandler LoadingFinished;

        /// <summary>
        /// The model became busy, as it does before indicators are added and calculated.
        /// </summary>
        public event EventHandler BeginAddIndicators;

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModelBase.IsRequestingBars) && model.IsRequestingBars != isLoading)
            {
                isLoading = model.IsRequestingBars;
                (isLoading ? LoadingStarted : LoadingFinished)?.Invoke(this, EventArgs.Empty);
            }
            else if (e.PropertyName == nameof(ViewModelBase.IsBusy) && model.IsBusy)
            {
                BeginAddIndicators?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            if (model != null)
                model.PropertyChanged -= OnModelPropertyChanged;
            model = null;
        }

        /// <summary>
        /// The element's model of type T; null when the element is null or holds no such model.
        /// </summary>
        public static T GetModel<T>(FrameworkElement element) where T : class
        {
            var context = element?.DataContext;
            return context as T ?? (context as ObjectDataProvider)?.Data as T;
        }

        /// <summary>
        /// The view's tab header and description follow the model's tab name.
        /// </summary>
        public static void SetViewBindings(FrameworkElement view, object viewModel)
        {
            view.SetBinding(ItemAttachedProperties.HeaderProperty, new Binding(nameof(IndicatorViewBase.TabDisplayName)) { Source = viewModel });
            view.SetBinding(ItemAttachedProperties.DescriptionProperty, new Binding(nameof(IndicatorViewBase.TabDisplayName)) { Source = viewModel });
        }

        /// <summary>
        /// The pane shows the view's header as its title and the view's description as its tooltip.
        /// </summary>
        public static void SetHeaderBindings(ContentPane pane, FrameworkElement view)
        {
            pane.SetBinding(HeaderedContentControl.HeaderProperty, new Binding { Path = new PropertyPath(ItemAttachedProperties.HeaderProperty), Source = view });
            pane.SetBinding(FrameworkElement.ToolTipProperty, new Binding { Path = new PropertyPath(ItemAttachedProperties.DescriptionProperty), Source = view });
        }

        /// <summary>
        /// True when the element or one of its visual or logical parents is of the given type.
        /// </summary>
        public static bool HasParentOfType(DependencyObject element, Type type)
        {
            for (var current = element; current != null;
                 current = (current is Visual ? VisualTreeHelper.GetParent(current) : null) ?? LogicalTreeHelper.GetParent(current))
            {
                if (type.IsInstanceOfType(current))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the selected nodes' markets in the default view.
        /// </summary>
        public static void Load(IEnumerable<ITreeNode> nodes) =>
            _ = CollectionHelper.OpenViewsAsync(ApplicationContext.GetDefaultView(), nodes);

        /// <summary>
        /// True when an open chart or grid shows a market of the selected nodes.
        /// </summary>
        public static bool AnythingOpenToCloseAll(IEnumerable<ITreeNode> nodes)
        {
            var symbols = CollectionHelper.GetViewSymbols(nodes).Select(s => s.Symbol).ToList();
            return symbols.Any() && DockingHelper.GetClosablePanes(DockingHelper.MainDockManager)
                .Select(pane => GetModel<IChartTab>(pane.Content as FrameworkElement))
                .Any(tab => tab?.Symbol != null && symbols.Contains(tab.Symbol.Symbol));
        }

        /// <summary>
        /// The name of the pressed key for hotkeys; null for a key that is only a modifier.
        /// </summary>
        public static string GetKeyName(KeyEventArgs e)
        {
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            switch (key)
            {
                case Key.LeftCtrl:
                case Key.RightCtrl:
                case Key.LeftShift:
                case Key.RightShift:
                case Key.LeftAlt:
                case Key.RightAlt:
                case Key.LWin:
                case Key.RWin:
                case Key.None:
                    return null;
                default:
                    return key.ToString();
            }
        }
    }

    internal static class ModelLocatorExtensions
    {
        /// <summary>
        /// The element's model of type T, as ModelLocator.GetModel finds it.
        /// </summary>
        public static T GetModel<T>(this FrameworkElement element) where T : class => ModelLocator.GetModel<T>(element);

        /// <summary>
        /// The view's model: its DataContext when that is one, else the model of its view model.
        /// </summary>
        public static BaseModel GetBaseModel(this FrameworkElement element) =>
            element?.DataContext as BaseModel ?? ModelLocator.GetModel<IndicatorViewBase>(element)?.Model;
    }
}
