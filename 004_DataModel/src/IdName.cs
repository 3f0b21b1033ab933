namespace DataModel
{
    /// <summary>
    /// Represents the id, parent id and display name of a market (or category)
    /// </summary>
    public struct IdName
    {
        /// <summary>
        /// The ": this()" is required before the auto-properties of a struct can be assigned in its
        /// constructor.
        /// </summary>
        public IdName(long parentId, long id, string name) : this()
        {
            this.ParentId = parentId;
            this.Id = id;
            this.Name = name;
        }

        /// <summary>
        /// Gets the id of the parent of this market (or category).
        /// </summary>
        public long ParentId { get; private set; }

        /// <summary>
        /// Gets the unique database id of this market (or category).
        /// </summary>
        public long Id { get; private set; }

        /// <summary>
        /// Gets the display name of this market (or category).
        /// </summary>
        public string Name { get; private set; }
    }
}
