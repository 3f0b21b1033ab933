/*
 * Edits contract rollover rules per tree node and holds the changes in memory until Save writes
 * them. When CurrentContract changes, the callback first records the option chosen for the node
 * being left. It then looks up the new node's rule, checking pending overrides before stored
 * settings, rebuilds Options seeded from that rule, and sets CurrentOption to the rule's type, or
 * to null when the node inherits. Changes to CurrentOption refresh InfoText and IsButtonEnabled.
 * Save records the node still shown, writes every override into the settings loaded at
 * construction, persists them and raises the market view change notice.
 */
using DataModel;
using ModelView.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Utility.Helpers;
using ViewMarket = ModelView.Models.ViewMarket;

namespace ModelView.Views.Rollover
{
    /// <summary>
    /// Interaction logic for RolloverPropertyControl.xaml
    /// </summary>
    public partial class RolloverPropertyControl : UserControl
    {
        /// <summary>
        /// Loaded once in the constructor; GetParam reads from this object and Save writes
        /// overrides back into the same object before persisting it.
        /// </summary>
        RolloverSettings Rollovers;

        /// <summary>
        /// Overrides of contract rollover settings
        /// </summary>
        readonly Dictionary<ITreeNode, IRolloverParam> Overrides = new Dictionary<ITreeNode, IRolloverParam>();

        public static readonly DependencyProperty OptionsProperty = DependencyProperty.Register("Options",
                typeof(IEnumerable<IRolloverParam>),
                typeof(RolloverPropertyControl));

        /// <summary>
        /// Holds only the Type of the chosen rule; SaveOverride finds the concrete instance, with
        /// its Days or Day value, in Options by that type.
        /// </summary>
        public static readonly DependencyProperty CurrentOptionProperty = DependencyProperty.Register("CurrentOption",
                typeof(Type),
                typeof(RolloverPropertyControl), new PropertyMetadata(null, (a, b) => OnCurrentOptionChanged(a as RolloverPropertyControl, b)));

        public static readonly DependencyProperty CurrentContractProperty = DependencyProperty.Register("CurrentContract",
                        typeof(ITreeNode),
                        typeof(RolloverPropertyControl), new PropertyMetadata(null, (a, b) => OnCurrentContractChanged(a as RolloverPropertyControl, b)));

        public static readonly DependencyProperty IsButtonEnabledProperty = DependencyProperty.Register("IsButtonEnabled",
                typeof(bool),
                typeof(RolloverPropertyControl), new PropertyMetadata(true));

        public static readonly DependencyProperty InfoTextProperty = DependencyProperty.Register("InfoText",
                typeof(string),
                typeof(RolloverPropertyControl), new PropertyMetadata(""));

        public RolloverPropertyControl()
        {
            InitializeComponent();

            Rollovers = RolloverHelper.GetRollovers();

            // No node is selected yet, so the list starts with the default values of 1 day and day
            // 20.
            Options = GetOptions();
        }

        public void Save()
        {
            // The node on screen is only captured when the selection moves away, so it is recorded
            // here first, or its last edit would be lost.
            SaveOverride(CurrentContract);
            
            // With no overrides, nothing is persisted and no change notice is raised.
            if (Overrides.Count == 0) return;

            foreach (var kvp in Overrides)
            {
                // Keys are never null or ViewSymbol, because SaveOverride skips those before
                // adding an entry.
                Tuple<byte, long> type = InferNodeTypeAndId(kvp.Key);
                RolloverHelper.Save(Rollovers, type.Item1, type.Item2, kvp.Value);
            }

            RolloverHelper.SaveRollovers(Rollovers);
            ApplicationContext.Instance.RaiseMarketViewCriteriaChanged();
        }

        /// <summary>
        /// Determines the node type and id of the specified node
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public Tuple<byte, long> InferNodeTypeAndId(ITreeNode node)
        {
            // A ViewCategoryType maps to (0, 0), a category to (1, Id) and a market to (2,
            // MarketId); RegisterDefaultViewModelCategory reads the stored rule through the same
            // (0, 0) pair.
            ViewCategoryType type = node as ViewCategoryType;
            ViewCategory category = node as ViewCategory;
            ViewMarket market = node as ViewMarket;

            if (type != null)
                return Tuple.Create((byte)0, 0L);
            else if (category != null)
                return Tuple.Create((byte)1, category.Id);
            else if (market != null)
                return Tuple.Create((byte)2, market.MarketId);

            throw new ArgumentException("Unknown node type");
        }

