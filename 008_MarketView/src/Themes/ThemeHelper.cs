/*
 * Manages the application's color themes and chart color palettes as one static helper, backed by
 * the user settings in ModelView.Properties.Settings.Default. The static constructor builds the
 * fixed palettes, loads saved custom line colors and picks a default theme from the licence
 * edition. SetTheme swaps the theme ResourceDictionary in the application's merged dictionaries,
 * saves the name and sends ThemeChangedMessage. Per-theme values (custom line color, crosshair
 * color) are kept in arrays or comma-separated settings whose positions line up with
 * AvailableThemes, so index 0 is "Default" and index 1 is "Enterprise". Report views get an extra
 * dictionary merged into their own resources, and sectors or group types map to hex color strings.
 */
using Microsoft.VisualBasic;
using ModelView;
using ModelView.Models;
using Shared;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Utility;
using Utility.Helpers;
using Utility.Messaging;

namespace Themes
{
    public static class ThemeHelper
    {
        #region private fields
        private static readonly string _themeLocation;
        /// <summary>
        /// Folder part of the pack URI that every theme name is appended to, built once in the
        /// static constructor.
        /// </summary>
        private static readonly string _themeUri;
        private static readonly string _defaultThemeName;
        private static readonly string _reportThemeName;
        /// <summary>
        /// One entry per theme, in AvailableThemes order; used to seed CustomLineColors and by
        /// ResetCustomLineColor.
        /// </summary>
        private static readonly string[] _defaultCustomLineColors;
        /// <summary>
        /// Fallback per-theme crosshair colors, used whenever the CrosshairThemeColors setting is
        /// null.
        /// </summary>
        private static readonly string[] _defaultCrosshairColors;
        /// <summary>
        /// Sector palette; keys are not contiguous, so lookups go through ContainsKey and fall back
        /// to the extended palette.
        /// </summary>
        private static readonly Dictionary<int, string> _sectorColors;
        private static readonly Dictionary<Shared.GroupType, string> _groupTypeColors;

        // extended is a secondary palette for sectors past the last key of the default dictionary
        // they're queried from the last key on
        private static readonly string[] _extendedColors = new string[]
        {
            "#AFCFED", "#B0E0E6", "#B2FFFF", "#AFEEEE", "#A4D3EE",
            "#9BCDD2", "#98F5FF", "#96CDCD", "#91CFE7", "#8FC3CA",
            "#8EE5EE", "#8DBDBD", "#8CCDE3", "#8AB3B8", "#8AE1EB",
            "#8AAFAF", "#89C7DF", "#88A7AD", "#86DDE7", "#86ABAB"
        };        

        /// <summary>
        /// Returned by the color lookups when no palette entry matches.
        /// </summary>
        private static readonly string _defaultColor = "#FFFFFFFF";

