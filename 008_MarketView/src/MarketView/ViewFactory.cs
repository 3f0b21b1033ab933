/*
 * Builds WPF user controls for view kinds, binds each control to a model and produces the caption
 * to show with it. The static constructor registers presenter types with ViewPresenterRegistry
 * before any CreateView call runs. Each CreateView gets a control from the registry, resolves or
 * creates the model and caption, then sets the control's DataContext. The two dictionaries map a
 * ViewKind to the data-model and view-model types used when a ViewContext has no model; only Chart
 * and Grid have entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using ModelView.Models;
using ModelView.ViewModels;
using System.Windows;

using ModelView.Views;

namespace MarketView
{
    /// <summary>
    /// View factory.
    /// </summary>
    static class ViewFactory
    {
        /// <summary>
        /// View model association
        /// </summary>
        static Dictionary<ViewKind, Type> _viewModelAssociation = new Dictionary<ViewKind,Type>()
        {
            {ViewKind.Chart , typeof(ChartViewModel) },
            {ViewKind.Grid , typeof(GridViewModel2) }
        };

        /// <summary>
        /// Data model association
        /// </summary>
        static Dictionary<ViewKind, Type> _dataModelAssociation = new Dictionary<ViewKind, Type>()
        {
            {ViewKind.Chart , typeof(DataModel.Chart) },
            {ViewKind.Grid , typeof(DataModel.HistoryGrid) }
        };


        /// <summary>
        /// Static constructor.
        /// </summary>
        static ViewFactory()
        {
            // Grid is registered with two presenter types and IntelliScan with one.
            ViewPresenterRegistry.RegisterPresenter(ViewKind.Grid, typeof(ModelView.Views.GridView), typeof(HistoryReportControl));
            ViewPresenterRegistry.RegisterPresenter(ViewKind.IntelliScan, typeof(IntelliScanGridView));
        }

        /// <summary>
        /// Creates a view.
        /// </summary>
        /// <param name="Kind">kind of view to create</param>
        /// <param name="Model">grid model</param>
        /// <param name="ViewCaption">view caption</param>
        /// <returns></returns>
        internal static UserControl CreateView(ViewKind Kind, BaseModel Model, out string ViewCaption)
        {
            // ResolveViewCaption may replace Model through ref, so the DataContext set below can
            // be a newly created model rather than the argument.
            UserControl control = ViewPresenterRegistry.CreateView(Kind);
            ViewCaption = ResolveViewCaption(ref Model);
            control.DataContext = Model;
            return (control);
        }

        /// <summary>
        /// Creates view
        /// </summary>
        /// <param name="Context"></param>
        /// <param name="ViewCaption"></param>
        /// <returns></returns>
        internal static UserControl CreateView(ViewContext Context, out string ViewCaption)
        {
            // The control binds to the whole context, and resolveViewCaption may fill a null
            // Context.Model before that happens.
            UserControl control = ViewPresenterRegistry.CreateView(Context.Kind);
            ViewCaption = resolveViewCaption(Context);
            control.DataContext = Context;
            return (control);
        }

        /// <summary>
        /// Resolves view caption.
        /// </summary>
        /// <param name="Context"></param>
        /// <returns></returns>
        static String resolveViewCaption(ViewContext Context)
        {
            // For an existing model this text is the format argument of the stored name; for a new
            // model it becomes the name itself.
            String caption = Strings.Quotes();
            if (Context.Model != null)
            {
                // The saved view name acts as a format string, so a name containing {0} gets the
                // quotes text put in that place.
                return (String.Format(((DataModel.ISerializableView)Context.Model.View).Name, caption));
            }

            // A kind with no entry here, such as IntelliScan, makes the indexer throw
            // KeyNotFoundException. A type that does not implement ISingleMarketView gives null
            // and a null caption.
            DataModel.ISingleMarketView model = Activator.CreateInstance(_dataModelAssociation[Context.Kind]) as DataModel.ISingleMarketView;
            if (model == null) return null;
            model.Symbol = Context.Contract.Symbol.Symbol;
            // The view model is built through its constructor that takes the data model, for
            // example ChartViewModel with a Chart. Storing it on the context sends later calls
            // down the existing-model branch.
            Context.Model = Activator.CreateInstance(ViewFactory._viewModelAssociation[Context.Kind], model) as BaseModel;
            ((DataModel.ISerializableView)Context.Model.View).Name = caption;
            return (caption);
        }

        /// <summary>
        /// Resolves view caption.
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        static String ResolveViewCaption(ref BaseModel Model)
        {
            if (Model != null)
            {
                // Only IntelliScanGrid views yield a caption; any other view returns null and
                // leaves Model unchanged.
                DataModel.IntelliScanGrid i = Model.View as DataModel.IntelliScanGrid;
                if (i == null) return null;
                return (String.Format(i.Name, Strings.Quotes()));
            }
            else
            {
                // With no model, a new grid from the standard template is wrapped in a view model
                // and handed back to the caller through ref.
                Model = new IntelliScanViewModel2(BusinessServer.DataMgr.StandardTemplate.NewIntelliScanGrid(), null);
                String caption = Strings.Quotes();
                ((DataModel.IntelliScanGrid)Model.View).Name = caption;
                return (caption);
            }
        }
    }
}
