using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using LorneDex.BusinessObject;
using Rectangle = System.Windows.Shapes.Rectangle;

namespace LorneDex
{
    public partial class MainWindow
    {
        /// <summary>
        /// Generiert die Buttons für die Telefonbuchliste
        /// </summary>
        private void GeneratePhonebookListButtons(List<Entry> entrys) {
            // Rebuilds the phonebook jump bar from scratch, so buttons from an earlier build never
            // stay behind. The entrys argument is not read; the buttons come from _phonebookList
            // in its own order.
            lstPhonebookJump.Clear();
            // isB0 lets the first "0" entry enable brdBackGrPhB0 only once. isHash starts false
            // and nothing here sets it true, so brdBackGrPhB1 is never enabled by this method.
            bool isB0 = true, isHash = false;
            // Running slot counter, passed by ref so each AddIndexToPhb call moves it on to the
            // next button position.
            int add = 0;
            foreach (Jump jump in _phonebookList) {
                // Counts case-insensitive matches against Jump.SPECIAL_CHARACTERS. Any count above
                // zero routes the entry down the special-character path.
                int specialCharacterCount = 0;
                foreach (Jump spChar in Jump.SPECIAL_CHARACTERS) {
                    if (jump.Letter == spChar.Letter || jump.Letter.ToLower() == spChar.Letter.ToLower()) {
                        specialCharacterCount++;
                    }
                }
                if (specialCharacterCount > 0) {
                    switch (jump.LetterCode) {
                        // Letter code 48 is the character '0'.
                        case 48:
                            if (isB0) {
                                brdBackGrPhB0.IsEnabled = true;
                                isB0 = false;
                            }
                            break;
                        // Letter code 35 is the character '#'.
                        case 35:
                            if (isHash) {
                                brdBackGrPhB1.IsEnabled = true;
                                isHash = false;
                            }
                            break;
                    }
                    // Special-character entries always get a button, whether or not their border
                    // was enabled above.
                    AddIndexToPhb(ref add, jump.Letter, jump.LetterCode);
                } else {
                    // Any other entry gets a button only if its code is a letter. Digits and
                    // punctuation that are not in SPECIAL_CHARACTERS are dropped here.
                    var ing = (char)jump.LetterCode;
                    if (char.IsLetter(ing)) {
                        SetEnableToStartLetter(add);
                        AddIndexToPhb(ref add, jump.Letter, jump.LetterCode);
                    }
                }
            }
        }

