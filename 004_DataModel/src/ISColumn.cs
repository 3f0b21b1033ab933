namespace DataModel
{
    using Shared;

    /// <summary>
    /// Implements Column represented as a data class with it's own logic
    /// </summary>
    public class ISColumn : Column
    {
        public ISColumn()
        {
        }

        /// <summary>
        /// Copies all state from c through Copy, so later changes to c do not affect this column.
        /// </summary>
        public ISColumn(Column c)
        {
            Copy(c);
        }
    }
}
