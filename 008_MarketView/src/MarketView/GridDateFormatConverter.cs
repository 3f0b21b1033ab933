/*
 * Formats a bound date for a data grid cell using the DateFormat of the GridViewModel behind that
 * grid. The converter parameter must be the cell's editor, which leads to its DataRecord, then to
 * the DataPresenter, and then to that presenter's DataContext. Each missing link returns null, and
 * the cell shows nothing.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Editors;
using ModelView.ViewModels;

namespace MarketView
{
	internal sealed class GridDateFormatConverter : IValueConverter
	{
		public GridDateFormatConverter()
		{
		}
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null value, or one whose text equals the looked-up resource string, is treated as
			// having no date.
			if (value==null || value.ToString().Equals(ResourceStrings.Lookup(9332)))
			{
				return null;
			}
			TextEditorBase textEditorBase = parameter as TextEditorBase;
			if (textEditorBase==null)
			{
				return null;
			}
			DataRecord dataRecord = textEditorBase.DataContext as DataRecord;
			if (dataRecord==null || dataRecord.DataPresenter==null)
			{
				return null;
			}
			object dataContext = dataRecord.DataPresenter.DataContext;
			if (dataContext==null)
			{
				return null;
			}
			// The presenter's context may be the view model itself, or an ObjectDataProvider whose
			// Data holds it.
			GridViewModel gridViewModel = dataContext as GridViewModel;
			if (gridViewModel == null)
			{
				ObjectDataProvider objectDataProvider = dataContext as ObjectDataProvider;
				if (objectDataProvider!=null)
				{
					gridViewModel = (objectDataProvider.Data as GridViewModel);
				}
			}
			if (gridViewModel==null)
			{
				return null;
			}
			// This throws if the value cannot be converted to a DateTime.
			DateTime dateTime = System.Convert.ToDateTime(value);
			return dateTime.ToString(gridViewModel.DateFormat);
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
		public static readonly GridDateFormatConverter Default = new GridDateFormatConverter();
	}
}