        /// <summary>
        /// Generiert die Buttons für die History Liste
        /// </summary>
        private void GenerateHistoryButtons(List<CallLog> entrys) {
            // isHash starts false and is never set true, so brdBackGrHst1 is never enabled below.
            // hasSameCharacter stays true once any jump's Index equals the current call index.
            bool isHash = false, isB0 = true, hasAdded = false, isInList = false, hasSameCharacter = false;
            // callIndex starts at -1 so that the first entry, after the increment, gets index 0.
            int add = 0, callIndex = -1;
            List<string> charsInList = new List<string>();
            CallLogJumpList.Clear();
            // With no entries the history jump bar keeps its old buttons, because lstCallLogJump
            // is cleared only further down.
            if (entrys.Count == 0) return;
            foreach (CallLog callLog in entrys) {
                string editableIntend;
                callIndex++;
                if (!callLog.NumberIsIP) {
                    // Non-IP numbers have every semicolon replaced by a plus, so a jump key never
                    // starts with a semicolon. IP numbers keep their text as it is.
                    editableIntend = callLog.Number.Contains(Constants.SEMI_COLON) ? callLog.Number.Replace(Constants.SEMI_COLON, Constants.PLUS) : callLog.Number;
                } else {
                    editableIntend = callLog.Number;
                }
                // Only the first entry creates a Jump, through the else branch. Every later entry
                // is appended to the Phones of the existing jumps instead.
                if (hasAdded) {
                    foreach (Jump jump in CallLogJumpList) {
                        foreach (Jump spChar in Jump.SPECIAL_CHARACTERS) {
                            // This index fails on an empty number string, because
                            // editableIntend[0] does not exist.
                            if (editableIntend[0].ToString() == spChar.Letter || editableIntend[0].ToString().ToLower() == spChar.Letter.ToLower()) {
                                if (isCallLogSortByHistory) {
                                    if (jump.Letter == callLog.Direction) {
                                        jump.Phones.Add(editableIntend);
                                    }
                                } else {
                                    char ing = char.ToLower(jump.Letter[0]);
                                    // A space (32) and the replacement character U+FFFD (65533)
                                    // are treated as the same key, so both match a Direction
                                    // starting with U+FFFD.
                                    if (ing == 32 || ing == 65533) {
                                        ing = (char)65533;
                                    }
                                    // A jump whose lowered first letter is U+04A1 (1185) takes
                                    // every entry, whatever its Direction.
                                    if (ing == callLog.Direction[0] || ing == 1185) {
                                        jump.Phones.Add(editableIntend);
                                    }
                                }
                                if (jump.Index == callIndex) {
                                    hasSameCharacter = true;
                                }
                            } else {
                                if (isCallLogSortByHistory) {
                                    if (jump.Letter == callLog.Direction) {
                                        jump.Phones.Add(editableIntend);
                                    }
                                } else {
                                    char ing = char.ToLower(jump.Letter[0]);
                                    if (ing == 32 || ing == 65533) {
                                        ing = (char)65533;
                                    }
                                    if (ing == callLog.Direction[0] || ing == 1185) {
                                        jump.Phones.Add(editableIntend);
                                    }
                                }
                                if (jump.Index == callIndex) {
                                    hasSameCharacter = true;
                                }
                            }
                        }
                        // Runs once per existing jump for each later entry, so charsInList can
                        // hold duplicates. The list is not read anywhere in this method.
                        charsInList.Add(editableIntend[0].ToString());
                    }
                } else {
                    // The first entry becomes the only Jump. Its Letter is the first character of
                    // the number and its Index is 0.
                    CallLogJumpList.Add(new Jump(editableIntend[0].ToString(), new List<string> { editableIntend }, callIndex, 0));
                    charsInList.Add(editableIntend[0].ToString());
                    hasAdded = true;
                }
            }
            lstCallLogJump.Clear();
            foreach (var data in CallLogJumpList) {
                // Skips jumps with an empty letter; they would have no key to show.
                if (data.Letter == string.Empty) continue;
                // Letter code 48 is '0'. Only the first such entry enables brdBackGrHst0.
                if (data.LetterCode == 48) {
                    if (isB0) {
                        brdBackGrHst0.IsEnabled = true;
                        isB0 = false;
                    }
                    AddIndexToCallLog(ref add, data.Letter, data.LetterCode, data.DataIndex);
                } else if (data.LetterCode == 63) {
                    if (isHash) {
                        brdBackGrHst1.IsEnabled = true;
                        isHash = false;
                    }
                    AddIndexToCallLog(ref add, data.Letter, data.LetterCode, data.DataIndex);
                } else {
                    bool includeInContainer = true;
                    foreach (Jump jump in Jump.SPECIAL_CHARACTERS) {
                        // Once hasSameCharacter is set, any special-character jump is left out of
                        // the container.
                        if ((data.Letter == jump.Letter || data.Letter.ToLower() == jump.Letter.ToLower()) && hasSameCharacter) {
                            includeInContainer = false;
                            break;
                        }
                    }
                    if (includeInContainer) {
                        var ing = (char)data.LetterCode;
                        // Only letters reach this point; other characters are skipped without a
                        // button.
                        if (char.IsLetter(ing)) {
                            SetEnableToStartLetter(add);
                            AddIndexToCallLog(ref add, data.Letter, data.LetterCode, data.DataIndex);
                        }
                    }
                }
            }
        }
    }
}
