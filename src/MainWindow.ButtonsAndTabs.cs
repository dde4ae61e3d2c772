/*
 * Drives the main window's visible state and its button-driven input: a call-log filter, helpers
 * that restyle templated buttons, click handlers for tab switching, and the dialer keypad that
 * forwards digit, custom and volume commands through _BoxManager._Socket_SendMessage. Most
 * handlers read _activeConnection to decide what to send, and they do nothing or return early when
 * it is null. Tab switching follows one pattern: a Set*TabActive method shows one content canvas,
 * hides the others, and then calls ShowIdleCanvas, which shows the idle canvas and the navigation
 * buttons. Typed and tapped digits both build the number in lblPhoneNumber through SetPhoneNumber.
 */
namespace LorneDex {
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    using LorneDex.View.Dialog;

    using log4net;

    public partial class MainWindow : Window {

        /// <summary>
        /// Returns true to keep a call-log entry. When the search box is empty or still holds the
        /// placeholder resource text, names are not tested and only the type chosen in
        /// sortCallLogListView applies: Id 1 keeps enMissed, Id 2 keeps enPlaced and Id 3 keeps
        /// enIncoming. For example, an empty search with Id 2 selected keeps only placed calls.
        /// </summary>
        private bool ContactsCallLogFilter(object item) {
            string sText = txtBoxSearchCallLog.Text;
            // string.Compare without options is case-sensitive, so placeholder text typed in
            // another case counts as a real search term.
            if (String.IsNullOrEmpty(sText) || string.Compare(sText, LorneDex.Properties.Resources.sSearch) == 0) {
                SortEntry oSortedOption = this.sortCallLogListView.SelectedItem as SortEntry;
                // oSortedOption is read only after a selection is confirmed here.
                if (this.sortCallLogListView.SelectedIndex != -1) {
                    switch (oSortedOption.Id) {
                        case 1:
                            return (item as LogHistoryEntry).EnCallHistoryType == CallHistoryType.enMissed;
                        case 2:
                            return (item as LogHistoryEntry).EnCallHistoryType == CallHistoryType.enPlaced;
                        case 3:
                            return (item as LogHistoryEntry).EnCallHistoryType == CallHistoryType.enIncoming;
                    }
                }
                // Reached when nothing is selected or the selected Id is outside 1–3, so the entry
                // is shown.
                return true;
            }
            else {
                // The initial true is always replaced by the name match below.
                Boolean bResult = true;
                SortEntry oSortedOption = this.ddlCallLogSort.SelectedItem as SortEntry;

                // The name match is a case-insensitive substring test. For example "ann"
                // matches "Joanne". It runs whether or not a sort option is selected.
                bResult = (item as LogHistoryEntry).CallerName.IndexOf(sText, StringComparison.OrdinalIgnoreCase) >= 0;
                // When ddlCallLogSort has no selection, only the name match applies.
                if (this.ddlCallLogSort.SelectedIndex != -1) {
                    // Uses the same Id mapping as the branch above, and the entry must pass both
                    // the type test and the name test. For example, "ann" with Id 1 keeps a missed
                    // call from "Joanne" but hides a placed call from her.
                    switch (oSortedOption.Id) {
                        case 1:
                            return ((item as LogHistoryEntry).EnCallHistoryType == CallHistoryType.enMissed) &&
                                   bResult;
                        case 2:
                            return ((item as LogHistoryEntry).EnCallHistoryType == CallHistoryType.enPlaced) &&
                                   bResult;
                        case 3:
                            return ((item as LogHistoryEntry).EnCallHistoryType == CallHistoryType.enIncoming) &&
                                   bResult;
                    }
                }
                // An Id outside 1–3 falls through to the name match alone.
                return bResult;
            }
        }
                                                    
