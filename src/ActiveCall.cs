/*
 * Holds the display and timing state of one phone call and keeps its status label, status icon and
 * timers in step with the line-party state. Setting EnLinePartyState under a lock picks the icon
 * from the hold, incoming or conference state and builds a label from the state's description; the
 * Is...State checks read the same state under that lock. Timers live in LstCallTimer, where the
 * Add methods place an active timer first and a hold timer second. The two Update methods take the
 * current time and rewrite the seconds and hh:mm:ss text of each matching timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace LorneDex
{
    public class ActiveCall
    {
        /// <summary>
        /// Renders a TimeSpan as hours, minutes and seconds with escaped colons, so 3725 seconds
        /// shows as 01:02:05. hh is only the hours component, so whole days are not part of this
        /// text.
        /// </summary>
        private static readonly string CALL_DURATION_FORMAT = "{0:hh\\:mm\\:ss}";

        public int ID { get; set;  }
        public int ContactId { get => _iContactId; set => _iContactId = value; }
        private int _iContactId = -1;

        public bool IsCallerIdentified { get => _bIsCallerIdentified; set => _bIsCallerIdentified = value; }
        private bool _bIsCallerIdentified;
        public string CallName { get; set; }
        public string CallPhoneType { get; set; }
        public string CompanyName { get; set; }

        /// <summary>
        /// Its a timestamp when the call is initiated.
        /// </summary>
        public DateTime CallInitiationTimeStamp { get => _dtCallInitiationTimeStamp; set => _dtCallInitiationTimeStamp = value; }

        public CallHistoryType EnCallHistoryType { get => _enCallHistoryType; set => _enCallHistoryType = value; }
        /// <summary>
        /// MinValue marks an initiation time that has not been set.
        /// </summary>
        private DateTime _dtCallInitiationTimeStamp = DateTime.MinValue;
        private CallHistoryType _enCallHistoryType = CallHistoryType.enUnknown;

        public string CallPhone { get; set; }

        public string CallStatus { get => _CallStatusLabel; set => _CallStatusLabel = value; }
        /// <summary>
        /// Defaults to the active label. The EnLinePartyState setter writes this field directly, so
        /// a value set through CallStatus lasts only until the next state change.
        /// </summary>
        string _CallStatusLabel = "CALL ACTIVE";

        public string CallStatusImagePath { get => _CallStatusImagePath; set => _CallStatusImagePath = value; }
        string _CallStatusImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_call_active.png";

        /// <summary>
        /// Reads the text of the first timer, which the Add methods make the active timer, and
        /// falls back to 00:00:00 when the list is empty. The getter overwrites the backing field
        /// on every read, so a value stored through the setter is replaced on the next read.
        /// </summary>
        public string CallTelcoTimer
        {
            get
            {
                if (_lstCallTimer.Count > 0)
                {
                    _CallTelcoTimer = _lstCallTimer[0].CallDuration;
                }
                else
                {
                    _CallTelcoTimer = "00:00:00";
                }
                return _CallTelcoTimer;
            }
            set => _CallTelcoTimer = value;
        }
        string _CallTelcoTimer = "00:00:00";


        /// <summary>
        /// Guards _enLinePartyState so the state and the icon and label derived from it change
        /// together. IsHoldState re-enters this lock from inside the setter, which Monitor allows
        /// on the same thread.
        /// </summary>
        private readonly object _enLinePartyStateLocker = new object();
        public LinePartyState EnLinePartyState
        {
            get
            {
                lock(_enLinePartyStateLocker)
                    return _enLinePartyState;
            }
            set
            {
                lock (_enLinePartyStateLocker)
                {
                    _enLinePartyState = value;
                    // Hold takes precedence. Any of the four hold variants, conference hold
                    // included, shows the held icon.
                    if (IsHoldState())
                    {
                        _CallStatusImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_call_held.png";
                    }
                    else
                    {
                        // Outside hold, incoming and conference states get their own icons, and
                        // every other state, active included, shows the active icon.
                        switch (_enLinePartyState)
                        {
                            case LinePartyState.enINCOMING:
                                _CallStatusImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_bb_newcall_normal.png";
                                break;
                            case LinePartyState.enCONFERENCE:
                                _CallStatusImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_bb_conferencer_normal.png";
                                break;
                            default:
                                _CallStatusImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_call_active.png";
                                break;
                        }
                    }
                    // The label comes from the state's description text. The three dial-tone
                    // descriptions are fixed, so DIAL_TONE stays on one line and the transferring
                    // variants break before DIAL_TONE rather than before TONE. Any other
                    // description has only its last underscore turned into a line break, so a
                    // description such as CONFERENCE_HOLD becomes CONFERENCE over HOLD.
                    var description = _enLinePartyState.GetDescription();
                    switch (description)
                    {
                        case "TRANSFERRING_DIAL_TONE":
                            _CallStatusLabel = "TRANSFERRING\nDIAL_TONE";
                            break;
                        case "DIAL_TONE":
                            _CallStatusLabel = "DIAL_TONE";
                            break;
                        case "BLIND_TRANSFERRING_DIAL_TONE":
                            _CallStatusLabel = "BLIND_TRANSFERRING\nDIAL_TONE";
                            break;
                        default:
                            _CallStatusLabel = ReplaceLastOccurrence(description, "_", "\n");
                            break;
                    }
                }
            }
        }

        private LinePartyState _enLinePartyState = LinePartyState.enNOTINITIALIZED;
        
        

        /// <summary>
        /// Replaces only the last match of Find and returns Source unchanged when Find is absent.
        /// For ON_HOLD_NOW with an underscore, Place is 7 and the result is ON_HOLD followed by NOW
        /// on a new line.
        /// </summary>
        public static string ReplaceLastOccurrence(string Source, string Find, string Replace)
        {
            int Place = Source.LastIndexOf(Find);
            if (Place == -1)
                return Source;

            return Source.Remove(Place, Find.Length).Insert(Place, Replace);
        }

        /// <summary>
        /// True for the four hold variants only. The state setter and both timer updates use it to
        /// choose the icon and to decide whether hold time runs.
        /// </summary>
        public bool IsHoldState()
        {
            lock(_enLinePartyStateLocker)
            {
                if (_enLinePartyState == LinePartyState.enHOLD ||
                   _enLinePartyState == LinePartyState.enTRANSFERRING_HOLD ||
                   _enLinePartyState == LinePartyState.enTRANSFER_HOLD ||
                   _enLinePartyState == LinePartyState.enCONFERENCE_HOLD)
                {
                    return true;
                }
            }
            return false;
        }
        public bool IsActiveState()
        {
            lock (_enLinePartyStateLocker)
            {
                return _enLinePartyState == LinePartyState.enACTIVE;
            }
        }
        /// <summary>
        /// A state counts as in progress unless it is in the listed set of idle, uninitialised,
        /// dial-tone, dialing, busy, ringing and incoming states, including their transfer
        /// variants. Active, hold, conference and any unlisted state therefore pass. The active
        /// timer advances only while this is true.
        /// </summary>
        public bool IsCallInProgress()
        {
            lock (_enLinePartyStateLocker)
            {
                if (_enLinePartyState != LinePartyState.enIDLE &&
                   _enLinePartyState != LinePartyState.enNOTINITIALIZED &&
                    _enLinePartyState != LinePartyState.enDIAL_TONE &&
                    _enLinePartyState != LinePartyState.enDIALING &&
                    _enLinePartyState != LinePartyState.enBUSY &&
                    _enLinePartyState != LinePartyState.enBLIND_TRANSFERRING_DIALING &&
                    _enLinePartyState != LinePartyState.enTRANSFERRING_DIALING &&
                    _enLinePartyState != LinePartyState.enTRANSFERRING_DIAL_TONE &&
                    _enLinePartyState != LinePartyState.enBLIND_TRANSFERRING_DIAL_TONE &&
                    _enLinePartyState != LinePartyState.enBLIND_TRANSFERRING_BUSY &&
                    _enLinePartyState != LinePartyState.enTRANSFERRING_BUSY &&
                    _enLinePartyState != LinePartyState.enRINGING &&
                    _enLinePartyState != LinePartyState.enBLIND_TRANSFERRING_RINGING &&
                    _enLinePartyState != LinePartyState.enTRANSFERRING_RINGING &&
                    _enLinePartyState != LinePartyState.enINCOMING
                    )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The setter writes only once. The first non-MinValue value sticks and later assignments
        /// are ignored, so repeated state events cannot restart the active duration. Assigning
        /// MinValue leaves the field writable.
        /// </summary>
        public DateTime CallStartTime
        {
            get => _dtCallStartTime;
            set
            {
                if (_dtCallStartTime == DateTime.MinValue)
                {
                    _dtCallStartTime = value;
                }
            }
        }
        private DateTime _dtCallStartTime = DateTime.MinValue;

        /// <summary>
        /// Seconds added to the active duration on every update.
        /// </summary>
        public int ActiveCallShift { get => _iActiveCallShift; set => _iActiveCallShift = value; }
        int _iActiveCallShift;

        /// <summary>
        /// Seconds of hold already elapsed. UpdateCallHoldTimer uses it once when it records the
        /// hold start and then resets it to 0.
        /// </summary>
        public int HoldCallShift { get => _iHoldCallShift; set => _iHoldCallShift = value; }
        int _iHoldCallShift;

        



        public List<CallTimer> LstCallTimer
        {
            get => _lstCallTimer;
            set => _lstCallTimer = value;
        }
        private List<CallTimer> _lstCallTimer = new List<CallTimer>();


        /// <summary>
        /// Adds the hold timer only when exactly one timer exists, so it lands after the active
        /// timer and repeated calls add no duplicate. With an empty list nothing is added. It
        /// starts as 00:00 until the first update rewrites it in hh:mm:ss.
        /// </summary>
        public void AddCallHoldTimer()
        {
            if (LstCallTimer.Count == 1)
            {
                CallTimer callTimer = new CallTimer();
                callTimer.CallDuration = "00:00";
                callTimer.ImageTimerPath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_ac_hold_time.png";
                callTimer.enTimerType = CallTimerType.enCallTymerHold;
                LstCallTimer.Add(callTimer);
            }
        }
        /// <summary>
        /// Adds the active timer only to an empty list, which keeps it at index 0 where
        /// CallTelcoTimer reads it.
        /// </summary>
        public void AddCallActiveTimer()
        {
            if (LstCallTimer.Count == 0)
            {
                CallTimer callTimer = new CallTimer();
                callTimer.CallDuration = "00:00";
                callTimer.ImageTimerPath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_ac_call_time.png";
                callTimer.enTimerType = CallTimerType.enCallTimerActive;
                LstCallTimer.Add(callTimer);
            }
        }
        /// <summary>
        /// Removing the hold entry leaves a single timer, so AddCallHoldTimer can add it again on
        /// the next hold.
        /// </summary>
        public void RemoveCallHoldTimer()
        {
            LstCallTimer.RemoveAll(item => item.enTimerType == CallTimerType.enCallTymerHold);
        }
        public void RemoveCallActiveTimer()
        {
            LstCallTimer.RemoveAll(item => item.enTimerType == CallTimerType.enCallTimerActive);

        }

        /// <summary>
        /// The duration is dtNow minus CallStartTime plus ActiveCallShift seconds. With a start of
        /// 10:00:00, a dtNow of 10:01:30 and a shift of 15, the timer shows 00:01:45 and 105
        /// seconds. Nothing changes while the call is not in progress.
        /// </summary>
        public void UpdateCallActiveTimer(DateTime dtNow)
        {
            if (IsCallInProgress())
            {
                TimeSpan diff = (dtNow - (CallStartTime));

                foreach (CallTimer item in LstCallTimer.Where(x => x.enTimerType == CallTimerType.enCallTimerActive))
                {
                    if (_iActiveCallShift != 0)
                    {
                        diff = diff.Add(TimeSpan.FromSeconds(_iActiveCallShift));
                    }
                    item.DurationInSeconds = Convert.ToInt32(diff.TotalSeconds);
                    item.CallDuration = string.Format(CALL_DURATION_FORMAT, diff);
                }

                // Once the call has left hold, the recorded hold start is cleared so the next hold
                // counts from zero instead of continuing the old span.
                if(_dtHoldStart != DateTime.MinValue && !IsHoldState())
                {
                    _dtHoldStart = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// This is a method that will update the call hold timer that is associated with this call.
        /// </summary>
        public void UpdateCallHoldTimer(DateTime dtNow)
        {
            if (IsHoldState())
            {
                // The first update of a hold records the start from the clock and backdates it by
                // HoldCallShift seconds. With a shift of 40, the hold timer reads about 00:00:40
                // at once.
                if (_dtHoldStart == DateTime.MinValue)
                {
                    _dtHoldStart = DateTime.Now;

                    if (_iHoldCallShift != 0)
                    {
                        _dtHoldStart = _dtHoldStart.Subtract(TimeSpan.FromSeconds(_iHoldCallShift));
                        _iHoldCallShift = 0;
                    }
                }

                // Elapsed hold time grows from that start on each update until
                // UpdateCallActiveTimer clears the start after the hold ends.
                _tspnHoldTime = dtNow - _dtHoldStart;

                foreach (CallTimer item in LstCallTimer.Where(x => x.enTimerType == CallTimerType.enCallTymerHold))
                {
                    item.DurationInSeconds = Convert.ToInt32(_tspnHoldTime.TotalSeconds);
                    item.CallDuration = string.Format(CALL_DURATION_FORMAT, _tspnHoldTime);
                }
            }
        }
        /// <summary>
        /// MinValue means no hold is being timed.
        /// </summary>
        private DateTime _dtHoldStart = DateTime.MinValue;
        private TimeSpan _tspnHoldTime = TimeSpan.MinValue;
    }
}
