/*
 * Customizes a data tree so that, once its template is applied, a shadowed, click-through border
 * sits above the nodes panel's default layer, and adds a market-specific subclass. MarketDataTree
 * maps a level number to an ancestor tree node by walking up the Parent chain of the node's data.
 * When AdjustAfterCollapse is set, it passes each collapse to a CustomNodesPanel along with the
 * vertical scroll bar.
 */
using Infragistics.Controls.Menus;
using Infragistics.Controls.Menus.Primitives;
using ModelView.Models;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Thickness = System.Windows.Thickness;

namespace ModelView.Views.Controls
{
    public class CustXamDataFixedHeaderTree : CustXamDataTree
    {
        public CustXamDataFixedHeaderTree() { }

        /// <summary>
        /// True once the vertical scroll bar has moved off its top position, i.e. its Value is
        /// above zero.
        /// </summary>
        public bool IsVerticallyScrolled =>
            VerticalScrollBar.Value > 0;

        #region FixedHeaderBackground

        public Border FixedHeaderBackground { get; private set; }

        #endregion // FixedHeaderBackground

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            NodesPanel panel = GetTemplateChild("PART_NodesPanel") as NodesPanel;

            // A new border is built on every template application; it ignores hit testing so
            // clicks reach the nodes beneath it.
            FixedHeaderBackground = new Border();
            FixedHeaderBackground.BorderThickness = new Thickness(0, 0, 0, 0);
            FixedHeaderBackground.IsHitTestVisible = false;
            DropShadowEffect shadow = new DropShadowEffect();
            shadow.BlurRadius = 6;
            shadow.Opacity = 0.3;
            // A direction of 270 casts the shadow downward, below the border.
            shadow.Direction = 270;
            shadow.ShadowDepth = 10;
            FixedHeaderBackground.Effect = shadow;
            // The path "Background" resolves against the border's data context.
            FixedHeaderBackground.SetBinding(Control.BackgroundProperty, "Background");
            // Z-index 1 places the border above panel children left at the default of 0.
            Panel.SetZIndex(FixedHeaderBackground, 1);
            if (panel != null)
            {
                // The index check keeps the same border from being added to the panel twice.
                var index = panel.Children.IndexOf(FixedHeaderBackground);
                if (index < 0)
                    panel.Children.Add(FixedHeaderBackground);
            }
        }

        /// <summary>
        /// The base version resolves no node; MarketDataTree supplies the level mapping.
        /// </summary>
        internal virtual XamDataTreeNode ResolveNodeForLevel(XamDataTreeNode startNode, int level)
        {
            return null;
        }
    }

    public class MarketDataTree : CustXamDataFixedHeaderTree
    {
        #region AdjustAfterCollapse
        public static readonly DependencyProperty AdjustAfterCollapseProperty =
            DependencyProperty.Register("AdjustAfterCollapse", typeof(bool), typeof(CustXamDataTree));

        public bool AdjustAfterCollapse
        {
            get => (bool)GetValue(AdjustAfterCollapseProperty);
            set => SetValue(AdjustAfterCollapseProperty, value);
        }
        #endregion

        /// <summary>
        /// Example: level 1 from a market node climbs to its ViewCategory ancestor and returns that
        /// node. Level 2 returns the market node only if its market has more than one symbol,
        /// otherwise null. Any other level gives null.
        /// </summary>
        internal override XamDataTreeNode ResolveNodeForLevel(XamDataTreeNode startNode, int level)
        {
            switch(level)
            {
                case 0:
                    return NodeSelector<ViewCategoryType>(startNode);
                case 1:
                    return NodeSelector<ViewCategory>(startNode);
                case 2:
                    {
                        var node = NodeSelector<ViewMarket>(startNode);
                        if (node?.Data is ViewMarket market && market.Symbols.Count() > 1)
                            return node;
                        else
                            return null;
                    }
            }
            return null;
        }
        private XamDataTreeNode NodeSelector<A>(XamDataTreeNode startNode) where A : ITreeNode
        {
            // If the start node's data is not an ITreeNode, or no ancestor of type A exists,
            // startNode itself is returned.
            if (startNode?.Data is ITreeNode starter)
            {
                if (starter is A)
                    return startNode;
                while(!(starter is A) && starter != null)
                    starter = starter.Parent;
                if (starter != null)
                    return XamDataTreeNodeFromData(starter);
            }
            return startNode;
        }

        protected override void AfterCollapse(XamDataTreeNode node)
        {
            base.AfterCollapse(node);
            // The adjustment runs only when this property is true and the nodes panel is a
            // CustomNodesPanel.
            if(AdjustAfterCollapse)
            {
                // Must do this so that layout information does not get disrupted on collapse/expand;
                if (NodesPanel is CustomNodesPanel panel)
                    panel.AdjustAfterCollapse(node, VerticalScrollBar);
            }
        }
    }
}
