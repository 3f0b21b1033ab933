/*
 * A trade-status machine that starts flat, opens a long or short position only from flat, closes
 * each only with its matching exit, and throws on any other action.
 */
using System;
using System.Collections.Generic;
using Shared;

namespace TaldaDex.Code
{
    public class TradeStatusStateMachine : StateMachine<TradeStatus, TradeAction>
	{
        /// <summary>
        /// One static table is shared by every instance.
        /// </summary>
        private static Dictionary<(TradeStatus State, TradeAction Action), TradeStatus> transitions = new Dictionary<(TradeStatus State, TradeAction Action), TradeStatus>
		{
            {(TradeStatus.NotInTrade, TradeAction.Buy), TradeStatus.InLongTrade},
            {(TradeStatus.NotInTrade, TradeAction.Short), TradeStatus.InShortTrade},
            {(TradeStatus.InLongTrade, TradeAction.Sell), TradeStatus.NotInTrade},
            {(TradeStatus.InShortTrade, TradeAction.CoverShort), TradeStatus.NotInTrade}
		};

		public TradeStatusStateMachine() : base(TradeStatus.NotInTrade, TradeStatusStateMachine.transitions, true)
		{
		}
	}
}
