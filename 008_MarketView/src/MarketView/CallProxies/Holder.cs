// Call proxies: each method forwards to the one member its call sites imply.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using BusinessServer;
using DataModel;
using Infragistics.Controls;
using Infragistics.Controls.Charts;
using Infragistics.Windows.DataPresenter;
using Shared;
using Utility.Logging;

namespace MarketView
{
    internal static class Holder004
    {
        internal static string Invoke(Line l) => l.Style;
        internal static string Call(Line l) => l.Style;
        internal static string Resolve(Line l) => l.Style;
        internal static string Apply(Line l) => l.Style;
    }

    internal static class Holder015
    {
        internal static GroupType Invoke(Group g) => g.GroupType;
    }

    internal static class Holder04
    {
        internal static SeriesViewer c70d591113923c0909dd60fc40278639d(Series s) => s.SeriesViewer;
    }

    internal static class Holder0502
    {
        internal static Color Get() => Colors.Orange;
    }

    internal static class Holder0582
    {
        internal static ObservableCollection<T> Execute<T>(IEnumerable<T> items) => new ObservableCollection<T>(items);
    }

    internal static class Holder060
    {
        internal static void Invoke(CategoryAxisBase axis, double gap) => axis.Gap = gap;
    }

    internal static class Holder070
    {
        internal static Exception Get(BarsResult r) => r.ExceptionInfo;
    }

    internal static class Holder0722
    {
        internal static void cf74c20d2d15aa6583d86c62ec355a958(UIElement e, bool enabled) => e.IsEnabled = enabled;
    }

    internal static class Holder0772
    {
        internal static string Call(XElement e) => e.Value;
        internal static string Invoke(XElement e) => e.Value;
    }

    internal static class Holder0842
    {
        internal static void Invoke(XNode n) => n.Remove();
    }

    internal static class Holder085
    {
        internal static void Invoke(Window w, double width) => w.Width = width;
    }

    internal static class Holder0862
    {
        internal static Style Invoke(Style s) => s.BasedOn;
    }

    internal static class Holder090
    {
        internal static XDocument Call(string path) => XDocument.Load(path);
    }

    internal static class Holder091
    {
        internal static FieldCollection cf74c20d2d15aa6583d86c62ec355a958(FieldLayout l) => l.Fields;
    }

    internal static class Holder092
    {
        internal static string Invoke(ref long v) => v.ToString();
    }

    internal static class Holder1002
    {
        internal static void Invoke(XDocument d, XmlWriter w) => d.Save(w);
    }

    internal static class Holder1103
    {
        internal static void Invoke(object o, DependencyProperty p, object v) => ((DependencyObject)o).SetValue(p, v);
        internal static void Apply(object o, DependencyProperty p, object v) => ((DependencyObject)o).SetValue(p, v);
    }

    internal static class Holder1123
    {
        internal static void Call(string message) => Log.Write(message);
    }

    internal static class Holder1233
    {
        internal static DateTime Invoke(BarDuration d, BarRange r, DateTime start) => global::Shared.BarHelper.GetRangeEndTime(d, r, start);
    }

    internal static class Holder129
    {
        internal static string cf74c20d2d15aa6583d86c62ec355a958(Field f) => f.Name;
    }

    internal static class Holder1323
    {
        internal static object Invoke(Setter s) => s.Value;
    }

    internal static class Holder1363
    {
        internal static DateTime Invoke(TimeSeriesView v) => v.CustomDateTo;
    }

    internal static class Holder34
    {
        internal static void Invoke(string message) => Log.Trace(message);
    }

    internal static class Holder68
    {
        internal static Type Call(RuntimeTypeHandle h) => Type.GetTypeFromHandle(h);
    }

    internal static class Holder82
    {
        internal static void Invoke(Group g, string description) => g.Description = description;
    }

    internal static class Holder90
    {
        internal static Dispatcher Invoke() => Application.Current.Dispatcher;
    }
}
