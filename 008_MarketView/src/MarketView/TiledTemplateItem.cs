/*
 * Keeps an editable tiled template: a layout text chosen from four grid sizes plus nine fixed
 * slots, each holding a reference to another template entry. It is filled either from a stored
 * TiledTemplate model or by copying another item, and SaveTo writes it back to a model. The layout
 * text is the single source for Rows, Cols, Count, Configuration and the visible Entries, so
 * changing it through SelectedConfiguration changes all of them. PopulateFrom must run before
 * PossibleEntries offers any choice, since the list of candidates starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using DataModel;
using static DataModel.TemplateDataEntry;

namespace MarketView {
    internal sealed class TiledTemplateItem : CustomViewBase {
        /// <summary>
        /// The labels read columns first: "3 x 2" is two rows of three columns and "2 x 3" is three
        /// rows of two, as the Configuration, Rows and Cols mappings show.
        /// </summary>
        private const string MODE_TWO_BY_TWO = "2 x 2";
        private const string MODE_THREE_BY_TWO = "3 x 2";
        private const string MODE_TWO_BY_THREE = "2 x 3";
        private const string MODE_THREE_BY_THREE = "3 x 3";
        private const string MODE_DEFAULT = "Default";

        /// <summary>
        /// Display text of the current layout; holds one of the mode labels, or an empty string
        /// when a stored layout matched none of them.
        /// </summary>
        private string selectedConfiguration;

       
        /// <summary>
        /// Always nine slots, indexed 0 to 8, enough for the largest 3 x 3 layout; a smaller layout
        /// only hides the trailing slots, which keep their values and show again when a larger
        /// layout is chosen.
        /// </summary>
        private readonly List<DescriptorEntry> entries;
        private List<ItemReference> possibleEntries;
        /// <summary>
        /// Every choice offered for SelectedConfiguration; the first one, "2 x 2", is the default
        /// for a new item.
        /// </summary>
        private readonly List<string> configurations;

        internal TiledTemplateItem() {
            // Each slot starts as a fresh reference to the None entry, so an unset tile is a None
            // reference rather than null.
            this.entries = new List<DescriptorEntry>()
            {
                 new DescriptorEntry() { Index = 0, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 1, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 2, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 3, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 4, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 5, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 6, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 7, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } },
                 new DescriptorEntry() { Index = 8, Descriptor = new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } }
            };
            this.possibleEntries = new List<ItemReference>();
            this.configurations = new List<string>()
            {
                TiledTemplateItem.MODE_TWO_BY_TWO,
                TiledTemplateItem.MODE_TWO_BY_THREE,
                TiledTemplateItem.MODE_THREE_BY_TWO,
                TiledTemplateItem.MODE_THREE_BY_THREE
            };
            // Set through the property so the derived values are announced from the start.
            this.SelectedConfiguration = this.Configurations.First();
        }

        internal TiledTemplateItem(DataModel.TiledTemplate model) : this() {

            if (model == null) {

                throw new ArgumentNullException(nameof(model));
            }

            this.Identifier = model.Id;

            this.OriginalName = this.Name = model.Name.Trim();
            // A missing hot key becomes an empty string, so the later Trim calls in SaveTo and in
            // the copying PopulateFrom receive a string.
            this.HotKey = model.HotKey?.Trim() ?? "";
            this.Description = model.Description;
            this.SourcePath = model.SourcePath;
            this.IsFavorite = model.IsFavorite;

            int index = 0;
            // The i-th child id fills slot i; an id whose entry is not found, or is the None
            // entry, is shown under the None name, while a found entry shows its name with the
            // view suffix stripped, and the guid is kept in both cases.
            foreach((Guid guid, int colIndex) in model.GetChildTemplateRefIds().Select((x, y) => (x, y)))
            {
                var data = DataModel.TemplateDataEntry.ByRefIdOrDefault(TemplateDataEntry.AllEntries, guid);
                String name = DataModel.TemplateDataEntry.IsNoneEntry(data) ? NoneEntry.Name : ViewManager.StripViewSuffix(data.Name);
                entries[colIndex].Descriptor = new ItemReference() { RefId = guid, Name = name };
                index++;

            }
            // The layout is applied after the slots are filled, so Entries already reflects the
            // loaded references when the layout change is passed on.
            SetConfiguration(model.Layout);
        }

        internal override void PopulateFrom(CustomViewManager manager) {

            base.PopulateFrom(manager);

            // Rebuilt on each call, with a None reference first so a tile can be cleared, followed
            // by every entry the manager knows, each under its trimmed display name.
            possibleEntries = new List<ItemReference>() { new ItemReference() { Name = TemplateDataEntry.NoneEntry.Name, RefId = TemplateDataEntry.NoneEntry.RefId } };
            possibleEntries.AddRange(manager.AllEntries.Select(iteds => new ItemReference() { Name = iteds.DisplayNameTrimmed, RefId = iteds.RefId }));

            // A new list object replaces the old one, so bindings on PossibleEntries are notified
            // explicitly.
            Notify(nameof(PossibleEntries));
        }
        

        /// <summary>
        /// Copies another item under a new name; PopulateFrom(manager) runs first so the candidate
        /// list is ready before the slots are filled.
        /// </summary>
        internal void PopulateFrom(CustomViewManager manager, TiledTemplateItem parent, String name) {

            PopulateFrom(manager);

            Identifier = parent.Identifier;

            OriginalName = Name = name;
            // parent.HotKey is expected to be a string here; the model constructor ensures that by
            // turning null into an empty string.
            HotKey = parent.HotKey.Trim();
            Description = parent.Description;
            SourcePath = parent.SourcePath;

            int index = 0;
            // parent.Entries yields only the parent's first Count slots, so for a "2 x 2" parent
            // only slots 0 to 3 are copied and slots 4 to 8 keep this item's current values.
            foreach((DescriptorEntry descriptor, int colIndex) in parent.Entries.Select((x, y) => (x, y)))
            {
                entries[colIndex].Descriptor = descriptor.Descriptor;
                index++;
            }
            // The layout follows the parent's; IsFavorite is not among the copied values.
            SetConfiguration(parent.Configuration);
            Refresh();
        }

        internal void SaveTo(DataModel.TiledTemplate model) {
            
            model.Name = Name;
            model.Description = Description;
            model.HotKey = HotKey.Trim();
            model.IsFavorite = IsFavorite;
            // Only the visible slots are saved: with "3 x 2" the six RefIds of slots 0 to 5 go out
            // together with TwoRowsThreeCols, and hidden slots are dropped; Identifier and
            // SourcePath are not written back.
            model.SetChildTemplateRefIds(Entries.Select(item => item.Descriptor.RefId), Configuration);
        }
        /// <summary>
        /// Converts the stored layout to its display text. Any other value, None included,
        /// becomes an empty selection, which makes Rows, Cols and Count zero and Entries empty.
        /// </summary>
        private void SetConfiguration(DataModel.TilesLayout configuration)
        {
            string selectedConfiguration;
            switch (configuration)
            {
                case DataModel.TilesLayout.TwoRowsTwoCols:
                    selectedConfiguration = TiledTemplateItem.MODE_TWO_BY_TWO;
                    break;
                case DataModel.TilesLayout.TwoRowsThreeCols:
                    // Two rows of three columns is labelled "3 x 2", matching the column-first
                    // labels.
                    selectedConfiguration = TiledTemplateItem.MODE_THREE_BY_TWO;
                    break;
                case DataModel.TilesLayout.ThreeRowsTwoCols:
                    selectedConfiguration = TiledTemplateItem.MODE_TWO_BY_THREE;
                    break;
                case DataModel.TilesLayout.ThreeRowsThreeCols:
                    selectedConfiguration = TiledTemplateItem.MODE_THREE_BY_THREE;
                    break;
                default:
                    selectedConfiguration = "";
                    break;
            }
            // Assigning through the property rather than the field is what makes Rows, Cols,
            // Count, Configuration and Entries refresh too.
            this.SelectedConfiguration = selectedConfiguration;
        } 

        protected override CustomViewBase FindExisting() {
            // Returns the first tiled catalog entry whose name matches this one, or null when none
            // does.
            return EntryCatalog.AllTiledEntries.FirstOrDefault(this.HasSameName);
        }

        public string SelectedConfiguration {
            get => this.selectedConfiguration;
            // The dependent names are every property computed from this text; a new derived
            // property must be added here for bound views to refresh with it.
            set => SetPropertyWithDependents(ref this.selectedConfiguration, value, nameof(SelectedConfiguration), nameof(Configuration), nameof(Rows), nameof(Cols), nameof(Count), nameof(Entries));
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public List<String> Configurations => this.configurations;

        /// <summary>
        /// Reverse of SetConfiguration. Text that matches none of the modes maps to None.
        /// </summary>
        public DataModel.TilesLayout Configuration
        {
            get
            {
                string text = this.SelectedConfiguration;
                DataModel.TilesLayout result;
                if (text == MODE_TWO_BY_TWO)
                {
                    result = DataModel.TilesLayout.TwoRowsTwoCols;
                }
                else if (text == MODE_THREE_BY_TWO)
                {
                    result = DataModel.TilesLayout.TwoRowsThreeCols;
                }
                else if (text == MODE_THREE_BY_THREE)
                {
                    result = DataModel.TilesLayout.ThreeRowsThreeCols;
                }
                else if (text == MODE_TWO_BY_THREE)
                {
                    result = DataModel.TilesLayout.ThreeRowsTwoCols;
                }
                else
                {
                    result = DataModel.TilesLayout.None;
                }
                return result;
            }
        }

        public int Rows
        {
            get
            {
                int result;
                // "2 x 2" and "3 x 2" give two rows, "3 x 3" and "2 x 3" give three, and any other
                // text gives 0.
                switch (SelectedConfiguration)
                {
                    case MODE_TWO_BY_TWO:
                        result = 2;
                        break;
                    case MODE_THREE_BY_TWO:
                        result = 2;
                        break;
                    case MODE_THREE_BY_THREE:
                        result = 3;
                        break;
                    case MODE_TWO_BY_THREE:
                        result = 3;
                        break;
                    default:
                        result = 0;
                        break;
                }
                return result;
            }
        }

        public int Cols
        {
            get
            {
                int result;
                // Columns are the first number of the label, so "3 x 2" gives 3; unknown text
                // gives 0.
                switch (SelectedConfiguration)
                {
                    case MODE_TWO_BY_TWO:
                        result = 2;
                        break;
                    case MODE_THREE_BY_TWO:
                        result = 3;
                        break;
                    case MODE_THREE_BY_THREE:
                        result = 3;
                        break;
                    case MODE_TWO_BY_THREE:
                        result = 2;
                        break;
                    default:
                        result = 0;
                        break;
                }
                return result;
            }
        }

        public int Count
        {
            get
            {
                int result;
                // Always Rows times Cols for the same text, e.g. "2 x 3" gives 3 × 2 = 6; it caps
                // how many slots Entries shows and SaveTo stores.
                switch (SelectedConfiguration)
                {
                    case MODE_TWO_BY_TWO:
                        result = 4;
                        break;
                    case MODE_THREE_BY_TWO:
                        result = 6;
                        break;
                    case MODE_THREE_BY_THREE:
                        result = 9;
                        break;
                    case MODE_TWO_BY_THREE:
                        result = 6;
                        break;
                    default:
                        result = 0;
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// A new list of the first Count slots is built on each read; with an empty layout it is
        /// empty, and for "3 x 3" it holds all nine.
        /// </summary>
        public IEnumerable<DescriptorEntry> Entries => this.entries.Take(this.Count).ToList();

        /// <summary>
        /// Empty until PopulateFrom(manager) has run.
        /// </summary>
        public IEnumerable<ItemReference> PossibleEntries => this.possibleEntries;
        

        /// <summary>
        /// Plain string equality, so names differing only in case or in surrounding spaces do not
        /// match.
        /// </summary>
        private bool HasSameName(TiledTemplateItem a) => a.Name == this.Name;
    }
}
