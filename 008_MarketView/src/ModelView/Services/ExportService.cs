/*
 * Exports one or several grids to an Excel 97-2003 workbook or to an XML data set, driven by an
 * options dialog and a save-file dialog. Export shows the options, picks and sorts the grids, and
 * suggests a file name from their titles. It then asks for a path, lets the caller load each
 * grid's data, and hands the same grid list and path to ExportToExcel or ExportToData. A single
 * ExportServiceCallbackData object is shared by every step: UpdateCallbackData sets its stage and
 * counters, and CheckCancellationAndReportProgress passes it to the caller and throws when the
 * caller sets Cancel.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using Infragistics.Documents.Excel;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.ExcelExporter;
using MarketView;
using ModelView.Views;
using ModelView.Views.Helpers;
using Utility.Helpers;

namespace ModelView.Services
{
    /// <summary>
    /// Holds no state; each Export call builds its own dialogs, exporter, workbook or data set.
    /// </summary>
    public sealed class ExportService
    {
        public ExportService()
        {
        }

        /// <summary>
        /// name is passed to the options dialog as GridName and starts the suggested file name.
        /// loadData runs once per selected grid before anything is written, and callerCallback
        /// receives progress and may cancel; either delegate may be null.
        /// </summary>
        public void Export(string name,IEnumerable<IExportableGrid> allviews,Action<ExportServiceCallbackData> loadData,Action<ExportServiceCallbackData> callerCallback,string fullNameOption = "",bool allowMultipleViews = false)
        {
            // Created before any check so the catch block can read its Cancel flag whichever step
            // throws.
            ExportServiceCallbackData callbackData = new ExportServiceCallbackData();
            // Returns at once when LinqHelper.IsNone reports no grids, before any dialog is shown.
            if (LinqHelper.IsNone(allviews)) { return; }
            ExportOptionsViewModel exportSettings = new ExportOptionsViewModel
            {
                GridName = name
                ,GridCount = allviews.Count()
                ,FullNameOption = fullNameOption
                ,AllowMultipleViews = allowMultipleViews
            };
            // Only an explicit true continues; false or null ends the export without a message.
            bool? result = ModelView.Views.Export.ShowExportDialog(exportSettings);
            if (result != true) { return; }
            try
            {
                List<IExportableGrid> selectedViews;
                // The current-grid option takes only the first element of allviews; otherwise at
                // most the first 100 grids are taken.
                if (exportSettings.IsExportCurrentSelected)
                {
                 selectedViews = allviews.Take(1).ToList(); }
                else {     selectedViews = allviews.Take(100).ToList(); }
                // Each stage reports once before its loop, once before each grid and once after,
                // so 3 grids give the counters 0, 0, 1, 2, 3.
                int stageTotal = selectedViews.Count;
                int stageCounter = 0;
                // Sorting by title fixes one order for the suggested name, the load loop and sheet
                // or table creation, so a suffix for a duplicate name goes to the later grid in
                // this order.
                selectedViews = selectedViews.OrderBy(v => v.GetDataTitle(false)).ToList();
                // At most five titles are joined with a looked-up separator; beyond five, one
                // looked-up text is appended, so eight grids still list five titles.
                string msg = LinqHelper.Join(selectedViews.Select(v => v.GetDataTitle(false)).Take(5).ToArray(),ResourceStrings.Lookup(1125));
                if (selectedViews.Count() > 5) {
                    msg += ResourceStrings.Lookup(118223);
                }
                // Titles may hold characters not allowed in file names, so the whole suggestion is
                // sanitized; it is only the default the user sees in the save dialog.
                msg = SanitizeFileName(name + ResourceStrings.Lookup(4498) + msg + ResourceStrings.Lookup(4503));
                FileDialogResult dialogResult = null;
                switch (exportSettings.SelectedFormat)
                {
                    case ExportOptionsViewModel.ExportFormat.Excel:
                        dialogResult = GetExcelPath(msg);
                        break;

                    case ExportOptionsViewModel.ExportFormat.XML:
                        dialogResult = GetXMLPath(msg);
                        break;
                }
                // A cancelled or invalid save dialog, or a format matching neither case so
                // dialogResult stays null, ends the export before any data is loaded.
                if (dialogResult?.IsValid != true) { return; }
                // From here msg holds the chosen path rather than the suggested name.
                msg = dialogResult.FileName;
                // Stage 0 is loading: the caller sees each grid in CurrentObject and may cancel
                // before loadData receives the same object.
                if (loadData != null) {                 using (new WaitCursor()){
                    UpdateCallbackData(callbackData,0,null,stageTotal,0);
                    CheckCancellationAndReportProgress(callerCallback,callbackData);
                    foreach (IExportableGrid t in selectedViews)
                    {
                        UpdateCallbackData(callbackData,0,t,stageTotal,stageCounter++);
                        CheckCancellationAndReportProgress(callerCallback,callbackData);
                        loadData(callbackData);
                    }
                    UpdateCallbackData(callbackData,0,null,stageTotal,stageCounter);
                    CheckCancellationAndReportProgress(callerCallback,callbackData);
                }}
                // Only one branch runs, since SelectedFormat holds a single value.
                if (exportSettings.SelectedFormat == ExportOptionsViewModel.ExportFormat.Excel)
                {
                    ExportToExcel(callerCallback,callbackData,selectedViews,msg,exportSettings);
                }

                if (exportSettings.SelectedFormat == ExportOptionsViewModel.ExportFormat.XML)
                {
                    ExportToData(callerCallback,callbackData,selectedViews,msg,exportSettings);
                }
            }
            catch (Exception ex){
                // A cancel requested through the callback ends quietly. Any other failure,
                // including the OperationCanceledException built from export errors while Cancel
                // stays false, is logged and its message shown.
                if (callbackData.Cancel) { return; }
                Logger.Error(ex,ResourceStrings.Lookup(118242));
                new MessageService().ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Without a callback nothing is reported and the export cannot be cancelled; otherwise the
        /// exception thrown here unwinds to the catch in Export.
        /// </summary>
        void CheckCancellationAndReportProgress(Action<ExportServiceCallbackData> callerCallback,ExportServiceCallbackData callbackData)
        {
            if (callerCallback == null) { return;}
            callerCallback(callbackData);
            if (callbackData.Cancel) { throw new OperationCanceledException(ResourceStrings.Lookup(118285)); }
        }

        /// <summary>
        /// All four fields are overwritten each time, so passing null clears the grid reported
        /// before.
        /// </summary>
        void UpdateCallbackData(ExportServiceCallbackData data,int stage,object gridObject,int stageTotal,int stageCounter)
        {
            data.Stage = stage;
            data.StageTotal = stageTotal;
            data.StageCounter = stageCounter;
            data.CurrentObject = gridObject;
        }

        /// <summary>
        /// Offers a single Excel 97-2003 filter, matching the Excel97To2003 format ExportToExcel
        /// writes, opening in the user's documents directory.
        /// </summary>
        FileDialogResult GetExcelPath(string msg)
        {
            FileFilter excelFormat = new FileFilter(UiStrings.MicrosoftExcel972003Files,UiStrings.MicrosoftExcel97_2003FileExtension);
            List<FileFilter> fileFormats = new List<FileFilter>();
            fileFormats.Add(excelFormat);
            return new FileDialogPresenter().ShowSaveDialog(fileFormats,excelFormat,msg,FileDialogHelper.GetCustomPlace(BusinessServer.DataMgr.Paths.UserDocumentsDirectory));
        }

        /// <summary>
        /// Stage 1: each grid becomes one worksheet of a single workbook, saved only after all
        /// grids are exported, so a failure or cancel partway writes no file.
        /// </summary>
        void ExportToExcel(Action<ExportServiceCallbackData> callerCallback,ExportServiceCallbackData callbackData,List<IExportableGrid> selectedViews,
                                           string filename,ExportOptionsViewModel exportSettings)
        {
            using (new WaitCursor()){
                WorkbookFormat workbookFormat = WorkbookFormat.Excel97To2003;
                DataPresenterExcelExporter exporter = new DataPresenterExcelExporter();
                // ExportEnded turns a cancelled export into an exception and CellExported blanks
                // infinite numbers; both are attached to this exporter only.
                exporter.ExportEnded += Exporter_ExportEnded;
                exporter.CellExported += Exporter_CellExported;
                Workbook workBook = new Workbook(workbookFormat);
                int stageTotal = selectedViews.Count;
                int stageCounter = 0;
                UpdateCallbackData(callbackData, 1, null, stageTotal, 0);
                CheckCancellationAndReportProgress(callerCallback, callbackData);
                foreach (IExportableGrid selectedGrid in selectedViews)
                {
                    UpdateCallbackData(callbackData, 1, selectedGrid, stageTotal, stageCounter++);
                    CheckCancellationAndReportProgress(callerCallback, callbackData);
                    string worksheetName = selectedGrid.GetDataTitle(exportSettings.IsUseMarketNameSelected);
                    // Each character of the looked-up string is replaced by '-' in the title
                    // before it is used as a sheet name.
                    ResourceStrings.Lookup(118322).ToList().ForEach(c => worksheetName = worksheetName.Replace(c,'-'));
                    string sheetName = worksheetName;
                    // Sheet names are cut to 31 characters, the Excel sheet-name limit; a
                    // 40-character title keeps its first 31.
                    if (sheetName.Length > 31)
                    {
                        sheetName = sheetName.Substring(0,31);
                    }
                    int tabCounter = 1;
                    // On a clash a numbered suffix is formatted and the unshortened title is cut
                    // so title plus suffix still fits 31 characters; with a 4-character suffix the
                    // first 27 characters are kept. The counter keeps rising until the name is
                    // free.
                    while (workBook.Worksheets.Any(a => a.Name == sheetName))
                    {
                        string suffix = string.Format(ResourceStrings.Lookup(118337), tabCounter++);
                        sheetName = worksheetName.Substring(0,Math.Min(worksheetName.Length,31 - suffix.Length));
                        sheetName = sheetName + suffix;
                    }
                    Worksheet w = workBook.Worksheets.Add(sheetName);
                    XamDataPresenter dp = selectedGrid.GetDataPresenter();
                    // Counted before exporting, used only in the message built if the export
                    // fails.
                    int fieldCount = dp.DefaultFieldLayout.Fields.Count(f => f.Visibility == Visibility.Visible);
                    try{
                        // A failure whose message matches the looked-up text becomes a
                        // OperationCanceledException naming the sheet and its visible field count, so the
                        // user sees which grid failed; any other failure is rethrown unchanged.
                        exporter.Export(dp,w);} catch (Exception ame) {
                        if (ame.Message.Contains(ResourceStrings.Lookup(118346)))
                        { throw new OperationCanceledException(string.Format(ResourceStrings.Lookup(118385),worksheetName,fieldCount)); }
                        else{ throw; }
                    }
                }
                // Written once after the loop; the final progress report follows the save.
                workBook.Save(filename, null);
                UpdateCallbackData(callbackData,1,null,stageTotal,stageCounter);
                CheckCancellationAndReportProgress(callerCallback,callbackData);
            }
            // Runs after the using block, so the wait cursor is already gone; the process
            // arguments wrap the saved path in looked-up text.
            Process.Start(ResourceStrings.Lookup(118659),ResourceStrings.Lookup(118684)+filename+ResourceStrings.Lookup(7396));
        }

        /// <summary>
        /// A float or double cell holding positive or negative infinity is overwritten with an
        /// empty string in the worksheet after it is exported.
        /// </summary>
        void Exporter_CellExported(object sender, CellExportedEventArgs e)
        {
            object value = e.Value;
            if (value is float && float.IsInfinity((float)value)
            || value is double && double.IsInfinity((double)value))
            {
                e.CurrentWorksheet.Rows[e.CurrentRowIndex].Cells[e.CurrentColumnIndex].Value = string.Empty;
            }
        }

        /// <summary>
        /// Offers an XML filter, selected by default, and an all-files filter, opening in the
        /// user's documents directory.
        /// </summary>
        FileDialogResult GetXMLPath(string msg)
        {
            FileFilter xmlFormat = new FileFilter(UiStrings.XMLFiles,UiStrings.XMLFilesExtension);
            FileFilter allFormat = new FileFilter(UiStrings.AllFiles,ResourceStrings.Lookup(95925));
            List<FileFilter> fileFormats = new List<FileFilter>();
            fileFormats.Add(xmlFormat);
            fileFormats.Add(allFormat);
            return new FileDialogPresenter().ShowSaveDialog(fileFormats,xmlFormat,msg,FileDialogHelper.GetCustomPlace(BusinessServer.DataMgr.Paths.UserDocumentsDirectory));
        }

        /// <summary>
        /// Stage 2: each grid becomes one DataTable of a single DataSet, written as XML only after
        /// all grids are read.
        /// </summary>
        void ExportToData(Action<ExportServiceCallbackData> callerCallback,ExportServiceCallbackData callbackData,List<IExportableGrid> selectedViews,
                                          string filename,ExportOptionsViewModel exportSettings)
        {
            string dataSetName = ResourceStrings.Lookup(118703);
            DataSet dataset = new DataSet(dataSetName);
            int stageTotal = selectedViews.Count;
            int stageCounter = 0;
            UpdateCallbackData(callbackData,2,null,stageTotal,0);
            CheckCancellationAndReportProgress(callerCallback,callbackData);
            foreach (IExportableGrid selectedGrid in selectedViews)
            {
                UpdateCallbackData(callbackData,2,selectedGrid,stageTotal,stageCounter++);
                CheckCancellationAndReportProgress(callerCallback,callbackData);
                string name = selectedGrid.GetDataTitle(exportSettings.IsUseMarketNameSelected);
                List<char> chars = ResourceStrings.Lookup(118322).ToList();
                // Same character replacement as for sheet names, but table names are not
                // shortened.
                chars.ForEach(c => name = name.Replace(c,'-'));
                string uniqueName = name;
                int tabCounter = 1;
                // A duplicate title is formatted with counter 1, 2, and so on, each built from the
                // unchanged name, until the result is unused.
                while (dataset.Tables.Contains(uniqueName))
                {
                    uniqueName = string.Format(ResourceStrings.Lookup(118712),name,tabCounter++);
                }
                DataTable table = dataset.Tables.Add(uniqueName);
                XamDataPresenter dp = selectedGrid.GetDataPresenter();
                // Visible fields are ordered by their group's column first and then their own
                // column, so the columns of a group stay together; the cell order below has
                // to use the same key so values land under the right headers.
                List<string> fieldNames = dp.DefaultFieldLayout.Fields.Where(f => f.Visibility == Visibility.Visible).OrderBy(f => GetGroupColumn(f)).ThenBy(f => f.ActualPosition.Column).Select(f => GetHeaderText(f)).ToList();
                // Header text can repeat, such as two ungrouped fields with the same label. The
                // second becomes a looked-up format of the label with 1 and a third with 2, so
                // every DataColumn name is unique within the table.
                HashSet<string> usedNames = new HashSet<string>();
                for (int i = 0;i<fieldNames.Count;i++){
                    string columnName = fieldNames[i];
                    int duplicateCounter = 0;
                    while (usedNames.Contains(columnName))
                    {
                        columnName = string.Format(ResourceStrings.Lookup(94949),fieldNames[i],++duplicateCounter);
                    }
                    usedNames.Add(columnName);
                    fieldNames[i] = columnName;
                }
                // DataColumn(name) defaults to the string type, so the values put in these columns
                // are stored as text.
                table.Columns.AddRange(fieldNames.Select(n => new DataColumn(n)).ToArray());
                // In a grouped grid the viewable records are group-by records, so the rows are the
                // record manager's filtered-in data records; summary records are not among them.
                foreach (DataRecord dataRecord in dp.RecordManager.GetFilteredInDataRecords())
                {
                    DataRow dr = table.NewRow();
                    List<object> rowValues = new List<object>();
                    var cells = dataRecord.Cells.Where(cell => cell.Field.Visibility == Visibility.Visible).OrderBy(cell => GetGroupColumn(cell.Field)).ThenBy(cell => cell.Field.ActualPosition.Column);
                    foreach (Cell cell in cells)
                    {
                        // Dates are written with DateTime.ToString, which follows the current
                        // culture's format.
                        if (cell.Value is DateTime)
                        {
                            DateTime val = (DateTime)cell.Value;
                            rowValues.Add(val.ToString());
                        }
                        else
                        {
                            if (cell.Value is float)
                            {
                                float floatValue = (float)cell.Value;
                                // An infinite float adds null in its place, so the number of
                                // values still matches the columns.
                                if (float.IsInfinity(floatValue))
                                {
                                    rowValues.Add(null);
                                    continue;
                                }
                            }
                            rowValues.Add(cell.Value);
                        }
                    }
                    // ItemArray is filled by position, so the number and order of values must
                    // match the columns added above.
                    dr.ItemArray = rowValues.ToArray();
                    table.Rows.Add(dr);
                }
            }
            // Written once after every table is filled; a cancel or error earlier leaves no file.
            dataset.WriteXml(filename);
            UpdateCallbackData(callbackData,2,null,stageTotal,stageCounter);
            CheckCancellationAndReportProgress(callerCallback,callbackData);
            // Starts the same looked-up process as the Excel export, with the written path.
            Process.Start(ResourceStrings.Lookup(118659),ResourceStrings.Lookup(118684)+filename+ResourceStrings.Lookup(7396));
        }

        /// <summary>
        /// All fields of a group return the group's column, so sorting by this key first keeps a
        /// group's columns together; ungrouped fields use their own column. With a group at column
        /// 1 and an ungrouped field at column 2, the group's fields come first.
        /// </summary>
        static int GetGroupColumn(Field field)
        {
            FieldGroup group = field.ParentFieldGroup;
            if (group == null)
            {
                return field.ActualPosition.Column;
            }
            return group.ActualPosition.Column;
        }

        /// <summary>
        /// The header is the trimmed group label, if any, followed directly by the field label,
        /// with two looked-up substrings each replaced by a third. Without a group the null prefix
        /// adds nothing to the concatenation.
        /// </summary>
        static string GetHeaderText(Field field)
        {
            FieldGroup group = field.ParentFieldGroup;
            string groupLabel = group == null ? null : Convert.ToString(group.Label).Trim();
            return (groupLabel + Convert.ToString(field.Label))
                .Replace(ResourceStrings.Lookup(3682),ResourceStrings.Lookup(9341))
                .Replace(ResourceStrings.Lookup(74646),ResourceStrings.Lookup(9341));
        }

        /// <summary>
        /// A cancelled export inside the library is turned into an OperationCanceledException that carries the
        /// inner exception's message, or the reason name otherwise.
        /// </summary>
        void Exporter_ExportEnded(object sender, ExportEndedEventArgs e)
        {
            // Reason is checked first, and the inner exception is read only when the reason is
            // Exception.
            if (e.Canceled)
            {
                throw new OperationCanceledException(e.CancelInfo.Reason == RecordExportCancellationReason.Exception ? e.CancelInfo.Exception.Message : e.CancelInfo.Reason.ToString());
            }
        }

        /// <summary>
        /// Public and static, and used by Export for the suggested name. Every invalid file-name
        /// character, the alternate directory separator, '*' and '?' become '_', so "a/b*c?" gives
        /// "a_b_c_".
        /// </summary>
        public static string SanitizeFileName(string name)
        {
            string ve = name;
            foreach (var a in Path.GetInvalidFileNameChars())
            {
                ve = ve.Replace(a, '_');
            }
            ve = ve.Replace(Path.AltDirectorySeparatorChar, '_');
            ve = ve.Replace('*', '_');
            ve = ve.Replace('?', '_');
            return ve;
        }
    }
}
