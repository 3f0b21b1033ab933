// Call proxies: each method forwards to the one member its call sites imply.
using System.Windows;
using DataModel;

namespace MarketView
{
    internal static class DualHolder23
    {
        internal static string cf74c20d2d15aa6583d86c62ec355a958(Column c) => c.Filter;
    }

    internal static class DualHolder59
    {
        internal static double Invoke(Window w) => w.ActualHeight;
    }
}
