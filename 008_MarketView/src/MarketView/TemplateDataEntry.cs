using System;
using System.Collections.Generic;
using System.Linq;
using BusinessServer;

namespace DataModel
{
    /// <summary>
    /// Name and reference id of a chart template that a tile of a tiled template can show;
    /// NoneEntry stands for an empty tile.
    /// </summary>
    internal sealed class TemplateDataEntry
    {
        public static readonly TemplateDataEntry NoneEntry = new TemplateDataEntry("None", Guid.Empty);

        public TemplateDataEntry(string name, Guid refId)
        {
            Name = name;
            RefId = refId;
        }

        public string Name { get; }

        public Guid RefId { get; }

        /// <summary>
        /// Every chart template the template manager holds.
        /// </summary>
        public static IEnumerable<TemplateDataEntry> AllEntries =>
            TemplateManager.Instance.Templates.Select(t => new TemplateDataEntry(t.Name, t.RefID)).ToList();

        /// <summary>
        /// The entry with the reference id, or NoneEntry when no entry has it.
        /// </summary>
        public static TemplateDataEntry ByRefIdOrDefault(IEnumerable<TemplateDataEntry> entries, Guid refId) =>
            entries.FirstOrDefault(e => e.RefId == refId) ?? NoneEntry;

        public static bool IsNoneEntry(TemplateDataEntry entry) => entry == null || entry.RefId == NoneEntry.RefId;
    }
}
