/*
 * Holds one call-history record for display: identifiers, caller details, duration in seconds,
 * start time and call type, plus text forms of these values derived for the view.
 */
using System;

namespace LorneDex
{
    public class LogHistoryEntry
    {
        /// <summary>
        /// Id and ContactId both start at -1 until they are set.
        /// </summary>
        private int _Id = -1;
        public int Id
        {
            get { return _Id; }
            set { _Id = value; }
        }

        private int _iContactId = -1;
        public int ContactId
        {
            get { return _iContactId; }
            set { _iContactId = value; }
        }

        private string _CallerName = string.Empty;
        public string CallerName
        {
            get { return _CallerName; }
            set { _CallerName = value; }
        }

        private string _CallerPhoneNumber = string.Empty;
        public string CallerPhoneNumber
        {
            get { return _CallerPhoneNumber; }
            set { _CallerPhoneNumber = value; }
        }

        int _CallNumberFrequency = 0;
        public int CallNumberFrequency 
        {
            get { return _CallNumberFrequency; }
            set { _CallNumberFrequency = value; }
        }

        int _iCallDuration = 0;
        public int CallDuration
        {
            get { return _iCallDuration; }
            set { _iCallDuration = value; }
        }

        /// <summary>
        /// Left at DateTime.MinValue until set; CallTime and GroupDate are derived from it only
        /// when the Update methods run.
        /// </summary>
        private DateTime _dtInitiationtime = DateTime.MinValue;
        public DateTime DtInitiationtime
        {
            get { return _dtInitiationtime; }
            set { _dtInitiationtime = value; }
        }

        /// <summary>
        /// Null until UpdateTimeFormat runs and not refreshed by later changes to DtInitiationtime,
        /// so the update calls must come after the time is set.
        /// </summary>
        public string CallTime { get; set; }

        public void UpdateTimeFormat(string timeFormat)
        {
            // Formats with the current culture, e.g. format "HH:mm" on a 14:05 start gives
            // "14:05".
            CallTime = _dtInitiationtime.ToString(timeFormat);
        }

        public void UpdateDateFormat(string dayFormat)
        {
            GroupDate = _dtInitiationtime.ToString(dayFormat);
        }

        private CallHistoryType _enCallHistoryType = CallHistoryType.enUnknown;
        public CallHistoryType EnCallHistoryType
        {
            get { return _enCallHistoryType; }
            set { _enCallHistoryType = value; }
        }

        public string GroupDate { get; set; }

        public string CallHistoryTypeValue
        {
            get
            {
                return _enCallHistoryType.GetDescription();
            }
        }

        public string CompanyName { get; set; }

        /// <summary>
        /// Shows the duration as a TimeSpan string, e.g. 125 seconds gives "00:02:05". The dash
        /// placeholder appears only for a missed call with zero or negative duration, while a
        /// zero-length call of any other type shows "00:00:00".
        /// </summary>
        public string CallDurationValue
        {
            get
            {
               
                if (_iCallDuration > 0 || this._enCallHistoryType != CallHistoryType.enMissed)
                {
                    return TimeSpan.FromSeconds(_iCallDuration).ToString();
                }
                else
                    return "-- | -- | --";
            }
        }
    }
}
