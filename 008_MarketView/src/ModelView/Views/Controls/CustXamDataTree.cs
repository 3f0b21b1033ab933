/*
 * A data tree derived from XamDataTree that keeps a bindable SelectedItems list in step with its
 * node selection in both directions and takes over much of its mouse handling. A left press
 * records the pressed node and point, and on an already selected node runs the command of a button
 * under the cursor. A release on the same collapsed node makes it the only selection, and
 * Ctrl+Shift release at the press point can expand the node. Moving past the system drag distance
 * while the tree holds mouse capture starts a drag whose data comes from GetDragData subscribers.
 * The bTreeListChanged flag stops the two selection directions from feeding back into each other.
 */
using Infragistics.Controls;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Menus.Primitives;
using Infragistics.Controls.Primitives;
using Infragistics.DragDrop;
using ModelView.Commands;
using ModelView.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Utility;
using Utility.Helpers;
using Utility.Wpf.Helpers;
using Point = System.Windows.Point;

namespace ModelView.Views.Controls
{
      [StyleTypedProperty(StyleTargetType = typeof(ActiveNodeIndicator), Property = "ActiveNodeIndicatorStyle")]
      [ComplexBindingProperties("ItemsSource")]
      public class CustXamDataTree : XamDataTree
      {
            static CustXamDataTree()
            {
                  // The default is null, and every change goes through
                  // OnSelectedItemsPropertyChanged, which pushes the list into the root nodes'
                  // selection.
                  SelectedItemsProperty = DependencyProperty.Register("SelectedItems", typeof(IList<Object>), typeof(CustXamDataTree), new PropertyMetadata(null, OnSelectedItemsPropertyChanged));

                  ExpansionOnClickProperty = DependencyProperty.Register(
                        "ExpansionOnClick",
                        typeof(ExpansionOnClickMode),
                        typeof(CustXamDataTree),
                        new FrameworkPropertyMetadata(ExpansionOnClickMode.None)
                        );


                  // This registers the tree's own type as the style key, but the constructor
                  // replaces it per instance with the base tree's type.
                  DefaultStyleKeyProperty.OverrideMetadata(typeof(CustXamDataTree), new FrameworkPropertyMetadata(typeof(CustXamDataTree)));
            }

            public CustXamDataTree()
            {
                  // The key is the base type, so the lookup below finds the XamDataTree style and
                  // template rather than one keyed on this class.
                  DefaultStyleKey = typeof(XamDataTree);

                  // When no resource matches, the cast yields null and Style is set to null.
                  Style = TryFindResource(DefaultStyleKey) as Style;

                  // The preview handlers run in the tunnelling pass, before bubbling handlers. The
                  // plain MouseLeftButtonUp handler runs only if no earlier handler marked the
                  // release handled.
                  PreviewMouseLeftButtonDown += HandlePreviewMouseLeftButtonDown;
                  PreviewMouseLeftButtonUp += HandlePreviewMouseLeftButtonUp;
                  MouseRightButtonDown += HandleMouseRightButtonDown;
                  MouseMove += HandleMouseMove;
                  SelectedNodesCollectionChanged += HandleSelectedNodesCollectionChanged;
                  MouseLeftButtonUp += HandleMouseLeftUp;
            }

            /// <summary>
            /// Identifies the SelectedItems dependency property.
            /// </summary>
            public static readonly DependencyProperty SelectedItemsProperty;

            /// <summary>
            /// GetDragData subscribers fill e.Data when a drag starts. A null Data is replaced by
            /// an empty DataWrapper.
            /// </summary>
            public delegate void GetDragDataHandler(object sender, DragDropEventArgs e);

            public event GetDragDataHandler GetDragData;

            public IList<object> SelectedItems
            {
                  get { return (IList<object>)GetValue(SelectedItemsProperty); }
                  set { SetValue(SelectedItemsProperty, value); }
            }

