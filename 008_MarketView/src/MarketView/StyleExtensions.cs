/*
 * Parses WPF style markup into Style objects, serializes a style's setters back to markup, and
 * reads typed values out of style setters. The typed getters share GetDefaultValue, which takes
 * the first plain Setter for a property. The brush, double, point-option and visibility getters
 * also resolve dynamic resource references through Application.Current. A second group rebuilds
 * styles with one setter replaced, maps dash arrays to and from line types, and recolours brushes
 * while keeping their alpha. ParseStyleText and SerializeStyle meet in BuildPriceDisplayStyle,
 * which parses custom markup over a base style, replaces one setter and writes the result back to
 * text.
 */
using Infragistics.Controls.Charts;
using ModelView.CustomSeries;
using ModelView.Models;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml;
using Utility.Helpers;

namespace MarketView
{
    internal static class StyleExtensions
    {
        /// <summary>
        /// The colour lookups' fallback: all channels zero.
        /// </summary>
        static class C
        {
            internal static readonly Color Empty = default(Color);
        }

        /// <summary>
        /// Read once when the class is initialised. A string equal to it is treated as a style key
        /// reference, not as markup, so it is never parsed.
        /// </summary>
        internal static readonly string StyleKeyPrefix = ResourceStrings.Lookup(128487);

        #region StyleExtensions

        internal static bool HasStyleKeyPrefix(this string a) => a == StyleKeyPrefix;
        /// <summary>
        /// Text counts as markup only if it passes LinqHelper.IsAny and differs from the prefix.
        /// </summary>
        internal static bool IsRawStyleText(this string a) => LinqHelper.IsAny(a) ? !a.HasStyleKeyPrefix() : false;
        /// <summary>
        /// Falls back to b both when the text is not markup and when parsing returns null.
        /// </summary>
        internal static Style ParseStyleOrDefault(this string a, Style b) => IsRawStyleText(a) ? ParseStyleText(a, b) ?? b : b;

        internal static Style ParseStyleText(string styleText, Style baseStyle)
        {
            try
            {
                // Null is returned without parsing when there is nothing to parse, no base to fall
                // back on, or the text is the prefix key.
                if (string.IsNullOrEmpty(styleText) || baseStyle == null || styleText == StyleKeyPrefix)
                    return null;

                // The text is loaded as XML first, so malformed markup throws here and is caught
                // below. XamlReader then builds the object graph from the node reader.
                XmlDocument document = new XmlDocument();
                document.LoadXml(styleText);
                var parsed = XamlReader.Load(new XmlNodeReader(document));
                // A complete style is returned as it is and does not inherit from baseStyle.
                if (parsed is Style)
                    return parsed as Style;

                // Markup may hold just a setter list; it is wrapped in a new style based on baseStyle, so
                // baseStyle supplies every property the list leaves out.
                if (parsed is SetterBaseCollection)
                {
                    Style wrapped = new Style(baseStyle.TargetType);
                    wrapped.BasedOn = baseStyle;
                    (parsed as SetterBaseCollection).ForEach(wrapped.Setters.Add);
                    return wrapped;
                }

                // Any other root object, such as a brush, yields null.
                return null;
            }
            catch (Exception e)
            {
                // Parse errors are logged and swallowed, so callers see null and use their
                // fallback.
                LogManager.ReportHandled(e, $"NOTE: Couldn't parse {styleText}");
                return null;
            }
        }

        /// <summary>
        /// Unlike ParseStyleText this needs no base style. A full style gives its own setters, a
        /// bare setter list is returned directly, and anything else gives null.
        /// </summary>
        internal static SetterBaseCollection ParseSetters(string styleText)
        {
            try
            {
                if (string.IsNullOrEmpty(styleText))
                    return null;

                XmlDocument document = new XmlDocument();
                document.LoadXml(styleText);
                var parsed = XamlReader.Load(new XmlNodeReader(document));
                if (parsed is Style)
                    return (parsed as Style).Setters;

                return parsed as SetterBaseCollection;
            }
            catch (Exception e)
            {
                LogManager.ReportHandled(e, $"NOTE: Couldn't parse {styleText}");
                return null;
            }
        }
        #endregion StyleExtensions

        #region StyleHelpers

