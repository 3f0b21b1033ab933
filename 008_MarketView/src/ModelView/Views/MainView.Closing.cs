using ModelView.ViewModels;

namespace ModelView.Views
{
    /// <summary>
    /// The main window is told of a history grid or an IntelliScan that is going away, while its
    /// model is still intact; it stops treating that model as the active one.
    /// </summary>
    public partial class MainView
    {
        internal void ModifyGridType(GridViewModel model) => ForgetActiveModel(model);

        internal void UpdateCompareSetters(IntelliScanViewModel intelliScan) => ForgetActiveModel(intelliScan);

        private static void ForgetActiveModel(object model)
        {
            if (model != null && ReferenceEquals(MainViewModel.Instance.ActiveViewModel, model))
                MainViewModel.Instance.ActiveViewModel = null;
        }
    }
}