        #endregion
        #region constructor
        static ThemeHelper()
        {
            _themeLocation = "Themes/Generic.xaml";
            _themeUri = $"pack://application:,,,/ModelView;component/{_themeLocation.Substring(0, _themeLocation.LastIndexOf('/') + 1)}";

            _reportThemeName = "GenericReports";

            // dictionary matched by Sector ID
            _sectorColors = new Dictionary<int, string>
            {
                { 0, "#1F77B4" }, { 1, "#FF7F0E" }, { 2, "#2CA02C" }, { 3 , "#D62728" },
                { 4, "#9467BD" }, { 5, "#8C564B" }, { 6, "#E377C2" }, { 7, "#7F7F7F" },
                { 8, "#BCBD22" }, { 9, "#1F77B4" }, { 10, "#FF7F0E" }, { 11, "#2CA02C" },
                { 12, "#D62728" }, { 13, "#9467BD" }, { 14, "#8C564B" }, { 15, "#E377C2" },
                { 16, "#7F7F7F" }, { 17, "#BCBD22" }, { 18, "#1F77B4" }, { 19, "#FF7F0E" },
                { 20, "#2CA02C" }, { 21, "#D62728" }, { 22, "#9467BD" }, { 23, "#8C564B" },
                { 24, "#E377C2" }, { 25, "#7F7F7F" }, { 26, "#BCBD22" }, { 27, "#17BECF" },
                { 28, "#ACC8E5" }, { 29, "#FFBB78" }, { 30, "#98DF8A" }, { 31, "#FF9896" },
                { 32, "#C5B0D5" }, { 33, "#C49C94" }, { 34, "#F7B6D2" }, { 35, "#C7C7C7" }, { 36, "#DBDB8D" },
                { 37, "#9EDAE5" }, { 38, "#AEC7E8" }, { 39, "#FFBB78" }, { 40, "#98DF8A" }, { 41, "#FF9896" },
                { 42, "#C5B0D5" }, { 43, "#C49C94" }, { 44, "#F7B6D2" }, { 45, "#C7C7C7" }, { 46, "#DBDB8D" },
                { 47, "#9EDAE5" }, { 48, "#AEC7E8" }, { 49, "#FFBB78" }, { 50, "#98DF8A" }, { 51, "#FF9896" },
                { 52, "#C5B0D5" }, { 53, "#C49C94" }, { 241, "#8C564B" }, { 242, "#E377C2" },
                { 243, "#7F7F7F" }, { 244, "#BCBD22" }, { 245, "#17BECF" }, { 246, "#ACC8E5" }, { 247, "#FFBB78" }, { 248, "#98DF8A" },
                { 249, "#FF9896" }, { 250, "#C5B0D5" }, { 251, "#C49C94" }, { 252, "#F7B6D2" }, { 253, "#C7C7C7" }, { 254, "#DBDB8D" }, { 255, "#9EDAE5" },
                { 256, "#17BECF" }, { 257, "#ACC8E5" }, { 258, "#FFBB78" }, { 259, "#98DF8A" }, { 260, "#FF9896" }, { 261, "#C5B0D5" }, { 262, "#C49C94" },
                { 263, "#F7B6D2" }, { 264, "#C7C7C7" }, { 265, "#DBDB8D" }, { 266, "#9EDAE5" }, { 267, "#AEC7E8" }, { 277, "#ACC8E5" }, { 314, "#FFBB78" }, { 315, "#98DF8A" },
                { 316, "#FF9896" }, { 317, "#C5B0D5" }, { 318, "#C49C94" }, { 319, "#F7B6D2" }, { 320, "#C7C7C7" }
            };

            // dictionary matched by Group Type
            _groupTypeColors = new Dictionary<GroupType, string>
            {
                { GroupType.Tanker, "#1F77B4" },
                { GroupType.ProductTanker, "#FF7F0E" },
                { GroupType.IsoTanker, "#2CA02C" },
                { GroupType.POLATanker, "#D62728" },
                { GroupType.Bulker, "#9467BD" },
                { GroupType.HaulBulker, "#8C564B" },
                { GroupType.SoloBulker, "#E377C2" },
                { GroupType.Containership, "#7F7F7F" },
            };

            // Must be assigned before IsEnterprise is used below, because _defaultThemeName
            // indexes into this array.
            AvailableThemes = new string[] { "Default", "Enterprise" };
            _defaultCustomLineColors = new string[] { "#FF000000", "#FFFFFFFF" };

            // ToArray makes a separate array, so writes to CustomLineColors leave the defaults
            // intact for ResetCustomLineColor.
            CustomLineColors = _defaultCustomLineColors.ToArray();
            // Saved colors override defaults position by position; only the first Math.Min(saved,
            // 2) entries are copied, so a single saved value replaces just the "Default" theme's
            // color and extra values are ignored.
            var lineColors = ModelView.Properties.Settings.Default.CustomLineThemeColors.Split(',');
            for (int i = 0; i < Math.Min(lineColors.Length, CustomLineColors.Length); i++)
                CustomLineColors[i] = lineColors[i];

            _defaultCrosshairColors = new[] { "#FF853F05", "#FF853F05" };

            // The licence edition picks the fallback theme that CurrentTheme returns when the
            // saved setting is not a known theme name.
            _defaultThemeName = IsEnterprise() ? AvailableThemes[1] : AvailableThemes[0];
        }

        /// <summary>
        /// A value already known to the licence wins. Otherwise the edition is inferred from
        /// either assembly being present next to the executable.
        /// </summary>
        private static bool IsEnterprise()
        {
            // A non-null result is treated as final; only null falls through to the file checks.
            var verified = Slps.License.IsEnterpriseOrNull();
            if (verified is not null) return verified.Value;

            var proAssembly = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"SLPS-EnterpriseProvider.dll");
            var bsAssembly = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"SLPS-BusinessServer.dll");

