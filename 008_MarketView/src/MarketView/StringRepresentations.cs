using System;

namespace MarketView
{
    /************************************************************************/
    /// <summary>
    /// Name and reference id of an entity.
    /// </summary>
    internal struct ItemReference
    {
        public string Name { get; set; }
        public Guid RefId { get; set; }
    }

    /************************************************************************/
    /// <summary>
    /// Pairs an ItemReference with an index.
    /// </summary>
    internal sealed class DescriptorEntry
    {
        public int Index { get; set; }
        /// <summary>
        /// ItemReference is a struct, so Descriptor returns a copy; assign a whole new value to
        /// change it.
        /// </summary>
        public ItemReference Descriptor { get; set; }
    }
}
