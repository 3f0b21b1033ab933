using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;

namespace MarketView
{
    /// <summary>
    /// Keeps the content views whose content is freed while they are hidden, so that a view that
    /// is shown again rebuilds it, and the views that currently take live updates.
    /// </summary>
    internal sealed class ChartRegistry
    {
        public static ChartRegistry Instance { get; } = new ChartRegistry();

        private readonly List<IContentView2> deleteQueue = new List<IContentView2>();
        private readonly HashSet<object> updatedObjects = new HashSet<object>();
        private bool deletePending;

        public void RegisterSuspendableUpdatesObject(object target) => updatedObjects.Add(target);

        public void UnregisterSuspendableUpdatesObject(object target) => updatedObjects.Remove(target);

        /// <summary>
        /// Frees the view's content once the application is idle; a view that is shown again
        /// before that is taken off the queue by DeleteContentForReuse.
        /// </summary>
        public void QueueDeleteContentForReuse(IContentView2 view)
        {
            if (!deleteQueue.Contains(view))
                deleteQueue.Add(view);

            if (deletePending)
                return;

            deletePending = true;
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(DeleteQueuedContent), DispatcherPriority.ApplicationIdle);
        }

        /// <summary>
        /// Takes the view off the queue, so the content it is about to show is kept.
        /// </summary>
        public void DeleteContentForReuse(IContentView2 view) => deleteQueue.Remove(view);

        public void RemoveGridView(IContentView2 view) => Unregister(view);

        public void Unregister(IContentView2 view)
        {
            deleteQueue.Remove(view);
            updatedObjects.Remove(view);
        }

        /// <summary>
        /// Drops every registration of the object.
        /// </summary>
        public void UnRegisterAll(object target)
        {
            deleteQueue.RemoveAll(view => ReferenceEquals(view, target));
            updatedObjects.Remove(target);
        }

        /// <summary>
        /// A view that refuses (still loading) stays queued and is tried again when the next view
        /// is queued.
        /// </summary>
        private void DeleteQueuedContent()
        {
            deletePending = false;
            foreach (var view in deleteQueue.ToList())
            {
                if (view.DeleteContent())
                    deleteQueue.Remove(view);
            }
        }
    }
}