            /// <summary>
            /// The callback skips changes made by HandleSelectedNodesCollectionChanged while its
            /// flag is set, which stops the two directions from looping. It visits only the
            /// root-level nodes in Nodes.
            /// </summary>
            private static void OnSelectedItemsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
            {
                  CustXamDataTree tree = sender as CustXamDataTree;

                  if (tree.bTreeListChanged == true)
                        return;

                  IList<Object> SelectedItems = args.NewValue as IList<Object>;
                  XamDataTreeNodesCollection Nodes = tree.Nodes;
                  XamDataTreeNode LastSelectedNode = null;

                  foreach (var node in Nodes)
                  {
                        // Every root node is assigned, so any root whose Data is not in the list
                        // is deselected. The match uses reference equality on object.
                        node.IsSelected = LinqHelper.IsAny(SelectedItems, f => f == node.Data);

                        // The first root node found selected, in Nodes order, is kept and becomes
                        // the active node.
                        if (LastSelectedNode == null)
                        {
                              if (node.IsSelected)
                              {
                                    LastSelectedNode = node;
                              }
                        }
                  }

                  if (LastSelectedNode != null)
                  {
                        tree.SetActive(LastSelectedNode);
                        tree.ActiveNode = LastSelectedNode;
                  }
            }

            /// <summary>
            /// Identifies the ExpansionOnClick dependency property.
            /// </summary>
            public static readonly DependencyProperty ExpansionOnClickProperty;

            public ExpansionOnClickMode ExpansionOnClick
            {
                  get { return (ExpansionOnClickMode)GetValue(ExpansionOnClickProperty); }
                  set { SetValue(ExpansionOnClickProperty, value); }
            }

            /// <summary>
            /// A right-click on an unselected node replaces the whole selection with that node. A
            /// right-click on a node that is already selected changes nothing, so an existing
            /// multi-selection survives.
            /// </summary>
            private void HandleMouseRightButtonDown(object sender, MouseButtonEventArgs e)
            {
                  XamDataTreeNode node = GetNodeAt(e.GetPosition(this));

                  if (node != null)
                  {
                        if (!node.IsSelected)
                        {
                              node.IsActive = true;
                              SelectionSettings.SelectedNodes.Clear();
                              node.IsSelected = true;

                              // AfterCollapse is called only for an expanded node; the hook does
                              // nothing here and subclasses may override it.
                              if (node.IsExpanded)
                              {
                                    AfterCollapse(node);
                              }
                        }
                  }
            }

            protected virtual void AfterCollapse(XamDataTreeNode node)
            {
            }

            /// <summary>
            /// This holds the node under the last single-click press. The release handler acts only
            /// when the release lands on this same node.
            /// </summary>
            XamDataTreeNode m_SelectedNode = null;
            /// <summary>
            /// This is set when the press ran a button command, so the release that follows does
            /// not change the selection.
            /// </summary>
            bool isControlClick = false;
            /// <summary>
            /// The press point is the origin for drag distance. It stays null after a double click,
            /// a press off any node or a press on an expansion indicator, and then MoveTooFarAway
            /// returns false and no drag can start.
            /// </summary>
            Point? m_MouseDownPoint = null;
            /// <summary>
            /// This is set only for presses on node content whose data is neither ViewMarket nor
            /// ViewSymbol. HandleMouseLeftUp requires the release to match it exactly before
            /// expanding.
            /// </summary>
            Point? m_PreviousMouseDownPoint = null;

            private void HandlePreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
                  isControlClick = false;

                  m_PreviousMouseDownPoint = m_MouseDownPoint = null;

                  // Double clicks return before m_SelectedNode is updated, so it keeps the node
                  // from the previous press.
                  if (e.ClickCount > 1)
                        return;

                  XamDataTreeNode node = GetNodeAt(e.GetPosition(this));

                  m_SelectedNode = node;

                  if (node == null)
                        return;

                  var over = Mouse.DirectlyOver as DependencyObject;

                  // A press on the expansion indicator returns without marking the event handled
                  // and leaves both points null.
                  if (DependencyObjectHelper.HasParent<ExpansionIndicator>(over))
                        return;

                  m_MouseDownPoint = e.GetPosition(this);

                  if (over is FrameworkElement fe)
                  {
                        XamDataTreeNodeDataContext dc = fe.DataContext as XamDataTreeNodeDataContext;

                        if (dc != null)
                        {
                              // This branch is empty on purpose: for ViewMarket and ViewSymbol
                              // rows the previous point stays null, so click expansion never
                              // applies to them.
                              if ((dc.Data is ViewMarket) || (dc.Data is ViewSymbol))
                              {

                              }
                              else
                              {
                                    m_PreviousMouseDownPoint = m_MouseDownPoint;
                              }
                        }
                  }

