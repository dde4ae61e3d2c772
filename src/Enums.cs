/*
 * Defines enumerations for settings tabs, phone book sort order, time display format, call
 * transfer type and volume direction. Three of them attach a Description attribute to each member,
 * giving human-readable text that code reading System.ComponentModel descriptions can show in
 * place of the member name.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace LorneDex
{
    #region Enums

    /// <summary>
    /// Values are set explicitly and run from 0 to 13 without gaps, so casting between an int and a
    /// member keeps working if the members are reordered.
    /// </summary>
    public enum SettingsTabPages
    {
        enConnection = 0,
        enPreferences = 1,
        enPhoneBook = 2,
        enSecurity = 3,
        enLanguage = 4,
        enCallForwarding = 5,
        enMainSettingsMenu = 6,
        enConnectionInfo = 7,
        enVolume = 8,
        enMute = 9,
        enCustom = 10,
        enConnectionInfos = 11,
        enSoftwareUpdate = 12,
        enAbout = 13,
    }

    #region Timpanogos Toolbox

    /// <summary>
    /// Members here take implicit values 0 to 3 in declaration order, so inserting a member shifts
    /// any stored numeric values.
    /// </summary>
    public enum SortPhoneBookBy
    {
        [Description("First Name")]
        enFirstName,
        [Description("Last Name")]
        enLastName,
        [Description("Company")]
        enCompany,
        [Description("Call Frequency")]
        enCallFrequency,
    }

    public enum TimeFormat
    {
        [Description("HH:MM AM/PM")]
        enTimeFormat1,
        [Description("HH:MM:SS AM/PM")]
        enTimeFormat2,
        [Description("HH:MM (24 Hour Clock)")]
        enTimeFormat3,
        [Description("HH:MM:SS (24 Hour Clock)")]
        enTimeFormat4
    }

    public enum TransferType
    {
        [Description("Blind")]
        enBlind,
        [Description("Assigned")]
        enAssigned,
        [Description("Unknown")]
        enUnknown
    }

    public enum VolumeCommandType { enUp, enDown }

    #endregion //-- Timpanogos Toolbox

    #endregion //-- Enums
}
