using System.Collections.Generic;
using System.Linq;
using Infragistics.Controls.Menus;

namespace ModelView.Views.Controls
{
    internal static class DataTreeExtensions
    {
        /// <summary>
        /// Makes the node the tree's active node.
        /// </summary>
        internal static void SetActive(this XamDataTree tree, XamDataTreeNode node)
        {
            if (node == null)
                return;
            node.IsActive = true;
            tree.ActiveNode = node;
        }

        /// <summary>
        /// The tree's nodes that hold one of the data items, in tree order; the top level only, or
        /// with recursive set every level.
        /// </summary>
        internal static IEnumerable<XamDataTreeNode> AllNodes(this XamDataTree tree, IEnumerable<object> data, bool recursive)
        {
            var items = new HashSet<object>(data);
            return Walk(tree.Nodes, recursive).Where(node => node.Data != null && items.Contains(node.Data));
        }

        private static IEnumerable<XamDataTreeNode> Walk(IEnumerable<XamDataTreeNode> nodes, bool recursive)
        {
            foreach (var node in nodes)
            {
                yield return node;
                if (recursive)
                {
                    foreach (var child in Walk(node.Nodes, true))
                        yield return child;
                }
            }
        }
    }
}
