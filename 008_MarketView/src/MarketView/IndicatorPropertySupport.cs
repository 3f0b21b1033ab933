/*
 * Property-grid view models for indicator nodes. Each descriptor wraps a ViewIndicator through the
 * base class and exposes chosen host values as categorized, attributed properties. Setters write
 * to Host only when the value actually changes, then set Host.IsChanged and raise a change
 * notification, so assigning the same value neither marks the node changed nor notifies. Each
 * class overrides FilterProperty to decide which descriptors reach the base filter.
 */
using System;
using System.ComponentModel;
using System.Linq;
using DataModel;
using ModelView.Models;

namespace MarketView
{
  sealed internal class ViewIndicatorDescriptor : IndicatorViewModelBase
  {
    public ViewIndicatorDescriptor(ViewIndicator viewNode) : base(viewNode)
    { }

    
    [DisplayName("Name")]
    [Category("Indicator")]
    [ReadOnly(true)]
    public String Name
    {
      get
      {
        return Host.Name;
      }
      // Comparing first means that reassigning the same name leaves IsChanged untouched. The
      // ReadOnly attribute keeps the grid from editing this property even though a setter exists.
      set
      {
        if (Host.Name != value)
        {
          Host.Name = value;
          Host.IsChanged = true;
          OnPropertyChanged("Name");
        }
      }
    }

    
    [DisplayName("Description")]
    [Category("Indicator")]
    public String Description
    {
      get
      {
        return Host.NodeDescription;
      }
      set
      {
        if (Host.Description != value)
        {
          Host.Description = value;
          Host.IsChanged = true;
          OnPropertyChanged("Description");
        }
      }
    }


    [DisplayName("Override Name")]
    [Category("Indicator")]
    public String Label
    {
      get
      {
        return Host.Label;
      }
      set
      {
        // A null or empty label falls back to the factory default indicator's name. If
        // GetFactoryDefault returns null, the label becomes null and still goes through the same
        // change check below.
        if (string.IsNullOrEmpty(value))
        {
          Indicator indicator = Host.GetFactoryDefault();
          value = indicator?.Name;
        }

        if (Host.Label != value)
        {
          Host.Label = value;
          Host.IsChanged = true;
          OnPropertyChanged("Label");
        }
      }
    }

    /// <summary>
    /// When the host's name matches either of two looked-up resource strings, every descriptor is
    /// dropped by returning null, whatever pd is. Otherwise the base class decides.
    /// </summary>
    override protected PropertyDescriptor FilterProperty(PropertyDescriptor pd)
    {
      if (Host.Name == ResourceStrings.Lookup(97005) || Host.Name == ResourceStrings.Lookup(96562))
        return null;

      return base.FilterProperty(pd);
    }

  }
}

namespace MarketView
{
  sealed internal class FormulaViewIndicatorDescriptor : IndicatorViewModelBase
  {
    /// <summary>
    /// Built once in the constructor and returned as-is by FormulaComponents.
    /// </summary>
    private readonly IndicatorViewModel _FormulaComponents;

    public FormulaViewIndicatorDescriptor(ViewIndicator viewNode) : base(viewNode)
    {
      // Builds the components view model over the same node with nine abbreviation and name pairs,
      // each read from resources.
      _FormulaComponents = new IndicatorViewModel(viewNode, new LicenseEntry[]
      {
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(122702), Name = ResourceStrings.Lookup(122719) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(122792), Name = ResourceStrings.Lookup(122815) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(122904), Name = ResourceStrings.Lookup(122923) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(122998), Name = ResourceStrings.Lookup(123013) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(123084), Name = ResourceStrings.Lookup(123109) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(123202), Name = ResourceStrings.Lookup(123223) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(123314), Name = ResourceStrings.Lookup(123331) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(123398), Name = ResourceStrings.Lookup(123417) },
        new LicenseEntry { Abbreviation = ResourceStrings.Lookup(123488), Name = ResourceStrings.Lookup(123503) }
      });
    }
      
    [Category("Formula")]
    [DisplayName("Components")]
    public IndicatorViewModel FormulaComponents => _FormulaComponents;

    /// <summary>
    /// Only the descriptor whose Name equals one looked-up resource string goes on to the base
    /// filter. Every other property returns null, so at most that one survives.
    /// </summary>
    override protected PropertyDescriptor FilterProperty(PropertyDescriptor pd)
    {
      if (pd.Name != ResourceStrings.Lookup(122667))
        return null;

      return base.FilterProperty(pd);
    }
    
  }
}
