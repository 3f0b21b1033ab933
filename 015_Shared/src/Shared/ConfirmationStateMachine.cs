using System.Collections.Generic;
using System.Linq;
using Utility;
using Utility.Helpers;

namespace Shared
{
    /// <summary>
    /// Tracks a trend signal through Neutral, EarlyDetection and Confirmation, one Transition call
    /// per period with that period's events.
    /// </summary>
    public class ConfirmationStateMachine
    {
        public enum Events
        {
            Nothing,
            Detected,               // early detection trigger
            Confirmed,              // model specific trigger
            Break,                  // Trend Broken, 
            EndDetected,            // possible end of detection/confirmation interval
            RSIConfirm,             // rsi confirmation
            NeuralIndexConfirm,     // neural index confirmation
            DetectionBreak,         // Detection Break
        }

        // actual confirmation states
        public enum States
        {
            Neutral,
            EarlyDetection,            // early detection reading      
            Confirmation               // model specific reading
        }

        // states that combine to become a reading, no detection here
        // must track substate to track partialConfirmationState as all states can flip from neutrals.
        // ui will control, who checks for this
        public enum PartialConfirmationStates
        {
            Neutral,
            RSIConfirmation,              // rsi confirmation - must track substate to track partialConfirmationState as all states can flip from neutrals.
            NeuralIndexConfirmation,      // neural index confirmation
            Confirmation,                 // confirmation of all states
        }

        // where we keep track of the state
        public States State { get; private set; }
        // substate is internal for optional tracking
        private States SubState { get; set; }
        // partial confirmation state is set from outside only
        private PartialConfirmationStates PartialConfirmationState { get; set; }

        /// <summary>
        /// true if we need to track substate
        /// </summary>
        private bool TrackSubstate { get; set; }

        /// <summary>
        /// true if we need to track PartialConfirmationState
        /// </summary>
        private bool TrackPartialConfirmationState { get; set; }

        private int BreakDetectionDays { get; set; }
        private int InDetectionBreakDays { get; set; }

        /// <summary>
        /// A breakDetectionDays of 0 or 1 breaks an early-detection trend on its first Break.
        /// </summary>
        public ConfirmationStateMachine(bool trackSubstate, bool trackPartialConfirmationState, int breakDetectionDays)
        {
            this.TrackSubstate = trackSubstate;
            this.TrackPartialConfirmationState = trackPartialConfirmationState;
            this.BreakDetectionDays = breakDetectionDays;
        }

        /// <summary>
        /// Feed events in time order, one list per period. The break counter only counts
        /// consecutive periods, so skipping a period changes when a trend breaks.
        /// </summary>
        public void Transition(List<Events> events, bool startInConfirmation)
        {
            // A period with neither DetectionBreak nor Break ends a run of break days. This runs
            // before the empty check, so an empty list also resets the run.
            if (InDetectionBreakDays > 0 && !events.Contains(Events.DetectionBreak) && !events.Contains(Events.Break))
            {
                InDetectionBreakDays = 0;
            }

            if (events.IsNone())
                return;

            // Substate and partial confirmation are updated first, so the checks below already see
            // this period's Detected, EndDetected and confirm events.
            TransitionSubstate(events);

            if (events.Contains(Events.Break))
            {
                if (State == States.Confirmation)
                {
                    // A confirmed trend falls back to early detection only when substate tracking
                    // is on and a Detected has come since the last EndDetected or confirmation.
                    // Otherwise SubState stays Neutral and the trend breaks.
                    if (SubState == States.EarlyDetection)
                    {
                        // If in EarlyDetection, go to EarlyDetection
                        State = States.EarlyDetection;
                    }
                    else
                    {
                        // if in confirmation... break the trend.
                        BreakTrends();
                    }
                }
                else
                {
                    // Need BreakDetectionDays breaks to break early detection trends.
                    InDetectionBreakDays++;
                    // With BreakDetectionDays = 3, the third consecutive break day breaks the
                    // trend.
                    if (InDetectionBreakDays >= BreakDetectionDays)
                    {
                        BreakTrends();
                    }
                }
            }
            else
            {
                // A DetectionBreak only extends a run that a Break has already started. It never
                // starts a run, and it counts only while in EarlyDetection.
                if (BreakDetectionDays > 1 && InDetectionBreakDays  > 0 && State == States.EarlyDetection && events.Contains(Events.DetectionBreak))
                {
                    InDetectionBreakDays++;
                    if (InDetectionBreakDays >= BreakDetectionDays)
                    {
                        BreakTrends();
                        return;
                    }
                }

                if (events.Contains(Events.Detected))
                {
                    if (State == States.Neutral)
                    {
                        State = States.EarlyDetection;
                        // Returning here stops a Confirmed in the same period from going straight
                        // from Neutral to Confirmation, unless the caller asks to start in
                        // confirmation.
                        if (!startInConfirmation)
                        {
                            return;
                        }
                    }
                }

                if (events.Contains(Events.Confirmed))
                {
                    if (State == States.EarlyDetection)
                    {
                        State = States.Confirmation;
                        // Entering confirmation clears the substate and partial progress, so a
                        // later Break needs a fresh Detected to fall back to EarlyDetection.
                        SubState = States.Neutral;
                        PartialConfirmationState = PartialConfirmationStates.Neutral;
                    }
                }

                // Partial confirmation needs both an RSI and a neural index confirm, from the same
                // or separate periods. It then promotes early detection to Confirmation, and
                // promotes Neutral only when startInConfirmation is set.
                if (PartialConfirmationState == PartialConfirmationStates.Confirmation)
                {
                    if (State == States.EarlyDetection || (State == States.Neutral && startInConfirmation))
                    {
                        State = States.Confirmation;
                        PartialConfirmationState = PartialConfirmationStates.Neutral;
                    }
                }
            }
        }

        private void BreakTrends()
        {
            State = States.Neutral;
            SubState = States.Neutral;
            PartialConfirmationState = PartialConfirmationStates.Neutral;
            InDetectionBreakDays = 0;
        }

        /// <summary>
        /// When both confirm events arrive together, only NeuralIndexConfirm is applied in that
        /// period. Full partial confirmation then needs an RSIConfirm in a later period.
        /// </summary>
        private void TransitionSubstate(List<Events> events)
        {
            if (events.IsNone())
                return;

            if (TrackSubstate)
            {
                // Detected takes precedence over EndDetected when both come in the same period.
                if (events.Contains(Events.Detected))
                {
                    SubState = States.EarlyDetection;
                }
                else if (events.Contains(Events.EndDetected))
                {
                    SubState = States.Neutral;
                }
            }

            if (TrackPartialConfirmationState)
            {
                if (events.Contains(Events.NeuralIndexConfirm))
                {
                    if (PartialConfirmationState == PartialConfirmationStates.Neutral)
                    {
                        PartialConfirmationState = PartialConfirmationStates.NeuralIndexConfirmation;
                    }
                    else
                    if (PartialConfirmationState == PartialConfirmationStates.RSIConfirmation)
                    {
                        PartialConfirmationState = PartialConfirmationStates.Confirmation;
                    }

                }
                else
                {
                    if (events.Contains(Events.RSIConfirm))
                    {
                        if (PartialConfirmationState == PartialConfirmationStates.Neutral)
                        {
                            PartialConfirmationState = PartialConfirmationStates.RSIConfirmation;
                        }
                        else
                        if (PartialConfirmationState == PartialConfirmationStates.NeuralIndexConfirmation)
                        {
                            PartialConfirmationState = PartialConfirmationStates.Confirmation;
                        }

                    }
                }
            }
        }
    }
}
