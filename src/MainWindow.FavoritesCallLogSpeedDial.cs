/*
 * Event handlers and helpers for the main window's phone book, favorites, call log, dialer speed
 * dial and in-call buttons, all working on the shared contact list _lstPhoneBookContacts and the
 * call history. A "custom user UI" mode is tracked in _BoxManager.EnCustomUserUIaction:
 * TransitToCustomUIstate switches panels and navigation in or out of that mode, and leaving it
 * resets the action to enNoneAction. Handlers that act on the current mode must therefore read the
 * action before calling TransitToCustomUIstate(false, ...). Rows selected in the phone book list
 * are resolved back to their owning contact through ParentId before anything is changed. Dialing
 * from any of these views goes through Call(number, contactId, -1).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Security.Cryptography;
using LorneDex.Properties;

namespace LorneDex
{
    public partial class MainWindow : Window
    {
        #region PhoneBook
        /// <summary>
        /// Enters phone book edit mode by hiding the clicked Edit button and the Add button and
        /// showing Done in their place.
        /// </summary>
        private void btnPhoneBookEdit_Click(object sender, RoutedEventArgs e)
        {
            (sender as Button).Visibility = Visibility.Collapsed;
            btnPhoneDone.Visibility = System.Windows.Visibility.Visible;
            btnPhoneBookAdd.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnPhoneBookRemove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex of -1 means no row is selected, so there is nothing to remove.
                if (lstviewPhoneBook.SelectedIndex != -1)
                {
                    Contact selectedContact = lstviewPhoneBook.SelectedItems[0] as Contact;
                    Contact contactToRemove = null;
                    if (selectedContact != null)
                    {
                        int index = 0;
                        // The list rows are looked up by the selected row's ParentId against
                        // contact Ids, so removal acts on the stored contact and not on the row
                        // object itself.
                        index = _lstPhoneBookContacts.FindIndex(x => x.Id == selectedContact.ParentId);
                        if (index >= 0)
                        {
                            contactToRemove = _lstPhoneBookContacts[index];
                        }
                    }
                    if (contactToRemove != null)
                    {
                        // Dims the phone controls while the modal confirmation dialog is open;
                        // opacity is restored below whatever the answer.
                        cnvPhoneControls.Opacity = 0.3;
                        ClearHistoryPopup dlg = new ClearHistoryPopup("Are you sure you want to delete", "contact " + contactToRemove.Name + "?");
                        dlg.Owner = this;
                        bool? result = dlg.ShowDialog();
                        if (result.HasValue && result.Value)
                        {
                            // Clearing IsFavorite and updating the favorite lists before removing
                            // the contact keeps the favorites views from still holding a contact
                            // that is no longer in the phone book.
                            contactToRemove.IsFavorite = false;
                            UpdateFavoriteListsAcoordingToContactStatus(contactToRemove);
                            _lstPhoneBookContacts.Remove(contactToRemove);
                            // Rebuilds the expanded row list from the shortened contact list so
                            // the removed contact's rows disappear before the view is refreshed.
                            CreateExpandedContactsList(false);
                            lstviewPhoneBook.Items.Refresh();
                            //update sorted phonebook list
                            SortEntry seToRefresh = sortPhoneBookListView.SelectedItem as SortEntry;
                            // The sorted view is only rebuilt when a sort entry is selected; its
                            // Id picks the sort order.
                            if (seToRefresh != null)
                                UpdatePhoneBookListView(seToRefresh.Id);
                            //disable edit and remove buttons
                            btnPhoneBookEdit.IsEnabled = false;
                            btnPhoneBookRemove.IsEnabled = false;
                        }
                        cnvPhoneControls.Opacity = 1.0;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during lookup or removal is logged and swallowed, leaving the lists
                // as far as they were changed.
                _logger.LogException(ex);
            }
        }
        #endregion
        
        #region Favorites
        private void btnFavoritesAdd_Click(object sender, RoutedEventArgs e)
        {
            // The mode is set to enAddFavorites only while the picker dialog is open and reset to
            // enNoneAction right after it closes.
            _BoxManager.EnCustomUserUIaction = CustomUserUIactions.enAddFavorites;
            AddToFavoritesView dlg = new AddToFavoritesView(_lstPhoneBookContacts);
            dlg.Owner = this;
            bool? dialogResult = dlg.ShowDialog();
            _BoxManager.EnCustomUserUIaction = CustomUserUIactions.enNoneAction;
            // The lists are updated when the dialog result is true or has no value; only an
            // explicit false skips the update.
            if (!dialogResult.HasValue || dialogResult.Value)
            {
                //update lists
                foreach (var contact in dlg.ContactToAdd)
                {
                    contact.IsFavorite = true;
                    // Each picked contact is marked favorite and pushed into the favorite lists
                    // one by one.
                    UpdateFavoriteListsAcoordingToContactStatus(contact);

                    //update sorted favorites  list
                    SortEntry seToRefresh = sortFavoritesListView.SelectedItem as SortEntry;
                    // The sorted favorites view is refreshed inside the loop, once per added
                    // contact, using the selected sort entry's Id.
                    if (seToRefresh != null)
                        UpdateFavouritesListView(seToRefresh.Id);
                }
            }
        }

        /// <summary>
        /// Enters favorites edit mode by hiding Edit and Add and showing Done.
        /// </summary>
        private void btnFavoritesEdit_Click(object sender, RoutedEventArgs e)
        {
            btnFavoritesEdit.Visibility = Visibility.Hidden;
            btnFavoritesAdd.Visibility  = Visibility.Hidden;
            btnFavoritesDone.Visibility = Visibility.Visible;
        }

        // ENTRY POINT TO CUSTOM USER UI STATE
        //=======================================================================
        private void TransitToCustomUIstate(bool bDoTransit, CustomUserUIactions actionType)
        {

            // bDoTransit true enters the custom mode for actionType and false leaves it; action
            // types not listed here only get the reset at the end when leaving.
            switch (actionType)
            {
                // to Add Favorites
                //-------------------------------------------
                case CustomUserUIactions.enAddFavorites:
                    if (bDoTransit)
                    {
                        // Entering add-favorites mode reuses the phone book view as a picker under
                        // a caption bar that offers both Add and Cancel.
                        cnvCaptionUserCastomAction.Visibility = System.Windows.Visibility.Visible;
                        lblCustomCaption.Content = LorneDex.Properties.Resources.sTabFavorites;
                        btnCaptionUserCustomActionAdd.Visibility = System.Windows.Visibility.Visible;
                        btnCaptionUserCustomActionCancel.Visibility = System.Windows.Visibility.Visible;

                        // Moves the phone book canvas down 44 units to leave room for the caption
                        // bar and hides its own add/edit panel.
                        Canvas.SetTop(cnvPhoneBook, 44);
                        cnvPhoneBookSearchSortPanel.Background = System.Windows.Media.Brushes.White;
                        cnvPhoneBookAddEditPanel.Visibility = System.Windows.Visibility.Hidden;

                        cnvPhoneBook.Visibility = System.Windows.Visibility.Visible;
                        cnvDialer.Visibility = System.Windows.Visibility.Hidden;
                        cnvFavourites.Visibility = System.Windows.Visibility.Hidden;
                        cnvHistory.Visibility = System.Windows.Visibility.Hidden;
                        cnvSettings.Visibility = System.Windows.Visibility.Hidden;

                        // Navigation buttons are disabled so the user cannot switch tabs while
                        // choosing a favorite.
                        btnFavorites.IsEnabled  = false;
                        btnPhoneBook.IsEnabled  = false;
                        btnDialer.IsEnabled     = false;
                        btnHistory.IsEnabled    = false;
                    }
                    else
                    {
                        cnvCaptionUserCastomAction.Visibility = System.Windows.Visibility.Hidden;
                        lblCustomCaption.Content = "";
                        btnCaptionUserCustomActionAdd.Visibility = System.Windows.Visibility.Visible;
                        btnCaptionUserCustomActionCancel.Visibility = System.Windows.Visibility.Visible;

                        // Leaving add-favorites mode puts the phone book canvas back at the top,
                        // restores the search panel's grey background and returns to the
                        // favourites tab.
                        Canvas.SetTop(cnvPhoneBook, 00);
                        cnvPhoneBookSearchSortPanel.Background = new SolidColorBrush(Color.FromRgb(225, 223, 219));
                        cnvPhoneBookAddEditPanel.Visibility = System.Windows.Visibility.Visible;

                        cnvPhoneBook.Visibility = System.Windows.Visibility.Hidden;
                        cnvDialer.Visibility = System.Windows.Visibility.Hidden;
                        cnvFavourites.Visibility = System.Windows.Visibility.Visible;
                        cnvHistory.Visibility = System.Windows.Visibility.Hidden;
                        cnvSettings.Visibility = System.Windows.Visibility.Hidden;

                        // All navigation buttons are re-enabled, including btnSettings2, which
                        // this method does not disable when entering.
                        btnFavorites.IsEnabled  = true;
                        btnPhoneBook.IsEnabled  = true;
                        btnDialer.IsEnabled     = true;
                        btnHistory.IsEnabled    = true;
                        btnSettings2.IsEnabled  = true;
                    }
                    break;
                
                // to Add Call
                // to Transfer
                //-------------------------------------------
                case CustomUserUIactions.enAddCall:
                case CustomUserUIactions.enAssignedTransfer:
                case CustomUserUIactions.enBlindTransfer:
                    if (bDoTransit)
                    {
                        cnvCaptionUserCastomAction.Visibility = System.Windows.Visibility.Visible;
                        // Assisted and blind transfer captions come from resources with their own
                        // font sizes, 11 and 12; add call uses the enum's description text
                        // instead.
                        if (CustomUserUIactions.enAssignedTransfer == actionType)
                        {
                            lblCustomCaption.Content = LorneDex.Properties.Resources.sCaptionAssistedCallTransfer;
                            lblCustomCaption.FontSize = 11;
                        }
                        else if (CustomUserUIactions.enBlindTransfer == actionType)
                        {
                            lblCustomCaption.Content = LorneDex.Properties.Resources.sCaptionBlindCallTransfer;
                            lblCustomCaption.FontSize = 12;
                        }
                        else
                        {
                            lblCustomCaption.Content = actionType.GetDescription();
                        }
                        // In call-related modes only Cancel is offered, and the phone book and
                        // call log edit panels are hidden so entries can only be picked for
                        // dialing.
                        btnCaptionUserCustomActionAdd.Visibility = System.Windows.Visibility.Hidden;
                        btnCaptionUserCustomActionCancel.Visibility = System.Windows.Visibility.Visible;
                        cnvPhoneBookAddEditPanel.Visibility = System.Windows.Visibility.Hidden;
                        cnvCallLogButtonsPanel.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        cnvCaptionUserCastomAction.Visibility = System.Windows.Visibility.Hidden;
                        lblCustomCaption.Content = "";
                        // Leaving a call-related mode resets the caption font to 14 and brings
                        // back both caption buttons and both edit panels.
                        lblCustomCaption.FontSize = 14;
                        btnCaptionUserCustomActionAdd.Visibility = System.Windows.Visibility.Visible;
                        btnCaptionUserCustomActionCancel.Visibility = System.Windows.Visibility.Visible;
                        cnvPhoneBookAddEditPanel.Visibility = System.Windows.Visibility.Visible;
                        cnvCallLogButtonsPanel.Visibility = System.Windows.Visibility.Visible;
                    }
                    break;
            }

            // Resetting the mode here means any handler that needs the previous action must read
            // it before calling this method with false.
            if (!bDoTransit)
            {
                _BoxManager.EnCustomUserUIaction = CustomUserUIactions.enNoneAction;
            }

        }

        /// <summary>
        /// Adds the selected phone book row's owning contact to favorites and leaves the
        /// add-favorites mode; with no selection or no matching contact the mode stays active.
        /// </summary>
        private void AddToFavorites()
        {
            if (lstviewPhoneBook.SelectedIndex != -1)
            {
                // update array
                Contact selectedContact = lstviewPhoneBook.SelectedItems[0] as Contact;
                Contact contact = null;
                if (selectedContact != null)
                {
                    int index = 0;                    
                    // The selected row is mapped back to its stored contact through ParentId, as
                    // in removal.
                    index = _lstPhoneBookContacts.FindIndex(x => x.Id == selectedContact.ParentId);
                    if (index >= 0)
                    {
                        contact = _lstPhoneBookContacts[index];
                    }
                }
                if (contact != null)
                {
                    contact.IsFavorite = true;
                    // Both the favorite lists and the phone book are updated so each shows the new
                    // favorite status before the view switches back to favourites.
                    UpdateFavoriteListsAcoordingToContactStatus(contact);
                    UpdatePhoneBookAcoordingToContactStatus(contact);
                    TransitToCustomUIstate(false, CustomUserUIactions.enAddFavorites);
                }
            }
        }
       
        private void btnCaptionUserCustomActionAdd_Click(object sender, RoutedEventArgs e)
        {
            CustomUserUIactions actionType = _BoxManager.EnCustomUserUIaction;
            // The caption Add button only does something in add-favorites mode; in other modes it
            // is hidden.
            if (CustomUserUIactions.enAddFavorites ==  actionType)
            {
                AddToFavorites();
            }
        }

        private void btnCaptionUserCustomActionCancel_Click(object sender, RoutedEventArgs e)
        {
            // The action is read before TransitToCustomUIstate, because leaving the mode resets
            // EnCustomUserUIaction to enNoneAction.
            CustomUserUIactions action = _BoxManager.EnCustomUserUIaction;
            TransitToCustomUIstate(false, _BoxManager.EnCustomUserUIaction);
            if (CustomUserUIactions.enAddCall  == action ||
                CustomUserUIactions.enAssignedTransfer == action ||
                CustomUserUIactions.enBlindTransfer == action)
            {                
                // Cancelling add call or a transfer sends the key-party command with argument 1
                // and the VoIP phone type for the off-hook line's party id, through the socket.
                _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _BoxManager.OffHookLinePartyId,true);
            }
        }
        #endregion

        //CALL LOG
        #region Callog
        protected void HandleCallLogItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The double-clicked row's content is read as a log entry; a cast failure or null
                // entry lands in the catch and is only logged.
                LogHistoryEntry entry = ((ListViewItem)sender).Content as LogHistoryEntry;
                // A negative ContactId marks a caller that is not in the phone book, so the raw
                // number and caller name are kept in the call-log fields.
                if (entry.ContactId < 0)
                {
                    _sCallLogNumber = entry.CallerPhoneNumber;
                    _sCallLogDispalyName = entry.CallerName;
                }
                //case when add new call is under process
                if(_BoxManager.EnAppState == AppDialerState.enAddNewCall)
                {                    
                    TransitToCustomUIstate(false, _BoxManager.EnCustomUserUIaction);
                    UpdateActiveCallItemForAddNewCallAction(entry.CallerPhoneNumber, entry.ContactId, -1);
                }
                // Dials the logged number with its contact id, which stays negative for unknown
                // callers.
                Call(entry.CallerPhoneNumber, entry.ContactId, -1);

            }
            catch (Exception exc)
            {
                _logger.LogException(exc);
            }
        }

        protected void HandleCallLogItemLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Asks for confirmation, then empties the call history, saves the empty history to the
        /// default directory and refreshes the views.
        /// </summary>
        private void btnCallLogClear_Click(object sender, RoutedEventArgs e)
        {
            cnvPhoneControls.Opacity = 0.3;
            ClearHistoryPopup dlg = new ClearHistoryPopup();
            dlg.Owner = this;
            bool? result = dlg.ShowDialog();
            if (result.HasValue &&  result.Value)
            {
                _lstCallHistory.Clear();
                SaveCallHistoryXML(GetDefaultDirectory());
                lstviewCallLog.Items.Refresh();
                //to update collection view (count should be updated)
                System.Windows.Data.CollectionViewSource.GetDefaultView(lstviewCallLog.ItemsSource).Refresh();
                // The automatically managed contact list is rebuilt with true after the history is
                // emptied.
                CreateAutomanegedContactList(true);
            }
            cnvPhoneControls.Opacity = 1.0;
        }

        /// <summary>
        /// Enters call log edit mode: Edit and Clear are hidden and Done is shown.
        /// </summary>
        private void btnCallLogEdit_Click(object sender, RoutedEventArgs e)
        {
            btnCallLogEdit.Visibility = System.Windows.Visibility.Hidden;
            btnCallLogDone.Visibility = System.Windows.Visibility.Visible;
            btnCallLogClear.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Opens the edit popup for the clicked call log row and, if confirmed, dials the number
        /// the user left in it.
        /// </summary>
        private void btnCallLogEditClick(object sender, RoutedEventArgs e)
        {
            cnvPhoneControls.Opacity = 0.3;
            string phoneNumber = string.Empty;
            Button btn = sender as Button;
            LogHistoryEntry entry = btn.DataContext as LogHistoryEntry;
            Contact contactToEdit = null;
            EditHistoryEntryPopup dlg = null;
            // Only a positive ContactId that still exists in the phone book opens the popup with
            // the full contact; otherwise it opens with the logged name and number only.
            if (entry.ContactId > 0)
            {
                int contactPos = _lstPhoneBookContacts.FindIndex(x => x.Id == entry.ContactId);
                if (contactPos >= 0)
                {
                    phoneNumber = entry.CallerPhoneNumber;
                    // FindIndex has already shown a matching contact exists, so Single finds it;
                    // more than one contact with the same Id would make Single throw.
                    contactToEdit = _lstPhoneBookContacts.Single(x => x.Id == entry.ContactId);
                    dlg = new EditHistoryEntryPopup(contactToEdit, entry.CallerPhoneNumber);
                }
                else
                {
                    dlg = new EditHistoryEntryPopup(entry.CallerName, "", "", entry.CallerPhoneNumber);
                }
            }
            else
            {
                dlg = new EditHistoryEntryPopup(entry.CallerName, "", "", entry.CallerPhoneNumber);
            }            
            dlg.Owner = this;            
            bool? result = dlg.ShowDialog();
            if (result.HasValue && result.Value)
            {
                int id = -1;
                // The call keeps the contact id only if the number was not changed; for example
                // editing a stored number to a different one dials with id -1, not linked to the
                // contact.
                if (contactToEdit != null)
                {
                    if (string.Compare(phoneNumber, dlg.Phone) != 0)
                    {
                        id = -1;
                    }
                    else
                    {      id = contactToEdit.Id;
                    }
                }
                Call(dlg.Phone, id, -1);                
            }
            cnvPhoneControls.Opacity = 1.0;
        }

        /// <summary>
        /// Leaves call log edit mode by restoring Edit and Clear and hiding Done.
        /// </summary>
        private void btnCallLogDone_Click(object sender, RoutedEventArgs e)
        {
            btnCallLogEdit.Visibility = System.Windows.Visibility.Visible;
            btnCallLogClear.Visibility = System.Windows.Visibility.Visible;
            btnCallLogDone.Visibility = System.Windows.Visibility.Hidden;
        }

        #endregion

        #region Dialer

        private void btnRedial_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Sends the redial command for the active connection's phone type; any exception,
                // such as a failed send, is logged.
                _BoxManager._Socket_SendMessage(CmdProvider.getKeyRedialCmd(1, _activeConnection.PhoneType), true); 
                               
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Fills _lstSpeedDialMap keyed by speed-dial digit with the phone number holding it,
        /// skipping expanded contacts; a digit held by several entries ends with the last one
        /// visited.
        /// </summary>
        void GenerateSpeedDialMap()
        {
            try
            {
                foreach (Contact contact in _lstPhoneBookContacts)
                {
                    if (!contact.IsExpanded)
                    {
                        foreach (PhoneEntry entry in contact.LstPhoneEntries)
                        {
                            // A SpdDial of 0 or less means the entry has no speed-dial digit.
                            if (entry.SpdDial > 0)
                            {
                                _lstSpeedDialMap[entry.SpdDial] = entry.PhoneNumber;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Gives the digits held by item to its numbers and takes those same digits away from every
        /// other contact.
        /// </summary>
        void UpdateSpeedDialMap(Contact item)
        {
            try
            {
                // Collects item's digits first so the second pass can clear them elsewhere; for
                // example if item holds 3 and another contact's entry also has 3, that entry's
                // SpdDial becomes 0.
                List<int> speedDialsToDisable = new List<int>();
                foreach (PhoneEntry entry in item.LstPhoneEntries)
                {
                    if (entry.SpdDial > 0)
                    {
                        speedDialsToDisable.Add(entry.SpdDial);
                        _lstSpeedDialMap[entry.SpdDial] = entry.PhoneNumber;
                    }
                }
                foreach (Contact contact in _lstPhoneBookContacts)
                {
                    // Contacts are compared by Id, so item's own entries keep their digits.
                    if (contact.Id != item.Id)
                    {
                        foreach (PhoneEntry entry in contact.LstPhoneEntries)
                        {
                            // Only positive digits are collected, so entries with SpdDial 0 are
                            // never matched here.
                            if (speedDialsToDisable.Contains(entry.SpdDial))
                            {
                                entry.SpdDial = 0;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        void HandleDigitlLongPress(string sPhoneNumberContent)
        {
            try
            {
                // Nothing is done for an empty number or before the contact list exists.
                if (string.IsNullOrEmpty(sPhoneNumberContent)
                    || _lstPhoneBookContacts == null)
                {
                    return;
                }

                // The last character of the entered number is the candidate speed-dial digit;
                // TryParse leaves spdDial at 0 when it is not a digit.
                char lastChar = sPhoneNumberContent.Last();
                Int32.TryParse(lastChar.ToString(), out int spdDial);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        private void btnSpeedDial_Click(object sender, RoutedEventArgs e)
        {
            cnvPhoneControls.Opacity = 1.0;
            // Builds nine slots for digits 1 to 9, each starting with an empty name and Id -1
            // meaning unassigned.
            List<SortEntry> speedDialList = new List<SortEntry>();
            try
            {
                speedDialList.Add(new SortEntry { Name = "1 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "2 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "3 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "4 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "5 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "6 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "7 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "8 - ", Id = -1 });
                speedDialList.Add(new SortEntry { Name = "9 - ", Id = -1 });

                foreach (Contact contact in _lstPhoneBookContacts)
                {
                    foreach (PhoneEntry entry in contact.LstPhoneEntries)
                    {
                        // Only digits 1 to 9 fit a slot; a digit d goes to index d - 1, so SpdDial
                        // 4 fills index 3 with "4 - " followed by the contact name and that
                        // contact's Id.
                        if (entry.SpdDial > 0
                            && entry.SpdDial < 10)
                        {
                            speedDialList[entry.SpdDial - 1].Id = contact.Id;
                            speedDialList[entry.SpdDial - 1].Name = entry.SpdDial + " - " + contact.Name;
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // If building the list fails, the popup is not shown.
                this._logger.LogException(ex);
                return;
            }
            
            SpeedDialPopup dlgSpeedDialPopup = new SpeedDialPopup(speedDialList);
            dlgSpeedDialPopup.Owner = this;
            // The popup opens aligned with the main window's top-left corner.
            dlgSpeedDialPopup.Top = Top;
            dlgSpeedDialPopup.Left = Left;
            
            // While a custom mode is active the popup moves its list to a different position.
            if(_BoxManager.EnCustomUserUIaction != CustomUserUIactions.enNoneAction)
            {
                dlgSpeedDialPopup.ChangeSpeedDialListPosition();
            }
            
            bool? dialogResult = dlgSpeedDialPopup.ShowDialog();
            // Dialing only happens on a confirmed result with an assigned slot; Id -1 marks an
            // unassigned one.
            if ((dialogResult.HasValue && dialogResult.Value) && dlgSpeedDialPopup.ContactId != -1)
            {
                // The chosen contact may no longer be in the phone book; in that case nothing is
                // dialed.
                if(_lstPhoneBookContacts.FindIndex(x => x.Id == dlgSpeedDialPopup.ContactId) < 0)
                {
                    cnvPhoneControls.Opacity = 1.0;
                    return;
                }

                Contact selectedContact = _lstPhoneBookContacts.Single(x => x.Id == dlgSpeedDialPopup.ContactId);
                if (selectedContact != null)
                {
                    foreach (PhoneEntry entry in selectedContact.LstPhoneEntries)
                    {
                        // Every entry of the contact whose digit matches the chosen one is dialed.
                        if (entry.SpdDial > 0 && entry.SpdDial == dlgSpeedDialPopup.SpdDialDigit)
                        {
                            Call(entry.PhoneNumber, selectedContact.Id, -1);
                            
                        }
                    }
                }
            }
            cnvPhoneControls.Opacity = 1.0;
        }
        #endregion

        #region In Call buttons
        //Restores buttons to base state:inactive image and text content
        //Used to set base in call buttons state
        private void InitInCallButons()
        {
            // Each in-call button, including the telco End Call and Keypad variants, gets its
            // inactive image and its fixed upper-case label.
            this.UpdateButtonImage(this.btnHold, false);
            this.UpdateButtonImage(this.btnTransfer, false);
            this.UpdateButtonImage(this.btnConference, false);
            this.UpdateButtonImage(this.btnEndCall, false);
            this.UpdateButtonImage(this.btnNewCall, false);
            this.UpdateButtonImage(this.btnKeyPad, false);
            this.UpdateButtonContentText(this.btnHold, "HOLD");
            this.UpdateButtonContentText(this.btnTransfer, "TRANSFER");
            this.UpdateButtonContentText(this.btnConference, "CONFERENCE");
            this.UpdateButtonContentText(this.btnEndCall, "END CALL");
            this.UpdateButtonContentText(this.btnNewCall, "NEW CALL");
            this.UpdateButtonContentText(this.btnKeyPad, "KEYPAD");

            this.UpdateButtonImage(this.btnEndCallTelco, false);
            this.UpdateButtonContentText(this.btnEndCallTelco, "END CALL");
            this.UpdateButtonImage(this.btnKeyPadTelco, false);
            this.UpdateButtonContentText(this.btnKeyPadTelco, "KEYPAD");
        }

        //Sets state of regular button
        private void SetSoftKeyButtonState(Button btnButton, bool bIsActive)
        {
            // Image, text colour and background are all switched together so a button never shows
            // a mix of active and inactive styles.
            UpdateButtonImage(btnButton, bIsActive);
            UpdateButtonContentTextForeground(btnButton, bIsActive);
            // The first hex colour is used for the active background and the second for the
            // inactive one.
            string backGround = (bIsActive) ? "#f77857" : "#fbf9f6";
            UpdateButtonBackground(btnButton, backGround);
        }

        #endregion
    }
}
