using System.ComponentModel;
using System.Windows;

namespace ModelView.ViewModels
{
    /// <summary>
    /// Shared view-model state: whether the code runs inside the designer.
    /// </summary>
    internal static class VMBase
    {
        internal static bool IsDesignMode => DesignerProperties.GetIsInDesignMode(new DependencyObject());
    }
}
