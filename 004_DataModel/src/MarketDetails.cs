/*
 * Keeps the details-view settings of one market in a private struct: symbol and market ids,
 * selected index, size and position text, the graph flag and the color mapping. Because the
 * settings sit in one struct, backup, restore and copy each take the whole set in a single
 * assignment. Properties read and write the struct's fields through SetWithNotification. DoReadXml
 * and DoWriteXml map each field to an XML element of the same name, and every override calls its
 * base first. A restore needs a prior backup and clears it afterwards.
 */
namespace DataModel
{
    using System;
    using System.Xml.Linq;
    using Utility.Helpers;
    using System.Xml;

    /// <summary>
    /// Transactional object to store, retrieve and manipulate the details view settings of a market.
    /// </summary>
    [Serializable]
    public class MarketDetails : Entity
    {
        public MarketDetails()
        {
            // NOTE: No code should be added to this method
        }

        /// <summary>
        /// These are the live values; because this is a struct, assigning it elsewhere copies every
        /// field.
        /// </summary>
        private MyData current;
        /// <summary>
        /// Null when no backup is held; DoBackupInstanceData sets it, and a restore or clear
        /// empties it.
        /// </summary>
        private MyData? backup;

        #region Public Properties

        public int SymbolId
        {
            get { return current.SymbolId; }
            set { SetWithNotification(ref current.SymbolId, value, "SymbolId"); }
        }

        public int MarketId
        {
            get { return current.MarketId; }
            set { SetWithNotification(ref current.MarketId, value, "MarketId"); }
        }

        public int SelectedIndex
        {
            get { return current.SelectedIndex; }
            set { SetWithNotification(ref current.SelectedIndex, value, "SelectedIndex"); }
        }

        public string SizeAndPosition
        {
            get { return current.SizeAndPosition.EmptyIfNull(); }
            // The value passes through EmptyIfNull both when it is stored and when it is read.
            set { this.SetWithNotification(ref current.SizeAndPosition, value.EmptyIfNull(), "SizeAndPosition"); }
        }

        public bool MarketPropertiesShowGraph
        {
            get { return current.MarketPropertiesShowGraph; }
            set { this.SetWithNotification(ref current.MarketPropertiesShowGraph, value, "MarketPropertiesShowGraph"); }
        }

        public int MarketPropertiesGraphColorMapping
        {
            get { return current.MarketPropertiesGraphColorMapping; }
            set { this.SetWithNotification(ref current.MarketPropertiesGraphColorMapping, value, "MarketPropertiesGraphColorMapping"); }
        }
        #endregion
        #region Private Methods

        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            // Missing int elements fall back to 0 and the bool to false, the same values
            // InitializeData sets.
            current.SymbolId = XmlHelper.GetIntValue(element, "SymbolId", 0);
            current.MarketId = XmlHelper.GetIntValue(element, "MarketId", 0);
            current.SelectedIndex = XmlHelper.GetIntValue(element, "SelectedIndex", 0);
            current.SizeAndPosition = XmlHelper.GetStringValue(element, "SizeAndPosition"); 
            current.MarketPropertiesShowGraph = XmlHelper.GetBoolValue(element, "MarketPropertiesShowGraph", false);
            current.MarketPropertiesGraphColorMapping = XmlHelper.GetIntValue(element, "MarketPropertiesGraphColorMapping", 0); 
        }

        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);

            XmlHelper.WriteElementInt(writer, "SymbolId", current.SymbolId);
            XmlHelper.WriteElementInt(writer, "MarketId", current.MarketId);
            XmlHelper.WriteElementInt(writer, "SelectedIndex", current.SelectedIndex);
            writer.WriteElementString("SizeAndPosition", current.SizeAndPosition);
            XmlHelper.WriteElementBool(writer, "MarketPropertiesShowGraph", current.MarketPropertiesShowGraph);
            XmlHelper.WriteElementInt(writer, "MarketPropertiesGraphColorMapping", current.MarketPropertiesGraphColorMapping);
        }

        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);
            // A source of any other Entity type leaves this instance's own values in place after
            // the base copy.
            MarketDetails copy = source as MarketDetails;
            if (copy != null)
            {
                // Whole-struct assignment gives this instance its own copy of every field, so
                // later edits to either object don't reach the other.
                current = copy.current;
            }
        }

        protected override void InitializeData()
        {
            base.InitializeData();

            current.SymbolId = 0;
            current.MarketId = 0;
            current.SelectedIndex = 0;
            current.SizeAndPosition = string.Empty;
            current.MarketPropertiesShowGraph = false;
            current.MarketPropertiesGraphColorMapping = 0;
        }

        #region IBackupable Members
        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            // This is a snapshot by value; later property changes alter only current.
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
            // Nullable.Value throws InvalidOperationException when no backup was taken or it was
            // already cleared.
            current = backup.Value;
            backup = null;
        }
        #endregion
        #region Data Validation

        protected override void Validate()
        {
            base.Validate();

            // NOTE: Do not put 'required' data validation here unless it is true of all data. 
            // Put them in the specific forms. 
        }

        #endregion
        #endregion //Private Methods

        /// <summary>
        /// Holds every persisted field so that one assignment copies, backs up or restores them
        /// together; a new field must also be added to read, write and InitializeData.
        /// </summary>
        private struct MyData
        {
            public int SymbolId;
            public int MarketId;
            public int SelectedIndex;
            public string SizeAndPosition;
            public bool MarketPropertiesShowGraph;
            public int MarketPropertiesGraphColorMapping;
        }
    }
}
