/*
 * Base class implementing INotifyPropertyChanged, with helpers that store a new field value and
 * raise PropertyChanged only when it actually changed. Every helper except
 * RaisePropertyChangedEvent ends in the virtual OnPropertyChangedArgs. That method raises the
 * event with this as sender and shows any handler exception in an error message box instead of
 * propagating it. RaisePropertyChangedEvent lets the caller pass its own sender and skips that
 * handling.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ModelView.Models
{
	public class ObservableModelBase : INotifyPropertyChanged
	{
		//the standard event implementation of INotifyPropertyChanged.
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Notify when property changed.
		/// </summary>
		[DebuggerStepThrough]
		protected void OnPropertyChanged( [CallerMemberName] String propertyName = "" )
		{
			OnPropertyChangedArgs( new PropertyChangedEventArgs( propertyName ) );
		}

		protected void OnPropertyChangedEx( params string[] propertyNames )
		{
			foreach( var item in propertyNames )
				OnPropertyChangedArgs( new PropertyChangedEventArgs( item ) );
		}

		protected void RaisePropertyChangedEvent( object sender, string propertyName )
		{
			var h = PropertyChanged;
			if( h == null ) return;
			h( sender, new PropertyChangedEventArgs( propertyName ) );
		}


		[DebuggerStepThrough]
		protected void OnPropertyChangedExpression<A>( Expression<Func<A>> pi )
		{
			// Expects a lambda whose body is a property access, such as () => Price, and takes the
			// property name from it.
			var mbr = pi.Body as MemberExpression;
			var prop = mbr.Member as PropertyInfo;
			OnPropertyChanged( prop.Name );
		}

		[DebuggerStepThrough]
		protected Boolean SetProperty<A>( ref A propField, A newVal, [CallerMemberName] String propertyName = "" )
		{
			// Uses the type's default equality, so assigning an equal value returns false and
			// raises nothing.
			if( EqualityComparer<A>.Default.Equals( propField, newVal ) ) return false;
			propField = newVal;
			OnPropertyChanged( propertyName );
			return true;
		}

		[DebuggerStepThrough]
		protected Boolean SetPropertyWithDependents<A>( ref A propField, A newVal, params string[] propertyNames )
		{
			if( EqualityComparer<A>.Default.Equals( propField, newVal ) ) return false;
			propField = newVal;
			// Only the listed names are raised; the caller's own property is notified only if it
			// is in the list.
			foreach( var p in propertyNames )
				OnPropertyChanged( p );
			return true;
		}

    protected bool SetDoubleProperty( ref double propField, double newVal, double sensitivity, [CallerMemberName] String propertyName = "" )
    {
      // For example, with sensitivity 0.01, going from 1.000 to 1.005 differs by 0.005 and is
      // ignored. Going from 1.000 to 1.02 passes on to SetProperty.
      if( Math.Abs( propField - newVal ) < sensitivity ) return false;
      return SetProperty( ref propField, newVal, propertyName );
    }

    protected virtual void OnPropertyChangedArgs(PropertyChangedEventArgs pca)
		{
			try
			{
				var h = PropertyChanged;
				if( h == null ) return;
				h( this, pca );
			}
			catch( Exception exc )
			{
				System.Windows.MessageBox.Show( exc.Message, MarketView.ResourceStrings.Lookup( 131692 ), System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error );
			}
		}

    public void Notify( params string[] propertyNames ) => OnPropertyChangedEx( propertyNames );


    /// <summary>
    /// False when there is no current Application, or when it is an instance of a class derived
    /// from Application.
    /// </summary>
    protected bool IsDesignTime => System.Windows.Application.Current?.GetType() == typeof( System.Windows.Application );
  }
}
