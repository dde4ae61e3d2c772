/*
 * Drives the main window's in-call soft keys for a phone box reached over a socket.
 * UpdateSoftKeysButtons turns one call's line-party state into enabled flags, captions and images.
 * The click handlers read the selected call's state and send key commands, built by CmdProvider,
 * through _BoxManager. They share _lstActiveCalls, _activeCallSelectedItem and _activeConnection,
 * so the labels set for a state match the commands sent for it. Connect resets the UI and opens
 * the socket, and prepareDateTimeFormat builds the date-time format string from settings.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Sets each soft key's enabled flag, caption and sometimes image from one call's state.
        /// The hold key doubles as HOLD, RESUME or ANSWER, and the end key as END CALL, REJECT or
        /// CANCEL. The click handlers below switch on the same states, so a caption set here should
        /// match the command its handler sends for that state.
        /// </summary>
        private void UpdateSoftKeysButtons(ActiveCall item)
        {
            // A null call leaves every button exactly as it was.
            if (item == null)
                return;
            // Most cases write all six enabled flags. Any caption a case does not set keeps its
            // previous text; for example, enTRANSFER_ACTIVE sets only END CALL and COMPLETE.
            switch (item.EnLinePartyState)
            {
                // No property is touched for these states, so the buttons keep the flags and
                // captions from the previous update.
                case LinePartyState.enIDLE:
                case LinePartyState.enTRANSFERRING_DIAL_TONE:
                case LinePartyState.enTRANSFERRING_DIALING:
                case LinePartyState.enBLIND_TRANSFERRING_DIAL_TONE:
                case LinePartyState.enBLIND_TRANSFERRING_DIALING:
                case LinePartyState.enNOTINITIALIZED:
                case LinePartyState.enCFW:
                    //All softkeys unavailable
                    break;
                // While dialing, only END CALL is usable. Hold is forced back to its HOLD caption
                // and unpressed look, in case the previous state left it as RESUME or ANSWER.
                case LinePartyState.enDIAL_TONE:
                case LinePartyState.enDIALING:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentText(btnEndCall, "END CALL");
                    break;
                // Ringing enables only the end key and resets every caption, undoing any COMPLETE,
                // CANCEL, REJECT or RESUME captions left by earlier states.
                case LinePartyState.enRINGING:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentText(btnTransfer, "TRANSFER");
                    UpdateButtonContentText(btnConference, "CONFERENCE");
                    UpdateButtonContentText(btnEndCall, "END CALL");
                    UpdateButtonContentText(btnNewCall, "NEW CALL");
                    UpdateButtonContentText(btnKeyPad, "KEYPAD");
                    break;
                case LinePartyState.enBUSY:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    UpdateButtonContentText(btnTransfer, "TRANSFER");
                    UpdateButtonContentText(btnConference, "CONFERENCE");
                    UpdateButtonContentText(btnEndCall, "END CALL");
                    UpdateButtonContentText(btnNewCall, "NEW CALL");
                    UpdateButtonContentText(btnKeyPad, "KEYPAD");
                    break;
                case LinePartyState.enACTIVE:
                    // Counts the calls for which IsCallInProgress returns true; a count of two or
                    // more enables the conference key. For example, three listed calls with two in
                    // progress give 2 and an enabled key, while one in progress gives 1 and a
                    // disabled key.
                    int iActiveCallsCount = 0;

                    foreach (ActiveCall call in _lstActiveCalls)
                    {
                        if (call.IsCallInProgress())
                            iActiveCallsCount++;
                    }

                    // Transfer, hold and new call are enabled only when a connection exists and
                    // its phone type is enVoIP. On a telco line in the active state they show
                    // disabled, while keypad and end call stay enabled.
                    bool bTransfer = _activeConnection != null && (_activeConnection.PhoneType == DialerPhoneType.enVoIP);

                    btnTransfer.IsEnabled = bTransfer;
                    btnHold.IsEnabled = bTransfer;

                    btnNewCall.IsEnabled = bTransfer;
                    btnKeyPad.IsEnabled = true;
                    btnEndCall.IsEnabled = true;

                    if (iActiveCallsCount >= 2)
                    {
                        btnConference.IsEnabled = true;
                    }
                    else
                    {
                        btnConference.IsEnabled = false;
                    }

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentText(btnTransfer, "TRANSFER");
                    UpdateButtonContentText(btnConference, "CONFERENCE");
                    UpdateButtonContentText(btnEndCall, "END CALL");
                    UpdateButtonContentText(btnNewCall, "NEW CALL");
                    UpdateButtonContentText(btnKeyPad, "KEYPAD");

                    //telco support
                    UpdateButtonContentText(btnEndCallTelco, "END CALL");
                    // The separate telco end button and telco keypad are set only in this state
                    // and in enINCOMING; every other state leaves them untouched.
                    UpdateButtonContentImage(btnEndCallTelco, "ic_bb_endcall_normal.png");

                    btnKeyPadTelco.IsEnabled = true;
                    break;
                // On hold, the hold key becomes RESUME with the pressed look and the resume image,
                // and end call and keypad are disabled. New call is enabled so another call can be
                // placed while this one waits.
                case LinePartyState.enHOLD:
                    {
                        btnTransfer.IsEnabled = false;
                        btnHold.IsEnabled = true;
                        btnKeyPad.IsEnabled = false;
                        btnEndCall.IsEnabled = false;
                        btnNewCall.IsEnabled = true;

                        // iActiveCallsCount is declared in the enACTIVE section. A switch-section
                        // variable is in scope for the whole switch but is not definitely assigned
                        // here, so it must be reset to 0 before counting.
                        iActiveCallsCount = 0;

                        foreach (ActiveCall call in _lstActiveCalls)
                        {
                            if (call.IsCallInProgress())
                                iActiveCallsCount++;
                        }

                        if (iActiveCallsCount >= 2)
                        {
                            btnConference.IsEnabled = true;
                        }
                        else
                        {
                            btnConference.IsEnabled = false;
                        }

                        // For enHOLD, btnAnswerHoldResume_Click sends a party command with this
                        // call's ID, which is the action the RESUME caption stands for.
                        UpdateButtonContentText(btnHold, "RESUME");
                        SetSoftKeyButtonState(btnHold, true);
                        UpdateButtonContentImage(btnHold, "ic_call_resume.png");
                        break;
                    }

                // An incoming call turns the hold key into ANSWER and the end key into REJECT.
                // btnAnswerHoldResume_Click sends the party command and
                // btnRejectCancelEndCall_Click sends the reject command for this state.
                case LinePartyState.enINCOMING:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = true;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "ANSWER");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentImage(btnHold, "ic_bb_newcall_normal.png");
                    UpdateButtonContentText(btnEndCall, "REJECT");

                    //telco support
                    UpdateButtonContentText(btnEndCallTelco, "ANSWER");
                    UpdateButtonContentImage(btnEndCallTelco, "ic_bb_newcall_normal.png");
                    btnKeyPadTelco.IsEnabled = false;
                    break;
                // Call-setup states, including the assigned and blind transferring setups, allow
                // only END CALL.
                case LinePartyState.enINPROCESS:
                case LinePartyState.enTRANSFERRING_INPROCESS:
                case LinePartyState.enBLIND_TRANSFERRING_INPROCESS:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentText(btnEndCall, "END CALL");
                    break;
                // In a conference, btnAnswerHoldResume_Click sends a bare hold command.
                // btnRejectCancelEndCall_Click sends a hook command rather than a per-call party
                // command.
                case LinePartyState.enCONFERENCE:
                    {
                        btnTransfer.IsEnabled = false;
                        btnHold.IsEnabled = true;
                        btnKeyPad.IsEnabled = true;
                        btnEndCall.IsEnabled = true;
                        btnNewCall.IsEnabled = true;

                        // Same count as in enACTIVE: the conference key stays usable only while at
                        // least two calls are in progress, so further held calls can be merged.
                        iActiveCallsCount = 0;

                        foreach (ActiveCall call in _lstActiveCalls)
                        {
                            if (call.IsCallInProgress())
                                iActiveCallsCount++;
                        }

                        if (iActiveCallsCount >= 2)
                        {
                            btnConference.IsEnabled = true;
                        }
                        else
                        {
                            btnConference.IsEnabled = false;
                        }

                        UpdateButtonContentText(btnHold, "HOLD");
                        SetSoftKeyButtonState(btnHold, false);
                        UpdateButtonContentText(btnEndCall, "END CALL");
                        UpdateButtonContentText(btnConference, "CONFERENCE");
                        UpdateButtonContentText(btnNewCall, "NEW CALL");
                        break;
                    }

                // A held conference disables the conference key however many calls are in
                // progress; only RESUME and NEW CALL are offered.
                case LinePartyState.enCONFERENCE_HOLD:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = true;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = false;
                    btnNewCall.IsEnabled = true;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "RESUME");
                    SetSoftKeyButtonState(btnHold, true);
                    UpdateButtonContentImage(btnHold, "ic_call_resume.png");
                    UpdateButtonContentText(btnNewCall, "NEW CALL");
                    break;
                // Every key starts disabled here.
                case LinePartyState.enTRANSFER_HOLD:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = false;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);

                    // End call is re-enabled only when the list holds exactly one call; with none,
                    // or with two or more, it stays disabled.
                    if (_lstActiveCalls.Count == 1)
                        btnEndCall.IsEnabled = true;
                    break;
                // In the transfer states the transfer key is relabelled COMPLETE.
                // btnTransfer_Click sends the plain transfer command, without the popup, for any
                // state other than enACTIVE.
                case LinePartyState.enTRANSFER_ACTIVE:
                    btnTransfer.IsEnabled = true;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnEndCall, "END CALL");
                    UpdateButtonContentText(btnTransfer, "COMPLETE");
                    break;
                case LinePartyState.enTRANSFERRING_RINGING:
                    btnTransfer.IsEnabled = true;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    // While the transfer target rings, the end key reads CANCEL.
                    // btnRejectCancelEndCall_Click sends the party command with this call's ID for
                    // this state.
                    UpdateButtonContentText(btnEndCall, "CANCEL");
                    UpdateButtonContentText(btnTransfer, "COMPLETE");
                    break;
                // With a busy target the transfer cannot be completed, only cancelled.
                case LinePartyState.enTRANSFERRING_BUSY:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnEndCall, "CANCEL");
                    break;
                case LinePartyState.enTRANSFERRING_ACTIVE:
                    btnTransfer.IsEnabled = true;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentText(btnTransfer, "COMPLETE");
                    UpdateButtonContentText(btnEndCall, "CANCEL");
                    break;
                // A held transfer shows both RESUME and COMPLETE. The resume path in
                // btnAnswerHoldResume_Click first holds one listed call that is not already on
                // hold.
                case LinePartyState.enTRANSFERRING_HOLD:
                    btnTransfer.IsEnabled = true;
                    btnHold.IsEnabled = true;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "RESUME");
                    SetSoftKeyButtonState(btnHold, true);
                    UpdateButtonContentText(btnTransfer, "COMPLETE");
                    UpdateButtonContentText(btnEndCall, "CANCEL");
                    break;
                // The blind-transfer states never enable the transfer key, so no COMPLETE step is
                // offered; only CANCEL is available.
                case LinePartyState.enBLIND_TRANSFER_HOLD:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;
                    btnEndCall.IsEnabled = true;

                    UpdateButtonContentText(btnEndCall, "CANCEL");
                    break;
                // Captions are reset to their defaults, except that the end key reads CANCEL.
                case LinePartyState.enBLIND_TRANSFERRING_RINGING:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentText(btnTransfer, "TRANSFER");
                    UpdateButtonContentText(btnConference, "CONFERENCE");
                    UpdateButtonContentText(btnEndCall, "CANCEL");
                    UpdateButtonContentText(btnNewCall, "NEW CALL");
                    UpdateButtonContentText(btnKeyPad, "KEYPAD");
                    break;
                case LinePartyState.enBLIND_TRANSFERRING_BUSY:
                    btnTransfer.IsEnabled = false;
                    btnHold.IsEnabled = false;
                    btnKeyPad.IsEnabled = false;
                    btnEndCall.IsEnabled = true;
                    btnNewCall.IsEnabled = false;
                    btnConference.IsEnabled = false;

                    UpdateButtonContentText(btnHold, "HOLD");
                    SetSoftKeyButtonState(btnHold, false);
                    UpdateButtonContentText(btnTransfer, "TRANSFER");
                    UpdateButtonContentText(btnConference, "CONFERENCE");
                    UpdateButtonContentText(btnEndCall, "CANCEL");
                    UpdateButtonContentText(btnNewCall, "NEW CALL");
                    UpdateButtonContentText(btnKeyPad, "KEYPAD");
                    break;
                // Any state not listed leaves the buttons as they are.
                default:
                    break;
            }
        }

        /// <summary>
        /// Handler for the hold key under all its captions, switching on the selected call's state.
        /// For incoming, held, held-conference and held-transfer calls it sends a party command
        /// with the call's ID to answer or resume. For active, conference and transferring-active
        /// calls it sends a bare hold command. Exceptions from the sends are logged and swallowed,
        /// so a failed command leaves the UI unchanged.
        /// </summary>
        private void btnAnswerHoldResume_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no selected call, nothing is sent.
                if (_activeCallSelectedItem != null)
                {
                    switch (_activeCallSelectedItem.EnLinePartyState)
                    {
                        case LinePartyState.enINCOMING:
                            // Before answering, when more than one call is listed, the first call
                            // found in any state other than enHOLD triggers a single hold command,
                            // which carries no call ID. The loop then stops, so at most one hold
                            // is sent.
                            if (_lstActiveCalls.Count > 1)
                            {
                                foreach (ActiveCall call in _lstActiveCalls)
                                {
                                    if (call.EnLinePartyState != LinePartyState.enHOLD)
                                    {
                                        // Execute hold on active call
                                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                        // Blocks the calling thread for 200 ms, so the hold goes
                                        // out well ahead of the answer command that follows.
                                        Thread.Sleep(200);
                                        break;
                                    }
                                }
                            }
                            // Execute answer on ringing call
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            break;
                        // The hold command takes no call ID.
                        case LinePartyState.enACTIVE:
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                            break;
                        // Resuming repeats the hold-first pattern used for answering. With more
                        // than one listed call, one hold is sent for the first call not on hold,
                        // then after 200 ms the party command with this call's ID follows.
                        case LinePartyState.enHOLD:
                            if (_lstActiveCalls.Count > 1)
                            {
                                foreach (ActiveCall call in _lstActiveCalls)
                                {
                                    if (call.EnLinePartyState != LinePartyState.enHOLD)
                                    {
                                        // Execute hold on active call
                                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                        Thread.Sleep(200);
                                        break;
                                    }
                                }
                            }
                            // Execute resume on on hold call
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            break;
                        case LinePartyState.enCONFERENCE:
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                            break;
                        // Same pattern for a held conference; the party command carries the
                        // selected call's ID.
                        case LinePartyState.enCONFERENCE_HOLD:
                            if (_lstActiveCalls.Count > 1)
                            {
                                foreach (ActiveCall call in _lstActiveCalls)
                                {
                                    if (call.EnLinePartyState != LinePartyState.enHOLD)
                                    {
                                        // Execute hold on active call
                                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                        Thread.Sleep(200);
                                        break;
                                    }
                                }
                            }
                            // Execute resume on conference in hold call
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            break;
                        // A transferring-active call is put on hold with a bare hold command.
                        case LinePartyState.enTRANSFERRING_ACTIVE:
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                            break;
                        // Resumes a held transfer call the same way as a held call.
                        case LinePartyState.enTRANSFERRING_HOLD:
                            if (_lstActiveCalls.Count > 1)
                            {
                                foreach (ActiveCall call in _lstActiveCalls)
                                {
                                    if (call.EnLinePartyState != LinePartyState.enHOLD)
                                    {
                                        // Execute hold on active call
                                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                        Thread.Sleep(200);
                                        break;
                                    }
                                }
                            }
                            // Execute resume on transferring call in hold
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            break;
                        // Unhandled states send nothing and log the state description as a
                        // warning.
                        default:
                            _logger.LogWarningMessage("btnHold click. Don't know how to handle for this state: " + EnumEx.GetDescription(_activeCallSelectedItem.EnLinePartyState));
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged only and does not propagate to the WPF event handler
                // caller.
                _logger.LogException(ex);
            }
        }

        /// <summary>
        /// Handler for the end key (END CALL, REJECT or CANCEL). On a VoIP connection it acts on
        /// the selected call by state. On any other phone type it acts on the first listed call and
        /// sends a hook command whose suffix depends on whether that call is incoming.
        /// </summary>
        private void btnRejectCancelEndCall_Click(object sender, RoutedEventArgs e)
        {
            // The branch is chosen from the connection's phone type before the selected call is
            // looked at.
            if (_activeConnection.PhoneType == DialerPhoneType.enVoIP)
            {
                if (_activeCallSelectedItem != null)
                {
                    switch (_activeCallSelectedItem.EnLinePartyState)
                    {
                        // An incoming call is rejected with the reject command followed by the
                        // call's ID.
                        case LinePartyState.enINCOMING:
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyRejectCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            break;
                        // For all these states, ending or cancelling sends the party command with
                        // the call's ID, the same command btnAnswerHoldResume_Click uses to answer
                        // or resume.
                        case LinePartyState.enRINGING:
                        case LinePartyState.enBUSY:
                        case LinePartyState.enACTIVE:
                        case LinePartyState.enTRANSFER_HOLD:
                        case LinePartyState.enTRANSFER_ACTIVE:
                        case LinePartyState.enTRANSFERRING_RINGING:
                        case LinePartyState.enTRANSFERRING_BUSY:
                        case LinePartyState.enTRANSFERRING_ACTIVE:
                        case LinePartyState.enBLIND_TRANSFER_HOLD:
                        case LinePartyState.enBLIND_TRANSFERRING_RINGING:
                        case LinePartyState.enBLIND_TRANSFERRING_BUSY:
                        case LinePartyState.enINPROCESS:
                        case LinePartyState.enTRANSFERRING_INPROCESS:
                        case LinePartyState.enBLIND_TRANSFERRING_INPROCESS:
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            break;
                        // A conference is ended with a hook command that carries no ID.
                        case LinePartyState.enCONFERENCE:
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyHookCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                            break;
                        default:
                            _logger.LogWarningMessage("btnEndCall click. Don't know how to handle for this state: " + EnumEx.GetDescription(_activeCallSelectedItem.EnLinePartyState));
                            break;
                    }
                }
            }
            else
            {
                // Non-VoIP lines look only at the first entry of _lstActiveCalls. The suffix is "
                // 1" when that call is incoming and " 0" in every other state.
                // UpdateSoftKeysButtons captions the telco end button ANSWER in the incoming state
                // and END CALL when active.
                switch (_lstActiveCalls[0].EnLinePartyState)
                {
                    case LinePartyState.enINCOMING:
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHookCmd(1, DialerPhoneType.enTelco) + " 1", bCheckKey: true);
                        break;
                    default:
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyHookCmd(1, DialerPhoneType.enTelco) + " 0", bCheckKey: true);
                        break;
                }

            }
        }

        /// <summary>
        /// Starts an extra call. It asks the box manager for a free party line, marks the user
        /// action as adding a call, holds the current call and then opens the new party line.
        /// </summary>
        private void btnNewCall_Click(object sender, RoutedEventArgs e)
        {
            int iNewCallParty = -1;

            iNewCallParty = _BoxManager.GetFreePartyLineNumber(); // return -1 if no more slots
            // GetFreePartyLineNumber is noted as returning -1 when no slot is free. The test also
            // rejects 0, so only a positive party number leads to any command being sent.
            if (iNewCallParty > 0)
            {
                // The flag on _BoxManager already reads enAddCall before the first of the two
                // commands is sent.
                _BoxManager.EnCustomUserUIaction = CustomUserUIactions.enAddCall;

                // Execute hold on active call
                _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);

                // Here the party command carries the free party line number, not a call ID.
                _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + iNewCallParty, bCheckKey: true);


            }
        }

        /// <summary>
        /// Merges calls into a conference according to the selected call's state. If a held
        /// conference is present, that conference is brought back and merged into; otherwise held
        /// calls are merged directly. Each merge is a conference command naming a call ID, followed
        /// by a bare conference command.
        /// </summary>
        private void btnConference_Click(object sender, RoutedEventArgs e)
        {
            if (_activeCallSelectedItem != null)
            {
                switch (_activeCallSelectedItem.EnLinePartyState)
                {
                    case LinePartyState.enACTIVE:
                        // Check if there is any other conference call in hold
                        bool bConferenceIsInHold = false;
                        // The 1-based position of the held conference, used below to resume it.
                        int iMyCidId = 1;
                        // Finds the first call in enCONFERENCE_HOLD; iMyCidId rises by one for
                        // each call passed over. For example, with [A enHOLD, B enCONFERENCE_HOLD,
                        // C enACTIVE] the loop passes A (iMyCidId becomes 2) and stops at B, so
                        // _lstActiveCalls[iMyCidId - 1] is B. When none is found, iMyCidId ends at
                        // Count + 1, but it is then not used.
                        foreach (ActiveCall call in _lstActiveCalls)
                        {
                            if (call.EnLinePartyState == LinePartyState.enCONFERENCE_HOLD)
                            {
                                bConferenceIsInHold = true;
                                break;
                            }
                            ++iMyCidId;
                        }
                        if (bConferenceIsInHold)
                        {
                            // Merge active call with conference call in hold, first merge active call
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                            // Resumes the held conference by its ID after the hold. Then a
                            // conference command names the selected call and a bare conference
                            // command follows, merging it.
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _lstActiveCalls[iMyCidId - 1].ID, bCheckKey: true);
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);

                            // Every other held call is then merged too, each with its own pair of
                            // conference commands, using the states as they are read from the list
                            // here.
                            foreach (ActiveCall call in _lstActiveCalls)
                            {
                                if (call.EnLinePartyState == LinePartyState.enHOLD && call.ID != _activeCallSelectedItem.ID)
                                {
                                    // merge conference call in hold with end party
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP) + " " + call.ID, bCheckKey: true);
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                }
                            }
                        }
                        else
                        {
                            // Without a held conference, each held call in the list is merged into
                            // the active call with one pair of commands; if no call is held,
                            // nothing is sent.
                            foreach (ActiveCall call in _lstActiveCalls)
                            {
                                if (call.EnLinePartyState == LinePartyState.enHOLD)
                                {
                                    // Direct merge active call with call in hold
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP) + " " + call.ID, bCheckKey: true);
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                }
                            }
                        }
                        break;
                    // A running conference absorbs every held call in the list the same way.
                    case LinePartyState.enCONFERENCE:
                        foreach (ActiveCall call in _lstActiveCalls)
                        {
                            if (call.EnLinePartyState == LinePartyState.enHOLD)
                            {
                                // Direct merge conference call with call in hold
                                _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP) + " " + call.ID, bCheckKey: true);
                                _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                            }
                        }
                        break;
                    case LinePartyState.enHOLD:
                        // Check if there is any other conference call in hold
                        bool bConfenceIsInHold = false;
                        // iMyCid starts at 1 and rises once for each call passed over, so it ends
                        // at the 1-based position of the first held conference.
                        int iMyCid = 1;
                        foreach (ActiveCall call in _lstActiveCalls)
                        {
                            if (call.EnLinePartyState == LinePartyState.enCONFERENCE_HOLD)
                            {
                                bConfenceIsInHold = true;
                                break;
                            }
                            ++iMyCid;
                        }
                        if (bConfenceIsInHold)
                        {
                            // Execute resume on conference in hold call
                            string sCmd = CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + iMyCid;
                            _BoxManager._Socket_SendMessage(sCmd, bCheckKey: true);
                            // merge active call with conference call in hold, first merge active call
                            sCmd = CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID;
                            _BoxManager._Socket_SendMessage(sCmd, bCheckKey: true);
                            // Merge the call you have just unholded
                            sCmd = CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP);
                            _BoxManager._Socket_SendMessage(sCmd, bCheckKey: true);

                            // The remaining held calls, other than the selected one, are then
                            // merged one by one.
                            foreach (ActiveCall call in _lstActiveCalls)
                            {
                                if (call.EnLinePartyState == LinePartyState.enHOLD && call.ID != _activeCallSelectedItem.ID)
                                {
                                    // merge conference call in hold with extra call in hold
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP) + " " + call.ID, bCheckKey: true);
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                }
                            }

                        }
                        else
                        {
                            // No held conference: if any listed call is active, one hold command
                            // is sent followed by a 200 ms pause, so the selected call can then be
                            // resumed by its ID.
                            foreach (ActiveCall call in _lstActiveCalls)
                            {
                                if (call.EnLinePartyState == LinePartyState.enACTIVE)
                                {
                                    // Execute hold on active call because we need to active other call
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyHoldCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                    Thread.Sleep(200);
                                    break;
                                }
                            }
                            // Execute resume on hold call
                            _BoxManager._Socket_SendMessage(CmdProvider.getKeyPartyCmd(1, DialerPhoneType.enVoIP) + " " + _activeCallSelectedItem.ID, bCheckKey: true);
                            // After the resume, every other held call is merged in. The selected
                            // call is excluded by ID because it was in enHOLD when this handler
                            // started.
                            foreach (ActiveCall call in _lstActiveCalls)
                            {
                                if (call.EnLinePartyState == LinePartyState.enHOLD && call.ID != _activeCallSelectedItem.ID)
                                {
                                    // Direct merge active call with call in hold
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP) + " " + call.ID, bCheckKey: true);
                                    _BoxManager._Socket_SendMessage(CmdProvider.getKeyConferenceCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                                }
                            }
                        }
                        break;
                    // Other states send nothing and log a warning.
                    default:
                        _logger.LogWarningMessage("btnConference_Click. Don't know how to handle for this state: " + EnumEx.GetDescription(_activeCallSelectedItem.EnLinePartyState));
                        break;
                }
            }
        }

        // transfer =========================================

        private void btnTransfer_Click(object sender, RoutedEventArgs e)
        {
            // Only an active call opens the transfer-type popup. For every other state a plain
            // transfer command is sent directly, and that is what COMPLETE triggers in the
            // transferring states.
            if (_activeCallSelectedItem.EnLinePartyState == LinePartyState.enACTIVE)
            {
                // Controls are dimmed to 30% opacity while the modal popup is open. They are
                // restored to full opacity afterwards, whether or not the user confirmed.
                cnvPhoneControls.Opacity = 0.3;
                TransferTypePopup transferTypePopup = new TransferTypePopup();
                transferTypePopup.Owner = this;
                if (transferTypePopup.ShowDialog() == true)
                {
                    // The chosen type is stored in _enTransferType and mirrored into the box
                    // manager's action flag (assigned or blind) before the matching transfer
                    // command is sent.
                    _enTransferType = transferTypePopup.EnTransferType;
                    _BoxManager.EnCustomUserUIaction = _enTransferType == TransferType.enAssigned ? CustomUserUIactions.enAssignedTransfer :
                                                                                               CustomUserUIactions.enBlindTransfer;

                    if (_enTransferType == TransferType.enAssigned)
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyTransferCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
                    else
                        _BoxManager._Socket_SendMessage(CmdProvider.getKeyBlindTransferCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);

                }

                cnvPhoneControls.Opacity = 1;
            }
            else
            {
                _BoxManager._Socket_SendMessage(CmdProvider.getKeyTransferCmd(1, DialerPhoneType.enVoIP), bCheckKey: true);
            }
        }


        private void btnKeyPad_Click(object sender, RoutedEventArgs e)
        {
            cnvPhoneControls.Opacity = 0.3;
            // The keypad opens as a modal window owned by this one and receives the box manager
            // and the connection's phone type; controls stay dimmed until it closes.
            KeyPadWindow keyPad = new KeyPadWindow(_BoxManager, _activeConnection.PhoneType);
            keyPad.Owner = this;
            keyPad.ShowDialog();
            cnvPhoneControls.Opacity = 1;
        }

        /// <summary>
        /// Resets the UI and call state for the current connection, then opens the socket. The call
        /// list is cleared and AddNewLine(5) is called on the box manager before connecting. An
        /// offline connection is shown as connected first, but the socket attempt below runs for
        /// every connection. Its result sets IsConnected and, on failure, the room label.
        /// </summary>
        private void Connect()
        {
            //Display as needed
            if(_activeConnection.PhoneType == DialerPhoneType.enTelco)
                btnCallForwarding.Width = 0;
            else
                btnCallForwarding.Width = 30;

            lblNotConnected.Visibility = Visibility.Hidden;
            _isInChangeConnection = false;
            if (_activeConnection != null)
            {
                // The indicator starts as not registered with no proxy defined, until a later
                // result updates it.
                UpdateIndicator(_activeConnection.PhoneType, false, LineRegistryStatus.enNoProxyDefined);
            }

            btnNavigateHome.Visibility = Visibility.Visible;

            // _bIsConnected is cleared here and set again in this method only by the offline
            // branch.
            _bIsConnected = false;

            ((Image)btnCallForwarding.Template.FindName("image", btnCallForwarding)).Source =
                ConvertBitmap(Properties.Resources.Forward_64);

            // The room label shows the connecting text unless the offline branch or a failed
            // connect replaces it below.
            lblRoomName.Text = Properties.Resources.sResConnectionConnecting;
            lblRoomNumber.Content = "";

            _bSettingsClicked = false;
            EnableTabButtons();
            // The list is cleared rather than replaced, so the same list instance is kept.
            if (_lstActiveCalls != null)
            {
                _lstActiveCalls.Clear();
            }
            _BoxManager.AddNewLine(5);
            // For the offline address, the UI goes straight to the idle screen, with the
            // favourites tab active and keyboard focus on the phone number field.
            if (_activeConnection.ConnectionIP == OfflineIP)
            {
                UpdateIndicator(_activeConnection.PhoneType, true, LineRegistryStatus.enNoProxyDefined);
                _activeConnection.IsConnected = true;
                _bIsConnected = true;
                lblRoomName.Text = Properties.Resources.sResConnectionOffline;
                btnNavigateHome.Visibility = Visibility.Visible;
                btnCallForwarding.Visibility = Visibility.Visible;
                ShowIdleCanvas();
                SetFavouriteTabActive();
                Keyboard.Focus(lblPhoneNumber);
            }
            // This also runs for offline connections. A failed connect sets the disconnected label
            // and IsConnected to false, overwriting what the offline branch set.
            if (!_BoxManager._Socket_Connect(_activeConnection))
            {
                lblRoomName.Text = Properties.Resources.sResConnectionDisconnected;
                UpdateIndicator(_activeConnection.PhoneType, false, LineRegistryStatus.enNoProxyDefined);
                _activeConnection.IsConnected = false;
            }
            else
            {
                _activeConnection.IsConnected = true;
            }


            // Both connection list views are rebound to _lstConnections and refreshed, so they
            // show the IsConnected value just written.
            lstviewConnections.ItemsSource = _lstConnections;
            lstviewConnections2.ItemsSource = _lstConnections;

            lstviewConnections.Items.Refresh();
            lstviewConnections2.Items.Refresh();
        }

        /// <summary>
        /// Builds _sDateTimeFormat, a .NET custom date-time format string, from the date and time
        /// format settings. The date part ends in a space and the time part is appended after it;
        /// for example, enDateFormat3 with enTimeFormat3 gives "dd/MM/yyyy HH:mm".
        /// </summary>
        private void prepareDateTimeFormat()
        {
            try
            {
                // Reset first, so repeated calls do not keep appending to the previous result. An
                // unlisted date format leaves only the time part.
                _sDateTimeFormat = "";
                switch (_Settings.EnDateFormat)
                {
                    case DateFormat.enDateFormat1:
                        {
                            _sDateTimeFormat = "dddd, MMMM dd, yyyy ";
                            break;
                        }
                    case DateFormat.enDateFormat2:
                        {
                            _sDateTimeFormat = "dddd, dd MMMM, yyyy ";
                            break;
                        }
                    case DateFormat.enDateFormat3:
                        {
                            _sDateTimeFormat = "dd/MM/yyyy ";
                            break;
                        }
                    case DateFormat.enDateFormat4:
                        _sDateTimeFormat = "dd/MM/yy ";
                        break;
                    case DateFormat.enDateFormat5:
                        _sDateTimeFormat = "MM/dd/yyyy ";
                        break;
                    case DateFormat.enDateFormat6:
                        _sDateTimeFormat = "MM/dd/yy ";
                        break;
                }

                // hh with tt is the 12-hour clock with an AM/PM designator, and HH is the 24-hour
                // clock. An unlisted time format leaves the date part with its trailing space.
                switch (_Settings.EnTimeFormat)
                {
                    case TimeFormat.enTimeFormat1:
                        {
                            _sDateTimeFormat += "hh:mm tt";
                            break;
                        }
                    case TimeFormat.enTimeFormat2:
                        {
                            _sDateTimeFormat += "hh:mm:ss tt";
                            break;
                        }
                    case TimeFormat.enTimeFormat3:
                        {
                            _sDateTimeFormat += "HH:mm";
                            break;
                        }
                    case TimeFormat.enTimeFormat4:
                        {
                            _sDateTimeFormat += "HH:mm:ss";
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the method returns with whatever _sDateTimeFormat
                // held at that point.
                _logger.LogException(ex);
            }


        }

    }
}
