using System;
using System.Collections.Generic;
using System.Linq;

using DataModel;

using ModelView.Models;

using Shared;

namespace MarketView
{
   /// <summary>
   /// One intermarket row: market, default symbol, grouping fields and correlation figures read by
   /// bar length.
   /// </summary>
   internal sealed class IntermarketRow
   {
      #region Data Members

      /// <summary>
      /// This sequence is searched again on every read of a correlation property. The first entry
      /// with a matching Duration wins, and later duplicates are ignored. For example, an Average
      /// of 0.42 reads as 42.
      /// </summary>
      private readonly IEnumerable<Shared.TODataService.SymbolCorrelationData> mCorrelationStats;

      #endregion

      #region Constructors

      public IntermarketRow(
            Market            market,
            ViewSymbol        defaultSymbol,
            Group             group,
            Category          category,
            BarDuration       duration,
            Boolean           isCancelled,
            IEnumerable<Shared.TODataService.SymbolCorrelationData> correlationStats)
      {
         Market            = market;
         DefaultSymbol     = defaultSymbol;
         // Building a row marks the default symbol as shown in the intermarket view. A null
         // defaultSymbol throws here.
         defaultSymbol.InViewIntermarket = true;
         // If this is a group type, we need the actual group type;
         // not matter what the group contains, we want this to be the overall category.
         Category          = group.Name;
         // Category and CategoryType come from the group, while SectorId and Sector come from the
         // category argument.
         CategoryType      = group.GroupType;
         SectorId          = (Int32)category.Id;
         // When the category's name is null or empty, the sector falls back to its description.
         String sector     = category.Name;
         if(String.IsNullOrEmpty(sector))
            sector = category.Description;
         Sector            = sector;
         Duration          = duration;
         IsCancelled       = isCancelled;
         // A null sequence becomes empty, so each correlation property returns null instead of
         // throwing.
         mCorrelationStats = correlationStats ?? Enumerable.Empty<Shared.TODataService.SymbolCorrelationData>();
      }

      #endregion

      #region Public Properties/Indexers/Events

      /// <summary>
      ///   Gets the Market from which this CorrelationType was gleaned.
      /// </summary>
      public Market Market { get; private set; }

      /// <summary>
      ///   Gets the Default Symbol for this CorrelationType
      /// </summary>
      public ViewSymbol DefaultSymbol { get; private set; }

      /// <summary>
      ///   Gets the Category for this CorrelationType
      /// </summary>
      public String Category { get; private set; }

      /// <summary>
      ///   Gets the GroupType for this CorrelationType
      /// </summary>
      public GroupType CategoryType { get; private set; }

      /// <summary>
      ///   Gets the SectorId for this CorrelationType
      /// </summary>
      public Int32 SectorId { get; private set; }

      /// <summary>
      ///   Gets the Sector for this CorrelationType
      /// </summary>
      public String Sector { get; private set; }

      /// <summary>
      ///   Gets whether the correlation calculation was canceled.
      /// </summary>
      public Boolean IsCancelled { get; private set; }

      /// <summary>
      /// Gets the Correlation25 Statistic
      /// </summary>
      public double? Correlation25 => mCorrelationStats.FirstOrDefault(stat => stat.Duration == 25)?.Average * 100;

      /// <summary>
      /// Gets the Correlation100 Statistic
      /// </summary>
      public double? Correlation100 => mCorrelationStats.FirstOrDefault(stat => stat.Duration == 100)?.Average * 100;

      /// <summary>
      /// Gets the Correlation300 Statistic
      /// </summary>
      public double? Correlation300 => mCorrelationStats.FirstOrDefault(stat => stat.Duration == 300)?.Average * 100;

      /// <summary>
      /// Gets the BarDuration of this CorrelationType.
      /// </summary>
      public BarDuration Duration { get; private set; }

      /// <summary>
      /// Gets whether this CorrelationType has Intraday BarDuration;
      /// </summary>
      public Boolean IsIntraDay => Duration.IsIntraday();

      #endregion
   }

   /// <summary>
   /// This class is used to sort and group the CorrelationTypes.
   /// </summary>
   sealed class IntermarketRowComparer : IComparer<IntermarketRow>
   {
      #region Public Methods

      /// <summary>
      ///   Implements the comparison of one loaded CorrelationType with another.
      /// </summary>
      /// <param name="a"> First loaded CorrelationType</param>
      /// <param name="b">Second loaded CorrelationType</param>
      public int Compare(IntermarketRow a, IntermarketRow b)
      {
         // compare by category first
         var i = String.Compare(a.Category, b.Category);
         // if equal, compare on Sector
         if (i == 0)
            i = String.Compare(a.Sector, b.Sector);
         // if equal, compare on Market name
         if (i == 0)
            i = String.Compare(a.Market.Name, b.Market.Name);
         // Rows are ordered by category, then sector, then market name, and zero means all three
         // match. String.Compare is culture-sensitive and puts a null before any non-null string.
         return i;
      }

      #endregion
   }
}
