/*
 * Holds one annotation's drawing and linking values in a single TheData struct, _current, which
 * every public property reads and writes directly. DoReadXml fills the struct from child elements
 * of an XML element, and DoWriteXml writes the same element names back, each after the base Entity
 * part. Because TheData is a struct, one assignment copies all its fields. DoCopy uses this to
 * take another annotation's values, and the undo steps use it too: DoBackupInstanceData snapshots
 * _current into _backup, DoRestoreInstanceData puts the snapshot back, and DoClearBackupData drops
 * it. Each override calls its base method first, so Entity's own state goes through the same step.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using Utility.Helpers;

namespace DataModel
{
    [Serializable]
    public class Annotation : Entity
    {
        /// <summary>
        /// Keeping every value in one struct lets copy, backup and restore each move the whole set
        /// with one assignment. A field added here is covered by those three without further work,
        /// but it must still be added to DoReadXml and DoWriteXml to be loaded and saved.
        /// </summary>
        private struct TheData
        {
            public int Region;
            public int Kind;
            public string PathData;
            public string Text;
            public double Left;
            public double Top;
            public double Width;
            public double Height;
            public double Thickness;
            public string Color;
            public bool Linked;
            public DateTime Date;
            public double LinkValueX;
            public double LinkValueY;

            public double LinkOriginalWidth;
            public double LinkOriginalHeight;

            public double LinkOriginalScaleX;
            public double LinkOriginalScaleY;

            /// <summary>
            /// Declared internal while the other fields are public; since TheData is private to
            /// Annotation, the difference has no effect outside this class.
            /// </summary>
            internal double ChartOriginalWidth;
            internal double ChartOriginalHeight;

            public double LinkOriginalScaleOneX;
            public double LinkOriginalScaleOneY;

            public double LinkOriginalIntervalX;
            public double LinkOriginalIntervalY;
        }

        /// <summary>
        /// Null means no snapshot is held; it has a value only between DoBackupInstanceData and the
        /// next restore or clear.
        /// </summary>
        private TheData? _backup;

        private TheData _current;

        /// <summary>
        /// Every field is overwritten, so nothing from the earlier state survives a read; a missing
        /// numeric element gives 0 and a missing Linked element gives false.
        /// </summary>
        protected override void DoReadXml(XElement element)
        {
            base.DoReadXml(element);

            _current.Region = element.GetIntValue("Region", 0);
            _current.Kind = element.GetIntValue("Kind", 0);
            _current.Text = element.GetStringValue("Text");
            _current.PathData = element.GetStringValue("PathData");
            _current.Left = element.GetDoubleValue("Left", 0);
            _current.Top = element.GetDoubleValue("Top", 0);
            _current.Width = element.GetDoubleValue("Width", 0);
            _current.Height = element.GetDoubleValue("Height", 0);
            _current.Thickness = element.GetDoubleValue("Thickness", 0);
            _current.Color = element.GetStringValue("Color");
            _current.Linked = element.GetBoolValue("Linked", false);
            // The date travels as an integer key; a missing Date element passes key 0 to
            // ConvertKeyToDate, and whatever date that maps to becomes the annotation's date.
            _current.Date = ConvertKeyToDate(element.GetIntValue("Date", 0));
            _current.LinkValueX = element.GetDoubleValue("LinkValueX", 0);
            _current.LinkValueY = element.GetDoubleValue("LinkValueY", 0);
            _current.LinkOriginalWidth = element.GetDoubleValue("LinkOriginalWidth", 0);
            _current.LinkOriginalHeight = element.GetDoubleValue("LinkOriginalHeight", 0);
            _current.LinkOriginalScaleX = element.GetDoubleValue("LinkOriginalScaleX", 0);
            _current.LinkOriginalScaleY = element.GetDoubleValue("LinkOriginalScaleY", 0);
            _current.ChartOriginalWidth = element.GetDoubleValue("ChartOriginalWidth", 0);
            _current.ChartOriginalHeight = element.GetDoubleValue("ChartOriginalHeight", 0);
            _current.LinkOriginalScaleOneX = element.GetDoubleValue("LinkOriginalScaleOneX", 0);
            _current.LinkOriginalScaleOneY = element.GetDoubleValue("LinkOriginalScaleOneY", 0);
            _current.LinkOriginalIntervalX = element.GetDoubleValue("LinkOriginalIntervalX", 0);
            _current.LinkOriginalIntervalY = element.GetDoubleValue("LinkOriginalIntervalY", 0);
        }

        /// <summary>
        /// Writes one element per TheData field, using the names DoReadXml looks up, so a saved
        /// annotation can be read back field by field.
        /// </summary>
        protected override void DoWriteXml(XmlWriter writer)
        {
            base.DoWriteXml(writer);

            // WRITE THE VALUES
            writer.WriteElementInt("Region", _current.Region);
            writer.WriteElementInt("Kind", _current.Kind);
            writer.WriteElementString("Text", _current.Text);
            writer.WriteElementString("PathData", _current.PathData);
            writer.WriteElementDouble("Left", _current.Left);
            writer.WriteElementDouble("Top", _current.Top);
            writer.WriteElementDouble("Width", _current.Width);
            writer.WriteElementDouble("Height", _current.Height);
            writer.WriteElementDouble("Thickness", _current.Thickness);
            writer.WriteElementString("Color", _current.Color);
            writer.WriteElementBool("Linked", _current.Linked);
            // Date is turned into the same integer key form that DoReadXml converts back with
            // ConvertKeyToDate.
            writer.WriteElementInt("Date", ConvertDateToKey(_current.Date));
            writer.WriteElementDouble("LinkValueX", _current.LinkValueX);
            writer.WriteElementDouble("LinkValueY", _current.LinkValueY);
            writer.WriteElementDouble("LinkOriginalWidth", _current.LinkOriginalWidth);
            writer.WriteElementDouble("LinkOriginalHeight", _current.LinkOriginalHeight);
            writer.WriteElementDouble("LinkOriginalScaleX", _current.LinkOriginalScaleX);
            writer.WriteElementDouble("LinkOriginalScaleOneX", _current.LinkOriginalScaleOneX);
            writer.WriteElementDouble("LinkOriginalScaleY", _current.LinkOriginalScaleY);
            writer.WriteElementDouble("LinkOriginalScaleOneY", _current.LinkOriginalScaleOneY);
            writer.WriteElementDouble("ChartOriginalWidth", _current.ChartOriginalWidth);
            writer.WriteElementDouble("ChartOriginalHeight", _current.ChartOriginalHeight);
            writer.WriteElementDouble("LinkOriginalIntervalX", _current.LinkOriginalIntervalX);
            writer.WriteElementDouble("LinkOriginalIntervalY", _current.LinkOriginalIntervalY);
        }

        /// <summary>
        /// When source is not an Annotation, the cast yields null and only the base Entity data is
        /// copied; otherwise all of source's values replace this one's, with strings shared by
        /// reference.
        /// </summary>
        protected override void DoCopy(Entity source)
        {
            base.DoCopy(source);

            var other = source as Annotation;
            if (other != null)
            {
                _current = other._current;
            }
        }

        /// <summary>
        /// Calling this twice overwrites the earlier snapshot, so only the most recent state can be
        /// restored.
        /// </summary>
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
        /// Precondition: a backup must exist, because reading .Value on a null _backup throws
        /// InvalidOperationException. The snapshot is cleared after restoring, so a second restore
        /// without a new backup throws as well.
        /// </summary>
        protected override void DoRestoreInstanceData()
        {
            base.DoRestoreInstanceData();
            _current = _backup.Value;
            _backup = null;
        }

        /// <summary>
        /// Adds no checks of its own; any range rules for these values come only from the base
        /// Validate.
        /// </summary>
        protected override void Validate()
        {
            base.Validate();
        }

        /// <summary>
        /// Each setter stores straight into _current without a range or null check, so a change
        /// made after a backup is undone by a restore.
        /// </summary>
        public int Region { get { return _current.Region; } set { _current.Region = value; } }
        public int Kind { get { return _current.Kind; } set { _current.Kind = value; } }
        public string PathData { get { return _current.PathData; } set { _current.PathData = value; } }
        public string Text { get { return _current.Text; } set { _current.Text = value; } }
        public double Left { get { return _current.Left; } set { _current.Left = value; } }
        public double Top { get { return _current.Top; } set { _current.Top = value; } }
        public double Width { get { return _current.Width; } set { _current.Width = value; } }
        public double Height { get { return _current.Height; } set { _current.Height = value; } }
        public double Thickness { get { return _current.Thickness; } set { _current.Thickness = value; } }
        public string Color { get { return _current.Color; } set { _current.Color = value; } }
        public bool Linked { get { return _current.Linked; } set { _current.Linked = value; } }
        public DateTime Date { get { return _current.Date; } set { _current.Date = value; } }

        /// <summary>
        /// The link and chart values from here down are only stored and saved; nothing in this
        /// class derives one from another.
        /// </summary>
        public double LinkValueX { get { return _current.LinkValueX; } set { _current.LinkValueX = value; } }
        public double LinkValueY { get { return _current.LinkValueY; } set { _current.LinkValueY = value; } }

        public double LinkOriginalWidth { get { return _current.LinkOriginalWidth; } set { _current.LinkOriginalWidth = value; } }
        public double LinkOriginalHeight { get { return _current.LinkOriginalHeight; } set { _current.LinkOriginalHeight = value; } }

        public double LinkOriginalScaleX { get { return _current.LinkOriginalScaleX; } set { _current.LinkOriginalScaleX = value; } }
        public double LinkOriginalScaleOneX { get { return _current.LinkOriginalScaleOneX; } set { _current.LinkOriginalScaleOneX = value; } }

        public double LinkOriginalScaleOneY { get { return _current.LinkOriginalScaleOneY; } set { _current.LinkOriginalScaleOneY = value; } }
        public double LinkOriginalScaleY { get { return _current.LinkOriginalScaleY; } set { _current.LinkOriginalScaleY = value; } }

        public double ChartOriginalWidth { get { return _current.ChartOriginalWidth; } set { _current.ChartOriginalWidth = value; } }
        public double ChartOriginalHeight { get { return _current.ChartOriginalHeight; } set { _current.ChartOriginalHeight = value; } }

        public double LinkOriginalIntervalX { get { return _current.LinkOriginalIntervalX; } set { _current.LinkOriginalIntervalX = value; } }
        public double LinkOriginalIntervalY { get { return _current.LinkOriginalIntervalY; } set { _current.LinkOriginalIntervalY = value; } }
    }
}
