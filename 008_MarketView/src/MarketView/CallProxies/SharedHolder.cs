// Call proxies: each method forwards to the one member its call sites imply.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using BusinessServer;
using Infragistics.Controls.Charts;
using Shared;
using Utility.Helpers;
using Utility.Logging;
using Utility.Messaging;
using Utility.Wpf.Helpers;

namespace MarketView
{
    internal static class SharedHolder007
    {
        internal static void Invoke(FinancialPriceSeries s, PriceDisplayType t) => s.PriceDisplayType = t;
    }

    internal static class SharedHolder0292
    {
        internal static Guid Call() => Guid.NewGuid();
    }

    internal static class SharedHolder0312
    {
        internal static Messenger Get() => Messenger.Default;
        internal static Messenger GetMessenger() => Messenger.Default;
        internal static Messenger Invoke() => Messenger.Default;
    }

    internal static class SharedHolder0362
    {
        internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.MiddleLowValue;
    }

    internal static class SharedHolder043
    {
        internal static void Invoke(FinancialPriceSeries s, string path) => s.CloseMemberPath = path;
    }

    internal static class SharedHolder0592
    {
        internal static double c70d591113923c0909dd60fc40278639d(double v) => Math.Abs(v);
    }

    internal static class SharedHolder065
    {
        internal static object Invoke(Application a, string key) => a.TryFindResource(key);
    }

    internal static class SharedHolder066
    {
        internal static CategoryAxisBase c70d591113923c0909dd60fc40278639d(CategorySeries s) => s.XAxis;
    }

    internal static class SharedHolder068
    {
        internal static bool Call<T>(ref T? v) where T : struct => v.HasValue;
    }

    internal static class SharedHolder0702
    {
        internal static DateTime Get(IBar b) => b.StartTime;
        internal static DateTime Invoke(IBar b) => b.StartTime;
    }

    internal static class SharedHolder0722
    {
        internal static object Call(WeakReference r) => r.Target;
    }

    internal static class SharedHolder08
    {
        internal static int cf74c20d2d15aa6583d86c62ec355a958(IComparable c, object o) => c.CompareTo(o);
    }

    internal static class SharedHolder080
    {
        internal static void Invoke(object s, DataTemplate t) => ((Series)s).LegendItemTemplate = t;
        internal static void Apply(object s, DataTemplate t) => ((Series)s).LegendItemTemplate = t;
    }

    internal static class SharedHolder086
    {
        internal static Brush Get() => ResourceLookup.GetBorderBrush();
    }

    internal static class SharedHolder106
    {
        internal static bool HasItems(IEnumerable items) => LinqHelper.IsAny(items);
    }

    internal static class SharedHolder1102
    {
        internal static string c70d591113923c0909dd60fc40278639d(string format, object a, object b, object c) => string.Format(format, a, b, c);
    }

    internal static class SharedHolder113
    {
        internal static void Invoke(object e, ContextMenu m) => ((FrameworkElement)e).ContextMenu = m;
        internal static void Apply(object e, ContextMenu m) => ((FrameworkElement)e).ContextMenu = m;
    }

    internal static class SharedHolder114
    {
        internal static Window Invoke(Window w, WindowSystemButtonsConfiguration c) => w.RemoveButtons(c);
    }

    internal static class SharedHolder1142
    {
        internal static DataTemplate Call() => ResourceLookup.GetVolumeTemplate();
    }

    internal static class SharedHolder1222
    {
        internal static void Invoke(string format, string arg) => Log.Trace(format, arg);
    }

    internal static class SharedHolder136
    {
        internal static void Invoke(System.Windows.Forms.PageSetupDialog d, bool v) => d.AllowPrinter = v;
    }

    internal static class SharedHolder1362
    {
        internal static Color Get() => Colors.Black;
    }

    internal static class SharedHolder25
    {
        internal static bool cf74c20d2d15aa6583d86c62ec355a958(LanguageSpecificStringDictionary names, XmlLanguage l) => names.ContainsKey(l);
    }

    internal static class SharedHolder65
    {
        internal static void Invoke<T>(ICollection<T> c, T item) => c.Add(item);
    }

    internal static class SharedHolder66
    {
        internal static void Call<T>(ICollection<T> c, T item) => c.Add(item);
    }

    internal static class SharedHolder89
    {
        internal static string cf74c20d2d15aa6583d86c62ec355a958(LanguageSpecificStringDictionary names, XmlLanguage l) => names[l];
    }
}
