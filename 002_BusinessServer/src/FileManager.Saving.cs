namespace BusinessServer
{
    using DataModel;
    using Shared;

    public abstract partial class FileManager<S, T>
    {
        /// <summary>
        /// Drops the current document, first saving it when asked and it has unsaved changes.
        /// </summary>
        protected virtual void DoClose(bool saveCurrentIfChanged)
        {
            if (this.current != null && saveCurrentIfChanged && this.current.IsChanged)
            {
                this.DoSave();
            }
            this.current = default;
        }

        /// <summary>
        /// Writes the current document to Path; nothing is written without a document or serializer.
        /// </summary>
        protected virtual void DoSave()
        {
            if (this.current != null && this.Serializer != null)
            {
                this.Serializer.Serialize(this.current, this.Path);
                this.current.AcceptChanges();
            }
        }
    }
}
