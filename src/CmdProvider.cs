/*
 * Builds command strings for dialer lines and turns incoming box messages into changes on Line
 * objects. Every public getter hands one of the constants to prepareCmdString, which puts the "EP
 * UA <line> " prefix in front for VoIP or the "EP TELCO_RX <line> " prefix for any other phone
 * type. The two parsers split a message on spaces and use getTokenStructures to read the header,
 * branch, leaf and value tokens; the layout depends on connection.IsEPN. They then switch on
 * branch and leaf and write into lineInfo[0] and its party list. parseBoxMessageTelco covers the
 * telco messages. parseBoxMessage covers messages whose connection name matches _sVoipEPT or the
 * telco VoIP label, and uses parseLinePartyStates, ParseCallParty and ParseCallerID for compound
 * values.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LorneDex
{
    public static class CmdProvider
    {
        #region * COMMANDS
        /// <summary>
        /// Each constant holds two words, "&lt;branch&gt; &lt;leaf&gt;". These are the same branch
        /// and leaf tokens that the parsers below switch on once the line prefix is removed.
        /// </summary>
        public const String KEY_CALL = "KEY KEY_CALL";

        public const String KEY_REJECT = "KEY KEY_REJECT";

        public const String KEY_HOLD = "KEY KEY_HOLD";

        public const String KEY_TRANSFER = "KEY KEY_TRANSFER";

        public const String KEY_BLIND_TRANSFER = "KEY KEY_BLIND_TRANSFER";

        public const String KEY_CONFERENCE = "KEY KEY_CONFERENCE";

        public const String KEY_DIGIT_PRESSED = "KEY KEY_DIGIT_PRESSED";

        public const String KEY_DIGIT_RELEASED = "KEY KEY_DIGIT_RELEASED";

        public const String KEY_REDIAL = "KEY KEY_REDIAL";

        public const String KEY_PARTY = "KEY KEY_PARTY";

        public const String KEY_HOOK = "KEY KEY_HOOK";

        public const String KEY_MUTE = "KEY KEY_MUTE";

        /// <summary>
        /// The leaf sent on the wire is KEY_FORWARD, not the constant's own name.
        /// </summary>
        public const String KEY_CALL_FORWARDING = "KEY KEY_FORWARD";

        public const String KEY_DND = "KEY KEY_DO_NOT_DISTURB";

        public const String INQUIRE_REG_STATUS = "INQUIRE REG_STATUS";

        public const String INQUIRE_ACTIVE_PARTIES = "INQUIRE ACTIVE_PARTIES";

        public const String INQUIRE_CALL_FORWARDING = "INQUIRE CFW_STATUS";

        /// <summary>
        /// These strings use the INQUIRE_RESULT branch, which is the branch parseBoxMessage reads
        /// replies under. REG_STATUS and ACTIVE_PARTIES here match two of its leaves.
        /// </summary>
        public const String INQUIRE_RESULT_REG_STATUS = "INQUIRE_RESULT REG_STATUS";

        public const String INQUIRE_RESULT_ACTIVE_PARTIES = "INQUIRE_RESULT ACTIVE_PARTIES";

        public const String INQUIRE_DND_STATUS = "INQUIRE DND_STATUS";

        public const String NOTIFICATION_STATE_CHANGE = "NOTIFICATION STATE_CHANGE";

        public const String NOTIFICATION_INDICATION = "NOTIFICATION INDICATION";

        public const String NOTIFICATION_MESSAGE = "NOTIFICATION MESSAGE";

        public const String NOTIFICATION_ERROR = "NOTIFICATION ERROR";

        public const String NOTIFICATION_REG_FAILED = "NOTIFICATION REG_FAILED";

        public const String NOTIFICATION_REG_SUCCEED = "NOTIFICATION REG_SUCCEED";

        /// <summary>
        /// This one uses the ERROR branch rather than NOTIFICATION. It matches the "ERROR" /
        /// "ERR_INFO" case in parseBoxMessage.
        /// </summary>
        public const String NOTIFICATION_ERR_INFO = "ERROR ERR_INFO";

        public const String DISPLAY_NAME = "SETTINGS DISPLAY_NAME";

        public const String SPEAKER_LEVEL_MAX_GAIN = "LEVEL MAX_GAIN";

        public const String SPEAKER_LEVEL_MIN_GAIN = "LEVEL MIN_GAIN";

        #region * TELCO COMMANDS
        /// <summary>
        /// This is the telco counterpart of DISPLAY_NAME. parseBoxMessageTelco reads it back under
        /// SETTINGS / LOCAL_NUMBER.
        /// </summary>
        public const String TELCO_SETTINGS_LOCAL_NUMBER = "SETTINGS LOCAL_NUMBER";

        public const String TELCO_INQUIRE_HOOK = "INQUIRE HOOK";

        public const String TELCO_INQUIRE_OFFHOOK_DURATION = "INQUIRE OFF_HOOK_DURATION";

        public const String TELCO_INQUIRE_DIRECTION = "INQUIRE DIRECTION";

        public const String TELCO_INQUIRE_DIGITS_SINCE_OFF_HOOK = "INQUIRE DIGITS_DIALED_SINCE_OFF_HOOK";

        public const String TELCO_INQUIRE_CALLER_ID = "INQUIRE CALLER_ID";

        public const String TELCO_DIALER_HOOK_FLASH = "KEY KEY_HOOK_FLASH";

        public const String TELCO_DIALER_SPEED_DIAL = "KEY KEY_SPEED_DIAL";

        /// <summary>
        /// This has the same text as KEY_REDIAL, so the VoIP and telco redial commands differ only
        /// in their prefix.
        /// </summary>
        public const String TELCO_DIALER_REDIAL = "KEY KEY_REDIAL";

        /// <summary>
        /// This has the same text as KEY_HOOK.
        /// </summary>
        public const String TELCO_DIALER_HOOK = "KEY KEY_HOOK";

        public const String TELCO_NOTIFICATION_IN_COMMING_CALL = "NOTIFICATION INCOMMING_CALL";

        public const String TELCO_NOTIFICATION_CALLER_ID = "NOTIFICATION CALLER_ID";
        #endregion

        #endregion

        #region * Cmd Generation for Dialer
        /// <summary>
        /// Preparing command prefix
        /// </summary>
        /// <param name="iLine"></param>
        /// <param name="enType"></param>
        /// <returns></returns>
        private static String prepareCmdPrefix(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            // The result always ends with a space, so the command constant can be appended
            // directly. For example, iLine 2 with enVoIP gives "EP UA 2 ", and iLine 2 with
            // enTelco gives "EP TELCO_RX 2 ".
            StringBuilder strBldr = new StringBuilder();
            // Any phone type other than enVoIP takes the TELCO_RX branch.
            if (DialerPhoneType.enVoIP == enType)
            {
                strBldr.Append("EP UA ");
                strBldr.Append(Convert.ToString(iLine));
                strBldr.Append(" ");
            }
            else
            {
                strBldr.Append("EP TELCO_RX ");
                strBldr.Append(Convert.ToString(iLine));
                strBldr.Append(" ");
            }
            return strBldr.ToString();
            //"EP UA" + "[1]" + " + KEY KEY_CALL"
        }

        /// <summary>
        /// Joins the prefix and the command with no terminator added. For example, (3, enVoIP,
        /// KEY_HOLD) gives "EP UA 3 KEY KEY_HOLD".
        /// </summary>
        private static String prepareCmdString(int iLine, DialerPhoneType enType, String sCmd)
        {
            StringBuilder strBldr = new StringBuilder();
            strBldr.Append(prepareCmdPrefix(iLine, enType));
            strBldr.Append(sCmd);
            return strBldr.ToString();
        }

        /// <summary>
        /// The leaf depends on the phone type: DISPLAY_NAME for VoIP and LOCAL_NUMBER otherwise.
        /// These are the two settings leaves that parseBoxMessage and parseBoxMessageTelco read
        /// back.
        /// </summary>
        public static String getDisplayNameCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, (DialerPhoneType.enVoIP == enType) ? DISPLAY_NAME : TELCO_SETTINGS_LOCAL_NUMBER);
        }

        public static String getKeyCallCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_CALL);
        }

        public static String getKeyRejectCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_REJECT);
        }

        public static String getKeyHoldCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_HOLD);
        }

        public static String getKeyTransferCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_TRANSFER);
        }

        public static String getKeyBlindTransferCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_BLIND_TRANSFER);
        }

        public static String getKeyConferenceCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_CONFERENCE);
        }

        public static String getKeyDigitPressedCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_DIGIT_PRESSED);
        }

        public static String getKeyDigitReleasedCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_DIGIT_RELEASED);
        }

        public static String getKeyRedialCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            // Both arms of the conditional hold the same text, so only the prefix changes with
            // enType.
            return prepareCmdString(iLine, enType, (DialerPhoneType.enVoIP == enType) ? KEY_REDIAL : TELCO_DIALER_REDIAL);
        }

        public static String getKeyPartyCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_PARTY);
        }

        public static String getKeyHookCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_HOOK);
        }

        public static String getKeyCallForwardingCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_CALL_FORWARDING);
        }

        public static String getKeyMuteCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_MUTE);
        }

        public static String getInquireRegStatusCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, INQUIRE_REG_STATUS);
        }

        public static String getInquireDNDStatusCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, INQUIRE_DND_STATUS);
        }

        public static String getKeyDNDCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, KEY_DND);
        }

        public static String getInquireCallForwardingStatus(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, INQUIRE_CALL_FORWARDING);
        }

        public static String getInquireActivePartiesCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, INQUIRE_ACTIVE_PARTIES);
        }

        /// <summary>
        /// This and the INQUIRE_RESULT and NOTIFICATION getters below produce text in the same form
        /// as the messages parseBoxMessage consumes. For example, getInquireResultRegStatusCmd()
        /// gives "EP UA 1 INQUIRE_RESULT REG_STATUS", which is five tokens in the IsEPN layout.
        /// </summary>
        public static String getInquireResultRegStatusCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, INQUIRE_RESULT_REG_STATUS);
        }

        public static String getInquireResultActivePartiesCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, INQUIRE_RESULT_ACTIVE_PARTIES);
        }

        public static String getNotificationStateChangedCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, NOTIFICATION_STATE_CHANGE);
        }

        public static String getNotificationIndicationCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, NOTIFICATION_INDICATION);
        }

        public static String getNotificationMessageCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, NOTIFICATION_MESSAGE);
        }

        public static String getNotificationErrorCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, NOTIFICATION_ERROR);
        }

        public static String getNotificationRegFailedCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, NOTIFICATION_REG_FAILED);
        }

        public static String getNotificationRegSucceedCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, NOTIFICATION_REG_SUCCEED);
        }
        public static String getNotificationErrInfoCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enVoIP)
        {
            return prepareCmdString(iLine, enType, NOTIFICATION_ERR_INFO);
        }

        #region * DIALER TELCO
        /// <summary>
        /// Getters in this group default to enTelco, so with no arguments they produce "EP TELCO_RX
        /// 1 ...". Passing enVoIP switches them to the UA prefix.
        /// </summary>
        public static String getInquireHookStatusCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_INQUIRE_HOOK);
        }

        public static String getInquireOffHookDurationCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_INQUIRE_OFFHOOK_DURATION);
        }

        public static String getInquireDirectionCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_INQUIRE_DIRECTION);
        }

        public static String getInquireDigitsDialedSinceOffHookCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_INQUIRE_DIGITS_SINCE_OFF_HOOK);
        }

        public static String getInquireCallerIdCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_INQUIRE_CALLER_ID);
        }

        public static String getDialerHookFlashCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_DIALER_HOOK_FLASH);
        }

        public static String getDialerSpeedDialCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_DIALER_SPEED_DIAL);
        }

        public static String getDialerHookCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            // This uses KEY_HOOK, which has the same text as TELCO_DIALER_HOOK.
            return prepareCmdString(iLine, enType, KEY_HOOK);
        }

        //Notification
        public static String getNotificationIncomingCallCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_NOTIFICATION_IN_COMMING_CALL);
        }

        public static String getNotificationCallerIdCmd(int iLine = 1, DialerPhoneType enType = DialerPhoneType.enTelco)
        {
            return prepareCmdString(iLine, enType, TELCO_NOTIFICATION_CALLER_ID);
        }

        #endregion

        #endregion

        #region * Message Parser
        /// <summary>
        /// Utility function for telco line
        /// To Parse all box messages and to mutate corresponding line info
        /// </summary>
        /// <param name="sMsg"></param>
        /// <param name="lineInfo"></param>
        /// <returns></returns>
        public static Boolean parseBoxMessageTelco(String sMsg, List<Line> lineInfo, Connections connection)
        {
            Boolean bRet = false;
            String sProduct = String.Empty;
            String sConnName = String.Empty;
            String sDvcNo = String.Empty;
            String sBranch = String.Empty;
            String sLeaf = String.Empty;
            String sValue = String.Empty;

            // The message is split on single spaces. Consecutive spaces therefore produce empty
            // tokens, and those tokens count toward the length and shift later fields.
            String[] sTokens = sMsg.Split(' ');
            int iLen = sTokens.Count();

            // Needs enough tokens to reach the leaf: at least 5 in the IsEPN layout (product,
            // connection, device, branch, leaf) and at least 4 otherwise. Shorter messages return
            // false before lineInfo is touched.
            if(!( connection.IsEPN && iLen >= 5 ) && !( !connection.IsEPN && iLen >= 4 ))
            {
                return false;
            }
            
             // sValue holds only the first token after the leaf, or "" when there is none.
             getTokenStructures(sTokens, connection.IsEPN, out sProduct, out sConnName, out sDvcNo, out sBranch, out sLeaf, out sValue);

            // iStartIndex is the index just past the first value token: 6 when IsEPN (header and
            // leaf use 0-4, value is 5), 5 otherwise.
            int iStartIndex = connection.IsEPN ? 6 : 5;

            // Unlike parseBoxMessage, every telco leaf gets its full value back with single
            // spaces. For example, IsEPN tokens [EP, TELCO_RX, 1, NOTIFICATION, CALLER_ID, 01/02,
            // 10:30, 5551234, Jane, Doe] give sValue "01/02 10:30 5551234 Jane Doe".
            if (iLen > iStartIndex)
            {
                for (int i = iStartIndex; i < sTokens.Length; i++)
                {
                    sValue += " ";
                    sValue += sTokens[i];
                }
            }
            
            // Every case works on lineInfo[0] and its first party only, so both lists must hold at
            // least one entry. A branch or leaf not listed here leaves everything unchanged and
            // returns false.
            switch (sBranch)
            {
                case "SETTINGS":
                    switch (sLeaf)
                    {
                        case "LOCAL_NUMBER":
                            // The local number is stored as the line's registered name, and the
                            // name is marked as known.
                            lineInfo[0].RegisteredName = sValue;
                            lineInfo[0].IsRegnameUnknown = false;
                            bRet = true;
                            break;
                    }
                    break;

                case "KEY":
                    switch (sLeaf)
                    {
                        // KEY_CALL moves a party from NOTINITIALIZED to DIALING, or from DIAL_TONE
                        // to ACTIVE; any other state is kept. A non-empty value replaces the call
                        // party.
                        case "KEY_CALL":
                            if (LinePartyState.enNOTINITIALIZED == lineInfo[0].LstLineParties[0].EnLinePartyState)
                            {
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enDIALING;
                            }
                            else if (LinePartyState.enDIAL_TONE == lineInfo[0].LstLineParties[0].EnLinePartyState)
                            {
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enACTIVE;
                            }
                            if (!String.IsNullOrEmpty(sValue))
                            {
                                lineInfo[0].LstLineParties[0].CallParty = sValue;
                            }
                            bRet = true;
                            break;

                        case "KEY_DIGIT_RELEASED":
                            // A released digit puts any party that is not already ACTIVE into
                            // DIALING.
                            if (LinePartyState.enACTIVE != lineInfo[0].LstLineParties[0].EnLinePartyState)
                            {
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enDIALING;
                            }
                            bRet = true;
                            break;
                    }
                    break;

                case "NOTIFICATION":
                    switch (sLeaf)
                    {
                        case "RING":
                            // The state changes only on the exact value "1". bRet is set only when
                            // the party was not already INCOMING, so a repeated ring returns
                            // false.
                            if(String.Compare(sValue, "1") == 0 && LinePartyState.enINCOMING != lineInfo[0].LstLineParties[0].EnLinePartyState)
                            {
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enINCOMING;
                                bRet = true;
                            }                               
                            break;

                        case "INCOMING_CALL":
                            // With a value, "1" means INCOMING and anything else means IDLE.
                            // Without a value, a NOTINITIALIZED party becomes INCOMING and every
                            // other state drops to IDLE.
                            if (!String.IsNullOrEmpty(sValue))
                            {
                                if(String.Compare(sValue, "1") == 0)
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enINCOMING;
                                }
                                else 
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enIDLE;
                                }                                
                            }
                            else if (LinePartyState.enNOTINITIALIZED == lineInfo[0].LstLineParties[0].EnLinePartyState)
                            {
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enINCOMING;
                            }
                            else
                            {
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enIDLE;
                            }
                            bRet = true;
                            break;

                        case "HOOK":
                            // Off-hook ("1") answers an INCOMING party or completes a DIALING one
                            // by making it ACTIVE. From any other state it gives DIAL_TONE. Every
                            // other value, including an empty one, means on-hook and gives IDLE.
                            if (String.Compare(sValue, "1") == 0)
                            {
                                if (LinePartyState.enINCOMING == lineInfo[0].LstLineParties[0].EnLinePartyState)
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enACTIVE;
                                }
                                else if (LinePartyState.enDIALING == lineInfo[0].LstLineParties[0].EnLinePartyState)
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enACTIVE;
                                }
                                else
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enDIAL_TONE;
                                }
                            }
                            else
                            {
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enIDLE;
                            }
                            bRet = true;
                            break;

                        case "CALL_DURATION":
                            // A reported duration ends the call: the party becomes IDLE.
                            // Convert.ToInt32 is not guarded here, so a non-numeric value throws
                            // out of this method. An empty value only zeroes the duration.
                            if (!String.IsNullOrEmpty(sValue))
                            {
                                lineInfo[0].LstLineParties[0].LinePartyActiveDuration = Convert.ToInt32(sValue);
                                lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enIDLE;
                            }
                            else
                            {
                                lineInfo[0].LstLineParties[0].LinePartyActiveDuration = 0;
                            }
                            bRet = true;
                            break;

                        case "CALLER_ID":
                            if (!String.IsNullOrEmpty(sValue))
                            {
                                // The raw caller-ID value is reformatted by ParseCallerID before
                                // it is stored as the call party.
                                lineInfo[0].LstLineParties[0].CallParty = ParseCallerID(sValue);
                            }
                            bRet = true;
                            break;
                    }
                    break;

                    // Each INQUIRE reply also clears its own Is...Unknown flag on the line, so the
                    // answered item counts as known from then on.
                    case "INQUIRE":
                        switch (sLeaf)
                        {
                            case "HOOK":
                                // Unlike the HOOK notification, this reply never yields ACTIVE:
                                // off-hook always means DIAL_TONE and everything else means IDLE.
                                if (String.Compare(sValue, "1") == 0)
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enDIAL_TONE;
                                }
                                else
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enIDLE;
                                }
                                lineInfo[0].IsHookStatusUnknown = false;
                                bRet = true;
                                break;

                            case "OFF_HOOK_DURATION":
                                // "0" and empty both give a duration of 0. Any other value goes
                                // through Convert.ToInt32, which throws on text that is not a
                                // number.
                                if (String.Compare(sValue, "0") == 0 || String.IsNullOrEmpty(sValue))
                                {
                                    lineInfo[0].LstLineParties[0].LinePartyActiveDuration = 0;
                                }
                                else
                                {
                                    lineInfo[0].LstLineParties[0].LinePartyActiveDuration = Convert.ToInt32(sValue);
                                }
                                lineInfo[0].IsHookDurationUnknown = false;
                                bRet = true;
                                break;

                            case "DIRECTION":
                                // The direction is kept in the party's Digit field: 0 for "0" or
                                // empty, 1 for any other value.
                                if (String.Compare(sValue, "0") == 0 || String.IsNullOrEmpty(sValue))
                                {
                                    lineInfo[0].LstLineParties[0].Digit = 0;
                                }
                                else
                                {
                                    lineInfo[0].LstLineParties[0].Digit = 1;
                                }
                                lineInfo[0].IsDirectionUnknown = false;
                                bRet = true;
                                break;

                            case "DIGITS_DIALED_SINCE_OFF_HOOK":
                                // A non-zero digit string becomes the call party and puts the
                                // party in DIALING.
                                if (String.Compare(sValue, "0") != 0 && !String.IsNullOrEmpty(sValue))
                                {
                                    lineInfo[0].LstLineParties[0].CallParty = sValue;
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enDIALING;
                                }
                                // The party is then promoted to ACTIVE if it has a call party and
                                // the stored active duration is above 20. That duration comes from
                                // an earlier OFF_HOOK_DURATION or CALL_DURATION message, so
                                // message order matters. For example, duration 25 with party
                                // "5551234" gives ACTIVE.
                                if (!String.IsNullOrEmpty(lineInfo[0].LstLineParties[0].CallParty) && lineInfo[0].LstLineParties[0].LinePartyActiveDuration > 20)
                                {
                                    lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enACTIVE;
                                }
                                lineInfo[0].IsDigitsDialedSinceOffHookUnknown = false;
                                bRet = true;
                                break;

                            case "CALLER_ID":
                                // A non-empty caller ID is reformatted and stored. A party still
                                // in DIAL_TONE or DIALING is then taken as connected and becomes
                                // ACTIVE. An empty value clears the call party but keeps the
                                // state.
                                if (!String.IsNullOrEmpty(sValue))
                                {
                                    lineInfo[0].LstLineParties[0].CallParty = ParseCallerID(sValue);
                                    if (LinePartyState.enDIAL_TONE == lineInfo[0].LstLineParties[0].EnLinePartyState ||
                                        LinePartyState.enDIALING == lineInfo[0].LstLineParties[0].EnLinePartyState)
                                    {
                                        lineInfo[0].LstLineParties[0].EnLinePartyState = LinePartyState.enACTIVE;
                                    }
                                }
                                else
                                {
                                    lineInfo[0].LstLineParties[0].CallParty = String.Empty;
                                }
                                lineInfo[0].IsCallerIDUnknown = false;
                                bRet = true;
                                break;
                        }
                    break;
            }

            return bRet;
        }

        /// <summary>
        /// To Parse All Box Messages and To Mutate Corresponding Line Info
        /// </summary>
        /// <param name="sMsg"> The Box Message Received from the box</param>
        /// <param name="lineInfo">The Line Information from the Line Manager</param>
        /// <param name="iLineNumber">Line Number</param>
        /// <param name="bUpdateConnectionIndicator">To communicate with the Parent form</param>
        /// <returns>Success or Failure of the function.</returns>
        public static Boolean parseBoxMessage(String sMsg, List<Line> lineInfo, Connections connection, out int iLineNumber, out Boolean bUpdateConnectionIndicator)
        {
            Boolean bRet = false;
            // Party numbers in STATE_CHANGE values start at 1. Subtracting this constant turns
            // them into list indexes.
            int iFirstPartyNumber = 1;
            // The out values are set first so that every early return leaves them defined: line -1
            // and no indicator update.
            iLineNumber = -1;
            bUpdateConnectionIndicator = false;
            String sProduct = String.Empty;
            String sConnName = String.Empty;
            String sDvcNo = String.Empty;
            String sBranch = String.Empty;
            String sLeaf = String.Empty;
            String sValue = String.Empty;
            String sValueAppend = String.Empty;

            String[] sTokens = sMsg.Split(' ');
            int iLen = sTokens.Count();
            // Uses the same minimum token counts as parseBoxMessageTelco: 5 with IsEPN, 4 without.
            if (( connection.IsEPN && iLen < 5 ) || ( !connection.IsEPN && iLen < 4 ))
            {
                return false;
            }
            
            getTokenStructures(sTokens, connection.IsEPN, out sProduct, out sConnName, out sDvcNo, out sBranch, out sLeaf, out sValue);

            int iStartIndex = connection.IsEPN ? 6 : 5;

            // Active-party, state-change and forwarding values are ';'-separated lists that may
            // hold spaces, so all the remaining tokens go into sValue. For every other leaf the
            // extra tokens go into sValueAppend, and sValue keeps only the first value token.
            if (String.Compare("ACTIVE_PARTIES", sLeaf) == 0 || String.Compare("STATE_CHANGE", sLeaf) == 0 || String.Compare("CFW_STATUS", sLeaf) == 0)
            {
                for (int i = iStartIndex; i < sTokens.Length; i++)
                {
                    sValue += " ";
                    sValue += sTokens[i];
                }
            }
            else if (iLen > iStartIndex)
            {
                // For other leaves sValue keeps only the first value word and the rest go here.
                // For example, "EP UA 1 SETTINGS DISPLAY_NAME Jane Doe" gives sValue "Jane" and
                // sValueAppend "Doe".
                sValueAppend = sTokens[iStartIndex];
                for (int i = iStartIndex + 1; i < sTokens.Length; i++)
                {
                    sValueAppend += " ";
                    sValueAppend += sTokens[i];
                }
            }




            if (!Int32.TryParse(sDvcNo, out iLineNumber))
            {
                iLineNumber = -1;
            }

            // Only messages from the "UA" endpoint (case ignored) are applied. Without IsEPN, a
            // name equal to connection.Telco_VoIP_Label is also accepted. Any other name returns
            // false, though iLineNumber has already been set.
            if ((String.Compare(sConnName, _sVoipEPT, true) == 0) || (!connection.IsEPN && String.Compare(sConnName, connection.Telco_VoIP_Label, true) == 0))
            {
                switch (sBranch)
                {
                    case "INQUIRE_RESULT":
                        switch (sLeaf)
                        {
                            case "REG_STATUS":
                                // The value text is converted through
                                // EnumEx.GetValueFromDescription. bUpdateConnectionIndicator tells
                                // the caller that the registration status changed.
                                lineInfo[0].EnLineRegistryStatus = EnumEx.GetValueFromDescription<LineRegistryStatus>(sValue);
                                bUpdateConnectionIndicator = true;
                                lineInfo[0].IsRegStatusUnknown = false;
                                bRet = true;
                                break;

                            case "USER_RECONFIGURE_REQUEST":
                                // This case passes the leaf text itself, not the value, to the
                                // enum lookup.
                                lineInfo[0].EnLineRegistryStatus = EnumEx.GetValueFromDescription<LineRegistryStatus>(sLeaf);
                                bUpdateConnectionIndicator = true;
                                lineInfo[0].IsRegStatusUnknown = false;
                                bRet = true;
                                break;

                            case "CFW_STATUS":
                                // The value is ';'-separated: status, then forwarding type, then
                                // target. An empty value skips everything and returns false, with
                                // no flags changed.
                                if (!String.IsNullOrEmpty(sValue))
                                {
                                    String[] sCallForwarding = sValue.Split(';');
                                    int iLenCFW = sCallForwarding.Count();
                                    if (iLenCFW <= 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        switch (sCallForwarding[0])
                                        {
                                            // INACTIVE and INPROCESS both clear forwarding: the
                                            // type becomes enNone and the number becomes empty.
                                            case "INACTIVE":
                                            case "INPROCESS":
                                                lineInfo[0].EnCallForwardingType = CallForwardingType.enNone;
                                                lineInfo[0].CallForwardingNumber = "";
                                                break;
                                            case "ACTIVE":
                                                // ACTIVE needs a type field. CFW-UNCONDITIONAL maps
                                                // to enAll, CFW-BUSY to enOnBusy, and any other text
                                                // to enOnNoReply.
                                                if (iLenCFW > 1)
                                                {                                                    
                                                    switch (sCallForwarding[1])
                                                    {
                                                        case "CFW-UNCONDITIONAL":
                                                            lineInfo[0].EnCallForwardingType = CallForwardingType.enAll;
                                                            break;
                                                        case "CFW-BUSY":
                                                            lineInfo[0].EnCallForwardingType = CallForwardingType.enOnBusy;
                                                            break;                                                        
                                                        default:
                                                            lineInfo[0].EnCallForwardingType = CallForwardingType.enOnNoReply;
                                                            break;
                                                    }
                                                    // The target is optional. When it is missing, the
                                                    // previous forwarding number is kept.
                                                    if (iLenCFW > 2)
                                                    {
                                                        // Takes the part after the first ':' when there is
                                                        // one. For example, "tel:5551234" gives "5551234",
                                                        // and "5551234" with no colon is kept as is.
                                                        var names = sCallForwarding[2].Split(':');
                                                        if (names.Count() >= 2)
                                                        {
                                                            lineInfo[0].CallForwardingNumber = names[1];
                                                        }
                                                        else
                                                        {
                                                            lineInfo[0].CallForwardingNumber = names[0];
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    return false;
                                                }
                                                break;
                                            // An unknown status word returns false before the
                                            // known/notification flags are set.
                                            default:
                                                return false;
                                        }
                                    }
                                    lineInfo[0].IsCallForwardStatusUnknown = false;
                                    lineInfo[0].CallForwardingNotification = true;
                                    bRet = true;
                                }
                                
                                break;
                            case "ACTIVE_PARTIES":
                                // The value holds one ';'-separated status field per party, and at
                                // least 5 fields are required. Fields beyond the size of the party
                                // list are ignored. Field i updates LstLineParties[i] with the
                                // state, call party, both durations and the digit.
                                if (!String.IsNullOrEmpty(sValue))
                                {
                                    String[] tokens = sValue.Split(';');
                                    int len = tokens.Count();
                                    if (len >= 5)
                                    {
                                        int max = lineInfo[0].LstLineParties.Count;
                                        for (int i = 0; i < len && i < max; i++)
                                        {
                                            LinePartyState enLineParty = LinePartyState.enNOTINITIALIZED;
                                            String sCallParty = "";
                                            int iLinePartyActiveDuration = 0;
                                            int iLinePartyHoldDuration = 0;
                                            long iLinePartyDigit = -1;
                                            if (parseLinePartyStates(i, tokens[i], out enLineParty, out sCallParty, out iLinePartyActiveDuration, out iLinePartyHoldDuration, out iLinePartyDigit))
                                            {
                                                lineInfo[0].LstLineParties[i].EnLinePartyState = enLineParty;
                                                lineInfo[0].LstLineParties[i].CallParty = sCallParty;
                                                lineInfo[0].LstLineParties[i].LinePartyActiveDuration = iLinePartyActiveDuration;
                                                lineInfo[0].LstLineParties[i].LinePartyHoldDuration = iLinePartyHoldDuration;
                                                lineInfo[0].LstLineParties[i].Digit = iLinePartyDigit;
                                                bRet = true;
                                            }
                                            else
                                            {
                                                // A failed field returns false, but parties before
                                                // it have already been overwritten and
                                                // IsActivePartiesUnknown stays unchanged.
                                                return false;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                    lineInfo[0].IsActivePartiesUnknown = false;
                                }
                                else
                                {
                                    return false;
                                }
                                break;

                            case "DND_STATUS":
                                // Only three values are recognised; any other value leaves
                                // DndStatus as it was. This case never sets bRet, so the method
                                // returns false even after storing a status.
                                switch (sValue) 
                                { 
                                    case "DND_NOT_SET":
                                        lineInfo[0].DndStatus = DNDStatus.enNotSet;
                                        break;
                                    case "DND_CALL_MUTE":
                                        lineInfo[0].DndStatus = DNDStatus.enMute;
                                        break;
                                    case "DND_CALL_REJECT":
                                        lineInfo[0].DndStatus = DNDStatus.enReject;
                                        break;
                                }
                                break;
                        }
                        break;

                    case "NOTIFICATION":
                        switch (sLeaf)
                        {
                            case "STATE_CHANGE":
                                if (!String.IsNullOrEmpty(sValue))
                                {
                                    String[] sTokenArr = sValue.Split(';');
                                    // The value must be exactly "<party number>;<state string>".
                                    // Party numbers start at iFirstPartyNumber (1), so party 1 updates
                                    // list index 0.
                                    if (sTokenArr.Count() == 2)
                                    {
                                        LinePartyState enLineParty = LinePartyState.enNOTINITIALIZED;
                                        String sCallParty = "";
                                        int iLinePartyActiveDuration = 0;
                                        int iLinePartyHoldDuration = 0;
                                        long iLinePartyDigit = -1;
                                        int iPartyNumber;
                                        // Rejects a party number that is not numeric or falls
                                        // outside the list. For example, with 3 parties "4;IDLE"
                                        // gives index 4 - 1 = 3, which is not below 3, so the
                                        // method returns false.
                                        if (!Int32.TryParse(sTokenArr[0], out iPartyNumber) ||
                                            iPartyNumber - iFirstPartyNumber < 0 || iPartyNumber - iFirstPartyNumber >= lineInfo[0].LstLineParties.Count)
                                        {
                                            return false;
                                        }
                                        if (parseLinePartyStates(iPartyNumber, sTokenArr[1], out enLineParty,
                                                                    out sCallParty, out iLinePartyActiveDuration,
                                                                    out iLinePartyHoldDuration, out iLinePartyDigit))
                                        {
                                            
                                            // Only the state and the call party are copied. The
                                            // durations and digit parsed above are dropped for
                                            // STATE_CHANGE.
                                            lineInfo[0].LstLineParties[iPartyNumber - iFirstPartyNumber].EnLinePartyState = enLineParty;
                                            lineInfo[0].LstLineParties[iPartyNumber - iFirstPartyNumber].CallParty = sCallParty;
                                            bRet = true;
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                                break;

                            case "INDICATION":
                                // Indications are accepted but change nothing and report false.
                                bRet = false;
                                break;

                            case "MESSAGE":
                            {
                                bRet = false;
                                // The value must have at least three ';' fields: the message kind,
                                // the forwarding type and the target. This holds for deactivation
                                // too, even though deactivation reads neither the type nor the
                                // target.
                                if (! String.IsNullOrEmpty(sValue))
                                {
                                    String[] sCallForwarding = sValue.Split(';');
                                    int iLenCFW = sCallForwarding.Count();
                                    if (iLenCFW >= 3)
                                    {
                                        switch (sCallForwarding[0])
                                        {
                                            case "CALL_FORWARD_ACTIVATION":
                                                // The forwarding type is mapped the same way as in
                                                // CFW_STATUS: CFW-UNCONDITIONAL to enAll, CFW-BUSY
                                                // to enOnBusy, anything else to enOnNoReply.
                                                switch (sCallForwarding[1])
                                                {
                                                    case "CFW-UNCONDITIONAL":
                                                        lineInfo[0].EnCallForwardingType = CallForwardingType.enAll;
                                                        break;
                                                    case "CFW-BUSY":
                                                        lineInfo[0].EnCallForwardingType = CallForwardingType.enOnBusy;
                                                        break;
                                                    default:
                                                        lineInfo[0].EnCallForwardingType = CallForwardingType.enOnNoReply;
                                                        break;
                                                }                                                

                                                // As in CFW_STATUS, the number is the text after the
                                                // first ':' in the target field, or the whole field
                                                // when it has no colon.
                                                var names = sCallForwarding[2].Split(':');
                                                if (names.Count() >= 2)
                                                {
                                                    lineInfo[0].CallForwardingNumber = names[1];
                                                }
                                                else
                                                {
                                                    lineInfo[0].CallForwardingNumber = names[0];
                                                }

                                                lineInfo[0].CallForwardingNotification = true;
                                                bRet = true;
                                                break;

                                             case "CALL_FORWARD_DEACTIVATION":
                                                lineInfo[0].CallForwardingNotification = true;
                                                lineInfo[0].EnCallForwardingType = CallForwardingType.enNone;
                                                lineInfo[0].CallForwardingNumber = "";
                                                bRet = true;
                                              break;

                                            default:
                                                return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                                break;
                            }

                            case "ERROR":
                            {
                                bRet = false;
                                if (!String.IsNullOrEmpty(sValue))
                                {
                                    String[] sCallForwarding = sValue.Split(';');
                                    int iLenCFW = sCallForwarding.Count();
                                    if (iLenCFW >= 1)
                                    {
                                        // Only the last ';' field decides the error. A known code
                                        // stores a resource message and sets
                                        // CallForwardingNotification. An unknown code returns
                                        // false without changing the line.
                                        switch (sCallForwarding[iLenCFW - 1])
                                        {
                                            case "ERROR_FORWARD_ACTIVE_OR_INITIATED":
                                                lineInfo[0].CallForwardingNotification = true;
                                                lineInfo[0].CallForwardingErrorMsg = Properties.Resources.sResMsgCallFrwrdActive;
                                                bRet = true;
                                                break;
                                            case "ERROR_CALL_ACTIVE":
                                                lineInfo[0].CallForwardingNotification = true;
                                                lineInfo[0].CallForwardingErrorMsg = Properties.Resources.sResMsgCallFrwrdBlocked;
                                                bRet = true;
                                                break;
                                            default:
                                                bRet = false;
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                                break;
                            }

                            case "REG_FAILED":
                                // Registration results set the status directly. Unlike the
                                // REG_STATUS reply, they do not clear IsRegStatusUnknown.
                                lineInfo[0].EnLineRegistryStatus = LineRegistryStatus.enNotRegistered;
                                bUpdateConnectionIndicator = true;
                                bRet = true;
                                break;

                            case "REG_SUCCEED":
                                lineInfo[0].EnLineRegistryStatus = LineRegistryStatus.enRegistered;
                                bUpdateConnectionIndicator = true;
                                bRet = true;
                                break;
                        }
                        break;
                    case "ERROR":
                        // The leaf is compared ignoring case. Only the first value word reaches
                        // the comment, because sValueAppend is not added here. For example, "EP UA
                        // 1 ERROR ERR_INFO bad request" gives "ERROR: received: bad".
                        if (String.Compare(sLeaf, "ERR_INFO", true) == 0)
                        {
                            StringBuilder strBldr = new StringBuilder();
                            strBldr.Append("ERROR: received: ");
                            strBldr.Append(sValue);
                            lineInfo[0].Comments = strBldr.ToString();
                            bRet = true;
                        }
                        break;
                    case "SETTINGS":
                        // Compared ignoring case. sValue and sValueAppend are joined and TrimEnd
                        // removes the trailing space left when the name is a single word.
                        if (String.Compare(sLeaf, "DISPLAY_NAME", true) == 0)
                        {
                            // A name of several words keeps them all.
                            lineInfo[0].RegisteredName = (sValue + " " + sValueAppend).TrimEnd();
                            bRet = true;
                            lineInfo[0].IsRegnameUnknown = false;
                        }
                        break;
                    case "KEY":
                        switch (sLeaf)
                        {
                            // These keys only set or clear IsRedialed on the first party. bRet
                            // stays false for both.
                            case "KEY_REDIAL":
                                lineInfo[0].LstLineParties[0].IsRedialed = true;
                                break;
                            case "KEY_CALL":
                                lineInfo[0].LstLineParties[0].IsRedialed = false;
                                break;
                        }
                        break;
                }
            }
            return bRet;
        }

        /// <summary>
        /// Maps tokens by position. With isEPN: 0 product, 1 connection name, 2 device number, 3
        /// branch, 4 leaf, 5 first value. Without it, token 1 serves as both connection name and
        /// device number, so branch, leaf and value move down to 2, 3 and 4. Callers must check the
        /// length first, because branch and leaf are indexed without a check.
        /// </summary>
        private static void getTokenStructures(String[] sTokens, bool isEPN, out String EP, out String EPT, out String EPN, out String BN, out String PN, out String PV)
        {
            EP = sTokens[0];
            PV = "";
            if (isEPN)
            {
                EPT = sTokens[1];
                EPN = sTokens[2];
                BN = sTokens[3];
                PN = sTokens[4];
                if (sTokens.Length > 5)
                {
                    PV = sTokens[5];
                }
            }
            else
            {
                EPT = EPN = sTokens[1];
                BN = sTokens[2];
                PN = sTokens[3];
                if (sTokens.Length > 4)
                {
                    PV = sTokens[4];
                }
            }
        }

        /// <summary>
        /// Decodes one party field of the form
        /// "state:party-or-digit:active-duration:hold-duration". For example,
        /// "ACTIVE:sip:alice@host:12:0" loses its "sip:" and splits into [ACTIVE, alice@host, 12,
        /// 0]. If the first field resolves to enACTIVE, this gives party "alice@host" and active
        /// duration 12. The hold duration is read only for hold states. iPartyLine is not read in
        /// this method.
        /// </summary>
        private static Boolean parseLinePartyStates(int iPartyLine, String sStatus, out LinePartyState enLineParty, out String sCallParty,
                                                        out int iLinePartyActiveDuration, out int iLinePartyHoldDuration,out long iLinePartyDigit)
        {
            Boolean bRet = false;
            int tokenLen = 0;
            enLineParty = LinePartyState.enNOTINITIALIZED;
            sCallParty = "";
            iLinePartyActiveDuration = 0;
            iLinePartyHoldDuration = 0;
            iLinePartyDigit = -1;
            // Every "sip:" is removed before splitting, so the URI scheme's colon does not shift
            // the duration fields. A null sStatus throws here, outside the try block.
            sStatus = sStatus.Replace("sip:", "");
            String[] sTokens = sStatus.Split(':');
            tokenLen = sTokens.Count();

            try
            {
                if (tokenLen > 0)
                {
                    enLineParty = EnumEx.GetValueFromDescription<LinePartyState>(sTokens[0]);
                }
                if (LinePartyState.enCFW == enLineParty)
                {
                    // A forwarded party is reported as IDLE.
                    enLineParty = LinePartyState.enIDLE;
                }
                if (tokenLen > 1)
                {
                    // In the dialing states the second field is a digit, not a party.
                    // long.TryParse writes 0 when it fails, so unparsable text gives 0. Only an
                    // empty field keeps -1.
                    if (LinePartyState.enDIALING == enLineParty || LinePartyState.enBLIND_TRANSFERRING_DIALING == enLineParty ||
                        LinePartyState.enTRANSFERRING_DIALING == enLineParty)
                    {
                        if (!String.IsNullOrEmpty(sTokens[1]))
                        {
                            long.TryParse(sTokens[1], out iLinePartyDigit);
                        }
                    }
                    else
                    {
                        sCallParty = ParseCallParty(sStatus);
                    }
                }
                if (tokenLen > 2)
                {
                    // Only these connected or held states carry an active duration in the third
                    // field. Convert.ToInt32 throws on non-numeric text, and the catch below
                    // handles that.
                    if (LinePartyState.enACTIVE == enLineParty || LinePartyState.enHOLD == enLineParty ||
                        LinePartyState.enCONFERENCE == enLineParty || LinePartyState.enCONFERENCE_HOLD == enLineParty ||
                        LinePartyState.enTRANSFER_HOLD == enLineParty || LinePartyState.enTRANSFER_ACTIVE == enLineParty ||
                        LinePartyState.enTRANSFERRING_ACTIVE == enLineParty || LinePartyState.enTRANSFERRING_HOLD == enLineParty ||
                        LinePartyState.enBLIND_TRANSFER_HOLD == enLineParty)
                    {
                        if (!String.IsNullOrEmpty(sTokens[2]))
                        {
                            iLinePartyActiveDuration = Convert.ToInt32(sTokens[2]);
                        }
                    }
                }
                if (tokenLen > 3)
                {
                    // Only the held states read a hold duration from the fourth field.
                    if (LinePartyState.enHOLD == enLineParty || LinePartyState.enTRANSFERRING_HOLD == enLineParty ||
                        LinePartyState.enTRANSFER_HOLD == enLineParty || LinePartyState.enCONFERENCE_HOLD == enLineParty)
                    {
                        if (!String.IsNullOrEmpty(sTokens[3]))
                        {
                            iLinePartyHoldDuration = Convert.ToInt32(sTokens[3]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, such as a bad duration or a failed enum lookup, turns the state
                // into IDLE. Outputs already assigned before the throw, such as the call party,
                // are kept.
                enLineParty = LinePartyState.enIDLE;
                System.Console.WriteLine(e);
            }

            // String.Split without options always returns at least one element. So once the
            // Replace has succeeded this is true, including after a caught exception, and callers
            // treat the field as parsed.
            if (tokenLen > 0)
            {
                bRet = true;
            }

            return bRet;
        }

        private static String ParseCallParty(String sStatus)
        {
            // Takes the second field only, so a value like "ACTIVE:user@host:12:0" gives
            // "user@host" without the durations. The caller has already removed the "sip:"
            // prefix. Index 1 exists because the caller only calls this when the split gave more
            // than one token.
            return sStatus.Split(':')[1];
        }

        /// <summary>
        /// Turns "&lt;date&gt; &lt;time&gt; &lt;number&gt; &lt;name...&gt;" into a display form.
        /// For example, "01/02 10:30 5551234 Jane Doe" gives "\"Jane Doe\" &lt;5551234&gt;". "01/02
        /// 10:30 5551234" gives "5551234". Input with two or fewer words, or words that fail the
        /// checks, is returned unchanged.
        /// </summary>
        private static String ParseCallerID(String PV)
        {
            //sample: <date> <time> <number> <display name>
            String[] sEachNumberArray = PV.Split(' ');
            if (sEachNumberArray.Count() > 2) //remove the leading date and time because they are out of order for display 
            {
                // The patterns are not anchored, so each only has to appear somewhere inside its
                // word. For example, "x12/3y" would pass as a date.
                if (Regex.IsMatch(sEachNumberArray[0], @"\d\d?/\d\d?") && Regex.IsMatch(sEachNumberArray[1], @"\d\d?:\d\d?") &&
                    Regex.IsMatch(sEachNumberArray[2], @"\d+")) //validate time and date and phone number
                {
                    if (sEachNumberArray.Count() > 3) //check for display names
                    {
                        String name = sEachNumberArray[3];
                        for (int i = 4; i < sEachNumberArray.Count(); i++)
                        {
                            name += " " + sEachNumberArray[i];
                        }
                        name = "\"" + name + "\" <" + sEachNumberArray[2] + ">";
                        return name;

                    }
                    return sEachNumberArray[2];
                }
                return PV;
            }
            return PV;
        }
        #endregion

        #region * Fields
        static Boolean _isFirst = false;
        /// <summary>
        /// The endpoint name that parseBoxMessage compares the connection token against, ignoring
        /// case. It is the same word that prepareCmdPrefix writes into VoIP commands.
        /// </summary>
        static String _sVoipEPT = "UA";
        static String _sVoipEPTnum = "20";        
        #endregion
    }
}
