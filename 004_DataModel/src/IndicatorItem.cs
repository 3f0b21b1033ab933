/*
 * Holds one indicator's settings, such as its ID, display format, names, heading, flag bits,
 * series index, ordinal and include choice, as an Entity that keeps every persisted field in one
 * private struct. DoReadXml and DoWriteXml map each struct field to a same-named XML element, and
 * InitializeData sets the defaults. DoCopy, backup and restore each work by assigning the whole
 * struct, so an edit can be rolled back to the snapshot taken before it. Property setters pass
 * changes through SetWithNotification, and the Flags bits drive the view checks and the
 * ChartSettings and GridSettings masks. IndicatorCopyId and Tag sit outside the struct, so they
 * are neither written to XML nor rolled back by a restore.
 */
using System;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;

namespace DataModel
{
    [Serializable]
    public class IndicatorItem : Entity
    {
        /// <summary>
        /// Every persisted field lives here so that copy, backup and restore are each a single
        /// struct assignment. All members are value types or immutable strings, so an assigned copy
        /// shares nothing mutable with its source.
        /// </summary>
        struct MyData
        {
            public Int64 IndicatorID;
            public float ConstantValue;
            public DisplayFactor Format;
            public string Name;
            public string EditAsType;
            public string Abbreviation;
            public string Heading;
            public Int64 Flags;
            public Int32 SeriesIndex;
            public string Label;
            public Int64 Ordinal;
            public Boolean? Include;
        }

        /// <summary>
        /// Snapshot taken by DoBackupInstanceData. It is null when no backup is held, and both
        /// restore and clear set it back to null.
        /// </summary>
        MyData? backup;
        MyData current;

        // IntelliScan also uses indicators as series types
        public const string AI_CORE_STRENGTH_CORE_GAUGE_ITEM = "CoreGauge";
        public const string AI_MOMENTUM_GAUGE_ITEM = "AIMomentumGauge";
        public const string COVERED_CALL_GAUGE_ITEM = "CoveredCallGauge";
        public const string SNR_BOUNCE_GAUGE_ITEM = "SNRBounceGauge";
        public const string BULL_BEAR_ITEM = "BullBearGauge";
        public const string AI_OUTLOOK_ITEM = "AIOutlookGauge";
        public const string AI_SENTIMENT_GAUGE_ITEM = "AISentiment";
        public const string MONEY_FLOW_GAUGE_ITEM = "MoneyFlowGauge";
        public const string IVRANK_GAUGE_ITEM = "IVRankGauge";

        /// <summary>
        /// Grid counterparts of the gauge names above. The strings differ (for example "CoreGauge"
        /// against "AICoreStrength"), so code that matches one set of names will not match the
        /// other.
        /// </summary>
        public const string AI_CORE_STRENGTH_GRID_ITEM = "AICoreStrength";
        public const string AI_MOMENTUM_GRID_ITEM = "AIMomentum";
        public const string COVERED_CALL_GRID_ITEM = "CoveredCall";
        public const string SNR_BOUNCE_GRID_ITEM = "SNRBounce";

        // The OptStrategy abbreviation is special 
        public const string OptStrategy = "OptStrategy";
        // Both can be optionally be used
        public const string OptStrategyIndex = "OptStrategyIndex";
        public const string TTMSqOsc = "TTMSqOsc";
        public const string TTMSqDiff = "TTMSqDiff";


        public IndicatorItem() : base() { }
        /// <summary>
        /// Copies through the public getters, so a null string in the source arrives here as an
        /// empty string. Tag is not copied.
        /// </summary>
        public IndicatorItem( IndicatorItem indicatorItem ) : base( indicatorItem )
        {
            current.IndicatorID = indicatorItem.IndicatorId;
            current.ConstantValue = indicatorItem.ConstantValue;
            current.Format = indicatorItem.Format;
            current.Name = indicatorItem.Name;
            current.EditAsType = indicatorItem.EditAsType;
            current.Abbreviation = indicatorItem.Abbreviation;
            current.Heading = indicatorItem.Heading;
            current.Flags = indicatorItem.Flags;
            current.SeriesIndex = indicatorItem.SeriesIndex;
            current.Label = indicatorItem.Label;
            current.Ordinal = indicatorItem.Ordinal;
            current.Include = indicatorItem.Include;
            IndicatorCopyId = indicatorItem.IndicatorCopyId;
        }

