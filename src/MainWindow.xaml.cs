/*
 * Builds the main dialer window, creates the box manager and subscribes to its events, then starts
 * the app test harness. The notification and error handlers queue their work with
 * Dispatcher.BeginInvoke, so control updates run on the window's dispatcher thread and the raising
 * code does not wait for them. The notification handler keeps the mic, do-not-disturb and volume
 * fields in step with the buttons and the volume dialog. The public properties read and write
 * those same fields.
 */
using LorneDex.Test;
using LorneDex.UserControls;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

namespace LorneDex
{

    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Private Variables

        private ILogger _logger = new Logger(typeof(MainWindow));
        /// <summary>
        /// Starts true and is flipped only by the mic active and mic muted notifications, each of
        /// which also redraws btnMic.
        /// </summary>
        private bool _bMicOn = true;
        /// <summary>
        /// Holds the last volume parsed from a volume up or down notification, and also backs the
        /// Volume property.
        /// </summary>
        private double _dVolume = 0.0;
        /// <summary>
        /// Defaults to false and becomes true for either do-not-disturb mode, mute or reject.
        /// </summary>
        private bool _DndOn;
        private bool _isConnected = false;
        private const string OfflineIP = "0.0.0.0";

        private DateTime _dtNow = DateTime.MinValue;
        private DispatcherTimer _tmWhatTimeIsNow = new DispatcherTimer();

        List<Contact> _lstFavoriteContacts;
        List<Contact> _lstPhoneBookContacts;
        List<Connections> _lstConnections;
        List<Contact> _lstAutoManagedContacts = new List<Contact>();
        List<Contact> _lstExpandedContacts = new List<Contact>();
        List<ActiveCall> _lstActiveCalls = new List<ActiveCall>();
        List<LogHistoryEntry> _lstCallHistory;
        TransferType _enTransferType = TransferType.enUnknown;

        private bool _isInEditConnection = false;

        Connections _activeConnection;
        ActiveCall _activeCallSelectedItem = null;

        VolumeControlWindow _dlgVolumeControl;
        TimpanogosBoxManager _BoxManager;
        HandlerCmdArgs _HandlerCmdArgs = new HandlerCmdArgs();
        Dictionary<int, string> _lstSpeedDialMap = new Dictionary<int, string>();

        string _sDialerButtonContentActiveColor = "#f77857";
        string _sDialerButtonContentNonActiveColor = "#E1DFDB";
        string _sDialerDialerButtonContentNonActiveColor = "#455660";
        string _sOutboundPhone = "";
        int _iOutboundContactId = -1;
        int _iOutboundContactParentId = -1;

        string _sCallLogNumber = "";
        string _sCallLogDispalyName = "";
        bool _bDoUpdateChecked = true;

        GeneralDialerSettings _Settings;
        bool _bChooseCallForwardedContact = false;
        bool _bIsConnected = false;
        string _sDateTimeFormat = "dddd, MMMM dd, yyyy hh:mm:ss tt";
        List<TextBox> listCustomLabel;
        List<TextBox> listCustomPress;
        List<TextBox> listCustomRelease;

        DateTime _dtKeyPressedTelcoDialing = DateTime.MinValue;
        DateTime _dtDigitPressed = DateTime.MinValue;

        int ithreeSecondsCounter = 0;
        bool _bSettingsClicked = false;
        bool _isInChangeConnection = false;
        bool _isShowSortPanel = false;
        bool _isShowCallForwarding = false;
        bool _isSortFromStartUp = false;
        int _currentConnectionSortEntry = 0;
        bool _isEditAtStartUp = false;

        List<CustomCommand> _lstTempCustomCommands = new List<CustomCommand>();
        List<VolumeControlCommand> _lstTempVolumeControlCommands = new List<VolumeControlCommand>();
        DispatcherTimer timer = new DispatcherTimer();
        bool _needToFocus = true;
        #endregion Private Variables

        #region Properties

        /// <summary>
        /// Stores the value only; setting it neither moves the volume dialog's slider nor sends
        /// anything to the box.
        /// </summary>
        public double Volume
        {
            get { return _dVolume; }
            set { _dVolume = value; }
        }

        // Mike state
        public bool MicOn
        {
            get { return _bMicOn; }
            set { _bMicOn = value; }
        }

        // Online Connected..
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        #endregion Properties