        #region StyleToCode
        /// <summary>
        /// Writes only the setters, not the Style element. The output is therefore a setter list,
        /// which ParseStyleText wraps on top of a base style when it is read back.
        /// </summary>
        internal static string SerializeStyle(object style)
        {
            var settings = new XmlWriterSettings();
            // Fragment conformance lets the writer accept the collection without a single document
            // root. No indentation and no newline handling keep the output on one line.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.Indent = false;
            settings.NamespaceHandling = NamespaceHandling.OmitDuplicates;
            settings.NewLineHandling = NewLineHandling.None;
            settings.OmitXmlDeclaration = false;

            SetterBaseCollection setters = (style as Style).Setters;
            var builder = new StringBuilder();

            using (var writer = XmlWriter.Create(builder, settings))
            {
                var manager = new XamlDesignerSerializationManager(writer);
                // Expression mode writes markup extensions such as dynamic resource references as
                // expressions rather than evaluating them to their current values.
                manager.XamlWriterMode = XamlWriterMode.Expression;
                XamlWriter.Save(setters, manager);
                writer.Flush();
            }
            return builder.ToString();
        }
        #endregion StyleToCode

        #region ColorWise (Color + Style)

        internal static Color GetStyleColor(Style a, DependencyProperty b) => GetStyleColor(a?.Setters, b);
        internal static Color GetStyleColor(Style a, DependencyProperty b, Color c) => GetStyleColor(a?.Setters, b, c);
        internal static Color GetStyleColor(SetterBaseCollection a, DependencyProperty b) => GetStyleColor(a, b, C.Empty);
        /// <summary>
        /// Resolves the property's brush through GetStyleBrush and takes its colour. A missing
        /// setter, a non-brush value, or a brush other than solid or linear gradient all return c.
        /// </summary>
        internal static Color GetStyleColor(SetterBaseCollection a, DependencyProperty b, Color c) => GetColor(GetStyleBrush<Brush>(a, b)) ?? c;

        /// <summary>
        /// A linear gradient reports its first stop's colour. An empty stop list gives null, as
        /// does a null brush or any other brush type.
        /// </summary>
        internal static Color? GetColor(Brush brush) => brush switch
        {
            SolidColorBrush s => s.Color,
            LinearGradientBrush l when l.GradientStops is GradientStopCollection s => s.FirstOrDefault()?.Color,
            _ => default,
        };

        /// <summary>
        /// A solid brush is recoloured outright. In a linear gradient, every stop whose RGB matches
        /// the first stop's RGB takes the new RGB and keeps its own alpha. For example, stops red
        /// at alpha 255, red at 128 and blue, given green, become green at 255, green at 128 and
        /// blue.
        /// </summary>
        internal static void SetColor(Brush brush, Color color)
        {
            if (brush is SolidColorBrush b)
                b.Color = color;

            if (brush is LinearGradientBrush l && l.GradientStops is GradientStopCollection s && s.FirstOrDefault() is GradientStop o)
                s.Where(_ => AreColorsEqual(_.Color, o.Color)).ToList().ForEach(i => i.Color = MergeColorChannels(i.Color, color));
        }
        #endregion ColorWise

        #region Brush

        internal static SolidColorBrush GetStyleBrush(Style a, DependencyProperty b) => GetStyleBrush<SolidColorBrush>(a?.Setters, b);
        /// <summary>
        /// The gradient is cloned, so changes made to the result, for example with SetColor, do not
        /// reach the brush held by the style.
        /// </summary>
        internal static LinearGradientBrush GetStyleLinearBrush(Style a, DependencyProperty b) => GetStyleBrush<LinearGradientBrush>(a?.Setters, b).Clone();

        /// <summary>
        /// Only the first setter for b is considered. A dynamic resource reference is resolved
        /// against the application's resources before the type check, and a value that is not an A
        /// gives null.
        /// </summary>
        internal static A GetStyleBrush<A>(SetterBaseCollection a, DependencyProperty b) where A : Brush
        {
            if (a.IsAny())
            {
                if (GetDefaultValue(a, b, out object c))
                {
                    if (c is DynamicResourceExtension s)
                        c = Application.Current.FindResource(s.ResourceKey);

                    return c as A;
                }
            }
            return default;
        }
        #endregion Brush

        #region Bool
        /// <summary>
        /// A missing setter gives false.
        /// </summary>
        internal static bool GetStyleBool(Style a, DependencyProperty b) => GetStyleBool(a?.Setters, b);
        internal static bool GetStyleBool(SetterBaseCollection a, DependencyProperty b)
        {
            bool _ = default;
            if (GetDefaultValue(a, b, out object o))
                _ = (bool)o;

            return _;
        }
        #endregion Bool

        #region Double

        internal static double GetStyleDouble(Style a, DependencyProperty b) => GetStyleDouble(a?.Setters, b);
        internal static double GetStyleDouble(SetterBaseCollection a, DependencyProperty b)
        {
            double _ = 0;
            if (GetDefaultValue(a, b, out object o))
            {
                // A dynamic resource reference is looked up in the application resources. Any
                // other value is unboxed directly, so it must already be a double. A missing
                // setter gives 0.
                if (o.GetType().In(typeof(DynamicResourceExtension)))
                    _ = (double)Application.Current.FindResource(((DynamicResourceExtension)o).ResourceKey);
                else
                    _ = (double)o;
            }
            return _;
        }

