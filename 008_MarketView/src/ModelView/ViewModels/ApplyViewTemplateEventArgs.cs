using System;
using System.Collections.Generic;
using ModelView.Models;

namespace ModelView.ViewModels
{
    #region ApplyViewTemplateEventArgs Class

    /// <summary>
    /// Carries the indicator items and the target view id for the template being applied.
    /// </summary>
    internal sealed class ApplyViewTemplateEventArgs : EventArgs
    {
        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        internal ApplyViewTemplateEventArgs(List<ViewIndicatorItem> items, long viewId)
        {
            // The list is kept as given; changes the sender makes to it afterwards are visible to
            // handlers.
            this.Items = items;
            this.ViewId = viewId;
        }
        #endregion //Constructor

        #region Properties
        /// <summary>
        /// Gets the ViewIndicatorItem list associated with the apply view template event
        /// </summary>
        public List<ViewIndicatorItem> Items { get; private set; }

        /// <summary>
        /// Gets Id of view template associated with the apply view template event
        /// </summary>
        public long ViewId { get; private set; }
        #endregion //Properties
    }
    #endregion //ApplyViewTemplateEventArgs Class
}
