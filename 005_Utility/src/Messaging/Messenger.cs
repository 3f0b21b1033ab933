/*
 * Routes messages to handlers by message type. Register stores each handler under typeof(T),
 * keeping only a weak reference to its subscriber. Send looks up that list and calls the handlers
 * whose subscriber is still alive. Subscriptions of collected subscribers are pruned in
 * UnregisterAction and Unregister, and a message type whose list becomes empty is removed from the
 * bus.
 */
namespace Utility.Messaging
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Linq;

  public class Messenger
  {
    public static Messenger Default { get; } = new Messenger();

    private readonly MessageBus _messageBus = new MessageBus();

    /// <summary>
    /// Keys are the compile-time T, so a message sent as a derived type reaches only handlers
    /// registered for exactly that type, not those registered for its base.
    /// </summary>
    public void Send<T>(T message) where T : MessageBase
    {
      if ( !this._messageBus.ContainsKey( typeof( T ) ) )
      {
        return;
      }

      try
      {
        // The snapshot lets handlers register or unregister during dispatch without altering the
        // list being enumerated.
        var handlers = this._messageBus[typeof( T )]
          .Where( x => x.IsAlive )
          .Select( x => x.Handler )
          .OfType<Action<T>>()
          .ToList();

        foreach ( var handler in handlers )
        {
          this.Handle( handler, message );
        }
      }
      catch ( Exception e )
      {
        Logging.Log.Error( e, "Error processing message" );
      }
    }

    /// <summary>
    /// Catches exceptions per handler, so one failing handler does not stop the rest.
    /// </summary>
    private void Handle<T>( Action<T> handler, T message ) where T : MessageBase
    {
      try
      {
        handler( message );
      }
      catch ( Exception exception )
      {
        Logging.Log.Error(
          $"Cannot handle {typeof( T )} in handler {handler.Target}.{handler.Method}: {exception.GetBaseException().Message}" );
      }
    }

    public void Register<T>( object subscriber, Action<T> action ) where T : MessageBase
    {
      // Removing an equal subscriber and action first makes repeated registration leave a single
      // entry. This step may also drop the type's key, which the next lines add back.
      this.UnregisterAction( subscriber, action );

      if ( !this._messageBus.ContainsKey( typeof( T ) ) )
      {
        this._messageBus.Add( typeof( T ), new List<MessageSubscriber>() );
      }

      var subscribers = this._messageBus[typeof( T )];
      var messageSubscriber = new MessageSubscriber( subscriber, action );

      subscribers.Add( messageSubscriber );

      this.PrintOut( $"Subscribing to message {typeof( T )} in {subscriber}" );
    }

    /// <summary>
    /// Removes every subscription of subscriber across all message types, then drops the types left
    /// with none.
    /// </summary>
    public void Unregister( object subscriber )
    {
      foreach ( var entry in this._messageBus.Values )
      {
        CleanupCollected( entry );

        var subscribers = entry
          .Where( x => x.IsAlive && x.Subscriber.Target == subscriber )
          .ToList();

        foreach ( var msgSubscriber in subscribers )
        {
          entry.Remove( msgSubscriber );
        }
      }

      var entries = this._messageBus.Where( x => x.Value.Count == 0 ).ToList();
      foreach ( var entry in entries )
      {
        this._messageBus.Remove( entry.Key );
      }

      this.PrintOut( $"Unsubscribing from all messages in {subscriber}" );
    }

    private void UnregisterAction<T>( object subscriber, Action<T> action ) where T : MessageBase
    {
      if ( !this._messageBus.ContainsKey( typeof( T ) ) )
      {
        return;
      }

      var subscribers = this._messageBus[typeof( T )];
      CleanupCollected( subscribers );

      var subscription = subscribers.FirstOrDefault( x =>
        x.IsAlive && x.Subscriber.Target == subscriber && Equals( x.Handler, action ) );

      if ( subscription != null )
      {
        subscribers.Remove( subscription );
      }

      if ( subscribers.Count == 0 )
      {
        this._messageBus.Remove( typeof( T ) );
      }
    }

    private static void CleanupCollected( List<MessageSubscriber> entry )
    {
      var subscribers = entry.Where( x => !x.IsAlive ).ToList();

      foreach ( var messageSubscriber in subscribers )
      {
        entry.Remove( messageSubscriber );
      }
    }

    /// <summary>
    /// Logs the live subscriptions for each message type, counted per subscriber runtime type.
    /// </summary>
    private void PrintOut( string header )
    {
      Logging.Log.Diagnostics( header );
      Logging.Log.Diagnostics( "======= Current subscriptions: =======" );

      foreach ( var entry in this._messageBus )
      {
        Logging.Log.Diagnostics( $" Message {entry.Key}:" );
        var subscribers = entry.Value
          .Where( x => x.IsAlive )
          .GroupBy( x => x.Subscriber.Target.GetType() )
          .ToList();

        foreach ( var subscriber in subscribers )
        {
          Logging.Log.Diagnostics(
            $" Subscriber {subscriber.Key}: {subscriber.Count()} subscriptions" );
        }
      }

      Logging.Log.Diagnostics( "================= end ================" );
    }

    /// <summary>
    /// Holds the subscriber weakly so that registration alone does not keep it alive; the handler
    /// delegate itself is held strongly.
    /// </summary>
    [DebuggerDisplay( "{Subscriber,nq} {Handler,nq}" )]
    private class MessageSubscriber
    {
      public MessageSubscriber( object subscriber, object handler )
      {
        this.Subscriber = new WeakReference( subscriber );
        this.Handler = handler;
      }

      public WeakReference Subscriber { get; }
      public object Handler { get; }

      public bool IsAlive => this.Subscriber.IsAlive;
    }

    #region MessageBus

    private class MessageBus : Dictionary<Type, List<MessageSubscriber>>
    {
    }

    #endregion
  }
}
