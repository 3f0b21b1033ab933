/*
 * Pins the chain of expanded ancestor rows as fixed headers at the top of a scrolled tree. Each
 * arrange pass first moves the previous pass's pinned controls and the header background
 * off-screen, then lets the base panel lay out the rows. It then stacks expanded nodes, level by
 * level, from the top edge. Because a pinned header covers rows, AdjustAfterCollapse re-scrolls
 * when a pinned node collapses, using the same expanded-only ordering that FlattenNodes produces.
 */
using Infragistics.Controls.Menus;
using Infragistics.Controls.Menus.Primitives;
using ModelView.Models;
using Utility.Helpers;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace ModelView.Views.Controls
{
    public class CustomNodesPanel : NodesPanel
    {
        /// <summary>
        /// Nodes arranged during the last pass, both regular and pinned, so the next pass can hide
        /// and reset their controls.
        /// </summary>
        private readonly List<XamDataTreeNode> visibleNodes = new List<XamDataTreeNode>();
        /// <summary>
        /// Pinned header nodes with the top offset each was arranged at; rebuilt on every arrange.
        /// </summary>
        private readonly List<(XamDataTreeNode Node, double Position)> nodeIndices = new List<(XamDataTreeNode, double)>();

        /// <summary>
        /// Zero-size slot far outside the panel, used to hide a container without removing it.
        /// </summary>
        private static readonly System.Windows.Rect _hiddenRect = new System.Windows.Rect(-1000, -1000, 0, 0);

        protected override Size ArrangeOverride(Size finalSize)
        {
            if (this.Owner is CustXamDataFixedHeaderTree tree)
            {
                ResetBeginningOfRecycleableContainer(tree.FixedHeaderBackground);
                var recycleableNodes = visibleNodes.Select(i => i.Control).WhereAssigned();

                foreach (var nodeControl in recycleableNodes)
                {
                    ResetBeginningOfRecycleableContainer(nodeControl);
                    DetermineIfCanBeRecycled(nodeControl, false);
                    // Puts the row back at normal stacking order, below pinned headers, which use
                    // z-index 2.
                    Panel.SetZIndex(nodeControl, 0);
                }

                visibleNodes.Clear();
                nodeIndices.Clear();
                // The lists are cleared before the base arrange so nothing from the previous pass
                // leaks into this one.
                var size = base.ArrangeOverride(finalSize);

                if (tree.IsVerticallyScrolled)
                {
                    visibleNodes.AddRange(this.VisibleNodes);
                    var fixedHeaderTotal = 0.0;

                    var i = 0;
                    // Level i is resolved from whichever row sits just below the headers stacked
                    // so far, starting at offset 0.
                    var node = tree.ResolveNodeForLevel(GetNodePosition(fixedHeaderTotal), i);

                    // Stacking stops at the first unresolved or collapsed node, so only expanded
                    // ancestors become headers.
                    while (node != null && node.IsExpanded)
                    {
                        nodeIndices.Add((node, fixedHeaderTotal));
                        // The headers are arranged at an x value of 0, in line with the rows below.
                        fixedHeaderTotal += ArrangeAndTelescopeChild(node, 0.0, fixedHeaderTotal);
                        node = tree.ResolveNodeForLevel(GetNodePosition(fixedHeaderTotal), ++i);
                    }

                    // The background spans the panel width and the total header height, behind
                    // headers drawn at z-index 2.
                    if (fixedHeaderTotal > 0)
                    {
                        var rect = new System.Windows.Rect(0, 0, size.Width, fixedHeaderTotal);
                        if (tree.FixedHeaderBackground != null)
                        {
                            tree.FixedHeaderBackground.Arrange(rect);
                        }
                    }
                }

                return size;
            }
            return base.ArrangeOverride(finalSize);
        }

        public void AdjustAfterCollapse(XamDataTreeNode node, ScrollBar verticalScrollBar)
        {
            // Only a node that is currently pinned as a header needs the scroll position
            // corrected.
            if (this.nodeIndices.IndexOf(i => i.Node == node) == -1)
            {
                return;
            }

            var list = this.GetOrderedNodes();
            var pos = list.IndexOf(node);
            // The scroll value is derived from the node's index in the flattened expanded order,
            // minus a fractional offset.
            var adjustFactor = pos - 1.3666666666666666666666666666666666666666666666666666666666666666;

            if (pos > 0)
            {
                // When the previous row holds a ViewCategoryType, a whole-row offset is used
                // instead: index 5 gives a value of 4.
                if (list[pos - 1].Data is ViewCategoryType)
                {
                    adjustFactor = pos - 1;
                }
            }

            verticalScrollBar.Value = adjustFactor;
            this.InvalidateArrange();
        }

        private List<XamDataTreeNode> GetOrderedNodes()
        {
            return FlattenNodes(this.Owner.Nodes).ToList();
        }

        private void DetermineIfCanBeRecycled(XamDataTreeNodeControl nodeControl, bool isFixedHeaderRogue)
        {
        }

        /// <summary>
        /// Get the node at the specific position
        /// </summary>
        /// <param name="pos">Position of the node to get</param>
        private XamDataTreeNode GetNodePosition(double pos)
        {
            // Starting one unit below pos skips a row whose slot ends exactly at pos, because
            // touching rectangles count as intersecting.
            var rect = new System.Windows.Rect(0, pos + 1, 20, ActualHeight);

            // Only the first ten visible nodes are checked; if none overlaps, null is returned.
            foreach (var child in this.VisibleNodes.Take(10))
            {
                var childRect = LayoutInformation.GetLayoutSlot(child.Control);
                if (childRect.IntersectsWith(rect))
                {
                    return child;
                }
            }
            return null;
        }

        private double ArrangeAndTelescopeChild(XamDataTreeNode child, double left, double fixedHeaderTotal)
        {
            if (child.Control == null)
            {
                // Creates a control for a node that has none yet, measured with unbounded space.
                RenderNode(child, double.PositiveInfinity);
            }

            var childSize = child.Control.DesiredSize;
            var rect = new Rect(left, fixedHeaderTotal, childSize.Width, childSize.Height);
            DetermineIfCanBeRecycled(child.Control, true);
            child.Control.Arrange(rect);
            Panel.SetZIndex(child.Control, 2);
            // Recorded so the next arrange pass hides this header again.
            visibleNodes.Add(child);

            childSize = child.Control.DesiredSize;
            return childSize.Height;
        }

        private void ResetBeginningOfRecycleableContainer(UIElement element)
        {
            if (element != null)
            {
                element.Arrange(_hiddenRect);
            }
        }

        internal static IEnumerable<XamDataTreeNode> FlattenNodes(XamDataTreeNodesCollection nodes)
        {
            // Depth-first and pre-order, descending only into expanded nodes, which matches the
            // on-screen row order.
            foreach (var node in nodes)
            {
                yield return node;

                if (node.IsExpanded)
                {
                    foreach (var child in FlattenNodes(node.Nodes))
                    {
                        yield return child;
                    }
                }
            }
        }
    }
}
