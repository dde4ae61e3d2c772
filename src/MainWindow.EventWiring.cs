/*
 * Subscribes the window's own events and its named controls to their handler methods in one
 * method, so this is where each user action gets its code. Several controls share a handler: the
 * caption elements, the three search boxes, the two sort buttons, and the regular and Telco
 * end-call and keypad buttons. Because every line uses +=, the method should run once per window
 * instance. A second call would register each handler again, and every event would then run its
 * handler twice.
 */
using System.Collections.Concurrent;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using log4net;
using System.Drawing;
using System.Windows.Shapes;
using LorneDex.UserControls;
using Rectangle = System.Windows.Shapes.Rectangle;
using Label = System.Windows.Controls.Label;
using System.Windows.Markup;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Threading;
using Colors = System.Windows.Media.Colors;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Connects the events of the named elements to their handlers.
        /// </summary>
        private void AttachEventHandlers()
        {
            // Closing is raised before the window closes and LocationChanged on every move, so
            // both handlers watch the window as a whole rather than a single control.
            Closing += Window_Closing;
            LocationChanged += Window_LocationChanged;
            cnvMainWindow.Loaded += cnvMainWindow_Loaded;
            // The caption rectangle and the logo, caption and timestamp elements share one
            // left-button handler, so a press anywhere in the caption strip behaves the same
            // whichever element receives it.
            rctCaptionRegion.MouseLeftButtonDown += captionRectangle_MouseLeftButtonDown_1;
            imgLogo.MouseLeftButtonDown += captionRectangle_MouseLeftButtonDown_1;
            lblCaption.MouseLeftButtonDown += captionRectangle_MouseLeftButtonDown_1;
            lblTimestamp.MouseLeftButtonDown += captionRectangle_MouseLeftButtonDown_1;
            btnMinimize.Click += btnMinimize_Click;
            btnExit.Click += btnExit_Click;
            btnCallForwarding.Click += btnCallForwardingClick;
            btnNavigateHome.Click += btnNavigateHome_Click;
            btnDND.Click += btnDND_Click;
            btnMic.Click += btnMic_Click;
            btnStartUpBack.Click += btnStartUpBack_Click;
            // The start-up connection list has its own edit and done buttons with their own
            // handlers, but its sort button shares ConnectionSortClick with the settings sort
            // button further down.
            btnConnectionEdit2.Click += btnEditModeConnection_Click2;
            btnConnectionDone2.Click += btnEditConnectionDone_Click2;
            btnSortByForStartUpConnection.Click += ConnectionSortClick;
            // PreviewMouseWheel tunnels, so the handler sees wheel input on the list before the
            // list's own scrolling processes it.
            LstConnectionStartUpSV.PreviewMouseWheel += LstConnectionStartUpSV_PreviewMouseWheel;
            // This search box, the phone book box and the call log box all use the same focus
            // handlers, so their focus behaviour is defined in one place.
            txtBoxSearch.GotFocus += txtBoxSearchPhoneBook_GotFocus;
            txtBoxSearch.LostFocus += txtBoxSearch_LostFocus;
            btnFavoritesAdd.Click += btnFavoritesAdd_Click;
            btnFavoritesEdit.Click += btnFavoritesEdit_Click;
            btnFavoritesCancel.Click += btnFavoritesCancel_Click;
            btnFavoritesDone.Click += btnFavortiesDone_Click;
            btnSpeedDial.Click += btnSpeedDial_Click;
            btnRedial.Click += btnRedial_Click;
            // Key releases on the keypad canvas go to the handler named LblPhoneNumber_KeyDown.
            // Because KeyUp bubbles, releases from any focused element inside the canvas reach it
            // as well.
            cnvDialerKeyPadArea.KeyUp += LblPhoneNumber_KeyDown;
            cnvDialerKeyPadArea.MouseUp += cnvDialerKeyPadArea_MouseUp;
            lblPhoneNumber.FocusableChanged += lblPhoneNumber_FocusableChanged;
            // PreviewTextInput fires before typed text is inserted, so its handler can mark the
            // input handled and keep it from reaching the text and TextChanged.
            lblPhoneNumber.PreviewTextInput += lblPhoneNumber_PreviewTextInput;
            lblPhoneNumber.SelectionChanged += lblPhoneNumber_SelectionChanged;
            lblPhoneNumber.TextChanged += lblPhoneNumber_TextChanged;
            // Digits one to nine use tunneling press and release events instead of Click, so their
            // handlers get the press and the release as separate steps, ahead of the button's own
            // mouse handling.
            foreach (Button number in new[] { btnNumber1, btnNumber2, btnNumber3, btnNumber4, btnNumber5, btnNumber6, btnNumber7, btnNumber8, btnNumber9 })
            {
                number.PreviewMouseDown += btnNumber_MouseDown;
                number.PreviewMouseUp += btnNumber_MouseUp;
            }
            btnBackSpace.Click += btnBackSpace_Click;
            txtbSIPURI.KeyUp += txtbSIPURI_KeyUp;
            btnSelectSipUri.Click += btnSelectSipUri_Click;
            btnSelectDialer.Click += btnSelectDialer_Click;
            btnCall.Click += btnCall_Click;
            btnFlashLightning.Click += btnFlashLightning_Click;
            btnPhoneBookRemove.Click += btnPhoneBookRemove_Click;
            btnPhoneBookAdd.Click += btnPhoneBookAdd_Click;
            btnPhoneBookEdit.Click += btnPhoneBookEdit_Click;
            btnPhoneBookCancel.Click += btnPhoneBookCancel_Click;
            btnPhoneDone.Click += btnPhoneBookDone_Click;
            txtBoxSearchPhoneBook.GotFocus += txtBoxSearchPhoneBook_GotFocus;
            txtBoxSearchPhoneBook.LostFocus += txtBoxSearch_LostFocus;
            btnCallLogClear.Click += btnCallLogClear_Click;
            btnCallLogDone.Click += btnCallLogDone_Click;
            btnCallLogEdit.Click += btnCallLogEdit_Click;
            txtBoxSearchCallLog.GotFocus += txtBoxSearchPhoneBook_GotFocus;
            txtBoxSearchCallLog.LostFocus += txtBoxSearch_LostFocus;
            btnSettingsBack.Click += btnSettingsBack_Click;
            btnEditConnectionCancel.Click += btnEditConnectionCancel_Click;
            btnConnectionEdit.Click += btnEditModeConnection_Click;
            btnConnectionDone.Click += btnEditConnectionDone_Click;
            btnConnectionSave.Click += btnSettingsConnectionSave_Click;
            btnSortByForConnection.Click += ConnectionSortClick;
            btnSettingsPhoneBookImport.Click += btnSettingsPhoneBookImport_Click;
            btnSettingsPhoneBookExport.Click += btnSettingsPhoneBookExport_Click;
            btnSettingsPassSet.Click += btnSettingsPassSet_Click;
            txtbSettingsConfirmPass.KeyUp += txtbSettingsConfirmPass_KeyUp;
            btnSettingsConnectionImport.Click += btnSettingsConnectionImport_Click;
            btnSettingsConnectionExport.Click += btnSettingsConnectionExport_Click;
            rbUseSpeakerGroup.Click += rbUseSpeakerGroup_Click;
            txbSpeakerGroupName.TextChanged += txbSpeakerGroupName_TextChanged;
            rbUseMicroGroup.Click += rbUseMicroGroup_Click;
            txbMicroGroupName.TextChanged += txbMicroGroupName_TextChanged;
            btnCaptionUserCustomActionAdd.Click += btnCaptionUserCustomActionAdd_Click;
            btnCaptionUserCustomActionCancel.Click += btnCaptionUserCustomActionCancel_Click;
            cvnCallForwardingBack.Click += cvnCallForwardingBackClick;
            btnSettingsForwardingUpdate.Click += btnSettingsForwardingUpdate_Click;
            btnSettingsForwardingSelect.Click += btnSettingsForwardingSelect_Click;
            // The hold button goes to a handler covering answer, hold and resume, so that one
            // button serves more than one call state.
            btnHold.Click += btnAnswerHoldResume_Click;
            btnTransfer.Click += btnTransfer_Click;
            btnConference.Click += btnConference_Click;
            btnEndCall.Click += btnRejectCancelEndCall_Click;
            btnNewCall.Click += btnNewCall_Click;
            btnKeyPad.Click += btnKeyPad_Click;
            // The Telco end-call and keypad buttons reuse the same handlers as the regular ones,
            // so both layouts act identically.
            btnEndCallTelco.Click += btnRejectCancelEndCall_Click;
            btnKeyPadTelco.Click += btnKeyPad_Click;
            btnFavorites.Click += btnFavorites_Click;
            btnDialer.Click += btnDialer_Click;
            btnPhoneBook.Click += btnPhoneBook_Click;
            btnHistory.Click += btnHistory_Click;
            // btnSettings2 is wired to btnSettings_Click, and no other control in this method uses
            // that handler.
            btnSettings2.Click += btnSettings_Click;
        }
    }
}