        internal static DoubleCollection GetStyleDoubleCollection(Style a, DependencyProperty b) => GetStyleDoubleCollection(a?.Setters, b);
        internal static DoubleCollection GetStyleDoubleCollection(SetterBaseCollection a, DependencyProperty b)
        {
            DoubleCollection _ = default;
            // A value that is not a DoubleCollection gives null, the same as a missing setter.
            if (GetDefaultValue(a, b, out object o))
                _ = o as DoubleCollection;

            return _;
        }
        #endregion Double
        #region T
        internal static A GetStyleValue<A>(Style a, DependencyProperty b, Type c = default) => GetStyleValue<A>(a?.Setters, b, c);
        /// <summary>
        /// Falls back in order: a non-null setter value, then the property's metadata default for
        /// type c if c is given, else the property's global default. If all of these are null,
        /// default(A) is returned.
        /// </summary>
        internal static A GetStyleValue<A>(SetterBaseCollection a, DependencyProperty b, Type c = default)
        {
            if (GetDefaultValue(a, b, out object d))
            {
                if (d != default)
                    return (A)d;
            }
            if (c != null)
            {
                var m = b.GetMetadata(c);
                if (m.DefaultValue != default)
                    return (A)m.DefaultValue;
            }
            else
            {
                if (b.DefaultMetadata.DefaultValue != default)
                    return (A)b.DefaultMetadata.DefaultValue;
            }

            return default;
        }

        #endregion T
        #region Enum

        /// <summary>
        /// Only the entry count and the first dash length decide the type, matching
        /// CreateDashArray. {4,4} is Dash, {1,1} is Dot, {2,2} is Threshold, and any four-entry
        /// array is DashDot. Null or any other shape is Solid.
        /// </summary>
        internal static LineType GetLineType(DoubleCollection dashArray)
        {
            if (dashArray == default) return LineType.Solid;
            else
            {
                if (dashArray.Count == 2)
                {
                    if (dashArray[0] == 4) return LineType.Dash;
                    else if (dashArray[0] == 1) return LineType.Dot;
                    else if (dashArray[0] == 2) return LineType.Threshold;
                }
                else if (dashArray.Count == 4)
                    return LineType.DashDot;
            }
            return LineType.Solid;
        }
        /// <summary>
        /// Solid and any unlisted value give null, which GetLineType maps back to Solid.
        /// </summary>
        internal static DoubleCollection CreateDashArray(LineType a) => a switch
        {
            LineType.Dash => new DoubleCollection { 4, 4 },
            LineType.Dot => new DoubleCollection { 1, 1 },
            LineType.DashDot => new DoubleCollection { 4, 2, 1, 2 },
            LineType.Threshold => new DoubleCollection { 2, 2 },
            _ => default,
        };

        internal static PriceDisplayType GetStylePriceDisplayType(Style a, DependencyProperty b) => GetStylePriceDisplayType(a?.Setters, b);
        internal static PriceDisplayType GetStylePriceDisplayType(SetterBaseCollection a, DependencyProperty b)
        {
            // A missing setter gives the enum's zero value.
            var _ = (PriceDisplayType)default;
            if (GetDefaultValue(a, b, out object o))
                _ = (PriceDisplayType)o;
            return _;
        }

        #endregion Enum

        /// <summary>
        /// Builds a new style with the same target type and base, copies every plain Setter except
        /// those for a, then appends a with defaultValue. The input style is not changed. Only
        /// Setter entries are copied; triggers and other setter kinds are not.
        /// </summary>
        internal static Style SetStyleProperty(Style style, DependencyProperty a, object defaultValue)
        {
            var c = new Style(style.TargetType);
            c.BasedOn = style.BasedOn;
            var x = style.Setters.OfType<Setter>().Where(_ => _.Property != a);
            foreach (Setter i in x) c.Setters.Add(new Setter(i.Property, i.Value));
            c.Setters.Add(new Setter(a, defaultValue));
            return c;
        }

