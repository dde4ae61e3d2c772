/*
 * Handles the favourites list, the search boxes and the settings panel of the main window. A
 * double-click on a favourite branches on the dialer state held by _BoxManager and on the active
 * connection type. Depending on that state it fills in the waiting dial-tone call and dials, dials
 * directly, adds to favourites, or writes a call-forward target into a text box. The search boxes
 * refresh the default collection views so that whatever filter and sort those views carry is
 * applied again. Settings navigation fills list views with items whose numeric IDs are cast to
 * SettingsTabPages, and DisplaySettingsPage shows or hides the matching grid, caption and buttons
 * for each page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
namespace LorneDex {
	public partial class MainWindow : Window {
		/// <summary>
		/// Switches the dialer from the keypad to the SIP URI pad, hides the flash button, and
		/// moves the bold, active-colored label from the dialer button to the SIP URI button. Both
		/// colors come from string fields parsed by BrushConverter, and the `as Brush` cast gives
		/// null if the conversion result is not a Brush.
		/// </summary>
		private void SetDialerSipUriPadActive() {
			this.cnvDialerSipUriPadArea.Visibility = Visibility.Visible;
			this.cnvDialerKeyPadArea.Visibility = Visibility.Hidden;
			this.btnFlashLightning.Visibility = Visibility.Hidden;
			BrushConverter brushConverter = new BrushConverter();
			Brush brush = null;
			// One brush variable is reused, first holding the non-active color for the dialer
			// label and then the active color for the SIP URI label.
			brush = brushConverter.ConvertFromString(this._sDialerDialerButtonContentNonActiveColor) as Brush;
			(this.btnSelectDialer.Content as Label).FontWeight = FontWeights.Normal;
			(this.btnSelectDialer.Content as Label).Foreground = brush;
			brush = brushConverter.ConvertFromString(this._sDialerButtonContentActiveColor) as Brush;
			(this.btnSelectSipUri.Content as Label).FontWeight = FontWeights.Bold;
			(this.btnSelectSipUri.Content as Label).Foreground = brush;
			// WPF's Focus() does nothing on an element that is not focusable, so Focusable is set
			// first.
			this.txtbSIPURI.Focusable = true;
			this.txtbSIPURI.Focus();
		}
		/// <summary>
		/// Copies caller details onto the single call that is waiting at a dial tone, before that
		/// number is dialled. A positive contact ID with a non-empty number is looked up in the
		/// phone book by ID. A negative ID goes through a parent-ID lookup and then the call-log
		/// fallback. A contact ID of 0, or a positive ID with an empty number, changes nothing. Any
		/// exception is logged, not rethrown.
		/// </summary>
		private void UpdateActiveCallItemForAddNewCallAction(string sPhoneNumber, int iContactID, int iContactParentID = -1) {
			try {
				if (iContactID > 0 && !string.IsNullOrEmpty(sPhoneNumber)) {
					ActiveCall activeCall = null;
					Contact contact = null;
					// FindIndex is checked before Single so that having no dial-tone call leaves
					// activeCall null. If two or more calls match, Single throws and the catch
					// below logs it.
					if (this._lstActiveCalls.FindIndex((ActiveCall i) => i.EnLinePartyState == LinePartyState.enDIAL_TONE || i.EnLinePartyState == LinePartyState.enTRANSFERRING_DIAL_TONE || i.EnLinePartyState == LinePartyState.enBLIND_TRANSFERRING_DIAL_TONE) >= 0) {
						activeCall = (from i in this._lstActiveCalls
									  where i.EnLinePartyState == LinePartyState.enDIAL_TONE || i.EnLinePartyState == LinePartyState.enTRANSFERRING_DIAL_TONE || i.EnLinePartyState == LinePartyState.enBLIND_TRANSFERRING_DIAL_TONE
									  select i).Single<ActiveCall>();
					}
					// The index defaults to 0, so if no entry matches the number the contact's
					// first phone entry is used. For example, with entries "555 1" and "555 2" and
					// sPhoneNumber "555 2", the loop stops with iPhoneEntryIndex 1. string.Compare
					// needs an exact match, so spacing matters.
					int iPhoneEntryIndex = 0;
					if (this._lstPhoneBookContacts.FindIndex((Contact x) => x.Id == iContactID) >= 0) {
						contact = (from x in this._lstPhoneBookContacts
								   where x.Id == iContactID
								   select x).Single<Contact>();
						int iIndex = 0;
						foreach (PhoneEntry phoneEntry in contact.LstPhoneEntries) {
							if (string.Compare(phoneEntry.PhoneNumber, sPhoneNumber) == 0) {
								iPhoneEntryIndex = iIndex;
								break;
							}
							iIndex++;
						}
					}
					// The call is updated only when both a dial-tone call and the phone book
					// contact were found; otherwise the method does nothing.
					if (activeCall != null && contact != null) {
						activeCall.CallName = contact.Name;
						activeCall.CallPhone = contact.LstPhoneEntries[iPhoneEntryIndex].PhoneNumber;
						activeCall.CallPhoneType = EnumEx.GetDescription(contact.LstPhoneEntries[iPhoneEntryIndex].EnPhoneType);
						activeCall.ContactId = contact.Id;
						activeCall.IsCallerIdentified = true;
						activeCall.CompanyName = contact.Company;
					}
				} else if (iContactID < 0) {
					// Negative contact IDs take this path, which again needs a call in one of the
					// three dial-tone states.
					ActiveCall activeCall = null;
					if (this._lstActiveCalls.FindIndex((ActiveCall i) => i.EnLinePartyState == LinePartyState.enDIAL_TONE || i.EnLinePartyState == LinePartyState.enTRANSFERRING_DIAL_TONE || i.EnLinePartyState == LinePartyState.enBLIND_TRANSFERRING_DIAL_TONE) >= 0) {
						activeCall = (from i in this._lstActiveCalls
									   where i.EnLinePartyState == LinePartyState.enDIAL_TONE || i.EnLinePartyState == LinePartyState.enTRANSFERRING_DIAL_TONE || i.EnLinePartyState == LinePartyState.enBLIND_TRANSFERRING_DIAL_TONE
									   select i).Single<ActiveCall>();
					}
					if (activeCall != null) {
						if (iContactParentID != -1) {
							Contact contact = null;
							int parentPhoneEntryIndex = 0;
							// Only when the parent lookup succeeds are its out contact and entry
							// index used. This path also marks the call as placed and starts its
							// active timer. The return keeps the call-log values below from
							// overwriting what was just set.
							if (this.FindContactInPhoneBookByParentId(sPhoneNumber, iContactParentID, out contact, out parentPhoneEntryIndex)) {
								activeCall.CallName = contact.Name;
								activeCall.CallPhone = contact.LstPhoneEntries[parentPhoneEntryIndex].PhoneNumber;
								activeCall.CallPhoneType = EnumEx.GetDescription(contact.LstPhoneEntries[parentPhoneEntryIndex].EnPhoneType);
								activeCall.EnCallHistoryType = CallHistoryType.enPlaced;
								activeCall.AddCallActiveTimer();
								activeCall.ContactId = contact.Id;
								activeCall.IsCallerIdentified = true;
								return;
							}
						}
						// This is the fallback when no parent ID was given or the lookup failed.
						// It uses the stored call-log name and number, but only if a call-log
						// number is set, and it leaves the phone type empty and the ContactId at
						// -1.
						if (!string.IsNullOrEmpty(this._sCallLogNumber)) {
							activeCall.CallName = this._sCallLogDispalyName;
							activeCall.CallPhone = this._sCallLogNumber;
							activeCall.CallPhoneType = "";
							activeCall.ContactId = -1;
							activeCall.EnCallHistoryType = CallHistoryType.enPlaced;
							activeCall.IsCallerIdentified = true;
						}
					}
				}
			} catch (Exception e) {
				this._logger.LogException(e);
			}
		}
		/// <summary>
		/// The action depends on the app state. In add-new-call mode the new number is dialled. In
		/// idle mode, or on a telco connection, the contact is added to favourites, dialled, or
		/// used as a call-forward target. In off-hook mode on a VoIP connection it is added
		/// to favourites or dialled directly.
		/// </summary>
		protected void HandleFavouritesItemDoubleClick(object sender, MouseButtonEventArgs e) {
			// The sender must be a ListViewItem whose Content is a Contact.
			Contact contact = ((ListViewItem)sender).Content as Contact;
			// Add-new-call mode: the custom UI state is left first. The dial-tone call is then
			// filled in through UpdateActiveCallItemForAddNewCallAction before Call runs, so the
			// new call carries the contact's name.
			if (this._BoxManager.EnAppState == AppDialerState.enAddNewCall) {
				this.TransitToCustomUIstate(false, this._BoxManager.EnCustomUserUIaction);
				// A contact with more than one phone entry gets a modal picker. If the picker is
				// cancelled, the method ends without dialling.
				if (contact.LstPhoneEntries.Count > 1) {
					SelectPhoneEntry selectPhoneEntry = new SelectPhoneEntry();
					selectPhoneEntry.ListPhoneEntries.ItemsSource = contact.LstPhoneEntries;
					ICollectionView defaultView = CollectionViewSource.GetDefaultView(selectPhoneEntry.ListPhoneEntries.ItemsSource);
					// The picker lists the default number first, then the remaining numbers in
					// ascending order.
					defaultView.SortDescriptions.Add(new SortDescription("IsDefaultNumber", ListSortDirection.Descending));
					defaultView.SortDescriptions.Add(new SortDescription("PhoneNumber", ListSortDirection.Ascending));
					defaultView.Refresh();
					selectPhoneEntry.Owner = this;
					selectPhoneEntry.ShowDialog();
					// DialogResult is nullable. Value is read once ShowDialog has returned, and
					// false means nothing is dialled.
					if (selectPhoneEntry.DialogResult.Value) {
						this.UpdateActiveCallItemForAddNewCallAction(selectPhoneEntry.SelectedEntry.PhoneNumber, contact.Id, contact.ParentId);
						this.Call(selectPhoneEntry.SelectedEntry.PhoneNumber, contact.Id, contact.ParentId);
						return;
					}
				} else {
					this.UpdateActiveCallItemForAddNewCallAction(contact.PhoneNumber, contact.Id, contact.ParentId);
					this.Call(contact.PhoneNumber, contact.Id, contact.ParentId);
					return;
				}
			} else if (this._BoxManager.EnAppState == AppDialerState.enIdle || this._activeConnection?.PhoneType == DialerPhoneType.enTelco) {
				// In add-favourites mode the double-click adds to favourites instead of dialling.
				if (this._BoxManager.EnCustomUserUIaction == CustomUserUIactions.enAddFavorites) {
					this.AddToFavorites();
					return;
				}
				// _bChooseCallForwardedContact decides whether the double-click dials the contact
				// or picks it as the call-forward target.
				if (!this._bChooseCallForwardedContact) {
					if (contact.LstPhoneEntries.Count > 1) {
						SelectPhoneEntry selectPhoneEntry = new SelectPhoneEntry();
						selectPhoneEntry.ListPhoneEntries.ItemsSource = contact.LstPhoneEntries;
						ICollectionView defaultView = CollectionViewSource.GetDefaultView(selectPhoneEntry.ListPhoneEntries.ItemsSource);
						defaultView.SortDescriptions.Add(new SortDescription("IsDefaultNumber", ListSortDirection.Descending));
						defaultView.SortDescriptions.Add(new SortDescription("PhoneNumber", ListSortDirection.Ascending));
						defaultView.Refresh();
						selectPhoneEntry.Owner = this;
						selectPhoneEntry.ShowDialog();
						if (selectPhoneEntry.DialogResult.Value) {
							this.Call(selectPhoneEntry.SelectedEntry.PhoneNumber, contact.Id, contact.ParentId);
							return;
						}
					} else {
						this.Call(contact.PhoneNumber, contact.Id, contact.ParentId);
						return;
					}
				} else {
					// The flag is cleared at once, so the next double-click dials again even if
					// the picker below is cancelled.
					this._bChooseCallForwardedContact = false;
					if (contact.LstPhoneEntries.Count > 1) {
						SelectPhoneEntry selectPhoneEntry = new SelectPhoneEntry();
						selectPhoneEntry.ListPhoneEntries.ItemsSource = contact.LstPhoneEntries;
						ICollectionView defaultView = CollectionViewSource.GetDefaultView(selectPhoneEntry.ListPhoneEntries.ItemsSource);
						defaultView.SortDescriptions.Add(new SortDescription("IsDefaultNumber", ListSortDirection.Descending));
						defaultView.SortDescriptions.Add(new SortDescription("PhoneNumber", ListSortDirection.Ascending));
						defaultView.Refresh();
						selectPhoneEntry.Owner = this;
						selectPhoneEntry.ShowDialog();
						if (selectPhoneEntry.DialogResult.Value) {
							// Spaces are stripped from the chosen number, so "555 123 4567"
							// becomes "5551234567" in the forward field.
							string phoneNumber = selectPhoneEntry.SelectedEntry.PhoneNumber.Replace(" ", "");
							// An expanded contact's label is rebuilt from its name parts. The last
							// character of FirstName and of LastName is dropped, while MiddleName
							// is kept whole.
							if (!contact.IsExpanded) {
								this.txtbForwardCallsTo.Text = contact.Name + " " + phoneNumber;
							} else {
								string displayName = string.Empty;
								if (string.IsNullOrEmpty(contact.MiddleName)) {
									displayName = contact.FirstName.Remove(contact.FirstName.Length - 1) + " " + contact.LastName.Remove(contact.LastName.Length - 1);
								} else {
									displayName = contact.FirstName.Remove(contact.FirstName.Length - 1) + " " + contact.MiddleName + " " + contact.LastName.Remove(contact.LastName.Length - 1);
								}
								this.txtbForwardCallsTo.Text = displayName + " " + phoneNumber;
							}
						}
					} else {
						// Single-entry contacts skip the picker and use contact.PhoneNumber, with
						// the same space stripping and name handling.
						string phoneNumber = contact.PhoneNumber.Replace(" ", "");
						if (!contact.IsExpanded) {
							this.txtbForwardCallsTo.Text = contact.Name + " " + phoneNumber;
						} else {
							string displayName = string.Empty;
							if (string.IsNullOrEmpty(contact.MiddleName)) {
								displayName = contact.FirstName.Remove(contact.FirstName.Length - 1) + " " + contact.LastName.Remove(contact.LastName.Length - 1);
							} else {
								displayName = contact.FirstName.Remove(contact.FirstName.Length - 1) + " " + contact.MiddleName + " " + contact.LastName.Remove(contact.LastName.Length - 1);
							}
							this.txtbForwardCallsTo.Text = displayName + " " + phoneNumber;
						}
					}
					// These lines run whether or not the picker was confirmed. The Done, Add and
					// Edit buttons are restored, both Cancel buttons are hidden, the app bar is
					// re-enabled and the forwarding canvas is shown again.
					this.btnPhoneDone.Visibility = Visibility.Visible;
					this.btnPhoneBookAdd.Visibility = Visibility.Visible;
					this.btnPhoneBookCancel.Visibility = Visibility.Hidden;
					this.btnFavoritesDone.Visibility = Visibility.Visible;
					this.btnFavoritesEdit.Visibility = Visibility.Visible;
					this.btnFavoritesCancel.Visibility = Visibility.Hidden;
					this.SetAppBarButtonStatus(true);
					this.ShowCallForwardingCanvas();
					return;
				}
			} else if (this._BoxManager.EnAppState == AppDialerState.enOffHook && this._activeConnection.PhoneType == DialerPhoneType.enVoIP) {
				if (this._BoxManager.EnCustomUserUIaction == CustomUserUIactions.enAddFavorites) {
					this.AddToFavorites();
					return;
				}
				this.Call(contact.PhoneNumber, contact.Id, -1);
			}
		}
		/// <summary>
		/// Selecting a favourite enables the phone book Edit and Remove buttons.
		/// </summary>
		protected void HandleFavouritesItemLeftButtonClick(object sender, MouseButtonEventArgs e) {
			this.btnPhoneBookEdit.IsEnabled = true;
			this.btnPhoneBookRemove.IsEnabled = true;
		}
		/// <summary>
		/// A single handler serves two boxes. The box named "txtBoxSearch" refreshes the favourites
		/// view, and any other sender refreshes the phone book view. Refresh applies the view's
		/// filter again to the new text.
		/// </summary>
		private void txtBoxSearch_TextChanged(object sender, TextChangedEventArgs e) {
			if ((sender as TextBox).Name == "txtBoxSearch") {
				CollectionViewSource.GetDefaultView(this.lstviewFavorites.ItemsSource).Refresh();
				return;
			}
			CollectionViewSource.GetDefaultView(this.lstviewPhoneBook.ItemsSource).Refresh();
		}
		/// <summary>
		/// Clears the placeholder text when the box still shows the sSearch resource string, and
		/// clears the selection in both lists so that no stale item stays highlighted while
		/// searching.
		/// </summary>
		private void txtBoxSearchPhoneBook_GotFocus(object sender, RoutedEventArgs e) {
			if (string.Compare((sender as TextBox).Text, LorneDex.Properties.Resources.sSearch) == 0) {
				(sender as TextBox).Text = string.Empty;
			}
			this.lstviewPhoneBook.SelectedIndex = -1;
			this.lstviewFavorites.SelectedIndex = -1;
		}
		/// <summary>
		/// Puts the placeholder back when the box is left empty.
		/// </summary>
		private void txtBoxSearch_LostFocus(object sender, RoutedEventArgs e) {
			if (string.Compare((sender as TextBox).Text, string.Empty) == 0) {
				(sender as TextBox).Text = LorneDex.Properties.Resources.sSearch;
			}
		}
		private void txtBoxSearchCallLog_TextChanged(object sender, TextChangedEventArgs e) {
			CollectionViewSource.GetDefaultView(this.lstviewCallLog.ItemsSource).Refresh();
		}
		/// <summary>
		/// The call log view is refreshed only when the new selection is a SortEntry, so a null or
		/// other selection is ignored. Any exception is logged.
		/// </summary>
		private void ddlCallLogSort_SelectionChanged(object sender, SelectionChangedEventArgs e) {
			try {
				if ((sender as ComboBox).SelectedItem is SortEntry) {
					CollectionViewSource.GetDefaultView(this.lstviewCallLog.ItemsSource).Refresh();
				}
			} catch (Exception ex) {
				this._logger.LogException(ex);
			}
		}
		/// <summary>
		/// Builds the top settings menu. HandleSettingsItemLeftButtonClick casts each ID straight
		/// to SettingsTabPages, so every ID has to equal the enum value of its page; About uses 13.
		/// </summary>
		private void FillSettingsListView() {
			List<SettingsListItem> list = new List<SettingsListItem>();
			list.Add(new SettingsListItem {
				SettingsName = "Connection",
				ID = 0
			});
			list.Add(new SettingsListItem {
				SettingsName = "Preferences",
				ID = 1
			});
			list.Add(new SettingsListItem {
				SettingsName = "Phone Book",
				ID = 2
			});
			list.Add(new SettingsListItem {
				SettingsName = "Security",
				ID = 3
			});
			list.Add(new SettingsListItem {
				SettingsName = "About",
				ID = 13
			});
			this.lstviewSettings.ItemsSource = list;
			this.lstviewSettings.Items.Refresh();
		}
		/// <summary>
		/// Builds the connection edit submenu. Its IDs (11, 8, 9, 10) are also read as
		/// SettingsTabPages values.
		/// </summary>
		private void FillConnectionEditListView() {
			List<SettingsListItem> list = new List<SettingsListItem>();
			list.Add(new SettingsListItem {
				SettingsName = "Connection Info",
				ID = 11
			});
			list.Add(new SettingsListItem {
				SettingsName = "Volume Up/Down",
				ID = 8
			});
			list.Add(new SettingsListItem {
				SettingsName = "Mute",
				ID = 9
			});
			list.Add(new SettingsListItem {
				SettingsName = "Custom",
				ID = 10
			});
			this.lstviewSettingsConnection.ItemsSource = list;
			this.lstviewSettingsConnection.Items.Refresh();
		}
		/// <summary>
		/// Fills the language list and selects index 0, the English item.
		/// </summary>
		private void FillLangugeListView() {
			List<LanguageListItem> list = new List<LanguageListItem>();
			list.Add(new LanguageListItem {
				LanguageName = "English",
				ID = 0
			});
			list.Add(new LanguageListItem {
				LanguageName = "Spanish",
				ID = 1
			});
			list.Add(new LanguageListItem {
				LanguageName = "Korean",
				ID = 2
			});
			list.Add(new LanguageListItem {
				LanguageName = "Chinese",
				ID = 3
			});
			list.Add(new LanguageListItem {
				LanguageName = "Japanese",
				ID = 4
			});
			this.lstviewLangages.ItemsSource = list;
			this.lstviewLangages.SelectedIndex = 0;
		}
		/// <summary>
		/// Hides call forwarding and toggles _bSettingsClicked. If no security password is set,
		/// settings open directly. Otherwise the phone controls are dimmed to 0.3 opacity while a
		/// modal password check runs. Only a true result opens settings; false or null goes through
		/// the close handler. Opacity is reset to 1.0 in both cases.
		/// </summary>
		private void btnSettings_Click(object sender, RoutedEventArgs e) {
			this.cnvCallForwarding.Visibility = Visibility.Hidden;
			this._isShowCallForwarding = false;
			this._bSettingsClicked = !this._bSettingsClicked;
			if (string.IsNullOrEmpty(this._Settings.SecurityPassword)) {
				this.ShowSettingsCanvas();
				return;
			}
			this.btnSettingsPassSet.IsChecked = true;
			this.cnvPhoneControls.Opacity = 0.3;
			bool? passwordAccepted = new CheckSecurityPassWindow(this._Settings.SecurityPassword) {
				Owner = this
			}.ShowDialog();
			if (passwordAccepted == true) {
				this.ShowSettingsCanvas();
			} else {
				this.btnSettingsClose_Click(this, null);
			}
			this.cnvPhoneControls.Opacity = 1.0;
		}
		/// <summary>
		/// Leaves settings by clearing the flag and the list selection and re-enabling the tabs. It
		/// then returns to the canvas that fits the state: the start-up canvas before
		/// initialisation, the dialer tab and in-call canvas during a call, and otherwise the idle
		/// canvas. Only that last path hides cnvSettings here.
		/// </summary>
		private void btnSettingsClose_Click(object sender, RoutedEventArgs e) {
			this._bSettingsClicked = false;
			this.EnableTabButtons();
			this.lstviewSettings.SelectedIndex = -1;
			if (this._BoxManager.EnAppState == AppDialerState.enStartUp || this._BoxManager.EnAppState == AppDialerState.enNotInitialized) {
				this.ShowStartUpCanvas();
				return;
			}
			if (this._BoxManager.EnAppState == AppDialerState.enInCall) {
				this.SetDialerTabActive();
				this.ShowInCallCanvas();
				return;
			}
			this.cnvSettings.Visibility = Visibility.Hidden;
			this.ShowIdleCanvas();
		}
		/// <summary>
		/// Disables all five tab buttons; EnableTabButtons below turns the same five back on.
		/// </summary>
		private void DisableTabButtons() {
			this.btnFavorites.IsEnabled = false;
			this.btnDialer.IsEnabled = false;
			this.btnPhoneBook.IsEnabled = false;
			this.btnHistory.IsEnabled = false;
			this.btnSettings2.IsEnabled = false;
		}
		private void EnableTabButtons() {
			this.btnFavorites.IsEnabled = true;
			this.btnDialer.IsEnabled = true;
			this.btnPhoneBook.IsEnabled = true;
			this.btnHistory.IsEnabled = true;
			this.btnSettings2.IsEnabled = true;
		}
		protected void HandleLanguageItemDoubleClick2(object sender, MouseButtonEventArgs e) {
		}
		protected void HandleLanguageItemLeftButtonClick2(object sender, MouseButtonEventArgs e) {
		}
		protected void HandleSettingsItemDoubleClick(object sender, MouseButtonEventArgs e) {
		}
		/// <summary>
		/// Parses the color string with BrushConverter. A string that fails to parse is logged
		/// instead of thrown.
		/// </summary>
		private void SetSettingsFrameColor(string sColor) {
			try {
				new BrushConverter().ConvertFromString(sColor);
			} catch (Exception e) {
				this._logger.LogException(e);
			}
		}
		/// <summary>
		/// Each page has a show branch and a hide branch. Showing a page runs the menu-hide
		/// animation, sets its caption and shows its grid. Hiding it restores the sResSettings
		/// caption, hides the back button and passes "#e1dfd6" as the frame color. Most pages pass
		/// "#fbf9f6" on show; the main menu and language pages pass "#e1dfd6".
		/// </summary>
		protected void DisplaySettingsPage(SettingsTabPages enSettingsPage, bool bShow) {
			switch (enSettingsPage) {
				case SettingsTabPages.enMainSettingsMenu:
					if (bShow) {
						this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
						this.btnSettingsBack.Visibility = Visibility.Hidden;
						this.SetSettingsFrameColor("#e1dfd6");
						this.AnimateShowSettingsMenue();
						return;
					}
					this.AnimateHideSettingsMenue();
					return;
				case SettingsTabPages.enConnection:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.lblSettingsCaption.Content = "Connections";
						// Edit is collapsed while Done is visible, so the two never show together.
						this.btnConnectionEdit.Visibility = (this.btnConnectionDone.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
						this.btnSettingsBack.Visibility = Visibility.Visible;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.btnSortByForConnection.Visibility = Visibility.Visible;
						this.grdSettingsConnections.Visibility = Visibility.Visible;
						// The active connection is selected only once start-up is over. During
						// start-up or before initialisation this step is skipped and the case ends
						// at the break.
						if (this._BoxManager.EnAppState != AppDialerState.enStartUp && this._BoxManager.EnAppState != AppDialerState.enNotInitialized) {
							this.SetSelectedConnectionItemById(this._activeConnection.Id);
							return;
						}
					} else {
						this.btnSortByForConnection.Visibility = Visibility.Hidden;
						this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
						this.btnSettingsBack.Visibility = Visibility.Hidden;
						this.btnConnectionEdit.Visibility = Visibility.Collapsed;
						this.grdSettingsConnections.Visibility = Visibility.Hidden;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.SetSettingsFrameColor("#e1dfd6");
						this.SetSelectedConnectionItemById(-1);
						return;
					}
					break;
				case SettingsTabPages.enPreferences:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettingsPreferences;
						this.btnSettingsBack.Visibility = Visibility.Visible;
						this.grdSettingsPreferences.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					this.grdSettingsPreferences.Visibility = Visibility.Hidden;
					return;
				case SettingsTabPages.enPhoneBook:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettingsPhoneBook;
						this.btnSettingsBack.Visibility = Visibility.Visible;
						this.grdSettingsPhoneBook.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					this.grdSettingsPhoneBook.Visibility = Visibility.Hidden;
					return;
				case SettingsTabPages.enSecurity:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettingsSecurity;
						this.btnSettingsBack.Visibility = Visibility.Visible;
						this.grdSettingsSecurity.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					this.grdSettingsSecurity.Visibility = Visibility.Hidden;
					return;
				case SettingsTabPages.enLanguage:
					if (bShow) {
						this.SetSettingsFrameColor("#e1dfd6");
						this.AnimateHideSettingsMenue();
						this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettingsLanguage;
						this.btnSettingsBack.Visibility = Visibility.Visible;
						this.grdSettingsLanguage.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					this.grdSettingsLanguage.Visibility = Visibility.Hidden;
					return;
				// The connection info page replaces the back button with Cancel and shows Save and
				// Edit. Hiding the page reverses this.
				case SettingsTabPages.enConnectionInfo:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Visible;
						this.lblSettingsCaption.Content = "Edit Connection";
						this.btnEditConnectionCancel.Visibility = Visibility.Visible;
						this.btnSettingsBack.Visibility = Visibility.Hidden;
						this.btnConnectionSave.Visibility = Visibility.Visible;
						this.btnConnectionEdit.Visibility = Visibility.Visible;
						this.btnSortByForConnection.Visibility = Visibility.Hidden;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.btnEditConnectionCancel.Visibility = Visibility.Hidden;
					this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
					this.btnConnectionSave.Visibility = Visibility.Hidden;
					this.btnConnectionEdit.Visibility = Visibility.Collapsed;
					this.SetSettingsFrameColor("#e1dfd6");
					return;
				// This sub-page and the volume, mute, custom, software update and about pages
				// follow one pattern. Save is hidden while the page is open and made visible again
				// when the page is hidden.
				case SettingsTabPages.enConnectionInfos:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.btnConnectionSave.Visibility = Visibility.Hidden;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.grdConnectionsItems.Visibility = Visibility.Visible;
						this.lblSettingsCaption.Content = "Edit Connection";
						this.btnSortByForConnection.Visibility = Visibility.Hidden;
						this.btnSettingsBack.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.btnConnectionSave.Visibility = Visibility.Visible;
					this.grdConnectionsItems.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					return;
				case SettingsTabPages.enVolume:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.btnConnectionSave.Visibility = Visibility.Hidden;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.grdConnectionVolume.Visibility = Visibility.Visible;
						this.lblSettingsCaption.Content = "Edit Connection";
						this.btnSettingsBack.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.btnConnectionSave.Visibility = Visibility.Visible;
					this.grdConnectionVolume.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					return;
				case SettingsTabPages.enMute:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.btnConnectionSave.Visibility = Visibility.Hidden;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.grdMuteButton.Visibility = Visibility.Visible;
						this.lblSettingsCaption.Content = "Edit Connection";
						this.btnSettingsBack.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.btnConnectionSave.Visibility = Visibility.Visible;
					this.grdMuteButton.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					return;
				case SettingsTabPages.enCustom:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.btnConnectionSave.Visibility = Visibility.Hidden;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.grdCustomCommand.Visibility = Visibility.Visible;
						this.lblSettingsCaption.Content = "Edit Connection";
						this.btnSettingsBack.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.btnConnectionSave.Visibility = Visibility.Visible;
					this.grdCustomCommand.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					return;
				case SettingsTabPages.enSoftwareUpdate:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.btnConnectionSave.Visibility = Visibility.Hidden;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.grdSettingSoftwareUpdate.Visibility = Visibility.Visible;
						this.lblSettingsCaption.Content = "Software Update";
						this.btnSettingsBack.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.btnConnectionSave.Visibility = Visibility.Visible;
					this.grdSettingSoftwareUpdate.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					return;
				case SettingsTabPages.enAbout:
					if (bShow) {
						this.SetSettingsFrameColor("#fbf9f6");
						this.AnimateHideSettingsMenue();
						this.btnConnectionSave.Visibility = Visibility.Hidden;
						this.grdSettingsConnectionMenueList.Visibility = Visibility.Hidden;
						this.grdSettingAbout.Visibility = Visibility.Visible;
						this.lblSettingsCaption.Content = "About";
						this.btnSettingsBack.Visibility = Visibility.Visible;
						return;
					}
					this.lblSettingsCaption.Content = LorneDex.Properties.Resources.sResSettings;
					this.btnSettingsBack.Visibility = Visibility.Hidden;
					this.btnConnectionSave.Visibility = Visibility.Visible;
					this.grdSettingAbout.Visibility = Visibility.Hidden;
					this.SetSettingsFrameColor("#e1dfd6");
					// The break here has the same effect as the returns in the other cases,
					// because nothing follows the switch.
					break;
				default:
					return;
			}
		}
		/// <summary>
		/// The sender must be a ListBoxItem holding a SettingsListItem. Its ID is cast directly to
		/// SettingsTabPages and the page is shown.
		/// </summary>
		protected void HandleSettingsItemLeftButtonClick(object sender, MouseButtonEventArgs e) {
			SettingsListItem settingsListItem = ((ListBoxItem)sender).Content as SettingsListItem;
			this.DisplaySettingsPage((SettingsTabPages)settingsListItem.ID, true);
		}
	}
}
