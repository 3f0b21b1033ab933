/*
 * Stores one named parameter value for the indicator given by IndicatorId, with an optional
 * numeric minimum and maximum, as an Entity that keeps its persisted fields in one private struct.
 * XML reading and writing, DoCopy, backup and restore each work on the whole struct. The setters
 * raise change notifications only when the stored value actually changes. A static
 * SpecialParameters table lists extra Boolean settings keyed by a pair of names, each with its
 * value type, view, display text and default.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Shared;
using Utility.Helpers;

namespace DataModel
{
    [Serializable]
    public class IndicatorParameter : Entity
    {
        /// <summary>
        /// All persisted state is gathered here so that copy, backup and restore are each one
        /// assignment. Its fields are value types or strings, so copies share nothing mutable.
        /// </summary>
        struct MyData
        {
            public Int64 IndicatorId;
            public string Name;
            public string ParameterValue;
            public double? ParameterMin;
            public double? ParameterMax;
        }

        MyData? backup;
        MyData current;

        public IndicatorParameter() : base() { }

        public IndicatorParameter( IndicatorParameter indicatorParameter ) : base( indicatorParameter )
        {
            current.IndicatorId = indicatorParameter.IndicatorId;
            current.Name = indicatorParameter.Name;
            current.ParameterValue = indicatorParameter.ParameterValue;
            current.ParameterMin = indicatorParameter.ParameterMin;
            current.ParameterMax = indicatorParameter.ParameterMax;
            IndicatorCopyId = indicatorParameter.IndicatorCopyId;
        }

        protected override void DoReadXml( XElement element )
        {
            base.DoReadXml( element );
            current.IndicatorId = XmlHelper.GetLongValue( element, "IndicatorId", new Int64() );
            current.Name = XmlHelper.GetStringValue( element, "Name" );
            current.ParameterValue = XmlHelper.GetStringValue( element, "ParameterValue" );
            // The current value is passed as the fallback, so a missing ParameterMin or
            // ParameterMax element keeps the value already held (null after InitializeData)
            // instead of forcing a number.
            current.ParameterMin = XmlHelper.GetDoubleValue( element, "ParameterMin", current.ParameterMin );
            current.ParameterMax = XmlHelper.GetDoubleValue( element, "ParameterMax", current.ParameterMax );
        }

        protected override void DoWriteXml( System.Xml.XmlWriter writer )
        {
            base.DoWriteXml( writer );
            XmlHelper.WriteElementLong( writer, "IndicatorId", current.IndicatorId );
            writer.WriteElementString( "Name", current.Name );
            // The raw field is written here, so an empty value becomes an empty element even
            // though the ParameterValue getter reports it as null.
            writer.WriteElementString( "ParameterValue", current.ParameterValue );
            XmlHelper.WriteElementDouble( writer, "ParameterMin", current.ParameterMin );
            XmlHelper.WriteElementDouble( writer, "ParameterMax", current.ParameterMax );
        }

        protected override void DoCopy( Entity source )
        {
            base.DoCopy( source );
            IndicatorParameter item = source as IndicatorParameter;

            if ( item != null )
            {
                // The whole struct is copied. IndicatorCopyId is not part of it, so this copy does
                // not carry it.
                current = item.current;
            }
        }

        protected override void InitializeData()
        {
            base.InitializeData();

            current.IndicatorId = new Int64();
            current.Name = string.Empty;
            current.ParameterValue = string.Empty;
            // Null min and max mean that no bound is set. DoReadXml keeps these nulls when the
            // elements are absent.
            current.ParameterMin = null;
            current.ParameterMax = null;
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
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
            // Needs an earlier backup: backup.Value throws InvalidOperationException when none was
            // taken. The snapshot is then cleared.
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
                return current.IndicatorId;
            }

            set
            {
                // Setting the same ID again raises no notifications. Otherwise Changing is raised
                // before the store and Changed after it.
                if ( value.Equals( IndicatorId ) == false )
                {
                    NotifyPropertyChanging( "IndicatorId" );
                    current.IndicatorId = value;
                    NotifyPropertyChanged( "IndicatorId" );
                }
            }
        }
        public string Name
        {
            get
            {
                // The null is fixed in place, so after the first read the struct itself holds an
                // empty string.
                if ( current.Name == null )
                {
                    current.Name = string.Empty;
                }

                return current.Name;
            }

            set
            {
                // Null counts as empty. Setting null when Name is "Period" notifies and stores an
                // empty string. Setting null when Name is already empty does nothing. A non-null
                // value notifies only when it differs.
                if ( value == null && Name.Equals( string.Empty ) == false )
                {
                    NotifyPropertyChanging( "Name" );
                    current.Name = string.Empty;
                    NotifyPropertyChanged( "Name" );
                }
                else if ( value != null && value.Equals( Name ) == false )
                {
                    NotifyPropertyChanging( "Name" );
                    current.Name = value;
                    NotifyPropertyChanged( "Name" );
                }
            }
        }
        public string ParameterValue
        {
            get
            {
                // Empty reads back as null, and null is stored as empty, so callers see null for
                // both: setting "" and then reading gives null.
                return current.ParameterValue.NullIfEmpty();
            }

            set
            {
                SetWithNotification( ref current.ParameterValue, value.EmptyIfNull() );
            }
        }

        public double? ParameterMin
        {
            get
            {
                return current.ParameterMin;
            }

            set
            {
                SetWithNotification( ref current.ParameterMin, value );
            }
        }
        public double? ParameterMax
        {
            get
            {
                return current.ParameterMax;
            }

            set
            {
                // Notifies when the value gains or loses a number, or when both hold different
                // numbers. Null to 5 and 5 to null both notify, while 5 to 5 and null to null do
                // not.
                if ( ( value.HasValue && ParameterMax.HasValue == false ) ||
                     ( value.HasValue == false && ParameterMax.HasValue ) ||
                     ( value.HasValue && ParameterMax.HasValue && value.Value.Equals( ParameterMax ) == false ) )
                {
                    NotifyPropertyChanging( "ParameterMax" );
                    current.ParameterMax = value;
                    NotifyPropertyChanged( "ParameterMax" );
                }
            }
        }

        /// <summary>
        /// Not part of MyData, so it is not written to XML, not copied by DoCopy and not restored.
        /// Only the copy constructor carries it over.
        /// </summary>
        public string IndicatorCopyId { get; set; }

        // Dictionary containing additional indicator parameters that
        // are not included in the Indicators.xml or user Indicators.xml
        // config files. These values, and the "special" confirguration
        // kind added are not persisted
        public static readonly Dictionary<( string, string ), ( Type, ItemView, string, string )> SpecialParameters =
            new Dictionary<(string, string), (Type, ItemView, string, string)>()
        {
            { ( "RVPriceOsc", "UseWeeklyBars" ),  ( typeof( Boolean ), ItemView.Intelliscan, "Use Weekly Bars", false.ToString()) },
            { ( "RVRedCompress", "UseWeeklyBars" ),  ( typeof( Boolean ), ItemView.Intelliscan, "Use Weekly Bars", false.ToString()) },
            { ( "RVFF", "UseWeeklyBars" ),  ( typeof( Boolean ), ItemView.Intelliscan, "Use Weekly Bars", false.ToString()) },
            { ( "WilPSI", "UseWeeklyBars" ),  ( typeof( Boolean ), ItemView.Intelliscan, "Use Weekly Bars", false.ToString()) },
            { ( "WilEMAI", "UseWeeklyBars" ),  ( typeof( Boolean ), ItemView.Intelliscan, "Use Weekly Bars", false.ToString()) },
        };
    }
}
