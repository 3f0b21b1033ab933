/*
 * Three ways to combine a main instruction and content; MainInstructionAndContent is the zero
 * default.
 */
using System.ServiceModel;
using System.Windows;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using BusinessServer;

namespace ModelView.Services
{
    public enum DownlevelTextMode
    {
        MainInstructionAndContent,
        MainInstructionOnly,
        ContentOnly
    }
}