        protected override void DoReadXml( XElement element )
        {
            base.DoReadXml( element );
            // The numeric reads pass zero as the fallback value for a missing element.
            current.IndicatorID = XmlHelper.GetLongValue( element, "IndicatorId", new Int64() );
            current.ConstantValue = XmlHelper.GetFloatValue( element, "ConstantValue", 0 );
            current.Format = XmlHelper.GetEnumValue<DisplayFactor>( element, "Format" );
            current.Name = XmlHelper.GetStringValue( element, "Name" );
            current.EditAsType = XmlHelper.GetStringValue( element, "EditAsType" );
            current.Abbreviation = XmlHelper.GetStringValue( element, "Abbreviation" );
            current.Heading = XmlHelper.GetStringValue( element, "Heading" );
            current.Flags = XmlHelper.GetIntValue( element, "Flags", 0 );
            current.SeriesIndex = XmlHelper.GetIntValue( element, "SeriesIndex", new Int32() );
            current.Label = XmlHelper.GetStringValue( element, "Label" );
            current.Ordinal = XmlHelper.GetLongValue( element, "Ordinal", new Int64() );
            // Include is read as a nullable bool, which matches DoWriteXml leaving the element out
            // when Include has no value.
            current.Include = XmlHelper.GetValueAsNullableBool( element, "Include" );
        }

        protected override void DoWriteXml( System.Xml.XmlWriter writer )
        {
            base.DoWriteXml( writer );

            XmlHelper.WriteElementLong( writer, "IndicatorId", current.IndicatorID );
            XmlHelper.WriteElementFloat( writer, "ConstantValue", current.ConstantValue );
            writer.WriteElementString( "Format", current.Format.ToString() );
            writer.WriteElementString( "Name", current.Name );
            writer.WriteElementString( "EditAsType", current.EditAsType );
            writer.WriteElementString( "Abbreviation", current.Abbreviation );
            // Only the text before the first tab is saved: a Heading of "Close\tDaily" is written
            // as "Close", and a heading with no tab is written whole.
            writer.WriteElementString( "Heading", current.Heading.Split( '\t' )[ 0 ] );
            XmlHelper.WriteElementLong( writer, "Flags", current.Flags );
            XmlHelper.WriteElementInt( writer, "SeriesIndex", current.SeriesIndex );
            writer.WriteElementString( "Label", current.Label );
            XmlHelper.WriteElementLong( writer, "Ordinal", current.Ordinal );
            // A null Include writes no element at all, so the output can tell "not set" apart from
            // true or false.
            if ( current.Include.HasValue )
            {
                XmlHelper.WriteElementBool( writer, "Include", current.Include.Value );
            }
        }

        protected override void DoCopy( Entity source )
        {
            base.DoCopy( source );
            IndicatorItem item = source as IndicatorItem;

            if ( item != null )
            {
                // One assignment copies every persisted field. A source that is not an
                // IndicatorItem leaves this item's own fields as they were after the base copy.
                current = item.current;
            }
        }

        protected override void InitializeData()
        {
            base.InitializeData();

            current.IndicatorID = new Int64();
            current.ConstantValue = new float();
            current.Format = new DisplayFactor();
            current.Name = string.Empty;
            current.EditAsType = string.Empty;
            current.Abbreviation = string.Empty;
            current.Heading = string.Empty;
            current.Flags = new Int64();
            current.SeriesIndex = new Int32();
            current.Label = string.Empty;
            current.Ordinal = new Int64();
            // Include starts as true rather than null, so a fresh item writes an Include element.
            // Every other field starts at zero or an empty string.
            current.Include = true;
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            // This is a struct assignment, so later edits to current do not reach the snapshot.
            backup = current;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            backup = null;
        }

        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            // Needs an earlier DoBackupInstanceData: with backup null, backup.Value throws
            // InvalidOperationException. The snapshot is dropped after it is restored, so a second
            // restore in a row also throws.
            current = backup.Value;
            backup = null;
        }

        protected override void Validate()
        {
            base.Validate();
        }


        public Int64 IndicatorId
        {
            get
            {
                return current.IndicatorID;
            }

            set
            {
                // The setters pass the struct field by reference, so SetWithNotification writes
                // straight into current.
                SetWithNotification( ref current.IndicatorID, value );
            }
        }

        /// <summary>
        /// Not part of MyData, so it is not written to XML, not copied by DoCopy and not rolled
        /// back by a restore. Only the copy constructor carries it over.
        /// </summary>
        public string IndicatorCopyId { get; set; }

        /// <summary>
        /// Constant value stored with indicator - used by CoreGauges
        /// </summary>
        public float ConstantValue
        {
            get
            {
                return current.ConstantValue;
            }

            set
            {
                SetWithNotification( ref current.ConstantValue, value );
            }
        }

        public DisplayFactor Format
        {
            get
            {
                return current.Format;
            }

            set
            {
                SetWithNotification( ref current.Format, value );
            }
        }
        public string Name
        {
            get
            {
                // Both the getter and the setter map null to empty, so callers never see null,
                // even for a field that DoReadXml filled directly.
                return current.Name.EmptyIfNull();
            }

            set
            {
                SetWithNotification( ref current.Name, value.EmptyIfNull() );
            }
        }