        List<IRolloverParam> GetOptions(IRolloverParam defaultRollover = null)
        {
            // Each option is a fresh instance, so values edited in the list belong to the node
            // being shown; only a default of matching type passes its number on. Example: a stored
            // 5-day rule yields FirstDay, DaysBefore(5) and DayOfPreviousMonth(20).
            RolloverParamsDayOfPreviousMonth dayOfPreviousMonth = defaultRollover as RolloverParamsDayOfPreviousMonth;
            RolloverParamsDaysBeforeExpration daysBeforeExpiration = defaultRollover as RolloverParamsDaysBeforeExpration;

            var options = new List<IRolloverParam>();

            options.Add(new RolloverParamsFirstDayOfExpirationMonth());

            RolloverParamsDaysBeforeExpration newDaysBeforeExpiration = new RolloverParamsDaysBeforeExpration();
            newDaysBeforeExpiration.Days = daysBeforeExpiration == null ? 1 : daysBeforeExpiration.Days;
            options.Add(newDaysBeforeExpiration);

            RolloverParamsDayOfPreviousMonth newDayOfPreviousMonth = new RolloverParamsDayOfPreviousMonth();
            newDayOfPreviousMonth.Day = dayOfPreviousMonth == null ? 20 : dayOfPreviousMonth.Day;
            options.Add(newDayOfPreviousMonth);

            return options;
        }

        public IEnumerable<IRolloverParam> Options
        {
            get { return (IEnumerable<IRolloverParam>)GetValue(OptionsProperty); }
            set { SetValue(OptionsProperty, value); }
        }

        static void OnCurrentOptionChanged(RolloverPropertyControl control, DependencyPropertyChangedEventArgs e)
        {
            // A null new value means the node now inherits, so the text switches to the parent's
            // rule; the button is enabled only for a node that has its own rule and is not a
            // ViewCategoryType.
            control.InfoText = control.GetSelectedRolloverParams(control.CurrentContract, e.NewValue == null);
            control.IsButtonEnabled = e.NewValue != null && !(control.CurrentContract is ViewCategoryType);
        }

        public Type CurrentOption
        {
            get { return (Type)GetValue(CurrentOptionProperty); }
            set { SetValue(CurrentOptionProperty, value); }
        }

        public ITreeNode CurrentContract
        {
            get { return (ITreeNode)GetValue(CurrentContractProperty); }
            set { SetValue(CurrentContractProperty, value); }
        }

        static void OnCurrentContractChanged(RolloverPropertyControl control, DependencyPropertyChangedEventArgs e)
        {
            // Order matters: the old node's choice is read from the current Options before
            // DisplaySelectedRolloverParam replaces them with the new node's list.
            control.SaveOverride(e.OldValue as ITreeNode);
            control.DisplaySelectedRolloverParam(e.NewValue as ITreeNode);
        }

        private void SaveOverride(ITreeNode oldContract)
        {
            // ViewSymbol nodes carry no rule, so they are never stored.
            if (oldContract == null || oldContract is ViewSymbol)
                return;

            // This is null when CurrentOption is null, which stores the node as inheriting; an
            // existing entry is overwritten so the latest choice wins.
            var option = Options.FirstOrDefault(a => a.GetType() == CurrentOption);
            if (Overrides.ContainsKey(oldContract))
                Overrides[oldContract] = option;
            else
                Overrides.Add(oldContract, option);
        }

        private void DisplaySelectedRolloverParam(ITreeNode node)
        {
            if (node == null)
                return;

            if (node is ViewCategoryType)
            {
                // Runs before GetParam so that a default added here is already among the overrides
                // when the rule is looked up.
                RegisterDefaultViewModelCategory(node);
            }

            IRolloverParam rolloverParam = GetParam(node);
            Options = GetOptions(rolloverParam);

            if (rolloverParam != null)
                CurrentOption = rolloverParam.GetType();
            else
                CurrentOption = null;

            InfoText = GetSelectedRolloverParams(node, CurrentOption == null);
            IsButtonEnabled = CurrentOption != null && !(node is ViewCategoryType);
        }

