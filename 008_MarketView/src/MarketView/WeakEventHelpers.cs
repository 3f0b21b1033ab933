using System;
using System.Collections.Generic;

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
        System.EventHandler[] callees = new System.EventHandler[ListCounter.Call(handlers)];
        int count = 0;
        // Walks backwards so that removing entry i leaves the unvisited lower indexes in place. As
        // a result, handlers run in reverse order of registration.
        for (int i = ListCounter.Call(handlers) - 1; i >= 0; i -= 1)
        {
          System.EventHandler handler = SharedHolder0722.Call(ListItemAccessor.Call(handlers, i)) as System.EventHandler;
          // An entry that yields no EventHandler is dropped from the shared list during the
          // snapshot. With 5 entries of which 2 yield null, 3 handlers run and the list shrinks to
          // 3.
          if (handler == null)
          {
            ListItemRemover.Call(handlers, i);
          }
          else
          {
            callees[count] = handler;
            count += 1;
          }
        }
        for (int j = 0; j < count; j++)
        {
          EventRaiser.Call(callees[j], null, System.EventArgs.Empty);
        }
      }
    }
    /// <summary>
    /// Walks the list with its enumerator and skips entries that yield no handler without removing
    /// them. The list must not change while this runs, or the enumerator throws.
    /// </summary>
    internal static void InvokeAllHandlers(System.Collections.Generic.List<System.WeakReference> handlers)
    {
      if (handlers != null)
      {
        System.Collections.Generic.List<System.WeakReference>.Enumerator enumerator = InstanceHolder055.Call(handlers);
        try
        {
          while (InstanceHolder102.Invoke(ref enumerator))
          {
            System.EventHandler handler = SharedHolder0722.Call(NumberFormat.Invoke(ref enumerator)) as System.EventHandler;
            if (handler != null)
            {
              ExportFormat2.Invoke(handler);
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
    /// Same walk as InvokeAllHandlers, but each live handler goes through HandlerRelay instead of
    /// ExportFormat2. The same rule applies that the list must not change during the walk.
    /// </summary>
    internal static void NotifyAllHandlers(System.Collections.Generic.List<System.WeakReference> handlers)
    {
      if (handlers != null)
      {
        System.Collections.Generic.List<System.WeakReference>.Enumerator enumerator = InstanceHolder055.Call(handlers);
        try
        {
          while (InstanceHolder102.Invoke(ref enumerator))
          {
            System.EventHandler handler = SharedHolder0722.Call(NumberFormat.Invoke(ref enumerator)) as System.EventHandler;
            if (handler != null)
            {
              HandlerRelay.Invoke(handler);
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
    /// A size of -1 selects the default list factory when the list does not exist yet.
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
        // Only a positive defaultListSize reaches SingletonHolder452. A size of zero or less falls
        // back to EmptyListFactory.
        handlers = defaultListSize > 0 ? SingletonHolder452.Invoke(defaultListSize) : EmptyListFactory.Invoke();
      }
      SharedHolder66.Call(handlers, StatusNotifier.Invoke(handler));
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
        for (int i = ListCounter.Call(handlers) - 1; i >= 0; i -= 1)
        {
          System.EventHandler existingHandler = SharedHolder0722.Call(ListItemAccessor.Call(handlers, i)) as System.EventHandler;
          if (existingHandler != null)
          {
            // A live entry that does not match is kept. Only matches fall through to the removal
            // below.
            if (!DelegateMatcher.Invoke(existingHandler, handler))
            {
              continue;
            }
          }
          ListItemRemover.Call(handlers, i);
        }
      }
    }
  }
}
