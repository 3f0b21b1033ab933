/*
 * Provides an empty observable view-model base and a tracker that counts nested busy operations.
 * Only the idle-to-busy and busy-to-idle transitions call the virtual hooks and raise
 * notifications for two property names.
 */
using ModelView.Models;


namespace MarketView
{
	internal class ObservableViewModel : ObservableModelBase
	{
		public ObservableViewModel()
		{
		}
	}


	internal class BusyTracker : ObservableViewModel
	{
		private int nestedBusyCount;

		public BusyTracker()
		{
		}

		/// <summary>
		///   Signals the start of some operation
		/// </summary>
		public bool BeginBusy()
		{
			var wasIdle = this.nestedBusyCount++ == 0;
			if( wasIdle )
			{
				OnBusyStarted();
				OnPropertyChangedEx( ResourceStrings.Lookup( 96634 ), ResourceStrings.Lookup( 131757 ) );
			}

			return wasIdle;
		}

		/// <summary>
		///   Signals that some operation has ended
		/// </summary>
		public bool EndBusy()
		{
			var becameIdle = --this.nestedBusyCount == 0;
			// Clamps at zero; for example, EndBusy at count 0 goes to -1, returns false and resets
			// to 0.
			if( this.nestedBusyCount < 0 ) this.nestedBusyCount = 0;

			if( becameIdle )
			{
				OnBusyEnded();

				OnPropertyChangedEx( ResourceStrings.Lookup( 96634 ), ResourceStrings.Lookup( 131757 ) );
			}

			return becameIdle;
		}


		protected virtual void OnBusyEnded()
		{
		}

		protected virtual void OnBusyStarted()
		{
		}

		public bool IsIdle => this.nestedBusyCount <= 0;


		public bool IsBusy => this.nestedBusyCount > 0;
	}
}
