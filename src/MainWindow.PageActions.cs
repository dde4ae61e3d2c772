/*
 * Handles the main window's button, mouse and text events for the phonebook, favourites, call log,
 * connections, settings and dialer pages. Most handlers show or hide panels and canvases, and they
 * enable or disable the bottom app bar through SetAppBarButtonStatus. The three page sort panels
 * share one _isShowSortPanel flag, which their toggle, done and cancel handlers flip or reset.
 * Connection edits act on the item selected in lstviewConnections2 and are saved to, or reloaded
 * from, Connections.xml in the default directory. Contact edits and deletes find the owning
 * contact in _lstPhoneBookContacts and then refresh the phonebook, favourites and call log views.
 * A shared timer, started when a number button is pressed and stopped when it is released, turns a
 * two-second hold into a speed-dial call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace LorneDex
{
    public partial class MainWindow
    {
        #region Phonebook Actions

        // Phonebook jump bar click event handler
        private void phonebookJumpClick(object sender, RoutedEventArgs e)
        {
            // The jump bar buttons carry their group label as text content, so any other sender is
            // ignored.
            Button tbSender = sender as Button;
            if (tbSender != null)
            {
                // Groups come from the list's collection view, one per grouping key, and each
                // group's Name is compared with the button text.
                var groups = lstviewPhoneBook.Items.Groups.Cast<CollectionViewGroup>();
                string strGroupName = tbSender.Content as string;
                // The match is an exact string comparison, so a button labelled "A" only finds a
                // group whose name is exactly "A".
                CollectionViewGroup group = groups.FirstOrDefault(p => (String)p.Name == strGroupName);
                lstviewPhoneBook.ScrollIntoView(group);
            }
        }
          
        /// <summary>
        /// SortClick Action in phonebook page
        /// In:Sender
        /// In:EventargRoutedEvent
        /// </summary>
        private void PhonebookSortClick(object sender, RoutedEventArgs e)
        {

            // The flag is shared with the favourites and call log sort toggles, so it records
            // whether any sort panel is open, not which one.
            _isShowSortPanel = !_isShowSortPanel;
            if (_isShowSortPanel)
            {
                // While the panel is open, the page canvas underneath is disabled, so list clicks
                // cannot reach it.
                cnvPhoneBook.IsEnabled = false;
                sortPhoneBookPanel.Visibility = System.Windows.Visibility.Visible;
                // All five app bar buttons are disabled together, which keeps the user from
                // switching pages while a sort panel is open.
                SetAppBarButtonStatus(false);
            }
            else
            {
                sortPhoneBookPanel.Visibility = System.Windows.Visibility.Hidden;
                cnvPhoneBook.IsEnabled =true ;
                SetAppBarButtonStatus(true);
            }
        }

        #endregion

        #region Favourites Actions

        /// <summary>
        /// SortClick Action in Favourties page
        /// In:Sender
        /// In:EventargRoutedEvent
        /// </summary>
        private void FavoritesSortButtonClick(object sender, RoutedEventArgs e)
        {
          
            // Same toggle pattern as the phonebook sort button, applied to the favourites canvas
            // and panel.
            _isShowSortPanel = !_isShowSortPanel;
            if (_isShowSortPanel)
            {
                cnvFavourites.IsEnabled = false;
                sortFavoritesPanel.Visibility = Visibility.Visible;
                SetAppBarButtonStatus(false);
            }
            else
            {
                cnvFavourites.IsEnabled = true;
                sortFavoritesPanel.Visibility = Visibility.Hidden;
                SetAppBarButtonStatus(true);
            }
        }

        // Favourites page Sort panel cancel button click event handler
        private void FavortiesSortPanelCancel(object sender, RoutedEventArgs e)
        {
            // Both the phonebook and the favourites panels are closed, so this one handler also
            // serves the phonebook panel's background click.
            sortFavoritesPanel.Visibility = Visibility.Hidden;
            sortPhoneBookPanel.Visibility = Visibility.Hidden;
            cnvPhoneBook.IsEnabled = true;
            cnvFavourites.IsEnabled = true;
            // Resetting rather than toggling the flag means the next sort button press always
            // opens a panel.
            _isShowSortPanel = false;
            SetAppBarButtonStatus(true);
        }

        // Favourites page Sort panel done button click event handler
        private void FavoritesSortPanelDone(object sender, RoutedEventArgs e)
        {
            // Sorting Key , Acsending , Descending etc based on the panel
            try
            {
                // The selected SortEntry's Id is passed on as the sort key; if no entry is
                // selected, the list keeps its current order.
                SortEntry selEntry = sortFavoritesListView.SelectedItem as SortEntry;
                if (selEntry != null)
                {
                    UpdateFavouritesListView(selEntry.Id);
                }


            }
            catch (Exception ex)
            {
                // Errors from sorting are only logged; the panel is still closed and the app bar
                // restored below.
                _logger.LogException(ex);
            }

            sortFavoritesPanel.Visibility = Visibility.Hidden;
            cnvFavourites.IsEnabled = true;
            _isShowSortPanel = false;
            SetAppBarButtonStatus(true);
            // After SetAppBarButtonStatus(true) enables every app bar button, this block turns
            // settings, dialer and history off again while call forwarding is shown, leaving only
            // favourites and phonebook usable.
            if (_isShowCallForwarding)
            {
                btnSettings2.IsEnabled = false;
                btnDialer.IsEnabled = false;
                btnHistory.IsEnabled = false;
            }

        }

        /// <summary>
        /// PhoneBookSortPanel done button event.
        /// In:Sender
        /// In:EventargRoutedEvent
        /// </summary>
        private void PhoneBookSortPanelDone(object sender, RoutedEventArgs e)
        {
            // Sorting Key , Acsending , Descending etc based on the panel

            try
            {
                // Mirrors FavoritesSortPanelDone for the phonebook panel and list.
                SortEntry selEntry = sortPhoneBookListView.SelectedItem as SortEntry;
                if (selEntry != null)
                {
                    UpdatePhoneBookListView(selEntry.Id);
                }


            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
            sortPhoneBookPanel.Visibility = Visibility.Hidden;
            cnvPhoneBook.IsEnabled = true;
            _isShowSortPanel = false;
            SetAppBarButtonStatus(true);
            // Re-applies the call forwarding restriction that SetAppBarButtonStatus(true) has just
            // cleared.
            if (_isShowCallForwarding)
            {
                btnSettings2.IsEnabled = false;
                btnDialer.IsEnabled = false;
                btnHistory.IsEnabled = false;
            }

        }

        #endregion

        #region Call Log Actions

        /// <summary>
        /// Call log page sort button click event handler
        /// In:Sender
        /// In:EventargRoutedEvent
        /// </summary>
        private void sortHistoryClick(object sender, RoutedEventArgs e)
        {
           
            // Uses the same shared flag as the other page sort toggles.
            _isShowSortPanel = !_isShowSortPanel; 
            if (_isShowSortPanel)
            {
                cnvHistory.IsEnabled = false;
                sortCallLogPanel.Visibility = Visibility.Visible;
                SetAppBarButtonStatus(false);
            }
            else
            {
                cnvHistory.IsEnabled = true;
                sortCallLogPanel.Visibility = Visibility.Hidden;
                SetAppBarButtonStatus(true);
            }
        }

        // Call log page sort panel cancel button event handler
        private void callLogCancel(object sender, RoutedEventArgs e)
        {
            // Restores the history canvas and app bar without applying any sort choice.
            cnvHistory.IsEnabled = true;
            sortCallLogPanel.Visibility = Visibility.Hidden;
            _isShowSortPanel = false;
            SetAppBarButtonStatus(true);
        }

       

        // Call Log page Sort panel done button click event handler
        private void callLogDone(object sender, RoutedEventArgs e)
        {
            try
            {
                // Current sorts are stored, and call log view will be refreshed by dataBind.
                if (sortCallLogListView.SelectedItem is SortEntry)
                {
                    // The default view of the call log's ItemsSource is refreshed, so its existing
                    // sort and filter settings are applied again to the current data.
                    var viewSource = CollectionViewSource.GetDefaultView(lstviewCallLog.ItemsSource);
                    viewSource.Refresh();
                }

                // These two steps sit inside the try, so if the refresh throws, the panel stays
                // visible and the flag stays set, while the canvas and app bar below are still
                // re-enabled.
                sortCallLogPanel.Visibility = Visibility.Hidden;
                _isShowSortPanel = false;
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
            cnvHistory.IsEnabled = true;
            // show the down app bar.
            SetAppBarButtonStatus(true);
        }

        // Enables or disables the buttons of the down app bar.
        private void SetAppBarButtonStatus(bool isEnabled)
        {
            // Every page sort panel and the back handlers use this single switch, so all five
            // buttons always change together.
            btnFavorites.IsEnabled = isEnabled;
            btnSettings2.IsEnabled = isEnabled;
            btnPhoneBook.IsEnabled = isEnabled;
            btnDialer.IsEnabled = isEnabled;
            btnHistory.IsEnabled = isEnabled;
        }
        #endregion

        #region View Connection Actions

        // Connect button click event handler on a connection item
        private void btnConnectConnection_Click(object sender, RoutedEventArgs e)
        {
            // The button sits inside an item template, so its TemplatedParent is the
            // ContentPresenter whose Content is the Connections item of that row.
            Connections connectionObj = ((sender as Button).TemplatedParent as ContentPresenter).Content as Connections;
            // Both connection lists share the selection, so the startup list and the settings list
            // show the same item.
            lstviewConnections2.SelectedItem = connectionObj;
            lstviewConnections.SelectedItem = connectionObj;
            lstviewConnections2.Items.Refresh();
            lstviewConnections.Items.Refresh();
            // Connecting goes through the double-click handler with null event args, so a button
            // press and a double-click follow the same path.
            HandleConnectionsItemDoubleClick(connectionObj, null);
        }

        // Back from the connection items grid to the settings menu list
        private void grdConnectionItmesBack(object sender, RoutedEventArgs e)
        {
            // Returns from the connection items grid to the settings menu list and shows the save
            // button again.
            grdSettingsConnectionMenueList.Visibility = Visibility.Visible;
            btnConnectionSave.Visibility = Visibility.Visible;
            grdConnectionsItems.Visibility = Visibility.Hidden;

            btnSettingsBack.Visibility = Visibility.Hidden;
        }

        // Connections page Edit cancel button click event handler
        private void btnEditConnectionCancel_Click(object sender, RoutedEventArgs e)
        {
            // Unsaved edits are discarded by reloading the whole list from the saved XML file.
            _lstConnections.Clear();            // clearing all connections and load from xml file.
            // The out parameter assigns _lstConnections, so the list views are pointed at it again
            // below instead of relying on the cleared old list.
            HandlerXML.LoadConnectionsList(System.IO.Path.Combine(GetDefaultDirectory(), "Connections.xml"), out _lstConnections);
            // IDs are renumbered after loading, before the active connection is matched by Id.
            RefreshConnectionsIDs();
            if (_activeConnection != null)
            {
                // First throws if no reloaded connection has the active connection's Id, and that
                // exception is not caught here.
                _lstConnections.First(p => p.Id == _activeConnection.Id).IsConnected = true;
            }
            // ItemsSource is reassigned on both lists because they still point at the list that
            // was cleared above.
            lstviewConnections.ItemsSource = _lstConnections;
            lstviewConnections2.ItemsSource = _lstConnections;
            lstviewConnections.Items.Refresh();
            lstviewConnections2.Items.Refresh();

            btnEditConnectionCancel.Visibility = Visibility.Hidden;

            // _isEditAtStartUp is set by the startup edit handler, so cancelling returns to
            // whichever page the edit began on.
            if (_isEditAtStartUp)             // Edit at start up
            {
                ShowStartUpCanvas();
            }
            else
            {                                   // Edit at settings page
                btnSettingsBack_Click(null, null);
            }
        }
        /// <summary>
        /// Leaves edit mode on the startup page by swapping the Done and Edit buttons and restoring
        /// the caption.
        /// </summary>
        private void btnEditConnectionDone_Click2(object sender, RoutedEventArgs e)
        {
            btnConnectionDone2.Visibility = Visibility.Collapsed;
            btnConnectionEdit2.Visibility = Visibility.Visible;
            lblStartUpCaption.Content = "Connections";

        }

        //  Mode change buttons at start up page
        private void btnEditModeConnection_Click2(object sender, RoutedEventArgs e)
        {
            // Enters edit mode on the startup page; the caption change is the only visible mode
            // indicator besides the button swap.
            btnConnectionDone2.Visibility = Visibility.Visible;
            btnConnectionEdit2.Visibility = Visibility.Collapsed;
            lblStartUpCaption.Content = "Add/Edit Connections";
        }

        #endregion

        #region Connection Sort Actions

        // Connections sort button click event handler, toggles the sort order
        private void ConnectionSortClick(object sender, RoutedEventArgs e)
        {
            // The button's name decides whether the sort result is shown on the startup list or
            // the settings list.
            if ((sender as Button).Name == "btnSortByForStartUpConnection")
            {
                _isSortFromStartUp = true;
            }
            else
            {
                _isSortFromStartUp = false;
            }
            // Flips between two sort entries: a current value of 0 gives 1 and 1 gives 0, so
            // repeated clicks alternate the order.
            _currentConnectionSortEntry = 1 - _currentConnectionSortEntry;
            UpdateConnectionListView(_currentConnectionSortEntry);
        }

        // Connections sort panel done button click event handler
        private void sortConnectionDone(object sender, RoutedEventArgs e)
        {
            // Unlike the page sort panels, this panel does not use _isShowSortPanel or the app bar
            // switch.
            SortEntry selEntry = sortConnectionListView.SelectedItem as SortEntry;
            // With no entry selected the list keeps its order and the panel still closes.
            if (selEntry != null)
                UpdateConnectionListView(selEntry.Id);
            sortConnectionsPanel.Visibility = Visibility.Hidden;
        }

        // Connections sort panel cancel button click event handler
        private void sortConnectionCancel(object sender, RoutedEventArgs e)
        {
            // Only hides the panel; the current sort is kept.
            sortConnectionsPanel.Visibility = Visibility.Hidden;
        }

        #endregion

        #region Settings Connection Actions

        // Edit Connection button click event handler at settings page
        private void btnSettingsConnectionEdit_Click(object sender, RoutedEventArgs e)
        {
            // The add row has no Connections item as its data context, so a null here means a new
            // connection is wanted.
            Connections connectionObj = (sender as Button).DataContext as Connections;
            if (connectionObj == null)      // Add new connection
            {
                CreateNewConnectionObject();
                // The code takes the last list element as the connection that
                // CreateNewConnectionObject has just added.
                connectionObj = _lstConnections[_lstConnections.Count - 1];
                lstviewConnections2.SelectedItem = connectionObj;
            }
            lstviewConnections2.SelectedItem = connectionObj;
            // The connection info page is displayed before the fields are filled with the chosen
            // connection's values.
            DisplaySettingsPage(SettingsTabPages.enConnectionInfo, true);
            DisplaySettingsConnectionFields(connectionObj);

            // Marks that a connection edit is in progress on the settings page.
            _isInEditConnection = true;
        }

        // Edit Connection button click event handler at settings page
        private void btnEditConnectionDone_Click(object sender, RoutedEventArgs e)
        {
            // Leaves edit mode: the back button reappears and the caption returns to
            // "Connections".
            btnConnectionDone.Visibility = Visibility.Collapsed;
            btnConnectionEdit.Visibility = Visibility.Visible;

            btnSettingsBack.Visibility = Visibility.Visible;

            lblSettingsCaption.Content = "Connections";

        }

        // mode change buttons at settings page
        private void btnEditModeConnection_Click(object sender, RoutedEventArgs e)
        {
            // Enters edit mode; the back button is hidden, so the user leaves edit mode through
            // Done.
            btnConnectionDone.Visibility = Visibility.Visible;
            btnConnectionEdit.Visibility = Visibility.Collapsed;

            btnSettingsBack.Visibility = Visibility.Hidden ;

            lblSettingsCaption.Content = "Add/Edit Connections";

        }

        // Delete Connection button click event handler at settings page
        private void btnSettingConnectionDelete_Click(object sender, RoutedEventArgs e)
        {
            Connections connectionObj = (sender as Button).DataContext as Connections;

            // With no active connection, the null-conditional yields null, the comparison is
            // false, and deletion is allowed.
            if (connectionObj.Id == _activeConnection?.Id)
            {
                // The active connection cannot be deleted, and this early return also skips the
                // XML save below.
                MessageBox.Show(Properties.Resources.sDeleteConnectionError, Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            else
            {
                // The idle canvas is dimmed while the confirmation dialog is open and is restored
                // whatever the answer.
                cnvIdle.Opacity = 0.3;
                bool? result = new View.Dialog.C1MessageDialog() { Message = "Are you sure you want to delete connection: " + connectionObj.ConnectionName + "?", TrimText = false }.ShowDialog();
                if (result == true)
                {
                    _lstConnections.Remove(connectionObj);
                    // IDs are renumbered after removal, so the remaining items keep a gap-free
                    // sequence before selection is reset with -1.
                    RefreshConnectionsIDs();
                    lstviewConnections2.Items.Refresh();
                    lstviewConnections.Items.Refresh();
                    SetSelectedConnectionItemById(-1);
                }
                cnvIdle.Opacity = 1;
            }
            // The connections file is rewritten after the dialog even when the user declined, so
            // it then holds the unchanged list.
            SaveConnectionsXML(GetDefaultDirectory());
        }

        // Use Speaker Group change event handled
        private void rbUseSpeakerGroup_Click (object sender, RoutedEventArgs e)
        {
            // Comparing with true maps an indeterminate (null) toggle state to false.
            bool isChecked = (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true;
            
            // Settings are written straight into the item selected in the settings list; with
            // nothing selected, the click only changes the control.
            Connections connection = lstviewConnections2.SelectedItem as Connections;
            if(connection!=null)
                connection.UseSpeakerGroup = isChecked;
        }

        // Use Micro Group change event handled
        private void rbUseMicroGroup_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the speaker group toggle, for the microphone group flag.
            bool isChecked = (sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked == true;

            Connections connection = lstviewConnections2.SelectedItem as Connections;
            if (connection != null)
                connection.UseMicroGroup = isChecked;
        }

        // Textbox changed event handlers for Names
        private void txbMicroGroupName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Each keystroke copies the full text box contents into the selected connection.
            Connections connection = lstviewConnections2.SelectedItem as Connections;
            if (connection != null)
                connection.MicroGroupName = txbMicroGroupName.Text;
        }

        // Textbox changed event handlers for Names
        private void txbSpeakerGroupName_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // Copies the speaker group text into the selected connection's SpearkerGroupName on
            // every change.
            Connections connection = lstviewConnections2.SelectedItem as Connections;
            if (connection != null)
                connection.SpearkerGroupName = txbSpeakerGroupName.Text;
        }

        // Settings page DND button event handled.
        private void btnDND_Click(object sender, RoutedEventArgs e)
        {
            // The confirmation window is created up front but shown only when DND is currently
            // off.
            ClearHistoryPopup window = new ClearHistoryPopup("Are you sure you want to", "turn on  Do Not Disturb mode?");
            window.Owner = this;
            // Toggle value will be user and not the handled value which will be changed after confirmation
            if (_DndOn)
            {
                // When DND is already on, the handler sends the " 0" value straight away without
                // asking for confirmation.
                _BoxManager._Socket_SendMessage(CmdProvider.getKeyDNDCmd(1, DialerPhoneType.enVoIP) + " 0", true);
            }
            else
            {
                window.ShowDialog();
                if (window.DialogResult.Value)
                {
                    // The toggle state picks the value sent: checked sends " 2", unchecked sends "
                    // 1".
                    if (tgbtnDoNotDisturbMode.IsChecked.Value)
                    {
                        // Send command to device for setting DND = 2
                        string queryDND = CmdProvider.getKeyDNDCmd(1, DialerPhoneType.enVoIP) + " 2";
                        _BoxManager._Socket_SendMessage(queryDND, true);
                    }
                    else
                    {
                        // Send command to device for setting DND = 1
                        string queryDND = CmdProvider.getKeyDNDCmd(1, DialerPhoneType.enVoIP) + " 1";
                        _BoxManager._Socket_SendMessage(queryDND, true);
                    }
                }
            }
            // A status inquiry is sent in every branch, even when the user cancelled, so the
            // device reports its current DND state back.
            _BoxManager._Socket_SendMessage(CmdProvider.getInquireDNDStatusCmd(1, DialerPhoneType.enVoIP), true);
        }

        //Do not disturb toggle button event.
        private void tgbtnDoNotDisturbMode_Click(object sender, RoutedEventArgs e)
        {
            // The toggle only sends commands while DND is on, so it switches between the " 2" and
            // " 1" values and never turns DND off.
            if (_DndOn)
            {
                if (tgbtnDoNotDisturbMode.IsChecked.Value)
                {
                    // Send command to device for setting DND = 2
                    string queryDND = CmdProvider.getKeyDNDCmd(1, DialerPhoneType.enVoIP) + " 2";
                    _BoxManager._Socket_SendMessage(queryDND, true);
                }
                else
                {
                    // Send command to device for setting DND = 1
                    string queryDND = CmdProvider.getKeyDNDCmd(1, DialerPhoneType.enVoIP) + " 1";
                    _BoxManager._Socket_SendMessage(queryDND, true);
                }

                _BoxManager._Socket_SendMessage(CmdProvider.getInquireDNDStatusCmd(1, DialerPhoneType.enVoIP), true);
            }
        }

        #endregion

        #region Volume Sliders

        // Volume Slider back event handler
        private void grdVolumeSilderClick(object sender, RoutedEventArgs e)
        {
            // The warning only informs the user; the handler returns to the menu list whether or
            // not the fields are complete.
            string warning = checkSpeakerCondition();
            if (!string.IsNullOrEmpty(warning))
            {
                new View.Dialog.C1MessageDialog() { Message = warning, CancelButtonPresent = false, TrimText=false }.ShowDialog();
            }

            grdSettingsConnectionMenueList.Visibility = Visibility.Visible;
            btnConnectionSave.Visibility = Visibility.Visible;
            grdConnectionVolume.Visibility = Visibility.Hidden;

            btnSettingsBack.Visibility = Visibility.Hidden;
        }

        // Returns a warning when the volume slider settings are incomplete, otherwise an empty string.
        private string checkSpeakerCondition()
        {
            // An empty string means no problem was found; callers test it with IsNullOrEmpty.
            string warning = "";
            if (rbUseSpeakerGroup.IsChecked.Value)
            {
                // With the speaker group option on, only the group name is required and the slider
                // fields are not checked.
                if (string.IsNullOrEmpty(txbSpeakerGroupName.Text))
                {
                    warning = "To enable Volume Slider, USE SPEAKER GROUP must be filled.";
                }
            }
            else
            {
                // The max and min checks build one combined phrase: both empty gives "SLIDER MAX
                // AND MIN VALUE", only min empty gives "SLIDER MIN VALUE".
                if (string.IsNullOrEmpty(txtbVolumeMax.Text))
                {
                    warning = "SLIDER MAX";
                }
                if (string.IsNullOrEmpty(txtbVolumeMin.Text))
                {
                    if (string.IsNullOrEmpty(warning))
                        warning = "SLIDER MIN VALUE";
                    else
                        warning += " AND MIN VALUE";
                }

                if (!string.IsNullOrEmpty(warning))
                {
                    warning = "To enable Volume Slider, " + warning + " must be filled";
                }
                else if (string.IsNullOrEmpty(VolumeUpPress.Text) && string.IsNullOrEmpty(VolumeUpRelease.Text)
                    && string.IsNullOrEmpty(VolumeDownPress.Text) && string.IsNullOrEmpty(VolumeDownRelease.Text))
                {
                    warning = "To enable Volume Slider, one of following fields must be filled: "
                        + "VOLUME UP PRESS, VOLUME UP RELEASE, VOLUME DOWN PRESS, VOLUME DOWN RELEASE";
                }
            }
            return warning;
        }
        #endregion

        #region Custom Commands

        // Custom Command back event handler
        private void grdCustomCommandBack(object sender, RoutedEventArgs e)
        {
            // Returns from the custom command grid to the settings menu list.
            grdSettingsConnectionMenueList.Visibility = Visibility.Visible;
            btnConnectionSave.Visibility = Visibility.Visible;
            grdCustomCommand.Visibility = Visibility.Hidden;

            btnSettingsBack.Visibility = Visibility.Hidden;
        }
        #endregion

        #region Mute Button

        /// <summary>
        /// As with the volume slider, a warning is shown but the return to the menu list still
        /// happens.
        /// </summary>
        private void grdMuteButtonClick(object sender, RoutedEventArgs e)
        {
            string warning = checkMuteError();
            if(!string.IsNullOrEmpty(warning))
            {
                new View.Dialog.C1MessageDialog() { Message = warning, CancelButtonPresent = false, TrimText=false }.ShowDialog();
            }

            grdSettingsConnectionMenueList.Visibility = Visibility.Visible;
            btnConnectionSave.Visibility = Visibility.Visible;
            grdMuteButton.Visibility = Visibility.Hidden;

            btnSettingsBack.Visibility = Visibility.Hidden;
        }

        // Returns a warning when the mute settings are incomplete, otherwise an empty string.
        private string checkMuteError()
        {
            string warning = "";
            // With the microphone group option on, only the group name is required.
            if (rbUseMicroGroup.IsChecked.Value)
            {
                if (string.IsNullOrEmpty(txbMicroGroupName.Text))
                {
                    warning = "To enable Microphone, USE MICROPHONE GROUP must be filled.";
                }
            }
            else if (string.IsNullOrEmpty(txtbSettingsMutePress.Text) || string.IsNullOrEmpty(txtbSettingsMuteQuery.Text)
                || string.IsNullOrEmpty(txtbSettingsMuteActive.Text) || string.IsNullOrEmpty(txtbSettingsMuteInActive.Text))
            {
                warning = "To enable Microphone, all following fields must be filled: COMMAND PRESS, COMMAND QUERY, STATUS ACTIVE, STATUS INACTIVE";
            }
            return warning;
        }
        #endregion

        #region Call Forwarding

        /// <summary>
        /// Toggles the call forwarding canvas; the page sort done handlers read
        /// _isShowCallForwarding to keep some app bar buttons disabled.
        /// </summary>
        private void btnCallForwardingClick(object sender, RoutedEventArgs e)
        {
            if (!_isShowCallForwarding)
            {
                cnvCallForwarding.Visibility = Visibility.Visible;
                _isShowCallForwarding = true;
            }
            else
            {
                cnvCallForwarding.Visibility = Visibility.Hidden;
                _isShowCallForwarding = false;
            }
        }
        #endregion

        #region Back Button implementations

        // back button implementations.
        private void cvnCallForwardingBackClick(object sender, RoutedEventArgs e)
        {
            // Puts the favourites and phonebook pages back into normal mode, with Add and Edit
            // shown and Done and Cancel hidden.
            btnFavoritesAdd.Visibility = Visibility.Visible;
            btnFavoritesEdit.Visibility = Visibility.Visible;
            btnFavoritesDone.Visibility = Visibility.Hidden;
            btnFavoritesCancel.Visibility = Visibility.Hidden;

            btnPhoneDone.Visibility = Visibility.Hidden;
            btnPhoneBookCancel.Visibility = Visibility.Hidden;
            btnPhoneBookAdd.Visibility = Visibility.Visible;
            btnPhoneBookEdit.Visibility = Visibility.Visible;
            // The app bar is enabled again before the call forwarding canvas is hidden and its
            // flag cleared.
            SetAppBarButtonStatus(true);
            cnvCallForwarding.Visibility = Visibility.Hidden;
            _isShowCallForwarding = false;
        }
        #endregion

        #region Favourites

        // Edit button event on favourites.
        private void btnFavoritesEditClick(object sender, RoutedEventArgs e)
        {
            // Each favourites row is bound to a Contact, so the button's DataContext names the
            // contact to edit.
            Contact contactObj = (sender as Button).DataContext as Contact;
            if (contactObj != null)
            {
                // The dialog gets the speed-dial map so it can take existing speed-dial
                // assignments into account.
                AddEditContactEntry addedit = new AddEditContactEntry(_lstSpeedDialMap);
                addedit.Owner = this;
                addedit.LoadContactDetails(contactObj);
                bool? result = addedit.ShowDialog();
                if (result == true)
                {
                    // GetContactDetails replaces contactObj with the edited contact, and that
                    // object is what the updates below spread to every list.
                    addedit.GetContactDetails(out contactObj);
                    UpdatePhoneBookAcoordingToContactStatus(contactObj);    // update all changes to connection list
                    UpdateFavoriteListsAcoordingToContactStatus(contactObj);    // update all changes to connection list
                    UpdateCallLogsAcoordingToContactStatus(contactObj);
                    CreateExpandedContactsList(true);
                    UpdateSpeedDialMap(contactObj);
                }

                // Opacity is reset whatever the dialog result.
                cnvPhoneControls.Opacity = 1;
            }
        }

        // Remove button event on favourites.
        private void btnFavoritesRemoveClick(object sender, RoutedEventArgs e)
        {
            // The confirmation reuses ClearHistoryPopup with its two-line message.
            Contact contactObj = (sender as Button).DataContext as Contact;
            if (contactObj != null)
            {
                // Create confirmation popup and Show the confirmation popup.
                bool? result = new ClearHistoryPopup("Are you sure you want to remove", "contact " + contactObj.Name + "?") { Owner = this }.ShowDialog();

                if (result == true)
                {
                    // The contact is only unmarked as a favourite; it stays in the phonebook.
                    contactObj.IsFavorite = false;
                    UpdateFavoriteListsAcoordingToContactStatus(contactObj);    // update all changes to connection list
                    SortEntry selEntry = sortFavoritesListView.SelectedItem as SortEntry;
                    // With no sort entry selected in the favourites panel the sort is skipped.
                    if (selEntry != null)
                        UpdateFavouritesListView(selEntry.Id);
                }
            }

        }

        #endregion

        #region Phonebook contacts

        // Edit button click on phonen contacts.
        private void btnPhonebookContactEditClick(object sender, RoutedEventArgs e)
        {

            Button btn = sender as Button;
            // Phonebook rows come from the expanded contacts list, so the row's ParentId is used
            // to find the owning contact in _lstPhoneBookContacts.
            var rowContact = btn.DataContext as Contact;

            if (rowContact != null)
            {
                Contact contactObj = null;
                if (rowContact != null)
                {
                    int pos = 0;
                    // FindIndex returns -1 when no contact owns the row, and then contactObj stays
                    // null and nothing happens.
                    pos = _lstPhoneBookContacts.FindIndex(x => x.Id == rowContact.ParentId);

                    if (pos >= 0)
                        contactObj = _lstPhoneBookContacts[pos];
                }

                if (contactObj != null)
                {
                    AddEditContactEntry addedit = new AddEditContactEntry(_lstSpeedDialMap);
                    addedit.Owner = this;
                    addedit.LoadContactDetails(contactObj);
                    bool? result = addedit.ShowDialog();
                    if (result == true)
                    {
                        addedit.GetContactDetails(out contactObj);      // get added / edited contact info
                        // The speed-dial map is updated before the expanded list is rebuilt and
                        // the phonebook view refreshed.
                        UpdateSpeedDialMap(contactObj);
                        // Passing false here, while the favourites edit passes true, is the only
                        // difference between the two rebuild calls.
                        CreateExpandedContactsList(false);
                        lstviewPhoneBook.Items.Refresh();

                        SortEntry selEntry = sortPhoneBookListView.SelectedItem as SortEntry;
                        // With no phonebook sort entry selected only the sort is skipped.
                        if (selEntry != null)
                            UpdatePhoneBookListView(selEntry.Id);

                        UpdateFavoriteListsAcoordingToContactStatus(contactObj);    // update all changes to connection list
                        UpdateCallLogsAcoordingToContactStatus(contactObj);
                    }

                    // Opacity is reset whatever the dialog result.
                    cnvPhoneControls.Opacity = 1;
                }
            }
        }

        // Remove button click on phone book contact.
        private void btnPhoneBookContactDeleteClick(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                var rowContact = btn.DataContext as Contact;
                if (rowContact != null)
                {
                    Contact contactObj = null;
                    if (rowContact != null)
                    {
                        int pos = 0;
                        // Same ParentId lookup as the edit handler, so deleting any number row
                        // deletes its whole owning contact.
                        pos = _lstPhoneBookContacts.FindIndex(x => x.Id == rowContact.ParentId);

                        if (pos >= 0)
                            contactObj = _lstPhoneBookContacts[pos];
                    }

                    if (contactObj != null)
                    {
                        // The phone controls are dimmed while the confirmation dialog is open.
                        cnvPhoneControls.Opacity = 0.3;
                        // Create confirmation popup and Show the confirmation popup.
                        ClearHistoryPopup window = new ClearHistoryPopup("Are you sure you want to delete", "contact " + contactObj.Name + "?");
                        window.Owner = this;
                        bool? result = window.ShowDialog();

                        if (result == true)
                        {
                            
                            contactObj.IsFavorite = false;
                            // Clearing the favourite flag first removes the contact from the
                            // favourites lists before it leaves the phonebook.
                            UpdateFavoriteListsAcoordingToContactStatus(contactObj);

                            // after deleting from favourites remove this contact from array, but the contact may be present in call logs.
                            _lstPhoneBookContacts.Remove(contactObj);

                            // The expanded rows are rebuilt after removal so the phonebook view no
                            // longer shows the deleted contact's numbers.
                            CreateExpandedContactsList(false);
                            lstviewPhoneBook.Items.Refresh();
                            SortEntry selEntry = sortPhoneBookListView.SelectedItem as SortEntry;
                            // With no sort selection only the sort is skipped.
                            if (selEntry != null)
                                UpdatePhoneBookListView(selEntry.Id);
                        }
                        cnvPhoneControls.Opacity = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failure leaves the lists in whatever state
                // they reached.
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Leaves phonebook edit mode by hiding Done and showing Edit and Add.
        /// </summary>
        private void btnPhoneBookDone_Click(object sender, RoutedEventArgs e)
        {
            btnPhoneDone.Visibility = Visibility.Hidden;
            btnPhoneBookEdit.Visibility = Visibility.Visible;
            btnPhoneBookAdd.Visibility = Visibility.Visible;
        }

        private void btnPhoneBookCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel on the phonebook opens the call forwarding canvas.
            ShowCallForwardingCanvas();
        }

        #endregion
        #region Favourites

        /// <summary>
        /// Leaves favourites edit mode by hiding Done and showing Edit and Add.
        /// </summary>
        private void btnFavortiesDone_Click(object sender, RoutedEventArgs e)
        {
            btnFavoritesEdit.Visibility = Visibility.Visible;
            btnFavoritesAdd.Visibility = Visibility.Visible;
            btnFavoritesDone.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Cancel on favourites also opens the call forwarding canvas.
        /// </summary>
        private void btnFavoritesCancel_Click(object sender, RoutedEventArgs e)
        {
            ShowCallForwardingCanvas();
        }
        #endregion

        #region Start Up Connections Actions

        // Edit / Add Connection button click event handler at start up page
        private void btnSettingsConnectionEdit_Click2(object sender, RoutedEventArgs e)
        {
            // As on the settings page, a null data context means the add row was pressed.
            Connections connectionObj = (sender as Button).DataContext as Connections;
            if (connectionObj == null)      // Add new connection
            {
                CreateNewConnectionObject();
                connectionObj = _lstConnections[_lstConnections.Count - 1];
            }
            // Both connection lists select the item so the settings page shows the same
            // connection.
            lstviewConnections.SelectedItem = connectionObj;
            lstviewConnections2.SelectedItem = connectionObj;
            DisplaySettingsConnectionFields(connectionObj);
            DisplaySettingsPage(SettingsTabPages.enConnectionInfo, true);

            // This flag makes the edit cancel handler return to the startup canvas instead of the
            // settings page.
            _isEditAtStartUp = true;
            // The startup canvas is replaced by the idle canvas with only the settings page
            // visible.
            cnvStartUp.Visibility = Visibility.Hidden;
            cnvIdle.Visibility = Visibility.Visible;
            cnvSettings.Visibility = Visibility.Visible;
            cnvFavourites.Visibility = Visibility.Hidden;
            cnvDialer.Visibility = Visibility.Hidden;
            cnvPhoneBook.Visibility = Visibility.Hidden;
            cnvHistory.Visibility = Visibility.Hidden;
        }

        // PreviewMouseWheel event handler for startup canvas scroll view
        private void LstConnectionStartUpSV_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // The scroll bar visibility is set to Auto on each wheel turn.
            LstConnectionStartUpSV.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            ScrollViewer outer = sender as ScrollViewer;
            // Each wheel event scrolls by one line whatever its size: a positive delta scrolls up,
            // zero or negative scrolls down.
            if (e.Delta > 0)
                outer.LineUp();
            else
                outer.LineDown();
            // Marking the event handled stops the default wheel scrolling, so only the single-line
            // step applies.
            e.Handled = true;

        }


        #endregion

        #region Settings Page Actions


        // back button click event handler
        private void btnStartUpBack_Click(object sender, RoutedEventArgs e)
        {
            // Leaving the startup settings ends the change-connection mode and hides the settings
            // canvas and menu list.
            _isInChangeConnection = false;
            btnStartUpBack.Visibility = Visibility.Hidden;
            cnvSettings.Visibility = Visibility.Hidden;
            grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;      // To rollback changes.
            // With Visible=0, Hidden=1 and Collapsed=2, and cnvSettings just hidden, the AND gives
            // Hidden only when the other three canvases are all Hidden; settings is then made
            // visible again before the idle canvas is shown.
            if ((cnvPhoneBook.Visibility & cnvFavourites.Visibility & cnvHistory.Visibility & cnvSettings.Visibility) != System.Windows.Visibility.Visible)
            {
                cnvSettings.Visibility = System.Windows.Visibility.Visible;                // Just to handle this code as in other pages 
            }
            ShowIdleCanvas();

            // The connections are saved through the save button's handler, called with null
            // arguments.
            btnSettingsConnectionSave_Click(null, null);
        }
        #endregion
        /// <summary>
        /// Typed text input is marked handled, so keystrokes do not insert characters into the
        /// number box and its text changes only when code sets it.
        /// </summary>
        private void lblPhoneNumber_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            e.Handled = true;
        }

        #region Sort Tab Background Click

        private void sortConnectionsPanelRectangle_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the dimmed background behind a sort panel acts as that panel's cancel.
            sortConnectionCancel(null, null);
        }

        private void sortCallLogPanelRectClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Background click on the call log sort panel runs the call log cancel.
            callLogCancel(null, null);
        }

        private void sortPhoneBookPanelRectClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The phonebook background uses the favourites cancel, which closes both panels.
            FavortiesSortPanelCancel(null, null);
        }

        /// <summary>
        /// Background click on the favourites sort panel runs the same shared cancel.
        /// </summary>
        private void sortFavoritesPanelRectClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            FavortiesSortPanelCancel(null, null);
        }

        /// <summary>
        /// Unchecking clears the password; checking stores it only when both password boxes match.
        /// </summary>
        private void btnSettingsPassSet_Click(object sender, RoutedEventArgs e)
        {
            if (!btnSettingsPassSet.IsChecked.Value)
            {
                _Settings.SecurityPassword = string.Empty;
            }
            else
            {
                if (txtbSettingsConfirmPass.Password == txtbSettingsPass.Password)
                {
                    _Settings.SecurityPassword = txtbSettingsPass.Password;
                }
            }

            // Settings are saved on every click, including when the boxes did not match and the
            // password was left unchanged.
            SaveDialerSettingsXML(GetDefaultDirectory());
        }

        private void txtbSettingsConfirmPass_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Every key release checks for a match, so two empty boxes also match and store an
            // empty password.
            if (txtbSettingsConfirmPass.Password == txtbSettingsPass.Password)
            {
                _Settings.SecurityPassword = txtbSettingsPass.Password;
                SaveDialerSettingsXML(GetDefaultDirectory());
            }
        }

        #endregion

        #region Keypad Number Deletion



        // Number button Mouse down event handler.
        // Create a timeout timer.
        // If the user did not release the mouse down within 2 seconds, take action.
        private void btnNumber_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Timer_Tick is detached before it is added, so however many short presses came
            // before, it stays attached once.
            timer.Interval = TimeSpan.FromSeconds(2);//number of seconds
            // Removing and re-adding the handler keeps exactly one Tick subscription.
            timer.Tick -= Timer_Tick;
            timer.Tick += Timer_Tick;
            // The pressed button's name is stored in Tag, and the tick reads its last character as
            // the digit.
            timer.Tag = (sender as Button).Name;
            // Setting IsEnabled and calling Start both run the timer; a new press restarts the
            // two-second wait.
            timer.IsEnabled = true;
            timer.Start();
        }

        // Timer tick event. Timer is started when the Mouse down event is fired from number buttons.
        // Timer is stopped when mouse up event is fired from number buttons.
        // Timer will not be expired when the buttons are pressed within the 2 seconds.
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped and detached on the first tick, so a hold fires once.
            timer.Stop();
            timer.Tick -= Timer_Tick;
            // Only the last character of the button name is parsed, so a name ending in "7" gives
            // 7; int.Parse throws if that character is not a digit.
            int number = int.Parse((timer.Tag as string).Last<char>().ToString());
            List<Contact> lstContacts = _lstPhoneBookContacts;
            foreach (Contact contactObj in lstContacts)
            {
                List<PhoneEntry> lstPhones = contactObj.LstPhoneEntries;
                foreach (PhoneEntry entry in lstPhones)
                {
                    // A call is made only when exactly one character has been entered and a phone
                    // entry's positive SpdDial equals the held digit; a speed dial of 0 never
                    // matches.
                    if (entry.SpdDial > 0 && entry.SpdDial == number && lblPhoneNumber.Text.ToString().Length == 1)
                    {
                        SetPhoneNumber(entry.PhoneNumber);
                        // Every matching entry in every contact is dialled in turn, with -1 as the
                        // third argument.
                        Call(entry.PhoneNumber, contactObj.Id,-1);
                    }
                }
            }
        }

        // Number button Mouse up event handler.
        private void btnNumber_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Releasing within two seconds stops the timer before it ticks, so a short press never
            // triggers speed dial.
            timer.Stop();
        }
        #endregion

        private void lblPhoneNumber_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // After any text change the caret is moved to the end, so newly set digits appear
            // after existing ones.
            if (lblPhoneNumber.Text != null && lblPhoneNumber.Text.Length > 0)
            {
                lblPhoneNumber.SelectionStart = lblPhoneNumber.Text.Length;
                lblPhoneNumber.SelectionLength = 0;
            }

            // Focus is taken only when _needToFocus is set.
            if (_needToFocus)
            {
                lblPhoneNumber.Focus();
            }
        }

    }
}
