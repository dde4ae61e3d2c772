/*
 * Keeps the window's in-memory active-call list in step with line-party state reports, and logs
 * the box manager's line snapshots. A periodic tick advances call timers, enforces a telco dialing
 * timeout, blinks the call-forward indicator and detects long digit presses. The rest fills the
 * connection, call-history, sorting and preference lists from shared collections, resources and
 * _Settings. Preference combo boxes write the chosen index back into _Settings as an enum and
 * persist it. The call-history view is regrouped by GroupDate whenever the date or time format
 * changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Xml.Serialization;
using LorneDex.Properties;
using log4net;
using Microsoft.Win32;

namespace LorneDex
{
    public partial class MainWindow : Window
    {

        /// <summary>
        /// Applies one state report for line party iId. If a call with that ID is in
        /// _lstActiveCalls, it is either removed (idle state) or updated in place; otherwise a new
        /// call is created, but only for non-idle states. Example: id 3 arrives as enINCOMING, so a
        /// new call is marked enMissed. Id 3 then arrives as enACTIVE, so the existing call is
        /// found, promoted from enMissed to enIncoming, gets a start time, and loses any hold
        /// timer.
        /// </summary>
        void UpdateLinePartyById(int iId, LinePartyState state, string sRemoteCallParty, int iActiveCallShift, int iHoldCallShift, long iDigit, bool isRedialed)
        {
            // Records whether any call matched, so the create-new branch below runs only for an ID
            // not yet in the list.
            bool bfound = false;
            foreach (ActiveCall c in _lstActiveCalls)
            {
                if (iId == c.ID)
                {
                    bfound = true;
                    // An idle report ends the call. The break stops the enumeration right after
                    // the removal call, so the loop does not carry on over the list that call is
                    // handed.
                    if (IsLinePartyIdleState(state))
                    {
                        RemoveActiveCallsFromList(c, isRedialed);
                        break;
                    }
                    else
                    {
                        // Any non-idle update to an existing call clears the pending outbound dial
                        // and call-log context held in these window fields.
                        _sOutboundPhone = string.Empty;
                        _iOutboundContactId = -1;
                        _iOutboundContactParentId = -1;
                        _sCallLogDispalyName = string.Empty;
                        _sCallLogNumber = string.Empty;

                        // Ringing on an existing call means it was placed from here, so the
                        // history type and initiation time are reset to match.
                        if (state == LinePartyState.enRINGING)
                        {
                            c.EnCallHistoryType = CallHistoryType.enPlaced;
                            c.CallInitiationTimeStamp = DateTime.Now;
                        }

                        if (state == LinePartyState.enACTIVE)
                        {
                            // A call created as missed (enINCOMING) that reaches enACTIVE was
                            // answered, so it is recorded as incoming instead.
                            if (c.EnCallHistoryType == CallHistoryType.enMissed)
                            {
                                c.EnCallHistoryType = CallHistoryType.enIncoming;
                            }
                            c.CallStartTime = DateTime.Now;
                            c.RemoveCallHoldTimer();
                        }
                        else if (state == LinePartyState.enHOLD ||
                            state == LinePartyState.enTRANSFERRING_HOLD ||
                            state == LinePartyState.enTRANSFER_HOLD ||
                            state == LinePartyState.enCONFERENCE_HOLD)
                        {
                            c.AddCallHoldTimer();

                        }

                        // A transfer leg that becomes active counts as a placed call and restarts
                        // its start time.
                        if (state == LinePartyState.enTRANSFERRING_ACTIVE)
                        {
                            c.EnCallHistoryType = CallHistoryType.enPlaced;
                            c.CallStartTime = DateTime.Now;
                        }

                        if (state == LinePartyState.enCONFERENCE ||
                            state == LinePartyState.enTRANSFER_ACTIVE ||
                            state == LinePartyState.enTRANSFERRING_ACTIVE)
                        {
                            c.RemoveCallHoldTimer();
                        }

                        // Caller lookup runs only until a phone-book match is found. Once
                        // IsCallerIdentified is true, later state reports keep the stored name and
                        // number. An unmatched caller is looked up again on every report.
                        if (!c.IsCallerIdentified)
                        {
                            Contact foundedContact = null;
                            int iFoundNumberIndex = 0;
                            if (FindContactInPhoneBookByNumber(sRemoteCallParty, out foundedContact, out iFoundNumberIndex))
                            {
                                c.CallName = foundedContact.Name;
                                // iFoundNumberIndex selects which of the contact's phone entries
                                // matched, so the number and its type come from that entry.
                                c.CallPhone = foundedContact.LstPhoneEntries[iFoundNumberIndex].PhoneNumber;
                                c.CallPhoneType = foundedContact.LstPhoneEntries[iFoundNumberIndex].EnPhoneType.GetDescription();
                                c.ContactId = foundedContact.Id;
                                c.IsCallerIdentified = true;
                                c.CompanyName = foundedContact.Company;
                            }
                            else
                            {
                                // With no phone-book match, the name and number are split out of
                                // the raw call-party string, and contact fields are cleared
                                // (ContactId -1).
                                c.CallName = GetCallerDisplayNameFromCallParty(sRemoteCallParty);
                                c.CallPhone = GetCallerNumberFromCallParty(sRemoteCallParty);

                                c.CallPhoneType = "";

                                c.ContactId = -1;
                                c.CompanyName = "";
                                c.IsCallerIdentified = false;
                            }
                        }

                        // The new state is stored last. Every check above compares against the
                        // incoming state parameter, not the call's previous state.
                        c.EnLinePartyState = state;

                    }
                }
            }

            // Idle reports for unknown IDs are ignored, so a stray idle never creates a call.
            if (!bfound && !IsLinePartyIdleState(state))
            {
                ActiveCall activeCall = null;
                CreateNewActiveCallByNumber(sRemoteCallParty, iId, state, out activeCall);
                AddActiveCallToList(activeCall);

                // A call first seen already connected or on hold is treated as placed and timed
                // from now. enBLIND_TRANSFER_HOLD is in this list but not in the hold list below,
                // so it gets no hold timer.
                if (state == LinePartyState.enACTIVE ||
                    state == LinePartyState.enHOLD ||
                    state == LinePartyState.enCONFERENCE ||
                    state == LinePartyState.enCONFERENCE_HOLD ||
                    state == LinePartyState.enTRANSFER_HOLD ||
                    state == LinePartyState.enTRANSFER_ACTIVE ||
                    state == LinePartyState.enTRANSFERRING_ACTIVE ||
                    state == LinePartyState.enTRANSFERRING_HOLD ||
                    state == LinePartyState.enBLIND_TRANSFER_HOLD)
                {
                    activeCall.ActiveCallShift = iActiveCallShift;
                    activeCall.CallStartTime = DateTime.Now;
                    activeCall.EnCallHistoryType = CallHistoryType.enPlaced;
                    activeCall.RemoveCallHoldTimer();
                }
                // Hold states pass through both blocks. The hold timer removed above is added back
                // here, so the hold timer is what remains.
                if (state == LinePartyState.enHOLD ||
                    state == LinePartyState.enTRANSFERRING_HOLD ||
                        state == LinePartyState.enTRANSFER_HOLD ||
                    state == LinePartyState.enCONFERENCE_HOLD)
                {
                    activeCall.HoldCallShift = iHoldCallShift;
                    activeCall.AddCallHoldTimer();
                }

                if (state == LinePartyState.enINCOMING)
                {
                    activeCall.EnCallHistoryType = CallHistoryType.enMissed;
                    activeCall.CallInitiationTimeStamp = DateTime.Now;
                }
                // enDIALING marks the call as placed, but only enRINGING stamps the initiation
                // time.
                if (state == LinePartyState.enRINGING || state == LinePartyState.enDIALING)
                {
                    activeCall.EnCallHistoryType = CallHistoryType.enPlaced;
                }
                if (state == LinePartyState.enRINGING)
                {
                    activeCall.CallInitiationTimeStamp = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// Builds one multi-line log entry from a box manager event and writes it, followed by a
        /// separator line. The fields differ by phone type: VoIP adds SIP registration and
        /// call-forwarding details, while other types add hook, direction, dialed-digits and
        /// caller-ID flags.
        /// </summary>
        private void LogBoxManagerInfo(TimpanogosManagerEventArgs e, DialerPhoneType enType)
        {

            StringBuilder sbApi = new StringBuilder();
            sbApi.Append("******* Box Manager Info *********");
            sbApi.Append("\r\n App State -- ");
            sbApi.Append(e.enAppState);
            sbApi.Append("\r\n Line ID -- ");
            sbApi.Append(e.lineInfo.ID);
            if (enType == DialerPhoneType.enVoIP)
            {
                sbApi.Append("\r\n SIP Registry status -- ");
                sbApi.Append(e.lineInfo.EnLineRegistryStatus);
            }
            sbApi.Append("\r\n Number/Account -- ");
            sbApi.Append(e.lineInfo.RegisteredName);
            sbApi.Append("\r\n Comments -- ");
            sbApi.Append(e.lineInfo.Comments);
            if (enType == DialerPhoneType.enVoIP)
            {
                sbApi.Append("\r\n IsRegstatusUnknow -- ");
                sbApi.Append(e.lineInfo.IsRegStatusUnknown);
                sbApi.Append("\r\n IsRegnameUnknow -- ");
                sbApi.Append(e.lineInfo.IsRegnameUnknown);
                sbApi.Append("\r\n IsActivePartiesUnknow -- ");
                sbApi.Append(e.lineInfo.IsActivePartiesUnknown);
                sbApi.Append("\r\n IsCallForwardingStatusUnknow -- ");
                sbApi.Append(e.lineInfo.IsCallForwardStatusUnknown);
                sbApi.Append("\r\n CallForwardingNumber -- ");
                sbApi.Append(e.lineInfo.CallForwardingNumber);
                sbApi.Append("\r\n CallForwardingtype -- ");
                sbApi.Append(e.lineInfo.EnCallForwardingType);
                sbApi.Append("\r\n CallForwardingNotification -- ");
                sbApi.Append(e.bCallFrwrdNotification);
            }
            else
            {
                sbApi.Append("\r\n IsHookStatusUnknown -- ");
                sbApi.Append(e.lineInfo.IsHookStatusUnknown);
                sbApi.Append("\r\n IsHookDurationUnknown -- ");
                sbApi.Append(e.lineInfo.IsHookDurationUnknown);
                sbApi.Append("\r\n IsDirectionUnknown -- ");
                sbApi.Append(e.lineInfo.IsDirectionUnknown);
                sbApi.Append("\r\n IsDigitsDialedSinceOffHookUnknown -- ");
                sbApi.Append(e.lineInfo.IsDigitsDialedSinceOffHookUnknown);
                sbApi.Append("\r\n IsCallerIDUnknown -- ");
                sbApi.Append(e.lineInfo.IsCallerIDUnknown);
            }
            sbApi.Append("\r\n");
            // Each line party is written on its own line. CallParty is appended only when it is
            // non-empty.
            int iLinePartiescount = e.lineInfo.LstLineParties.Count;
            for (int index = 0; index < iLinePartiescount; index++)
            {
                sbApi.Append("\r\n LineParty ID -- ");
                sbApi.Append(e.lineInfo.LstLineParties[index].ID);
                sbApi.Append("  State -- ");
                sbApi.Append(e.lineInfo.LstLineParties[index].EnLinePartyState);
                string sCallParty = e.lineInfo.LstLineParties[index].CallParty;
                if (!string.IsNullOrEmpty(sCallParty))
                {
                    sbApi.Append("  CallParty -- ");
                    sbApi.Append(sCallParty);
                }

            }
            sbApi.Append("\r\n");
            _logger.LogInfoMessage(sbApi.ToString());
            _logger.LogInfoMessage("**********************************");

        }


        /// <summary>
        /// Runs on each timer tick. It refreshes the clock label from _dtNow and then drives
        /// several counters that compare against that same _dtNow. Any exception is logged and
        /// swallowed, so one failing tick does not stop later ticks.
        /// </summary>
        private void tmWhatTimeIsNow_Tick(object sender, EventArgs e)
        {
            try
            {
                _dtNow = DateTime.Now;
                this.lblTimestamp.Content = _dtNow.ToString(_sDateTimeFormat).ToUpper();
                foreach (ActiveCall c in _lstActiveCalls)
                {
                    // Calls still in enINPROCESS have neither their active timer nor their hold
                    // timer advanced.
                    if (c.EnLinePartyState != LinePartyState.enINPROCESS)
                    {
                        c.UpdateCallActiveTimer(_dtNow);
                        c.UpdateCallHoldTimer(_dtNow);
                    }
                }

                //update telco Telephone timer

                if (_activeConnection != null)
                {
                    // The VoIP list redraws all items so bound timer text updates. A telco line
                    // shows only the first call's timer in its own label.
                    if (_lstActiveCalls.Count > 0)
                    {
                        if (_activeConnection.PhoneType == DialerPhoneType.enVoIP)
                        {
                            this.lstbActiveCalls.Items.Refresh();
                        }
                        else
                        {
                            this.lblTelcoCallTimer.Content = _lstActiveCalls[0].CallTelcoTimer;
                            // The telco dialing timeout applies only while the first call is
                            // dialing. Leaving enDIALING clears the key-press marker, so a stale
                            // timestamp cannot trigger a later timeout.
                            if (_lstActiveCalls[0].EnLinePartyState == LinePartyState.enDIALING)
                            {
                                if (_dtKeyPressedTelcoDialing != DateTime.MinValue)
                                {
                                    // More than 20 seconds since the last key press ends dialing.
                                    // The marker is reset first so the timeout fires once. The
                                    // typed number is stored on the call and handed to the box
                                    // manager.
                                    if (((_dtNow - _dtKeyPressedTelcoDialing).TotalSeconds > 20))
                                    {
                                        _dtKeyPressedTelcoDialing = DateTime.MinValue;
                                        _lstActiveCalls[0].CallPhone = lblPhoneNumber.Text.ToString();
                                        _BoxManager.dialingTimeOutTelco(lblPhoneNumber.Text.ToString());
                                    }
                                }
                            }
                            else { _dtKeyPressedTelcoDialing = DateTime.MinValue; }
                        }
                    }
                    //timer for blink the call forward indicator 
                    if (_Settings.SwitchCallForwardingTitle == true)
                    {
                        if (_activeConnection.PhoneType == DialerPhoneType.enVoIP && _bIsConnected == true)
                        {
                            // The counter counts ticks only while forwarding display is on and a
                            // VoIP line is connected. At 6 the label and icon switch to the
                            // forward number; at 12 they switch back and the count restarts. Ticks
                            // 6 through 11 therefore show forwarding, and ticks 0 through 5 show
                            // the room number.
                            ithreeSecondsCounter++;
                            if (ithreeSecondsCounter == 6)
                            {
                                lblRoomNumber.Content = _Settings.CallForwrdNumbr;
                                (btnCallForwarding.Template.FindName("image", btnCallForwarding) as System.Windows.Controls.Image).Source = ConvertBitmap(Properties.Resources.Forward_64_enable);
                            }
                            if (ithreeSecondsCounter >= 12)
                            {
                                ithreeSecondsCounter = 0;
                                lblRoomNumber.Content = _Settings.RoomNumber;
                                (btnCallForwarding.Template.FindName("image", btnCallForwarding) as System.Windows.Controls.Image).Source = ConvertBitmap(Properties.Resources.Forward_64);
                            }
                        }
                    }

                }
                // A long press is detected when more than 2 seconds have passed since a digit was
                // pressed and the number label still holds exactly one character. The marker is
                // cleared whether or not it qualified. This check runs even with no active
                // connection.
                if (_dtDigitPressed != DateTime.MinValue)
                {
                    if ((_dtNow - _dtDigitPressed).TotalSeconds > 2)
                    {
                        string sDigit = lblPhoneNumber.Text.ToString();
                        if (sDigit.Length == 1)
                        {
                            HandleDigitlLongPress(sDigit);
                        }
                        _dtDigitPressed = DateTime.MinValue;
                    }

                }
            }

            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Renumbers connections by list position. For example, after the middle of three is
        /// removed, the remaining two get Id 0 and 1.
        /// </summary>
        private void RefreshConnectionsIDs()
        {
            int iIndex = 0;
            foreach (Connections c in _lstConnections)
            {
                c.Id = iIndex;
                iIndex++;
            }

        }
        private void FillConnectionsListView()
        {
            // Both list views are bound to the same list instance, so they show the same
            // connections.
            lstviewConnections.ItemsSource = _lstConnections;
            lstviewConnections2.ItemsSource = _lstConnections;

        }
        /// <summary>
        /// Refreshes caller names from the phone book, then binds the history and applies grouping,
        /// sorting and the filter to its default view.
        /// </summary>
        private void FillCallHistoryListView()
        {
            try
            {
                foreach (LogHistoryEntry entry in _lstCallHistory)
                {

                    // Only entries linked to a contact (ContactId > 0) are renamed. Unlinked
                    // entries keep whatever CallerName they already have.
                    if (entry.ContactId > 0 && _lstPhoneBookContacts.Count > 0)
                    {

                        if (_lstPhoneBookContacts.FindIndex(x => x.Id == entry.ContactId) >= 0)
                        {
                            entry.CallerName = _lstPhoneBookContacts.Single(x => x.Id == entry.ContactId).Name;
                        }
                        else
                        {
                            // A linked contact no longer in the phone book leaves the entry with
                            // an empty name.
                            entry.CallerName = "";
                        }


                    }
                }
                lstviewCallLog.ItemsSource = _lstCallHistory;
                CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lstviewCallLog.ItemsSource);
                // Grouping is cleared before it is re-added, so repeated calls do not stack
                // GroupDate groups.
                view.GroupDescriptions.Clear();
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupDate");
                view.GroupDescriptions.Add(groupDescription);
                view.SortDescriptions.Add(new SortDescription("DtInitiationtime", ListSortDirection.Descending));
                view.Filter = ContactsCallLogFilter;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }

        }
        /// <summary>
        /// Fills the phone-book, call-log and connection sort pickers. In the phone-book list, Id
        /// is not the list position: Ids 0-2 are A-Z by first name, last name and company, and 3-5
        /// are the Z-A forms. Items are shown in pairs, so "Last name Z-A" sits at index 3 but has
        /// Id 4.
        /// </summary>
        private void FillSortingDropDowns()
        {
            List<SortEntry> lst = new List<SortEntry>();
            lst.Add(new SortEntry { Id = 0, Name = LorneDex.Properties.Resources.sResSortItemFirstName, Description = "A-Z" });
            lst.Add(new SortEntry { Id = 3, Name = LorneDex.Properties.Resources.sResSortItemFirstName, Description = "Z-A" });

            lst.Add(new SortEntry { Id = 1, Name = LorneDex.Properties.Resources.sResSortItemLastName, Description = "A-Z" });
            lst.Add(new SortEntry { Id = 4, Name = LorneDex.Properties.Resources.sResSortItemLastName, Description = "Z-A" });

            lst.Add(new SortEntry { Id = 2, Name = LorneDex.Properties.Resources.sResSortItemCompany, Description = "A-Z" });
            lst.Add(new SortEntry { Id = 5, Name = LorneDex.Properties.Resources.sResSortItemCompany, Description = "Z-A" });


            this.sortPhoneBookListView.ItemsSource = lst;
            this.sortPhoneBookListView.SelectedIndex = 0;

            List<SortEntry> lstCallLogSort = new List<SortEntry>();
            lstCallLogSort.Add(new SortEntry { Id = 0, Name = LorneDex.Properties.Resources.sResSortItemAll });
            lstCallLogSort.Add(new SortEntry { Id = 1, Name = LorneDex.Properties.Resources.sResSortItemMissed });
            lstCallLogSort.Add(new SortEntry { Id = 2, Name = LorneDex.Properties.Resources.sResSortItemPlaced });
            lstCallLogSort.Add(new SortEntry { Id = 3, Name = LorneDex.Properties.Resources.sResSortItemReceived });

            List<SortEntry> lstConnection = new List<SortEntry>();
            lstConnection.Add(new SortEntry { Id = 0, Name = "Connection Name", Description = "A - Z" });
            lstConnection.Add(new SortEntry { Id = 1, Name = "Connection Name", Description = "Z - A" });
            sortConnectionListView.ItemsSource = lstConnection;
            sortConnectionListView.SelectedIndex = 0;


            // The same call-log list object backs both the drop-down and the list view, so they
            // offer identical entries.
            ddlCallLogSort.ItemsSource = lstCallLogSort;
            this.sortCallLogListView.ItemsSource = lstCallLogSort;
            this.sortCallLogListView.SelectedIndex = 0;
            ddlCallLogSort.SelectedIndex = 0;

            // The handler is attached after SelectedIndex is set, so the initial selection does
            // not run ddlCallLogSort_SelectionChanged.
            this.ddlCallLogSort.SelectionChanged += new SelectionChangedEventHandler(ddlCallLogSort_SelectionChanged);
        }

        /// <summary>
        /// The favorites picker uses its own Id scheme. Z-A entries are 4-6 rather than 3-5, and
        /// call frequency is 7, so these Ids cannot be read with the phone-book scheme above.
        /// </summary>
        private void FillFavoritesSortByDropdown()
        {
            List<SortEntry> lst = new List<SortEntry>();
            lst.Add(new SortEntry { Id = 0, Name = LorneDex.Properties.Resources.sResSortItemFirstName, Description = "A-Z" });
            lst.Add(new SortEntry { Id = 4, Name = LorneDex.Properties.Resources.sResSortItemFirstName, Description = "Z-A" });

            lst.Add(new SortEntry { Id = 1, Name = LorneDex.Properties.Resources.sResSortItemLastName, Description = "A-Z" });
            lst.Add(new SortEntry { Id = 5, Name = LorneDex.Properties.Resources.sResSortItemLastName, Description = "Z-A" });

            lst.Add(new SortEntry { Id = 2, Name = LorneDex.Properties.Resources.sResSortItemCompany, Description = "A-Z" });
            lst.Add(new SortEntry { Id = 6, Name = LorneDex.Properties.Resources.sResSortItemCompany, Description = "Z-A" });

            lst.Add(new SortEntry { Id = 7, Name = LorneDex.Properties.Resources.sResSortItemCallFrequency, Description = "" });

            this.sortFavoritesListView.ItemsSource = lst;
            this.sortFavoritesListView.SelectedIndex = 0;
        }

        /// <summary>
        /// Each combo's SelectedIndex comes from casting its _Settings enum to int, so each enum's
        /// order must match its list order here. Handlers are attached after the initial index is
        /// set, so opening the page does not save settings.
        /// </summary>
        private void FillPreferencesDropDowns()
        {
            List<SortEntry> lstDateFormat = new List<SortEntry>();
            lstDateFormat.Add(new SortEntry { Id = 0, Name = "Day, Month Date, Year" });
            lstDateFormat.Add(new SortEntry { Id = 1, Name = "Day, Date Month, Year" });
            lstDateFormat.Add(new SortEntry { Id = 2, Name = "DD/MM/YYYY" });
            lstDateFormat.Add(new SortEntry { Id = 3, Name = "DD/MM/YY" });
            lstDateFormat.Add(new SortEntry { Id = 4, Name = "MM/DD/YYYY" });
            lstDateFormat.Add(new SortEntry { Id = 5, Name = "MM/DD/YY" });
            this.ddlDateFormat.ItemsSource = lstDateFormat;
            this.ddlDateFormat.SelectedIndex = (int)_Settings.EnDateFormat;
            this.ddlDateFormat.SelectionChanged += new SelectionChangedEventHandler(this.ddlPreferencesCombobox_SelectionChanged);

            List<SortEntry> lstTimeFormat = new List<SortEntry>();
            lstTimeFormat.Add(new SortEntry { Id = 0, Name = "HH:MM AM/PM" });
            lstTimeFormat.Add(new SortEntry { Id = 1, Name = "HH:MM:SS AM/PM" });
            lstTimeFormat.Add(new SortEntry { Id = 2, Name = "HH:MM (24 Hour Clock)" });
            lstTimeFormat.Add(new SortEntry { Id = 3, Name = "HH:MM:SS (24 Hour Clock)" });
            this.ddlTimeFormat.ItemsSource = lstTimeFormat;
            this.ddlTimeFormat.SelectedIndex = (int)_Settings.EnTimeFormat;
            this.ddlTimeFormat.SelectionChanged += new SelectionChangedEventHandler(this.ddlPreferencesCombobox_SelectionChanged);
            // The favorites sort picker is filled between the time and frequency lists. Its
            // selection is not routed through the preferences handler.
            FillFavoritesSortByDropdown();

            List<SortEntry> lstFreqCalls = new List<SortEntry>();
            lstFreqCalls.Add(new SortEntry { Id = 0, Name = "5" });
            lstFreqCalls.Add(new SortEntry { Id = 1, Name = "10" });
            lstFreqCalls.Add(new SortEntry { Id = 2, Name = "15" });
            lstFreqCalls.Add(new SortEntry { Id = 3, Name = "20" });
            lstFreqCalls.Add(new SortEntry { Id = 4, Name = "25" });

            this.ddlKeepFreqCallsNumber.ItemsSource = lstFreqCalls;
            this.ddlKeepFreqCallsNumber.SelectedIndex = (int)_Settings.EnKeepFreqCallsNumbers;
            this.ddlKeepFreqCallsNumber.SelectionChanged += new SelectionChangedEventHandler(this.ddlPreferencesCombobox_SelectionChanged);


            List<SortEntry> lstHomeScreen = new List<SortEntry>();
            lstHomeScreen.Add(new SortEntry { Id = 0, Name = LorneDex.Properties.Resources.sResSortItemFavorites });
            lstHomeScreen.Add(new SortEntry { Id = 1, Name = LorneDex.Properties.Resources.sResSortItemDialer });
            lstHomeScreen.Add(new SortEntry { Id = 2, Name = LorneDex.Properties.Resources.sResSortItemDialerSipUri });
            lstHomeScreen.Add(new SortEntry { Id = 3, Name = LorneDex.Properties.Resources.sResSortItemPhoneBook });
            lstHomeScreen.Add(new SortEntry { Id = 4, Name = LorneDex.Properties.Resources.sResSortItemCallHistory });

            this.ddlDefaultHomeScreen.ItemsSource = lstHomeScreen;
            this.ddlDefaultHomeScreen.SelectedIndex = (int)_Settings.EnDefaultHomeScreen;
            this.ddlDefaultHomeScreen.SelectionChanged += new SelectionChangedEventHandler(this.ddlPreferencesCombobox_SelectionChanged);

            //fill create new contact sorting dropdown

            List<SortEntry> lstCreateNewContactSortOrder = new List<SortEntry>();
            lstCreateNewContactSortOrder.Add(new SortEntry { Id = 0, Name = LorneDex.Properties.Resources.sResSortItemFirstName });
            lstCreateNewContactSortOrder.Add(new SortEntry { Id = 1, Name = LorneDex.Properties.Resources.sResSortItemLastName });
            lstCreateNewContactSortOrder.Add(new SortEntry { Id = 2, Name = LorneDex.Properties.Resources.sResSortItemCompany });
        }

        /// <summary>
        /// Reformats every history entry's date text, then regroups the view by GroupDate and
        /// refreshes the items so the visible group headers and rows use the new format.
        /// </summary>
        public void UpdateDateFormat(string dayFormat)
        {
            foreach (LogHistoryEntry data in _lstCallHistory)
            {
                data.UpdateDateFormat(dayFormat);
            }
            lstviewCallLog.ItemsSource = _lstCallHistory;
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lstviewCallLog.ItemsSource);
            view.GroupDescriptions.Clear();
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupDate");
            view.GroupDescriptions.Add(groupDescription);
            lstviewCallLog.Items.Refresh();
        }

        /// <summary>
        /// Same steps as UpdateDateFormat, but for the time text of each entry.
        /// </summary>
        public void UpdateTimeFormat(string timeFormat)
        {
            foreach (LogHistoryEntry data in _lstCallHistory)
            {
                data.UpdateTimeFormat(timeFormat);
            }
            lstviewCallLog.ItemsSource = _lstCallHistory;
            CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(lstviewCallLog.ItemsSource);
            view.GroupDescriptions.Clear();
            PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupDate");
            view.GroupDescriptions.Add(groupDescription);
            lstviewCallLog.Items.Refresh();
        }

        /// <summary>
        /// Routes every preference combo to one handler by control Name. The chosen index is cast
        /// straight to the matching enum, and settings are saved after every change, including for
        /// names that match no case.
        /// </summary>
        private void ddlPreferencesCombobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBox combobox = sender as ComboBox;
                switch (combobox.Name)
                {
                    case "ddlDateFormat":
                        _Settings.EnDateFormat = (DateFormat)combobox.SelectedIndex;
                        // Both format cases rebuild the shared date/time format first, then push
                        // the new pattern into the history entries.
                        prepareDateTimeFormat();
                        UpdateDateFormat(GenerateDateFormat(_Settings.EnDateFormat));
                        break;

                    case "ddlTimeFormat":
                        _Settings.EnTimeFormat = (TimeFormat)combobox.SelectedIndex;
                        prepareDateTimeFormat();
                        UpdateTimeFormat(GenerateTimeFormat(_Settings.EnTimeFormat));
                        break;
                    case "ddlKeepFreqCallsNumber":
                        _Settings.EnKeepFreqCallsNumbers = (KeepFreqCallsNumbers)combobox.SelectedIndex;
                        // Changing how many frequent calls to keep rebuilds the auto-managed
                        // contact list; true is passed for this rebuild.
                        CreateAutomanegedContactList(true);
                        break;
                    case "ddlDefaultHomeScreen":
                        _Settings.EnDefaultHomeScreen = (DefaultHomeScreen)combobox.SelectedIndex;
                        break;
                }

                SaveDialerSettingsXML(GetDefaultDirectory());
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Wires the connection-type toggle and fills the serial-port combo from the box manager.
        /// Each port's Id is its position in the returned list.
        /// </summary>
        private void FillSettingsConnectionMethodDropDown()
        {
            List<ComboboxEntry> lstConnectionType = new List<ComboboxEntry>();
            lstConnectionType.Add(new ComboboxEntry { Id = 0, Name = "Telnet/IP" });
            lstConnectionType.Add(new ComboboxEntry { Id = 1, Name = "Serial" });

            this.tgbtnSettingConnectionType.Checked += new RoutedEventHandler(TgbtnSettingConnectionType_Checked);
            this.tgbtnSettingConnectionType.Unchecked += new RoutedEventHandler(TgbtnSettingConnectionType_Unchecked);

            List<string> lstSerialPorts = null;
            _BoxManager.GetAvailiableSerialPorts(out lstSerialPorts);

            List<ComboboxEntry> lstSerialPort = new List<ComboboxEntry>();
            for (int i = 0; i < lstSerialPorts.Count; i++)
            {
                lstSerialPort.Add(new ComboboxEntry { Id = i, Name = lstSerialPorts[i] });
            }
            this.ddlSerialPorts.ItemsSource = lstSerialPort;
            this.ddlSerialPorts.SelectedIndex = 0;
        }

        /// <summary>
        /// Checking and unchecking both route to HandleConnectionType, which reads the toggle's
        /// current state.
        /// </summary>
        private void TgbtnSettingConnectionType_Unchecked(object sender, RoutedEventArgs e)
        {
            HandleConnectionType(sender as System.Windows.Controls.Primitives.ToggleButton);
        }

        private void TgbtnSettingConnectionType_Checked(object sender, RoutedEventArgs e)
        {
            HandleConnectionType(sender as System.Windows.Controls.Primitives.ToggleButton);
        }

        /// <summary>
        /// Unchecked selects IP: the address and credential fields are shown and the credentials
        /// row gets 80 units of height. Checked selects serial: those fields are hidden, the row
        /// shrinks to 5, and the port combo is disabled when no ports were found. A null IsChecked
        /// makes .Value throw, and a missing or duplicated rowCredentials makes Single throw; both
        /// are caught and logged.
        /// </summary>
        private void HandleConnectionType(ToggleButton tgbtn)
        {
            try
            {
                if (tgbtn.IsChecked.Value == false)
                {
                    //ip
                    this.txtbSettingsIp.Visibility = System.Windows.Visibility.Visible;
                    this.ddlSerialPorts.Visibility = System.Windows.Visibility.Hidden;
                    this.lbSerialPorts.Visibility = System.Windows.Visibility.Hidden;
                    this.lblSettingsIp.Visibility = System.Windows.Visibility.Visible;
                    this.txtbSettingsConnectionUserName.Visibility = System.Windows.Visibility.Visible;
                    this.txtbSettingsConnectionPassword.Visibility = System.Windows.Visibility.Visible;
                    this.lblSettingsUsername.Visibility = System.Windows.Visibility.Visible;
                    this.lblSettingsPassword.Visibility = System.Windows.Visibility.Visible;

                    RowDefinition rowc = grdConnectionsItems.RowDefinitions.Single(r => r.Name == "rowCredentials");
                    rowc.Height = new GridLength(80);
                }
                else
                {
                    //serialport
                    this.txtbSettingsIp.Visibility = System.Windows.Visibility.Hidden;
                    this.ddlSerialPorts.Visibility = System.Windows.Visibility.Visible;
                    this.lblSettingsIp.Visibility = System.Windows.Visibility.Hidden;
                    this.lbSerialPorts.Visibility = System.Windows.Visibility.Visible;
                    if (this.ddlSerialPorts.Items.Count == 0)
                    {
                        this.ddlSerialPorts.IsEnabled = false;
                    }
                    else
                    {
                        this.ddlSerialPorts.IsEnabled = true;
                    }
                    this.txtbSettingsConnectionUserName.Visibility = System.Windows.Visibility.Hidden;
                    this.txtbSettingsConnectionPassword.Visibility = System.Windows.Visibility.Hidden;
                    this.lblSettingsUsername.Visibility = System.Windows.Visibility.Hidden;
                    this.lblSettingsPassword.Visibility = System.Windows.Visibility.Hidden;

                    RowDefinition rowc = grdConnectionsItems.RowDefinitions.Single(r => r.Name == "rowCredentials");
                    rowc.Height = new GridLength(5);
                }
            }
            catch (Exception exx)
            {
                _logger.LogException(exx);
            }
        }

        private void FillPhoneTypeDropDown()
        {
            List<ComboboxEntry> lstPhoneType = new List<ComboboxEntry>();
            lstPhoneType.Add(new ComboboxEntry { Id = 0, Name = "VoIP" });
            lstPhoneType.Add(new ComboboxEntry { Id = 1, Name = "Telco" });

        }

        /// <summary>
        /// Phone-book view filter. An empty search box, or one still showing the sSearch
        /// placeholder text, lets every contact through. Otherwise a contact passes when its Name
        /// contains the text, ignoring case. For example, "ann" matches "Joanne".
        /// </summary>
        private bool ContactsPhoneBookFilter(Object item)
        {
            if (String.IsNullOrEmpty(this.txtBoxSearchPhoneBook.Text) || (string.Compare(this.txtBoxSearchPhoneBook.Text, LorneDex.Properties.Resources.sSearch) == 0))
                return (true);
            else
                return (((Contact)item).Name.IndexOf(this.txtBoxSearchPhoneBook.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }
    }//end of class
}
