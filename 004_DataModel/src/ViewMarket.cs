/*
 * Holds one row linking a view id to a symbol id, with active and primary flags. It uses the same
 * pattern as View: the row fields live in a MyData struct `current`, and a nullable `backup` holds
 * a snapshot for restore. XML reading and writing map the four fields to child elements with
 * matching names. Equality and hashing depend only on ViewId and SymbolId.
 */
namespace DataModel
{
	using System.Xml.Linq;
	using System.Xml;
	using System;

    /// <summary>
    /// Represents a row of data in the SQLite.Intellisan table
    /// </summary>
    [Serializable]
    public class ViewMarket : Entity
    {
        public ViewMarket()
        {
        }

        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            // Absent elements read as 0 for the ids and false for the flags, which are the same
            // values InitializeData sets.
            this.current.ViewId = Utility.Helpers.XmlHelper.GetLongValue(element, "ViewId", 0);
            this.current.SymbolId = Utility.Helpers.XmlHelper.GetLongValue(element, "SymbolId", 0);
            this.current.IsActive = Utility.Helpers.XmlHelper.GetBoolValue(element, "IsActive", false);
            this.current.IsPrimary = Utility.Helpers.XmlHelper.GetBoolValue(element, "IsPrimary", false);
        }

        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);

            Utility.Helpers.XmlHelper.WriteElementLong(writer, "ViewId", this.current.ViewId);
            Utility.Helpers.XmlHelper.WriteElementLong(writer, "SymbolId", this.current.SymbolId);
            Utility.Helpers.XmlHelper.WriteElementBool(writer, "IsActive", this.current.IsActive);
            Utility.Helpers.XmlHelper.WriteElementBool(writer, "IsPrimary", this.current.IsPrimary);
        }

        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);

            ViewMarket view = source as ViewMarket;
            if (view != null)
            {
                // Struct assignment copies all four fields at once, and only when the source is a
                // ViewMarket.
                this.current = view.current;
            }
        }

        /// <summary>
        /// Two rows are equal when their ViewId and SymbolId match. IsActive, IsPrimary and the
        /// base Entity state are ignored, and a null or non-ViewMarket argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            ViewMarket compareTo = obj as ViewMarket;

            if (compareTo == null)
            {
                return false;
            }
            else if (compareTo.ViewId == this.ViewId && compareTo.SymbolId == this.SymbolId)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            // Uses the same two fields as Equals, so equal rows hash alike. For example, ViewId 1
            // and SymbolId 2 give 1 ^ 2 = 3, and so does the swapped pair, which Equals still
            // tells apart.
            return this.ViewId.GetHashCode() ^ this.SymbolId.GetHashCode();
        }

        #region Entity override

        /// <summary>
        /// Assignments such as current.ViewId = 0 work even though these are auto-properties,
        /// because `current` is a field and its setters change it in place.
        /// </summary>
        internal struct MyData
        {
            public long ViewId { get; set; }

            public long SymbolId { get; set; }

            public bool IsActive { get; set; }

            public bool IsPrimary { get; set; }
        }

        MyData? backup;
        MyData current;

        protected override void InitializeData()
        {
            base.InitializeData();

            this.current.ViewId = 0;
            this.current.SymbolId = 0;
            this.current.IsActive = false;
            this.current.IsPrimary = false;
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            this.backup = this.current;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            this.backup = null;
        }

        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            // Throws InvalidOperationException unless DoBackupInstanceData ran since the last
            // restore or clear.
            this.current = this.backup.Value;
            this.backup = null;
        }

        protected override void Validate()
        {
            base.Validate();
        } // Validate()

        #endregion

        #region Public Properties

        public long ViewId
        {
            get { return this.current.ViewId; }
            set
            {
                // The changing and changed notifications fire only when the value actually
                // differs. Assigning the current value is silent, and the same holds for the other
                // three setters.
                if (!value.Equals(this.current.ViewId))
                {
                    NotifyPropertyChanging("ViewId");
                    this.current.ViewId = value;
                    NotifyPropertyChanged("ViewId");
                }
            }
        }

        public long SymbolId
        {
            get { return this.current.SymbolId; }
            set
            {
                if (!value.Equals(this.current.SymbolId))
                {
                    NotifyPropertyChanging("SymbolId");
                    this.current.SymbolId = value;
                    NotifyPropertyChanged("SymbolId");
                }
            }
        }

        public bool IsActive
        {
            get { return this.current.IsActive; }
            set
            {
                if (!value.Equals(this.current.IsActive))
                {
                    NotifyPropertyChanging("IsActive");
                    this.current.IsActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        public bool IsPrimary
        {
            get { return this.current.IsPrimary; }
            set
            {
                if (!value.Equals(this.current.IsPrimary))
                {
                    NotifyPropertyChanging("IsPrimary");
                    this.current.IsPrimary = value;
                    NotifyPropertyChanged("IsPrimary");
                }
            }
        }

        #endregion
    }
}
