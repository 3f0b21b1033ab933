/*
 * A WPF dialog lists user scan records in a grid and hands delete, upload, upload-all and download
 * actions on them to a DialogViewModel, which is also its DataContext. The constructor routes the
 * retry and ignore commands to LoadData with true and false, and starts InitializeAsync once the
 * window has loaded. Upload and download errors are logged and shown in a message box.
 */
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using MarketView;
using ModelView.Commands;
using ModelView.Services;
using Utility.Helpers;
using ModelView.ViewModels;

namespace ModelView.Views;

/// <summary>
/// MobileIntelliScanDialog.xaml에 대한 상호 작용 논리
/// </summary>
public partial class MobileIntelliScanDialog
{
    private readonly DialogViewModel _scanDataService;

    public MobileIntelliScanDialog()
    {
        InitializeComponent();

        // An owned window stays above the main window and minimizes with it.
        Owner = Application.Current.MainWindow;

        // The one instance serves as both the binding source and the target of every handler
        // below.
        DataContext = _scanDataService = new DialogViewModel();

        CommandBindings.Add(new(ViewCommands.RetryLoadData,
            (s, e) => _scanDataService.LoadData(true)));
        CommandBindings.Add(new(ViewCommands.IgnoreLoadDataError,
            (s, e) => _scanDataService.LoadData(false)));

        // Initialization waits for Loaded, so it starts only after the window and its grid exist.
        Loaded += async (s, e) => await _scanDataService.InitializeAsync();

        if (App.IsDEVELOPER_VERSION)
        {
            Title = $"<{Title} @ caldetix>";
        }
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e) => Close();

    private async void Delete_Click(object sender, RoutedEventArgs e)
    {
        await _scanDataService.Delete(GetSelectedItems());
    }

    private async void Upload_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            var records = GetSelectedItems();
            await _scanDataService.Upload(records);
            // The array taken before the upload is used to select those rows again once the upload
            // finishes.
            RestoreSelection(records);
        }
        catch (Exception ex)
        {
            Utility.Logging.Log.Trace($"개별 업로드 오류 : {ex.Message}");
            new ModelView.Services.MessageService().ShowMessage($"업로드에 실패하였습니다. \n{ex.Message}");
        }
    }

    private async void UploadAll_Click(object sender, RoutedEventArgs e)
    {
        // Every row in the grid is scanned, not just the selected ones, and only rows whose image
        // result is NG are kept; if none match, an empty array is passed.
        var records = UserGrid.Items.OfType<DataModel.UserData>().Where(_ => _.GetImageInfo().Result == MatchResult.NG).ToArray();
        await _scanDataService.Upload(records);
    }

    private async void Download_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // This save-and-clear runs before the selection is read, so it happens even when
            // nothing is selected.
            ModelView.ViewModels.IntelliScanCollectionViewModel.Instance.SaveAndClear();
            var records = GetSelectedItems();
            // Only the first selected record is downloaded; with no selection, null is passed.
            await _scanDataService.Download(records.FirstOrDefault());
        }
        catch (Exception ex)
        {
            Utility.Logging.Log.Trace($"NG 샷 다운로드 오류 : {ex.Message}");
            new ModelView.Services.MessageService().ShowMessage($"NG 다운로드에 실패했습니다.\n{ex.Message}");
        }
    }

    private DataModel.UserData[] GetSelectedItems()
    {
        // Items that are not UserData are skipped.
        return UserGrid.SelectedItems.OfType<DataModel.UserData>().ToArray();
    }

    /// <summary>
    /// Rows are matched by Name and ClientId rather than by reference, so a row still counts as
    /// the same record even if the grid holds a different object for it. Every row with a matching
    /// pair is added, and the existing selection is never cleared first.
    /// </summary>
    private void RestoreSelection(DataModel.UserData[] items)
    {
        foreach (var item in UserGrid.Items.OfType<DataModel.UserData>())
        {
            if (LinqHelper.IsAny(items, x => x.Name == item.Name && x.ClientId == item.ClientId))
            {
                UserGrid.SelectedItems.Add(item);
            }
        }
    }
}
