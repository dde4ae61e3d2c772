namespace LorneDex
{
    /// <summary>
    /// One party of a line. ID is the box's 1-based party number. A new party is NOTINITIALIZED,
    /// not IDLE, so the telco parser can tell a fresh line.
    /// </summary>
    public class LineParty
    {
        LinePartyState _enLinePartyState = LinePartyState.enNOTINITIALIZED;

        public int ID { get; set; }

        /// <summary>
        /// The setter keeps the state it replaces in EnLinePartyStatePreviouse.
        /// </summary>
        public LinePartyState EnLinePartyState
        {
            get { return _enLinePartyState; }
            set
            {
                EnLinePartyStatePreviouse = _enLinePartyState;
                _enLinePartyState = value;
            }
        }

        public LinePartyState EnLinePartyStatePreviouse { get; private set; } = LinePartyState.enNOTINITIALIZED;
        public string CallParty { get; set; } = string.Empty;
        public long Digit { get; set; } = -1;
        public int LinePartyActiveDuration { get; set; }
        public int LinePartyHoldDuration { get; set; }
        public bool IsRedialed { get; set; }
    }
}
