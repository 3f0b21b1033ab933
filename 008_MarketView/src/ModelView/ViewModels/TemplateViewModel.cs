/*
 * Backs template editing for a grid. SetViewModel must run before SaveTemplate, because saving
 * reads the grid model's current view. SaveTemplate copies that view into the template, loads the
 * indicators for the kind of grid, and stores the template through the shared TemplateManager. It
 * then broadcasts a TemplateChangedMessage and returns the template's Id.
 */
using DataModel;
using MarketView;
using Shared;
using System.Collections.Generic;
using Utility.Messaging;

namespace ModelView.ViewModels
{
    sealed class TemplateViewModel : ObservableViewModel
    {
        DataModel.Template _tp;
        GridViewModel _vm;
        IndicatorCollection _indicators = new IndicatorCollection();

        public TemplateViewModel() { }

        /// <summary>
        /// Read from the manager singleton on every access and never cached here.
        /// </summary>
        public IEnumerable<DataModel.Template> Templates => BusinessServer.TemplateManager.Instance.Templates;

        public DataModel.Template Template
        {
            get { return _tp; }
            set { SetProperty(ref _tp, value); }
        }

        public IndicatorCollection Indicators
        {
            get { return _indicators; }
            set { SetProperty(ref _indicators, value); }
        }

        public GridViewModel ViewModel
        {
            get { return _vm; }
            set { SetProperty(ref _vm, value); }
        }

        public void SetViewModel(GridViewModel vm)
        {
            // The template comes from the grid being edited, and the grid's view is refreshed once
            // it is attached.
            Template = vm.Template;
            ViewModel = vm;
            _vm.Model.UpdateView();
        }

        public long SaveTemplate()
        {
            CheckTemplate(_tp);
            BusinessServer.TemplateManager.Instance.SaveTemplate(_tp);
            // Sent only after the save, so receivers see the stored template.
            Messenger.Default.Send(new TemplateChangedMessage(_tp));
            return _tp.Id;
        }

        void CheckTemplate(DataModel.Template tp)
        {
            // Copies the grid's current view settings onto the template before indicators are
            // loaded.
            tp.ApplyFrom(ViewModel.Model.View, false);

            // IntelliScan grids load IntelliScan-grid indicators, all other grids history-grid ones.
            if (ViewModel is IntelliScanViewModel)
            {
                IndicatorTreeBuilder.LoadTemplateIndicators(tp, ViewType.IntelliScanGrid);
            }
            else if (ViewModel != null)
            {
                IndicatorTreeBuilder.LoadTemplateIndicators(tp, ViewType.HistoryGrid);
            }
        }
    }
}
