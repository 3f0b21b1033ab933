// Call proxies: each method forwards to the one member its call sites imply.
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using DataModel;
using Infragistics.Controls.Charts;

namespace MarketView
{
    internal static class SelfInstanceHolder006
    {
        internal static bool Invoke(string s, string value) => s.StartsWith(value);
    }

    internal static class SelfInstanceHolder007
    {
        internal static XName Call(string name) => XName.Get(name);
    }

    internal static class SelfInstanceHolder020
    {
        internal static void Apply(StackedFragmentSeries f, string path) => f.ValueMemberPath = path;
    }

    internal static class SelfInstanceHolder039
    {
        internal static LanguageSpecificStringDictionary cf74c20d2d15aa6583d86c62ec355a958(FontFamily f) => f.FamilyNames;
    }

    internal static class SelfInstanceHolder045
    {
        internal static bool c70d591113923c0909dd60fc40278639d<T>(T a, T b) where T : class => a != b;
    }

    internal static class SelfInstanceHolder073
    {
        internal static Shared.FormFilter cf74c20d2d15aa6583d86c62ec355a958(GridFilterData d) => d.FormFilter;
    }

    internal static class SelfInstanceHolder088
    {
        internal static int Get(Column c) => c.Ordinal;
    }
}
