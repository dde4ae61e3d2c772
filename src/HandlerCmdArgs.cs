/*
 * Turns command-line arguments into a Connections object exposed through ConnectionObj.
 * parseCmdArgs first builds a default connection with InitializeConnectionObject, then walks the
 * arguments once. Each flag is matched in its upper- or lower-case spelling, and a flag that takes
 * a value consumes the following argument. Volume and custom-command flags write into list slots
 * by fixed index, so they rely on the two volume commands and five custom commands that
 * InitializeConnectionObject creates, in that order. Any exception during parsing is printed to
 * the console and reported as false.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex
{
    public class HandlerCmdArgs
    {
        Connections _ConnectionObj;
        /// <summary>
        /// Null until parseCmdArgs sees more than one argument or a caller assigns it, and
        /// parseCmdArgs replaces any object assigned earlier.
        /// </summary>
        public Connections ConnectionObj
        {
            get { return _ConnectionObj;}
            set { _ConnectionObj = value; }
        }

        /// <summary>
        /// Replaces _ConnectionObj with a fresh connection: serial method, VoIP phone type, the
        /// name "New Connection", one volume command up and one down, and five custom commands with
        /// Ids 0 to 4. Every command string starts empty.
        /// </summary>
        void InitializeConnectionObject()
        {
            // The braces after each constructor call are plain blocks that only group the property
            // assignments.
            VolumeControlCommand clVolumeControlCommandUp = new VolumeControlCommand();{
                clVolumeControlCommandUp.CmdType = VolumeCommandType.enUp;
                clVolumeControlCommandUp.VolumeCommandPress = "";
                clVolumeControlCommandUp.VolumeCommandRelease = "";
                clVolumeControlCommandUp.VolumeSliderChangedNotification = "";
            }
            VolumeControlCommand clVolumeControlCommandDown = new VolumeControlCommand();{
                clVolumeControlCommandDown.CmdType = VolumeCommandType.enDown;
                clVolumeControlCommandDown.VolumeCommandPress = "";
                clVolumeControlCommandDown.VolumeCommandRelease = "";
                clVolumeControlCommandDown.VolumeSliderChangedNotification = "";
            }
            // Up is added before down; the up flags in parseCmdArgs write index 0 and the down
            // flags index 1.
            List<VolumeControlCommand> lstVolumeControlCommands = new List<VolumeControlCommand>();
            lstVolumeControlCommands.Add(clVolumeControlCommandUp);
            lstVolumeControlCommands.Add(clVolumeControlCommandDown);

            // IsEnabled is never set, so every custom command starts as false.
            CustomCommand clCustomCommandFirst = new CustomCommand();{
                clCustomCommandFirst.Id = 0;
                clCustomCommandFirst.CustomLabel= "";
                clCustomCommandFirst.CustomPressCommand="";
                clCustomCommandFirst.CustomReleaseCommand="";
            }
            CustomCommand clCustomCommandSecond = new CustomCommand();{
                clCustomCommandSecond.Id = 1;
                clCustomCommandSecond.CustomLabel= "";
                clCustomCommandSecond.CustomPressCommand="";
                clCustomCommandSecond.CustomReleaseCommand="";
            }
            CustomCommand clCustomCommandThird = new CustomCommand();{
                clCustomCommandThird.Id = 2;
                clCustomCommandThird.CustomLabel= "";
                clCustomCommandThird.CustomPressCommand="";
                clCustomCommandThird.CustomReleaseCommand="";
            }
            CustomCommand clCustomCommandFourth = new CustomCommand();{
                clCustomCommandFourth.Id = 3;
                clCustomCommandFourth.CustomLabel= "";
                clCustomCommandFourth.CustomPressCommand="";
                clCustomCommandFourth.CustomReleaseCommand="";
            }
            CustomCommand clCustomCommandFifth = new CustomCommand();{
                clCustomCommandFifth.Id = 4;
                clCustomCommandFifth.CustomLabel= "";
                clCustomCommandFifth.CustomPressCommand="";
                clCustomCommandFifth.CustomReleaseCommand="";
            }
            List<CustomCommand>     lstCustomCommands      = new List<CustomCommand>();
            lstCustomCommands.Add(clCustomCommandFirst);
            lstCustomCommands.Add(clCustomCommandSecond);
            lstCustomCommands.Add(clCustomCommandThird);
            lstCustomCommands.Add(clCustomCommandFourth);            
            lstCustomCommands.Add(clCustomCommandFifth);
            // Port, IsEPN and the group flags keep the Connections defaults; the lists from its
            // initializers are replaced by the ones built here.
            _ConnectionObj = new Connections();
            _ConnectionObj.ConnectionMethod = DialerConnectionMethod.enSerial;
            _ConnectionObj.PhoneType        = DialerPhoneType.enVoIP;
            _ConnectionObj.ConnectionName   = "New Connection";
            _ConnectionObj.LstVolumeControlCommands = lstVolumeControlCommands;
            _ConnectionObj.LstCustomCommands = lstCustomCommands;
        }

        // This method is called when an executable is called from a Console i.e. "ClearTouch.exe <param 1> <param 2> <param 3> ..., <param n>"
        public bool parseCmdArgs(string[] args)
        {
            // For example, {"-RD", "Lobby", "-pt", "telco", "-AC"} gives a serial connection named
            // Lobby with Telco phone type and AutoConnect on.
            int lenArgs = args.Length;
            int i = 0;

            try
            {
                // With zero or one argument nothing is parsed and ConnectionObj is left as it was,
                // yet the method still returns true, so a lone "-AC" is ignored.
                if (lenArgs > 1)
                {
                    InitializeConnectionObject();

                    // The cases that take a value also advance i, so a value is never read as a
                    // flag. Arguments matching no case, including mixed spellings such as "-Ac",
                    // are skipped. When a value-taking flag is last, args[i] runs past the end and
                    // the catch returns false.
                    for (i = 0; i < lenArgs; ++i)
                    {
                        switch (args[i])
                        {
                            case "-AC":
                            case "-ac":
                                _ConnectionObj.AutoConnect = true;
                                break;

                            case "-RD":
                            case "-rd":
                                // The quotes are stripped, and only the text before the first '-'
                                // is kept, trimmed of spaces, so "Front Desk - Main" becomes
                                // "Front Desk".
                                ++i;
                                var name    = args[i].Replace("\"", "");
                                String[] tokens = name.Split('-');
                                _ConnectionObj.ConnectionName    = tokens[0].Trim(' ');
                                break;

                            case "-Telnet":
                            case "-telnet":
                                ++i;
                                // -Telnet always overwrites both the address and the method.
                                _ConnectionObj.ConnectionIP     = args[i];
                                _ConnectionObj.ConnectionMethod = DialerConnectionMethod.enTelnetIP;
                                break;

                            case "-Serial":
                            case "-serial":
                                ++i;
                                // -Serial and -Telnet share ConnectionIP. -Serial stores its value
                                // only when no address is set yet, so after -Telnet a later
                                // -Serial is ignored, while -Telnet after -Serial overwrites it.
                                if(string.IsNullOrEmpty(_ConnectionObj.ConnectionIP))
                                {
                                    _ConnectionObj.ConnectionIP = args[i];
                                    _ConnectionObj.ConnectionMethod = DialerConnectionMethod.enSerial;
                                }
                                break;

                            case "-pt":
                            case "-PT":
                                ++i;
                                // The compare ignores case, so "voip" and "VOIP" both give VoIP;
                                // any other value gives Telco.
                                if (string.Compare(args[i],"VoIP",true)==0)
                                {
                                    _ConnectionObj.PhoneType = DialerPhoneType.enVoIP;
                                }
                                else
                                {
                                    _ConnectionObj.PhoneType = DialerPhoneType.enTelco;
                                }
                                break;

                            case "-EPN":
                            case "-epn":
                                // -EPN and -EPL each store their own label, but both set IsEPN, so
                                // whichever comes last decides it; IsEPN is true when neither
                                // appears.
                                ++i;
                                _ConnectionObj.Telco_VoIP_EPN_Label = args[i];
                                _ConnectionObj.IsEPN = true;
                                break;

                            case "-EPL":
                            case "-epl":
                                ++i;
                                _ConnectionObj.Telco_VoIP_Label = args[i];
                                _ConnectionObj.IsEPN = false;
                                break;

                            case "-Username":
                            case "-username":
                                ++i;
                                _ConnectionObj.DeviceUserName = args[i];
                                break;

                            case "-Password":
                            case "-password":
                                ++i;
                                _ConnectionObj.DevicePassword = args[i];
                                break;

                            case "-MPC":
                            case "-mpc":
                                ++i;
                                // The mute and login flags copy their values as given into the
                                // matching properties.
                                _ConnectionObj.MutePressCommand = args[i];
                                break;

                            case "-MQC":
                            case "-mqc":
                                ++i;
                                _ConnectionObj.MuteQueryCommand = args[i];
                                break;

                            case "-MAS":
                            case "-mas":
                                ++i;
                                _ConnectionObj.MuteActiveNotification = args[i];
                                break;

                            case "-MIS":
                            case "-mis":
                                ++i;
                                _ConnectionObj.MuteInActiveNotification = args[i];
                                break;

                            case "-VUPC":
                            case "-vupc":
                                ++i;
                                // Index 0 is the volume-up command created first in
                                // InitializeConnectionObject.
                                _ConnectionObj.LstVolumeControlCommands[0].VolumeCommandPress = args[i];
                                break;

                            case "-VURC":
                            case "-vurc":
                                ++i;
                                _ConnectionObj.LstVolumeControlCommands[0].VolumeCommandRelease = args[i];
                                break;

                            case "-VDPC":
                            case "-vdpc":
                                ++i;
                                // Index 1 is the volume-down command.
                                _ConnectionObj.LstVolumeControlCommands[1].VolumeCommandPress = args[i];
                                break;

                            case "-VDRC":
                            case "-vdrc":
                                ++i;
                                _ConnectionObj.LstVolumeControlCommands[1].VolumeCommandRelease = args[i];
                                break;

                            case "-VUSN":
                            case "-vusn":
                                ++i;
                                _ConnectionObj.LstVolumeControlCommands[0].VolumeSliderChangedNotification = args[i];
                                break;

                            case "-VDSN":
                            case "-vdsn":
                                ++i;
                                _ConnectionObj.LstVolumeControlCommands[1].VolumeSliderChangedNotification = args[i];
                                break;

                            case "-VQ":
                            case "-vq":
                                ++i;
                                // The three slider queries are stored as strings exactly as given.
                                _ConnectionObj.VolumeSliderQueryCurrent = args[i];
                                break;

                            case "-VMAX":
                            case "-vmax":
                                ++i;
                                _ConnectionObj.VolumeSliderQueryMax = args[i];
                                break;

                            case "-VMIN":
                            case "-vmin":
                                ++i;
                                _ConnectionObj.VolumeSliderQueryMin = args[i];
                                break;

                            case "-CUST1L":
                            case "-cust1l":
                                ++i;
                                // Each CUSTn flag maps to LstCustomCommands[n-1], whose Id is n-1,
                                // so -CUST3PC writes the press command of the Id 2 entry. Setting
                                // a label or command does not enable the entry.
                                _ConnectionObj.LstCustomCommands[0].CustomLabel = args[i];
                                break;

                            case "-CUST1PC":
                            case "-cust1pc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[0].CustomPressCommand = args[i];
                                break;

                            case "-CUST1RC":
                            case "-cust1rc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[0].CustomReleaseCommand = args[i];
                                break;

                            case "-CUST2L":
                            case "-cust2l":
                                ++i;
                                _ConnectionObj.LstCustomCommands[1].CustomLabel = args[i];
                                break;

                            case "-CUST2PC":
                            case "-cust2pc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[1].CustomPressCommand = args[i];
                                break;

                            case "-CUST2RC":
                            case "-cust2rc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[1].CustomReleaseCommand = args[i];
                                break;

                            case "-CUST3L":
                            case "-cust3l":
                                ++i;
                                _ConnectionObj.LstCustomCommands[2].CustomLabel = args[i];
                                break;

                            case "-CUST3PC":
                            case "-cust3pc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[2].CustomPressCommand = args[i];
                                break;

                            case "-CUST3RC":
                            case "-cust3rc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[2].CustomReleaseCommand = args[i];
                                break;

                            case "-CUST4L":
                            case "-cust4l":
                                ++i;
                                _ConnectionObj.LstCustomCommands[3].CustomLabel = args[i];
                                break;

                            case "-CUST4PC":
                            case "-cust4pc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[3].CustomPressCommand = args[i];
                                break;

                            case "-CUST4RC":
                            case "-cust4rc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[3].CustomReleaseCommand = args[i];
                                break;

                            case "-CUST5L":
                            case "-cust5l":
                                ++i;
                                // Index 4 is the fifth and last custom slot.
                                _ConnectionObj.LstCustomCommands[4].CustomLabel = args[i];
                                break;

                            case "-CUST5PC":
                            case "-cust5pc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[4].CustomPressCommand = args[i];
                                break;

                            case "-CUST5RC":
                            case "-cust5rc":
                                ++i;
                                _ConnectionObj.LstCustomCommands[4].CustomReleaseCommand = args[i];                                
                                break;
                        }
                    }
                }
            }
            catch(Exception exc)
            {
                // Any exception, such as args[i] past the end, is printed and turns into false.
                // Fields set before it stay set on ConnectionObj.
                Console.WriteLine(exc);
                return false;
            }

            // True only means no exception occurred, not that any known flag was found.
            return true;
        }
    }
}
