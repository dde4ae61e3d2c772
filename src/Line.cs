using System.Collections.Generic;

namespace LorneDex
{
    /// <summary>
    /// One line of the box with its parties. The Is...Unknown flags start true: each one still
    /// true makes the main window send that inquiry to the box.
    /// </summary>
    public class Line
    {
        public int ID { get; set; }
        public List<LineParty> LstLineParties { get; private set; }
        public string RegisteredName { get; set; } = string.Empty;
        public string Comments { get; set; } = string.Empty;
        public string CallForwardingNumber { get; set; } = string.Empty;
        public string CallForwardingErrorMsg { get; set; } = string.Empty;
        public LineRegistryStatus EnLineRegistryStatus { get; set; }
        public CallForwardingType EnCallForwardingType { get; set; }
        public DNDStatus DndStatus { get; set; }
        public bool CallForwardingNotification { get; set; }

        public bool IsRegnameUnknown { get; set; } = true;
        public bool IsActivePartiesUnknown { get; set; } = true;
        public bool IsCallForwardStatusUnknown { get; set; } = true;
        public bool IsRegStatusUnknown { get; set; } = true;
        public bool IsHookStatusUnknown { get; set; } = true;
        public bool IsHookDurationUnknown { get; set; } = true;
        public bool IsDirectionUnknown { get; set; } = true;
        public bool IsDigitsDialedSinceOffHookUnknown { get; set; } = true;
        public bool IsCallerIDUnknown { get; set; } = true;

        public Line()
        {
            LstLineParties = new List<LineParty>();
        }

        /// <summary>
        /// Appends a party whose ID is its position + 1.
        /// </summary>
        public void AddNewLineParty()
        {
            LstLineParties.Add(new LineParty() { ID = LstLineParties.Count + 1 });
        }

        /// <summary>
        /// Every party is IDLE, NOTINITIALIZED or CFW.
        /// </summary>
        public bool IsLineIdleState()
        {
            foreach (var party in LstLineParties)
            {
                if (!IsIdle(party.EnLinePartyState))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// A party hears dial tone or is dialing, also while transferring; partyId is its ID, or -1.
        /// </summary>
        public bool IsLineOffHookState(out int partyId)
        {
            partyId = -1;
            foreach (var party in LstLineParties)
            {
                if (IsOffHook(party.EnLinePartyState))
                {
                    partyId = party.ID;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A party is in any state that is neither idle nor off hook.
        /// </summary>
        public bool IsLineInActiveState()
        {
            foreach (var party in LstLineParties)
            {
                if (!IsIdle(party.EnLinePartyState) && !IsOffHook(party.EnLinePartyState))
                    return true;
            }

            return false;
        }

        static bool IsIdle(LinePartyState enState)
        {
            return enState == LinePartyState.enIDLE || enState == LinePartyState.enNOTINITIALIZED || enState == LinePartyState.enCFW;
        }

        static bool IsOffHook(LinePartyState enState)
        {
            switch (enState)
            {
                case LinePartyState.enDIAL_TONE:
                case LinePartyState.enDIALING:
                case LinePartyState.enTRANSFERRING_DIAL_TONE:
                case LinePartyState.enTRANSFERRING_DIALING:
                case LinePartyState.enBLIND_TRANSFERRING_DIAL_TONE:
                case LinePartyState.enBLIND_TRANSFERRING_DIALING:
                    return true;
                default:
                    return false;
            }
        }
    }
}
