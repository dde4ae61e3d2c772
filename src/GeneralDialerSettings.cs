/*
 * Holds general dialer preferences such as phonebook and favourites sort orders, date and time
 * formats, home screen, call forwarding and room number, with no logic of its own.
 */
using System;

namespace LorneDex
{
    public class GeneralDialerSettings
    {
        //General
        public Boolean ExpandPhoneBookEntries { get; set; }
        public Boolean AutomaticalyManageFavorites { get; set; }
        public SortPhoneBookBy EnSortPhoneBookBy { get; set; }
        public SortPhoneBookBy EnSortFavoritesBy { get; set; }
        public DateFormat EnDateFormat { get; set; }
        public TimeFormat EnTimeFormat { get; set; }
        public DefaultHomeScreen EnDefaultHomeScreen { get; set; }
        public KeepFreqCallsNumbers EnKeepFreqCallsNumbers { get; set; }
        public string SecurityPassword { get; set; }
        public Int32 LanguageID { get; set; }
        public CallForwardingType EnCallForwardingType { get; set; }
        public String CallForwrdNumbr { get; set; }
        public Boolean SwitchCallForwardingTitle { get; set; }
        public String RoomNumber { get; set; }
        /// <summary>
        /// Only code in the same assembly can set this flag; other code can only read it.
        /// </summary>
        public Boolean EnableDND { get; internal set; }
    }
}
