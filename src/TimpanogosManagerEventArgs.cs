using System;

namespace LorneDex
{
    /// <summary>
    /// Timpanogos Manager Event
    /// </summary>
    public class TimpanogosManagerEventArgs : EventArgs
    {
        /// <summary>
        /// Message
        /// </summary>
        public string sMessage { get; set; }

        /// <summary>
        /// App Dialer State
        /// </summary>
        public AppDialerState enAppState { get; set; }

        /// <summary>
        /// Line Information
        /// </summary>
        public Line lineInfo { get; set; }

        /// <summary>
        /// Network Connectivity
        /// </summary>
        public bool bOnline { get; set; }

        /// <summary>
        /// Call frwrd notifications
        /// </summary>
        public bool bCallFrwrdNotification { get; set; }
    }
}
