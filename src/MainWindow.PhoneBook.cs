/*
 * Manages the phone book, connection settings and call actions for the main window. Import reads a
 * CSV file into contacts, trims and normalizes their phone entries, and merges them into
 * _lstPhoneBookContacts, optionally replacing contacts with the same name. It then saves the list
 * to XML and rebuilds the derived expanded and auto-managed lists before refreshing the views.
 * Dialing stores the outbound number and contact ids in fields that CreateNewActiveCallByNumber
 * reads and then resets, and RemoveActiveCallsFromList turns an ending call into a saved history
 * entry. Connection handlers save the edited fields, push the active connection into _BoxManager
 * and derive button states from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using LorneDex.Properties;

namespace LorneDex
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Any exception from reading the file, merging or saving is logged and reported with the
        /// failure message. Changes already made to the in-memory lists by that point are kept, and
        /// the views are not refreshed.
        /// </summary>
        private void btnSettingsPhoneBookImport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog openFileDialog = new OpenFileDialog();
                // The .txt and .csv extensions share one filter entry, so both are offered as CSV
                // input.
                openFileDialog.Filter = "CSV files (*.txt;*.csv)|*.txt;*.csv";
                openFileDialog.Multiselect = false;

                if (openFileDialog.ShowDialog() == true)
                {
                    string sFileName = openFileDialog.FileName;

                    // iLastId is handed to ImportContacts together with the file name. It stays 0
                    // when the phone book is empty.
                    int iLastId = 0;
                    if (_lstPhoneBookContacts.Count > 0)
                    {
                        // This takes the last non-expanded contact in list order, not the largest
                        // Id. If every entry is expanded, Last throws and the catch reports a
                        // failed import.
                        iLastId = _lstPhoneBookContacts.Where(x => x.IsExpanded == false).ToList().Last().Id;
                    }

                    List<Contact> lstContacts = null;
                    // ImportContacts returns the parsed contacts through the out parameter. The
                    // phone book is not touched until after this call.
                    HandlerCSV.ImportContacts(sFileName, iLastId, out lstContacts);

                    // Expanded entries are dropped before the merge so that only real contacts are
                    // matched and saved. They are rebuilt by CreateExpandedContactsList further
                    // down. The file is read first, so a file that fails to import leaves them.
                    _lstExpandedContacts.Clear();
                    _lstPhoneBookContacts.RemoveAll(item => item.IsExpanded == true);

                    foreach (Contact contact in lstContacts)
                    {
                        // Each contact keeps at most four phone entries, and anything past index 3
                        // is dropped. For example, 6 entries give RemoveRange(4, 2), which leaves
                        // entries 0 to 3.
                        if (contact.LstPhoneEntries.Count > 4)
                        {
                            contact.LstPhoneEntries.RemoveRange(4, contact.LstPhoneEntries.Count - 4);
                        }

                        // Only the first entry flagged as default keeps the flag, and later flags
                        // are cleared. For example, the flags [false, true, true] become [false,
                        // true, false].
                        bool bDefaultFound = false;
                        for (int i = 0; i < contact.LstPhoneEntries.Count; i++)
                        {
                            if (bDefaultFound)
                            {
                                if (contact.LstPhoneEntries[i].IsDefaultNumber)
                                    contact.LstPhoneEntries[i].IsDefaultNumber = false;
                            }
                            else
                            {
                                if (contact.LstPhoneEntries[i].IsDefaultNumber)
                                {
                                    bDefaultFound = true;
                                }
                            }
                        }
                        // When no entry was flagged, the first one becomes the default. A contact
                        // with no entries is left as it is.
                        if (!bDefaultFound && contact.LstPhoneEntries.Count > 0)
                            contact.LstPhoneEntries[0].IsDefaultNumber = true;
                    }
                    

                    foreach (Contact item in lstContacts)
                    {
                        // The overwrite checkbox is read once for each imported contact, and its
                        // Value is used directly.
                        bool? bChecked = chbSettingsOveriteDuplicated.IsChecked;
                        if (bChecked.Value && _lstPhoneBookContacts.Count > 0)
                        {
                            int iIndex = 0;
                            // FindIndex is repeated until it returns -1, so every existing contact
                            // with the same first, middle and last name is removed, not just the
                            // first one. string.Compare is case-sensitive, so "Ann" and "ann"
                            // count as different names.
                            while (-1 != iIndex)
                            {
                                iIndex = _lstPhoneBookContacts.FindIndex(x => string.Compare(x.FirstName, item.FirstName) == 0 &&
                                                                            string.Compare(x.LastName, item.LastName) == 0 &&
                                                                            string.Compare(x.MiddleName, item.MiddleName) == 0);
                                if (-1 != iIndex)
                                {
                                    _lstPhoneBookContacts.RemoveAt(iIndex);
                                }
                            }
                            // The imported contact is appended at the end. It becomes the last
                            // non-expanded entry, so it is the one the next import or add reads
                            // for iLastId.
                            _lstPhoneBookContacts.Add(item);


                        }
                        else
                        {
                            // Without overwrite, a contact with the same name is kept next to the
                            // imported one.
                            _lstPhoneBookContacts.Add(item);
                        }
                    }

                    // The expanded entries were removed above, so only non-expanded contacts are
                    // in the list when it is saved.
                    SaveContactsXML(GetDefaultDirectory());

                    // This rebuilds the expanded entries removed before the merge and the
                    // auto-managed list, so the views below show the merged data.
                    CreateExpandedContactsList(false);
                    CreateAutomanegedContactList(false);
                    lstviewPhoneBook.Items.Refresh();
                    // The phone book list is refilled only when a sort entry is selected.
                    SortEntry selectedPhoneBookItem = sortPhoneBookListView.SelectedItem as SortEntry;
                    if (selectedPhoneBookItem != null)
                        UpdatePhoneBookListView(selectedPhoneBookItem.Id);

                    lstviewFavorites.Items.Refresh();
                    // The favorites view is refreshed through both its items and its default
                    // collection view.
                    System.Windows.Data.CollectionViewSource.GetDefaultView(lstviewFavorites.ItemsSource).Refresh();
                    SortEntry selectedFavoritesItem = sortFavoritesListView.SelectedItem as SortEntry;
                    if (selectedFavoritesItem != null)
                        UpdateFavouritesListView(selectedFavoritesItem.Id);

                    // The success message appears only after the merge and the save have
                    // completed. Cancelling the file dialog shows no message at all.
                    MessageBox.Show(Properties.Resources.sResImportContactsSucceeded, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                MessageBox.Show(Properties.Resources.sResImportContactsFailed, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// The whole _lstPhoneBookContacts list is passed to ExportContacts. The success message
        /// appears only when it returns true. A false result shows nothing, and an exception shows
        /// the failure message.
        /// </summary>
        private void btnSettingsPhoneBookExport_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (HandlerCSV.ExportContacts("1.0", _lstPhoneBookContacts))
                {
                    MessageBox.Show(Properties.Resources.sResExportCintactsSucceeded, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                MessageBox.Show(Properties.Resources.sResExportContactsFailed, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Which list view supplies the edited fields depends on _isEditAtStartUp:
        /// lstviewConnections is used when editing at startup, otherwise lstviewConnections2.
        /// </summary>
        private void btnSettingsConnectionSave_Click(object sender, RoutedEventArgs e)
        {
            if (_isEditAtStartUp)
            {
                SaveSettingsConnectionFields(lstviewConnections);
            }
            else
            {
                SaveSettingsConnectionFields(lstviewConnections2);
            }

            // we only want to allow this for this option
            if (_activeConnection != null)
            {
                // The active connection is matched by Id, so it must be present in
                // _lstConnections, otherwise First throws. There is no try block in this handler.
                _lstConnections.First(p => p.Id == _activeConnection.Id).IsConnected = true;
            }
            lstviewConnections2.Items.Refresh();
            lstviewConnections.Items.Refresh();

            // Passing true makes UpdateCustomButtons skip FillSettingsListView.
            UpdateCustomButtons(true);

            // configure the box manager with this given connections configuration
            _BoxManager.UpdateConnectionParameters(_activeConnection);

            // send command to ASR: get Audio Root value to get min and max corectly
            if (_activeConnection != null)
            {
                // Each query is sent only when it is configured, so an empty minimum or maximum
                // query sends nothing for that value.
                if (!string.IsNullOrEmpty(_activeConnection.VolumeSliderQueryMin))
                    _BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryMin, false);
                if (!string.IsNullOrEmpty(_activeConnection.VolumeSliderQueryMax))
                    _BoxManager._Socket_SendMessage(_activeConnection.VolumeSliderQueryMax, false);
            }


            // Both branches leave the settings page. When editing at startup, the startup canvas
            // is shown first.
            if (_isEditAtStartUp)
            {
                ShowStartUpCanvas();
                btnSettingsBack_Click(null, null);
            }
            else
            {
                btnSettingsBack_Click(null, null);
            }
            // The cancel button is hidden once the edit has been saved.
            btnEditConnectionCancel.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Reloading the fields from the selected connection discards unsaved edits in the text
        /// boxes. Nothing happens when no connection is selected.
        /// </summary>
        private void btnSettingsConnectionCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Connections connSelected = lstviewConnections2.SelectedItem as Connections;
                if (connSelected != null)
                {
                    DisplaySettingsConnectionFields(connSelected);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// The new connection gets two volume commands, up and down, and five custom commands with
        /// Ids 0 to 4, all with empty strings. UpdateCustomButtons reads LstCustomCommands at
        /// indexes 0 to 4, so it needs all five entries.
        /// </summary>
        private void CreateNewConnectionObject()
        {
            VolumeControlCommand volUp = new VolumeControlCommand { CmdType = VolumeCommandType.enUp, VolumeCommandPress = "", VolumeCommandRelease = "", VolumeSliderChangedNotification = "" };
            VolumeControlCommand volDown = new VolumeControlCommand { CmdType = VolumeCommandType.enDown, VolumeCommandPress = "", VolumeCommandRelease = "", VolumeSliderChangedNotification = "" };
            List<VolumeControlCommand> lstVol = new List<VolumeControlCommand>();
            lstVol.Add(volUp);
            lstVol.Add(volDown);
            CustomCommand cc = new CustomCommand { Id = 0, CustomLabel = "", CustomPressCommand = "", CustomReleaseCommand = "" };
            CustomCommand cc1 = new CustomCommand { Id = 1, CustomLabel = "", CustomPressCommand = "", CustomReleaseCommand = "" };
            CustomCommand cc2 = new CustomCommand { Id = 2, CustomLabel = "", CustomPressCommand = "", CustomReleaseCommand = "" };
            CustomCommand cc3 = new CustomCommand { Id = 3, CustomLabel = "", CustomPressCommand = "", CustomReleaseCommand = "" };
            CustomCommand cc4 = new CustomCommand { Id = 4, CustomLabel = "", CustomPressCommand = "", CustomReleaseCommand = "" };
            List<CustomCommand> lstCC = new List<CustomCommand>();
            lstCC.Add(cc);
            lstCC.Add(cc1);
            lstCC.Add(cc2);
            lstCC.Add(cc3);
            lstCC.Add(cc4);
            Connections connNew = new Connections { ConnectionName = "New Connection", LstVolumeControlCommands = lstVol, LstCustomCommands = lstCC };
            _lstConnections.Add(connNew);
            // The XML is written before RefreshConnectionsIDs runs. The connection's Id is not set
            // in this method.
            SaveConnectionsXML(GetDefaultDirectory());

            RefreshConnectionsIDs();
            lstviewConnections.Items.Refresh();
            lstviewConnections2.Items.Refresh();
        }

        /// <summary>
        /// List.Add appends at the end, so the last item in _lstConnections is the connection that
        /// CreateNewConnectionObject just created.
        /// </summary>
        private void btnSettingsConnectionAdd_Click(object sender, RoutedEventArgs e)
        {
            CreateNewConnectionObject();

            // select the newly added connection
            Connections lastItem = _lstConnections[_lstConnections.Count - 1];
            lstviewConnections2.SelectedItem = lastItem;
        }

        /// <summary>
        /// When no security password is set, the handler opens the connection settings and adds a
        /// connection right away. Otherwise the phone controls are dimmed to 0.3 while the password
        /// dialog is shown. Opacity goes back to 1 whether or not the password is accepted.
        /// </summary>
        private void btnAddConnection_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_Settings.SecurityPassword))
            {
                _bSettingsClicked = true;
                ShowSettingsCanvas();
                DisplaySettingsPage(SettingsTabPages.enConnection, true);
                // The handler is invoked directly, with this as sender and null event args.
                btnSettingsConnectionAdd_Click(this, null);
                return;
            }

            cnvPhoneControls.Opacity = 0.3;
            CheckSecurityPassWindow dlg = new CheckSecurityPassWindow(_Settings.SecurityPassword);
            dlg.Owner = this;
            if (dlg.ShowDialog() == true)
            {
                _bSettingsClicked = true;
                ShowSettingsCanvas();
                DisplaySettingsPage(SettingsTabPages.enConnection, true);
                btnSettingsConnectionAdd_Click(this, null);
            }
            cnvPhoneControls.Opacity = 1;
        }

        /// <summary>
        /// The connection selected in the startup list is handed to the double-click handler.
        /// Nothing happens when no connection is selected.
        /// </summary>
        private void btnConnect_Click(object sender, RoutedEventArgs e)
        {
            if (-1 != lstviewConnections.SelectedIndex)
            {
                Connections connModified = lstviewConnections.SelectedItem as Connections;
                HandleConnectionsItemDoubleClick(connModified, null);
            }
        }

        /// <summary>
        /// The edited fields are saved first, so the connection handed to the double-click handler
        /// carries the values currently in the text boxes.
        /// </summary>
        private void btnSettingsConnect_Click(object sender, RoutedEventArgs e)
        {
            if (-1 != lstviewConnections2.SelectedIndex)
            {
                SaveSettingsConnectionFields(lstviewConnections2);
                lstviewConnections2.Items.Refresh();
                lstviewConnections.Items.Refresh();

                Connections connModified = lstviewConnections2.SelectedItem as Connections;

                HandleConnectionsItemDoubleClick(connModified, null);
            }
        }

        /// <summary>
        /// This only acts when the startup canvas is not already visible. It sets
        /// _isInChangeConnection, shows the back button and hides call forwarding before showing
        /// the startup canvas.
        /// </summary>
        private void btnNavigateHome_Click(object sender, RoutedEventArgs e)
        {
            if (cnvStartUp.Visibility != Visibility.Visible)
            {
                _isInChangeConnection = true;

                btnStartUpBack.Visibility = Visibility.Visible;
                _isShowCallForwarding = false;
                cnvCallForwarding.Visibility = Visibility.Hidden;
                ShowStartUpCanvas();
            }
        }


        /// <summary>
        /// Call stores the outbound number and contact ids, then sends the call command with the
        /// number appended after a space. If _activeConnection is null, reading PhoneType throws
        /// and the exception is only logged.
        /// </summary>
        private void Call(string strPhone, int iContactId, int iContactParentId = -1)
        {
            try
            {
                // The pending custom UI action is reset before each dial.
                _BoxManager.EnCustomUserUIaction = CustomUserUIactions.enNoneAction;

                // For example, "+49 30 123" becomes "4930123".
                strPhone = correctPhoneNumber(strPhone);

                // CreateNewActiveCallByNumber reads these three fields and resets them to empty
                // and -1.
                _sOutboundPhone = strPhone;
                _iOutboundContactId = iContactId;
                _iOutboundContactParentId = iContactParentId;

                _BoxManager._Socket_SendMessage(CmdProvider.getKeyCallCmd(1, _activeConnection.PhoneType) + " " + strPhone, true);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Only spaces and plus signs are removed. For example, "+1 (555) 01" becomes "1(555)01",
        /// and the parentheses stay.
        /// </summary>
        private string correctPhoneNumber(string strPhone)
        {
            return strPhone.Replace(" ", "").Replace("+","");
        }

        /// <summary>
        /// The number comes from the SIP URI box when the SIP pad is visible, otherwise from the
        /// phone number label.
        /// </summary>
        private void btnCall_Click(object sender, RoutedEventArgs e)
        {
            string sPhoneToCall = "";
            if (cnvDialerSipUriPadArea.Visibility == Visibility.Visible)
            {
                sPhoneToCall = txtbSIPURI.Text;
            }
            else
            {
                sPhoneToCall = lblPhoneNumber.Text.ToString();
            }

            if (!string.IsNullOrEmpty(sPhoneToCall))
            {
                // On Telco while off-hook, the hook command with argument 0 is sent and the
                // handler returns, so the typed number is not dialed here.
                if (_activeConnection?.PhoneType == DialerPhoneType.enTelco && _BoxManager.EnAppState == AppDialerState.enOffHook)
                {
                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyHookCmd(1, DialerPhoneType.enTelco) + " 0", true);
                    return;
                }
                else if (_activeConnection?.PhoneType == DialerPhoneType.enVoIP)
                {
                    // On VoIP while off-hook or adding a call, the UI state is restored and the
                    // party command for OffHookLinePartyId is sent instead of dialing.
                    if (_BoxManager.EnAppState == AppDialerState.enOffHook || _BoxManager.EnAppState == AppDialerState.enAddNewCall)
                    {
                        TransitToCustomUIstate(false, _BoxManager.EnCustomUserUIaction);
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _BoxManager.OffHookLinePartyId, true);
                        return;
                    }
                    else
                    {
                        Call(sPhoneToCall, -1, -1);
                    }
                }
                else
                {
                    // This branch also runs when no connection is active. In that case Call logs
                    // the exception it hits.
                    Call(sPhoneToCall, -1, -1);
                }
            }
            else
            {
                // In case no number was specified by the user, we should issue a reset to the ASR.
                if (_activeConnection?.PhoneType == DialerPhoneType.enVoIP)
                {
                    // With no number on VoIP, idle sends the bare hook command, while off-hook or
                    // adding a call sends the party command. Other states send nothing.
                    if (_BoxManager.EnAppState == AppDialerState.enIdle)
                    {
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHookCmd(1, DialerPhoneType.enVoIP), true);
                    }
                    else if (_BoxManager.EnAppState == AppDialerState.enOffHook || _BoxManager.EnAppState == AppDialerState.enAddNewCall)
                    {
                        TransitToCustomUIstate(false, _BoxManager.EnCustomUserUIaction);
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _BoxManager.OffHookLinePartyId, true);
                    }
                }
                else
                {
                    // Any connection that is not VoIP, including none, is handled here. Idle sends
                    // hook with 1, off-hook sends hook with 0, and other states send nothing.
                    if (_BoxManager.EnAppState == AppDialerState.enIdle)
                    {
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHookCmd(1, DialerPhoneType.enTelco) + " 1", true);
                    }
                    else if(_BoxManager.EnAppState == AppDialerState.enOffHook)
                    {
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHookCmd(1, DialerPhoneType.enTelco) + " 0", true);
                    }
                }
            }
            // The user doesn't see any hightlight element, while in the Setup window - because the focus is in there.  
            // Set the keyboard focus, in order to hightlight it (if needed).
            lblPhoneNumber.Focus();
        }

        /// <summary>
        /// The Telco hook-flash command is sent whatever the connection type is.
        /// UpdateCustomButtons shows this button only for Telco connections.
        /// </summary>
        private void btnFlashLightning_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _BoxManager._Socket_SendMessage(CmdProvider.getDialerHookFlashCmd(1, DialerPhoneType.enTelco), true);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
            // The user doesn't see any hightlight element, while in the Setup window - because the focus is in there.  
            // Set the keyboard focus, in order to hightlight it (if needed).
            lblPhoneNumber.Focus();
        }

        /// <summary>
        /// Enter dials the SIP URI only while off-hook or adding a call. In any other state,
        /// pressing Enter does nothing.
        /// </summary>
        private void txtbSIPURI_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if (_BoxManager.EnAppState == AppDialerState.enOffHook || _BoxManager.EnAppState == AppDialerState.enAddNewCall)
                {
                    Call(txtbSIPURI.Text, -1, -1);
                }
            }
        }

        /// <summary>
        /// The list box shows _lstActiveCalls directly, so additions and removals in that list are
        /// what it displays.
        /// </summary>
        private void InitializeActiveCallsListBox()
        {
            lstbActiveCalls.ItemsSource = _lstActiveCalls;
        }

        protected void HandleActiveCallsItemDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// This handler expects the sender to be a ListBoxItem whose Content is an ActiveCall.
        /// </summary>
        protected void HandleActiveCallsItemLeftButtonClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //store selected item
            _activeCallSelectedItem = (sender as System.Windows.Controls.ListBoxItem).Content as ActiveCall;

            //update status related data
            UpdateSoftKeysButtons(_activeCallSelectedItem);
        }

        /// <summary>
        /// The party string is split on '&lt;', quotes are removed and angle brackets trimmed. For
        /// example, "\"Alice\" &lt;sip:100@host&gt;" gives "sip:100@host". The "sip:" prefix is not
        /// stripped here. A null input throws inside the try, so "" is returned.
        /// </summary>
        private string GetCallerNumberFromCallParty(string sCallParty)
        {
            string sNumber = "";
            try
            {
                string[] arrParty = sCallParty.Split('<');
                // When there are several '<' characters, only the second segment is used. For
                // example, "a<b<c>" gives "b".
                if (arrParty.Count() > 1)
                {
                    if (!string.IsNullOrEmpty(arrParty[1]))
                    {
                        sNumber = arrParty[1].Replace("\"", string.Empty);
                        sNumber = sNumber.Trim('>', '<');
                    }
                }
                else if (!string.IsNullOrEmpty(arrParty[0]))
                {
                    sNumber = arrParty[0].Replace("\"", string.Empty);
                    sNumber = sNumber.Trim('>', '<');
                }

                // This is the fallback when the chosen segment gives nothing. For example,
                // "\"Bob\" <" has an empty second segment, so the whole string is used, and
                // removing quotes and trimming the brackets gives "Bob ".
                if (sNumber == "")
                {
                    sNumber = sCallParty.Replace("\"", string.Empty);
                    sNumber = sNumber.Trim('>', '<');
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }

            return sNumber;
        }


        /// <summary>
        /// The greedy pattern captures everything between the first and the last double quote.
        /// "\"Alice\" &lt;100&gt;" gives "Alice", while "\"A\" \"B\"" gives A" "B. Without two
        /// quotes and at least one character between them, the whole party string is returned. A
        /// null input gives "".
        /// </summary>
        private string GetCallerDisplayNameFromCallParty(string sCallParty)
        {
            string sDisplayName = "";
            try
            {
                string sPattern = "(?<=\").+(?=\")";
                sDisplayName = System.Text.RegularExpressions.Regex.Match(sCallParty, sPattern).Value;

                if (sDisplayName == "")
                {
                    sDisplayName = sCallParty;
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }

            return sDisplayName;
        }

        /// <summary>
        /// Contacts are scanned in list order, and the first matching entry wins. Stored numbers
        /// lose their spaces and "sip:", and the input is parsed by GetCallerNumberFromCallParty.
        /// For example, a stored "sip: 100" and the input "\"X\" &lt;100&gt;" both reduce to "100".
        /// The comparison is case-sensitive.
        /// </summary>
        private bool FindContactInPhoneBookByNumber(string strInputPhone, out Contact contactItemFromBook, out int iPhoneIndex)
        {
            contactItemFromBook = null;
            // iPhoneIndex stays 0 when no match is found, so callers must check the return value
            // before using it.
            iPhoneIndex = 0;

            try
            {
                if (string.IsNullOrEmpty(strInputPhone))
                {
                    return false;
                }
                string strPhone = GetCallerNumberFromCallParty(strInputPhone);

                foreach (Contact item in _lstPhoneBookContacts)
                {
                    for (int i = 0; i < item.LstPhoneEntries.Count; i++)
                    {
                        string strCurrentPhone = item.LstPhoneEntries[i].PhoneNumber.Replace(" ", "");
                        strCurrentPhone = strCurrentPhone.Replace("sip:", "");

                        if (string.Compare(strCurrentPhone, strPhone) == 0)
                        {
                            contactItemFromBook = item;
                            iPhoneIndex = i;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// This matches the same way as FindContactInPhoneBookByNumber, but the contact's ParentId
        /// must also equal iParentID. A parent id of -1 returns false without scanning.
        /// </summary>
        private bool FindContactInPhoneBookByParentId(string strInputPhone, int iParentID, out Contact contactItemFromBook, out int iPhoneIndex)
        {
            contactItemFromBook = null;
            iPhoneIndex = 0;

            try
            {
                if (string.IsNullOrEmpty(strInputPhone) || iParentID == -1)
                {
                    return false;
                }
                string strPhone = GetCallerNumberFromCallParty(strInputPhone);

                foreach (Contact item in _lstPhoneBookContacts)
                {
                    for (int i = 0; i < item.LstPhoneEntries.Count; i++)
                    {
                        string strCurrentPhone = item.LstPhoneEntries[i].PhoneNumber.Replace(" ", "");
                        strCurrentPhone = strCurrentPhone.Replace("sip:", "");

                        if (string.Compare(strCurrentPhone, strPhone) == 0 && iParentID == item.ParentId)
                        {
                            contactItemFromBook = item;
                            iPhoneIndex = i;
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
            return false;
        }

        /// <summary>
        /// A pending outbound dial takes priority over the given number. The contact is then looked
        /// up by the dialed contact Id first, then by parent id, then by number alone. When no
        /// contact is found, the stored call-log name and number are used if present, otherwise the
        /// party string is parsed.
        /// </summary>
        private void CreateNewActiveCallByNumber(string strPhoneNumber, int iLineParty, LinePartyState state, out ActiveCall item)
        {
            item = new ActiveCall();
            item.ID = iLineParty;
            bool bContactFound = false;

            Contact contactFromBook = null;
            int iIndex = 0;

            // For example, if the given party is "\"X\" <200>" while _sOutboundPhone is "100", the
            // call is built for "100" and marked as placed.
            if (string.IsNullOrEmpty(strPhoneNumber) || !string.IsNullOrEmpty(_sOutboundPhone))
            {
                strPhoneNumber = _sOutboundPhone;
                item.EnCallHistoryType = CallHistoryType.enPlaced;
            }

            if (_iOutboundContactId != -1)
            {
                // The FindIndex check keeps Single from running when no contact has that Id.
                // Single still requires exactly one contact with the Id.
                int iIndexToStoreAniInPbook = _lstPhoneBookContacts.FindIndex(x => x.Id == _iOutboundContactId);
                if (iIndexToStoreAniInPbook < 0)
                {
                    bContactFound = false;
                }
                else
                {
                    bContactFound = true;
                    contactFromBook = _lstPhoneBookContacts.Single(x => x.Id == _iOutboundContactId);
                    int i = 0;
                    // Each stored number is normalized like the dialed one. For example, a stored
                    // "+1 555" becomes "1555" and matches an outbound "1555". If nothing matches,
                    // iIndex stays 0 and the first entry is used.
                    foreach (PhoneEntry phoneItem in contactFromBook.LstPhoneEntries)
                    {
                        if (string.Compare(correctPhoneNumber(phoneItem.PhoneNumber), _sOutboundPhone) == 0)
                        {
                            iIndex = i;
                            break;
                        }
                        i++;
                    }
                }
            }
            else
            {
                if (_iOutboundContactParentId != -1)
                {
                    bContactFound = FindContactInPhoneBookByParentId(strPhoneNumber, _iOutboundContactParentId, out contactFromBook, out iIndex);
                }
                else
                {
                    bContactFound = FindContactInPhoneBookByNumber(strPhoneNumber, out contactFromBook, out iIndex);
                }
            }

            // The outbound fields are reset whether or not a contact was found, so a dial affects
            // only the next call created.
            _sOutboundPhone = string.Empty;
            _iOutboundContactId = -1;
            _iOutboundContactParentId = -1;

            if (bContactFound)
            {
                // contactFromBook.LstPhoneEntries must contain iIndex. The lookups above return
                // either the index of the matching entry or 0.
                item.CallName = contactFromBook.Name;
                item.CallPhone = contactFromBook.LstPhoneEntries[iIndex].PhoneNumber;
                item.CallPhoneType = contactFromBook.LstPhoneEntries[iIndex].EnPhoneType.GetDescription();
                item.EnLinePartyState = state;
                item.AddCallActiveTimer();
                item.ContactId = contactFromBook.Id;
                item.CompanyName = contactFromBook.Company;
                item.IsCallerIdentified = true;
            }
            else
            {
                // With no call-log number set, the display name and number are parsed from the
                // party string, and the caller is marked as not identified.
                if (string.IsNullOrEmpty(_sCallLogNumber))
                {
                    item.CallName = GetCallerDisplayNameFromCallParty(strPhoneNumber);
                    item.CallPhone = GetCallerNumberFromCallParty(strPhoneNumber);
                    item.CallPhoneType = "";
                    item.EnLinePartyState = state;
                    item.AddCallActiveTimer();
                    item.ContactId = -1;
                    item.IsCallerIdentified = false;
                }
                else
                {
                    // The call-log values are used as given. The call is marked as placed and
                    // identified even though ContactId is -1.
                    item.CallName = _sCallLogDispalyName;
                    item.CallPhone = _sCallLogNumber;
                    item.CallPhoneType = "";
                    item.EnLinePartyState = state;
                    item.EnCallHistoryType = CallHistoryType.enPlaced;
                    item.AddCallActiveTimer();
                    item.ContactId = -1;
                    item.IsCallerIdentified = true;
                }
            }
            // The call-log fields are cleared after each call is created, so they apply to one
            // call only.
            _sCallLogDispalyName = string.Empty;
            _sCallLogNumber = string.Empty;
        }

        /// <summary>
        /// The Telco labels show whichever call was added last.
        /// </summary>
        private void AddActiveCallToList(ActiveCall item)
        {
            _lstActiveCalls.Add(item);

            lblTelcoCallName.Content = item.CallName;
            lblTelcoCallPhone.Content = item.CallPhone;
            lblTelcoCallPhoneType.Content = item.CallPhoneType;
            lblTelcoCallStatus.Content = item.CallStatus;
            lblTelcoCallTimer.Content = item.CallTelcoTimer;
        }
        /// <summary>
        /// A history entry is written only when the call has a known history type or is still
        /// dialing, and has a phone number. The call is always removed from the active list at the
        /// end.
        /// </summary>
        private void RemoveActiveCallsFromList(ActiveCall item, bool isRedialed = false)
        {
            if (item.EnCallHistoryType != CallHistoryType.enUnknown || item.EnLinePartyState == LinePartyState.enDIALING)
            {
                if (!string.IsNullOrEmpty(item.CallPhone))
                {
                    LogHistoryEntry lgeCall = new LogHistoryEntry();
                    // The Id is the count plus one. For example, 12 existing entries give Id 13.
                    lgeCall.Id = _lstCallHistory.Count + 1;
                    lgeCall.ContactId = item.ContactId;
                    lgeCall.CallerName = item.CallName;
                    lgeCall.CallerPhoneNumber = item.CallPhone;
                    // The duration comes from the first timer, so LstCallTimer must hold at least
                    // one timer. AddCallActiveTimer adds one when the call is created.
                    lgeCall.CallDuration = item.LstCallTimer[0].DurationInSeconds;
                    lgeCall.CompanyName = item.CompanyName;
                    // Without a recorded start time, the start is back-dated by the duration. For
                    // example, 90 seconds gives the current time minus 90 seconds, and 0 gives the
                    // current time.
                    if (DateTime.MinValue == item.CallInitiationTimeStamp)
                    {
                        if (lgeCall.CallDuration > 0)
                        {
                            lgeCall.DtInitiationtime = DateTime.Now.AddSeconds(-1 * lgeCall.CallDuration);
                        }
                        else
                        {
                            lgeCall.DtInitiationtime = DateTime.Now;
                        }
                    }
                    else
                    {
                        lgeCall.DtInitiationtime = item.CallInitiationTimeStamp;
                    }

                    // A call that ends while still dialing is recorded as placed, whatever its
                    // stored type is.
                    if (item.EnLinePartyState == LinePartyState.enDIALING)
                    {
                        lgeCall.EnCallHistoryType = CallHistoryType.enPlaced;
                    }
                    else
                    {
                        lgeCall.EnCallHistoryType = item.EnCallHistoryType;
                    }

                    // A redialed call is neither added nor saved, but the auto-managed list and
                    // the date and time formats below are still refreshed.
                    if (!isRedialed)
                    {
                        _lstCallHistory.Add(lgeCall);
                        SaveCallHistoryXML(GetDefaultDirectory());
                    }

                    CreateAutomanegedContactList(true);

                    UpdateDateFormat(GenerateDateFormat(_Settings.EnDateFormat));
                    UpdateTimeFormat(GenerateTimeFormat(_Settings.EnTimeFormat));
                }
            }
            _lstActiveCalls.Remove(item);
        }

        /// <summary>
        /// The button states are derived from the active connection and from the settings text
        /// boxes. With no active connection, nothing changes. Exceptions are logged.
        /// </summary>
        private void UpdateCustomButtons(bool bApplyOnSave = false)
        {
            try
            {
                if (_activeConnection != null)
                {
                    // mute
                    btnMic.IsEnabled = rbUseMicroGroup.IsChecked == true ? !string.IsNullOrEmpty(txbMicroGroupName.Text) : !string.IsNullOrEmpty(txtbSettingsMutePress.Text) &&
                                                                                                                           !string.IsNullOrEmpty(txtbSettingsMuteQuery.Text) &&
                                                                                                                           !string.IsNullOrEmpty(txtbSettingsMuteActive.Text) &&
                                                                                                                           !string.IsNullOrEmpty(txtbSettingsMuteInActive.Text);

                    // DND
                    btnDND.IsEnabled = true;

                    // Volume up/down.
                    bool bVolumeEnabled = true;
                    // The speaker-group case reads the connection's stored group name. The other
                    // case reads the volume text boxes on the settings page.
                    if (_activeConnection.UseSpeakerGroup)
                    {
                        if (string.IsNullOrEmpty(_activeConnection.SpearkerGroupName))
                        {
                            bVolumeEnabled = false;
                        }
                    }
                    else
                    {
                        // Minimum and maximum must both be filled, and at least one of the four
                        // press or release boxes must be filled. For example, filling only
                        // VolumeDownRelease still enables the volume buttons.
                        if (string.IsNullOrEmpty(txtbVolumeMax.Text) || string.IsNullOrEmpty(txtbVolumeMin.Text))
                        {
                            bVolumeEnabled = false;
                        }
                        else if (string.IsNullOrEmpty(VolumeUpPress.Text) &&
                                 string.IsNullOrEmpty(VolumeUpRelease.Text) &&
                                 string.IsNullOrEmpty(VolumeDownPress.Text) &&
                                 string.IsNullOrEmpty(VolumeDownRelease.Text))
                        {
                            bVolumeEnabled = false;
                        }

                        
                    }
                    btnVolumeUp.IsEnabled = btnVolumeDown.IsEnabled = bVolumeEnabled;

                    // IsUser Buttons enabled
                    btnInCallUser1Telco.Visibility = btnInCallUser1.Visibility = btnUser1.Visibility = _activeConnection.LstCustomCommands[0].IsEnabled ? Visibility.Visible : Visibility.Hidden;
                    // Custom commands 1 to 4 drive the second to fifth buttons of all three sets,
                    // the same way index 0 drives the first.
                    btnInCallUser2Telco.Visibility = btnInCallUser2.Visibility = btnUser2.Visibility = _activeConnection.LstCustomCommands[1].IsEnabled ? Visibility.Visible : Visibility.Hidden;
                    btnInCallUser3Telco.Visibility = btnInCallUser3.Visibility = btnUser3.Visibility = _activeConnection.LstCustomCommands[2].IsEnabled ? Visibility.Visible : Visibility.Hidden;
                    btnInCallUser4Telco.Visibility = btnInCallUser4.Visibility = btnUser4.Visibility = _activeConnection.LstCustomCommands[3].IsEnabled ? Visibility.Visible : Visibility.Hidden;
                    btnInCallUser5Telco.Visibility = btnInCallUser5.Visibility = btnUser5.Visibility = _activeConnection.LstCustomCommands[4].IsEnabled ? Visibility.Visible : Visibility.Hidden;

                    // custom Label
                    (btnUser1.Content as Label).Content = _activeConnection.LstCustomCommands[0].CustomLabel;
                    (btnInCallUser1.Content as Label).Content = _activeConnection.LstCustomCommands[0].CustomLabel;
                    (btnInCallUser1Telco.Content as Label).Content = _activeConnection.LstCustomCommands[0].CustomLabel;

                    (btnUser2.Content as Label).Content = _activeConnection.LstCustomCommands[1].CustomLabel;
                    (btnInCallUser2.Content as Label).Content = _activeConnection.LstCustomCommands[1].CustomLabel;
                    (btnInCallUser2Telco.Content as Label).Content = _activeConnection.LstCustomCommands[1].CustomLabel;

                    (btnUser3.Content as Label).Content = _activeConnection.LstCustomCommands[2].CustomLabel;
                    (btnInCallUser3.Content as Label).Content = _activeConnection.LstCustomCommands[2].CustomLabel;
                    (btnInCallUser3Telco.Content as Label).Content = _activeConnection.LstCustomCommands[2].CustomLabel;

                    (btnUser4.Content as Label).Content = _activeConnection.LstCustomCommands[3].CustomLabel;
                    (btnInCallUser4.Content as Label).Content = _activeConnection.LstCustomCommands[3].CustomLabel;
                    (btnInCallUser4Telco.Content as Label).Content = _activeConnection.LstCustomCommands[3].CustomLabel;

                    (btnUser5.Content as Label).Content = _activeConnection.LstCustomCommands[4].CustomLabel;
                    (btnInCallUser5.Content as Label).Content = _activeConnection.LstCustomCommands[4].CustomLabel;
                    (btnInCallUser5Telco.Content as Label).Content = _activeConnection.LstCustomCommands[4].CustomLabel;

                    // Flash
                    if (_activeConnection.PhoneType == DialerPhoneType.enTelco)
                    {
                        // The flash button is shown only for Telco connections.
                        btnFlashLightning.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btnFlashLightning.Visibility = Visibility.Hidden;
                    }

                    // Save passes true, so the settings list view is refilled only on other calls.
                    if (!bApplyOnSave)
                    {
                        FillSettingsListView();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// The new contact gets Id and ParentId equal to the last non-expanded contact's Id plus
        /// one. For example, 41 gives 42 for both, and an empty phone book gives 1. The list is
        /// saved before the speed-dial map and the views are updated.
        /// </summary>
        private void btnPhoneBookAdd_Click(object sender, RoutedEventArgs e)
        {
            AddEditContactEntry addContactW = new AddEditContactEntry(_lstSpeedDialMap);
            addContactW.Owner = this;
            if (addContactW.ShowDialog() == true)
            {
                Contact newContact = null;
                addContactW.GetContactDetails(out newContact);
                if (newContact != null)
                {
                    int iLastId = 0;
                    if (_lstPhoneBookContacts.Count > 0)
                    {
                        // As in import, this reads the last non-expanded contact in list order.
                        iLastId = _lstPhoneBookContacts.Where(x => x.IsExpanded == false).ToList().Last().Id;
                    }

                    newContact.Id = iLastId + 1;
                    newContact.ParentId = iLastId + 1;
                    _lstPhoneBookContacts.Add(newContact);

                    SaveContactsXML(GetDefaultDirectory());
                    UpdateSpeedDialMap(newContact);

                    CreateExpandedContactsList(false);
                    lstviewPhoneBook.Items.Refresh();
                    SortEntry selectedItem = sortPhoneBookListView.SelectedItem as SortEntry;
                    if (selectedItem != null)
                        UpdatePhoneBookListView(selectedItem.Id);

                    UpdateFavoriteListsAcoordingToContactStatus(newContact);

                    if (_Settings.AutomaticalyManageFavorites)
                    {
                        // The first auto-managed contact with an equal PhoneNumber is updated only
                        // when its FirstName is empty. It then takes the new contact's name,
                        // company, phone entries and Id.
                        Contact automaticContact = _lstAutoManagedContacts.Find(p => p.PhoneNumber == newContact.PhoneNumber);
                        if (automaticContact != null && automaticContact.FirstName == string.Empty)
                        {
                            automaticContact.LstPhoneEntries.Clear();

                            foreach (PhoneEntry item in newContact.LstPhoneEntries)
                            {
                                automaticContact.LstPhoneEntries.Add(item);
                            }
                            automaticContact.FirstName = newContact.FirstName;
                            automaticContact.Company = newContact.Company;
                            automaticContact.LastName = newContact.LastName;
                            automaticContact.MiddleName = newContact.MiddleName;
                            automaticContact.Id = newContact.Id;
                        }

                        // The favorites view is refilled only when automatic favorites are on and
                        // a sort entry is selected.
                        SortEntry selectedFavItem = sortFavoritesListView.SelectedItem as SortEntry;
                        if (selectedFavItem != null)
                            UpdateFavouritesListView(selectedFavItem.Id);
                    }
                }
            }
            // Opacity is set back to 1 whether or not a contact was added.
            cnvPhoneControls.Opacity = 1;
        }
    }
}
