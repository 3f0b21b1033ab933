/*
 * Exposes two enum settings of a view indicator for editing in a property grid, each backed by an
 * indicator parameter found by a looked-up name. The constructor parses each parameter's stored
 * text into its enum, passing a fallback of Quarter or PMALong. When a parameter is absent, it
 * builds a new one that carries that fallback and hands both parameters to AddIndicatorParameter.
 * Each setter writes the enum's text back into its parameter, calls the owner's callback, marks
 * the host changed and raises a change notification.
 */
using DataModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Utility.Helpers;

using ModelView.Models;

namespace MarketView
{
    internal sealed class CorrelationCriteriaEditor : IndicatorViewModelBase
    {
        readonly Action<IndicatorViewModelBase> _propertyChanged;
        readonly IndicatorParameter correlationPeriodParameter;
        readonly IndicatorParameter bullBearParameter;
        ModelView.Models.IndicatorPropertiesModel.CorrelationsPeriod _correlationPeriod;
        ModelView.Models.IndicatorPropertiesModel.BullBearCriteria _bullBear;

        public CorrelationCriteriaEditor(ViewIndicator Indicator, Action<IndicatorViewModelBase> PropertyChanged)
        : base(Indicator)
        {
            _propertyChanged = PropertyChanged;

            string periodParameterName = ResourceStrings.Lookup(137951);
            correlationPeriodParameter = Indicator.Indicator.GetIndicatorParameters().FirstOrDefault(a => a.Name == periodParameterName);

            // When no parameter matched, the ?. chain yields null and ?? supplies Quarter;
            // otherwise ParseEnum receives Quarter as its fallback.
            _correlationPeriod = correlationPeriodParameter?.ParameterValue.ParseEnum(ModelView.Models.IndicatorPropertiesModel.CorrelationsPeriod.Quarter) ?? ModelView.Models.IndicatorPropertiesModel.CorrelationsPeriod.Quarter;

            if( correlationPeriodParameter == null)
            {
                IndicatorParameter ip = new IndicatorParameter();
                ip.IndicatorId = Indicator.IndicatorId;
                ip.Name = periodParameterName;
                // CorrelationPeriod still returns the fallback at this point, so a newly built
                // parameter stores "Quarter".
                ip.ParameterValue = CorrelationPeriod.ToString();
                correlationPeriodParameter = ip;
            }

            bullBearParameter = Indicator.Indicator.GetIndicatorParameters().FirstOrDefault(a => {
                if (a.Name == ResourceStrings.Lookup(138617))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            });

            // Same pattern as the period: a missing parameter gives PMALong through ??, and
            // PMALong is also ParseEnum's fallback.
            _bullBear = bullBearParameter?.ParameterValue.ParseEnum(ModelView.Models.IndicatorPropertiesModel.BullBearCriteria.PMALong) ?? ModelView.Models.IndicatorPropertiesModel.BullBearCriteria.PMALong;

            if (bullBearParameter == null)
            {
                IndicatorParameter ip = new IndicatorParameter();
                ip.IndicatorId = Indicator.IndicatorId;
                ip.Name = ResourceStrings.Lookup(138617);
                ip.ParameterValue = BullBearCriteria.ToString();
                bullBearParameter = ip;
            }

            // ToList forces AddIndicatorParameter to run on both parameters before Contains
            // inspects the results, so the second add is never skipped once the first returns
            // true.
            bool isUpdated = new List<IndicatorParameter>() { correlationPeriodParameter, bullBearParameter }.Select(Indicator.Indicator.AddIndicatorParameter).ToList().Contains(true);
        }

        [Category("Formula")]
        [DisplayName("Correlations Period")]
        public ModelView.Models.IndicatorPropertiesModel.CorrelationsPeriod CorrelationPeriod
        {
            get => _correlationPeriod;
            set
            {
                // Reassigning the current value, for example reselecting it in the grid, skips the
                // callback and the dirty flag.
                if (value == _correlationPeriod) { return; }

                _correlationPeriod = value;
                // Writes to the parameter object held since construction, whether it was found or
                // newly built.
                correlationPeriodParameter.ParameterValue = value.ToString();
                _propertyChanged(this);
                Host.IsChanged = true;
                // This raises the same looked-up property name that the BullBearCriteria setter
                // raises, not the name of this property.
                OnPropertyChanged( ResourceStrings.Lookup(138588) ); 
            }
        }

        [Category("Formula")]
        [DisplayName( "Bull/Bear Criteria" )]
        public ModelView.Models.IndicatorPropertiesModel.BullBearCriteria BullBearCriteria
        {
            get => _bullBear;
            set
            {
                if (value == _bullBear) { return; }

                _bullBear = value;
                // Keeps the parameter text in step with the enum, as the period setter does.
                bullBearParameter.ParameterValue = value.ToString();
                _propertyChanged(this);
                Host.IsChanged = true;
                OnPropertyChanged( ResourceStrings.Lookup(138588) );
            }
        }
    }
}
