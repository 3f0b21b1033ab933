/*
 * Keeps a workspace layout string and an ordered list of IntelliScanGrid scans as one Entity. It
 * persists them to XML as a CDATA layout element followed by a Scans element with one
 * IntelliScanGrid child per scan. Scans added through AddScan or SetScans get a new ID one above
 * the largest ID already in the list. The public set, add, remove and clear methods raise Changing
 * and Changed notifications for "Scans" around each change they make. Backup, restore and DoCopy
 * copy the struct and give the copy its own list holding the same grid objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
    [Serializable]
    public class IntelliScan : Entity
    {
        struct MyData
        {
            public string WorkspaceLayout { get; set; }
            /// <summary>
            /// Backup and DoCopy copy the list but not the grids; changes made to the list do not
            /// show through a backup.
            /// </summary>
            public List<IntelliScanGrid> Scans { get; set; }
        }

        MyData? backup;
        MyData current;

        public IntelliScan()
            : base()
        {
        }

        protected override void DoReadXml( XElement element )
        {
            base.DoReadXml( element );
            current.WorkspaceLayout = XmlHelper.GetStringValue( element, "WorkspaceLayout" );

            XmlHelper.ForEachItem( element, "Scans", "IntelliScanGrid", itemElement =>
            {
                IntelliScanGrid scan = new IntelliScanGrid();
                // Each grid reads itself with this IntelliScan passed in. It is then appended to
                // the existing list without notifications and without SetId, so no IDs are
                // renumbered here.
                scan.ReadXml( itemElement, this );
                current.Scans.Add( scan );
            } );
        }

        protected override void DoWriteXml( System.Xml.XmlWriter writer )
        {
            base.DoWriteXml( writer );
            // The element names written here are the ones DoReadXml looks for, so the layout and
            // scans round-trip.
            XmlHelper.WriteCDataElement( writer, "WorkspaceLayout", current.WorkspaceLayout );

            writer.WriteStartElement( "Scans" );
            foreach ( IntelliScanGrid scan in current.Scans )
            {
                writer.WriteStartElement( "IntelliScanGrid" );
                scan.WriteXml( writer );
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        protected override void DoCopy( Entity source )
        {
            base.DoCopy( source );
            IntelliScan intelliScan = source as IntelliScan;

            if ( intelliScan != null )
            {
                current = intelliScan.current;
                // The struct copy would share the source's list. Replacing it means an Add or
                // Remove on one entity does not show in the other.
                current.Scans = new List<IntelliScanGrid>( intelliScan.current.Scans );
            }
        }

        protected override void InitializeData()
        {
            base.InitializeData();

            current.WorkspaceLayout = string.Empty;
            // DoReadXml and the list methods append to this list in place, so it must exist before
            // they run.
            current.Scans = new List<IntelliScanGrid>();
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            MyData copy = current;
            // The list is copied for the same reason, so scans added or removed after the backup
            // do not leak into the snapshot.
            copy.Scans = new List<IntelliScanGrid>( current.Scans );
            backup = copy;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            backup = null;
        }

        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            // Needs an earlier backup: backup.Value throws when none is held. The snapshot's own
            // list replaces the current one, which undoes any scans added or removed since the
            // backup.
            current = backup.Value;
            backup = null;
        }

        protected override void Validate()
        {
            base.Validate();
            ValidateCollection( "IntelliScanGridView", current.Scans );
        }

        #region Public
        public Int32 ScanCount
        {
            get { return current.Scans.Count; }
        }

        public string WorkspaceLayout
        {
            get
            {
                // A null field is normalized in place. In the setter, null counts as empty, and a
                // notification is raised only when the stored text changes.
                if ( current.WorkspaceLayout == null )
                {
                    current.WorkspaceLayout = string.Empty;
                }
                return current.WorkspaceLayout;
            }

            set
            {
                if ( value == null && WorkspaceLayout.Equals( string.Empty ) == false )
                {
                    NotifyPropertyChanging( "WorkspaceLayout" );
                    current.WorkspaceLayout = string.Empty;
                    NotifyPropertyChanged( "WorkspaceLayout" );
                }
                else if ( value != null && value.Equals( WorkspaceLayout ) == false )
                {
                    NotifyPropertyChanging( "WorkspaceLayout" );
                    current.WorkspaceLayout = value;
                    NotifyPropertyChanged( "WorkspaceLayout" );
                }
            }
        }
        protected override bool IncludeXmlVersion { get { return true; } }

        /// <summary>
        /// These are outside MyData, so they are not written to XML, copied or restored.
        /// </summary>
        public List<IntelliScanGrid> InvalidScans { get; set; } = new List<IntelliScanGrid>();
        public bool LayoutLoadError { get; set; }

        /// <summary>
        /// A scan filters with column filters (the grid's own filters, not a form filter).
        /// </summary>
        public bool HasLegacyFilters => GetScans().Any(scan => scan.GetRecordFilters().Any());

        public List<IntelliScanGrid> Scans
        {
            // Assigning this property goes through SetScans, so every assigned scan is renumbered.
            get => GetScans();
            set => SetScans(value);
        }

        public List<IntelliScanGrid> GetScans()
        {
            // Returns the live list itself. Changes made through it skip the notifications and ID
            // assignment.
            return current.Scans;
        }

        public IntelliScanGrid GetScan( Int64 id )
        {
            // A linear search that returns the first scan with a matching ID, or null when none
            // matches.
            foreach ( IntelliScanGrid scan in current.Scans )
            {
                if ( scan.ID == id )
                {
                    return scan;
                }
            }

            return null;
        }

        public void SetScans( List<IntelliScanGrid> scans )
        {
            NotifyPropertyChanging( "Scans" );

            // A new list is built, so later changes to the caller's list do not reach this entity,
            // but the grid objects are shared. IDs are assigned one by one as each scan is added,
            // so every scan gets an ID one above the highest already in the new list.
            current.Scans = new List<IntelliScanGrid>();
            foreach ( IntelliScanGrid scan in scans )
            {
                SetId( scan );
                current.Scans.Add( scan );
            }

            NotifyPropertyChanged( "Scans" );
        }

        public void AddScan( IntelliScanGrid scan )
        {
            // The ID is assigned before the scan is added, and any ID the scan already had is
            // overwritten.
            SetId( scan );

            NotifyPropertyChanging( "Scans" );
            current.Scans.Add( scan );
            NotifyPropertyChanged( "Scans" );
        }

        public Boolean RemoveScan( IntelliScanGrid scan )
        {
            // A null scan, or one not in the list, returns false and raises no notifications.
            if ( HasScan( scan ) )
            {
                NotifyPropertyChanging( "Scans" );
                current.Scans.Remove( scan );
                NotifyPropertyChanged( "Scans" );
                return true;
            }

            return false;
        }

        public bool HasScan( IntelliScanGrid scan )
        {
            return scan != null && current.Scans.Contains( scan );
        }

        public Boolean ClearScans()
        {
            // Notifications are raised only when there was something to clear.
            if ( current.Scans.Count > 0 )
            {
                NotifyPropertyChanging( "Scans" );
                current.Scans.Clear();
                NotifyPropertyChanged( "Scans" );
            }

            return false;
        }

        #endregion

        /// <summary>
        /// Because the lock object is static, ID computation is serialized across every IntelliScan
        /// instance. The other list changes do not take this lock.
        /// </summary>
        private static readonly object iDsync = new object();
        private long GetNextScanId()
        {
            lock ( iDsync )
            {
                // Scans with IDs 3 and 7 give 8. An ID freed by RemoveScan is reused only if it
                // was the highest one.
                return current.Scans.MaxOrDefault( s => s.ID ) + 1;
            }
        }
        private void SetId( IntelliScanGrid scan )
        {
            scan.ID = GetNextScanId();
        }

        // Removes any references (from grid conditions and history
        // and column series and sort) to the indictor given.

        public void RemoveIndicatorFromGrid( IntelliScanGrid grid, Indicator indicator )
        {
            // ToList takes a snapshot of the matching columns, so removing them does not change
            // the sequence being enumerated. Columns are removed first, then the indicator.
            foreach ( Column col in grid.GetColumns().Where( x => IndicatorAbbreviationsHelper.BelongsTo( x, indicator ) ).ToList() )
            {
                grid.RemoveColumn( col );
            }
            grid.RemoveIndicator( indicator );
        }
    }
}
