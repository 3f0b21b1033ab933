using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace MarketView
{
  internal sealed class WeakEventHelpers
  {
    public WeakEventHelpers() : base()
    {
    }
    /// <summary>
    /// Raises every live handler with a null sender and EventArgs.Empty. Handlers run only after
    /// the scan of the list has finished, so a handler that adds or removes entries does not
    /// disturb the scan.
    /// </summary>
    internal static void InvokeSnapshot(System.Collections.Generic.List<System.WeakReference> handlers)
    {
      if (handlers != null)
      {
        // Sized to the list count before the scan. count is never more than that, because each
        // index adds at most one handler.
        System.EventHandler[] callees = new System.EventHandler[handlers.Count];
        int count = 0;
        // Walks backwards so that removing entry i leaves the unvisited lower indexes in place. As
        // a result, handlers run in reverse order of registration.
        for (int i = handlers.Count - 1; i >= 0; i -= 1)
        {
          System.EventHandler handler = handlers[i].Target as System.EventHandler;
          // An entry that yields no EventHandler is dropped from the shared list during the
          // snapshot. With 5 entries of which 2 yield null, 3 handlers run and the list shrinks to
          // 3.
          if (handler == null)
          {
            handlers.RemoveAt(i);
          }
          else
          {
            callees[count] = handler;
            count += 1;
          }
        }
        for (int j = 0; j < count; j++)
        {
          callees[j](null, System.EventArgs.Empty);
        }
      }
    }
    /// <summary>
    /// Walks the list with its enumerator and adds each live handler to
    /// CommandManager.RequerySuggested; entries that yield no handler are skipped without removing
    /// them. The list must not change while this runs, or the enumerator throws.
    /// </summary>
    internal static void InvokeAllHandlers(System.Collections.Generic.List<System.WeakReference> handlers)
    {
      if (handlers != null)
      {
        System.Collections.Generic.List<System.WeakReference>.Enumerator enumerator = handlers.GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            System.EventHandler handler = enumerator.Current.Target as System.EventHandler;
            if (handler != null)
            {
              CommandManager.RequerySuggested += handler;
            }
          }
        }
        finally
        {
          // The enumerator is disposed even if a handler throws.
          enumerator.Dispose();
        }
      }
    }
    /// <summary>
    /// Same walk as InvokeAllHandlers, but each live handler is taken off CommandManager.RequerySuggested
    /// instead of added to it. The same rule applies that the list must not change during the walk.
    /// </summary>
    internal static void NotifyAllHandlers(System.Collections.Generic.List<System.WeakReference> handlers)
    {
      if (handlers != null)
      {
        System.Collections.Generic.List<System.WeakReference>.Enumerator enumerator = handlers.GetEnumerator();
        try
        {
          while (enumerator.MoveNext())
          {
            System.EventHandler handler = enumerator.Current.Target as System.EventHandler;
            if (handler != null)
            {
              CommandManager.RequerySuggested -= handler;
            }
          }
        }
        finally
        {
          enumerator.Dispose();
        }
      }
    }
    /// <summary>
    /// A size of -1 gives a new list the default capacity when the list does not exist yet.
    /// </summary>
    internal static void AddHandler(ref System.Collections.Generic.List<System.WeakReference> handlers, System.EventHandler handler)
    {
      AddHandler(ref handlers, handler, -1);
    }
    /// <summary>
    /// handlers is passed by ref so that a list created here is stored back into the caller's
    /// field. The handler is wrapped before it is added, and duplicates are not checked, so adding
    /// one handler twice stores two entries.
    /// </summary>
    internal static void AddHandler(ref System.Collections.Generic.List<System.WeakReference> handlers, System.EventHandler handler, int defaultListSize)
    {
      if (handlers == null)
      {
        // Only a positive defaultListSize sets the new list's capacity. A size of zero or less
        // gives the default capacity.
        handlers = defaultListSize > 0 ? new List<WeakReference>(defaultListSize) : new List<WeakReference>();
      }
      handlers.Add(new WeakReference(handler));
    }
    /// <summary>
    /// Removes every entry matching handler, not only the first one. It also removes any entry that
    /// no longer yields an EventHandler. A null list is left as it is.
    /// </summary>
    internal static void RemoveHandler(System.Collections.Generic.List<System.WeakReference> handlers, System.EventHandler handler)
    {
      if (handlers != null)
      {
        // Walks backwards so that removals do not shift entries that have not been checked yet.
        for (int i = handlers.Count - 1; i >= 0; i -= 1)
        {
          System.EventHandler existingHandler = handlers[i].Target as System.EventHandler;
          if (existingHandler != null)
          {
            // A live entry that does not match is kept. Only matches fall through to the removal
            // below.
            if (existingHandler != handler)
            {
              continue;
            }
          }
          handlers.RemoveAt(i);
        }
      }
    }
  }
}
