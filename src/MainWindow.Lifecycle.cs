/*
 * Sets up the dialer window when it loads, writes its state back when it closes, and turns line
 * and registration reports into indicator visuals and the active call list. On load it reads four
 * XML files from the default directory into the shared contact, connection, history and settings
 * fields, then merges in any connection given on the command line. It then fills the UI lists,
 * starts a half-second clock timer, connects the first connection flagged for auto connect, and
 * only after that attaches most of the change handlers. The settings handlers for volume and
 * custom commands write into temporary command lists, at a slot index taken from the sending
 * control's name. On closing, the box manager handlers are detached, the active connection is
 * disconnected and the same four XML files are saved. UpdateTelcoLineParty keeps the entry at
 * index 0 of the active call list in step with each reported line party state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using System.Windows.Resources;
using System.IO;
using System.Xml.Linq;

using System.ComponentModel;

using Microsoft.Win32;

using System.Windows.Interop;
using log4net;
using System.Windows.Controls.Primitives;

namespace LorneDex
{
    public partial class MainWindow : Window
    {

        #region Form Manipulating

        /// <summary>
        /// Fires when window loaded
        /// </summary>
        private void cnvMainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The loaders fill the list and settings fields through out parameters, so these four
            // calls must run before any step below reads _lstConnections, _lstPhoneBookContacts,
            // _lstCallHistory or _Settings. The same file names are used again by the Save*XML
            // methods further down.
            var defaultDirectory = GetDefaultDirectory();
            HandlerXML.LoadContactList(Path.Combine(defaultDirectory, "Contacts.xml"), out _lstPhoneBookContacts, out _lstFavoriteContacts);
            HandlerXML.LoadConnectionsList(Path.Combine(defaultDirectory, "Connections.xml"), out _lstConnections);
            HandlerXML.LoadCallHistory(Path.Combine(defaultDirectory, "CallHistory.xml"), out _lstCallHistory);
            HandlerXML.LoadDialerSettings(Path.Combine(defaultDirectory, "DialerSettings.xml"), out _Settings);

            _logger.LogInfoMessage("Dialer xmls parsing finished.");

            // The date and time formats come from _Settings, so they can only be built after
            // DialerSettings.xml has been loaded above.
            UpdateDateFormat(GenerateDateFormat(_Settings.EnDateFormat));
            UpdateTimeFormat(GenerateTimeFormat(_Settings.EnTimeFormat));

            // The assembly version is shown in two labels; the second simply copies the first
            // label's text.
            lbVersion.Text = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            lbVersion2.Text = lbVersion.Text;

            // In all three lists the position equals the slot index that getIdFromTxtbName
            // returns: the slot 1 boxes are at index 0 and the slot 5 boxes at index 4.
            listCustomLabel = new List<TextBox>{ txtbSettingsCustom1Label, txtbSettingsCustom2Label, txtbSettingsCustom3Label, txtbSettingsCustom4Label, txtbSettingsCustom5Label };
            listCustomPress = new List<TextBox>{ txtbSettingsCustom1Press, txtbSettingsCustom2Press, txtbSettingsCustom3Press, txtbSettingsCustom4Press, txtbSettingsCustom5Press };
            listCustomRelease = new List<TextBox>{ txtbSettingsCustom1Release, txtbSettingsCustom2Release, txtbSettingsCustom3Release, txtbSettingsCustom4Release, txtbSettingsCustom5Release }; 

            try
            {
                // GetCommandLineArgs puts the program path first, so a length above one means at
                // least one real argument was passed.
                string[] cmdArgs = Environment.GetCommandLineArgs();
                if (cmdArgs.Length > 1)
                {
                    if (_HandlerCmdArgs.parseCmdArgs(cmdArgs))
                    {
                        // The command-line connection is appended to the end of the list, and the
                        // startup loop below connects the first entry with AutoConnect set.
                        // Clearing the flag on every saved connection lets the command-line one
                        // win over an earlier saved auto-connect entry.
                        if (_HandlerCmdArgs.ConnectionObj.AutoConnect){
                            foreach (var conn in _lstConnections)
                            {
                                conn.AutoConnect = false;
                            }
                        }
                        //Remove connection if name equals
                        try
                        {
                            // Every saved connection with this name is removed, so the
                            // command-line connection takes their place.
                            _lstConnections.RemoveAll(r => r.ConnectionName == _HandlerCmdArgs.ConnectionObj.ConnectionName);
                        }
                        catch (Exception ee)
                        {
                            // A failure while removing is only written to the console, and the
                            // command-line connection is still added.
                            Console.WriteLine(ee.Message);
                        }
                        _lstConnections.Add(_HandlerCmdArgs.ConnectionObj);
                    }
                    else
                    {
                        _logger.LogError("Failed to parse cmd arguments.");
                    }
                }
                // Connections.xml is rewritten whether or not arguments were given or parsed. Any
                // exception in this block is logged, and startup goes on with whatever list it
                // has.
                SaveConnectionsXML(GetDefaultDirectory());
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }

            // Speed-dial keys 1 to 9 are seeded with empty strings before GenerateSpeedDialMap
            // runs.
            _lstSpeedDialMap.Add(1, "");
            _lstSpeedDialMap.Add(2, "");
            _lstSpeedDialMap.Add(3, "");
            _lstSpeedDialMap.Add(4, "");
            _lstSpeedDialMap.Add(5, "");
            _lstSpeedDialMap.Add(6, "");
            _lstSpeedDialMap.Add(7, "");
            _lstSpeedDialMap.Add(8, "");
            _lstSpeedDialMap.Add(9, "");

            GenerateSpeedDialMap();

            FillPreferencesDropDowns();

            SetIninitialUIView();

            FillAllContactsList();
            FillCallHistoryListView();

            // The auto-connect loop below uses a connection's Id directly as the SelectedIndex of
            // both connection list views. The Ids are therefore refreshed here, before those views
            // are filled.
            RefreshConnectionsIDs();
            FillConnectionsListView();
            FillLangugeListView();
            //Fill Connection Editor with custom labels
            FillConnectionEditListView();


            InitializeActiveCallsListBox();
            InitInCallButons();
            
            //Dialer Setup
            SetInitiaDialerCustomButtonBackground();
            SetInitiaInCallCustomButtonBackground();
            
            UpdateButtonImage(this.btnVolumeDown, false);

            FillSortingDropDowns();
            //Populate connection settings dropdown with connection methods
            FillSettingsConnectionMethodDropDown();
            //Populate Phonetype dropdown with DialerPhoneType enum values.
            FillPhoneTypeDropDown();

            // _sDateTimeFormat is prepared before the first timestamp is formatted with it. After
            // that, the timer below fires its tick every 500 ms.
            prepareDateTimeFormat();
            _dtNow = DateTime.Now;
            lblTimestamp.Content = _dtNow.ToString(_sDateTimeFormat).ToUpper();

            // The TimeSpan arguments are days, hours, minutes, seconds and milliseconds, so this
            // interval is half a second.
            _tmWhatTimeIsNow.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _tmWhatTimeIsNow.Tick += new EventHandler(tmWhatTimeIsNow_Tick);
            _tmWhatTimeIsNow.Start();

            //Initialize Keypad
            SetDialerKeyPadActive();

            //Load Connections and try to autoconnect
            foreach (var lnConn in _lstConnections)
            {
                // Only the first connection with AutoConnect set becomes active. The break stops
                // the loop, so later flagged entries are ignored.
                if (lnConn.AutoConnect)
                {
                    _activeConnection = lnConn;
                    SetDefaultHomeScreen();
                    lstviewConnections.SelectedIndex = _activeConnection.Id;
                    lstviewConnections2.SelectedIndex = _activeConnection.Id;

                    // Ensure current selected item is highlighted
                    SetSelectedConnectionItemById(_activeConnection.Id);
                    // Connect runs after both list views are selected and highlighted at the
                    // connection's Id.
                    Connect();

                    break;
                }
            }

            // When no connection was made active above, the app state is set to startup and the
            // startup canvas is shown in place of the home screen.
            if (_activeConnection == null)
            {
                _BoxManager.EnAppState = AppDialerState.enStartUp;
                ShowStartUpCanvas();
            }

            FillSettingsListView();
            try
            {
                //Setup tracing for all dial buttons
                DependencyPropertyDescriptor descriptor = DependencyPropertyDescriptor.FromProperty(ButtonBase.IsPressedProperty, typeof(Button));

                // Watching IsPressed through a DependencyPropertyDescriptor calls IsPressedChanged
                // on both press and release of each keypad, volume and custom button, which a
                // Click handler does not provide. A failure while attaching is logged, and the
                // handlers attached before it stay in place.
                descriptor.AddValueChanged(btnNumber1, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber2, IsPressedChanged);                
                descriptor.AddValueChanged(btnNumber3, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber4, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber5, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber6, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber7, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber8, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber9, IsPressedChanged);
                descriptor.AddValueChanged(btnNumber0, IsPressedChanged);
                descriptor.AddValueChanged(btnNumberAsterics, IsPressedChanged);
                descriptor.AddValueChanged(btnNumberSharp, IsPressedChanged);
                descriptor.AddValueChanged(btnVolumeUp, IsPressedChanged);
                descriptor.AddValueChanged(btnVolumeDown, IsPressedChanged);
                descriptor.AddValueChanged(btnUser1, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser1, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser1Telco, IsPressedChanged);
                descriptor.AddValueChanged(btnUser2, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser2, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser2Telco, IsPressedChanged);
                descriptor.AddValueChanged(btnUser3, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser3, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser3Telco, IsPressedChanged);
                descriptor.AddValueChanged(btnUser4, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser4, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser4Telco, IsPressedChanged);
                descriptor.AddValueChanged(btnUser5, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser5, IsPressedChanged);
                descriptor.AddValueChanged(btnInCallUser5Telco, IsPressedChanged);
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to set IsPressedChanged handler for dialer buttons");
                _logger.LogException(ex);
            }

            // The main search box and the phone book search box share one handler; the call log
            // search box has its own.
            txtBoxSearch.TextChanged += txtBoxSearch_TextChanged;
            txtBoxSearchPhoneBook.TextChanged += txtBoxSearch_TextChanged;
            txtBoxSearchCallLog.TextChanged += txtBoxSearchCallLog_TextChanged;
            chbSettingsAutoConnectOnStartUp.Checked += chbSettingsAutoConnectOnStartUp_Checked;
            InitializeVolumeSliderDialog();

            // The volume text handlers write into _lstTempVolumeControlCommands, with index 0 for
            // volume up and index 1 for volume down.
            VolumeUpPress.TextChanged += new TextChangedEventHandler(VolumeUpPress_TextChanged);
            VolumeUpRelease.TextChanged += new TextChangedEventHandler(VolumeUpRelease_TextChanged);
            VolumeDownPress.TextChanged += new TextChangedEventHandler(VolumeDownPress_TextChanged);
            VolumeDownRelease.TextChanged += new TextChangedEventHandler(VolumeDownRelease_TextChanged);
            txtbSettingsVolumeNotification.TextChanged += new TextChangedEventHandler(TxtbSettingsVolumeNotification_TextChanged);

            // All five toggles share one handler, which tells them apart only by control Name.
            tgbtnSettingCustom1.Click += TgbtnSettingCustom_Click;
            tgbtnSettingCustom2.Click += TgbtnSettingCustom_Click;
            tgbtnSettingCustom3.Click += TgbtnSettingCustom_Click;
            tgbtnSettingCustom4.Click += TgbtnSettingCustom_Click;
            tgbtnSettingCustom5.Click += TgbtnSettingCustom_Click;
            
            // The label, press and release boxes of each slot share one handler per kind; the slot
            // comes from the box's Name.
            txtbSettingsCustom1Label.TextChanged += TxtbSettingsCustomLabel_TextChanged;
            txtbSettingsCustom2Label.TextChanged += TxtbSettingsCustomLabel_TextChanged;
            txtbSettingsCustom3Label.TextChanged += TxtbSettingsCustomLabel_TextChanged;
            txtbSettingsCustom4Label.TextChanged += TxtbSettingsCustomLabel_TextChanged;
            txtbSettingsCustom5Label.TextChanged += TxtbSettingsCustomLabel_TextChanged;

            txtbSettingsCustom1Press.TextChanged += TxtbSettingsCustomPress_TextChanged;
            txtbSettingsCustom2Press.TextChanged += TxtbSettingsCustomPress_TextChanged;
            txtbSettingsCustom3Press.TextChanged += TxtbSettingsCustomPress_TextChanged;
            txtbSettingsCustom4Press.TextChanged += TxtbSettingsCustomPress_TextChanged;
            txtbSettingsCustom5Press.TextChanged += TxtbSettingsCustomPress_TextChanged;

            txtbSettingsCustom1Release.TextChanged += TxtbSettingsCustomRelease_TextChanged;
            txtbSettingsCustom2Release.TextChanged += TxtbSettingsCustomRelease_TextChanged;
            txtbSettingsCustom3Release.TextChanged += TxtbSettingsCustomRelease_TextChanged;
            txtbSettingsCustom4Release.TextChanged += TxtbSettingsCustomRelease_TextChanged;
            txtbSettingsCustom5Release.TextChanged += TxtbSettingsCustomRelease_TextChanged;
        }

        private void OnMousepDown(object sender, MouseButtonEventArgs e) {
        }

        /// <summary>
        /// The slot index is taken before the try block, so a toggle with an unknown name raises
        /// ArgumentOutOfRangeException outside the logging handler.
        /// </summary>
        private void TgbtnSettingCustom_Click(object sender, RoutedEventArgs e) {
            ToggleButton tb = sender as ToggleButton;
            // IsChecked is a nullable bool, so comparing it to true treats an indeterminate state
            // the same as unchecked.
            bool enabled = tb.IsChecked == true; var id = getIdFromToggleButtonName(tb);

            try {
                Connections con = lstviewConnections2.SelectedItem as Connections;

                // Nothing changes when no connection is selected in the second connection list
                // view. Otherwise the same slot is updated on the selected connection and in the
                // temporary command list, and an index past either list's end is caught and
                // logged.
                if (null != con) {
                    con.LstCustomCommands[id].IsEnabled = enabled;
                    _lstTempCustomCommands[id].IsEnabled = enabled;
                }
            }
            catch (Exception ex) {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Each handler maps the sender to slot 0 to 4 and passes only that index on; the text
        /// itself is not passed along.
        /// </summary>
        private void TxtbSettingsCustomRelease_TextChanged(object sender, TextChangedEventArgs e) {
            HandleCustomCommandReleaseChangedEvent(getIdFromTxtbName(sender as TextBox));
        }

        private void TxtbSettingsCustomPress_TextChanged(object sender, TextChangedEventArgs e) {
            HandleCustomCommandPressChangedEvent(getIdFromTxtbName(sender as TextBox));
        }

        private void TxtbSettingsCustomLabel_TextChanged(object sender, TextChangedEventArgs e) {
            HandleCustomCommandLableChangedEvent(getIdFromTxtbName(sender as TextBox));
        }

        /// <summary>
        /// The label, press and release boxes of one slot map to the same index. For example,
        /// "txtbSettingsCustom3Press" gives 2. Any other name, including a null sender's, does not
        /// return an index.
        /// </summary>
        private int getIdFromTxtbName(TextBox txtb) {
            switch (txtb.Name) {
                case "txtbSettingsCustom1Label": case "txtbSettingsCustom1Press": case "txtbSettingsCustom1Release":
                    return 0;
                case "txtbSettingsCustom2Label": case "txtbSettingsCustom2Press": case "txtbSettingsCustom2Release":
                    return 1;
                case "txtbSettingsCustom3Label": case "txtbSettingsCustom3Press": case "txtbSettingsCustom3Release":
                    return 2;
                case "txtbSettingsCustom4Label": case "txtbSettingsCustom4Press": case "txtbSettingsCustom4Release":
                    return 3;
                case "txtbSettingsCustom5Label": case "txtbSettingsCustom5Press": case "txtbSettingsCustom5Release":
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The number in the name is one more than the index returned. For example,
        /// "tgbtnSettingCustom4" gives 3, and any other name throws ArgumentOutOfRangeException.
        /// </summary>
        private int getIdFromToggleButtonName(ToggleButton tgbtn) {
            switch (tgbtn.Name) {
                case "tgbtnSettingCustom1":
                    return 0;
                case "tgbtnSettingCustom2":
                    return 1;
                case "tgbtnSettingCustom3":
                    return 2;
                case "tgbtnSettingCustom4":
                    return 3;
                case "tgbtnSettingCustom5":
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// The guard checks the selected connection's volume command list, but the write goes to
        /// the temporary list at index 0 (volume up). If the temporary list is shorter, the indexer
        /// throws and the exception is logged.
        /// </summary>
        private void VolumeUpRelease_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                Connections con = lstviewConnections2.SelectedItem as Connections;

                if ( con != null && con.LstVolumeControlCommands.Count > 0)
                    _lstTempVolumeControlCommands[0].VolumeCommandRelease = VolumeUpRelease.Text;
            }
            catch (Exception ex) {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Volume down uses index 1 of the temporary list, so the temporary list needs at least two
        /// entries even though the guard only checks for one on the connection.
        /// </summary>
        private void VolumeDownRelease_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                Connections con = lstviewConnections2.SelectedItem as Connections;

                if (con != null && con.LstVolumeControlCommands.Count > 0)
                    _lstTempVolumeControlCommands[1].VolumeCommandRelease = VolumeDownRelease.Text;
            }
            catch (Exception ex) {
                _logger.LogException(ex);
            }
        }

        private void VolumeDownPress_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                Connections con = lstviewConnections2.SelectedItem as Connections;
                
                if (con != null && con.LstVolumeControlCommands.Count > 0) 
                    _lstTempVolumeControlCommands[1].VolumeCommandPress = VolumeDownPress.Text;
            }
            catch (Exception ex) {
                _logger.LogException(ex);
            }
        }

        private void VolumeUpPress_TextChanged(object sender, TextChangedEventArgs e) {
            try {
                Connections con = lstviewConnections2.SelectedItem as Connections;

                if (con != null && con.LstVolumeControlCommands.Count > 0)
                    _lstTempVolumeControlCommands[0].VolumeCommandPress = VolumeUpPress.Text;                
            }
            catch (Exception ex) {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Every control value here is set before its change handler is attached. Setting IsChecked
        /// while Checked is subscribed would run Handle, rebuild the contact lists and rewrite
        /// DialerSettings.xml during startup.
        /// </summary>
        private void SetIninitialUIView()
        {
            try
            {
                //Preferences 
                chbSettingsAutomaticalyManageFavorites.IsChecked = _Settings.AutomaticalyManageFavorites;
                chbSettingsExpandedPhoneBooks.IsChecked = _Settings.ExpandPhoneBookEntries;
                txtbSettingsPass.Password = _Settings.SecurityPassword;
                txtbSettingsConfirmPass.Password = _Settings.SecurityPassword;
                // The "password set" toggle is checked only when a non-empty password is stored; a
                // null or empty password leaves it unchecked.
                btnSettingsPassSet.IsChecked = !string.IsNullOrEmpty(_Settings.SecurityPassword);

                chbSettingsAutomaticalyManageFavorites.Checked += CheckBox_Checked;
                chbSettingsAutomaticalyManageFavorites.Unchecked += CheckBox_Unchecked;
                chbSettingsExpandedPhoneBooks.Checked += CheckBox_Checked;
                chbSettingsExpandedPhoneBooks.Unchecked += CheckBox_Unchecked;

                //Call forwarding 
                ddlSelectForwardingType.SelectedIndex = 0;
                // The handler is attached only after SelectedIndex is set to 0, so the default
                // selection does not overwrite the forwarding type loaded from settings.
                ddlSelectForwardingType.SelectionChanged += DdlSelectForwardingType_SelectionChanged;
                
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// The forwarding type is matched on the item's displayed text, so renaming an item in the
        /// markup silently stops it from mapping. Any unmatched text leaves the setting unchanged,
        /// and nothing is saved to disk here.
        /// </summary>
        private void DdlSelectForwardingType_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBoxItem cbi = (sender as ComboBox).SelectedItem as ComboBoxItem;
            if (null != cbi) {
                string Status = (String)cbi.Content;

                switch (Status) {
                    case "All Calls":
                        _Settings.EnCallForwardingType = CallForwardingType.enAll;
                        break;
                    case "Forward on Busy":
                        _Settings.EnCallForwardingType = CallForwardingType.enOnBusy;
                        break;

                    case "Forward on No Answer":
                        _Settings.EnCallForwardingType = CallForwardingType.enOnNoReply;
                        break;

                    default:
                        break;
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e) {
            Handle(sender as ToggleButton);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e) {
            Handle(sender as ToggleButton);
        }

        /// <summary>
        /// Shared by Checked and Unchecked for the two preference boxes, so it reads the current
        /// state instead of assuming which event fired.
        /// </summary>
        private void Handle(ToggleButton toggleButton) {
            try { 
                // Value throws when IsChecked is null. That exception is caught below, so an
                // indeterminate box leaves the settings unchanged and unsaved.
                var isChecked = toggleButton.IsChecked.Value;
                
                switch (toggleButton.Name)
                {
                    case "chbSettingsAutomaticalyManageFavorites":
                        _Settings.AutomaticalyManageFavorites = isChecked;
                        // Both list rebuilds pass true once the setting has been stored, so the
                        // rebuild sees the new value.
                        CreateAutomanegedContactList(true);
                        break;

                    case "chbSettingsExpandedPhoneBooks":
                        _Settings.ExpandPhoneBookEntries = isChecked;
                        CreateExpandedContactsList(true);
                        break;
                }
                // DialerSettings.xml is rewritten on every handled toggle, including names that
                // match neither case.
                SaveDialerSettingsXML(GetDefaultDirectory());
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The manager's events are detached before disconnecting, so messages or state changes
            // raised during the disconnect no longer reach this window's handlers.
            _BoxManager._messageReceived -= _BoxManager__messageReceived;
            _BoxManager._onlineStateChanged -= _BoxManager__onlineStateChanged;
             
            _BoxManager._Socket_Disconnect(_activeConnection);
            // All four files are saved after the disconnect, and the manager reference is cleared
            // last.
            SaveAllXmlFiles(GetDefaultDirectory());
            _BoxManager = null;
        }

        /// <summary>
        /// The file names match the ones read in cnvMainWindow_Loaded, so the next start reloads
        /// what is written here.
        /// </summary>
        private void SaveAllXmlFiles(string defaultDirectory) {
            SaveContactsXML(defaultDirectory);
            SaveConnectionsXML(defaultDirectory);
            SaveCallHistoryXML(defaultDirectory);
            SaveDialerSettingsXML(defaultDirectory);
        }

        private void SaveContactsXML(string defaultDirectory)
        {
            HandlerXML.SaveContactList(Path.Combine(defaultDirectory, "Contacts.xml"), _lstPhoneBookContacts);
        }

        private void SaveConnectionsXML(string defaultDirectory)
        {
            HandlerXML.SaveConnectionsList(Path.Combine(defaultDirectory, "Connections.xml"), _lstConnections);
        }

        private void SaveCallHistoryXML(string defaultDirectory)
        {
            HandlerXML.SaveCallHistory(Path.Combine(defaultDirectory, "CallHistory.xml"), _lstCallHistory);
        }

        private void SaveDialerSettingsXML(string defaultDirectory)
        {
            HandlerXML.SaveDialerSettings(Path.Combine(defaultDirectory, "DialerSettings.xml"), _Settings);
        }

        /// <summary>
        /// A non-empty string takes precedence and is parsed by BrushConverter, and colorBrush is
        /// then ignored. A null or empty string instead builds a solid brush from colorBrush. The
        /// callers pass either a hex string with Transparent, or an empty string with a named
        /// color.
        /// </summary>
        private void SetIndicatorColor(string sColor, Color colorBrush)
        {
            if (!String.IsNullOrEmpty(sColor))
            {
                BrushConverter converter = new BrushConverter();
                Brush brush = null;
                brush = converter.ConvertFromString(sColor) as Brush;

                indicatorVoIPConnection.Fill = brush;
            }
            else
            {
                var brush = new SolidColorBrush();
                brush.Color = colorBrush;
                indicatorVoIPConnection.Fill = brush;
            }
        }

        /// <summary>
        /// DeleteObject releases a GDI object handle. ConvertBitmap uses it to free the HBITMAP
        /// that GetHbitmap creates.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Each call creates a new HBITMAP from the resource bitmap and deletes it once the
        /// BitmapSource has copied it.
        /// </summary>
        private ImageSource ConvertBitmap(System.Drawing.Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();
            // IntPtr.Zero means no palette, and Int32Rect.Empty takes the whole bitmap. The result
            // is built from the handle before that handle is freed.
            ImageSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
             hBitmap,
             IntPtr.Zero,
             Int32Rect.Empty,
             BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(hBitmap);
            return source;
        }

        /// <summary>
        /// Sets the connection indicator fill, the home button image and the call forwarding
        /// button's visibility. The phone type, online flag and registration status together choose
        /// which of these change.
        /// </summary>
        private void UpdateIndicator(DialerPhoneType phoneType, bool bOnline, LineRegistryStatus regStatus)
        {
            //Dialer device status indicator
            if (phoneType == DialerPhoneType.enVoIP)
            {
                if (bOnline)
                {
                    // Only the listed registration states change anything; any other state leaves
                    // the indicator, image and forwarding button as they were.
                    switch (regStatus)
                    {
                            //Registered
                        case LineRegistryStatus.enRegistered:
                        case LineRegistryStatus.enRegisteredSecondary:
                            SetIndicatorColor("#25cb30", Colors.Transparent);
                            btnCallForwarding.Visibility = System.Windows.Visibility.Visible;
                            // The image element is looked up by the name "image" inside
                            // btnNavigateHome's applied template each time it is needed, so it is
                            // not cached.
                            var buttonImage = btnNavigateHome.Template.FindName("image", btnNavigateHome) as System.Windows.Controls.Image;
                            buttonImage.Source = ConvertBitmap(Properties.Resources.Connection_green_64);
                            break;
                            //Offline
                        case LineRegistryStatus.enNotRegistered:
                        // Not registered and a reconfigure request are shown the same way: a red
                        // indicator and red image, with forwarding still visible.
                        case LineRegistryStatus.enUserReconfigureRequest:
                            buttonImage = btnNavigateHome.Template.FindName("image", btnNavigateHome) as System.Windows.Controls.Image;
                            buttonImage.Source = ConvertBitmap(Properties.Resources.Connection_red_64);
                            SetIndicatorColor("", Colors.Red);
                            btnCallForwarding.Visibility = System.Windows.Visibility.Visible;
                            break;
                        // This case leaves the home button image unchanged, so it keeps whichever
                        // connection image was last set.
                        case LineRegistryStatus.enNoProxyDefined :
                             // Hide call forwarding button
                            btnCallForwarding.Visibility = System.Windows.Visibility.Hidden;
                        
                            // Blue indicator (connected, but no VoIP settings)
                            SetIndicatorColor("", Colors.LightBlue);
                            break;
                    }

                }
                else
                {
                    // When offline in VoIP mode, the indicator turns light gray, the grey image is
                    // shown and forwarding is hidden, whatever regStatus says.
                    SetIndicatorColor("", Colors.LightGray);
                    var buttonImage = btnNavigateHome.Template.FindName("image", btnNavigateHome) as System.Windows.Controls.Image;
                    buttonImage.Source = ConvertBitmap(Properties.Resources.Connection_grey_64);
                    btnCallForwarding.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            else //if plain mode then logic changes , registered status is always offline
            {
                // Outside VoIP mode regStatus is ignored and forwarding visibility is not touched.
                // An online line gets the same indicator string as a registered VoIP line, but
                // with the orange image.
                if (bOnline)
                {
                    SetIndicatorColor("#25cb30", Colors.Transparent);
                    var buttonImage = btnNavigateHome.Template.FindName("image", btnNavigateHome) as System.Windows.Controls.Image;
                    buttonImage.Source = ConvertBitmap(Properties.Resources.Connection_orange_64);
                }
                else
                {
                    SetIndicatorColor("", Colors.LightGray);
                    var buttonImage = btnNavigateHome.Template.FindName("image", btnNavigateHome) as System.Windows.Controls.Image;
                    buttonImage.Source = ConvertBitmap(Properties.Resources.Connection_grey_64);
                }
            }
        }

        /// <summary>
        /// Both IDLE and NOTINITIALIZED count as "no call"; every other state is treated as a call
        /// in progress.
        /// </summary>
        private bool IsLinePartyIdleState(LinePartyState st)
        {
            if (st == LinePartyState.enIDLE || st == LinePartyState.enNOTINITIALIZED)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Treats the entry at index 0 of _lstActiveCalls as the single telco call. With no entry
        /// and a non-idle state, a call is created; with no entry and an idle state, nothing
        /// happens. With an entry and an idle state, it is removed; otherwise it is updated. Any
        /// exception is logged, leaving the list as far as it got.
        /// </summary>
        private void UpdateTelcoLineParty(LineParty lnParty)
        {

            try
            {

                //If no current call
                if (_lstActiveCalls.Count == 0)
                {
                    //And telco call still in progress
                    if (!IsLinePartyIdleState(lnParty.EnLinePartyState))
                    {
                        //insert new call into active calls
                        ActiveCall acNew = null;
                        // The new call is added to the list first, and its fields are then set
                        // through acNew in the steps below.
                        CreateNewActiveCallByNumber(lnParty.CallParty, 0, lnParty.EnLinePartyState, out acNew);
                        AddActiveCallToList(acNew);

                        // A call first seen already ACTIVE takes its shift from the reported
                        // active duration and its start time from now.
                        if (lnParty.EnLinePartyState == LinePartyState.enACTIVE)
                        {
                            acNew.ActiveCallShift = lnParty.LinePartyActiveDuration;
                            acNew.CallStartTime = DateTime.Now;
                        }

                        //fixing the missing phone number when using an overlapping extension
                        if (lnParty.EnLinePartyState == LinePartyState.enDIALING
                            && !string.IsNullOrEmpty(lnParty.CallParty))
                        {
                            acNew.ActiveCallShift = lnParty.LinePartyActiveDuration;
                            SetPhoneNumber(lnParty.CallParty);

                            // Some firmware versions do not update the calling party address after a pick up,
                            // so the number in the dial entry box is assumed to belong to the calling party.
                            _dtKeyPressedTelcoDialing = DateTime.Now.AddSeconds(-20);
                        }

                        //Check the initiating state of the call
                        if (lnParty.EnLinePartyState == LinePartyState.enINCOMING)
                        {
                            // A call first seen as INCOMING is recorded as Missed, and it is not
                            // marked identified, so the next update looks up the caller. An
                            // INCOMING call that goes idle without an ACTIVE update keeps Missed.
                            acNew.EnCallHistoryType = CallHistoryType.enMissed;
                            acNew.CallInitiationTimeStamp = DateTime.Now;
                        }
                        else
                        {
                            // For any other first state, the history type depends on whether
                            // GetLinePartyDigit(0, 0) returns 1: Incoming if so, Placed otherwise.
                            if ((_BoxManager.GetLinePartyDigit(0, 0) == 1))
                            {
                                acNew.EnCallHistoryType = CallHistoryType.enIncoming;
                            }
                            else
                            {
                                acNew.EnCallHistoryType = CallHistoryType.enPlaced;
                            }

                            // Marking the call identified here skips the phone book lookup on
                            // later updates. DIALING and DIAL_TONE are excluded, so those calls
                            // are looked up later.
                            if (lnParty.EnLinePartyState != LinePartyState.enDIALING
                                && lnParty.EnLinePartyState != LinePartyState.enDIAL_TONE)
                                _lstActiveCalls[0].IsCallerIdentified = true;
                        }
                    }
                }
                else //there is a current call
                {
                    //If Call Terminated
                    if (IsLinePartyIdleState(lnParty.EnLinePartyState))
                    {
                        //remove line from active call list
                        RemoveActiveCallsFromList(_lstActiveCalls.First(), lnParty.IsRedialed);
                        //set line party idle
                        _BoxManager.SetLinePartyState(0, 0, LinePartyState.enIDLE);
                        // An idle report ends the call. The first active call is removed, passing
                        // along the redial flag, and line party 0,0 is reset to idle. Returning
                        // here skips the label refresh below, so the telco labels keep their last
                        // values.
                        return;
                    }

                    else
                    {

                        //set call status
                        if (lnParty.EnLinePartyState == LinePartyState.enACTIVE)
                        {
                            // An answered call turns Missed into Incoming. For example, INCOMING
                            // followed by ACTIVE ends as Incoming, and a placed call stays Placed.
                            if (_lstActiveCalls[0].EnCallHistoryType == CallHistoryType.enMissed)
                                _lstActiveCalls[0].EnCallHistoryType = CallHistoryType.enIncoming;

                            // Every ACTIVE update sets the start time, but the write-once setter
                            // keeps only the first.
                            _lstActiveCalls[0].CallStartTime = DateTime.Now;

                        }
                        //if call is still in progress
                        //Search for a Display name
                        if (!_lstActiveCalls[0].IsCallerIdentified && lnParty.EnLinePartyState != LinePartyState.enDIALING)
                        {
                            // The lookup runs at most once per call, because both branches below
                            // set IsCallerIdentified. It is also skipped while the line is
                            // DIALING.
                            Contact contactItem = null; int phoneEntryId = 0;
                            // phoneEntryId indexes the matched contact's phone entries. The stored
                            // number is shown, not the raw call party, and the phone type is shown
                            // by its enum description.
                            if (FindContactInPhoneBookByNumber(lnParty.CallParty, out contactItem, out phoneEntryId))
                            {
                                _lstActiveCalls[0].CallName = contactItem.Name;
                                _lstActiveCalls[0].CallPhone = contactItem.LstPhoneEntries[phoneEntryId].PhoneNumber;
                                _lstActiveCalls[0].CallPhoneType = contactItem.LstPhoneEntries[phoneEntryId].EnPhoneType.GetDescription();
                                _lstActiveCalls[0].ContactId = contactItem.Id;
                                _lstActiveCalls[0].IsCallerIdentified = true;
                                _lstActiveCalls[0].CompanyName = contactItem.Company;
                            }
                            else
                            {
                                // When no contact matches, the name and number are derived from
                                // the raw call party string, and the company and phone type are
                                // cleared.
                                _lstActiveCalls[0].CallName = GetCallerDisplayNameFromCallParty(lnParty.CallParty);
                                _lstActiveCalls[0].CallPhone = GetCallerNumberFromCallParty(lnParty.CallParty);
                                _lstActiveCalls[0].CompanyName = "";
                                _lstActiveCalls[0].CallPhoneType = "";
                                _lstActiveCalls[0].IsCallerIdentified = true;
                            }
                        }
                    }
                }
                // This runs for new and ongoing calls, but not after a removal. The reported state
                // is stored on the first call before the telco labels are redrawn from it.
                if (_lstActiveCalls.Count > 0)
                {
                    _lstActiveCalls[0].EnLinePartyState = lnParty.EnLinePartyState;
                    RefreshTelcoScreen(_lstActiveCalls[0]);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Copies the call's status, name, phone type and number into the four telco labels; it
        /// changes nothing else.
        /// </summary>
        private void RefreshTelcoScreen(ActiveCall item)
        {
            lblTelcoCallStatus.Content = item.CallStatus;
            lblTelcoCallName.Content = item.CallName;
            lblTelcoCallPhoneType.Content = item.CallPhoneType;
            lblTelcoCallPhone.Content = item.CallPhone;
        }
        #endregion

    }
}
