/*
 * Holds one call timer's data: a duration in seconds, its text form, an image path and a timer
 * type, with no logic.
 */
namespace LorneDex
{
    public class CallTimer
    {
        public int DurationInSeconds
        {
            get { return _iDurationInSeconds; }
            set { _iDurationInSeconds = value; }
        }
        
        public string CallDuration{get; set;}
        public string ImageTimerPath { get; set; }
        public CallTimerType enTimerType { get; set; }

        private int _iDurationInSeconds;
    }
}
