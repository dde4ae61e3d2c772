/*
 * Handles the main window's settings screens: leaving settings, sliding the settings menu in and
 * out, and editing, saving, importing and exporting the list of connections.
 * DisplaySettingsConnectionFields copies a chosen connection into the editor controls. It also
 * builds two working lists: _lstTempVolumeControlCommands with two entries and
 * _lstTempCustomCommands with five. Change handlers write edits into those working lists.
 * SaveSettingsConnectionFields then copies the controls and the working lists back into the
 * selected Connections object and writes the whole _lstConnections to XML, so the display step
 * must run before any handler or save touches the working lists. Turning AutoConnect on for one
 * connection turns it off for every other connection in _lstConnections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using System.Windows.Input;
using System.Diagnostics;
using log4net;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        // ####################################################################
        // Settings
        private void btnSettingsBack_Click(object sender, RoutedEventArgs e)
        {
            // Outside start-up and the not-initialized state, the back button only navigates:
            // nothing is saved and the password fields are ignored. Three cases are tried in
            // order. Leaving the connection editor returns to the connection page. Otherwise,
            // unless _isEditAtStartUp is set, the main settings menu is shown with only the save
            // button visible. In the remaining case the settings canvas is simply kept visible.
            if (AppDialerState.enStartUp != _BoxManager.EnAppState && AppDialerState.enNotInitialized != _BoxManager.EnAppState)
            {
                if (_isInEditConnection)
                {
                    _isInEditConnection = false;
                    DisplaySettingsPage(SettingsTabPages.enConnection, true);
                    btnConnectionSave.Visibility = System.Windows.Visibility.Visible;

                }
                else if(!_isEditAtStartUp)
                {
                    DisplaySettingsPage(SettingsTabPages.enMainSettingsMenu, true);
                    btnConnectionSave.Visibility = System.Windows.Visibility.Visible;
                    btnConnectionEdit.Visibility = System.Windows.Visibility.Collapsed;
                    btnConnectionDone.Visibility = System.Windows.Visibility.Collapsed; 
                }
                else
                {
                    // No page change happens in this case; the canvas is only made visible, and
                    // the early return below still skips every save.
                    cnvSettings.Visibility = System.Windows.Visibility.Visible;
                }

                return;
            }

            _bSettingsClicked = false;

            // Refreshing re-reads each item, so edits made through lstviewConnections2 show in
            // lstviewConnections. The selection is then copied across so both views point at the
            // same connection.
            lstviewConnections.Items.Refresh();

            lstviewConnections.SelectedIndex = lstviewConnections2.SelectedIndex;

            if (_isInEditConnection)
            {
                _isInEditConnection = false;
                DisplaySettingsPage(SettingsTabPages.enConnection, true);
                btnConnectionSave.Visibility = System.Windows.Visibility.Visible;
                // The done handler is called directly with a null sender and null arguments, so it
                // must not depend on either.
                btnEditConnectionDone_Click(null, null);                
            }
            else if (btnSettingsPassSet.IsChecked.Value)
            {
                // Both fields must be filled. An empty entry in either shows a warning and leaves
                // settings open with nothing saved.
                if (string.IsNullOrEmpty(txtbSettingsPass.Password) || string.IsNullOrEmpty(txtbSettingsConfirmPass.Password))
                {
                    System.Windows.MessageBox.Show(Properties.Resources.sResEnterPassToBothFields, Properties.Resources.sAppCaption,
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                
                // string.Compare with ignoreCase false is a case-sensitive, culture-aware
                // comparison, so "abc" and "ABC" give a nonzero result and fall through to the
                // mismatch warning. Only a match stores the password, writes the settings XML to
                // the default directory and returns to the main menu.
                if (string.Compare(txtbSettingsPass.Password, txtbSettingsConfirmPass.Password, false) == 0)
                {
                    _Settings.SecurityPassword = txtbSettingsPass.Password;
                    SaveDialerSettingsXML(GetDefaultDirectory());

                    DisplaySettingsPage(SettingsTabPages.enMainSettingsMenu, true);
                    btnConnectionSave.Visibility = System.Windows.Visibility.Visible;
                    btnConnectionEdit.Visibility = System.Windows.Visibility.Collapsed;
                    btnConnectionDone.Visibility = System.Windows.Visibility.Collapsed; 
                }
                else
                {
                    // On a mismatch nothing is saved and the page stays open, so the user can
                    // correct either field.
                    System.Windows.MessageBox.Show(Properties.Resources.sResPassConfirmationFailed, Properties.Resources.sAppCaption,
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                }

            }            
            else
            {
                // With the password toggle off, the stored password is cleared to an empty string
                // before saving, so switching the option off removes any earlier password.
                _Settings.SecurityPassword = string.Empty;
                SaveDialerSettingsXML(GetDefaultDirectory());

                DisplaySettingsPage(SettingsTabPages.enMainSettingsMenu, true);
                btnConnectionSave.Visibility = System.Windows.Visibility.Visible;
                btnConnectionEdit.Visibility = System.Windows.Visibility.Collapsed;
                btnConnectionDone.Visibility = System.Windows.Visibility.Collapsed; 
            }
        }
        

        private void AnimateHideSettingsMenue()
        {
            // The menu shrinks from its current width to 1 over 300 ms. No From value is set, so a
            // call made midway through the show animation starts from wherever the width is.
            // RepeatBehavior(1) runs it once, and the completion handler replaces the held
            // animated value with a plain local width.
            DoubleAnimation _animationHide = new DoubleAnimation();
            _animationHide.To = 1;
            _animationHide.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            _animationHide.RepeatBehavior = new RepeatBehavior(1);
            _animationHide.AutoReverse = false;
            _animationHide.Completed += new EventHandler(animationHideSettingsMenue_Completed);
            grdSettingsMenueList.BeginAnimation(WidthProperty, _animationHide);
        }

        /// <summary>
        /// This slides the menu back out to 480 wide. The settings sub-grids it covers are hidden
        /// once the animation finishes.
        /// </summary>
        private void AnimateShowSettingsMenue()
        {
            //Clear the select profile first
            lstviewSettings.SelectedIndex = -1;

            // Grows the menu from its current width to 480 with the same 300 ms timing as the hide
            // animation. Since neither sets a From value, either can take over from the other
            // midway.
            DoubleAnimation _animationShow = new DoubleAnimation();
            _animationShow.To = 480;
            _animationShow.Duration = new Duration(TimeSpan.FromMilliseconds(300));
            _animationShow.RepeatBehavior = new RepeatBehavior(1);
            _animationShow.AutoReverse = false;
            _animationShow.Completed += new EventHandler(animationShowSettingsMenue_Completed);
            grdSettingsMenueList.BeginAnimation(WidthProperty, _animationShow);
        }

        private void animationHideSettingsMenue_Completed(object sender, EventArgs e)
        {
            // The animation must be removed before Width is set. A finished animation keeps
            // holding its end value by default and would override any local value set while it
            // stays attached.
            grdSettingsMenueList.BeginAnimation(WidthProperty, null);
            grdSettingsMenueList.Width = 1;
        }

        private void animationShowSettingsMenue_Completed(object sender, EventArgs e)
        {
            // Same clearing step as the hide handler, fixing the width at 480. The sub-pages and
            // the sort button are hidden only after the slide ends, so they stay visible under the
            // menu while it grows.
            grdSettingsMenueList.BeginAnimation(WidthProperty, null);
            grdSettingsMenueList.Width = 480;
            grdSettingsConnections.Visibility = System.Windows.Visibility.Hidden;
            grdSettingsPreferences.Visibility = System.Windows.Visibility.Hidden;
            grdSettingsPhoneBook.Visibility = System.Windows.Visibility.Hidden;
            grdSettingsSecurity.Visibility = System.Windows.Visibility.Hidden;
            grdSettingsLanguage.Visibility = System.Windows.Visibility.Hidden;

            grdConnectionVolume.Visibility = System.Windows.Visibility.Hidden;
            grdCustomCommand.Visibility = System.Windows.Visibility.Hidden;

            grdConnectionsItems.Visibility = System.Windows.Visibility.Hidden;
            grdSettingsConnectionMenueList.Visibility = System.Windows.Visibility.Hidden;

            grdSettingAbout.Visibility = System.Windows.Visibility.Hidden;
            grdMuteButton.Visibility = System.Windows.Visibility.Hidden;

            grdSettingSoftwareUpdate.Visibility = System.Windows.Visibility.Hidden;
            btnSortByForConnection.Visibility = System.Windows.Visibility.Hidden;
        }

        private void TxtbSettingsVolumeNotification_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                // The selected connection's own volume list is checked only to see that something
                // was loaded. The write goes to the working list, which reaches the connection
                // only when SaveSettingsConnectionFields runs.
                Connections connSelected = lstviewConnections2.SelectedItem as Connections;
                if (connSelected != null)
                {
                    if (connSelected.LstVolumeControlCommands.Count > 0)
                    {
                        // There is a single notification text box, so its text goes to both the up
                        // entry at index 0 and the down entry at index 1. If the working list
                        // holds fewer than two entries, the exception is logged and the edit is
                        // dropped.
                        _lstTempVolumeControlCommands[0].VolumeSliderChangedNotification = txtbSettingsVolumeNotification.Text;
                        _lstTempVolumeControlCommands[1].VolumeSliderChangedNotification = txtbSettingsVolumeNotification.Text;
                    }
                }
            }
            catch (Exception eError)
            {
                _logger.LogException(eError);
            }
        }

        private void HandleCustomCommandReleaseChangedEvent(int id)
        {
            try
            {
                // id is the custom command slot, 0 to 4. The write happens only when the selected
                // connection has more than id commands, so slots the connection lacks are not
                // updated even though the working list holds five entries. For example, with three
                // commands, edits in slot 3 are skipped.
                Connections connSelected = lstviewConnections2.SelectedItem as Connections;
                if (connSelected != null)
                {
                    if (connSelected.LstCustomCommands.Count > id)
                    {
                        _lstTempCustomCommands[id].CustomReleaseCommand = listCustomRelease[id].Text;
                    }
                }
            }
            catch (Exception eError)
            {
                _logger.LogException(eError);
            }
        }


        /// <summary>
        /// Same guard as the release handler, copying the label text for slot id into the working
        /// list. Nothing reaches the connection until it is saved.
        /// </summary>
        private void HandleCustomCommandLableChangedEvent(int id)
        {
            try
            {
                Connections connSelected = lstviewConnections2.SelectedItem as Connections;
                if (connSelected != null)
                {
                    if (connSelected.LstCustomCommands.Count > id)
                    {
                        _lstTempCustomCommands[id].CustomLabel = listCustomLabel[id].Text;
                    }
                }
            }
            catch (Exception eError)
            {
                _logger.LogException(eError);
            }
        }

        /// <summary>
        /// Press-command counterpart of the release and label handlers, with the same slot-count
        /// guard.
        /// </summary>
        private void HandleCustomCommandPressChangedEvent(int id)
        {
            try
            {
                Connections connSelected = lstviewConnections2.SelectedItem as Connections;
                if (connSelected != null)
                {
                    if (connSelected.LstCustomCommands.Count > id)
                    {
                        _lstTempCustomCommands[id].CustomPressCommand = listCustomPress[id].Text;
                    }
                }
            }
            catch (Exception eError)
            {
                _logger.LogException(eError);
            }
        }

        /// <summary>
        /// Lets the second connection list view reuse the double-click handling of the first.
        /// </summary>
        protected void HandleConnectionsItemDoubleClick2(object sender, MouseButtonEventArgs e)
        {
            HandleConnectionsItemDoubleClick(sender, e);
        }

        /// <summary>
        /// sender must be a ListViewItem, because the cast result is used without a null check. If
        /// its content is not a Connections, a null item reaches DisplaySettingsConnectionFields,
        /// which logs the resulting exception.
        /// </summary>
        protected void HandleConnectionsItemLeftButtonClick2(object sender, MouseButtonEventArgs e)
        {
            ListViewItem lviItem = sender as ListViewItem;
            Connections connItem = lviItem.Content as Connections;

            DisplaySettingsConnectionFields(connItem);
        }
       
        /// <summary>
        /// Copies one connection into the editor controls and rebuilds the two working lists that
        /// the change handlers edit and SaveSettingsConnectionFields reads. The steps run in order
        /// inside one try block. An exception partway, for instance from a connection with fewer
        /// than two volume entries, is logged, and every later step is left undone.
        /// </summary>
        private void DisplaySettingsConnectionFields(Connections item)
        {
            try
            {
                // Each toggle is checked when the enum's underlying value is 1.
                // SaveSettingsConnectionFields reads a checked connection toggle back as enSerial
                // and a checked phone toggle as enTelco.
                tgbtnSettingConnectionType.IsChecked = (1 == Convert.ToInt32(item.ConnectionMethod));
                tgbtnSettingsPhoneType.IsChecked = (1 == Convert.ToInt32(item.PhoneType));
                txtbSettingsConnectionName.Text = item.ConnectionName;
                if (DialerConnectionMethod.enTelnetIP == item.ConnectionMethod)
                {
                    txtbSettingsIp.Text = item.ConnectionIP;
                }
                else
                {
                    // For serial connections ConnectionIP holds the port name. If the port lookup
                    // cannot find the name (-1), the first port is selected instead. Opening and
                    // then saving a connection stored as COM7 when no COM7 is listed therefore
                    // stores the first listed port's name.
                    txtbSettingsIp.Text = "";
                    // set selected index of serial port device
                    int iSerialDeviceIndex = _BoxManager.GetSerialPortIndexByName(item.ConnectionIP);
                    if (-1 != iSerialDeviceIndex)
                    {
                        ddlSerialPorts.SelectedIndex = iSerialDeviceIndex;
                    }
                    else
                    {
                        ddlSerialPorts.SelectedIndex = 0;
                    }
                }
                txtbSettingsEPNlabel.Text = item.Telco_VoIP_EPN_Label;
                txtbSettingsConnectionUserName.Text = item.DeviceUserName;
                txtbSettingsConnectionPassword.Password = item.DevicePassword;
                // _bDoUpdateChecked is cleared around this programmatic change, so the Checked and
                // Unchecked handlers skip UpdateAutoConnectOption while the editor is being
                // filled.
                _bDoUpdateChecked = false;
                chbSettingsAutoConnectOnStartUp.IsChecked = item.AutoConnect;
                _bDoUpdateChecked = true;

                // Mute button Configuration
                // Mute button
                txtbSettingsMutePress.Text = item.MutePressCommand;
                txtbSettingsMuteActive.Text = item.MuteActiveNotification;
                txtbSettingsMuteInActive.Text = item.MuteInActiveNotification;
                txtbSettingsMuteQuery.Text = item.MuteQueryCommand;

                //set the current setting to temporary list
                _lstTempVolumeControlCommands.Clear();
                // New objects, not references, go into the working list, so typing in the editor
                // changes nothing on the connection until a save copies the values back. Indices 0
                // and 1 are read without a count check, so the connection must hold both an up and
                // a down entry.
                VolumeControlCommand volumeUpCommand = new VolumeControlCommand()
                {
                    CmdType = VolumeCommandType.enUp,
                    VolumeCommandPress = item.LstVolumeControlCommands[0].VolumeCommandPress,
                    VolumeCommandRelease = item.LstVolumeControlCommands[0].VolumeCommandRelease,
                    VolumeSliderChangedNotification = item.LstVolumeControlCommands[0].VolumeSliderChangedNotification
                };

                _lstTempVolumeControlCommands.Add(volumeUpCommand);

                VolumeControlCommand volumeDownCommand = new VolumeControlCommand()
                {
                    CmdType = VolumeCommandType.enDown,
                    VolumeCommandPress = item.LstVolumeControlCommands[1].VolumeCommandPress,
                    VolumeCommandRelease = item.LstVolumeControlCommands[1].VolumeCommandRelease,
                    VolumeSliderChangedNotification = item.LstVolumeControlCommands[1].VolumeSliderChangedNotification
                };

                _lstTempVolumeControlCommands.Add(volumeDownCommand);

                _lstTempCustomCommands.Clear();
                // Once this point is reached, the working list gets exactly five entries with Ids
                // 0 to 4. Slots beyond the connection's own count are filled as disabled with
                // empty strings. For example, a connection with two custom commands yields copies
                // at 0 and 1 and blank slots at 2, 3 and 4.
                int customCommandCount = item.LstCustomCommands.Count();
                CustomCommand customCommandOne = new CustomCommand()
                {
                    Id = 0,
                    IsEnabled = customCommandCount > 0 ? item.LstCustomCommands[0].IsEnabled : false,
                    CustomLabel = customCommandCount > 0 ? item.LstCustomCommands[0].CustomLabel : "",
                    CustomPressCommand = customCommandCount > 0 ? item.LstCustomCommands[0].CustomPressCommand : "",
                    CustomReleaseCommand = customCommandCount > 0 ? item.LstCustomCommands[0].CustomReleaseCommand : ""
                };
                _lstTempCustomCommands.Add(customCommandOne);

                CustomCommand customCommandTwo = new CustomCommand()
                {
                    Id = 1,
                    IsEnabled = customCommandCount > 1 ? item.LstCustomCommands[1].IsEnabled : false,
                    CustomLabel = customCommandCount > 1 ? item.LstCustomCommands[1].CustomLabel : "",
                    CustomPressCommand = customCommandCount > 1 ? item.LstCustomCommands[1].CustomPressCommand : "",
                    CustomReleaseCommand = customCommandCount > 1 ? item.LstCustomCommands[1].CustomReleaseCommand : ""
                };

                _lstTempCustomCommands.Add(customCommandTwo);

                CustomCommand customCommandThree = new CustomCommand()
                {
                    Id = 2,
                    IsEnabled = customCommandCount > 2 ? item.LstCustomCommands[2].IsEnabled : false,
                    CustomLabel = customCommandCount > 2 ? item.LstCustomCommands[2].CustomLabel : "",
                    CustomPressCommand = customCommandCount > 2 ? item.LstCustomCommands[2].CustomPressCommand : "",
                    CustomReleaseCommand = customCommandCount > 2 ? item.LstCustomCommands[2].CustomReleaseCommand : ""
                };
                _lstTempCustomCommands.Add(customCommandThree);

                CustomCommand customCommandFour = new CustomCommand()
                {
                    Id = 3,
                    IsEnabled = customCommandCount > 3 ? item.LstCustomCommands[3].IsEnabled : false,
                    CustomLabel = customCommandCount > 3 ? item.LstCustomCommands[3].CustomLabel : "",
                    CustomPressCommand = customCommandCount > 3 ? item.LstCustomCommands[3].CustomPressCommand : "",
                    CustomReleaseCommand = customCommandCount > 3 ? item.LstCustomCommands[3].CustomReleaseCommand : ""
                };
                _lstTempCustomCommands.Add(customCommandFour);

                CustomCommand customCommandFifth = new CustomCommand()
                {
                    Id = 4,
                    IsEnabled = customCommandCount > 4 ? item.LstCustomCommands[4].IsEnabled : false,
                    CustomLabel = customCommandCount > 4 ? item.LstCustomCommands[4].CustomLabel : "",
                    CustomPressCommand = customCommandCount > 4 ? item.LstCustomCommands[4].CustomPressCommand : "",
                    CustomReleaseCommand = customCommandCount > 4 ? item.LstCustomCommands[4].CustomReleaseCommand : ""
                };
                _lstTempCustomCommands.Add(customCommandFifth);

                // Volume Setting               
                if (item.LstVolumeControlCommands.Count > 0)
                {
                    // Only the connection's list is guarded, and index 1 is read as soon as index
                    // 0 exists. The single notification box shows the up entry's text, which
                    // matches how its change handler writes one text to both entries.
                    VolumeUpPress.Text = item.LstVolumeControlCommands[0].VolumeCommandPress;
                    VolumeUpRelease.Text = item.LstVolumeControlCommands[0].VolumeCommandRelease;
                    VolumeDownPress.Text = item.LstVolumeControlCommands[1].VolumeCommandPress;
                    VolumeDownRelease.Text = item.LstVolumeControlCommands[1].VolumeCommandRelease;

                    //there is only one volume notification filed so use the first entry here
                    txtbSettingsVolumeNotification.Text = item.LstVolumeControlCommands[0].VolumeSliderChangedNotification;
                }

                // Each group option and its custom alternative are set as opposites, so exactly
                // one radio in each pair ends up checked.
                rbUseSpeakerGroup.IsChecked = item.UseSpeakerGroup;
                rbUseMicroGroup.IsChecked = item.UseMicroGroup;
                rbCustomValueControlCommands.IsChecked = !item.UseSpeakerGroup;
                rbCustomValueControlCommandsMuteCmd.IsChecked = !item.UseMicroGroup;
                txtbSettingsVolumeQuerry.Text = item.VolumeSliderQueryCurrent;
                txtbVolumeMin.Text = item.VolumeSliderQueryMin;
                txtbVolumeMax.Text = item.VolumeSliderQueryMax;
                txtbSettingsLabel.Text = item.Telco_VoIP_Label;
                txbMicroGroupName.Text = item.MicroGroupName;
                txbSpeakerGroupName.Text = item.SpearkerGroupName;
                // Whichever radio is set here is what SaveSettingsConnectionFields later reads
                // back through rbEPN.
                if (item.IsEPN)
                {
                    rbEPN.IsChecked = true;
                }
                else
                {
                    rbLabel.IsChecked = true;
                }

                // Once the connection has any custom command, all five indices are read, so this
                // block expects five entries. With fewer, the first missing index throws and the
                // catch logs it.
                if (item.LstCustomCommands.Count > 0)
                {
                    tgbtnSettingCustom1.IsChecked = item.LstCustomCommands[0].IsEnabled;
                    tgbtnSettingCustom2.IsChecked = item.LstCustomCommands[1].IsEnabled;
                    tgbtnSettingCustom3.IsChecked = item.LstCustomCommands[2].IsEnabled;
                    tgbtnSettingCustom4.IsChecked = item.LstCustomCommands[3].IsEnabled;
                    tgbtnSettingCustom5.IsChecked = item.LstCustomCommands[4].IsEnabled;

                    txtbSettingsCustom1Label.Text = item.LstCustomCommands[0].CustomLabel;
                    txtbSettingsCustom2Label.Text = item.LstCustomCommands[1].CustomLabel;
                    txtbSettingsCustom3Label.Text = item.LstCustomCommands[2].CustomLabel;
                    txtbSettingsCustom4Label.Text = item.LstCustomCommands[3].CustomLabel;
                    txtbSettingsCustom5Label.Text = item.LstCustomCommands[4].CustomLabel;

                    txtbSettingsCustom1Press.Text = item.LstCustomCommands[0].CustomPressCommand;
                    txtbSettingsCustom2Press.Text = item.LstCustomCommands[1].CustomPressCommand;
                    txtbSettingsCustom3Press.Text = item.LstCustomCommands[2].CustomPressCommand;
                    txtbSettingsCustom4Press.Text = item.LstCustomCommands[3].CustomPressCommand;
                    txtbSettingsCustom5Press.Text = item.LstCustomCommands[4].CustomPressCommand;

                    txtbSettingsCustom1Release.Text = item.LstCustomCommands[0].CustomReleaseCommand;
                    txtbSettingsCustom2Release.Text = item.LstCustomCommands[1].CustomReleaseCommand;
                    txtbSettingsCustom3Release.Text = item.LstCustomCommands[2].CustomReleaseCommand;
                    txtbSettingsCustom4Release.Text = item.LstCustomCommands[3].CustomReleaseCommand;
                    txtbSettingsCustom5Release.Text = item.LstCustomCommands[4].CustomReleaseCommand;
                }
            }
            catch (Exception eExc)
            {
                _logger.LogException(eExc);
            }
        }

        /// <summary>
        /// Writes the editor back into the connection selected in lstViewSource, then saves the
        /// whole connection list. Plain fields come straight from the controls. Volume press,
        /// release and notification values and the custom commands come only from the working
        /// lists, so DisplaySettingsConnectionFields must have built them for this same connection
        /// first.
        /// </summary>
        private void SaveSettingsConnectionFields(System.Windows.Controls.ListView lstViewSource)
        {
            try
            {
                Connections connSelected = lstViewSource.SelectedItem as Connections;
                if (connSelected != null)
                {
                    // This reverses the display mapping. A checked type toggle means serial and
                    // unchecked means telnet over IP; a checked phone toggle means telco and
                    // unchecked means VoIP.
                    connSelected.ConnectionMethod = tgbtnSettingConnectionType.IsChecked.Value ? DialerConnectionMethod.enSerial : DialerConnectionMethod.enTelnetIP;

                    connSelected.PhoneType = tgbtnSettingsPhoneType.IsChecked.Value ? DialerPhoneType.enTelco : DialerPhoneType.enVoIP;
                    connSelected.ConnectionName = txtbSettingsConnectionName.Text;
                    if (DialerConnectionMethod.enTelnetIP == connSelected.ConnectionMethod)
                    {
                        connSelected.ConnectionIP = txtbSettingsIp.Text;
                    }
                    else
                    {
                        // Serial connections store the combo box text, the chosen port name, in
                        // ConnectionIP.
                        connSelected.ConnectionIP = ddlSerialPorts.Text;
                    }

                    //EPN label
                    connSelected.Telco_VoIP_EPN_Label = txtbSettingsEPNlabel.Text;

                    //Telco_VoIP_Label
                    connSelected.Telco_VoIP_Label = txtbSettingsLabel.Text;

                    if (rbEPN.IsChecked.Value)
                    {
                        connSelected.IsEPN = true;
                    }
                    else
                    {
                        connSelected.IsEPN = false;
                    }

                    //volume control query boxes (CP20)
                    connSelected.VolumeSliderQueryCurrent = txtbSettingsVolumeQuerry.Text;
                    connSelected.VolumeSliderQueryMin = txtbVolumeMin.Text;
                    connSelected.VolumeSliderQueryMax = txtbVolumeMax.Text;

                    connSelected.DeviceUserName = txtbSettingsConnectionUserName.Text;
                    connSelected.DevicePassword = txtbSettingsConnectionPassword.Password;
                    connSelected.AutoConnect = chbSettingsAutoConnectOnStartUp.IsChecked.Value;
                    // Turning AutoConnect on clears it on every other connection in
                    // _lstConnections, matched by Id, so no other entry keeps it set. Turning it
                    // off leaves the others untouched.
                    if (connSelected.AutoConnect)
                    {
                        foreach (Connections conn in _lstConnections)
                        {
                            if (conn.Id != connSelected.Id)
                            {
                                conn.AutoConnect = false;
                            }
                        }
                    }

                    // Mute options
                    connSelected.UseMicroGroup = rbUseMicroGroup.IsChecked.Value;
                    connSelected.MicroGroupName = txbMicroGroupName.Text;
                    connSelected.MutePressCommand = txtbSettingsMutePress.Text;
                    connSelected.MuteActiveNotification = txtbSettingsMuteActive.Text;
                    connSelected.MuteInActiveNotification = txtbSettingsMuteInActive.Text;
                    connSelected.MuteQueryCommand = txtbSettingsMuteQuery.Text;

                    // Speaker options
                    connSelected.UseSpeakerGroup = rbUseSpeakerGroup.IsChecked.Value;
                    connSelected.SpearkerGroupName = txbSpeakerGroupName.Text;

                    // The connection's volume list must hold at least two entries. The values come
                    // from the working list, not from the volume text boxes.
                    connSelected.LstVolumeControlCommands[0].VolumeCommandPress = _lstTempVolumeControlCommands[0].VolumeCommandPress;
                    connSelected.LstVolumeControlCommands[0].VolumeCommandRelease = _lstTempVolumeControlCommands[0].VolumeCommandRelease;
                    connSelected.LstVolumeControlCommands[0].VolumeSliderChangedNotification = _lstTempVolumeControlCommands[0].VolumeSliderChangedNotification;
                    connSelected.LstVolumeControlCommands[1].VolumeCommandPress = _lstTempVolumeControlCommands[1].VolumeCommandPress;
                    connSelected.LstVolumeControlCommands[1].VolumeCommandRelease = _lstTempVolumeControlCommands[1].VolumeCommandRelease;
                    connSelected.LstVolumeControlCommands[1].VolumeSliderChangedNotification = _lstTempVolumeControlCommands[1].VolumeSliderChangedNotification;

                    /*Custom*/
                    for (int i = 0; i < connSelected.LstCustomCommands.Count; i++)
                    {
                        // The loop runs over the connection's own custom commands, while the
                        // working list holds five, so a connection with up to five commands is
                        // fully updated. With more than five, indexing past the working list
                        // throws, and the catch logs it before the list is saved.
                        connSelected.LstCustomCommands[i].IsEnabled = _lstTempCustomCommands[i].IsEnabled;
                        connSelected.LstCustomCommands[i].CustomLabel = _lstTempCustomCommands[i].CustomLabel;
                        connSelected.LstCustomCommands[i].CustomPressCommand = _lstTempCustomCommands[i].CustomPressCommand;
                        connSelected.LstCustomCommands[i].CustomReleaseCommand = _lstTempCustomCommands[i].CustomReleaseCommand;
                    }
                }

                // This runs outside the selection check, so SaveConnectionsXML is called even when
                // no connection was selected.
                SaveConnectionsXML(GetDefaultDirectory());
            }
            catch (Exception eExc)
            {
                _logger.LogException(eExc);
            }
        }

        /// <summary>
        /// The editor's own checkbox is excluded by name, so setting or clicking it never updates
        /// the connection here; its value is applied on save. Any other toggle button raising this
        /// event applies the change at once to the connection selected in lstviewConnections,
        /// unless _bDoUpdateChecked is cleared.
        /// </summary>
        private void chbSettingsAutoConnectOnStartUp_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton btnDoAutoConnect = sender as ToggleButton;

            //no need to update to self if the changing happens on the AutoConnect option of double clicking.
            if (_bDoUpdateChecked && 
                btnDoAutoConnect.Name != "chbSettingsAutoConnectOnStartUp")
            {
                UpdateAutoConnectOption(lstviewConnections, btnDoAutoConnect.IsChecked.Value);
            }
        }

        /// <summary>
        /// Mirror of the Checked handler. Unchecking passes false to UpdateAutoConnectOption, which
        /// then leaves the other connections unchanged.
        /// </summary>
        private void chbSettingsAutoConnectOnStartUp_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton btnDoAutoConnect = sender as ToggleButton;

            //no need to update to self if the changing happens on the AutoConnect option of double clicking.
            if (_bDoUpdateChecked &&
                btnDoAutoConnect.Name != "chbSettingsAutoConnectOnStartUp")
            {
                UpdateAutoConnectOption(lstviewConnections, btnDoAutoConnect.IsChecked.Value); 
            }
        }

        /// <summary>
        /// Sets AutoConnect on the selected connection and, when it is set, clears it on all
        /// others. Example: with connections whose Ids are 1, 2 and 3, where 2 has AutoConnect,
        /// checking it for 3 leaves only 3 set. Both list views are refreshed so each shows the new
        /// values. Nothing is saved to disk here.
        /// </summary>
        private void UpdateAutoConnectOption(System.Windows.Controls.ListView lstViewSource, bool bChecked)
        {
            try
            {
                Connections connSelected = lstViewSource.SelectedItem as Connections;
                if (connSelected != null)
                {
                    connSelected.AutoConnect = bChecked;
                    if (connSelected.AutoConnect)
                    {
                        foreach (Connections conn in _lstConnections)
                        {
                            if (conn.Id != connSelected.Id)
                            {
                                conn.AutoConnect = false;
                            }
                        }
                    }

                    lstviewConnections.Items.Refresh();
                    lstviewConnections2.Items.Refresh();
                }
            }
            catch (Exception eExc)
            {
                _logger.LogException(eExc);
            }
        }

        /// <summary>
        /// Blanks most editor fields and clears the selection in lstviewConnections2. Some state is
        /// not reset here and keeps its earlier values: the serial port choice, the radio buttons,
        /// the volume query, label and group name boxes, the custom toggles, and the working lists.
        /// </summary>
        private void CleanSettingsConnectionTab()
        {
            try
            {
                lstviewConnections2.SelectedIndex = -1;
                txtbSettingsConnectionName.Text = "";
                txtbSettingsIp.Text = "";
                txtbSettingsEPNlabel.Text = "";
                txtbSettingsConnectionUserName.Text = "";
                txtbSettingsConnectionPassword.Password = "";
                // Unchecking here raises Unchecked from the editor checkbox itself, and its
                // handler skips that sender by name.
                chbSettingsAutoConnectOnStartUp.IsChecked = false;

                txtbSettingsMutePress.Text = "";
                txtbSettingsMuteActive.Text = "";
                txtbSettingsMuteInActive.Text = "";
                txtbSettingsMuteQuery.Text = "";


                tgbtnSettingConnectionType.IsChecked = false;
                tgbtnSettingsPhoneType.IsChecked = false;

                VolumeUpPress.Text = "";
                VolumeUpRelease.Text = "";
                VolumeDownPress.Text = "";
                VolumeDownRelease.Text = "";
                txtbSettingsVolumeNotification.Text = "";

                txtbSettingsCustom1Label.Text = "";
                txtbSettingsCustom2Label.Text = "";
                txtbSettingsCustom3Label.Text = "";
                txtbSettingsCustom4Label.Text = "";
                txtbSettingsCustom5Label.Text = "";
                txtbSettingsCustom1Press.Text = "";
                txtbSettingsCustom2Press.Text = "";
                txtbSettingsCustom3Press.Text = "";
                txtbSettingsCustom4Press.Text = "";
                txtbSettingsCustom5Press.Text = "";
                txtbSettingsCustom1Release.Text = "";
                txtbSettingsCustom2Release.Text = "";
                txtbSettingsCustom3Release.Text = "";
                txtbSettingsCustom4Release.Text = "";
                txtbSettingsCustom5Release.Text = "";
            }
            catch (Exception eExc)
            {
                _logger.LogException(eExc);
            }
        }

        /// <summary>
        /// iId is used as an index into _lstConnections, not matched against Connections.Id; that
        /// connection itself is selected, whatever the list view's sort. -1 clears the editor, and
        /// an index at or past the end does nothing.
        /// </summary>
        private void SetSelectedConnectionItemById(int iId)
        {
            if (iId == -1)
            {
                CleanSettingsConnectionTab();
                return;
            }

            // Values below -1 also pass this test and make the indexer throw, so callers must pass
            // -1 or a valid index.
            if (_lstConnections.Count > iId)
            {
                lstviewConnections2.SelectedItem = _lstConnections[iId];
                DisplaySettingsConnectionFields(_lstConnections[iId]);
            }
        }

        // Connection Import/Export
        private void btnSettingsConnectionImport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Filter = "CSV files (*.txt;*.csv)|*.txt;*.csv";

            // Process open file dialog box results 
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // The importer receives the Id of the last entry in list order, or 0 for an
                    // empty list, as a base. It is the last entry, not the largest Id, so with Ids
                    // 3, 7 and 5 the base is 5.
                    int iConnId = 0;
                    if (_lstConnections.Count > 0)
                    {
                        iConnId = _lstConnections.Last().Id;
                    }
                    List<Connections> lstConnNew = null;
                    HandlerCSV.ImportConnections(dlg.FileName, iConnId, out lstConnNew);
                    // Imported connections are added only after the importer returns, so a failing
                    // import adds nothing to the list.
                    foreach (Connections conn in lstConnNew)
                    {
                        _lstConnections.Add(conn);
                    }

                    lstviewConnections.Items.Refresh();
                    lstviewConnections2.Items.Refresh();

                    System.Windows.MessageBox.Show(Properties.Resources.sResImportConnectionsSucceeded, Properties.Resources.sAppCaption,
                MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    System.Windows.MessageBox.Show(ex.Message, Properties.Resources.sAppCaption,
                MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                // The save runs after both success and failure, so the stored file reflects
                // whatever the list now holds.
                SaveConnectionsXML(GetDefaultDirectory());
            }
        }

        private void btnSettingsConnectionExport_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "CSV files (*.txt;*.csv)|*.txt;*.csv";
            // With AddExtension set and DefaultExt csv, .csv is appended when the typed name has
            // no extension.
            dlg.AddExtension = true;
            dlg.DefaultExt = "csv";

            // Process save file dialog box results 
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    // The whole list is exported in its current order. On failure the exception is
                    // logged and its message is shown in a warning box.
                    HandlerCSV.ExportConnections(dlg.FileName,
                        "2.0",
                        _lstConnections);
                    System.Windows.MessageBox.Show(Properties.Resources.sResExportConnectionsSucceeded, Properties.Resources.sAppCaption,
                MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                    System.Windows.MessageBox.Show(ex.Message, Properties.Resources.sAppCaption,
                MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
        }
    }
}