        /// <summary>
        /// Picks an image file from the button's Name and bIsActive, builds a pack URI into the
        /// application's ResourcesArt folder, and assigns it to the Image named "image" inside the
        /// button's template. If the template has no such element, the null cast makes the
        /// assignment throw. That exception, like any other failure here, is written to the console
        /// and the button keeps its current image.
        /// </summary>
        public void UpdateButtonImage(Button btnButton, bool bIsActive) {
            String sImagePath = "";
            try {

                // Every case assigns a path and then breaks out of the switch. Names that match no
                // case leave sImagePath empty.
                switch (btnButton.Name) {
                    case "btnMic":
                    {
                        // For the mic, active selects the "on" image. The other buttons use a
                        // _selected image when active and a _normal image when inactive.
                        if (bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_tb_mic_on.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_tb_mic_off.png";
                        break;
                    }
                    case "btnHold":
                    {
                        if (!bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_hold_normal.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_hold_selected.png";
                        break;
                    }
                    case "btnTransfer":
                    {
                        if (!bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_transfer_normal.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_transfer_selected.png";
                        break;
                    }
                    case "btnConference":
                    {
                        if (!bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_conferencer_normal.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_conferencer_selected.png";
                        break;
                    }
                    // Both names share one image pair, so the VoIP and Telco end-call buttons look
                    // the same.
                    case "btnEndCall":
                    case "btnEndCallTelco":
                    {
                        if (!bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_endcall_normal.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_endcall_selected.png";
                        break;
                    }
                    case "btnNewCall":
                    {
                        if (!bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_newcall_normal.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_newcall_selected.png";
                        break;
                    }
                    // The keypad button and its Telco copy share one image pair.
                    case "btnKeyPad":
                    case "btnKeyPadTelco":
                    {
                        if (!bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_keypad_normal.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_bb_keypad_selected.png";
                        break;
                    }
                    // Both volume buttons share one pair: volume_2 when inactive and volume_1 when
                    // active.
                    case "btnVolumeDown":
                    case "btnVolumeUp":
                    {
                        if (!bIsActive) {
                            sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_tb_volume_2.png";
                            break;
                        }
                        sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + "ic_tb_volume_1.png";
                        break;
                    }
                }
                
                // The image is part of the control template, so it is looked up by name with the
                // button as templated parent rather than through Content.
                Image btnButtonImage = btnButton.Template.FindName("image", btnButton) as Image;
                btnButtonImage.Source = new BitmapImage(new Uri(sImagePath, UriKind.RelativeOrAbsolute));
            }
            catch (Exception oException) {
                System.Console.WriteLine(oException.Message);
            }
        }

        /// <summary>
        /// Works the same way as UpdateButtonImage, but the caller passes the file name directly,
        /// relative to ResourcesArt. For example, "ic_tb_mic_on.png" gives the same result as
        /// UpdateButtonImage(btnMic, true).
        /// </summary>
        public void UpdateButtonContentImage(Button btnButton, String sImageName) {
            try {
                String sImagePath = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/" + sImageName;
                Image btnButtonImage = btnButton.Template.FindName("image", btnButton) as Image;
                btnButtonImage.Source = new BitmapImage(new Uri(sImagePath, UriKind.RelativeOrAbsolute));
            }
            catch (Exception oException) {
                System.Console.WriteLine(oException.Message);
            }
        }

        /// <summary>
        /// Same lookup as UpdateButtonContentImage, but the file name is resolved under the
        /// Resources folder instead of ResourcesArt.
        /// </summary>
        public void UpdateButtonContentResourcesImage(Button btnButton, String sImageName) {
            try {
                String sImagePath = "pack://application:,,,/CP2_Dialer;component/Resources/" + sImageName;
                Image btnButtonImage = btnButton.Template.FindName("image", btnButton) as Image;
                btnButtonImage.Source = new BitmapImage(new Uri(sImagePath, UriKind.RelativeOrAbsolute));
            }
            catch (Exception oException) {
                System.Console.WriteLine(oException.Message);
            }
        }

        /// <summary>
        /// Sets the Content of the Label named "lblContent" in the button's template. If that label
        /// is missing, the null dereference is caught and written to the console.
        /// </summary>
        public void UpdateButtonContentText(Button btnButton, String sText) {
            try {
                Label btnButtonContent = btnButton.Template.FindName("lblContent", btnButton) as Label;
                btnButtonContent.Content = sText;
            }
            catch (Exception oException) {
                System.Console.WriteLine(oException.Message);
            }
        }

        /// <summary>
        /// Chooses one of two fixed colour codes by bIsActive, parses it with BrushConverter, and
        /// applies it to the foreground of the template label "lblContent".
        /// </summary>
        public void UpdateButtonContentTextForeground(Button btnButton, Boolean bIsActive) {
            try {
                BrushConverter brushConverter = new BrushConverter();
                Brush brush = null;

                if (bIsActive) {
                    brush = brushConverter.ConvertFromString("#fbf9f6") as Brush;
                }
                else {
                    brush = brushConverter.ConvertFromString("#455660") as Brush;
                }

                Label btnButtonContent = btnButton.Template.FindName("lblContent", btnButton) as Label;
                btnButtonContent.Foreground = brush;
            }
            catch (Exception oException) {
                System.Console.WriteLine(oException.Message);
            }
        }

        /// <summary>
        /// Parses sColorCode with BrushConverter, which accepts colour names or hex codes such as
        /// "#455660". It paints the template element named "Border" with that brush and always sets
        /// the border's outline to white. A code that cannot be parsed throws inside the try, is
        /// written to the console, and leaves the background unchanged.
        /// </summary>
        public void UpdateButtonBackground(Button btnButton, string sColorCode) {
            // btnHold returns before any lookup, so this method never changes its background.
            if (btnButton != null && btnButton.Name == "btnHold")
                return;
            try {
                BrushConverter brushConverter = new BrushConverter();
                Brush brush = null;
                brush = brushConverter.ConvertFromString(sColorCode) as Brush;

                Border btnButtonBorder = btnButton.Template.FindName("Border", btnButton) as Border;
                btnButtonBorder.BorderBrush = Brushes.White;
                btnButtonBorder.Background = brush;
            }
            catch (Exception oException) {
                System.Console.WriteLine(oException.Message);
            }
        }
        
        /// <summary>
        /// Resets the five custom dialer buttons to the shared non-active colour field.
        /// </summary>
        private void SetInitiaDialerCustomButtonBackground() {
            UpdateButtonBackground(btnUser1, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnUser2, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnUser3, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnUser4, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnUser5, _sDialerButtonContentNonActiveColor);
        }

        /// <summary>
        /// Resets both five-button sets, the in-call VoIP copies and the Telco copies, to the same
        /// non-active colour, so ten buttons change in all.
        /// </summary>
        private void SetInitiaInCallCustomButtonBackground() {
            UpdateButtonBackground(btnInCallUser1, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser2, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser3, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser4, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser5, _sDialerButtonContentNonActiveColor);

            UpdateButtonBackground(btnInCallUser1Telco, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser2Telco, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser3Telco, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser4Telco, _sDialerButtonContentNonActiveColor);
            UpdateButtonBackground(btnInCallUser5Telco, _sDialerButtonContentNonActiveColor);
        }

        /// <summary>
        /// Shutdown ends the whole application, not just this window.
        /// </summary>
        private void btnExit_Click(object sender, RoutedEventArgs e) {
            App.Current.Shutdown();
        }

        private void btnMinimize_Click(object sender, RoutedEventArgs e) {
            this.WindowState = WindowState.Minimized;
        }
        
        /// <summary>
        /// Lets the borderless window be dragged by its caption area. DragMove throws
        /// InvalidOperationException when the left mouse button is not down, and that is caught and
        /// written to the console.
        /// </summary>
        private void captionRectangle_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e) {
            try {
                base.OnMouseLeftButtonDown(e);
                base.DragMove();
            }
            catch (Exception oException) {
                System.Console.WriteLine(oException.Message);
            }
        }

        /// <summary>
        /// With a microphone group enabled and named, sends a formatted group mute command with the
        /// second argument true. Otherwise it sends the connection's own MutePressCommand with
        /// false. If there is no active connection, or neither option is configured, nothing is
        /// sent. The mic image is not changed here.
        /// </summary>
        private void btnMic_Click(object sender, RoutedEventArgs e) {
            if (this._activeConnection != null) {
                if (this._activeConnection.UseMicroGroup && !String.IsNullOrEmpty(_activeConnection.MicroGroupName)) {
                    _BoxManager._Socket_SendMessage(string.Format("EP {0} LEVEL MUTE 2", _activeConnection.MicroGroupName), true);
                }
                else if (!String.IsNullOrEmpty(_activeConnection.MutePressCommand)) {
                    _BoxManager._Socket_SendMessage(_activeConnection.MutePressCommand, false);
                }
            }
        }
        
        /// <summary>
        /// Keeps the volume dialog at a fixed offset from this window whenever the window moves.
        /// For example, a window at Left 100 and Top 200 puts the dialog at Left 177 and Top 515.
        /// </summary>
        private void Window_LocationChanged(object sender, EventArgs e) {
            try {
                if (this._dlgVolumeControl != null) {
                    this._dlgVolumeControl.Top = this.Top + 315d;
                    this._dlgVolumeControl.Left = this.Left + 77d;
                }
            }
            catch (Exception oException) {
                this._logger.LogException(oException);
            }
        }

        /// <summary>
        /// Hides the call-forwarding overlay but, unlike the dialer and history handlers, leaves
        /// _isShowCallForwarding unchanged.
        /// </summary>
        private void btnFavorites_Click(object sender, RoutedEventArgs e) {
            SetFavouriteTabActive();
            
            cnvCallForwarding.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Focus goes back to lblPhoneNumber so LblPhoneNumber_KeyDown receives keyboard digits on
        /// this tab.
        /// </summary>
        private void btnDialer_Click(object sender, RoutedEventArgs e) {
            SetDialerTabActive();
            cnvCallForwarding.Visibility = Visibility.Hidden;
            _isShowCallForwarding = false;

            lblPhoneNumber.Focusable = true;
            lblPhoneNumber.Focus();
        }

        /// <summary>
        /// Appends a typed digit only while the dialer canvas is visible. Number-pad keys and
        /// top-row keys are tested separately, and all other keys are ignored. Unlike the on-screen
        /// keypad in IsPressedChanged, this only updates the text and sends no socket command.
        /// </summary>
        private void LblPhoneNumber_KeyDown(object sender, KeyEventArgs e) {
            if (cnvDialer.Visibility == Visibility.Visible) {

                // 0 - 9
                if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) {

                    string sTextValue = this.lblPhoneNumber.Text + GetCharFromKeyUtil.GetCharFromKey(e.Key);
                    SetPhoneNumber(sTextValue);
                }

                if (e.Key >= Key.D0 && e.Key <= Key.D9) {

                    string sTextValue = this.lblPhoneNumber.Text + GetCharFromKeyUtil.GetCharFromKey(e.Key);
                    SetPhoneNumber(sTextValue);
                }
            }
        }

        /// <summary>
        /// Single place where the dialed number text is written, shared by keyboard input, the
        /// on-screen keypad and backspace.
        /// </summary>
        void SetPhoneNumber(string phoneNumber) {
            this.lblPhoneNumber.Text = phoneNumber;
        }

        private void btnPhoneBook_Click(object sender, RoutedEventArgs e) {
            cnvCallForwarding.Visibility = Visibility.Hidden;
            SetPhoneBookTabActive();
        }

        private void btnHistory_Click(object sender, RoutedEventArgs e) {
            cnvCallForwarding.Visibility = Visibility.Hidden;
            _isShowCallForwarding = false;
            SetHistoryTabActive();
        }

        private void btnSelectDialer_Click(object sender, RoutedEventArgs e) {
            this.SetDialerKeyPadActive();
        }

        private void btnSelectSipUri_Click(object sender, RoutedEventArgs e) {
            this.SetDialerSipUriPadActive();
        }
        
        /// <summary>
        /// Drops the last character, so "1234" becomes "123". An empty number is left alone, which
        /// keeps Remove from receiving index -1.
        /// </summary>
        private void btnBackSpace_Click(object sender, RoutedEventArgs e) {
            string sPhoneNumber = this.lblPhoneNumber.Text.ToString();

            if (!string.IsNullOrEmpty(sPhoneNumber)) {
                sPhoneNumber = sPhoneNumber.Remove(sPhoneNumber.Length - 1);
                SetPhoneNumber(sPhoneNumber);
            }
        }
        
        /// <summary>
        /// Shared handler for the IsPressed change of keypad, custom and volume buttons, so it runs
        /// once on press and again on release, and each branch checks button.IsPressed to tell
        /// which. Digit cases only choose a character, which is handled after the switch. Custom
        /// and volume cases send their commands inside the switch and leave sCharAdded empty, so
        /// the digit block below is skipped for them.
        /// </summary>
        private void IsPressedChanged(object sender, EventArgs e) {
            var button = sender as Button;
            String sCharAdded = String.Empty;

            switch (button.Name) {

                case "btnNumber1": {
                    sCharAdded = "1";
                    break;
                }

                case "btnNumber2": {
                    sCharAdded = "2";
                    break;
                }

                case "btnNumber3": {
                    sCharAdded = "3";
                    break;
                }

                case "btnNumber4": {
                    sCharAdded = "4";
                    break;
                }

                case "btnNumber5": {
                    sCharAdded = "5";
                    break;
                }

                case "btnNumber6": {
                    sCharAdded = "6";
                    break;
                }

                case "btnNumber7": {
                    sCharAdded = "7";
                    break;
                }

                case "btnNumber8": {
                    sCharAdded = "8";
                    break;
                }

                case "btnNumber9": {
                    sCharAdded = "9";
                    break;
                }

                case "btnNumber0": {
                    sCharAdded = "0";
                    break;
                }

                case "btnNumberSharp": {
                    sCharAdded = "#";
                    break;
                }

                case "btnNumberAsterics": {
                    sCharAdded = "*";
                    break;
                }
                
                // The idle, in-call VoIP and in-call Telco copies of user button 1 all use slot 0
                // of LstCustomCommands. If that slot is disabled, nothing happens. On press the
                // slot's press command is sent, and on release its release command is sent and
                // focus returns to the number field. Empty commands are skipped.
                case "btnUser1":
                case "btnInCallUser1":
                case "btnInCallUser1Telco": {
                    if (this._activeConnection.LstCustomCommands[0].IsEnabled) {
                        // Note. when button.IsPressed only reaction once until this button released
                        if (button.IsPressed) {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[0].CustomPressCommand))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[0].CustomPressCommand, false);
                        }
                        else {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[0].CustomReleaseCommand))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[0].CustomReleaseCommand, false);
                            lblPhoneNumber.Focus();
                        }
                    }
                    break;
                }
                // Same pattern as user button 1, using slot 1 of LstCustomCommands.
                case "btnUser2":
                case "btnInCallUser2":
                case "btnInCallUser2Telco": {
                    if (this._activeConnection.LstCustomCommands[1].IsEnabled) {
                        // Note. when button.IsPressed only reaction once until this button released
                        if (button.IsPressed) {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[1].CustomPressCommand))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[1].CustomPressCommand, false);
                        }
                        else {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[1].CustomReleaseCommand))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[1].CustomReleaseCommand, false);
                            lblPhoneNumber.Focus();
                        }
                    }
                    break;
                }
                // Same pattern, using slot 2 of LstCustomCommands.
                case "btnUser3":
                case "btnInCallUser3":
                case "btnInCallUser3Telco":
                    {
                        if (this._activeConnection.LstCustomCommands[2].IsEnabled) {
                            // Note. when button.IsPressed only reaction once until this button released
                            if (button.IsPressed) {
                                if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[2].CustomPressCommand))
                                    _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[2].CustomPressCommand, false);
                            }
                            else {
                                if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[2].CustomReleaseCommand))
                                    _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[2].CustomReleaseCommand, false);
                                lblPhoneNumber.Focus();
                            }
                        }
                        break;
                    }
                // Same pattern, using slot 3 of LstCustomCommands.
                case "btnUser4":
                case "btnInCallUser4":
                case "btnInCallUser4Telco":
                    {
                        if (this._activeConnection.LstCustomCommands[3].IsEnabled) {
                            // Note. when button.IsPressed only reaction once until this button released
                            if (button.IsPressed) {
                                if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[3].CustomPressCommand))
                                    _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[3].CustomPressCommand, false);
                            }
                            else {
                                if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[3].CustomReleaseCommand))
                                    _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[3].CustomReleaseCommand, false);
                                lblPhoneNumber.Focus();
                            }
                        }
                        break;
                    }
                // Same pattern, using slot 4 of LstCustomCommands.
                case "btnUser5":
                case "btnInCallUser5":
                case "btnInCallUser5Telco":
                    {
                        if (this._activeConnection.LstCustomCommands[4].IsEnabled) {
                            // Note. when button.IsPressed only reaction once until this button released
                            if (button.IsPressed) {
                                if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[4].CustomPressCommand))
                                    _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[4].CustomPressCommand, false);
                            }
                            else {
                                if (!String.IsNullOrEmpty(this._activeConnection.LstCustomCommands[4].CustomReleaseCommand))
                                    _BoxManager._Socket_SendMessage(this._activeConnection.LstCustomCommands[4].CustomReleaseCommand, false);
                                lblPhoneNumber.Focus();
                            }
                        }
                        break;
                    }
                // With a speaker group enabled and named, pressing sends a RAMP toward
                // VolumeMaxValue whose last value is one fifth of the volume range, and releasing
                // sends the same target with last value 0. For example, with min 0 and max 100, a
                // press sends "RAMP <group> 100 20" and a release sends "RAMP <group> 100 0".
                // Without a group, slot 0 of LstVolumeControlCommands supplies raw press and
                // release commands.
                case "btnVolumeUp": {
                    if (this._activeConnection.UseSpeakerGroup && this._activeConnection.SpearkerGroupName != String.Empty) {
                        if (button.IsPressed)
                            this._BoxManager._Socket_SendMessage(
                                String.Format(
                                    "RAMP {0} {1} {2}",
                                    this._activeConnection.SpearkerGroupName,
                                    this._BoxManager.VolumeMaxValue,
                                    Math.Abs(this._BoxManager.VolumeMaxValue - this._BoxManager.VolumeMinValue) /
                                    5d), true);
                        else
                            this._BoxManager._Socket_SendMessage(
                                String.Format(
                                    "RAMP {0} {1} {2}",
                                    this._activeConnection.SpearkerGroupName,
                                    this._BoxManager.VolumeMaxValue,
                                    0), true);
                    }
                    else {
                        // user define command
                        if (button.IsPressed) {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstVolumeControlCommands[0].VolumeCommandPress))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstVolumeControlCommands[0].VolumeCommandPress, false);
                        }
                        else {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstVolumeControlCommands[0].VolumeCommandRelease))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstVolumeControlCommands[0].VolumeCommandRelease, false);
                        }
                    }
                    break;
                }
                // Mirrors volume up but targets VolumeMinValue and uses slot 1 of
                // LstVolumeControlCommands. For example, with min -40 and max 0, a press sends
                // "RAMP <group> -40 8".
                case "btnVolumeDown": {
                    if (this._activeConnection.UseSpeakerGroup && this._activeConnection.SpearkerGroupName != String.Empty) {
                        if (button.IsPressed)
                            this._BoxManager._Socket_SendMessage(
                                String.Format(
                                    "RAMP {0} {1} {2}",
                                    this._activeConnection.SpearkerGroupName,
                                    this._BoxManager.VolumeMinValue,
                                    Math.Abs(this._BoxManager.VolumeMaxValue - this._BoxManager.VolumeMinValue) /
                                    5d), true);
                        else
                            this._BoxManager._Socket_SendMessage(
                                String.Format(
                                    "RAMP {0} {1} {2}",
                                    this._activeConnection.SpearkerGroupName,
                                    this._BoxManager.VolumeMinValue,
                                    0), true);
                    }
                    else {
                        // user define command
                        if (button.IsPressed) {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstVolumeControlCommands[1].VolumeCommandPress))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstVolumeControlCommands[1].VolumeCommandPress, false);
                        }
                        else {
                            if (!String.IsNullOrEmpty(this._activeConnection.LstVolumeControlCommands[1].VolumeCommandRelease))
                                _BoxManager._Socket_SendMessage(this._activeConnection.LstVolumeControlCommands[1].VolumeCommandRelease, false);
                        }
                    }
                    break;
                }
            }

            // Handles digit keypad buttons. On press, the character is appended and, while
            // off-hook or adding a new call, a key-pressed command followed by the digit is sent.
            // On release, focus returns to the number field and the matching key-released command
            // is sent in the same states. Outside those states only the text changes.
            if (!string.IsNullOrEmpty(sCharAdded)) {
                if (button.IsPressed) {
                    _needToFocus = false;
                    string sTextValue = this.lblPhoneNumber.Text + sCharAdded;
                    SetPhoneNumber(sTextValue);

                    if (this._BoxManager.EnAppState == AppDialerState.enOffHook ||
                        this._BoxManager.EnAppState == AppDialerState.enAddNewCall) {

                        // With no active connection the null check on the next lines returns
                        // before the send.
                        if (this._activeConnection?.PhoneType == DialerPhoneType.enTelco) {
                            // For Telco connections, the time of each digit press during dialing
                            // is also recorded separately.
                            _dtKeyPressedTelcoDialing = System.DateTime.Now;
                        }
                        // This return also skips the _dtDigitPressed update below, so with no
                        // connection in a dialing state the press time is not recorded.
                        if (_activeConnection == null) return;
                        this._BoxManager._Socket_SendMessage(CmdProvider.getKeyDigitPressedCmd(1, _activeConnection.PhoneType) + " " + sCharAdded, true);

                    }
                    // Holds the time of the current press. The release path resets it to MinValue,
                    // which marks that no digit is held.
                    _dtDigitPressed = System.DateTime.Now;
                }
                else {
                    // _needToFocus is false while a digit is held and true again after release.
                    _needToFocus = true;
                    lblPhoneNumber.Focus();
                    if (this._BoxManager.EnAppState == AppDialerState.enOffHook ||
                        this._BoxManager.EnAppState == AppDialerState.enAddNewCall) {
                        // Returning here skips the reset of _dtDigitPressed to MinValue.
                        if (_activeConnection == null) return;
                        this._BoxManager._Socket_SendMessage(CmdProvider.getKeyDigitReleasedCmd(1, _activeConnection.PhoneType) + " " + sCharAdded, true);
                    }
                    _dtDigitPressed = System.DateTime.MinValue;
                }
            }
        }
        
        /// <summary>
        /// The sender may be a ListViewItem whose Content is a Connections, or a Connections
        /// itself. If a different connection is chosen, the user is asked first, and on
        /// confirmation the old one is marked disconnected, replaced and Connect is called.
        /// Choosing the same Id reconnects without asking, and with no active connection the choice
        /// becomes active directly.
        /// </summary>
        protected void HandleConnectionsItemDoubleClick(object sender, MouseButtonEventArgs e) {

            Connections oSelectedConnection = null;
            if (sender != null) {
                if (sender is ListViewItem) {
                    oSelectedConnection = (sender as ListViewItem).Content as Connections;
                }

                if (sender is Connections) {
                    oSelectedConnection = sender as Connections;
                }
            }

            // btnDND is disabled before any checks, even when no connection is resolved or the
            // switch is declined.
            this.btnDND.IsEnabled = false;

            if (oSelectedConnection != null) {
                if (this._activeConnection != null) {
                    // switch connection
                    if (this._activeConnection.Id != oSelectedConnection.Id) {
                        if (this.CanSwitchConnect(oSelectedConnection)) {
                            this._activeConnection.IsConnected = false;
                            this._activeConnection = oSelectedConnection;
                            Connect();
                        }
                    }
                    else {
                        Connect();
                    }
                }
                else {
                    this._activeConnection = oSelectedConnection;
                    Connect();
                }
            }
        }

        /// <summary>
        /// Shows a modal confirmation naming the target. ShowDialog returns a nullable bool, and
        /// only an explicit true allows the switch, so a false or null result keeps the current
        /// connection.
        /// </summary>
        protected Boolean CanSwitchConnect(Connections targetConnection) {
            C1MessageDialog oDialog = new C1MessageDialog();
            oDialog.Message = "Do you want to switch to: " + targetConnection.ConnectionName;
            Boolean? bResult = oDialog.ShowDialog();
            if (bResult.HasValue && bResult.Value)
                return true;
            else
                return false;
        }
        
        /// <summary>
        /// Opens the tab chosen in _Settings.EnDefaultHomeScreen. For the SIP choice the SIP pad is
        /// used only with a VoIP connection, other types get the keypad, and with no active
        /// connection only the dialer tab is shown. Unmatched values change nothing, and exceptions
        /// go to _logger.
        /// </summary>
        void SetDefaultHomeScreen() {
            try {
                switch (_Settings.EnDefaultHomeScreen) {
                    case DefaultHomeScreen.enScreenFavorites: {
                        SetFavouriteTabActive();
                        break;
                    }

                    case DefaultHomeScreen.enScreenDialerKeyPad: {
                        SetDialerTabActive();
                        SetDialerKeyPadActive();
                        break;
                    }

                    case DefaultHomeScreen.enScreenDialerSIP: {
                        SetDialerTabActive();

                        if (this._activeConnection != null) {
                            if (this._activeConnection.PhoneType == DialerPhoneType.enVoIP) {
                                SetDialerSipUriPadActive();
                            }
                            else {
                                SetDialerKeyPadActive();
                            }
                        }
                        break;
                    }

                    case DefaultHomeScreen.enScreenPhoneBook: {
                        SetPhoneBookTabActive();
                        break;
                    }

                    case DefaultHomeScreen.enScreenCallLog: {
                        SetHistoryTabActive();
                        break;
                    }
                }
            }
            catch (Exception oException) {
                this._logger.LogException(oException);
            }
        }
        
        /// <summary>
        /// Sets _isEditAtStartUp to true. ShowIdleCanvas clears it, so any tab switch ends startup
        /// edit mode.
        /// </summary>
        void ShowStartUpCanvas() {
            cnvStartUp.Visibility = Visibility.Visible;
            cnvIdle.Visibility = Visibility.Hidden;
            cnvInCall.Visibility = Visibility.Hidden;

            _isEditAtStartUp = true;
        }

        /// <summary>
        /// Shows the idle canvas and the five navigation buttons that ShowInCallCanvas hides. Every
        /// Set*TabActive method calls this after choosing its content canvas.
        /// </summary>
        void ShowIdleCanvas() {
            _isEditAtStartUp = false;
            cnvIdle.Visibility = Visibility.Visible;
            cnvStartUp.Visibility = Visibility.Hidden;
            cnvInCall.Visibility = Visibility.Hidden;
            btnFavorites.Visibility = Visibility.Visible;
            btnDialer.Visibility = Visibility.Visible;
            btnHistory.Visibility = Visibility.Visible;
            btnPhoneBook.Visibility = Visibility.Visible;
            btnSettings2.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Hides the navigation buttons, so tabs cannot be switched from the in-call view.
        /// </summary>
        void ShowInCallCanvas() {
            cnvInCall.Visibility = Visibility.Visible;
            cnvIdle.Visibility = Visibility.Hidden;
            cnvStartUp.Visibility = Visibility.Hidden;
            btnFavorites.Visibility = Visibility.Hidden;
            btnDialer.Visibility = Visibility.Hidden;
            btnHistory.Visibility = Visibility.Hidden;
            btnPhoneBook.Visibility = Visibility.Hidden;
            btnSettings2.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides all four tab canvases so only settings shows, then calls ShowIdleCanvas so the
        /// settings canvas sits inside the visible idle view.
        /// </summary>
        void ShowSettingsCanvas() {
            cnvFavourites.Visibility = Visibility.Hidden;
            cnvDialer.Visibility = Visibility.Hidden;
            cnvPhoneBook.Visibility = Visibility.Hidden;
            cnvHistory.Visibility = Visibility.Hidden;
            cnvSettings.Visibility = Visibility.Visible;
            this.ShowIdleCanvas();
        }

        /// <summary>
        /// Resets _bChooseCallForwardedContact, shows the Done, Edit and Add buttons of the phone
        /// book and favourites, and hides both Cancel buttons before showing the idle view.
        /// </summary>
        void ShowCallForwardingCanvas() {
            _bChooseCallForwardedContact = false;
            cnvCallForwarding.Visibility = Visibility.Visible;
            btnPhoneDone.Visibility = Visibility.Visible;
            btnPhoneBookEdit.Visibility = Visibility.Visible;
            btnPhoneBookCancel.Visibility = Visibility.Hidden;

            btnFavoritesAdd.Visibility = Visibility.Visible;
            btnFavoritesDone.Visibility = Visibility.Visible;
            btnFavoritesCancel.Visibility = Visibility.Hidden;
            this.ShowIdleCanvas();
        }
        
        /// <summary>
        /// Shows the favourites canvas and hides the other tab canvases, including settings, before
        /// showing the idle view.
        /// </summary>
        void SetFavouriteTabActive() {
            cnvFavourites.Visibility = Visibility.Visible;
            cnvDialer.Visibility = Visibility.Hidden;
            cnvPhoneBook.Visibility = Visibility.Hidden;
            cnvHistory.Visibility = Visibility.Hidden;
            cnvSettings.Visibility = Visibility.Hidden;

            ShowIdleCanvas();
        }

        /// <summary>
        /// ShowIdleCanvas runs both before and after the canvas changes. The SIP or keypad selector
        /// panel is shown only for VoIP and is collapsed, taking no space, for other phone types.
        /// With no active connection, the panel's visibility is left as it was.
        /// </summary>
        void SetDialerTabActive() {
            ShowIdleCanvas();
        
            cnvDialer.Visibility = Visibility.Visible;
            cnvFavourites.Visibility = Visibility.Hidden;
            cnvPhoneBook.Visibility = Visibility.Hidden;
            cnvHistory.Visibility = Visibility.Hidden;
            cnvSettings.Visibility = Visibility.Hidden;

            if (_activeConnection != null) {
                if (this._activeConnection.PhoneType == DialerPhoneType.enVoIP) {
                    cnvSelectDialerPanel.Visibility = Visibility.Visible;
                }
                else {
                    cnvSelectDialerPanel.Visibility = Visibility.Collapsed;
                }
            }
            ShowIdleCanvas();
        }

        /// <summary>
        /// Unlike the other tab setters, this one also hides the call-forwarding overlay itself.
        /// </summary>
        void SetPhoneBookTabActive() {
            cnvPhoneBook.Visibility = Visibility.Visible;
            cnvDialer.Visibility = Visibility.Hidden;
            cnvFavourites.Visibility = Visibility.Hidden;
            cnvHistory.Visibility = Visibility.Hidden;
            cnvCallForwarding.Visibility = Visibility.Hidden;
            cnvSettings.Visibility = Visibility.Hidden;
            ShowIdleCanvas();
        }

        /// <summary>
        /// Shows the history canvas and hides the other tab canvases before showing the idle view.
        /// </summary>
        void SetHistoryTabActive() {

            cnvHistory.Visibility = Visibility.Visible;
            cnvPhoneBook.Visibility = Visibility.Hidden;
            cnvDialer.Visibility = Visibility.Hidden;
            cnvFavourites.Visibility = Visibility.Hidden;
            cnvSettings.Visibility = Visibility.Hidden;

            ShowIdleCanvas();
        }

        /// <summary>
        /// Any phone type other than enVoIP gets the Telco in-call canvas.
        /// </summary>
        void SetActiveCallTabActive(DialerPhoneType phnType) {
            if (phnType == DialerPhoneType.enVoIP) {
                this.cnvConnectionVoip.Visibility = Visibility.Visible;
                this.cnvConnectionTelco.Visibility = Visibility.Hidden;
            }
            else {
                this.cnvConnectionVoip.Visibility = Visibility.Hidden;
                this.cnvConnectionTelco.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Shows the keypad area instead of the SIP URI area and restyles the two selector labels:
        /// SIP goes to normal weight in the non-active colour, and Dialer goes bold in the active
        /// colour. Both buttons' Content must be a Label, or the cast yields null and the property
        /// set throws.
        /// </summary>
        void SetDialerKeyPadActive() {
            cnvDialerKeyPadArea.Visibility = Visibility.Visible;
            cnvDialerSipUriPadArea.Visibility = Visibility.Hidden;

            BrushConverter brushConverter = new BrushConverter();
            Brush brush = null;
            brush = brushConverter.ConvertFromString(_sDialerDialerButtonContentNonActiveColor) as Brush;

            (this.btnSelectSipUri.Content as Label).FontWeight = FontWeights.Normal;
            (this.btnSelectSipUri.Content as Label).Foreground = brush;

            // The brush variable is reused for the active colour of the selected Dialer label.
            brush = brushConverter.ConvertFromString(_sDialerButtonContentActiveColor) as Brush;
            (this.btnSelectDialer.Content as Label).FontWeight = FontWeights.Bold;
            (this.btnSelectDialer.Content as Label).Foreground = brush;

            // This method only makes btnFlashLightning visible, for Telco connections, and never
            // hides it.
            if (this._activeConnection != null && this._activeConnection.PhoneType == DialerPhoneType.enTelco) {
                btnFlashLightning.Visibility = Visibility.Visible;
            }
            
            // Focusable is set first, because Focus does nothing on an element that cannot take
            // focus, and the keyboard handler needs lblPhoneNumber focused.
            lblPhoneNumber.Focusable = true;
            lblPhoneNumber.Focus();
        }

    }
}
