/*
 * StrategyOption is a bindable list item for an options strategy. It pairs an OptionsStrategy
 * value with a readable label, an unavailable flag and an integer score. Property setters go
 * through the ObservableViewModel base so bound views can react to each change.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Shared.TODataService;
using Utility.Helpers;

namespace MarketView {
    internal sealed class StrategyOption : ObservableViewModel {
        /// <summary>
        /// Labels follow the order that EnumUtils.GetValues yields the enum values. Any value
        /// without its own case maps to "Unknown", so several values could share that label.
        /// </summary>
        public static string[] GetStrategyNames() => EnumUtils.GetValues<OptionsStrategy>()
            .Select( GetStrategyDisplayName )
            .ToArray();

        public static string GetStrategyDisplayName( OptionsStrategy strategy ) => strategy switch {
            OptionsStrategy.AllCallsExit => "All Calls Exit :: Exit pos w/ all call strikes",
            OptionsStrategy.IronBfly => "Iron Butterfly",
            OptionsStrategy.IronCondor => "Iron Condor",
            OptionsStrategy.MyNakedStrangle => "My Naked Strangle",
            OptionsStrategy.NakedCall => "Naked Call",
            OptionsStrategy.NakedPut => "Naked Put",
            OptionsStrategy.Straddle => "Straddle",
            OptionsStrategy.Strangle => "Strangle",
            OptionsStrategy.CoveredCall => "Covered Call",
            OptionsStrategy.CoveredCallExit => "Covered Call Exit",
            _ => "Unknown"
        };

        private OptionsStrategy _strategy;
        public OptionsStrategy Strategy {
            get => _strategy;
            // StrategyName has no setter of its own and is computed from _strategy, so it is
            // passed here as a dependent of Strategy.
            set => SetPropertyWithDependents( ref _strategy, value, new[] { nameof(StrategyName) } );
        }
        public string StrategyName => GetStrategyDisplayName( _strategy );

        private bool _isUnavailable;
        public bool IsUnavailable {
            get => _isUnavailable;
            set => SetProperty( ref _isUnavailable, value, nameof(IsUnavailable) );
        }

        private int _score;
        public int Score {
            get => _score;
            set => SetProperty( ref _score, value, nameof(Score) );
        }
    }
}
