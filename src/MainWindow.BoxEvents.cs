/*
 * Reacts to the box manager's online-state and message events and keeps the main window in step
 * with the box. Each handler body is queued onto the window's dispatcher, so all control and field
 * updates run on the UI thread. Going online sends a batch of queries, and the replies come back
 * through the message handler. For each reply the handler asks for the first field still unknown
 * and returns, so line state builds up over several round trips before parties and the screen for
 * the app state are updated. Call-forwarding handlers turn settings controls into forwarding
 * commands, and UpdateCallForwardingView maps a reported forwarding state back onto those controls
 * and _Settings.
 */
namespace LorneDex {
    using System;
    using System.Linq;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>Interaction logic for MainWindow.xaml </summary>
    public partial class MainWindow : Window
    {
        #region Implemented interface events

        /// <summary>
        /// Handles the box going online or offline. The whole body runs later on the UI thread, and
        /// any exception it raises is logged rather than passed back to the dispatcher.
        /// </summary>
        private void _BoxManager__onlineStateChanged(object sender, TimpanogosManagerEventArgs e)
        {
            // BeginInvoke queues the lambda and returns at once, so the manager's calling thread
            // is not blocked while controls are updated. The lambda reads e when it runs, not when
            // it is queued.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {
                    // The online branch marks the window connected, resets to the home screen,
                    // then sends every startup query the active connection calls for. The replies
                    // are processed by _BoxManager__messageReceived.
                    if (e.bOnline)
                    {
                        _logger.LogInfoMessage("Box is ONLINE. Inquire register status and state of parti_lines");

                        // The field is set before any query goes out, so later handlers already
                        // see a connected state when replies arrive.
                        _bIsConnected = true;
                        this.SetDefaultHomeScreen();

                        // The group names are copied into the manager before any query is sent, so
                        // they are in place for whatever the manager does with the replies.
                        _BoxManager.SpeakerGroupName = _activeConnection.SpearkerGroupName;
                        _BoxManager.MicroGroupName = _activeConnection.MicroGroupName;

                        // Each query is sent only when the connection defines it. An empty or null
                        // command string is skipped rather than sent.
                        if (!String.IsNullOrEmpty(_activeConnection.MuteQueryCommand))
                        {
                            this._BoxManager._Socket_SendMessage(_activeConnection.MuteQueryCommand, false);
                        }

                        if (!String.IsNullOrEmpty(_activeConnection.VolumeSliderQueryMin))
                        {
                            this._BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryMin, false);
                        }

                        if (!String.IsNullOrEmpty(_activeConnection.VolumeSliderQueryMax))
                        {
                            this._BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryMax, false);
                        }

                        if (!String.IsNullOrEmpty(_activeConnection.VolumeSliderQueryCurrent))
                        {
                            this._BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryCurrent, false);
                        }

                            // With a speaker group the min, max and current level queries are
                            // built from the group name. Without one, the connection's own volume
                            // queries are sent again, this time with the second argument true.
                            if (_activeConnection.UseSpeakerGroup)
                        {
                            this._BoxManager._Socket_SendMessage(String.Format("EP {0} LEVEL MIN_GAIN", _activeConnection.SpearkerGroupName), true);
                            this._BoxManager._Socket_SendMessage(String.Format("EP {0} LEVEL MAX_GAIN", _activeConnection.SpearkerGroupName), true);
                            this._BoxManager._Socket_SendMessage(String.Format("EP {0} LEVEL", _activeConnection.SpearkerGroupName), true);
                        }
                        else
                        {
                            // Same three optional queries as above. Each is guarded separately, so
                            // a connection may define any subset of them.
                            if (!String.IsNullOrEmpty(_activeConnection.VolumeSliderQueryMin))                            {
                                this._BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryMin, true);
                            }