                  // Only presses on a node that is already selected look for an embedded button.
                  if (node.IsSelected)
                  {
                        var hit = Mouse.DirectlyOver as DependencyObject;

                        Button button = hit?.FindParent<Button>();

                        if (button == null)
                        {
                              // When the cursor is directly over a Canvas rather than inside a
                              // button, the first Button child of that canvas is used.
                              Canvas canvas = (Mouse.DirectlyOver as Canvas);

                              if (canvas != null)
                              {
                                    button = canvas.Children.OfType<Button>().FirstOrDefault();
                              }
                        }

                        if (button?.Command != null)
                        {
                              isControlClick = true;

                              // The three known commands run with a null parameter and the button
                              // as target. These branches do not raise Click.
                              if (button.Command == MarketViewCommands.OpenDefault)
                              {
                                    MarketViewCommands.OpenDefault.Execute(null, button);
                              }
                              else if (button.Command == ViewCommands.MarketDetails)
                              {
                                    ViewCommands.MarketDetails.Execute(null, button);
                              }
                              else if (button.Command == MarketViewCommands.AddAllToIntelliScan)
                              {
                                    MarketViewCommands.AddAllToIntelliScan.Execute(null, button);
                              }
                              else
                              {
                                    // Any other command gets the button's own CommandParameter.
                                    // Click is then raised so that Click handlers on the button
                                    // also run.
                                    var commandParameter = button.GetValue(Button.CommandParameterProperty);
                                    
                                    var command = button.Command;
                                    if (command != null)
                                    {
                                          command.Execute(commandParameter);
                                    }

                                    button.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
                              }
                        }

                        // Every press on a selected node is marked handled, whether or not a
                        // button was hit, so handlers later in the route never see it.
                        e.Handled = true;
                  }
            }

            private void HandlePreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
            {
                  // A release that ends a drag must not change the selection.
                  if (Infragistics.DragDrop.DragDropManager.IsDragging)
                        return;

                  XamDataTreeNode node = GetNodeAt(e.GetPosition(this));

                  if (node == null)
                        return;

                  if (node != m_SelectedNode)
                        return;

                  if (isControlClick)
                        return;

                  // Only a collapsed node becomes the single selected and active node on release.
                  // Releasing over an expanded node leaves the selection as it is.
                  if (!node.IsExpanded)
                  {
                        node.IsActive = true;

                        SelectionSettings.SelectedNodes.Clear();

                        node.IsSelected = true;

                        this.SetActive(node);
                  }
            }

            private void HandleMouseLeftUp(object sender, MouseButtonEventArgs e)
            {
                  if (Infragistics.DragDrop.DragDropManager.IsDragging)
                        return;

                  XamDataTreeNode node = GetNodeAt(e.GetPosition(this));

                  Point point = e.GetPosition(this);

                  if (node != null)
                  {
                        // Point? compared with Point is false when the stored point is null. Any
                        // pixel of movement between press and release also cancels the expansion.
                        if ((point == m_PreviousMouseDownPoint) && (ExpansionOnClick != ExpansionOnClickMode.None))
                        {
                              {
                                    // Only the left Ctrl and left Shift keys count; the right-hand
                                    // keys never trigger expansion.
                                    if (Keyboard.IsKeyDown(Key.LeftCtrl))
                                    {
                                          if (Keyboard.IsKeyDown(Key.LeftShift))
                                          {
                                                if (ExpansionOnClick == ExpansionOnClickMode.ExpandAndContract)
                                                {
                                                      node.IsExpanded = !node.IsExpanded;
                                                }
                                                else if (ExpansionOnClick == ExpansionOnClickMode.ExpandOnly)
                                                {
                                                      // ExpandOnly never collapses a node. Any mode other
                                                      // than the two handled ones does nothing here.
                                                      if (!node.IsExpanded)
                                                      {
                                                            node.IsExpanded = true;
                                                      }
                                                }
                                          }
                                    }
                              }
                        }
                  }
            }

            /// <summary>
            /// The points count as too far apart when they differ by the system drag distance on
            /// either axis. With a threshold of 4, a press at (10,10) and a move to (13,14) differ
            /// by 3 and 4, and the Y difference reaches it, so the result is true. A null point
            /// always gives false.
            /// </summary>
            private bool MoveTooFarAway(Point? p1, Point? p2)
            {
                  if ((p1 == null) || (p2 == null))
                        return false;

                  if (Math.Abs(p1.Value.X - p2.Value.X) >= SystemParameters.MinimumHorizontalDragDistance)
                        return true;

                  if (Math.Abs(p1.Value.Y - p2.Value.Y) >= SystemParameters.MinimumVerticalDragDistance)
                        return true;

                  return false;
            }