            // True if either of the two assemblies exists in the application's base directory.
            return System.IO.File.Exists(proAssembly) || System.IO.File.Exists(bsAssembly);
        }
        #endregion
        #region public properties
        /// <summary>
        /// Has no setter, so the array itself is never replaced; all updates write into its
        /// elements in place.
        /// </summary>
        public static string[] CustomLineColors
        {
            get;
        }

        /// <summary>
        /// Validates the saved name against AvailableThemes, so an empty or stale setting resolves
        /// to _defaultThemeName instead of an unknown theme.
        /// </summary>
        public static string CurrentTheme
        {
            get
            {
                if (!AvailableThemes.Contains(ModelView.Properties.Settings.Default.ColorTheme))
                    return _defaultThemeName;
                return ModelView.Properties.Settings.Default.ColorTheme;
            }
        }
        public static string[] AvailableThemes
        {
            get;
        }
        #endregion
        #region methods

        /// <summary>
        /// For example, ThemeUri("Enterprise") gives ".../component/Themes/Enterprise.xaml"; the
        /// lookups compare against this exact URI.
        /// </summary>
        private static Uri ThemeUri(string name) => new(_themeUri + name + ".xaml", UriKind.Absolute);
        private static ResourceDictionary CreateResourceDictionary(Uri sourceUri)
        {
            // Source is assigned between the two App calls, which bracket the load of the XAML
            // from the pack URI.
            ResourceDictionary resDict = new ResourceDictionary();
            App.EnableFrameworkSource(resDict);
            resDict.Source = sourceUri;
            App.DisableFrameworkSource(resDict);
            return resDict;
        }
        private static (Uri source, int index) CurrentThemeDictionarySourceAndIndex()
        {
            var dictionaries = Application.Current.Resources.MergedDictionaries;
            // Finds the merged dictionary that SetTheme loaded, whose Source is the address of one
            // of AvailableThemes. If none matches, index -1 makes SetTheme append instead of replace.
            var genericTheme = dictionaries.FirstOrDefault(x => AvailableThemes.Any(name => x.Source == ThemeUri(name)));

            // Returns both the source, so SetTheme can skip a reload, and the position, so the
            // replacement keeps the same merge order.
            return genericTheme is null
                ? (null, -1)
                : (genericTheme.Source, dictionaries.IndexOf(genericTheme));
        }

        public static void SetTheme(string name)
        {
            try
            {
                var (sourceValue, index) = CurrentThemeDictionarySourceAndIndex();

                var target = ThemeUri(name);
                // Already showing this theme, so nothing is reloaded, saved or announced.
                if (sourceValue == target) return;

                var resDict = CreateResourceDictionary(target);

                // Replacing in place keeps the theme at the same position among the merged
                // dictionaries, which matters for resource lookup precedence; appending is only
                // for the first load.
                if (index > -1)
                    Application.Current.Resources.MergedDictionaries[index] = resDict;
                else
                    Application.Current.Resources.MergedDictionaries.Add(resDict);

                // Saved only after the dictionary swap succeeded, then listeners are told through
                // ThemeChangedMessage.
                ConfigurationHelper.Update(ModelView.Properties.Settings.Default, x =>
                {
                    x.ColorTheme = name;
                });

                Messenger.Default.Send(new ThemeChangedMessage());
            }
            catch (Exception)
            {
            }
        }

        public static void UpdateThemeCrosshairStyle()
        {
            // Does nothing unless the current resources hold a Style under this key; its
            // TargetType is reused for the new style.
            if (Application.Current.Resources["ShapeLineStyle"] is not Style style) return;

            // Builds a new Style instead of editing the existing one, then replaces the resource,
            // so elements using it as a dynamic resource pick up the change.
            Style crosshairStyle = new Style(style.TargetType);
            var themeIndex = Array.IndexOf(AvailableThemes, CurrentTheme);

            // The setting holds one color per theme, comma-separated, indexed like
            // AvailableThemes.
            var crosshairThemeColors = ModelView.Properties.Settings.Default.CrosshairThemeColors?.Split(',') ?? _defaultCrosshairColors;
            var color = new SolidColorBrush((Color)ColorConverter.ConvertFromString(crosshairThemeColors[themeIndex]));
            var setter = new Setter(Shape.StrokeProperty, color);
            crosshairStyle.Setters.Add(setter);

            var thickness = ModelView.Properties.Settings.Default.CrosshairThickness;
            setter = new Setter(Shape.StrokeThicknessProperty, (double)thickness);
            crosshairStyle.Setters.Add(setter);

            // The saved line type is an index into CrosshairLineTypeValues; for example, 1 selects
            // "Dashed" with dashes of 4 and gaps of 4.
            var strokeDashArray = CrosshairLineTypeValues[ModelView.Properties.Settings.Default.CrosshairLineType].Value;
            setter = new Setter(Shape.StrokeDashArrayProperty, strokeDashArray);
            crosshairStyle.Setters.Add(setter);

            App.Current.Resources["ShapeLineStyle"] = crosshairStyle;
        }

        /// <summary>
        /// Cycles through AvailableThemes with wrap-around: with two themes, forward from index 1
        /// goes to 0 and backward from 0 goes to 1; an unknown current theme starts at index 0.
        /// </summary>
        internal static void SetNextTheme(bool forward)
        {
            var themeIndex = Array.IndexOf(AvailableThemes, CurrentTheme);
            if (themeIndex == -1)
                themeIndex = 0;
            else
            {
                if (forward)
                    themeIndex = (themeIndex == AvailableThemes.Length - 1) ? 0 : themeIndex + 1;
                else
                    themeIndex = (themeIndex == 0) ? AvailableThemes.Length - 1 : themeIndex - 1;
            }

            SetTheme(AvailableThemes[themeIndex]);
            // Run after SetTheme because the crosshair color depends on the new CurrentTheme
            // index.
            UpdateThemeCrosshairStyle();
        }

        /// <summary>
        /// Only the theme at index 1 ("Enterprise") counts as not light; "Default" or a theme not
        /// in the list counts as light.
        /// </summary>
        internal static bool IsLightTheme => Array.IndexOf(AvailableThemes, CurrentTheme) != 1;

        public static void SetReportTheme(FrameworkElement element)
        {
            var address = ThemeUri(_reportThemeName);
            // Adds the report dictionary only if one with the same source is not already merged,
            // so repeated calls do not stack copies.
            if (element.Resources.MergedDictionaries.OfType<ResourceDictionary>().FirstOrDefault(x => x.Source == address) is null)
            {
                var resDict = CreateResourceDictionary(address);
                element.Resources.MergedDictionaries.Add(resDict);
            }
        }

        public static void ClearReportTheme(FrameworkElement element)
        {
            try
            {
                var originalAddress = ThemeUri(_reportThemeName).OriginalString;
                // Compares OriginalString rather than Uri equality; the first merged dictionary
                // with a matching string is removed.
                var reportDictionary = element.Resources.MergedDictionaries.OfType<ResourceDictionary>().FirstOrDefault(x => x.Source.OriginalString == originalAddress);
                if (reportDictionary is not null)
                {
                    element.Resources.MergedDictionaries.Remove(reportDictionary);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Copies colors by position into CustomLineColors; entries beyond its length are ignored.
        /// Settings are saved and the message sent only when at least one element actually changed.
        /// </summary>
        public static void SetCustomLineColors(string[] colors)
        {
            bool changed = false;
            for (int i = 0; i < colors.Length; i++)
            {
                if (0 <= i && i < CustomLineColors.Length)
                {
                    if (CustomLineColors[i] != colors[i])
                    {
                        CustomLineColors[i] = colors[i];
                        changed = true;
                    }
                }
            }

            if (changed)
            {
                ConfigurationHelper.Update(ModelView.Properties.Settings.Default, x =>
                {
                    // Stored back in the same comma-separated form that the static constructor
                    // splits on startup.
                    x.CustomLineThemeColors = CustomLineColors.Join(",");
                });

                Messenger.Default.Send(new ThemeChangedMessage());
            }
        }

        public static void ResetCustomLineColor(string theme)
        {
            // Maps the theme name to its default color, "#FF000000" for "Default" and "#FFFFFFFF"
            // for "Enterprise"; unknown names do nothing.
            var i = Array.IndexOf(AvailableThemes, theme);
            if (0 <= i && i < _defaultCustomLineColors.Length)
                SetCustomLineColor(_defaultCustomLineColors[i], theme);
        }

        /// <summary>
        /// Unlike SetCustomLineColors, this saves and sends ThemeChangedMessage even when the color
        /// is unchanged, as long as the theme is found.
        /// </summary>
        public static void SetCustomLineColor(string color, string theme)
        {
            try
            {
                var i = Array.IndexOf(AvailableThemes, theme);
                if (0 <= i)
                {
                    if (i < CustomLineColors.Length)
                    {
                        CustomLineColors[i] = color;
                        ConfigurationHelper.Update(ModelView.Properties.Settings.Default, x =>
                        {
                            x.CustomLineThemeColors = CustomLineColors.Join(",");
                        });

                        Messenger.Default.Send(new ThemeChangedMessage());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the entry for the current theme; if the index is outside CustomLineColors, it
        /// returns default(Color), with every channel zero.
        /// </summary>
        public static Color GetCustomLineColor()
        {
            var i = Array.IndexOf(AvailableThemes, CurrentTheme);
            if (0 <= i && i < CustomLineColors.Length)
                return ((Color)ColorConverter.ConvertFromString(CustomLineColors[i]));
            return default;
        }
        
        public static void SetThemeCrosshairStyle(string currentThemeColor, int thickness, int lineType)
        {
            var themeIndex = Array.IndexOf(AvailableThemes, CurrentTheme);
            // Split yields a fresh array each time, so editing one entry here does not touch the
            // stored setting until it is saved.
            var themeColors = ModelView.Properties.Settings.Default.CrosshairThemeColors?.Split(',') ?? _defaultCrosshairColors;

            // A null color keeps the saved color for the current theme while thickness and line
            // type are still saved.
            if (currentThemeColor is not null && 0 <= themeIndex && themeIndex < themeColors.Length)
                themeColors[themeIndex] = currentThemeColor;

            SaveCrosshairStyle(themeColors.Join(","), thickness, lineType);
        }

        /// <summary>
        /// Writes all three crosshair settings in one update, then rebuilds the crosshair style so
        /// the change shows at once.
        /// </summary>
        public static void SaveCrosshairStyle(string themeColors, int thickness, int lineType)
        {
            try
            {
                ConfigurationHelper.Update(ModelView.Properties.Settings.Default, x =>
                {
                    x.CrosshairThemeColors = themeColors;
                    x.CrosshairThickness = thickness;
                    x.CrosshairLineType = lineType;
                });

                UpdateThemeCrosshairStyle();
            }
            catch (Exception)
            {
            }
        }

        public static Color GetCrosshairColor()
        {
            var themeIndex = Array.IndexOf(AvailableThemes, CurrentTheme);

            // Same per-theme lookup as UpdateThemeCrosshairStyle, but out-of-range indexes return
            // default(Color) instead of indexing the array.
            var crosshairThemeColors = ModelView.Properties.Settings.Default.CrosshairThemeColors?.Split(',') ?? _defaultCrosshairColors;
            if (0 <= themeIndex && themeIndex < crosshairThemeColors.Length)
                return ((Color)ColorConverter.ConvertFromString(crosshairThemeColors[themeIndex]));

            return default;
        }

        public static string GetSectorColor(int sectorId)
        {
            string color = _defaultColor;
            if (_sectorColors.ContainsKey(sectorId))
                color = _sectorColors[sectorId];
            else
            {
                // Ids past the dictionary map into the extended palette. Last() gives the last
                // entry enumerated, which is 320 here when the entries are enumerated in the order
                // they were added. So 321 gives index 0 ("#AFCFED"), 340 gives index 19, and 341
                // or an unlisted id below 320, such as 300, falls back to _defaultColor.
                var index = sectorId - _sectorColors.Last().Key - 1;

                if (0 <= index && index < _extendedColors.Length)
                    color = _extendedColors[index];
            }

            return color;
        }

        public static string GetGroupTypeColor(Shared.GroupType groupType)
        {
            string color = _defaultColor;
            // Group types without an entry get _defaultColor.
            if (_groupTypeColors.ContainsKey(groupType))
                color = _groupTypeColors[groupType];

            return color;
        }
        #endregion

        /// <summary>
        /// Indexed by the saved CrosshairLineType setting, so the order of these entries must not
        /// change. Each Value is a WPF dash pattern, given as dash and gap lengths in multiples of
        /// the stroke thickness. "Custom" has a null Value.
        /// </summary>
        public static readonly CrosshairLineType[] CrosshairLineTypeValues = new CrosshairLineType[]
        {
            new CrosshairLineType { Text = "Bold", Value = new DoubleCollection { 5, 2 } },
            new CrosshairLineType { Text = "Dashed", Value = new DoubleCollection { 4, 4 } },
            new CrosshairLineType { Text = "Dotted", Value = new DoubleCollection { 1, 1 } },
            new CrosshairLineType { Text = "Custom", Value = null },
        };
    }
}
