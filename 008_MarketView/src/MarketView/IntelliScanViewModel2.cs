/*
 * A grid view model of IntelliScan kind that holds its own copy of a symbol list and exposes a
 * process-wide feature flag. The flag is read from ValeHolder once, logged, and cached in a static
 * field. The handler subscribed in the static constructor clears that cache, so the next read
 * queries it again.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Utility.Logging;

namespace MarketView
{
  internal sealed class IntelliScanViewModel2 : GridViewModel2, IColumnLocator
  {
    List<ModelView.Models.ViewSymbol> viewSymbols;
    public List<ModelView.Models.ViewSymbol> Symbols
    { get { return viewSymbols; } }

    public IntelliScanViewModel2(
      DataModel.IntelliScanGrid _grid,
      List<ModelView.Models.ViewSymbol> _viewSymbols = null
    )
      : base(_grid, ModelView.ViewModels.ViewKind.IntelliScan)
    {
      // Copies the caller's list so later changes to it don't reach this model; null gives an
      // empty list.
      viewSymbols = _viewSymbols != null ? new List<ModelView.Models.ViewSymbol>(_viewSymbols) : new List<ModelView.Models.ViewSymbol>();
    }

    static IntelliScanViewModel2()
    {
      SharedHolder022.Subscribe( new EventHandler( ( sender, e ) => isFeatureEnabled = null ) );
    }

    static bool? isFeatureEnabled;
    internal static bool IsFeatureEnabled
    {
      get
      {
        if( ModelView.ViewModels.VMBase.IsDesignMode ) return false;
        // cached until the reset handler clears it
        if( isFeatureEnabled == null )
        {
          isFeatureEnabled = ValeHolder.IsEnabled( ResourceStrings.Lookup( 131622 ) );
          Log.Write( string.Format( ResourceStrings.Lookup( 131661 ), isFeatureEnabled ) );
        }
        return isFeatureEnabled.Value;
      }
    }
  }
}
