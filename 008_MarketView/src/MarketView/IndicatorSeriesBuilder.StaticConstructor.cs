/*
 * Sets up, once per process, the static tables that IndicatorSeriesBuilder uses to find the
 * handler method for a series key or a dashboard panel key. Every key and label is a string
 * fetched from ResourceStrings.Lookup by numeric id. First a few size and z-index constants are
 * assigned, some derived from earlier ones. Then the entry table, the panel handler table, an
 * exclusion array and several label-pair arrays are built. Last, a set of band keys is built from
 * keys that are also registered in the entry table, with one extra entry added to both only when
 * an application flag is on.
 */
namespace MarketView {
    using System;
    using System.Collections.Generic;
    
    
    internal sealed partial class IndicatorSeriesBuilder {
        
        /// <summary>
        /// Runs once per AppDomain, before the first use of IndicatorSeriesBuilder. Any exception
        /// thrown here, such as a duplicate key passed to Dictionary.Add, leaves the whole type
        /// unusable for the rest of the process. The order of steps matters. The key tables must be
        /// filled before the conditional entry is appended. bandKeys must hold every special key before
        /// it is copied into bandAbbreviations.
        /// </summary>
        static IndicatorSeriesBuilder() {
            // The three names are stored exactly as Lookup returns them, since nothing here checks
            // for a null or empty result.
            ColumnSeriesName = ResourceStrings.Lookup(156699);
            EarningsSeriesName = ResourceStrings.Lookup(156710);
            ValuePathFormat = ResourceStrings.Lookup(156727);
            // BaseZIndex and MaxWidth are plain constants; nothing else in this constructor
            // depends on them.
            BaseZIndex = -1;
            MaxWidth = 0;
            // MinHeight has to be assigned before the next lines, because MaxHeight and the three
            // sizes after it are all derived from it in turn.
            MinHeight = int.MaxValue;
            // Worked through: int.MaxValue is 2147483647, so MaxHeight becomes 2147483547, and the
            // subtraction cannot overflow.
            MaxHeight = (MinHeight - 100);
            // PaddingSize and MarginSize both become 2147483548, and BorderSize becomes
            // 2147483549. Offsets of up to 2 keep these values 98 below int.MaxValue. An offset
            // above 100 added to MaxHeight would wrap to a negative number in an unchecked
            // context.
            PaddingSize = (MaxHeight + 1);
            MarginSize = (MaxHeight + 1);
            BorderSize = (MaxHeight + 2);
            // IconSize is int.MinValue, which is -2147483648, so adding to it is in range but
            // subtracting any positive amount would wrap.
            IconSize = int.MinValue;
            // SeriesZIndex becomes -2147483548, exactly 100 above IconSize. It must stay after the
            // IconSize assignment, or it would be computed from whatever IconSize held before that
            // line ran.
            SeriesZIndex = (IconSize + 100);
            // Entries go in through Add rather than the indexer, so a repeated key throws instead
            // of quietly replacing an earlier handler. The default string comparer matches keys by
            // exact, case-sensitive ordinal text.
            System.Collections.Generic.Dictionary<string, IndicatorSeriesBuilder.EntryDescriptor> seriesEntries = new System.Collections.Generic.Dictionary<string, IndicatorSeriesBuilder.EntryDescriptor>();
            // This key and the next three are also placed in bandKeys further down. Removing one
            // from here without also removing it there breaks the rule that every band key is an
            // entry key.
            seriesEntries.Add(ResourceStrings.Lookup(106650), new IndicatorSeriesBuilder.EntryDescriptor(AddPriceSeries));
            seriesEntries.Add(ResourceStrings.Lookup(136629), new IndicatorSeriesBuilder.EntryDescriptor(AddShadingSeries));
            seriesEntries.Add(ResourceStrings.Lookup(136644), new IndicatorSeriesBuilder.EntryDescriptor(AddShadingSeries));
            seriesEntries.Add(ResourceStrings.Lookup(136661), new IndicatorSeriesBuilder.EntryDescriptor(AddShadingSeries));
            seriesEntries.Add(ResourceStrings.Lookup(156766), new IndicatorSeriesBuilder.EntryDescriptor(AddItemSeriesToChart));
            seriesEntries.Add(ResourceStrings.Lookup(156813), new IndicatorSeriesBuilder.EntryDescriptor(AddItemSeriesToLegend));
            seriesEntries.Add(ResourceStrings.Lookup(156864), new IndicatorSeriesBuilder.EntryDescriptor(AddItemSeriesWithTooltip));
            // Many keys share one handler: AddLineSeries is registered for nine keys,
            // AddHiddenLineSeries for seven and AddTriStateSeries for six. A change to a shared
            // handler therefore affects every key that maps to it.
            seriesEntries.Add(ResourceStrings.Lookup(156907), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(156942), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(156981), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157012), new IndicatorSeriesBuilder.EntryDescriptor(AddNarrowColumnSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157023), new IndicatorSeriesBuilder.EntryDescriptor(AddHighlightedColumnSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157030), new IndicatorSeriesBuilder.EntryDescriptor(AddHighlightedColumnSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157081), new IndicatorSeriesBuilder.EntryDescriptor(AddColumnSeriesToChart));
            seriesEntries.Add(ResourceStrings.Lookup(157132), new IndicatorSeriesBuilder.EntryDescriptor(AddColumnSeriesToChart));
            seriesEntries.Add(ResourceStrings.Lookup(157187), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157216), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157253), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157294), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157327), new IndicatorSeriesBuilder.EntryDescriptor(AddIndicatorItemSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157372), new IndicatorSeriesBuilder.EntryDescriptor(AddIndicatorItemSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157421), new IndicatorSeriesBuilder.EntryDescriptor(AddIndicatorItemSeries));
            seriesEntries.Add(ResourceStrings.Lookup(109587), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateStrengthSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157468), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157499), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157540), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157573), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157614), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157649), new IndicatorSeriesBuilder.EntryDescriptor(AddTriStateStrengthSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157696), new IndicatorSeriesBuilder.EntryDescriptor(AddDashSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157725), new IndicatorSeriesBuilder.EntryDescriptor(AddDashSeries));
            seriesEntries.Add(ResourceStrings.Lookup(3186), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157756), new IndicatorSeriesBuilder.EntryDescriptor(AddColumnSeriesToChart));
            seriesEntries.Add(ResourceStrings.Lookup(157783), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157822), new IndicatorSeriesBuilder.EntryDescriptor(AddLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157857), new IndicatorSeriesBuilder.EntryDescriptor(AddSwingSeries));
            seriesEntries.Add(ResourceStrings.Lookup(157936), new IndicatorSeriesBuilder.EntryDescriptor(AddSwingSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158027), new IndicatorSeriesBuilder.EntryDescriptor(AddAIEarlyDetectionSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158088), new IndicatorSeriesBuilder.EntryDescriptor(AddAIEarlyDetectionSeries));
            // This id and the one two lines down are also in bandKeys, so they belong to both
            // tables.
            seriesEntries.Add(ResourceStrings.Lookup(158145), new IndicatorSeriesBuilder.EntryDescriptor(AddLighthouseShadingSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158166), new IndicatorSeriesBuilder.EntryDescriptor(AddArrowSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158213), new IndicatorSeriesBuilder.EntryDescriptor(AddBicolorShadingSeries));
            // The region entries from here to AddSpanIndicatorsToRegion live in this table, while
            // the panel handlers are kept in a separate dictionary below. A key registered in one
            // table is not found by a lookup in the other.
            seriesEntries.Add(ResourceStrings.Lookup(158230), new IndicatorSeriesBuilder.EntryDescriptor(AddBaseIndicatorsToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158279), new IndicatorSeriesBuilder.EntryDescriptor(AddHighlightedLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158322), new IndicatorSeriesBuilder.EntryDescriptor(AddHighlightedLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158355), new IndicatorSeriesBuilder.EntryDescriptor(AddHighlightedLineSeries));
            // PlaceholderColumnSeries serves three keys.
            seriesEntries.Add(ResourceStrings.Lookup(158386), new IndicatorSeriesBuilder.EntryDescriptor(PlaceholderColumnSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158427), new IndicatorSeriesBuilder.EntryDescriptor(PlaceholderColumnSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158464), new IndicatorSeriesBuilder.EntryDescriptor(PlaceholderColumnSeries));
            seriesEntries.Add(ResourceStrings.Lookup(158501), new IndicatorSeriesBuilder.EntryDescriptor(AddExtendedIndicatorsToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158554), new IndicatorSeriesBuilder.EntryDescriptor(AddSwingIndicatorsToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158611), new IndicatorSeriesBuilder.EntryDescriptor(AddPatternIndicatorsToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158660), new IndicatorSeriesBuilder.EntryDescriptor(AddLabelIndicatorToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158715), new IndicatorSeriesBuilder.EntryDescriptor(AddSecondLabelIndicatorToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158762), new IndicatorSeriesBuilder.EntryDescriptor(AddThirdLabelIndicatorToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158811), new IndicatorSeriesBuilder.EntryDescriptor(AddSpanIndicatorsToRegion));
            seriesEntries.Add(ResourceStrings.Lookup(158860), new IndicatorSeriesBuilder.EntryDescriptor(AddColumnSeriesToChart));
            seriesEntries.Add(ResourceStrings.Lookup(158899), new IndicatorSeriesBuilder.EntryDescriptor(AddPointSeriesToChart));
            seriesEntries.Add(ResourceStrings.Lookup(158940), new IndicatorSeriesBuilder.EntryDescriptor(AddHarmonicPatternSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159007), new IndicatorSeriesBuilder.EntryDescriptor(AddCandlestickPatternSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159086), new IndicatorSeriesBuilder.EntryDescriptor(AddHiddenLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159119), new IndicatorSeriesBuilder.EntryDescriptor(AddHiddenLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159150), new IndicatorSeriesBuilder.EntryDescriptor(AddHiddenLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159179), new IndicatorSeriesBuilder.EntryDescriptor(AddHiddenLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159208), new IndicatorSeriesBuilder.EntryDescriptor(AddHiddenLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159237), new IndicatorSeriesBuilder.EntryDescriptor(AddHiddenLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159266), new IndicatorSeriesBuilder.EntryDescriptor(AddHiddenLineSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159293), new IndicatorSeriesBuilder.EntryDescriptor(AddHeikinashiSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159336), new IndicatorSeriesBuilder.EntryDescriptor(AddHeikinAshiActionSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159393), new IndicatorSeriesBuilder.EntryDescriptor(AddAreaSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159408), new IndicatorSeriesBuilder.EntryDescriptor(AddColumnSeriesWithMenu));
            seriesEntries.Add(ResourceStrings.Lookup(159423), new IndicatorSeriesBuilder.EntryDescriptor(AddColumnSeriesToChart));
            seriesEntries.Add(ResourceStrings.Lookup(159510), new IndicatorSeriesBuilder.EntryDescriptor(AddAreaSeries));
            seriesEntries.Add(ResourceStrings.Lookup(159527), new IndicatorSeriesBuilder.EntryDescriptor(AddCupAndHandlePatternSeries));
            // This is the last unconditional entry, and its id is also repeated in bandKeys. The
            // table holds 75 entries at this point, one for each Add above.
            seriesEntries.Add(ResourceStrings.Lookup(135445), new IndicatorSeriesBuilder.EntryDescriptor(AddPredictedTrueRangeSeries));
            // entriesByKey now refers to the same dictionary object as seriesEntries. That is why
            // the conditional Add further down, made through entriesByKey, lands in this same
            // table.
            entriesByKey = seriesEntries;
            // Nine panel keys each map to a distinct DashboardSeriesHandler method. Add is used
            // here as well, so a key that repeats one already present throws during type
            // initialization.
            System.Collections.Generic.Dictionary<string, IndicatorSeriesBuilder.DashboardSeriesHandler> panelHandlers = new System.Collections.Generic.Dictionary<string, IndicatorSeriesBuilder.DashboardSeriesHandler>();
            panelHandlers.Add(ResourceStrings.Lookup(110081), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddBaseIndicators));
            panelHandlers.Add(ResourceStrings.Lookup(110110), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddExtendedIndicators));
            panelHandlers.Add(ResourceStrings.Lookup(110131), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddSwingIndicators));
            panelHandlers.Add(ResourceStrings.Lookup(110154), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddPatternIndicators));
            panelHandlers.Add(ResourceStrings.Lookup(132225), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddLabelIndicator));
            panelHandlers.Add(ResourceStrings.Lookup(134279), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddSecondLabelIndicator));
            panelHandlers.Add(ResourceStrings.Lookup(159578), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddThirdLabelIndicator));
            panelHandlers.Add(ResourceStrings.Lookup(132592), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddIndicatorItems));
            panelHandlers.Add(ResourceStrings.Lookup(133208), new IndicatorSeriesBuilder.DashboardSeriesHandler(AddSpanIndicators));
            dashboardHandlers = panelHandlers;
            // The exclusion list is a plain 20-element array, so finding a value in it means
            // scanning it. Unlike the two dictionaries, it accepts a repeated value without error.
            excludedIndicatorItems = new string[] {
                    ResourceStrings.Lookup(159597),
                    ResourceStrings.Lookup(159640),
                    ResourceStrings.Lookup(159685),
                    ResourceStrings.Lookup(159728),
                    ResourceStrings.Lookup(159773),
                    ResourceStrings.Lookup(159820),
                    ResourceStrings.Lookup(159869),
                    ResourceStrings.Lookup(159916),
                    ResourceStrings.Lookup(159965),
                    ResourceStrings.Lookup(160004),
                    ResourceStrings.Lookup(160045),
                    ResourceStrings.Lookup(160084),
                    ResourceStrings.Lookup(159965),
                    ResourceStrings.Lookup(160004),
                    ResourceStrings.Lookup(160125),
                    ResourceStrings.Lookup(160176),
                    ResourceStrings.Lookup(160229),
                    ResourceStrings.Lookup(160280),
                    ResourceStrings.Lookup(160333),
                    ResourceStrings.Lookup(160384)};
            // BuildStamp is fetched by id like the other strings and is not used anywhere else in
            // this constructor.
            BuildStamp = ResourceStrings.Lookup(160437);
            // Each tuple holds two looked-up strings. Where both items use the same id, Item1 and
            // Item2 come out equal as long as Lookup returns the same text for the same id.
            BaseLabels = new System.ValueTuple<string, string>[] {
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(137776), ResourceStrings.Lookup(160454)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(137816), ResourceStrings.Lookup(160467)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(137833), ResourceStrings.Lookup(160478)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(137869), ResourceStrings.Lookup(160493)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(110372), ResourceStrings.Lookup(110372)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(110381), ResourceStrings.Lookup(160504))};
            // ExtendedLabels holds five pairs, one of which uses the same id for both items.
            ExtendedLabels = new System.ValueTuple<string, string>[] {
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160515), ResourceStrings.Lookup(160526)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160541), ResourceStrings.Lookup(160560)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160577), ResourceStrings.Lookup(160577)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160584), ResourceStrings.Lookup(160613)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160638), ResourceStrings.Lookup(160645))};
            // MenuPairs is an array with a single pair.
            MenuPairs = new System.ValueTuple<string, string>[] {
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160658), ResourceStrings.Lookup(134331))};
            // SwingLabels holds seven pairs. Its second, third and fourth pairs are built from the
            // same ids as three pairs in MessagePairs.
            SwingLabels = new System.ValueTuple<string, string>[] {
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160679), ResourceStrings.Lookup(160720)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160735), ResourceStrings.Lookup(160752)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160767), ResourceStrings.Lookup(160786)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160803), ResourceStrings.Lookup(160836)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160865), ResourceStrings.Lookup(160865)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160878), ResourceStrings.Lookup(160891)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(156428), ResourceStrings.Lookup(132504))};
            // MessagePairs is a separate array built from its own Lookup calls. Editing the
            // shared-looking pairs in one array does not change the other.
            MessagePairs = new System.ValueTuple<string, string>[] {
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160898), ResourceStrings.Lookup(160898)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160735), ResourceStrings.Lookup(160752)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160767), ResourceStrings.Lookup(160786)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160803), ResourceStrings.Lookup(160836)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160917), ResourceStrings.Lookup(160936)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(160965), ResourceStrings.Lookup(161008)),
                    new System.ValueTuple<string, string>(ResourceStrings.Lookup(161047), ResourceStrings.Lookup(161076))};
            // bandKeys repeats ids that are already entry keys above. Each string here matches a
            // key in entriesByKey only as long as Lookup gives the same text for the same id both
            // times.
            System.Collections.Generic.List<string> bandKeys = new System.Collections.Generic.List<string>();
            bandKeys.Add(ResourceStrings.Lookup(106650));
            bandKeys.Add(ResourceStrings.Lookup(136629));
            bandKeys.Add(ResourceStrings.Lookup(136644));
            bandKeys.Add(ResourceStrings.Lookup(136661));
            bandKeys.Add(ResourceStrings.Lookup(158145));
            bandKeys.Add(ResourceStrings.Lookup(158213));
            bandKeys.Add(ResourceStrings.Lookup(135445));
            // The flag is read once, while the type initializes. If it changes later, neither the
            // entry table nor the band set is updated, so the extra key stays present or absent
            // for the life of the process.
            if (ModelView.Models.ApplicationContext.Instance.IsMinMaxIVTrend) {
                // This Add goes through entriesByKey, which is the seriesEntries dictionary
                // itself. Its id is not among the 75 unconditional entries, so the key exists only
                // when the flag was true at initialization.
                entriesByKey.Add(ResourceStrings.Lookup(135829), new IndicatorSeriesBuilder.EntryDescriptor(AddStackedColumnSeries));
                // The key goes into bandKeys before the HashSet is built on the next statement. Adding
                // it after that point would leave it out of bandAbbreviations.
                bandKeys.Add(ResourceStrings.Lookup(135829));
            }
            // The HashSet takes its contents from bandKeys at this moment. Unlike Dictionary.Add,
            // it drops a repeated string without throwing. It holds seven keys, or eight when the
            // flag was on, provided the looked-up strings are all distinct.
            bandAbbreviations = new System.Collections.Generic.HashSet<string>(bandKeys);
        }
    }
}