        /// <summary>
        /// Returns serialized setter markup with DisplayType set to OHLC when v2 is true and
        /// Candlestick otherwise.
        /// </summary>
        internal static string BuildPriceDisplayStyle(string b, bool v2)
        {
            // The indicator style is the base; custom markup in b is parsed on top of it. If
            // parsing fails, the base style is kept.
            Style a = ResourceLookup.GetIndicatorStyle("?Style_CCI");
            if (b.IsRawStyleText()) a = ParseStyleText(b, a) ?? a;
            var c = new Style(a.TargetType);
            c.BasedOn = a;
            // Uses the same copy-and-replace as SetStyleProperty, but the new style is based on a
            // itself rather than on a's base.
            var x = a.Setters.OfType<Setter>().Where(_ => _.Property != FinancialPriceSeries.DisplayTypeProperty);
            foreach (Setter i in x) c.Setters.Add(new Setter(i.Property, i.Value));
            c.Setters.Add(new Setter(FinancialPriceSeries.DisplayTypeProperty, v2 ? PriceDisplayType.OHLC : PriceDisplayType.Candlestick));
            // Only the setters are serialized, so the BasedOn link is not part of the output.
            return SerializeStyle(c);
        }

        /// <summary>
        /// Shared lookup for the getters. It takes the first Setter for b and returns true even
        /// when that setter's value is null. A null collection gives false.
        /// </summary>
        private static bool GetDefaultValue(SetterBaseCollection a, DependencyProperty b, out object defaultValue)
        {
            defaultValue = default;
            var m = a?.OfType<Setter>().FirstOrDefault(_ => _.Property == b);
            if (m != null)
            {
                defaultValue = m.Value;
                return true;
            }
            return false;
        }

        internal static TriStatePositionSimple GetTriStatePositionSimple(Style a, DependencyProperty b)
        {
            if (a != default)
            {
                // SingleOrDefault throws if the style holds two setters for b, unlike the
                // FirstOrDefault lookup used by the other getters.
                var s = a.Setters.OfType<Setter>().SingleOrDefault(_ => _.Property == b);
                if (s != null)
                {
                    // A stored simple position is returned directly. Otherwise the value is cast
                    // to the full enum, and each WithStrength variant folds into its plain
                    // position.
                    if (s.Value is TriStatePositionSimple v) return v;

                    switch ((TriStatePosition)s.Value)
                    {
                        case TriStatePosition.Bottom:
                        case TriStatePosition.BottomWithStrength:
                            return TriStatePositionSimple.Bottom;
                        case TriStatePosition.Stretch:
                        case TriStatePosition.StretchWithStrength:
                            return TriStatePositionSimple.Stretch;
                        case TriStatePosition.Top:
                        case TriStatePosition.TopWithStrength:
                            return TriStatePositionSimple.Top;
                    }
                }
            }
            // No style, no setter, or an unlisted enum value all give Bottom.
            return TriStatePositionSimple.Bottom;
        }

        internal static TriStatePosition GetTriStatePosition(Style a, DependencyProperty b)
        {
            if (a != default)
            {
                var s = a.Setters.OfType<Setter>().SingleOrDefault(_ => _.Property == b);
                if (s != null)
                    return (TriStatePosition)s.Value;
            }
            // A missing style or setter gives BottomWithStrength.
            return TriStatePosition.BottomWithStrength;
        }

        internal static PointStyleOptions GetPointStyleOptions(Style a, DependencyProperty b) => GetPointStyleOptions(a?.Setters, b);
        internal static PointStyleOptions GetPointStyleOptions(SetterBaseCollection a, DependencyProperty b)
        {
            // Spot is kept when no setter exists. A dynamic resource reference is resolved before
            // the cast.
            var _ = PointStyleOptions.Spot;
            if (GetDefaultValue(a, b, out object o))
            {
                if (o is DynamicResourceExtension s) o = Application.Current.FindResource(s.ResourceKey);
                _ = (PointStyleOptions)o;
            }
            return _;
        }
        #region Visibility

        internal static Visibility GetStyleVisibility(Style a, DependencyProperty b)
        {
            // Stays Visible unless a setter, or the resource it references, says otherwise.
            var _ = Visibility.Visible;
            if (GetDefaultValue(a?.Setters, b, out object o))
            {
                if (o is DynamicResourceExtension s) o = Application.Current.FindResource(s.ResourceKey);
                _ = (Visibility)o;
            }
            return _;
        }
        #endregion Visibility
        #endregion StyleHelpers

        #region Colors

        /// <summary>
        /// Alpha is ignored, so colours that differ only in opacity compare equal. SetColor uses
        /// this to match gradient stops.
        /// </summary>
        internal static bool AreColorsEqual(Color a, Color b)
        {
            return a.R == b.R && a.G == b.G && a.B == b.B;
        }

        /// <summary>
        /// The result keeps a's alpha and takes b's RGB. For example, a = #80FF0000 and b =
        /// #FF00FF00 give #8000FF00.
        /// </summary>
        internal static Color MergeColorChannels(Color a, Color b)
        {
            var c = new Color();
            c.A = a.A;
            c.R = b.R;
            c.G = b.G;
            c.B = b.B;
            return c;
        }
        #endregion Colors
    }
}
