// Call proxies: each method forwards to the one member its call sites imply.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;
using BusinessServer;
using DataModel;
using Infragistics.Controls.Charts;
using Infragistics.Windows.DataPresenter;
using Utility.Logging;
using Utility.Wpf;

namespace MarketView
{
    internal static class InstanceHolder0073
    {
        internal static void Invoke(FinancialPriceSeries s, CategoryAxisBase axis) => s.XAxis = axis;
    }

    internal static class InstanceHolder0133
    {
        internal static RuntimeConverter Call(Func<object, CultureInfo, object> convert, Func<object, CultureInfo, object> convertBack) => new RuntimeConverter(convert, convertBack);
    }

    internal static class InstanceHolder0193
    {
        internal static long Invoke(Entity e) => e.Id;
    }

    internal static class InstanceHolder031
    {
        internal static void Invoke(FinancialPriceSeries s, string path) => s.LowMemberPath = path;
    }

    internal static class InstanceHolder0332
    {
        internal static Shared.BarRange Invoke(TimeSeriesView v) => v.Range;
    }

    internal static class InstanceHolder04
    {
        internal static void Invoke(SetterBaseCollection c, SetterBase s) => c.Add(s);
    }

    internal static class InstanceHolder0412
    {
        internal static DateTime Invoke(TimeSeriesView v) => v.DataEnd;
    }

    internal static class InstanceHolder042
    {
        internal static Encoding Call() => Encoding.UTF8;
    }

    internal static class InstanceHolder0462
    {
        internal static XElement Call(XName name) => new XElement(name);
    }

    internal static class InstanceHolder051
    {
        internal static void Invoke<T>(List<T> l) => l.Clear();
    }

    internal static class InstanceHolder055
    {
        internal static List<T>.Enumerator Call<T>(List<T> l) => l.GetEnumerator();
    }

    internal static class InstanceHolder0572
    {
        internal static Application Invoke() => Application.Current;
    }

    internal static class InstanceHolder060
    {
        internal static bool Invoke<T>(HashSet<T> set, T item) => set.Contains(item);
    }

    internal static class InstanceHolder0802
    {
        internal static void Invoke(FrameworkElement e, Style s) => e.Style = s;
        internal static void Apply(FrameworkElement e, Style s) => e.Style = s;
    }

    internal static class InstanceHolder086
    {
        internal static FieldLayout cf74c20d2d15aa6583d86c62ec355a958(Field f) => f.Owner;
    }

    internal static class InstanceHolder0872
    {
        internal static string Convert(ref Thickness t) => t.ToString();
    }

    internal static class InstanceHolder0882
    {
        internal static T Invoke<T>(ref T? v) where T : struct => v.GetValueOrDefault();
    }

    internal static class InstanceHolder0992
    {
        internal static DataTemplate Invoke() => ResourceLookup.GetIndicatorTemplate();
    }

    internal static class InstanceHolder102
    {
        internal static bool Invoke<T>(ref List<T>.Enumerator e) => e.MoveNext();
    }

    internal static class InstanceHolder1023
    {
        internal static void Apply(StackedFragmentSeries f, string title) => f.Title = title;
    }

    internal static class InstanceHolder103
    {
        internal static bool Invoke<T>(List<T> l, T item) => l.Contains(item);
    }

    internal static class InstanceHolder115
    {
        internal static INonVolatileSchemaManager Invoke() => DataMgr.Instance.NonVolatileData;
        internal static INonVolatileSchemaManager c70d591113923c0909dd60fc40278639d() => DataMgr.Instance.NonVolatileData;
    }

    internal static class InstanceHolder116
    {
        internal static bool Invoke(Template t) => t.IsSystemTemplate;
    }

    internal static class InstanceHolder1213
    {
        internal static float cf74c20d2d15aa6583d86c62ec355a958(PredictedTrueRangeResult r) => r.MaximumLow;
    }

    internal static class InstanceHolder1283
    {
        internal static int cf74c20d2d15aa6583d86c62ec355a958(Indicator i) => i.GroupOrdinal;
    }

    internal static class InstanceHolder132
    {
        internal static void Invoke(string message) => Log.Write(message);
        internal static void Write(string message) => Log.Write(message);
    }

    internal static class InstanceHolder20
    {
        internal static bool Invoke(ComplexMarket m) => m.EverydayTrading;
    }

    internal static class InstanceHolder25
    {
        internal static int cf74c20d2d15aa6583d86c62ec355a958(IComparer c, object a, object b) => c.Compare(a, b);
    }

    internal static class InstanceHolder38
    {
        internal static void Invoke(Window w, double v) => w.MinHeight = v;
    }

    internal static class InstanceHolder50
    {
        internal static bool Invoke(FrameworkElement e) => e.IsLoaded;
    }

    internal static class InstanceHolder56
    {
        internal static void Invoke(System.Windows.Forms.PageSetupDialog d, bool v) => d.ShowNetwork = v;
    }

    internal static class InstanceHolder68
    {
        internal static Annotation[] Invoke(Chart c) => c.GetAnnotations();
    }

    internal static class InstanceHolder73
    {
        internal static void Invoke(XContainer c, object content) => c.Add(content);
    }

    internal static class InstanceHolder772
    {
        internal static object Invoke(GridViewColumn c) => c.Header;
    }

    internal static class InstanceHolder952
    {
        internal static V Invoke<K, V>(Dictionary<K, V> d, K key) => d[key];
    }
}
