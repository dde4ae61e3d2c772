/*
 * Holds the settings of one dialer connection: where and how to connect, phone type and labels,
 * device login, and the command strings for volume, mute and custom buttons. HandlerCmdArgs builds
 * one from command-line options. Fields with initializers supply the defaults: port 23, IsEPN true
 * and both group flags true. Both command lists start empty but not null.
 */
using System;
using System.Collections.Generic;

namespace LorneDex
{
    public class Connections
    {
        int _iConnectionPort = 23;
        bool _bIsEPN = true;
        /// <summary>
        /// These start as empty lists, but the list properties' setters replace them with whatever
        /// is assigned, including null.
        /// </summary>
        List<VolumeControlCommand> _lstVolumeControlCommands = new List<VolumeControlCommand>();
        List<CustomCommand> _lstCustomCommands = new List<CustomCommand>();

        public int Id { get; set; }
        public String ConnectionName { get; set; }
        public String ConnectionIP { get; set; }
        public int ConnectionPort { get { return _iConnectionPort; } set { _iConnectionPort = value; } }
        public bool UseSpeakerGroup { get; set; } = true;
        public string SpearkerGroupName { get; set; }
        public bool UseMicroGroup { get; set; } = true;
        public string MicroGroupName { get; set; }
        public bool AutoConnect { get; set; }
        public DialerConnectionMethod ConnectionMethod { get; set; }
        public DialerPhoneType PhoneType { get; set; }
        public String Telco_VoIP_EPN_Label { get; set; }
        public String Telco_VoIP_Label { get; set; }
        public bool IsEPN { get { return _bIsEPN; } set { _bIsEPN = value; } }
        public String VolumeSliderQueryCurrent { get; set; }
        public String VolumeSliderQueryMin { get; set; }
        public String VolumeSliderQueryMax { get; set; }
        public String DeviceUserName { get; set; }
        public String DevicePassword { get; set; }
        /// <summary>
        /// Each entry here is a VolumeControlCommand; HandlerCmdArgs fills this list with volume up
        /// at index 0 and volume down at index 1.
        /// </summary>
        public List<VolumeControlCommand> LstVolumeControlCommands { get { return _lstVolumeControlCommands; } set { _lstVolumeControlCommands = value; } }
        public String MutePressCommand { get; set; }
        public String MuteQueryCommand { get; set; }
        public String MuteActiveNotification { get; set; }
        public String MuteInActiveNotification { get; set; }
        public List<CustomCommand> LstCustomCommands { get { return _lstCustomCommands; } set { _lstCustomCommands = value; } }
        public bool IsConnected { get; set; }
    }
}
