/*
 * Tree node contract that raises property-change notifications and exposes identity, parent link,
 * children and display flags.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace ModelView.Models
{
    public interface ITreeNode : INotifyPropertyChanged
    {
        bool IsRegistered { get; }
        /// <summary>
        /// Both are nullable, which allows a third null state besides true and false.
        /// </summary>
        bool? HasChildren { get; }
        bool? ShowChildren { get; }
        long Id { get; }
        string Name { get; }
        string NodeDescription { get; }
        ITreeNode Parent { get; }
        IEnumerable<ITreeNode> GetChildren();
        bool IsRegisteredByItself { get; }
        TreeButtonKind TreeButtonMode { get; }
        BadgeKind Badge { get; }
        bool AlignToParent { get; }

    }
    
}