        /// <summary>
        /// Unlike the other fields this one is nullable. Null means not set, and such a value is
        /// kept out of the XML.
        /// </summary>
        public Boolean? Include
        {
            get
            {
                return current.Include;
            }

            set
            {
                SetWithNotification( ref current.Include, value );
            }
        }

        // Special name used by CoreGauges; also used in Add Intelliscan
        public string EditAsType
        {
            get
            {
                return current.EditAsType.EmptyIfNull();
            }

            set
            {
                SetWithNotification( ref current.EditAsType, value.EmptyIfNull() );
            }
        }

        public string Abbreviation
        {
            get
            {
                return current.Abbreviation.EmptyIfNull();
            }

            set
            {
                SetWithNotification( ref current.Abbreviation, value.EmptyIfNull() );
            }
        }
        public string Heading
        {
            get
            {
                return current.Heading.EmptyIfNull();
            }

            set
            {
                SetWithNotification( ref current.Heading, value.EmptyIfNull() );
            }
        }

        public Int64 Flags
        {
            get
            {
                return current.Flags;
            }

            set
            {
                SetWithNotification( ref current.Flags, value );
            }
        }

        public Int32 SeriesIndex
        {
            get
            {
                return current.SeriesIndex;
            }

            set
            {
                SetWithNotification( ref current.SeriesIndex, value );
            }
        }

        public string Label
        {
            get
            {
                return current.Label.EmptyIfNull();
            }

            set
            {
                SetWithNotification( ref current.Label, value.EmptyIfNull() );
            }
        }
        public Int64 Ordinal
        {
            get
            {
                return current.Ordinal;
            }

            set
            {
                SetWithNotification( ref current.Ordinal, value );
            }
        }


        /// <summary>
        /// Each of these checks tests one ItemView bit of Flags through HasFlag.
        /// </summary>
        public bool IsChart
        {
            get
            {
                return IsValidFor( ItemView.Chart );
            }
        }
        public bool IsHistoryGrid
        {
            get
            {
                return IsValidFor( ItemView.History );
            }
        }
        public bool IsIntelliscan
        {
            get
            {
                return IsValidFor( ItemView.Intelliscan );
            }
        }
        /// <summary>
        /// The ItemView value is passed to HasFlag unchanged, so IsChart, IsHistoryGrid and
        /// IsIntelliscan are shortcuts for this call.
        /// </summary>
        public bool IsValidFor( ItemView view )
        {
            return HasFlag( view );
        }

        public bool IsFixedColumn
        {
            get
            {
                return HasFlag( ItemView.FixedColumn );
            }
        }

        public bool IsPredictive
        {
            get
            {
                return HasFlag( ItemView.Predictive );
            }
        }

        /// <summary>
        /// A free slot for the caller. It sits outside MyData, so it is not serialized, not copied
        /// and not restored.
        /// </summary>
        public object Tag { get; set; }  

        /// <summary>
        /// The chart part of Flags (ItemView.Chart), which a chart template hands on to the item.
        /// </summary>
        public Int64 ChartSettings
        {
            // The getter keeps only the chart bits. The setter first clears the chart bits in
            // Flags and then ORs in only the chart bits of value. So if Flags holds History and
            // Chart, assigning 0 clears Chart and leaves History set, and any non-chart bits in
            // value are dropped.
            get { return Flags & (Int64)ItemView.Chart; }
            set { Flags = (Flags & ~(Int64)ItemView.Chart) | (value & (Int64)ItemView.Chart); }
        }

        /// <summary>
        /// The grid part of Flags (history, IntelliScan, fixed column), which a grid template hands on.
        /// </summary>
        public Int64 GridSettings
        {
            // The same masking applies to the grid bits. Assigning just History clears Intelliscan
            // and FixedColumn but keeps Chart and Predictive.
            get { return Flags & GridFlags; }
            set { Flags = (Flags & ~GridFlags) | (value & GridFlags); }
        }

        /// <summary>
        /// Chart and Predictive fall outside this mask, so the GridSettings setter never changes
        /// them.
        /// </summary>
        private const Int64 GridFlags = (Int64)(ItemView.History | ItemView.Intelliscan | ItemView.FixedColumn);

        private bool HasFlag( ItemView view )
        {
            // Flags and view are both cast to UInt32 before the test, so only the low 32 bits of
            // the Int64 Flags take part.
            return Shared.Flags.GetFlag( (UInt32)Flags, (UInt32)view );
        }

        public override string ToString()
        {
            // If the base returns "Item 4" and Abbreviation is "RSI", the result is "Item 4
            // (RSI)". An empty abbreviation gives "Item 4 ()".
            return base.ToString() + " (" + Abbreviation + ")";
        }
    }
}
