/*
 * Exposes three formula settings of a correlation indicator for property-grid editing and keeps
 * each one in step with a named string parameter of the owning indicator. The constructor looks up
 * the "BullBearThreshold", "CorrelationPeriod" and "FilterPeriodThreshold" parameters and parses
 * each with a fallback of 70, Aggregate or 4. It creates any missing parameter from that fallback
 * and hands all three to SetIndicatorParameters. Each property setter then updates its field and
 * its parameter text, calls the onParameterChanged callback, marks the host as changed and raises
 * a property-change notification.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using DataModel;
using ModelView.Models;
using Shared.TODataService;
using Utility.Helpers;

namespace MarketView
{
    internal sealed class CorrelationIndicatorItem : IndicatorViewModelBase
    {
        /// <summary>
        /// Supplied by the creator and invoked with this item after every effective setting change;
        /// it is not null-checked, so a null callback would throw on the first change.
        /// </summary>
        private readonly Action<IndicatorViewModelBase> onParameterChanged;
        private readonly IndicatorParameter bullBearIndicatorParameter;
        private readonly IndicatorParameter correlationPeriodIndicatorParameter;
        private readonly IndicatorParameter aiCoreIndicatorParameter;
        private CorrelationPeriod correlationPeriodParsed;
        private int bullBearThreshold;
        private int aiCoreThreshold;

        public CorrelationIndicatorItem(ViewIndicator ownerParam, Action<IndicatorViewModelBase> onParameterChanged)
            : base(ownerParam)
        {
            this.onParameterChanged = onParameterChanged;

            // Only the first parameter with a matching name is used. An existing parameter with
            // text that does not parse, such as "abc", keeps that text while the field holds 70.
            bullBearIndicatorParameter = ownerParam.Indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name == "BullBearThreshold");
            bullBearThreshold = ParseInt(bullBearIndicatorParameter?.ParameterValue, 70, NumberStyles.Integer);
            if (bullBearIndicatorParameter == null)
                bullBearIndicatorParameter = new IndicatorParameter { IndicatorId = ownerParam.IndicatorId, Name = "BullBearThreshold", ParameterValue = bullBearThreshold.ToString() };

            correlationPeriodIndicatorParameter = ownerParam.Indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name == "CorrelationPeriod");
            // CorrelationPeriod.Aggregate is passed as the fallback for a missing or unreadable
            // stored value.
            correlationPeriodParsed = Utility.Helpers.EnumUtils.ParseEnum(correlationPeriodIndicatorParameter?.ParameterValue, CorrelationPeriod.Aggregate);
            if (correlationPeriodIndicatorParameter == null)
                correlationPeriodIndicatorParameter = new IndicatorParameter { IndicatorId = ownerParam.IndicatorId, Name = "CorrelationPeriod", ParameterValue = correlationPeriodParsed.ToString() };

            aiCoreIndicatorParameter = ownerParam.Indicator.GetIndicatorParameters().FirstOrDefault(p => p.Name == "FilterPeriodThreshold");
            aiCoreThreshold = ParseInt(aiCoreIndicatorParameter?.ParameterValue, 4, NumberStyles.Integer);
            if (aiCoreIndicatorParameter == null)
                aiCoreIndicatorParameter = new IndicatorParameter { IndicatorId = ownerParam.IndicatorId, Name = "FilterPeriodThreshold", ParameterValue = aiCoreThreshold.ToString() };

            // All three parameter objects are passed here, whether they were found or newly
            // created, so a name that was missing now gets a parameter holding its fallback value.
            ownerParam.Indicator.SetIndicatorParameters(new List<IndicatorParameter> { bullBearIndicatorParameter, correlationPeriodIndicatorParameter, aiCoreIndicatorParameter });
        }

        [Category("Formula")]
        [DisplayName("Correlation Period")]
        public CorrelationPeriod CorrelationPeriod
        {
            get { return correlationPeriodParsed; }
            set
            {
                // Assigning the current value returns early, so no callback, dirty flag or
                // notification fires for a no-op edit.
                if (value == correlationPeriodParsed)
                    return;

                correlationPeriodParsed = value;
                if (correlationPeriodIndicatorParameter != null)
                    correlationPeriodIndicatorParameter.ParameterValue = value.ToString();

                // The callback runs after the field and parameter text are updated, so it sees the
                // new value.
                onParameterChanged(this);
                Host.IsChanged = true;
                OnPropertyChanged("CorrelationPeriod");
            }
        }

        [Category("Formula")]
        [DisplayName("Bull/Bear Threshold")]
        public int BullBearThreshold
        {
            get { return bullBearThreshold; }
            set
            {
                if (value == bullBearThreshold)
                    return;

                bullBearThreshold = value;
                if (bullBearIndicatorParameter != null)
                    bullBearIndicatorParameter.ParameterValue = value.ToString();

                onParameterChanged(this);
                Host.IsChanged = true;
                OnPropertyChanged("BullBearThreshold");
            }
        }

        [Category("Formula")]
        [DisplayName("AI Core Threshold")]
        public int AICoreThreshold
        {
            get { return aiCoreThreshold; }
            set
            {
                // Same pattern as the other thresholds, backed by the "FilterPeriodThreshold"
                // parameter.
                if (value == aiCoreThreshold)
                    return;

                aiCoreThreshold = value;
                if (aiCoreIndicatorParameter != null)
                    aiCoreIndicatorParameter.ParameterValue = value.ToString();

                onParameterChanged(this);
                Host.IsChanged = true;
                OnPropertyChanged("FilterPeriodThreshold");
            }
        }

        /// <summary>
        /// Uses the current culture and the given styles. Null, empty or out-of-range text, such as
        /// "99999999999", returns defaultValue instead of throwing.
        /// </summary>
        private static int ParseInt(string text, int defaultValue, NumberStyles styles)
        {
            int result;
            return int.TryParse(text, styles, CultureInfo.CurrentCulture, out result) ? result : defaultValue;
        }
    }
}
