/*
 * Links one market id to one category id as an Entity. Both ids live in a private struct that
 * backup, restore and copy assign as a whole. They are persisted as "CategoryId" and "MarketId"
 * XML elements, with 0 as the fallback for a missing value.
 */
namespace DataModel
{
    using System;
    using System.Xml.Linq;
    using Utility.Helpers;
    using System.Xml;

    [Serializable]
    public class MarketExtraCategory : Entity
    {
        private MyData _current;
        private MyData? _backup;

        public long MarketId
        {
            get { return _current.MarketId; }
            set { SetWithNotification(ref _current.MarketId, value, "MarketId"); }
        }

        public long CategoryId
        {
            get { return _current.CategoryId; }
            set { SetWithNotification(ref _current.CategoryId, value, "CategoryId"); }
        }

        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);
            _current.CategoryId = XmlHelper.GetLongValue(element, "CategoryId", 0);
            _current.MarketId = XmlHelper.GetLongValue(element, "MarketId", 0);
        }

        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);
            XmlHelper.WriteElementLong(writer, "CategoryId", _current.CategoryId);
            XmlHelper.WriteElementLong(writer, "MarketId", _current.MarketId);
        }

        /// <summary>
        /// A source of another Entity type leaves both ids unchanged after the base copy.
        /// </summary>
        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);
            var copy = source as MarketExtraCategory;
            if (copy != null)
            {
                _current = copy._current;
            }
        }

        protected override void InitializeData()
        {
            base.InitializeData();

            _current.CategoryId = 0;
            _current.MarketId = 0;
        }

        protected override void DoBackupInstanceData()
        {
            base.DoBackupInstanceData();
            _backup = _current;
        }

        protected override void DoClearBackupData()
        {
            base.DoClearBackupData();
            _backup = null;
        }

        /// <summary>
        /// Needs a prior DoBackupInstanceData: with no backup, Value throws
        /// InvalidOperationException. A successful restore drops the backup.
        /// </summary>
        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            _current = _backup.Value;
            _backup = null;
        }

        /// <summary>
        /// Value-type snapshot; a field added here must also be added to read, write and
        /// InitializeData.
        /// </summary>
        private struct MyData
        {
            public long CategoryId;
            public long MarketId;
        }
    }
}
