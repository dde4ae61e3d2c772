using LorneDexTelnet;
using log4net;
using SerialPortListener.Serial;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace LorneDex
{
    // This class is used to handle connection with LorneDex Timpanogos box
    public class TimpanogosBoxManager
    {
        #region PRIVATE VARIABLES

        // Logger
        private ILogger _logger = new Logger(typeof(TimpanogosBoxManager));

        // Socket to communicate with Timpanogos Box
        private LorneDexTelnetSocket _Socket = new LorneDexTelnetSocket();
        // Serial Port instance
        private SerialPortManager _SerialPort;
        // Current Connection object
        private Connections _ConnectionObj = null;

        // Current application state (in LorneDex terms - LineParty state)
        private AppDialerState _enAppState;

        // Current voice request state
        private CustomUserUIactions _enCustomUserUIaction;

        // Indicator that connection icon should be updated on Main Form
        private bool _bUpdateConnectionIndicator;

        // Timpanogos box volume range
        private double _dVolumeMinValue = -25.0;
        /// <summary>
        /// The -25 to 25 range is the default, restored on every connect and then replaced by
        /// values parsed from the box's MIN/MAX query replies or from LEVEL MIN_GAIN and LEVEL
        /// MAX_GAIN fragments.
        /// </summary>
        private double _dVolumeMaxValue = 25.0;
        // Timpanogos box volume range
        public double VolumeMinValue
        {
            get { return _dVolumeMinValue; }
            set { _dVolumeMinValue = value; }
        }
        /// <summary>
        /// A value written here lasts only until the next connect or the next parsed maximum reply,
        /// which overwrite the same field.
        /// </summary>
        public double VolumeMaxValue
        {
            get
            {
                return _dVolumeMaxValue;
            }
            set
            {
                _dVolumeMaxValue = value;
            }
        }

        // Speaker Group Name
        private string _spearkerGroupName = String.Empty;
        // Microphone Group Name
        private string _microGroupName = String.Empty;

        /// <summary>
        /// While empty, the analyzer skips the speaker RAMP and LEVEL GAIN checks; once set,
        /// fragments containing "RAMP &lt;name&gt;" or "EP &lt;name&gt;" are read as volume
        /// changes.
        /// </summary>
        public string SpeakerGroupName
        {
            get { return _spearkerGroupName; }
            set
            {
                _spearkerGroupName = value;
            }
        }

        /// <summary>
        /// Used to build "EP &lt;name&gt; LEVEL MUTE 1" and "EP &lt;name&gt; LEVEL MUTE 0", which
        /// are matched ignoring case alongside the connection's own mute notification texts.
        /// </summary>
        public string MicroGroupName
        {
            get { return _microGroupName; }
            set
            {
                _microGroupName = value;
            }
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Points at the most recently constructed manager, assigned as the last step of the
        /// constructor.
        /// </summary>
        public static TimpanogosBoxManager INSTANCE { get; set; }

        private readonly object _enAppStateLocker = new object();
        /// <summary>
        /// Reads and writes through this property share _enAppStateLocker with SetAppState; the
        /// analyzer reads the state here when filling event arguments.
        /// </summary>
        public AppDialerState EnAppState
        {
            get
            {
                lock (_enAppStateLocker)
                {
                    return _enAppState;
                }
            }
            set
            {
                lock (_enAppStateLocker)
                {
                    _enAppState = value;
                }                
            }
        }

        /// <summary>
        /// Performs the same write as the EnAppState setter, but any exception is logged instead of
        /// thrown; the offline handler uses it to reset to start-up.
        /// </summary>
        public void SetAppState(AppDialerState appState)
        {
            try
            {
                lock (_enAppStateLocker)
                {
                    _enAppState = appState;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        private readonly object _enCustomUserUIactionLocker = new object();
        /// <summary>
        /// While this holds anything other than enNoneAction, an off-hook line is reported as
        /// enAddNewCall instead of enOffHook, and an active line only moves to in-call once no
        /// party is off hook; it is reset to enNoneAction when the link goes offline.
        /// </summary>
        public CustomUserUIactions EnCustomUserUIaction
        {
            get
            {
                lock (_enCustomUserUIactionLocker)
                {
                    return _enCustomUserUIaction;
                }
            }
            set
            {
                lock (_enCustomUserUIactionLocker)
                {
                    _enCustomUserUIaction = value;
                }
            }
        }

        /// <summary>
        /// iLineId is 1-based here, unlike the 0-based indexes taken by SetLinePartyState and the
        /// other party accessors, so the default 1 reads index 0; a null or empty line list gives
        /// enNone.
        /// </summary>
        public CallForwardingType GetCurrentCallForwardingType(int iLineId = 1)
        {
            // Now we suppose that we work with single line

            if (_lstLines != null && _lstLines.Count > 0)
            {
                return _lstLines[iLineId - 1].EnCallForwardingType;
            }

            return CallForwardingType.enNone;
        }

        /// <summary>
        /// Also 1-based, with a full range check: with one line, iLineId 1 reads index 0, while 0,
        /// a negative id or 2 returns an empty string.
        /// </summary>
        public string GetCallForwardingNumber(int iLineId = 1)
        {
            if (_lstLines != null && iLineId > 0 && _lstLines.Count >= iLineId)
            {
                return _lstLines[iLineId - 1].CallForwardingNumber;
            }

            return "";
        }

        /// <summary>
        /// Indicate if we should update connection icon on the main Form
        /// </summary>
        public bool UpdateConnectionIndicator
        {
            // Set to true by the analyzer whenever parsing reports an icon change; nothing in this
            // class sets it back to false, so it stays set until a reader clears it through this
            // property.
            get
            {
                return _bUpdateConnectionIndicator;
            }
            set
            {
                _bUpdateConnectionIndicator = value;
            }
        }

        // off hook Party ID
        private int iOffHookLinePartyId = -1;
        /// <summary>
        /// Party ID for OffHook state
        /// </summary>
        public int OffHookLinePartyId
        {
            get
            {
                return iOffHookLinePartyId;
            }
            set
            {
                iOffHookLinePartyId = value;
            }
        }

        #endregion

        /// <summary>
        /// Socket handlers are wired before anything can connect. Serial manager creation sits in
        /// its own try, so a failure there is logged and leaves _SerialPort null while
        /// construction, including setting INSTANCE, still completes.
        /// </summary>
        public TimpanogosBoxManager()
        {
            _Socket.BinarySocketMessageReceived += new LorneDexTelnetSocket.BinarySocketMessageReceivedDelegate(_Socket_BinarySocketMessageReceived);

            _Socket.ErrorSendingPacket += _Socket_ErrorSendingPacket;

            _Socket.OnlineChanged += _Socket_OnlineChanged;
            
            try
            {
                _SerialPort = new SerialPortManager();
                _SerialPort.NewSerialDataRecieved += _Serial_PortMessageRecieved;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
            

            _logger.LogInfoMessage("LorneDex Socket event handlers initialized.");

            INSTANCE = this;
        }

        // Method set line party state according to string message received
        public bool SetLinePartyState(int iLineId, int iLinePartyId, LinePartyState enState)
        {
            if (_lstLines != null && _lstLines.Count > iLineId && _lstLines[iLineId].LstLineParties != null && _lstLines[iLineId].LstLineParties.Count > iLinePartyId)
            {
                // Going idle also clears what the party was doing, so its call party becomes
                // empty, its digit -1 and its active duration 0, and GetLinePartyDigit reports -1
                // for it afterwards.
                if (enState == LinePartyState.enIDLE)
                {
                    _lstLines[iLineId].LstLineParties[iLinePartyId].CallParty = string.Empty;
                    _lstLines[iLineId].LstLineParties[iLinePartyId].Digit = -1;
                    _lstLines[iLineId].LstLineParties[iLinePartyId].LinePartyActiveDuration = 0;
                }

                _lstLines[iLineId].LstLineParties[iLinePartyId].EnLinePartyState = enState;
            }

            return false;
        }

        public long GetLinePartyDigit(int iLineId, int iLinePartyId)
        {
            // Returns -1 both for an out-of-range index and for a party that was reset to idle, so
            // the value alone does not tell the two apart.
            if (_lstLines != null && _lstLines.Count > iLineId && _lstLines[iLineId].LstLineParties != null && _lstLines[iLineId].LstLineParties.Count > iLinePartyId)
            {
                return _lstLines[iLineId].LstLineParties[iLinePartyId].Digit;
            }

            return -1;
        }

        public LinePartyState GetLinePartyPreviouseState(int iLineId, int iLinePartyId)
        {
            // Returns the party's EnLinePartyStatePreviouse value; an out-of-range line or party
            // gives enNOTINITIALIZED.
            if (_lstLines != null && _lstLines.Count > iLineId && _lstLines[iLineId].LstLineParties != null
                && _lstLines[iLineId].LstLineParties.Count > iLinePartyId)
            {
                return _lstLines[iLineId].LstLineParties[iLinePartyId].EnLinePartyStatePreviouse;
            }

            return LinePartyState.enNOTINITIALIZED;
        }

        /// <summary>
        /// This method adds new line to the line list
        /// </summary>
        /// <param name="iLinePartiesCount">Number of Line parties for this Line</param>
        /// <returns>TRUE if success, otherwise - FALSE</returns>
        public bool AddNewLine(int iLinePartiesCount)
        {
            // A null list returns false and changes nothing.
            if (_lstLines != null)
            {
                // Clearing first means each call replaces whatever line was there, so the list
                // holds exactly this one line afterwards, and its ID, computed from the emptied
                // count, is always 1.
                _lstLines.Clear();
                Line newLine = new Line();
                newLine.ID = _lstLines.Count + 1; 

                // Adds iLinePartiesCount parties; a count of zero or less gives a line with no
                // parties, for which GetFreePartyLineNumber returns -1.
                for (int i = 0; i < iLinePartiesCount; i++)
                    newLine.AddNewLineParty();

                _lstLines.Add(newLine);

                return true;
            }

            return false;
        }

        /// <summary>
        /// -1 signals a null list, kept distinct from 0 for an empty one.
        /// </summary>
        public int GetLinesCount()
        {
            if (_lstLines != null)
            {
                return _lstLines.Count;
            }

            return -1;
        }

        /// <summary>
        /// Takes a 0-based line index; a null list or an index at or beyond the count gives -1.
        /// </summary>
        public int GetLinesPartiesCount(int iLineId)
        {
            if (_lstLines != null && _lstLines.Count > iLineId)
            {
                return _lstLines[iLineId].LstLineParties.Count;
            }

            return -1;
        }

        /// <summary>
        /// This method returns free party line number
        /// </summary>
        /// <returns>The 1-based number of the first idle party of line 1, or -1 when there is no line or no idle party</returns>
        public int GetFreePartyLineNumber()
        {
            // Starting at -1 makes a null or empty line list report that no party is free.
            int iFreePartyLineNumber = -1;
            if (_lstLines != null && _lstLines.Count > 0)
            {
                // We working with first Line only
                iFreePartyLineNumber = 1;
                bool bfreePartyLineFound = false;
                // The counter starts at 1 and rises once for each busy party before the first idle
                // one. Example: parties ACTIVE, IDLE, IDLE move it from 1 to 2 after the first,
                // the loop stops at the second, and 2 is returned.
                foreach (var item in _lstLines[0].LstLineParties)
                {
                    if(item.EnLinePartyState == LinePartyState.enIDLE)
                    {
                        bfreePartyLineFound = true;
                        break;
                    }
                    iFreePartyLineNumber++;
                }

                // Reached when no party is idle, including a line with no parties, where the
                // counter would otherwise still read 1.
                if (!bfreePartyLineFound)
                {
                    // All Lines are busy!!!
                    iFreePartyLineNumber = -1;
                }
            }

            return iFreePartyLineNumber;
        }

        #region Private methods

        /// <summary>
        /// Raised by the socket, so it covers telnet only; serial connections report online
        /// directly from _Socket_Connect.
        /// </summary>
        private void _Socket_OnlineChanged(bool online)
        {
            _logger.LogInfoMessage(String.Format("ONLINE STATUS CHANGED to: {0}", online ? "ONLINE" : "OFFLINE"));

            // Going offline resets the dialer to start-up and drops any pending UI action before
            // subscribers are told, so handlers of the event already see the reset state.
            if (!online)
            {
                SetAppState(AppDialerState.enStartUp);
                _enCustomUserUIaction = CustomUserUIactions.enNoneAction;
            }

            var e = new TimpanogosManagerEventArgs();
            e.bOnline = online;
            OnOnlineStateChanged(e);
        }

        /// <summary>
        /// The packet bytes are decoded only for the log line; subscribers receive just the text
        /// message.
        /// </summary>
        private void _Socket_ErrorSendingPacket(byte[] packet, string message)
        {
            string sPacketData = string.Empty;
            if(packet != null)
            {
                sPacketData = Encoding.ASCII.GetString(packet);
            }
            _logger.LogError(String.Format("ERROR: {0}. DATA: {1}", message, sPacketData));
            var e = new TimpanogosManagerEventArgs();
            e.sMessage = message;
            OnErrorMessageReceived(e);
        }

        /// <summary>
        /// Chunks may end part-way through a reply, so each one is queued and analysis waits until
        /// the joined text ends with the prompt. Queueing and the readiness check share one try, so
        /// a failure there is logged and this call analyzes nothing; exceptions during analysis are
        /// handled inside AnalyzeTimpanogosBoxMessage.
        /// </summary>
        private void _Socket_BinarySocketMessageReceived(Object sender, byte[] message)
        {
            // ASCII decoding turns any byte above 127 into '?'.
            string sData = Encoding.ASCII.GetString(message);

            _logger.LogInfoMessage("MESSAGE RECEIVED: " + sData);

            string sCompleteMsg = string.Empty;

            try
            {
                _CommandsQueue.Enqueue(sData);
            
                if (IsMsgReadyToParsing(out sCompleteMsg))
                {
                    _logger.LogInfoMessage("Prompt received. Msg to proceed: '" + sCompleteMsg + "'");
                }
                else
                {
                    // Incomplete text stays in the queue, and the next chunk is appended after it.
                    return;
                }
            }
            catch(Exception ex)
            {
                _logger.LogException(ex);
                return;
            }

            // Analyze massage
            AnalyzeTimpanogosBoxMessage(sCompleteMsg);
        }

        /// <summary>
        /// Mirrors the socket handler and feeds the same queue, so if both transports deliver data,
        /// their chunks are joined together.
        /// </summary>
        private void _Serial_PortMessageRecieved(object sender, SerialDataEventArgs e)
        {
            string sData = Encoding.ASCII.GetString(e.Data);

            _logger.LogInfoMessage("MESSAGE RECEIVED (RS-232): " + sData);

            string sCompleteMsg = string.Empty;

            try
            {
                _CommandsQueue.Enqueue(sData);

                if (IsMsgReadyToParsing(out sCompleteMsg))
                {
                    _logger.LogInfoMessage("Prompt received. Msg to proceed: '" + sCompleteMsg + "'");
                }
                else
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return;
            }

            // Analyze massage
            AnalyzeTimpanogosBoxMessage(sCompleteMsg);
        }
        
        /// <summary>
        /// Refreshes only the mute and volume fields of the connection already in use, leaving
        /// address, labels and phone type alone. Before the first connect, _ConnectionObj is null
        /// and nothing changes.
        /// </summary>
        public void UpdateConnectionParameters(Connections item)
        {
            try
            {
                if (_ConnectionObj != null)
                {
                    _ConnectionObj.MuteActiveNotification = item.MuteActiveNotification;
                    _ConnectionObj.MuteInActiveNotification = item.MuteInActiveNotification;
                    _ConnectionObj.VolumeSliderQueryCurrent = item.VolumeSliderQueryCurrent;
                    _ConnectionObj.VolumeSliderQueryMin = item.VolumeSliderQueryMin;
                    _ConnectionObj.VolumeSliderQueryMax = item.VolumeSliderQueryMax;

                    // Runs only when the current connection holds at least two volume commands,
                    // index 0 being the up command and index 1 the down command as _Socket_Connect
                    // builds them. If item has fewer than two, the indexing throws and the
                    // exception is logged, possibly after the up command was already updated.
                    if (_ConnectionObj.LstVolumeControlCommands.Count > 1)
                    {
                        _ConnectionObj.LstVolumeControlCommands[0].VolumeCommandPress = item.LstVolumeControlCommands[0].VolumeCommandPress;
                        _ConnectionObj.LstVolumeControlCommands[0].VolumeCommandRelease = item.LstVolumeControlCommands[0].VolumeCommandRelease;
                        _ConnectionObj.LstVolumeControlCommands[0].VolumeSliderChangedNotification = item.LstVolumeControlCommands[0].VolumeSliderChangedNotification;

                        _ConnectionObj.LstVolumeControlCommands[1].VolumeCommandPress = item.LstVolumeControlCommands[1].VolumeCommandPress;
                        _ConnectionObj.LstVolumeControlCommands[1].VolumeCommandRelease = item.LstVolumeControlCommands[1].VolumeCommandRelease;
                        _ConnectionObj.LstVolumeControlCommands[1].VolumeSliderChangedNotification = item.LstVolumeControlCommands[1].VolumeSliderChangedNotification;
                    }
                }
            }
            catch(Exception ex)
            {
                _logger.LogException(ex);
            }
        }
        
        /// <summary>
        /// Builds a fresh copy of item as the current connection, so later changes to the caller's
        /// object reach it only through UpdateConnectionParameters, and then starts the transport
        /// chosen by ConnectionMethod. True means the attempt ran without an exception; for telnet,
        /// online status comes from the socket's OnlineChanged event rather than from here.
        /// </summary>
        public bool _Socket_Connect(Connections item)
        {
            try
            {
                _ConnectionObj = new Connections();
                _ConnectionObj.Id = item.Id;
                _ConnectionObj.ConnectionMethod = item.ConnectionMethod;

                _ConnectionObj.ConnectionName = item.ConnectionName;
                _ConnectionObj.ConnectionIP = item.ConnectionIP;
                _ConnectionObj.ConnectionPort = item.ConnectionPort;
                _ConnectionObj.Telco_VoIP_EPN_Label = item.Telco_VoIP_EPN_Label;

                _ConnectionObj.MuteActiveNotification = item.MuteActiveNotification;
                _ConnectionObj.MuteInActiveNotification = item.MuteInActiveNotification;
                _ConnectionObj.IsEPN = item.IsEPN;
                _ConnectionObj.Telco_VoIP_Label = item.Telco_VoIP_Label;
                _ConnectionObj.VolumeSliderQueryCurrent = item.VolumeSliderQueryCurrent;
                _ConnectionObj.VolumeSliderQueryMin = item.VolumeSliderQueryMin;
                _ConnectionObj.VolumeSliderQueryMax = item.VolumeSliderQueryMax;
                // The volume range goes back to its defaults on each connect; the box's own limits
                // replace it once its MIN/MAX replies are parsed.
                _dVolumeMinValue = -25.0;
                _dVolumeMaxValue = 25.0;

                // The first two entries are copied as the up and down commands in that order,
                // whatever CmdType item gave them; with fewer than two, the new connection keeps
                // whatever volume list a new Connections object has.
                if (item.LstVolumeControlCommands.Count > 1)
                {
                    var vol0 = new VolumeControlCommand()
                    {
                        CmdType = VolumeCommandType.enUp,
                        VolumeCommandPress = item.LstVolumeControlCommands[0].VolumeCommandPress,
                        VolumeCommandRelease = item.LstVolumeControlCommands[0].VolumeCommandRelease,
                        VolumeSliderChangedNotification = item.LstVolumeControlCommands[0].VolumeSliderChangedNotification
                    };

                    var vol1 = new VolumeControlCommand()
                    {
                        CmdType = VolumeCommandType.enDown,
                        VolumeCommandPress = item.LstVolumeControlCommands[1].VolumeCommandPress,
                        VolumeCommandRelease = item.LstVolumeControlCommands[1].VolumeCommandRelease,
                        VolumeSliderChangedNotification = item.LstVolumeControlCommands[1].VolumeSliderChangedNotification
                    };

                    List<VolumeControlCommand> lstVolumeControlCommands = new List<VolumeControlCommand>();
                    lstVolumeControlCommands.Add(vol0);
                    lstVolumeControlCommands.Add(vol1);

                    _ConnectionObj.LstVolumeControlCommands = lstVolumeControlCommands;
                }

                _ConnectionObj.PhoneType = item.PhoneType;

                // For telnet, ConnectionIP holds an IP address; in the serial branch below, the
                // same field holds the COM port name.
                if (item.ConnectionMethod == DialerConnectionMethod.enTelnetIP)
                {
                    if (item.ConnectionIP == "0.0.0.0")
                    {
                        // Exception situation
                        // In case of demo configuration we do not need an exact IP address
                        // In this case just return true and do not connect to the real server
                        return true;
                    }
                    // An empty address, user name or password rejects the attempt before the
                    // serial port is touched.
                    if (item.ConnectionIP == string.Empty || item.DeviceUserName == string.Empty || item.DevicePassword == string.Empty)
                    {
                        _logger.LogError("Cannot connect. Connection credentials are invalid.");
                        return false;
                    }

                    // A failure to stop serial listening is logged, and the socket connect still
                    // goes ahead.
                    if (_SerialPort != null)
                    {
                        try
                        {
                            _SerialPort.StopListening();
                        }
                        catch (Exception)
                        {
                            _logger.LogError("Cannot stop listening on Serial Port before connecting by using Ethernet");
                        }
                    }

                    // The socket is given the copied connection object, not item.
                    _Socket.ConnectionInfo = _ConnectionObj;
                    _Socket.IP_Address = item.ConnectionIP;
                    _Socket.Port = item.ConnectionPort;
                    _Socket.User = item.DeviceUserName;
                    _Socket.Password = item.DevicePassword;

                    _Socket.Connect();
                }
                else
                {
                    // Serial port connection

                    // Disconnect from the socket if we currently connected
                    if(_Socket.Connected)
                    {
                        _Socket.Disconnect(this, false);
                    }

                    // Initialize serial port
                    _logger.LogInfoMessage("Connecting to COM port: " + item.ConnectionIP);
                    // This needs _SerialPort; if the constructor could not create it, the access
                    // throws, is logged, and the method returns false.
                    _SerialPort.CurrentSerialSettings.PortName = item.ConnectionIP;
                    _SerialPort.StartListening();

                    // Online is raised as soon as listening starts; this path does not go through
                    // _Socket_OnlineChanged, so none of its offline reset applies here.
                    var e = new TimpanogosManagerEventArgs();
                    e.bOnline = true;
                    OnOnlineStateChanged(e);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Closes the telnet session and disposes the serial manager; any exception, including one
        /// from a null serial manager, is logged and reported as false.
        /// </summary>
        public bool _Socket_Disconnect(Connections item)
        {
            try
            {
                _Socket.Disconnect(this, true);
                _SerialPort.Dispose();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds the prefix that marks this connection in box traffic, always ending in a space.
        /// Examples: EPN VoIP with label 2 gives "EP UA 2 ", EPN Telco with label 2 gives "EP
        /// TELCO_RX 2 ", and non-EPN with label X gives "EP X ". With no connection, the key is
        /// empty.
        /// </summary>
        private string GetConnectionKey()
        {
            string sKey = string.Empty;

            try
            {
                if (_ConnectionObj != null)
                {
                    if (_ConnectionObj.IsEPN)
                    {
                        if (_ConnectionObj.PhoneType == DialerPhoneType.enVoIP)
                        {
                            sKey = "EP UA " + _ConnectionObj.Telco_VoIP_EPN_Label + " ";
                        }
                        else
                        {
                            sKey = "EP TELCO_RX " + _ConnectionObj.Telco_VoIP_EPN_Label + " ";
                        }
                    }
                    else
                    {
                        sKey = "EP " + _ConnectionObj.Telco_VoIP_Label + " ";
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return string.Empty;
            }

            return sKey;
        }
        
        /// <summary>
        /// Commands are written against the default prefixes "EP UA 1 " and "EP TELCO_RX 1 ", and
        /// when bCheckKey is true they are rewritten to this connection's key before sending.
        /// Example: for an EPN VoIP connection labelled 2, "EP UA 1 &lt;rest&gt;" becomes "EP UA 2
        /// &lt;rest&gt;".
        /// </summary>
        public bool _Socket_SendMessage(string sMsg, bool bCheckKey = true)
        {
            try
            {
                if (_ConnectionObj == null)
                {
                    _logger.LogWarningMessage("Connection object is empty. Failed to send data");
                    return false;
                }

                if (bCheckKey)
                {
                    string sKey = GetConnectionKey();
                    if (!string.IsNullOrEmpty(sKey))
                    {
                        // Only the prefix that matches the phone type is replaced, so a Telco
                        // prefix in a message for a VoIP connection, or the reverse, is sent as
                        // written.
                        if (_ConnectionObj.PhoneType == DialerPhoneType.enVoIP)
                        {
                            sMsg = sMsg.Replace("EP UA 1 ", sKey);
                        }
                        else
                        {
                            sMsg = sMsg.Replace("EP TELCO_RX 1 ", sKey);
                        }
                    }
                }

                // Any connection method other than telnet is treated as serial; that path hands
                // the text to the serial manager without adding a line end here and reports true
                // once the call returns.
                if (_ConnectionObj.ConnectionMethod == DialerConnectionMethod.enTelnetIP)
                {
                    if (_Socket.Connected)
                    {
                        // For telnet, a line end is appended and the message goes out as ASCII
                        // bytes.
                        if (!_Socket.SendMessage(Encoding.ASCII.GetBytes(sMsg + Environment.NewLine), 1))
                        {
                            _logger.LogError(String.Format("Could not send message: {0}", sMsg));
                            return false;
                        }

                        _logger.LogInfoMessage("MESSAGE SENT: " + sMsg);

                        return true;
                    }
                    else
                    {
                        // A socket that is not connected falls through to the final return false,
                        // so the caller sees the same result as a failed send.
                        _logger.LogWarningMessage("Socket is not connected. Could not send message: " + sMsg);
                    }
                }
                else
                {
                    // Assume that connection type is COM
                    _SerialPort.sendMessage(sMsg);
                    _logger.LogInfoMessage("MESSAGE SENT (RS-232): " + sMsg);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }

            return false;
        }

        /// <summary>
        /// Also caches the names in _lstSerialPorts, which GetSerialPortIndexByName searches, so
        /// call this first or that lookup returns -1. On failure, the out list is empty and the
        /// cache keeps its previous contents.
        /// </summary>
        public void GetAvailiableSerialPorts(out List<string> lstSerialPorts)
        {
            lstSerialPorts = new List<string>();
            try
            {
                var portNames = _SerialPort.CurrentSerialSettings.PortNameCollection;
                lstSerialPorts = portNames.ToList();

                _lstSerialPorts = portNames.ToList();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Searches the cached port list, ignoring case. Example: with a cache of COM1 and COM3,
        /// "com3" gives 1, while an unknown or null name gives -1.
        /// </summary>
        public int GetSerialPortIndexByName(string sSerialName)
        {
            int iPortIndex = -1;
            try 
            {
                int iIndex = 0;
                // sSerialName name if missed -> COM1, COM2, COM3 or something else
                foreach(var item in _lstSerialPorts)
                {
                    if (String.Compare(sSerialName, item, true) == 0)
                    {
                        iPortIndex = iIndex;
                        break;
                    }

                    iIndex++;
                }

                return iPortIndex;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return -1;
            }
        }

        /// <summary>
        /// This method return the TRUE if message is complete, otherwise - FALSE
        /// </summary>
        /// <param name="sResultMsg">The complete message</param>
        /// <returns>Complete messege or empty string</returns>
        private bool IsMsgReadyToParsing(out string sResultMsg)
        {
            // Reads the whole queue without dequeuing, so earlier chunks are joined again on every
            // call until a prompt arrives.
            sResultMsg = "";
            
            // Concatenate all Queue strings into single string
            StringBuilder sb = new StringBuilder();
            string[] arrString = new string[_CommandsQueue.Count];
            _CommandsQueue.CopyTo(arrString, 0);

            for (int i = 0; i < arrString.Length; i++)
            {
                sb.Append(arrString[i]);
            }

            // Remove extra spaces and line ends at either end. A line end inside stays, after a
            // space, so each line is split off as a fragment of its own and a value that ends in E
            // is not read as the "E=>" prompt.
            sResultMsg = sb.ToString();
            // Example: the queued chunks "EP UA 1 X\r\n" and "E=>" join to "EP UA 1 X\r\nE=>",
            // become "EP UA 1 X \nE=>" after these steps, end with "=>", and are returned whole.
            sResultMsg = sResultMsg.Replace("\r", "");
            sResultMsg = sResultMsg.Replace("\n", " \n");
            sResultMsg = sResultMsg.Trim(new Char[] { ' ', '\n' });

            string sKeyWord = "=>";

            // The prompt must come at the very end: text that follows it in the same chunk keeps
            // the message waiting, and everything queued is released together once the joined text
            // ends with a prompt.
            if (sResultMsg.EndsWith(sKeyWord))
            {
                // Clean up the queue
                _CommandsQueue.Clear();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Holds chunks from either transport that have not yet formed a prompt-terminated message;
        /// only IsMsgReadyToParsing clears it.
        /// </summary>
        private Queue<string> _CommandsQueue = new Queue<string>();
        /// <summary>
        /// The analyzer and dialingTimeOutTelco work on index 0 as the line, so AddNewLine must
        /// have run before any reply is analyzed.
        /// </summary>
        private List<Line> _lstLines = new List<Line>();
        /// <summary>
        /// Starts empty and is filled by GetAvailiableSerialPorts.
        /// </summary>
        private List<string> _lstSerialPorts = new List<string>();

        // Analyze received messages
        string _sHeartbeatResponse = "EP UA 1 INQUIRE_RESULT REG_STATUS REGISTERED_PRIMARY";

        public void dialingTimeOutTelco(string sCallParty)
        {
            try
            {
                TimpanogosManagerEventArgs arg = new TimpanogosManagerEventArgs();
                _lstLines[0].LstLineParties[0].EnLinePartyState = LinePartyState.enACTIVE;
                _lstLines[0].LstLineParties[0].CallParty = sCallParty;

                _enAppState = AppDialerState.enInCall;
                arg.lineInfo = _lstLines[0];
                arg.enAppState = EnAppState;

                OnAppStateChanged(arg);
            }
            catch(Exception ex)
            {
                _logger.LogException(ex);
                return;
            }
        }

        /// <summary>
        /// Splits the reply on the "=&gt;" prompt and on line ends and dispatches each fragment.
        /// Special notices (mute, do-not-disturb, volume) are matched first and skip to the next
        /// fragment.
        /// Everything else is then filtered by the connection key and parsed as line state. The UI
        /// is notified once at the end, and only if some fragment changed line state.
        /// </summary>
        public void AnalyzeTimpanogosBoxMessage(string sMsg)
        {
            try
            {
                TimpanogosManagerEventArgs e = new TimpanogosManagerEventArgs();
                e.sMessage = sMsg;

                int iLineItem = -1;
                bool bMsgRecognized = false;
                bool bUpdateIcon = false;

                // Message could be very complex. 
                // So we need to split it and analyze every part separately
                string[] sCmds = sMsg.Split(new string[] { "=>", "E=>", "\n" }, StringSplitOptions.None);
                _lstLines[0].CallForwardingNotification = false;
                _lstLines[0].CallForwardingErrorMsg = "";
                foreach (string item in sCmds)
                {
                    // A message that ends in the prompt yields an empty last fragment, which this
                    // check skips.
                    if (!string.IsNullOrEmpty(item?.Trim()))
                    {
                        _logger.LogInfoMessage("Receive message: " + item);

                        // Recognize current Microphone state - ON or OFF
                        // Recognize current Speaker volume

                        if (_ConnectionObj != null)
                        {
                            // Each fragment gets fresh notification arguments. Every match below
                            // raises one event and moves on to the next fragment, so a matched
                            // fragment never reaches line-state parsing; none of these checks run
                            // without a connection object.
                            var arg = new BoxSpecialNotificationsEventArgs();

                            // Mute
                            string sCleanItem = item.Trim(new Char[] { ' ' });
                            // First case - as GET VOLUME command
                            if (String.Compare(_ConnectionObj.MuteActiveNotification, sCleanItem, true) == 0 ||
                                String.Compare("EP " + MicroGroupName + " LEVEL MUTE 1", sCleanItem, true) == 0)
                            {
                                arg.enBoxSpecialNotifications = BoxSpecialNotifications.enMicMuted;
                                arg.sMessage = sCleanItem;
                                OnSpecialNotificationReceived(arg);
                                continue;
                            }

                            if (String.Compare(_ConnectionObj.MuteInActiveNotification, sCleanItem, true) == 0 ||
                                String.Compare("EP " + MicroGroupName + " LEVEL MUTE 0", sCleanItem, true) == 0)
                            {
                                arg.enBoxSpecialNotifications = BoxSpecialNotifications.enMicActive;
                                arg.sMessage = sCleanItem;
                                OnSpecialNotificationReceived(arg);
                                continue;
                            }

                            string sDndKey = CmdProvider.getKeyDNDCmd(1, DialerPhoneType.enVoIP);
                            sDndKey = sDndKey.Replace("EP UA 1 ", GetConnectionKey());

                            if (String.Compare(sDndKey + " 0", sCleanItem, true) == 0)
                            {
                                arg.enBoxSpecialNotifications = BoxSpecialNotifications.enDNDNotSet;
                                OnSpecialNotificationReceived(arg);
                                continue;
                            }

                            if (String.Compare(sDndKey + " 1", sCleanItem, true) == 0)
                            {
                                arg.enBoxSpecialNotifications = BoxSpecialNotifications.enDNDMute;
                                OnSpecialNotificationReceived(arg);
                                continue;
                            }

                            if (String.Compare(sDndKey + " 2", sCleanItem, true) == 0)
                            {
                                arg.enBoxSpecialNotifications = BoxSpecialNotifications.enDNDReject;
                                OnSpecialNotificationReceived(arg);
                                continue;
                            }

                            // Query volume
                            if (!string.IsNullOrEmpty(_ConnectionObj.VolumeSliderQueryMin) && sCleanItem.Contains(_ConnectionObj.VolumeSliderQueryMin.ToUpper()))
                            {
                                // The query text is upper-cased before Contains, which is
                                // case-sensitive, so the fragment must carry it in upper case. The
                                // last space-separated word, parsed with the current culture, is
                                // the value, so "... MIN -25" sets the minimum to -25; a one-word
                                // fragment or a value that fails to parse is skipped and the range
                                // is left unchanged.
                                string[] sSplitMinValue = sCleanItem.Split(new char[] { ' ' });
                                if (sSplitMinValue.Count() > 1)
                                {
                                    double dMinCurrentVol = 0.0;
                                    if(!Double.TryParse(sSplitMinValue.Last(), out dMinCurrentVol))
                                    {
                                        // Unable to parse last number
                                        continue;
                                    }
                                    _dVolumeMinValue = dMinCurrentVol;

                                    _logger.LogDebugMessage(string.Format("Volume MIN value parsed: {0}", _dVolumeMinValue));

                                    continue;
                                }
                                continue;
                            }

                            if (!string.IsNullOrEmpty(_ConnectionObj.VolumeSliderQueryMax) && sCleanItem.Contains(_ConnectionObj.VolumeSliderQueryMax.ToUpper()))
                            {
                                // Works the same way as the minimum case: the last word of a
                                // fragment containing the upper-cased max query becomes the
                                // maximum.
                                string[] sSplitMaxValue = sCleanItem.Split(new char[] { ' ' });
                                if (sSplitMaxValue.Count() > 1)
                                {
                                    double dMaxCurrentVol = 0.0;
                                    if (!Double.TryParse(sSplitMaxValue.Last(), out dMaxCurrentVol))
                                    {
                                        // Unable to parse last number
                                        continue;
                                    }
                                    _dVolumeMaxValue = dMaxCurrentVol;

                                    _logger.LogDebugMessage(string.Format("Volume MAX value parsed: {0}", _dVolumeMaxValue));

                                    continue;
                                }
                                continue;
                            }

                            // Split once here for the MAX_GAIN and MIN_GAIN cases below, which
                            // both read the last word as the value.
                            string[] arrCleanItem = sCleanItem.Split(new char[] { ' ' });
                            // Second case - as external control commands
                            if (sCleanItem.Contains("LEVEL MAX_GAIN"))
                            {
                                // [SNC] EP UA 1 LEVEL MAX_GAIN 22
                                // Case 1
                                double dMaxVol = 0.0;
                                // For the reply shown above, the last word 22 sets the maximum to
                                // 22.
                                if (!Double.TryParse(arrCleanItem.Last(), out dMaxVol))
                                {
                                    // Unable to parse last number
                                    continue;
                                }
                                _dVolumeMaxValue = dMaxVol;

                                _logger.LogDebugMessage(string.Format("Volume MAX value parsed: {0}", _dVolumeMaxValue));

                                continue;
                            }

                            if (sCleanItem.Contains("LEVEL MIN_GAIN"))
                            {
                                // [SNC] EP UA 1 LEVEL MIN_GAIN -9000
                                // Case 1
                                double dMinVol = 0.0;
                                // For "... MIN_GAIN -9000", the minimum becomes -9000, taken as is
                                // with no scaling.
                                if(!Double.TryParse(arrCleanItem.Last(), out dMinVol))
                                {
                                    // Unable to parse last number
                                    continue;
                                }
                                _dVolumeMinValue = dMinVol;

                                _logger.LogDebugMessage(string.Format("Volume Min value parsed: {0}", _dVolumeMinValue));

                                continue;
                            }

                            if (SpeakerGroupName != string.Empty)
                            {
                                // RAMP fragments for the speaker group are forwarded unchanged,
                                // while the LEVEL GAIN form below is rebuilt into a five-word
                                // message with the value in fourth place.
                                if (sCleanItem.Contains("RAMP " + SpeakerGroupName))
                                {
                                    // [SNC] RAMP OUTPUT 22.44 18000 LINEAR 0
                                    // Case 1
                                    arg.enBoxSpecialNotifications = BoxSpecialNotifications.enVolumeUp;
                                    arg.sMessage = sCleanItem;

                                    OnSpecialNotificationReceived(arg);

                                    continue;
                                }

                                // Example: with group SPK, "EP SPK LEVEL GAIN 12.5" loses its
                                // prefix, leaving "12.5", and is forwarded as "PART1 PART2 PART3
                                // 12.5 PART5". A value that does not convert is logged, and the
                                // fragment falls through to the checks below instead of being
                                // skipped.
                                if (sCleanItem.Contains("EP " + SpeakerGroupName))
                                {
                                    // Case 2 - External control commands
                                    string sCleanedValue = sCleanItem.Replace("EP " + SpeakerGroupName + " LEVEL GAIN ", "");
                                    try
                                    {
                                        string[] arrOutputValue = sCleanedValue.Split(new char[] { ' ' });
                                        if(arrOutputValue.Length != 0)
                                        {
                                            double dOutputValue = Convert.ToDouble(arrOutputValue[0]);

                                            arg.enBoxSpecialNotifications = BoxSpecialNotifications.enVolumeUp;
                                            string sMessageToSend = "PART1 PART2 PART3 " + dOutputValue + " PART5";
                                            arg.sMessage = sMessageToSend;
                                            OnSpecialNotificationReceived(arg);

                                            continue;
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        _logger.LogError("Receive the Query Volume Command but we cannot parse value: " + sCleanedValue);
                                        _logger.LogException(ex);
                                    }
                                }
                            }

                            // The up command's slider notification template is cut at its '*', and
                            // the text before it is the prefix, so the '*' must not be the first
                            // character. Example: the template "RAMP OUTPUT 7 LEVEL *" gives the
                            // prefix "RAMP OUTPUT 7 LEVEL ", and the reply in the comment below
                            // leaves "22.44 18000 LINEAR 0" and is forwarded as "PART1 PART2 PART3
                            // 22.44 PART5".
                            if(_ConnectionObj.LstVolumeControlCommands.Count > 1)
                            {
                                if (!string.IsNullOrEmpty(_ConnectionObj.LstVolumeControlCommands[0].VolumeSliderChangedNotification))
                                {
                                    int iIndex = _ConnectionObj.LstVolumeControlCommands[0].VolumeSliderChangedNotification.IndexOf('*');
                                    if(iIndex > 0) 
                                    {
                                        if(sCleanItem.Contains(_ConnectionObj.LstVolumeControlCommands[0].VolumeSliderChangedNotification.Substring(0, iIndex)))
                                        {
                                            // [SNC] RAMP OUTPUT 7 LEVEL 22.44 18000 LINEAR 0
                                            // Case 3 - Commands from dsp-config file on Intercom-Box
                                            string sCleanedValue = sCleanItem.Replace(_ConnectionObj.LstVolumeControlCommands[0].VolumeSliderChangedNotification.Substring(0, iIndex), "").Trim();
                                            try
                                            {
                                                string[] arrOutputValue = sCleanedValue.Split(new char[] { ' ' });
                                                if (arrOutputValue.Length != 0)
                                                {
                                                    double dOutputValue = Convert.ToDouble(arrOutputValue[0]);

                                                    arg.enBoxSpecialNotifications = BoxSpecialNotifications.enVolumeUp;
                                                    string sMessageToSend = "PART1 PART2 PART3 " + dOutputValue + " PART5";
                                                    arg.sMessage = sMessageToSend;
                                                    OnSpecialNotificationReceived(arg);

                                                    continue;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                _logger.LogError("Receive the Query Volume Command but we cannot parse value: " + sCleanedValue);
                                                _logger.LogException(ex);
                                            }
                                        }

                                        // Case 3 - Commands from dsp-config file on Intercom-Box
                                        if (sCleanItem != null && sCleanItem.Contains("RAMP OUTPUT " + (_ConnectionObj.IsEPN ? _ConnectionObj.Telco_VoIP_EPN_Label : _ConnectionObj.Telco_VoIP_Label)))
                                        {
                                            // [SNC] RAMP OUTPUT 22.44 18000 LINEAR 0

                                            arg.enBoxSpecialNotifications = BoxSpecialNotifications.enVolumeUp;
                                            // This RAMP OUTPUT check on the connection's label is
                                            // reached only when the template above has a '*' after
                                            // its first character, and it forwards the fragment
                                            // unchanged.
                                            arg.sMessage = sCleanItem;

                                            OnSpecialNotificationReceived(arg);

                                            continue;
                                        }
                                    }
                                }
                            }

                            // This condition have to be the last
                            if (!string.IsNullOrEmpty(_ConnectionObj.VolumeSliderQueryCurrent) && sCleanItem.IndexOf(_ConnectionObj.VolumeSliderQueryCurrent) == 0)
                            {
                                // The query text must open the fragment; it is removed, and the
                                // first remaining word is the value. Example: with the query "Q",
                                // "Q 7.5 extra" is forwarded as "PART1 PART2 PART3 7.5 PART5".
                                string sCleanedValue = sCleanItem.Replace(_ConnectionObj.VolumeSliderQueryCurrent, "").Trim();
                                try
                                {
                                    string[] arrOutputValue = sCleanedValue.Split(new char[] { ' ' });
                                    if (arrOutputValue.Length != 0)
                                    {
                                        double dOutputValue = Convert.ToDouble(arrOutputValue[0]);

                                        arg.enBoxSpecialNotifications = BoxSpecialNotifications.enVolumeUp;
                                        string sMessageToSend = "PART1 PART2 PART3 " + dOutputValue + " PART5";
                                        arg.sMessage = sMessageToSend;
                                        OnSpecialNotificationReceived(arg);

                                        continue;
                                    }
                                }
                                catch(Exception ex)
                                {
                                    _logger.LogError("Receive the Query Volume Command but we cannot parse value: " + sCleanedValue);
                                    _logger.LogException(ex);
                                }
                            }
                        }

                        // Analyze massage
                        string[] arrParts = item.Trim(new Char[] { ' ' }).Split(new Char[] { ' ' });
                        // Only fragments addressed to this connection get through. The first two
                        // words, plus a third for EPN connections, must equal the connection key,
                        // ignoring case. A fragment of fewer than three words is skipped, so the
                        // third word is always there to read.
                        if (arrParts.Count() >= 3)
                        {
                            string sKey = GetConnectionKey();
                            if (!string.IsNullOrEmpty(sKey))
                            {
                                // Example: for an EPN VoIP connection labelled 2, "EP UA 2 <rest>"
                                // builds "EP UA 2 " and passes, while "EP UA 1 <rest>" builds "EP
                                // UA 1 " and is skipped; for a non-EPN connection only the first
                                // two words are compared.
                                StringBuilder sbCurrentMessageKey = new StringBuilder();
                                sbCurrentMessageKey.Append(arrParts[0]);
                                sbCurrentMessageKey.Append(" ");
                                sbCurrentMessageKey.Append(arrParts[1]);
                                if (_ConnectionObj != null && _ConnectionObj.IsEPN)
                                {
                                    sbCurrentMessageKey.Append(" ");
                                    sbCurrentMessageKey.Append(arrParts[2]);
                                }
                                sbCurrentMessageKey.Append(" ");

                                if (String.Compare(sKey, sbCurrentMessageKey.ToString(), true) != 0)
                                {
                                    // Skip this message
                                    continue;
                                }
                            }
                            else
                            {
                                // Fallback case
                                if (String.Compare(arrParts[2], "1", true) != 0)
                                {
                                    // An empty key occurs only with no connection object or when
                                    // building the key failed; then only fragments whose third
                                    // word is 1 go on.
                                    continue;
                                }
                            }

                            // The VoIP branch takes fragments whose second word is UA, or, for a
                            // non-EPN connection, its own label; the Telco branch below takes
                            // TELCO_RX or that same label, and the phone type decides which one
                            // parses.
                            if (String.Compare(arrParts[1], "UA", true) == 0 ||
                                ((!_ConnectionObj.IsEPN) && String.Compare(arrParts[1], _ConnectionObj.Telco_VoIP_Label, true) == 0))
                            {
                                if (_ConnectionObj.PhoneType == DialerPhoneType.enVoIP)
                                {

                                    // A fragment the parser does not accept leaves the state as it
                                    // was, and only accepted fragments count towards the final UI
                                    // notification.
                                    if (!CmdProvider.parseBoxMessage(item.Trim(new Char[] { ' ' }), _lstLines, _ConnectionObj, out iLineItem, out bUpdateIcon))
                                        continue;
                                    bMsgRecognized = true;

                                    if (bUpdateIcon)
                                        _bUpdateConnectionIndicator = true;

                                    if (_lstLines[0].IsLineIdleState())
                                    {
                                        _enAppState = AppDialerState.enIdle;
                                    }
                                    else
                                    {
                                        // The out argument writes the off-hook party straight into
                                        // the field behind OffHookLinePartyId.
                                        if (_lstLines[0].IsLineOffHookState(out iOffHookLinePartyId))
                                        {
                                            if (_enCustomUserUIaction != CustomUserUIactions.enNoneAction)
                                            {
                                                _enAppState = AppDialerState.enAddNewCall;
                                            }
                                            else
                                            {
                                                _enAppState = AppDialerState.enOffHook;
                                            }
                                        }

                                        // Active state always have top priority then OFF or ON hook states
                                        if (_lstLines[0].IsLineInActiveState())
                                        {
                                            // With no pending action, or only add-favorites, an
                                            // active party means in-call, whatever the off-hook
                                            // check above decided.
                                            if (_enCustomUserUIaction == CustomUserUIactions.enNoneAction ||
                                                _enCustomUserUIaction == CustomUserUIactions.enAddFavorites)
                                            {
                                                _enAppState = AppDialerState.enInCall;
                                            }
                                            else
                                            {
                                                // Add additional calls to favorites
                                                if (_enAppState == AppDialerState.enAddNewCall)
                                                {
                                                    if (!_lstLines[0].IsLineOffHookState(out _))
                                                    {
                                                        _enAppState = AppDialerState.enInCall;
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    _logger.LogInfoMessage("Decided state: " + _enAppState.GetDescription());
                                    // This continue skips the Telco branch, which could otherwise
                                    // also match a non-EPN label.
                                    continue;
                                }
                            }

                            if (String.Compare(arrParts[1], "TELCO_RX", true) == 0 ||
                                ((!_ConnectionObj.IsEPN) && String.Compare(arrParts[1], _ConnectionObj.Telco_VoIP_Label, true) == 0))
                            {
                                if (_ConnectionObj.PhoneType == DialerPhoneType.enTelco)
                                {
                                    // Telco parsing uses a simpler order with no UI action
                                    // involved: idle, otherwise any active party means in-call,
                                    // otherwise off-hook.
                                    if (CmdProvider.parseBoxMessageTelco(item.Trim(new Char[] { ' ' }), _lstLines, _ConnectionObj))
                                    {
                                        bMsgRecognized = true;

                                        if (_lstLines[0].IsLineIdleState())
                                        {
                                            _enAppState = AppDialerState.enIdle;
                                        }
                                        else if (_lstLines[0].IsLineInActiveState())
                                        {
                                            _enAppState = AppDialerState.enInCall;
                                        }
                                        else
                                        {
                                            _enAppState = AppDialerState.enOffHook;
                                        }

                                        _logger.LogInfoMessage("Telco Decided state: " + _enAppState.GetDescription());
                                    }
                                }
                            }
                        }
                    }
                }

                // if at least one message was recognized - notify main UI
                if (bMsgRecognized)
                {
                    e.lineInfo = _lstLines[0];
                    e.enAppState = EnAppState;
                    if (_lstLines[0].CallForwardingNotification)
                    {
                        e.bCallFrwrdNotification = true;
                    }
                    else
                    {
                        e.bCallFrwrdNotification = false;
                    }
                    OnAppStateChanged(e);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError("Exception happened in AnalyzeTimpanogosBoxMessage method.");
                _logger.LogException(ex);
            }
        }
        #endregion

        #region EVENTS

        /// <summary>
        /// Raised for state changes from parsed replies and from dialingTimeOutTelco; handlers run
        /// synchronously on the thread that called the raising method.
        /// </summary>
        public event TimpanogosManagerEventHandler _messageReceived;
        protected virtual void OnAppStateChanged(TimpanogosManagerEventArgs e)
        {
            if (_messageReceived != null)
                _messageReceived(this, e);
        }

        /// <summary>
        /// Raised for telnet from the socket's OnlineChanged event, and for serial directly from
        /// _Socket_Connect once listening starts.
        /// </summary>
        public event TimpanogosManagerEventHandler _onlineStateChanged;
        protected virtual void OnOnlineStateChanged(TimpanogosManagerEventArgs e)
        {
            if (_onlineStateChanged != null)
                _onlineStateChanged(this, e);
        }

        /// <summary>
        /// Raised only when the socket reports that it could not send a packet; a false result from
        /// _Socket_SendMessage does not raise it.
        /// </summary>
        public event TimpanogosManagerEventHandler _errorMessageReceived;
        protected virtual void OnErrorMessageReceived(TimpanogosManagerEventArgs e)
        {
            if (_errorMessageReceived != null)
                _errorMessageReceived(this, e);
        }

        /// <summary>
        /// Raised once for each fragment that matched a mute, do-not-disturb or volume pattern,
        /// with sMessage carrying the fragment or the rebuilt five-word volume message;
        /// do-not-disturb notifications leave sMessage unset.
        /// </summary>
        public event BoxSpecialNotificationsEventHandler _specialNotificationReceived;
        protected virtual void OnSpecialNotificationReceived(BoxSpecialNotificationsEventArgs e)
        {
            if (_specialNotificationReceived != null)
                _specialNotificationReceived(this, e);
        }

        #endregion
        
    }
}
