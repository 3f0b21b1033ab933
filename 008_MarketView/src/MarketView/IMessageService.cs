/*
 * Contract for showing the user a text message at three levels: plain, warning and error.
 */
using System.Windows;
using Microsoft.VisualBasic;
using System.Xml.Serialization;


namespace MarketView
{
    internal interface IMessageService
    {
        void ShowMessage(string message);
        void ShowWarning(string message);
        void ShowError(string message);
    }
}
