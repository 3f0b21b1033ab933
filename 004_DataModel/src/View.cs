/*
 * Holds one view row as an Entity whose row fields all live in the private MyData struct
 * `current`, so backup, restore and copy each move those fields with a single struct assignment.
 * DoReadXml and DoWriteXml map the fields to child elements by name, and the reader supplies
 * defaults for numeric and boolean elements that are absent. The public properties send writes
 * through SetWithNotification, so change notification comes from the base class. MatchesTemplate
 * compares five of the fields with another view and logs each field that differs.
 * ViewIntermarketDTO is a separate small Entity that pairs a market category id with a bar
 * duration.
 */
namespace DataModel
{
	using Shared;
	using System;
	using System.Xml.Linq;
	using System.Xml;

    /// <summary>
    /// Represents a row of data in the SQLite.View table
    /// </summary>
    [Serializable]
    public class View : Entity, IView
    {
        public View()
        {
        }

        /// <summary>
        /// Calls the base reader first and then fills `current` from child elements of the same
        /// element.
        /// </summary>
        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            // Any value that parses to BarDuration.None is stored as Day by the next lines, so a
            // view that has been read never keeps the None that InitializeData starts it with.
            this.current.Duration = Utility.Helpers.EnumUtils.ParseEnum<BarDuration>(Utility.Helpers.XmlHelper.GetStringValue(element, "Duration"));
            if (this.current.Duration == BarDuration.None)
            {
                // Backwards compatible default for a missing duration
                this.current.Duration = BarDuration.Day;
            }
            this.current.Periods = Utility.Helpers.XmlHelper.GetIntValue(element, "Periods", 0);
            this.current.SerializationId = Utility.Helpers.XmlHelper.GetStringValue(element, "SerializationId");
            // There is no default for this field: text that Guid.Parse rejects makes the whole
            // read throw. DoWriteXml writes this element in every case.
            this.current.TemplateRefId = Guid.Parse(Utility.Helpers.XmlHelper.GetStringValue(element, "TemplateRefId"));
            // The date is stored as an integer key, and ConvertKeyToDate turns it back into a
            // DateTime. DoWriteXml uses ConvertDateToKey for the reverse step. An absent element
            // gives key 0.
            this.current.TemplateUpdated = ConvertKeyToDate(Utility.Helpers.XmlHelper.GetIntValue(element, "TemplateUpdated", 0));
            this.current.Flags = Utility.Helpers.XmlHelper.GetIntValue(element, "Flags", 0);
            this.current.Ordinal = Utility.Helpers.XmlHelper.GetIntValue(element, "Ordinal", 0);
            this.current.IsDirty = Utility.Helpers.XmlHelper.GetBoolValue(element, "IsDirty", false);
            // The element is named CompositeId even though the field is CompositeViewId, and the
            // writer uses the same name.
            this.current.CompositeViewId = Utility.Helpers.XmlHelper.GetStringValue(element, "CompositeId");
            this.current.CompositeRowsFirst = Utility.Helpers.XmlHelper.GetBoolValue(element, "CompositeRowsFirst", false);
            // The read default is 1, while InitializeData leaves CompositeState at the struct
            // default of 0. Because the writer omits the composite elements when CompositeViewId
            // is null, such a view is written and read back with CompositeState 1.
            this.current.CompositeState = Utility.Helpers.XmlHelper.GetIntValue(element, "CompositeState", 1);
            this.current.CompositeTemplateRefId = Utility.Helpers.XmlHelper.GetStringValue(element, "CompositeTemplateRefId");
            // Coalescing to "" keeps BackgroundColor non-null, as the setter does. A missing
            // element therefore compares equal in MatchesTemplate to a color set to null through
            // the property.
            this.current.BackgroundColor = Utility.Helpers.XmlHelper.GetStringValue(element, "BackgroundColor") ?? "";
        }

        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);

            // Writes the enum member name, which ParseEnum in DoReadXml turns back into the enum
            // value.
            writer.WriteElementString("Duration", this.current.Duration.ToString());
            Utility.Helpers.XmlHelper.WriteElementInt(writer, "Periods", this.current.Periods);
            writer.WriteElementString("SerializationId", this.current.SerializationId);
            Utility.Helpers.XmlHelper.WriteElementGuid(writer, "TemplateRefId", this.current.TemplateRefId);
            Utility.Helpers.XmlHelper.WriteElementInt(writer, "TemplateUpdated", ConvertDateToKey(this.current.TemplateUpdated.Value));
            Utility.Helpers.XmlHelper.WriteElementInt(writer, "Flags", this.current.Flags);
            Utility.Helpers.XmlHelper.WriteElementInt(writer, "Ordinal", this.current.Ordinal);
            Utility.Helpers.XmlHelper.WriteElementBool(writer, "IsDirty", this.current.IsDirty);
            // The composite elements are written only when CompositeViewId is non-null. When they
            // are skipped, reading the output back gives CompositeRowsFirst false and
            // CompositeState 1.
            if (this.current.CompositeViewId != null)
            {
                writer.WriteElementString("CompositeId", this.current.CompositeViewId);
                Utility.Helpers.XmlHelper.WriteElementBool(writer, "CompositeRowsFirst", this.current.CompositeRowsFirst);
                Utility.Helpers.XmlHelper.WriteElementInt(writer, "CompositeState", this.current.CompositeState);
                if (this.current.CompositeTemplateRefId != null)
                {
                    writer.WriteElementString("CompositeTemplateRefId", this.current.CompositeTemplateRefId);
                }
            }
			// BackgroundColor is written even when it is empty, so a read never falls back to the
			// ?? "" path for output made here.
			writer.WriteElementString("BackgroundColor", this.current.BackgroundColor);

        }

        /// <summary>
        /// Runs the base copy first. The view's own fields are taken over only when the source is a
        /// View, and any other Entity type gets just the base copy. The pending backup is not
        /// copied.
        /// </summary>
        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);

            View view = source as View;
            if (view != null)
            {
                // MyData is a struct, so this copies the values. Later property changes on either
                // view do not show in the other.
                this.current = view.current;
            }
        }

        /// <summary>
        /// Brings the view's data range within what its bar duration allows; a view without a
        /// data range has nothing to change.
        /// </summary>
        public virtual void ApplyRangeFilters()
        {
        }

        /// <summary>
        /// The getter pairs Periods with a null LookForwardPeriods. The setter keeps only Periods
        /// and drops the second item: setting (20, 5) stores Periods 20, and the getter then
        /// returns (20, null).
        /// </summary>
        public virtual (int Periods, int? LookForwardPeriods) PagingOptions
        {
            get => (Periods, null);
            set => Periods = value.Periods;
        }

        /// <summary>
        /// Apply compare logic to a store template.
        /// </summary>
        public virtual bool MatchesTemplate(View templateView)
        {
            // Only Duration, TemplateRefId, Periods, Flags and BackgroundColor decide the match.
            // Ordinal, IsDirty, SerializationId, TemplateUpdated and the composite fields are
            // ignored. The nullable fields compare with lifted equality, so two nulls count as
            // equal.
            if (templateView.current.Duration == this.current.Duration &&
                templateView.current.TemplateRefId == this.current.TemplateRefId &&
                templateView.current.Periods == this.current.Periods &&
                templateView.current.Flags == this.current.Flags &&
                templateView.current.BackgroundColor == this.current.BackgroundColor)
            {
                return (true);
            }

            // Every field that differs is logged on its own line, so two mismatches produce two
            // diagnostics before the method returns false.
            if (templateView.current.Duration != this.current.Duration)
                Utility.Logging.Log.Diagnostics(string.Format("View is NOT the same (Duration: [{0}] != [{1}])",
                    templateView.current.Duration,
                    this.current.Duration));

            if (templateView.current.TemplateRefId != this.current.TemplateRefId)
                Utility.Logging.Log.Diagnostics(string.Format("View is NOT the same (TemplateRefId: [{0}] != [{1}])",
                    templateView.current.TemplateRefId,
                    this.current.TemplateRefId));

            if (templateView.current.Periods != this.current.Periods)
                Utility.Logging.Log.Diagnostics(string.Format("View is NOT the same (Periods: [{0}] != [{1}])",
                    templateView.current.Periods,
                    this.current.Periods));

            if (templateView.current.Flags != this.current.Flags)
                Utility.Logging.Log.Diagnostics(string.Format("View is NOT the same (Flags: [{0}] != [{1}])",
                    templateView.current.Flags,
                    this.current.Flags));

            if (templateView.current.BackgroundColor != this.current.BackgroundColor)
                Utility.Logging.Log.Diagnostics(string.Format("View is NOT the same (BackgroundColor: [{0}] != [{1}])",
                    templateView.current.BackgroundColor,
                    this.current.BackgroundColor));

            return (false);
        }

        #region Entity override

        /// <summary>
        /// Duration, TemplateRefId and TemplateUpdated are nullable, so their property getters go
        /// through GetValueOrDefault.
        /// </summary>
        struct MyData
        {
            public BarDuration? Duration;
            public Guid? TemplateRefId;
            public DateTime? TemplateUpdated;
            public int Periods;
            public string SerializationId;
            public int Flags;
            public int Ordinal;
            public bool IsDirty;
            public string CompositeViewId;
            public bool CompositeRowsFirst;
            public int CompositeState;
            public string CompositeTemplateRefId;
            public string BackgroundColor;
        }

        /// <summary>
        /// backup holds a snapshot only between DoBackupInstanceData and either DoClearBackupData
        /// or DoRestoreInstanceData, and is null at all other times.
        /// </summary>
        MyData? backup;
        MyData current;

        /// <summary>
        /// The composite fields are not set here, so a new view has a null CompositeViewId,
        /// CompositeRowsFirst false and CompositeState 0.
        /// </summary>
        protected override void InitializeData()
        {
            base.InitializeData();

            this.current.Duration = BarDuration.None;
            this.current.TemplateUpdated = DateTime.MinValue;
            this.current.TemplateRefId = Guid.Empty;
            this.current.SerializationId = String.Empty;
            this.current.Periods = 0;
            this.current.Flags = 0;
            this.current.Ordinal = 0;
            this.current.IsDirty = false;
			this.current.BackgroundColor = string.Empty;
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            // Assigning the struct takes a snapshot of every field in `current` at this moment.
            this.backup = this.current;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            this.backup = null;
        }

        /// <summary>
        /// A backup must have been taken first: on a null backup, .Value throws
        /// InvalidOperationException. Clearing it afterwards means a second restore needs a new
        /// backup.
        /// </summary>
        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            this.current = this.backup.Value;
            this.backup = null;
        }

        protected override void Validate()
        {
            base.Validate();
        } // Validate()

        #endregion

        #region Public Properties

        public BarDuration Duration
        {
            // When Duration is null, the getter returns the enum's default value.
            get { return this.current.Duration.GetValueOrDefault(); }
            set
            {
                // Passing the field by ref lets SetWithNotification change `current` in place.
                // This works because `current` is a field, not a property that returns a copy.
                this.SetWithNotification(ref this.current.Duration, value);
            }
        }

        public Guid TemplateRefID
        {
            get { return this.current.TemplateRefId.GetValueOrDefault(Guid.Empty); }
            set
            {
                this.SetWithNotification(ref this.current.TemplateRefId, value);
            }
        }

        public bool IsDirty
        {
            get { return this.current.IsDirty; }
            set
            {
                this.SetWithNotification(ref this.current.IsDirty, value);
            }
        }
        public DateTime TemplateUpdated
        {
            get { return this.current.TemplateUpdated.GetValueOrDefault(DateTime.MinValue); }
            set
            {
                this.SetWithNotification(ref this.current.TemplateUpdated, value);
            }
        }

        public int Periods
        {
            get { return this.current.Periods; }
            set
            {
                this.SetWithNotification(ref this.current.Periods, value);
            }
        }

        public string SerializationId
        {
            // Null is turned into an empty string both on read and on write, so callers never see
            // null here.
            get { return Utility.Helpers.StringHelper.EmptyIfNull(this.current.SerializationId); }
            set
            {
                this.SetWithNotification(ref this.current.SerializationId, Utility.Helpers.StringHelper.EmptyIfNull(value));
            }
        }

        public string CompositeViewId
        {
            // Unlike SerializationId, this property can be null, and DoWriteXml uses null to skip
            // the composite elements.
            get { return this.current.CompositeViewId; }
            set
            {
                this.SetWithNotification(ref this.current.CompositeViewId, value);
            }
        }

        public bool CompositeRowsFirst
        {
            get { return this.current.CompositeRowsFirst; }
            set
            {
                this.SetWithNotification(ref this.current.CompositeRowsFirst, value);
            }
        }

        public int CompositeState
        {
            get { return this.current.CompositeState; }
            set
            {
                this.SetWithNotification(ref this.current.CompositeState, value);
            }
        }

        public string CompositeTemplateRefId
        {
            get { return this.current.CompositeTemplateRefId; }
            set
            {
                this.SetWithNotification(ref this.current.CompositeTemplateRefId, value);
            }
        }

        public int Flags
        {
            get { return this.current.Flags; }
            set
            {
                this.SetWithNotification(ref this.current.Flags, value);
            }
        }

        public int Ordinal
        {
            get { return this.current.Ordinal; }
            set
            {
                this.SetWithNotification(ref this.current.Ordinal, value);
            }
        }

        public bool IsNoneTemplate
        {
            // Nullable Equals with a boxed Guid is true only when a value is stored and that value
            // is Guid.Empty. InitializeData stores Guid.Empty, so a new view counts as having no
            // template.
            get { return this.current.TemplateRefId.Equals(System.Guid.Empty); }
        }

        public string BackgroundColor
        {
            get { return this.current.BackgroundColor; }
            set
            {
				SetWithNotification(ref this.current.BackgroundColor, Utility.Helpers.StringHelper.EmptyIfNull(value));
            }
        }

        /// <summary>
        /// The item key of the indicator item selected, and of the one expanded, in the view's
        /// indicator list; null when none.
        /// </summary>
        public string SelectedIndicatorItem { get; set; }

        /// <summary>
        /// These auto-properties live outside `current`, so backup, restore, DoCopy, the XML
        /// methods and MatchesTemplate leave them untouched.
        /// </summary>
        public string ExpandedIndicatorItem { get; set; }

        /// <summary>
        /// A read-only view is never overwritten by its template.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The view carries settings of its own beside its template's; cleared when the factory
        /// template is applied.
        /// </summary>
        public bool HasPreferences { get; set; }

        /// <summary>
        /// The view takes new bars as they arrive; a template refreshed from the view keeps it.
        /// </summary>
        public bool AutoUpdate { get; set; }

        #endregion

    }

    /// <summary>
    /// Helper class to manage relationship between View and Market
    /// </summary>
    [Serializable]
    public class ViewIntermarketDTO : Entity
    {
        private BarDuration duration;
        private int marketCategoryID;
        private Guid myGuid;

        public ViewIntermarketDTO()
        {
            // Each instance gets a new Guid, so two DTOs built from the same arguments still hold
            // different myGuid values.
            this.myGuid = Guid.NewGuid();
        }

        public ViewIntermarketDTO(int marketCategoryID, BarDuration duration)
        {
            this.myGuid = Guid.NewGuid();
            this.marketCategoryID = marketCategoryID;
            this.duration = duration;
        }

        /// <summary>
        /// Reads the int field, which is widened to long on return.
        /// </summary>
        public long MarketCategoryID => marketCategoryID;

        public BarDuration Duration => duration;
    }
}