                            if (!String.IsNullOrEmpty(_activeConnection.VolumeSliderQueryMax))
                            {
                                this._BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryMax, true);
                            }

                            if (!String.IsNullOrEmpty(_activeConnection.VolumeSliderQueryCurrent))
                            {
                                this._BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryCurrent, true);
                            }
                        }

                            // The mute-level query for the micro group is sent only when that
                            // group is in use. Otherwise no mute query is built here beyond
                            // MuteQueryCommand above.
                            if (_activeConnection.UseMicroGroup)
                        {
                            this._BoxManager._Socket_SendMessage(String.Format("EP {0} LEVEL MUTE", _activeConnection.MicroGroupName), true);
                        }

                        // The connection name is shown upper-cased. It is shown on both the VoIP
                        // and the Telco path.
                        this.lblRoomName.Text = this._activeConnection.ConnectionName.ToUpper();

                        if (_activeConnection.PhoneType == DialerPhoneType.enVoIP)
                        {
                            this.UpdateIndicator(_activeConnection.PhoneType, true, LineRegistryStatus.enNoProxyDefined);
                            this.btnDND.Visibility = Visibility.Visible;
                            this.btnCallForwarding.Visibility = Visibility.Visible;

                            this._BoxManager._Socket_SendMessage(CmdProvider.getInquireRegStatusCmd(1,DialerPhoneType.enVoIP),true);
                            this._BoxManager._Socket_SendMessage(CmdProvider.getInquireDNDStatusCmd(1, DialerPhoneType.enVoIP), true);
                        }
                        else
                        {
                            // Telco lines have no DND or forwarding, so both buttons are hidden.
                            // Hidden still reserves their layout space, unlike Collapsed.
                            this.UpdateIndicator(_activeConnection.PhoneType, true, LineRegistryStatus.enNoProxyDefined);
                            this.btnCallForwarding.Visibility = Visibility.Hidden;
                            this.btnDND.Visibility = Visibility.Hidden;

                            // Telco startup only asks for the display name. Hook, direction and
                            // caller-ID inquiries follow one by one from the message handler.
                            this._BoxManager._Socket_SendMessage(CmdProvider.getDisplayNameCmd(1, DialerPhoneType.enTelco), true);
                        }
                    }
                    else
                    {
                        // The offline branch clears the connected flag and shows the disconnected
                        // caption. It also disables volume and resets the indicator and forwarding
                        // icon.
                        _logger.LogInfoMessage("Box is gone OFFLINE.");

                        _bIsConnected = false;
                        lblRoomName.Text = Properties.Resources.sResConnectionDisconnected;

                        // The idle canvas is shown only when the start-up canvas is not on screen
                        // and no connection change is in progress. Otherwise the current screen
                        // stays as it is.
                        if (cnvStartUp.Visibility != Visibility.Visible)
                        {
                            if (!_isInChangeConnection)
                            {
                                this.ShowIdleCanvas();
                            }
                        }


                        // The volume buttons stay disabled until some other code enables them
                        // again. Nothing in the online branch re-enables them.
                        btnVolumeDown.IsEnabled = false;
                        btnVolumeUp.IsEnabled = false;

                        // The indicator is drawn as offline for the connection's phone type, using
                        // enNoProxyDefined as the registry status.
                        this.UpdateIndicator(_activeConnection.PhoneType, false, LineRegistryStatus.enNoProxyDefined);

                        // The room number label falls back to the value stored in _Settings. The
                        // forwarding button image inside the template is reset to the plain icon.
                        this.lblRoomNumber.Content = _Settings.RoomNumber;
                        (this.btnCallForwarding.Template.FindName("image", this.btnCallForwarding) as Image).Source = this.ConvertBitmap(Properties.Resources.Forward_64);
                    }
                }
                catch (Exception excp)
                {
                    // Any exception, including a null from the template image lookup, is logged
                    // and swallowed so it never escapes on the UI thread.
                    _logger.LogException(excp);
                }
            }), null);
        }


        private void btnSettingsForwardingUpdate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, and .Value would throw if the toggle were in the
                // indeterminate state. The catch below would log that.
                if (this.btnSettingsForwardingActivate.IsChecked.Value)
                {
                    if (string.IsNullOrEmpty(txtbForwardCallsTo.Text))
                    {
                        MessageBox.Show(Properties.Resources.sResChooseCallFrwNumber, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }

                    // The text may be "Name number" as built by UpdateCallForwardingView, so only
                    // the last space-separated token is sent. For example, "Front Desk 1234" sends
                    // "1234".
                    String[] arr = txtbForwardCallsTo.Text.Split(' ');
                    if (arr.Count() > 0)
                    {
                        // The dropdown index is turned into a 1-based type code. Index 0, 1 or 2
                        // becomes 1, 2 or 3, which is the same order UpdateCallForwardingView uses
                        // for all, on-busy and no-reply.
                        int cfwType = (ddlSelectForwardingType.SelectedIndex + 1);

                        // Forwarding is first set to type 0 before the new type is sent. Each
                        // update therefore starts from a cleared forwarding state.
                        this._BoxManager._Socket_SendMessage(CmdProvider.getKeyCallForwardingCmd(1, DialerPhoneType.enVoIP) + " 0", true);    
                        this._BoxManager._Socket_SendMessage(CmdProvider.getKeyCallForwardingCmd(1, DialerPhoneType.enVoIP) + " " + cfwType.ToString(), true);                    
                        // The key-call command carries the target number. It is sent after the
                        // type, so the number follows the forwarding mode it belongs to.
                        this._BoxManager._Socket_SendMessage(CmdProvider.getKeyCallCmd(1, DialerPhoneType.enVoIP) + " " + arr.Last(), true);    
                    }
                    else
                    {
                        MessageBox.Show(Properties.Resources.sResFailedPrepareCallFrwNumber, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                        return;
                    }
                }
                else
                {
                    // With the toggle unchecked, only the type-0 command is sent. No number is
                    // sent.
                    this._BoxManager._Socket_SendMessage(CmdProvider.getKeyCallForwardingCmd(1, DialerPhoneType.enVoIP) + " 0", true);                    
                }
            }
            catch(Exception exc)
            {
                this._logger.LogException(exc);
            }
        }

        /// <summary>
        /// Records in _Settings which forwarding type the checked radio button stands for. It
        /// matches on the button's Name, so renaming a button in XAML silently stops it from
        /// updating the setting.
        /// </summary>
        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                // A sender that is not a RadioButton gives null here, and reading Name then
                // throws. The catch below logs that case.
                RadioButton rb = sender as RadioButton;
                String sName = rb.Name;

                // Names not listed leave EnCallForwardingType unchanged.
                switch (sName)
                {
                    case "rbForwardAllCalls":
                        _Settings.EnCallForwardingType = CallForwardingType.enAll;
                        break;
                    case "rbForwardOnBusy": 
                        _Settings.EnCallForwardingType = CallForwardingType.enOnBusy;
                        break;
                    case "rbForwardOnNoAnswer": 
                        _Settings.EnCallForwardingType = CallForwardingType.enOnNoReply;
                        break;
                }
            }
            catch(Exception exc)
            {
                _logger.LogException(exc);
            }
        }

        /// <summary>
        /// Switches the phone book and favourites into a contact-picking mode for the forwarding
        /// target. Other navigation is disabled, and the normal edit buttons are replaced by
        /// Cancel.
        /// </summary>
        private void btnSettingsForwardingSelect_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The Done handlers are called with null sender and args to close any open editing
                // first. They must therefore work without using either argument.
                this.btnPhoneBookDone_Click(null, null);
                this.btnFavortiesDone_Click(null, null);
     
                //change Phone Book action button with 'Add to Forward','Cancel'

                _bChooseCallForwardedContact = true;

                // Only favourites and phone book remain reachable while a forwarding contact is
                // being chosen. Adding favourites is also blocked.
                this.btnDialer.IsEnabled = false;
                this.btnHistory.IsEnabled = false;
                this.btnSettings2.IsEnabled = false;
                this.btnFavoritesAdd.IsEnabled = false;

                // Both tabs are explicitly enabled, in case an earlier state left them disabled.
                this.btnFavorites.IsEnabled = true;
                this.btnPhoneBook.IsEnabled = true;

                //Phone book buttons
                this.btnPhoneDone.Visibility = Visibility.Hidden;
                this.btnPhoneBookAdd.Visibility = Visibility.Hidden;
                this.btnPhoneBookEdit.Visibility = Visibility.Hidden;
                // Cancel is the only visible phone book action in this mode. The favourites panel
                // below follows the same pattern.
                this.btnPhoneBookCancel.Visibility = Visibility.Visible;

                //Favourite buttons
                this.btnFavoritesAdd.Visibility = Visibility.Hidden;
                this.btnFavoritesEdit.Visibility = Visibility.Hidden;
                this.btnFavoritesDone.Visibility = Visibility.Hidden;
                this.btnFavoritesCancel.Visibility = Visibility.Visible;

                // The phone book tab opens last, after the button states are set, so it appears
                // already in picking mode.
                this.SetPhoneBookTabActive(); 
            }
            catch(Exception exc)
            {
                _logger.LogException(exc);
            }
        }

        /// <summary>
        /// Shows a forwarding state reported by the box in the settings controls, the forwarding
        /// button icon and _Settings. Types other than the four listed leave everything unchanged.
        /// </summary>
        private void UpdateCallForwardingView(CallForwardingType cfwType,string sCallforwardingNumber)
        {
            try
            {
                Contact findedContact = null;
                int nSelectedIndex = 0;

                // The three active types differ only in the dropdown index they select. Each one
                // fills the target text, checks the toggle, sets the enabled icon, and stores the
                // number part in _Settings.
                switch (cfwType)
                {
                    // enNone clears the toggle and restores the plain icon and the room number
                    // label, but leaves the target text and dropdown as they were.
                    case CallForwardingType.enNone:
                        this.btnSettingsForwardingUpdate.IsEnabled = true;
                        this.btnSettingsForwardingActivate.IsEnabled = true;
                        this.btnSettingsForwardingActivate.IsChecked = false;
                        (this.btnCallForwarding.Template.FindName("image", this.btnCallForwarding) as Image).Source = this.ConvertBitmap(Properties.Resources.Forward_64);
                        _Settings.SwitchCallForwardingTitle = false;
                        this.lblRoomNumber.Content = _Settings.RoomNumber;
                        break;

                    // When the number matches a phone book contact, the text becomes "Name
                    // number". The Update click later takes the last space-separated token back
                    // out of that text.
                    case CallForwardingType.enAll:
                        if (this.FindContactInPhoneBookByNumber(sCallforwardingNumber, out findedContact, out nSelectedIndex))
                        {
                            this.txtbForwardCallsTo.Text = findedContact.Name + " "+sCallforwardingNumber;
                        }
                        else this.txtbForwardCallsTo.Text = sCallforwardingNumber;
                        // Index 0 is all calls, 1 is on busy and 2 is no reply. This matches the
                        // +1 type code built in btnSettingsForwardingUpdate_Click.
                        this.ddlSelectForwardingType.SelectedIndex = 0;
                        this.btnSettingsForwardingUpdate.IsEnabled = true;
                        this.btnSettingsForwardingActivate.IsEnabled = true;
                        _Settings.SwitchCallForwardingTitle = true;
                        // Only the part before the first '@' is kept. For example, "1234@host"
                        // stores "1234", and a number without '@' is stored whole.
                        String[] arr_1 = sCallforwardingNumber.Split('@');
                        _Settings.CallForwrdNumbr = arr_1[0];
                        this.btnSettingsForwardingActivate.IsChecked = true;
                        (this.btnCallForwarding.Template.FindName("image", this.btnCallForwarding) as Image).Source = this.ConvertBitmap(Properties.Resources.Forward_enabled_64);
                        break;

                    case CallForwardingType.enOnBusy:
                        if (this.FindContactInPhoneBookByNumber(sCallforwardingNumber, out findedContact, out nSelectedIndex))
                        {
                            this.txtbForwardCallsTo.Text = findedContact.Name + " " + sCallforwardingNumber;
                        }
                        else this.txtbForwardCallsTo.Text = sCallforwardingNumber;
                        // On-busy forwarding selects dropdown index 1. The rest of this branch
                        // repeats the enAll steps in a slightly different order.
                        this.ddlSelectForwardingType.SelectedIndex = 1;
                        this.btnSettingsForwardingUpdate.IsEnabled = true;
                        this.btnSettingsForwardingActivate.IsEnabled = true;
                        this.btnSettingsForwardingActivate.IsChecked = true;
                        (this.btnCallForwarding.Template.FindName("image", this.btnCallForwarding) as Image).Source = this.ConvertBitmap(Properties.Resources.Forward_enabled_64);
                        _Settings.SwitchCallForwardingTitle = true;
                        String[] arr_2 = sCallforwardingNumber.Split('@');
                        _Settings.CallForwrdNumbr = arr_2[0];
                        break;

                    case CallForwardingType.enOnNoReply:
                        if (this.FindContactInPhoneBookByNumber(sCallforwardingNumber, out findedContact, out nSelectedIndex))
                        {
                            this.txtbForwardCallsTo.Text = findedContact.Name + " " + sCallforwardingNumber;
                        }
                        else this.txtbForwardCallsTo.Text = sCallforwardingNumber;
                        // No-reply forwarding selects dropdown index 2.
                        this.ddlSelectForwardingType.SelectedIndex = 2;
                        this.btnSettingsForwardingUpdate.IsEnabled = true;
                        this.btnSettingsForwardingActivate.IsEnabled = true;
                        this.btnSettingsForwardingActivate.IsChecked = true;
                        (this.btnCallForwarding.Template.FindName("image", this.btnCallForwarding) as Image).Source = this.ConvertBitmap(Properties.Resources.Forward_enabled_64);
                        _Settings.SwitchCallForwardingTitle = true;
                        String[] arr_3 = sCallforwardingNumber.Split('@');
                        _Settings.CallForwrdNumbr = arr_3[0];
                        break;
                }
            }
            catch(Exception exc)
            {
                _logger.LogException(exc);
            }
        }

        /// <summary>
        /// Processes each status message from the box on the UI thread. It first fetches any line
        /// fields still unknown, then updates parties, the active-call list and the screen for the
        /// reported app state.
        /// </summary>
        private void _BoxManager__messageReceived(object sender, TimpanogosManagerEventArgs e)
        {
            // As with the online handler, the work is queued on the dispatcher. e is captured and
            // read only when the lambda runs.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                try
                {

                    // Returning from inside the lambda only ends this queued callback. The null
                    // case is logged and nothing else changes.
                    if (e == null)
                    {
                        _logger.LogError("TimpanogosManagerEventArgs is null.");
                        return;
                    }


                    // Messages without lineInfo change nothing in the window.
                    if (e.lineInfo != null)
                    {
                        this.LogBoxManagerInfo(e, _activeConnection.PhoneType);
                       
                        // For VoIP, each check below sends one inquiry and returns. The fields are
                        // therefore filled in this fixed order over successive messages:
                        // registered name, active parties, call-forward status, then registration
                        // status.
                        if (_activeConnection.PhoneType == DialerPhoneType.enVoIP)
                        {
                            // The display-name command is sent when the registered name is still
                            // unknown. The rest of this message is not processed.
                            if (e.lineInfo.IsRegnameUnknown)
                            {
                                this._BoxManager._Socket_SendMessage(CmdProvider.getDisplayNameCmd(1, DialerPhoneType.enVoIP), true);
                                return;
                            }

                            // The first reply that knows the registered name but not the parties
                            // resets the screen to idle and selects the active connection. It also
                            // shows the registered name as the room number before the parties are
                            // requested.
                            if (e.lineInfo.IsActivePartiesUnknown)
                            {
                                if (!_isInChangeConnection)
                                {
                                    this.ShowIdleCanvas();
                                }

                                this.SetSelectedConnectionItemById(_activeConnection.Id);
                                this.UpdateCustomButtons(false);

                                // The registered name is also written to _Settings, which is where
                                // the offline branch restores the room number label from.
                                this.lblRoomNumber.Content = e.lineInfo.RegisteredName;
                                this._Settings.RoomNumber = e.lineInfo.RegisteredName;
                                this.btnNavigateHome.Visibility = Visibility.Visible;
                                (this.btnCallForwarding.Template.FindName("image", this.btnCallForwarding) as Image).Source = this.ConvertBitmap(Properties.Resources.Forward_64);

                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireActivePartiesCmd(1, DialerPhoneType.enVoIP), true);
                                return;
                            }

                            // The forwarding status is requested before the registration status,
                            // so the forwarding view is filled first.
                            if (e.lineInfo.IsCallForwardStatusUnknown)
                            {
                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireCallForwardingStatus(1, DialerPhoneType.enVoIP), true);

                                return;
                            }

                            // Only when all four fields are known does processing reach the DND,
                            // indicator and forwarding updates and the party loop.
                            if (e.lineInfo.IsRegStatusUnknown)
                            {
                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireRegStatusCmd(1, DialerPhoneType.enVoIP), true);
                                return;
                            }

                            // Both mute and reject count as DND on and share the red icon. DND
                            // values not listed leave the icon and _DndOn unchanged.
                            switch (e.lineInfo.DndStatus)
                            {
                                case DNDStatus.enNotSet:
                                    {
                                        this.UpdateButtonContentResourcesImage(this.btnDND, "Disturb 64.png");
                                        _DndOn = false;
                                        break;
                                    }

                                // Mute and reject are not shown differently here.
                                case DNDStatus.enMute:
                                    {
                                        this.UpdateButtonContentResourcesImage(this.btnDND, "Disturb-red 64.png");
                                        _DndOn = true;
                                        break;
                                    }
                                case DNDStatus.enReject:
                                    {
                                        this.UpdateButtonContentResourcesImage(this.btnDND, "Disturb-red 64.png");
                                        _DndOn = true;
                                        break;
                                    }
                            }

                            // The flag is a one-shot request from the manager. It is cleared
                            // before updating, so the real registry status is drawn once each time
                            // the manager raises it.
                            if (_BoxManager.UpdateConnectionIndicator)
                            {
                                _BoxManager.UpdateConnectionIndicator = false;
                                this.UpdateIndicator(_activeConnection.PhoneType, true, e.lineInfo.EnLineRegistryStatus);
                            }

                            // A forwarding notification either refreshes the settings view or,
                            // when the box reports an error text, shows only that text and leaves
                            // the view unchanged.
                            if (e.bCallFrwrdNotification)
                            {
                                if (string.IsNullOrEmpty(e.lineInfo.CallForwardingErrorMsg))
                                {
                                    this.UpdateCallForwardingView(e.lineInfo.EnCallForwardingType, e.lineInfo.CallForwardingNumber);
                                }
                                else
                                {
                                    // The error is shown in a modal box, so the rest of this
                                    // message waits until the user closes it.
                                    MessageBox.Show(e.lineInfo.CallForwardingErrorMsg, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                                }
                            }
                        }
                        else //DialerPhoneType.enTelco
                        {
                            // Telco follows the same fetch-one-then-return pattern. The fixed
                            // order is hook status, off-hook duration, direction, caller ID, then
                            // digits dialed.
                            if (e.lineInfo.IsHookStatusUnknown)
                            {
                                if (!_isInChangeConnection)
                                {
                                    this.ShowIdleCanvas();
                                }

                                this.SetSelectedConnectionItemById(_activeConnection.Id);

                                this.UpdateCustomButtons(false);

                                this.lblRoomName.Text = this._activeConnection.ConnectionName.ToUpper();
                                this.lblRoomNumber.Content = e.lineInfo.RegisteredName;
                                this._Settings.RoomNumber = e.lineInfo.RegisteredName;

                                this.btnNavigateHome.Visibility = Visibility.Visible;
                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireHookStatusCmd(1, DialerPhoneType.enTelco), true);
                                return;
                            }

                            // Each remaining Telco inquiry is sent only when the previous fields
                            // are already known.
                            if (e.lineInfo.IsHookDurationUnknown)
                            {
                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireOffHookDurationCmd(1, DialerPhoneType.enTelco), true);
                                return;
                            }

                            if (e.lineInfo.IsDirectionUnknown)
                            {
                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireDirectionCmd(1, DialerPhoneType.enTelco), true);
                                return;
                            }

                            if (e.lineInfo.IsCallerIDUnknown)
                            {
                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireCallerIdCmd(1, DialerPhoneType.enTelco), true);
                                return;
                            }

                            if (e.lineInfo.IsDigitsDialedSinceOffHookUnknown)
                            {
                                this._BoxManager._Socket_SendMessage(CmdProvider.getInquireDigitsDialedSinceOffHookCmd(1, DialerPhoneType.enTelco), true);
                                return;
                            }
                        }

                        // Selection and count are read before the parties are updated. This lets
                        // the code below tell whether a call was added or removed.
                        int nSelectedActItem     = this.lstbActiveCalls.SelectedIndex;
                        int nActiveCallsCount    = this._lstActiveCalls.Count();

                        if (_activeConnection.PhoneType == DialerPhoneType.enVoIP)
                        {
                            // Each VoIP party is applied by its ID, including state, durations,
                            // digit and redial flag.
                            for (int i = 0; i < e.lineInfo.LstLineParties.Count; i++)
                            {
                                UpdateLinePartyById(e.lineInfo.LstLineParties[i].ID,
                                                    e.lineInfo.LstLineParties[i].EnLinePartyState, 
                                                    e.lineInfo.LstLineParties[i].CallParty,
                                                    e.lineInfo.LstLineParties[i].LinePartyActiveDuration,
                                                    e.lineInfo.LstLineParties[i].LinePartyHoldDuration,
                                                    e.lineInfo.LstLineParties[i].Digit,
                                                    e.lineInfo.LstLineParties[i].IsRedialed);
                            }
                        }
                        else //For Telco one id always paste as 0
                        {
                            // Telco supports a single party, so only the first list entry is used.
                            UpdateTelcoLineParty(e.lineInfo.LstLineParties[0]);
                        }

                        // The screen is chosen from the app state the manager reports. States not
                        // listed here leave the canvases as they are.
                        switch (e.enAppState)
                        {
                            // In a call, the active-call tab and in-call canvas are shown, the
                            // call button switches to the on-hook style, and both entry fields are
                            // cleared.
                            case AppDialerState.enInCall:
                                this.SetActiveCallTabActive(this._activeConnection.PhoneType);
                                this.ShowInCallCanvas();
                                this.btnCall.Style = (System.Windows.Style)this.FindResource("ButtonOnHookCallStyle");
                                this.lblPhoneNumber.Text = "";
                                this.txtbSIPURI.Text = "";
                                break;

                            // Returning to idle clears hold, restores the on-hook call button,
                            // moves focus to the visible entry field, and resets the custom-action
                            // caption and panels. A custom action the manager still holds is then
                            // left through TransitToCustomUIstate(false, ...).
                            case AppDialerState.enIdle:
                                this.SetSoftKeyButtonState(this.btnHold, false);

                                if (!_isInChangeConnection)
                                {
                                    this.ShowIdleCanvas();
                                }

                                this.btnCall.Style = (System.Windows.Style)this.FindResource("ButtonOnHookCallStyle");

                                // Backspace is enabled and the number cleared only for Telco. VoIP
                                // keeps whatever was typed.
                                if (_activeConnection.PhoneType == DialerPhoneType.enTelco)
                                {
                                    this.btnBackSpace.IsEnabled = true;
                                    this.lblPhoneNumber.Text = "";
                                }

                                // The user changed connections while a call was in progress and is returning to a waiting connection
                                // Setting focus to the dialing panel will not work.  It will throw an ArgumentException. We must not bother with the focus
                                // if a speed dial popup is active.
                                if (System.Windows.Application.Current.Windows.OfType<SpeedDialPopup>().Count() == 0)
                                {
                                    if ((this.lblPhoneNumber.IsFocused == false) && (this.cnvDialer.Visibility == Visibility.Visible) && (this.cnvDialerSipUriPadArea.Visibility != Visibility.Visible))
                                    {
                                        this.lblPhoneNumber.Focusable = true;
                                        this.lblPhoneNumber.Focus();
                                    }

                                    if ((this.txtbSIPURI.IsFocused == false) && (this.cnvDialer.Visibility == Visibility.Visible) && (this.cnvDialerSipUriPadArea.Visibility == Visibility.Visible))
                                    {
                                        this.txtbSIPURI.Focusable = true;
                                        this.txtbSIPURI.Focus();
                                    }
                                }

                                // The custom-action caption is hidden, but its Add and Cancel
                                // buttons are made visible. They are ready for the next time the
                                // caption canvas is shown.
                                this.cnvCaptionUserCastomAction.Visibility = Visibility.Hidden;
                                this.lblCustomCaption.Content = "";

                                this.btnCaptionUserCustomActionAdd.Visibility = Visibility.Visible;
                                this.btnCaptionUserCustomActionCancel.Visibility = Visibility.Visible;
                                // The phone book and favourites canvases are moved back to the
                                // top, and their search panels are repainted with the default grey
                                // of RGB 225, 223, 219.
                                Canvas.SetTop(this.cnvPhoneBook, 0.0);
                                this.cnvPhoneBookSearchSortPanel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(225, 223, 219));
                                this.cnvPhoneBookAddEditPanel.Visibility = Visibility.Visible;


                                Canvas.SetTop(this.cnvFavourites, 0.0);
                                this.cnvFavouritesSearchSortPanel.Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(225, 223, 219));

                                // enNoneAction means no custom action is pending, so the
                                // transition call is skipped.
                                if (this._BoxManager.EnCustomUserUIaction != CustomUserUIactions.enNoneAction)
                                {
                                    this.TransitToCustomUIstate(false, this._BoxManager.EnCustomUserUIaction);

                                }

                                break;

                            // Off hook switches the call button to the off-hook style. For Telco
                            // it also disables backspace while the line is open.
                            case AppDialerState.enOffHook:
                                this.btnCall.Style = (System.Windows.Style)this.FindResource("ButtonOffHookCallStyle");

                                if (!_isInChangeConnection)
                                {
                                    this.ShowIdleCanvas();
                                }

                                if (_activeConnection.PhoneType == DialerPhoneType.enTelco)
                                {
                                    this.btnBackSpace.IsEnabled = false;
                                }

                                break;

                            // Adding a call is handled only for the add-call and the two transfer
                            // actions. Any other custom action leaves the screen unchanged.
                            case AppDialerState.enAddNewCall:

                                CustomUserUIactions en_CustomUserUIaction = this._BoxManager.EnCustomUserUIaction;
                                switch (en_CustomUserUIaction)
                                {
                                    // These three actions share the same handling. All of them let
                                    // the user pick a second party.
                                    case CustomUserUIactions.enAddCall:
                                    case CustomUserUIactions.enAssignedTransfer:
                                    case CustomUserUIactions.enBlindTransfer:
                                        bool bTransferIsPressed = false;
                                        // A party in any dialing state means a transfer is already
                                        // being dialed. The loop stops at the first one found.
                                        foreach(ActiveCall call in this._lstActiveCalls)
                                        {
                                            if (call.EnLinePartyState == LinePartyState.enDIALING || 
                                                call.EnLinePartyState == LinePartyState.enTRANSFERRING_DIALING ||
                                                call.EnLinePartyState == LinePartyState.enBLIND_TRANSFERRING_DIALING)
                                            {  
                                                    bTransferIsPressed = true;
                                                    break;
                                            }
                                        }

                                        //check is 'Transfer' was pressed and new ' Add call' state was given
                                        //in this case the Favourites tab is not activated.
                                        if (!bTransferIsPressed)
                                        {
                                            this.SetFavouriteTabActive();
                                        }

                                        // The custom UI is entered for the current action, and the
                                        // call button switches to the off-hook style.
                                        this.TransitToCustomUIstate(true, en_CustomUserUIaction);
                                        this.btnCall.Style = (System.Windows.Style)this.FindResource("ButtonOffHookCallStyle");

                                        if (!_isInChangeConnection)
                                        {
                                            this.ShowIdleCanvas();
                                        }

                                        // All navigation is re-enabled. This undoes what the
                                        // forwarding-contact picker disabled.
                                        this.btnFavorites.IsEnabled = true;
                                        this.btnDialer.IsEnabled = true;
                                        this.btnPhoneBook.IsEnabled = true;
                                        this.btnHistory.IsEnabled = true;
                                        this.btnSettings2.IsEnabled = true;
                                        break;
                                }

                                break;

                            // Both start-up states hide the home button and show the start-up
                            // canvas.
                            case AppDialerState.enNotInitialized:
                            case AppDialerState.enStartUp:

                                this.btnNavigateHome.Visibility = Visibility.Hidden;
                                this.ShowStartUpCanvas();
                                break;
                        }


                        // The list box regenerates its items, so entries changed in place by the
                        // party updates are redrawn.
                        lstbActiveCalls.Items.Refresh();
                        // With an empty list the previous selection is not touched, and soft keys
                        // are not updated.
                        if (_lstActiveCalls.Count > 0)
                        {
                            // A changed count selects the last call. For example, two calls
                            // growing to three selects index 2. With the same count the earlier
                            // selection is restored.
                            if (nActiveCallsCount != _lstActiveCalls.Count)
                            {
                                this.lstbActiveCalls.SelectedIndex = _lstActiveCalls.Count - 1;
                                this._activeCallSelectedItem = _lstActiveCalls.Last();
                            }
                            else
                            {
                                // The index was read before the party updates. It is restored here
                                // because Refresh can reset the list box selection.
                                this.lstbActiveCalls.SelectedIndex = nSelectedActItem;
                                this._activeCallSelectedItem = this._lstActiveCalls[nSelectedActItem];
                            }
                            this.UpdateSoftKeysButtons(this._activeCallSelectedItem);
                        }
                    }
                }
                catch (Exception excp)
                {
                    _logger.LogException(excp);
                }
            }), null);
        }


        #endregion


        #region private methods

        /// <summary>
        /// Creates and shows the volume control window owned by this window, at 1 by 1 pixels and
        /// 0.1 opacity, positioned 75 units below the main window's top.
        /// </summary>
        private void InitializeVolumeSliderDialog()
        {
            try
            {
                this._dlgVolumeControl = new VolumeControlWindow();
                // Setting Owner keeps the dialog above the main window and minimizes it together
                // with the main window.
                this._dlgVolumeControl.Owner = this;
                // With this opacity and size, the window is shown but barely visible until other
                // code resizes it.
                this._dlgVolumeControl.Opacity = 0.1;
                this._dlgVolumeControl.Width = 1;
                this._dlgVolumeControl.Height = 1;
                this._dlgVolumeControl.Show();
                // Top and Left are set after Show, so the window is placed relative to the main
                // window's position at that moment.
                this._dlgVolumeControl.Top = this.Top + 75;
                this._dlgVolumeControl.Left = this.Left;

            }
            catch (Exception excp)
            {
                this._logger.LogException(excp);
            }
        }

        /// <summary>
        /// Returns the default data folder under the user's Documents folder, creating it first
        /// when it does not exist yet.
        /// </summary>
        private static String GetDefaultDirectory()
        {
            String strDir = Properties.Resources.sResDefaultDirectoryName;

            // One leading backslash is removed. Path.Combine returns the second path alone when it
            // is rooted, and "\\Data" would otherwise discard the Documents folder.
            if (strDir[0] == '\\')
            {
                strDir = strDir.Substring(1);
            }

            // SpecialFolder.Personal is the current user's Documents folder.
            String defaultDir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), strDir);

            // CreateDirectory also creates any missing parent folders, so a nested folder name in
            // the resource works too.
            if (!System.IO.Directory.Exists(defaultDir))
            {
                System.IO.Directory.CreateDirectory(defaultDir);
            }

            return defaultDir; 
        }

        #endregion
    }
}
