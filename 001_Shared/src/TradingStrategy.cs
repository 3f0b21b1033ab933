using System.Collections.Generic;
using System.Linq;
using Utility.Helpers;

namespace Shared {
  public class StrategyStep {
    public int BarIndex { get; set; }
    public int StopLossBarIndex { get; set; }
    public TradeAction Action { get; set; }
    public float Price { get; set; }
    /// <summary>
    /// NaN stands for no stop loss, which is also the default in AppendStep.
    /// </summary>
    public float StopLoss { get; set; } = float.NaN;
    /// <summary>
    /// The step's short and long scores, which the chart shows with the strategy's state; NaN
    /// when the strategy gives none.
    /// </summary>
    public float ShortScoreValue { get; set; } = float.NaN;
    public float LongScoreValue { get; set; } = float.NaN;
    public TradingStrategy Strategy { get; set; }

    /// <summary>
    /// Returns null when this step is not attached to a strategy.
    /// </summary>
    public StrategyStep GetCorrespondingClosingStep() {
      return Strategy?.GetCorrespondingClosingStep(this);
    }
  }

  /// <summary>
  /// Steps alternate between an opening action and its matching close, starting with Buy or Short.
  /// AppendStep enforces this order.
  /// </summary>
  public class TradingStrategy {
    public List<StrategyStep> Steps { get; set; } = new List<StrategyStep>();

    public StrategyStep GetCorrespondingClosingStep(StrategyStep step) {
      if (!IsOpeningAction(step.Action)) {
        return null;
      }
      // Returns the first later step with the opposite action, e.g. Buy at bar 5 matches Sell at
      // bar 9, or a Sell at bar 5 appended after it; null if the trade is still open.
      int stepPosition = Steps.IndexOf(step);
      return Steps.Skip(stepPosition + 1).FirstOrDefault(next => next.BarIndex >= step.BarIndex && next.Action == GetOppositeAction(step.Action));
    }

    /// <summary>
    /// Only an opening action is allowed when the list is empty or the last position is closed.
    /// While a position is open, only its exact close is allowed.
    /// </summary>
    public bool CanAppendAction(TradeAction action) {
      StrategyStep last = Steps.LastOrDefault();
      if (last == null) {
        return IsOpeningAction(action);
      }
      if (IsOpeningAction(last.Action)) {
        return action == GetOppositeAction(last.Action);
      }
      return IsOpeningAction(action);
    }

    public bool AppendStep(int index, TradeAction action, float stepPrice = float.NaN, float stopLoss = float.NaN, int stopLossIndex = 0) {
      // A negative bar index, or an action that would break the alternation, is refused and
      // nothing is added.
      if (index < 0 || !CanAppendAction(action)) {
        return false;
      }
      Steps.Add(new StrategyStep {
        BarIndex = index,
        StopLossBarIndex = stopLossIndex,
        Action = action,
        StopLoss = stopLoss,
        Price = stepPrice,
        Strategy = this
      });
      return true;
    }

    /// <summary>
    /// Pairs each opening action with its closing action and the reverse; anything else maps to
    /// None.
    /// </summary>
    public static TradeAction GetOppositeAction(TradeAction action) {
      switch (action) {
        case TradeAction.Buy:
          return TradeAction.Sell;
        case TradeAction.Sell:
          return TradeAction.Buy;
        case TradeAction.Short:
          return TradeAction.CoverShort;
        case TradeAction.CoverShort:
          return TradeAction.Short;
        default:
          return TradeAction.None;
      }
    }

    public static bool IsOpeningAction(TradeAction action) {
      return action.In(TradeAction.Buy, TradeAction.Short);
    }

    public static bool IsClosingAction(TradeAction action) {
      return action.In(TradeAction.Sell, TradeAction.CoverShort);
    }
  }
}
