/*
 * Dialing keypad window: the digit buttons and the keyboard build a phone number in the
 * lblPhoneNumber text box. While the box manager reports a call in progress, each digit button
 * also sends a key-pressed message through the manager's socket on press and a key-released
 * message on release. Window_Loaded subscribes IsPressedChanged to the IsPressed property of the
 * twelve keypad buttons, and Window_Closed unsubscribes them. The _needToFocus flag, shared by
 * IsPressedChanged and the TextChanged handler, keeps focus off the text box while a button is
 * held. Only the two-argument constructor supplies the manager; without it the digit buttons do
 * nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.ComponentModel;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for KeyPadWindow.xaml
    /// </summary>
    public partial class KeyPadWindow : Window
    {
        /// <summary>
        /// Box manager that supplies the call state and sends the socket messages; the
        /// parameterless constructor leaves it null, which makes IsPressedChanged return at once.
        /// </summary>
        TimpanogosBoxManager _boxEngineObj = null;
        /// <summary>
        /// Phone type passed into every command built through CmdProvider; it also decides in the
        /// constructor whether the Flash button shows.
        /// </summary>
        DialerPhoneType _enPhoneTYpe;
        /// <summary>
        /// Leaves _boxEngineObj null and _enPhoneTYpe at its default value, so the digit buttons
        /// neither edit nor send anything, though typed digits still reach the text box.
        /// </summary>
        public KeyPadWindow()
        {
            InitializeComponent();
            lblPhoneNumber.Focus();          
        }
        public KeyPadWindow(TimpanogosBoxManager boxEngineObj, DialerPhoneType tp)
        {
            InitializeComponent();
            _boxEngineObj = boxEngineObj;
            _enPhoneTYpe = tp;
            // VoIP mode hides the Flash button, so hook-flash can only be sent for the other
            // phone types.
            if (_enPhoneTYpe == DialerPhoneType.enVoIP)
            {
                btnFlashLightning.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                btnFlashLightning.Visibility = System.Windows.Visibility.Visible;
            }
            lblPhoneNumber.Focus(); 
        }

        /// <summary>
        /// Drops the last character, e.g. "5551" becomes "555"; an empty number is left as it is.
        /// Nothing is sent to the box, so this only edits the displayed text.
        /// </summary>
        private void btnBackSpace_Click(object sender, RoutedEventArgs e)
        {
            string phoneNumber = lblPhoneNumber.Text;

            if (!string.IsNullOrEmpty(phoneNumber))
            {
                phoneNumber = phoneNumber.Remove(phoneNumber.Length - 1);
                SetPhoneNumber(phoneNumber);
            }
        }
        /// <summary>
        /// Runs on every change of a keypad button's IsPressed, once when it goes down and once
        /// when it comes up, so a single press produces two calls. The button's name selects the
        /// character to append and send.
        /// </summary>
        private void IsPressedChanged(object sender, System.EventArgs e)
        {
            Button btn = sender as Button;
            string strDigit = "";

            if (_boxEngineObj == null)
            {
                return;
            }

            switch (btn.Name)
            {
                #region btn press switch statements
                case "btnNumber1":
                    strDigit = "1";
                    break;
                case "btnNumber2":
                    strDigit = "2";
                    break;
                case "btnNumber3":
                    strDigit = "3";
                    break;
                case "btnNumber4":
                    strDigit = "4";
                    break;
                case "btnNumber5":
                    strDigit = "5";
                    break;
                case "btnNumber6":
                    strDigit = "6";
                    break;
                case "btnNumber7":
                    strDigit = "7";
                    break;
                case "btnNumber8":
                    strDigit = "8";
                    break;
                case "btnNumber9":
                    strDigit = "9";
                    break;
                case "btnNumber0":
                    strDigit = "0";
                    break;
                case "btnNumberSharp":
                    strDigit = "#";
                    break;
                case "btnNumberAsterics":
                    strDigit = "*";
                    break;
                #endregion
            }

            // On press, the digit is appended to the display and, only during a call, sent as the
            // pressed command followed by a space and the digit, e.g. the pressed command then "
            // 7" for btnNumber7.
            if (btn.IsPressed == true)
            {
                // Cleared before SetPhoneNumber changes the text, so lblPhoneNumber_TextChanged
                // does not move focus to the text box while the button is still held.
                _needToFocus = false;
                SetPhoneNumber(lblPhoneNumber.Text + strDigit);

                if (_boxEngineObj.EnAppState == AppDialerState.enInCall)
                {
                    _boxEngineObj._Socket_SendMessage(CmdProvider.getKeyDigitPressedCmd(1, _enPhoneTYpe) + " " + strDigit, true);
                }
            }
            else
            {
                // On release, the flag is set back and focus returns to the text box so keyboard
                // entry can continue; the released command carries the same digit as the press,
                // since strDigit is taken again from the button name.
                _needToFocus = true;
                lblPhoneNumber.Focus();
                if (_boxEngineObj.EnAppState == AppDialerState.enInCall)
                {
                    _boxEngineObj._Socket_SendMessage(CmdProvider.getKeyDigitReleasedCmd(1, _enPhoneTYpe) + " " + strDigit, true);
                }
            }
        }

        /// <summary>
        /// Replaces the text and moves the caret to the end with nothing selected, so further typed
        /// digits land after the last one.
        /// </summary>
        private void SetPhoneNumber(string phoneNumber)
        {
            lblPhoneNumber.Text = phoneNumber;
            if (lblPhoneNumber.Text != null && lblPhoneNumber.Text.Length > 0)
            {
                lblPhoneNumber.SelectionStart = lblPhoneNumber.Text.Length;
                lblPhoneNumber.SelectionLength = 0;
            }
        }

        private void btnFlashLightning_Click(object sender, RoutedEventArgs e)
        {
            // Does not check _boxEngineObj or call state; after the parameterless constructor,
            // which leaves the button shown, a click would throw.
            _boxEngineObj._Socket_SendMessage(CmdProvider.getDialerHookFlashCmd(1, _enPhoneTYpe), true);
        }

        /// <summary>
        /// Setting DialogResult closes the window and makes ShowDialog return true; WPF allows this
        /// only when the window was opened with ShowDialog.
        /// </summary>
        private void btnCloseKeypad_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Button has no event for IsPressed changes, so a value-changed handler is
                // attached through the property descriptor; unlike Click, this reports both the
                // press and the release. If an exception occurs, it is written to the console and
                // the buttons after the failing one stay unsubscribed.
                DependencyPropertyDescriptor prop = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ButtonBase.IsPressedProperty, typeof(System.Windows.Controls.Button));
                prop.AddValueChanged(btnNumber1, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber2, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber3, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber4, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber5, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber6, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber7, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber8, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber9, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumber0, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumberAsterics, new EventHandler(IsPressedChanged));
                prop.AddValueChanged(btnNumberSharp, new EventHandler(IsPressedChanged));
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // The descriptor holds its handlers strongly, so they are removed to let the window go.
            DependencyPropertyDescriptor prop = DependencyPropertyDescriptor.FromProperty(System.Windows.Controls.Primitives.ButtonBase.IsPressedProperty, typeof(System.Windows.Controls.Button));
            foreach (Button btn in new Button[] { btnNumber1, btnNumber2, btnNumber3, btnNumber4, btnNumber5, btnNumber6, btnNumber7, btnNumber8, btnNumber9, btnNumber0, btnNumberAsterics, btnNumberSharp })
            {
                // A new delegate for the same method and target compares equal to the one added in
                // Window_Loaded, so this removes that handler.
                prop.RemoveValueChanged(btn, new EventHandler(IsPressedChanged));
            }
        }


        /// <summary>
        /// True except while a digit button is held down; read by lblPhoneNumber_TextChanged.
        /// </summary>
        bool _needToFocus = true;

        /// <summary>
        /// Keeps the caret at the end after every text change, whether typed or set in code, and
        /// takes focus back unless a button is being pressed.
        /// </summary>
        private void lblPhoneNumber_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            if (lblPhoneNumber.Text != null && lblPhoneNumber.Text.Length > 0)
            {
                lblPhoneNumber.SelectionStart = lblPhoneNumber.Text.Length;
                lblPhoneNumber.SelectionLength = 0;
            }

            if (_needToFocus)
            {
                lblPhoneNumber.Focus();
            }
        }

        private void lblPhoneNumber_KeyDown(object sender, KeyEventArgs e)
        {
            // Leaves unhandled only top-row digits pressed without Shift, numeric-pad digits and
            // Backspace; for example, Shift+8 is refused even though it is the top-row 8 key.
            // Every other key is marked handled and goes no further along the event route.
            if ((e.Key >= Key.D0 && e.Key <= Key.D9 && (Keyboard.Modifiers & ModifierKeys.Shift) == 0) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9))
            {
            }
            else if (e.Key == Key.Back)
            {
            }
            else
            {
                e.Handled = true;
            }
        }
    }
}
