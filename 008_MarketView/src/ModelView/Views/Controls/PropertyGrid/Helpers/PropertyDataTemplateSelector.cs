/*
 * Chooses the editor template for a property-grid row. The row's descriptors come from its
 * TypeConverter when that supports properties, otherwise from ICustomTypeDescriptor, otherwise
 * from reflection on its runtime type. One of those descriptors, keyed by
 * PropertyGridEditorFactory.Type, yields a Type that is looked up in a table of the settable
 * templates below.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MarketView;

namespace ModelView.Views.Controls.PropertyGrid.Helpers
{
    public class PropertyDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultDataTemplate { get; set; }
        public DataTemplate ColorDataTemplate { get; set; }
        public DataTemplate NumberDataTemplate { get; set; }
        public DataTemplate BooleanDataTemplate { get; set; }
        public DataTemplate EnumDataTemplate { get; set; }
        public DataTemplate LineSizeDataTemplate { get; set; }
        public DataTemplate LineTypeDataTemplate { get; set; }
        /// <summary>
        /// Selected for every row whose type is double, not only for opacity values.
        /// </summary>
        public DataTemplate OpacityDataTemplate { get; set; }
        public DataTemplate DateTimeDataTemplate { get; set; }
        public DataTemplate OptionsDataTemplate { get; set; }
        public DataTemplate CandlestickOptionsDataTemplate { get; set; }
        public DataTemplate CrossTrendDataTemplate { get; set; }
        public DataTemplate RVTimeOscPeriodsDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            TypeConverter converter = TypeDescriptor.GetConverter(item);

            PropertyDescriptorCollection properties;
            // A converter that supports properties takes precedence, so a row type with such a
            // converter never reaches the ICustomTypeDescriptor branch.
            if (converter != null && converter.GetPropertiesSupported())
                properties = converter.GetProperties(item);
            else
            {
                var customTypeDescriptor = item as ICustomTypeDescriptor;
                if (customTypeDescriptor == null)
                    properties = TypeDescriptor.GetProperties(item.GetType());
                else
                    properties = customTypeDescriptor.GetProperties();
            }

            // The table is rebuilt on each call, so it always uses the template properties'
            // current values.
            var selector = new Dictionary<Type, DataTemplate>
            {
                { typeof(bool), BooleanDataTemplate },
                { typeof(Models.LineSize), LineSizeDataTemplate },
                { typeof(Models.LineType), LineTypeDataTemplate },
                { typeof(System.Windows.Media.Color), ColorDataTemplate },
                { typeof(double), OpacityDataTemplate },
                { typeof(DateTime), DateTimeDataTemplate },
                { typeof(CandlestickOptions), CandlestickOptionsDataTemplate },
                { typeof(Options), OptionsDataTemplate },
                { typeof(IndicatorViewModel), CrossTrendDataTemplate },
                { typeof(IndicatorPeriodAdapter), RVTimeOscPeriodsDataTemplate },
            };
            // The item must expose a descriptor with this key whose value is a Type. For example,
            // a row carrying typeof(DateTime) gets DateTimeDataTemplate. An enum type missing from
            // the table gets EnumDataTemplate, and any other unmapped type gets
            // DefaultDataTemplate.
            var type = (Type)properties[PropertyGridEditorFactory.Type].GetValue(item);
            return selector.ContainsKey(type)
                ? selector[type]
                : type.IsEnum ? EnumDataTemplate : DefaultDataTemplate;
        }
    }
}
