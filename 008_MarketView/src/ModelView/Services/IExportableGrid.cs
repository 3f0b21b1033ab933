/*
 * Implementers hand over their XamDataPresenter and a title chosen by a useFullName flag.
 */
using System.Windows;
using Microsoft.Win32;
using ModelView.Views;

namespace ModelView.Services
{
    public interface IExportableGrid
    {
        Infragistics.Windows.DataPresenter.XamDataPresenter GetDataPresenter();
        string GetDataTitle(bool useFullName);
    }
}