        private IRolloverParam GetParam(ITreeNode node)
        {
            if (node == null || node is ViewSymbol)
                return null;

            IRolloverParam data;

            // Pending edits take precedence over saved settings, so revisiting a node shows the
            // user's last choice rather than the stored one.
            if (Overrides.ContainsKey(node))
                data = Overrides[node];
            else
            {
                Tuple<byte, long> type = InferNodeTypeAndId(node);
                data = RolloverHelper.GetRolloverParam(Rollovers, type.Item1, type.Item2);
            }

            return data;
        }

        private string GetSelectedRolloverParams(ITreeNode treeNode, bool inherited)
        {
            // Checks run in order, and a node with its own rule gets empty text; only inheriting
            // nodes get a "Forced From" description.
            if (treeNode is ViewSymbol)
                return "Does Not Apply";

            if (treeNode is ViewCategoryType)
                return "";

            if (!inherited)
                return "";

            // A market falls back to its category's rule and then to the category's parent, but it
            // always names the category. Example: a market under "Energy", where neither has a
            // rule and the parent has a 3-day rule, gives "(Forced From 3 Day(s) or Less Before
            // Expiration - Energy)".
            if (treeNode is ViewMarket)
            {
                ViewCategory category = treeNode.Parent as ViewCategory;
                IRolloverParam parent = GetParam(category);
                String categoryName = category.Name;
                if (parent == null)
                    parent = GetParam(category.Parent);

                return string.Format("(Forced From {0} - {1})",
                        GetDescription(parent),
                        categoryName);
            }

            // Other nodes look only at their direct parent; a parent without a rule gives
            // "Unknown" through GetDescription.
            return string.Format("(Forced From {0})", GetDescription(GetParam(treeNode.Parent)));
        }

        private string GetDescription(IRolloverParam parent)
        {
            RolloverParamsFirstDayOfExpirationMonth first = parent as RolloverParamsFirstDayOfExpirationMonth;
            RolloverParamsDayOfPreviousMonth dayOfPreviousMonth = parent as RolloverParamsDayOfPreviousMonth;
            RolloverParamsDaysBeforeExpration daysBeforeExpiration = parent as RolloverParamsDaysBeforeExpration;

            if (first != null)
                return "First Business Day of Expiration Month";
            if (dayOfPreviousMonth != null)
                return string.Format("Business Day {0} Previous Month", dayOfPreviousMonth.Day);
            if (daysBeforeExpiration != null)
                return string.Format("{0} Day(s) or Less Before Expiration", daysBeforeExpiration.Days);

            // Reached for a null rule or a rule of any other type.
            return "Unknown";
        }

        private void RegisterDefaultViewModelCategory(ITreeNode node)
        {
            // A stored (0, 0) rule or an existing pending override wins. Otherwise the
            // application's configured day count becomes an override, which Save persists like any
            // other.
            if (RolloverHelper.GetRolloverParam(Rollovers, 0, 0) != null)
                return;

            if (Overrides.ContainsKey(node))
                return;

            RolloverParamsDaysBeforeExpration daysBeforeExpiration = new RolloverParamsDaysBeforeExpration();
            daysBeforeExpiration.Days = ApplicationContext.Instance.FuturesNumberOfDaysPriorToContractExpirationBeforeSwitching;
            Overrides.Add(node, daysBeforeExpiration );
        }

        private void HandleOptionSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The rule picked in the list becomes the node's own rule.
            if (e.AddedItems.Count > 0)
                CurrentOption = e.AddedItems[0].GetType();
        }

        private void ResetToParent_Click(object sender, RoutedEventArgs e)
        {
            // Null marks the node as inheriting; it is stored that way when the selection moves or
            // Save runs, and OnCurrentOptionChanged updates the text and button.
            CurrentOption = null;
        }

        #region properties

        public bool IsButtonEnabled
        {
            get { return (bool)GetValue(IsButtonEnabledProperty); }
            set { SetValue(IsButtonEnabledProperty, value); }
        }

        public string InfoText
        {
            get { return (string)GetValue(InfoTextProperty); }
            set { SetValue(InfoTextProperty, value); }
        }

        #endregion

        internal bool HasParams()
        {
            return Overrides.IsAny();
        }
    }
}