        #region Constructor
        /// <summary>
        /// MainWindow Constructor
        /// </summary>
        public MainWindow()
        {
            // Creates the XAML controls such as btnMic, btnDND and lblRoomName, which the event
            // handlers below update.
            InitializeComponent();
            AttachEventHandlers();

            _logger.LogInfoMessage("-------------------------------------");
            // Reads the version from the running assembly's metadata, so the log shows which build
            // started.
            Version appVersion = Assembly.GetExecutingAssembly().GetName().Version;
            _logger.LogInfoMessage("Dialer app started. Version: " + appVersion.ToString());

            // The handlers are attached only after construction, so any event raised inside the
            // constructor reaches no handler here.
            _BoxManager = new TimpanogosBoxManager();
            //hook up events that we are interested in.
            _BoxManager._messageReceived += new TimpanogosManagerEventHandler(_BoxManager__messageReceived);
            _BoxManager._onlineStateChanged += new TimpanogosManagerEventHandler(_BoxManager__onlineStateChanged);
            _BoxManager._errorMessageReceived += new TimpanogosManagerEventHandler(_BoxManager__errorMessageReceived);
            _BoxManager._specialNotificationReceived += new BoxSpecialNotificationsEventHandler(_BoxManager__specialNotificationReceived);
            _logger.LogInfoMessage("Dialer engine object created.");

            AppTest.Start();
        }
        #endregion Constructor

        #region local public methods
        private void _BoxManager__specialNotificationReceived(object sender, BoxSpecialNotificationsEventArgs e)
        {
            // The whole body runs later on the dispatcher, and its try/catch logs any exception
            // instead of letting it escape into the dispatcher loop.
            this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {

                        _logger.LogInfoMessage(">> Notification Received: " + e.sMessage);

                        // Notification kinds with no case here are logged above and otherwise
                        // ignored.
                        switch (e.enBoxSpecialNotifications)
                        {
                            case BoxSpecialNotifications.enMicActive:
                                _bMicOn = true;
                                UpdateButtonImage(btnMic, _bMicOn);
                                break;
                            case BoxSpecialNotifications.enMicMuted:
                                _bMicOn = false;
                                UpdateButtonImage(btnMic, _bMicOn);
                                break;
                            case BoxSpecialNotifications.enDNDNotSet:
                                // Clears the flag and restores the normal icon but leaves the
                                // do-not-disturb toggle as it was.
                                UpdateButtonContentResourcesImage(btnDND, "Disturb 64.png");
                                _DndOn = false;
                                break;
                            // Mute and reject both show the red icon and set the flag; they differ
                            // only in the toggle, which is unchecked for mute and checked for
                            // reject.
                            case BoxSpecialNotifications.enDNDMute:
                                UpdateButtonContentResourcesImage(btnDND, "Disturb-red 64.png");
                                tgbtnDoNotDisturbMode.IsChecked = false;
                                _DndOn = true;
                                break;
                            case BoxSpecialNotifications.enDNDReject:
                                UpdateButtonContentResourcesImage(btnDND, "Disturb-red 64.png");
                                tgbtnDoNotDisturbMode.IsChecked = true;
                                _DndOn = true;
                                break;
                            case BoxSpecialNotifications.enVolumeUp:
                            case BoxSpecialNotifications.enVolumeDown:
                                // The message is split on single spaces and must have at least
                                // five parts; index 3, the fourth word, is the volume. For example
                                // "a b c 5 e" gives 5.0, while a four-word message is skipped and
                                // the volume is left unchanged.
                                if (e.sMessage.Split(' ').Count() > 4)
                                {
                                    _dVolume = Convert.ToDouble(e.sMessage.Split(' ')[3]);

                                    // When the dialog is hidden, its slider range is taken from
                                    // the box manager before the volume is set, so the value falls
                                    // within the range. The dialog is then placed 77 units below
                                    // the window's top, at its left edge, and shown.
                                    if (!_dlgVolumeControl.IsShown)
                                    {
                                        _dlgVolumeControl.SetSliderRanges(_BoxManager.VolumeMinValue, _BoxManager.VolumeMaxValue);
                                        _dlgVolumeControl.Volume = _dVolume;                                        
                                        _dlgVolumeControl.Top = Top + 77;
                                        _dlgVolumeControl.Left = Left;
                                        _dlgVolumeControl.ShowForm();
                                    }

                                    // Runs for every volume notification, so a dialog that is
                                    // already open follows each step.
                                    _dlgVolumeControl.Volume = _dVolume;
                                }
                                break;
                        }
                    }
                    catch (Exception exp)
                    {
                        _logger.LogException(exp);
                    }
                }));
        }

        void _BoxManager__errorMessageReceived(object sender, TimpanogosManagerEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    // A case-sensitive comparison: the label is cleared only when it shows exactly
                    // the connecting text, so an error during connecting does not leave that text
                    // behind; any other room name is kept.
                    if (String.Compare(lblRoomName.Text, "CONNECTING...") == 0)
                    {
                        lblRoomName.Text = "";
                    }

                    // The message box is modal, so this queued callback does not finish until the
                    // user presses OK.
                    MessageBox.Show(e.sMessage, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
                catch (Exception exp)
                {
                    _logger.LogException(exp);
                }
            }));
        }
        #endregion  local public methods

    }
}