            private void HandleMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
            {
                  Point mousePoint = e.GetPosition(this);

                  if (GetNodeAt(mousePoint) != null)
                  {
                        if (Mouse.LeftButton == MouseButtonState.Pressed)
                        {
                              // All four conditions must hold before a drag starts: the cursor is
                              // over a node, the left button is down, the move has passed the drag
                              // distance and this tree has captured the mouse.
                              if (MoveTooFarAway(mousePoint, m_MouseDownPoint))
                              {
                                    if (Mouse.Captured == this)
                                    {
                                          // The drag is queued on the UI synchronization context,
                                          // so DoDragDrop runs on the dispatcher thread after this
                                          // handler returns.
                                          Task.Factory.StartNew(DoJerkyDragDrop, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                                    }
                              }
                        }
                  }
            }

            /// <summary>
            /// The flag is true only while HandleSelectedNodesCollectionChanged writes
            /// SelectedItems, so OnSelectedItemsPropertyChanged ignores those writes.
            /// </summary>
            bool bTreeListChanged = false;

            private void HandleSelectedNodesCollectionChanged(object sender, NodeSelectionEventArgs e)
            {
                  bTreeListChanged = true;

                  try
                  {
                        // The three cases cover null to list, list to null and list to list. When
                        // both sides are null nothing is written.
                        var select = SelectedItems == null && e.CurrentSelectedNodes != null;
                        var unselect = SelectedItems != null && e.CurrentSelectedNodes == null;
                        var reselect = SelectedItems != null && e.CurrentSelectedNodes != null;

                        if (select)
                        {
                              SelectedItems = e.CurrentSelectedNodes.Select(p => p.Data).ToList();
                        }
                        else if (unselect)
                        {
                              SelectedItems = null;
                        }
                        else if (reselect)
                        {
                              // A new list is assigned only when the contents differ, so a bound
                              // list with equal contents is not replaced.
                              if (!Check(e.CurrentSelectedNodes.Select(p => p.Data).ToList(), SelectedItems))
                              {
                                    SelectedItems = e.CurrentSelectedNodes.Select(p => p.Data).ToList();
                              }
                        }

                        // The tree scrolls only when neither the first nor the last selected node
                        // is among the visible nodes, and it then scrolls to the first one.
                        NodesPanel xrp = SelectedNodesPanel;

                        if ((xrp != null) && xrp.VisibleNodes.IsAny())
                        {
                              if (e.CurrentSelectedNodes.IsAny())
                              {
                                    if (!xrp.VisibleNodes.Contains(e.CurrentSelectedNodes.FirstOrDefault()))
                                    {
                                          if (!xrp.VisibleNodes.Contains(e.CurrentSelectedNodes.LastOrDefault()))
                                          {
                                                ScrollIntoExpandedRegion(e.CurrentSelectedNodes.FirstOrDefault());
                                          }
                                    }
                              }
                        }
                  }
                  finally
                  {
                        // The flag is reset in finally, so an exception cannot leave the property
                        // callback disabled.
                        bTreeListChanged = false;
                  }
            }

            /// <summary>
            /// The check compares contents as sets, ignoring order. [x,y] and [y,x] give an
            /// intersection of 2 and return true. [x,x] and [x,y] have equal counts, but Intersect
            /// drops the duplicate, leaving 1, so the result is false.
            /// </summary>
            bool Check(IList<object> a, IList<object> b)
            {
                  if (a.Count != b.Count)
                        return false;

                  List<object> common = a.Intersect(b).ToList();

                  if (common.Count == a.Count)
                  {
                        // The counts are already equal at this point, so this always returns true.
                        return common.Count == b.Count;
                  }

                  return false;
            }

            private void DoJerkyDragDrop()
            {
                  // The event is copied to a local before the null check. With no subscribers, no
                  // drag starts.
                  GetDragDataHandler action = GetDragData;

                  if (action != null)
                  {
                        DragDropEventArgs ddea = new DragDropEventArgs();

                        action.Invoke(this, ddea);

                        if (ddea.Data == null)
                        {
                              ddea.Data = new DataWrapper();
                        }

                        // DoDragDrop blocks until the drop ends, and it allows every effect. Its
                        // result is not used.
                        System.Windows.DragDropEffects ddeResult = System.Windows.DragDrop.DoDragDrop(this, ddea.Data, System.Windows.DragDropEffects.All);
                        // dde_result is None if not drag'n'dropped on a valid destination
                  }
            }

            private XamDataTreeNode GetNodeAt(Point point)
            {
                  // The point must be relative to this tree. A hit outside any node's control, or
                  // no hit at all, gives null.
                  var hitTestResult = VisualTreeHelper.HitTest(this, point);

                  if (hitTestResult == null)
                        return (null);

                  var controlElement = hitTestResult.VisualHit.FindParent<XamDataTreeNodeControl>();

                  if (controlElement == null)
                        return (null);

                  var node = controlElement.Node;

                  return node;
            }

            /// <summary>
            /// Scrolls the specified node into view, so that the node is visible.
            /// </summary>
            /// <param name="selectedNode"></param>
            public void ScrollToNode(XamDataTreeNode selectedNode)
            {
                  // Keyboard focus is saved here and restored in finally, so selecting the node
                  // does not move focus away from the element that had it.
                  var hasFocus = Keyboard.FocusedElement;

                  try
                  {
                        this.ActiveNode = selectedNode;

                        selectedNode.IsActive = true;

                        // The scroll is queued at Background priority, so it runs after the
                        // selection and layout updates below have been processed.
                        Dispatcher.BeginInvoke(new Action(() => ScrollIntoExpandedRegion(selectedNode)), DispatcherPriority.Background);

                        SelectionSettings.SelectedNodes.Clear();

                        selectedNode.IsSelected = true;

                        UpdateLayout();
                  }
                  catch (System.Exception ex)
                  {
                        // A null node throws at the IsActive assignment; the exception is logged
                        // here and focus is still restored.
                        Debug.Error(ex, string.Format("CustXamDataTree.ScrollToNode {0}", selectedNode));
                  }
                  finally
                  {
                        Keyboard.Focus(hasFocus);
                  }
            }

            /// <summary>
            /// The offset moves by node rows, not pixels. With 20 visible nodes, a node at index 2
            /// and Value 40 gives max(Minimum, 40 - 10 - 2) = 28; a node at index 17 (above 20 - 6)
            /// gives min(Maximum, 40 + 17 - 10) = 47. Indexes 5 through count - 6 leave the offset
            /// unchanged. A node not visible (-1) is centred on its row among the expanded nodes,
            /// e.g. row 90 gives 90 - 10 = 80.
            /// </summary>
            private void ScrollIntoExpandedRegion(XamDataTreeNode node)
            {
                  // The count and index come from the nodes currently realized in the panel. count
                  // / 2 is integer division, so 21 visible nodes give 10.
                  Int32 count = SelectedNodesPanel.VisibleNodes.Count;

                  Int32 selectedIndex = SelectedNodesPanel.VisibleNodes.IndexOf(node);

                  var scrollBar = VerticalScrollBar;

                  Double offset = scrollBar.Value;

                  if (selectedIndex < 0)   // Not visible
                  {
                        // Children are yielded only for expanded nodes, so row is the node's
                        // position among the nodes that can show.
                        Int32 row = Nodes.Traverse<XamDataTreeNode>(n => n.IsExpanded ? n.Nodes : Enumerable.Empty<XamDataTreeNode>()).IndexOf(node);
                        // When the node is not found among them, the row is -1 and the offset
                        // keeps the current Value.
                        if (row >= 0)
                              offset = Math.Min(scrollBar.Maximum, Math.Max(scrollBar.Minimum, row - count / 2));
                  }
                  else if (selectedIndex < 5)   // First items
                  {
                        offset = Math.Max(scrollBar.Minimum, scrollBar.Value - count / 2 - selectedIndex);
                  }
                  else if (selectedIndex > count - 6)   // Last items
                  {
                        offset = Math.Min(scrollBar.Maximum, scrollBar.Value + selectedIndex - count / 2);
                  }

                  // The value is written even when the offset is unchanged.
                  scrollBar.Value = offset;
            }

            protected XamDataTreeNode XamDataTreeNodeFromData(ITreeNode data)
            {
                  // Null data returns null. Otherwise the result is the first node AllNodes yields
                  // for the single-item array, or null if it yields none.
                  return data == null ? null : this.AllNodes(new ITreeNode[] { data }, true).FirstOrDefault<XamDataTreeNode>();
            }
      }
}
