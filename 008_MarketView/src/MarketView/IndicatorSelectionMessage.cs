/*
 * A message derived from the Utility messaging base that carries an indicator id together with a
 * sync channel, a base abbreviation, a copy id and a target axis and region. The constructor fills
 * every field, and each property stays writable afterwards.
 */
using System;

using Shared;

namespace MarketView
{
    internal sealed class IndicatorSelectionMessage : Utility.Messaging.MessageBase
    {
        private string syncChannel;
        private Int64 indicatorId;
        private Shared.AxisType targetAxis;
        private Shared.Region targetRegion;
        private string baseAbbreviation;
        private string copyId;

        /// <summary>
        /// The parameter order differs from the property order: the abbreviation and copy id come
        /// third and fourth, ahead of the axis and region. No value is checked, so null strings are
        /// stored as given.
        /// </summary>
        public IndicatorSelectionMessage(string syncChannel, Int64 indicatorId, string baseAbbreviation, string copyId, Shared.AxisType targetAxis, Shared.Region targetRegion)
        {
            SyncChannel = syncChannel;
            IndicatorId = indicatorId;
            TargetAxis = targetAxis;
            TargetRegion = targetRegion;
            BaseAbbreviation = baseAbbreviation;
            CopyId = copyId;
        }

        public string SyncChannel
        {
            get { return syncChannel; }
            set { syncChannel = value; }
        }

        public Int64 IndicatorId
        {
            get { return indicatorId; }
            set { indicatorId = value; }
        }

        public Shared.AxisType TargetAxis
        {
            get { return targetAxis; }
            set { targetAxis = value; }
        }

        public Shared.Region TargetRegion
        {
            get { return targetRegion; }
            set { targetRegion = value; }
        }

        public string BaseAbbreviation
        {
            get { return baseAbbreviation; }
            set { baseAbbreviation = value; }
        }

        public string CopyId
        {
            get { return copyId; }
            set { copyId = value; }
        }
    }
}
