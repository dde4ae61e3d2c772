/*
 * Code-behind for a dialog that edits one contact's names, company, favorite flag and phone rows.
 * LoadContactDetails must run first, because Window_Loaded copies that contact's phone entries
 * into a local list bound to lstViewPhones. Edits then touch only those copies until
 * GetContactDetails writes the form and the list back onto the contact, after Save has set
 * DialogResult to true. The row handlers move the default flag when rows change, saving drops
 * blank numbers, and a chosen speed-dial slot is checked against the other rows and the shared map
 * passed to the constructor, with a prompt to override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

using LorneDex.Properties;


namespace LorneDex
{
    /// <summary>
    /// Interaction logic for AddEditContactEntry.xaml
    /// </summary>
    public partial class AddEditContactEntry
    {
        ILogger _logger = new Logger(typeof(AddEditContactEntry));
        /// <summary>
        /// Working copies of the phone rows, used as the list view's item source. List raises no
        /// change events, so every change is followed by lstViewPhones.Items.Refresh.
        /// </summary>
        private List<PhoneEntry> _lstPhoneEntries = new List<PhoneEntry>();
   
        /// <summary>
        /// LoadContactDetails replaces this; without that call a new Contact is edited.
        /// Window_Loaded loops over its LstPhoneEntries, so that list must not be null.
        /// </summary>
        Contact _Contact = new Contact();
        bool _bIsFavorites;
            
        /// <summary>
        /// Maps each speed-dial slot to its assigned text and is shared with the caller. A slot
        /// counts as taken when its value is not empty.
        /// </summary>
        Dictionary<int, string> _lstSpeedDialItems;
        Dictionary<int, string> _tempSpeedDial;

        /// <summary>
        /// Cleared just before a selection is reverted in code, so the SelectionChanged raised by
        /// that revert skips the speed-dial check.
        /// </summary>
        bool _handleSelection = true;

        /// <summary>
        /// The given dictionary is kept by reference for conflict checks. The copy is not read by
        /// anything.
        /// </summary>
        public AddEditContactEntry(Dictionary<int, string> lstSpdDial)
        {
            InitializeComponent();
            _lstSpeedDialItems = lstSpdDial;
            _tempSpeedDial = new Dictionary<int, string>(lstSpdDial);
            lstViewPhones.ItemsSource = _lstPhoneEntries;
        }

        /// <summary>
        /// Loading the contact information in the Add/Edit window
        /// </summary>
        public void LoadContactDetails(Contact item)
        {
            // Fills only the text fields and the favorite star. Phone rows are built later from
            // the stored contact in Window_Loaded.
            txtbFirstName.Text = item.FirstName;
            txtbLastName.Text = item.LastName;
            txtbCompany.Text = item.Company;
            txtbMiddleName.Text = item.MiddleName;
            _bIsFavorites = item.IsFavorite;
            SetFavoriteFormState();
            _Contact = item;
        }



        /// <summary>
        /// get contact detail from window and save it only after user clicked on OK button
        /// </summary>
        public void GetContactDetails(out Contact item)
        {
            // Writes back onto the same object that LoadContactDetails received, so the caller's
            // instance changes too. Name joins the parts with single spaces, giving Ann Lee, or
            // Ann B Lee when a middle name exists.
            _Contact.FirstName = txtbFirstName.Text;
            _Contact.LastName = txtbLastName.Text;
            _Contact.MiddleName = txtbMiddleName.Text;
            if (string.IsNullOrEmpty(txtbMiddleName.Text))
            {
                _Contact.Name = txtbFirstName.Text + " " + txtbLastName.Text;
            }
            else
            {
                _Contact.Name = txtbFirstName.Text + " " + txtbMiddleName.Text + " " + txtbLastName.Text;
            }
            _Contact.Company = txtbCompany.Text;
            _Contact.IsFavorite = _bIsFavorites;
            _Contact.LstPhoneEntries = _lstPhoneEntries;
            item = _Contact;
        }


        /// <summary>
        /// Returns true when at least one row has a number, deleting every blank row on the way.
        /// After a delete the index is set to -1 so the loop restarts at 0, because removal shifts
        /// the rows that follow. For rows 555, blank, blank, it removes index 1, restarts, removes
        /// the new index 1 and returns true. An all-blank list ends empty and returns false.
        /// </summary>
        private bool IsValidPhones()
        {
            bool bReturn = false;
            for (int i = 0; i < _lstPhoneEntries.Count; i++)
            {
                if (!string.IsNullOrEmpty(_lstPhoneEntries[i].PhoneNumber))
                {
                    bReturn = true;
                }
                else
                {
                    DeletePhoneEntryFromList(_lstPhoneEntries[i]);
                    i = -1;
                }
            }
            return bReturn;
        }

        private void txtbFirstName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void txtbFirstName_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {

        }

        private void txtbLastName_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void txtbLastName_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {

        }
        void SetFavoriteFormState()
        {
            try
            {
                // An inactive star is shown with the label dimmed to 0.3 opacity. Any exception
                // while setting the image is logged rather than thrown to the click handler.
                string strImage = "";
                if (!_bIsFavorites)
                {
                    strImage = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_favorite_inactive.png";
                    lblFavoritesStatus.Opacity = 0.3;
                }
                else
                {
                    strImage = "pack://application:,,,/CP2_Dialer;component/ResourcesArt/ic_favorite_active.png";
                    lblFavoritesStatus.Opacity = 1;
                }
                imgFavoriteStar.Source = new BitmapImage(new Uri(strImage, UriKind.RelativeOrAbsolute));

            }
            catch (Exception s)
            {
                _logger.LogException(s);
            }
        }

        private void imgFavoriteStar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only the local flag changes here; the contact receives it in GetContactDetails.
            _bIsFavorites = !_bIsFavorites;
            SetFavoriteFormState();

        }
        private void rbDefault_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The clicked row comes from the radio button's Tag. After that row is marked, every
            // other row that was default is cleared so a single default remains, and the view is
            // refreshed to redraw the buttons.
            RadioButton rdBtn = sender as RadioButton;
            if (rdBtn != null)
            {
                if (rdBtn.Tag is PhoneEntry)
                {
                    PhoneEntry item = rdBtn.Tag as PhoneEntry;
                    item.IsDefaultNumber = true;
                    if (item.IsDefaultNumber)
                    {
                        foreach (var phoneEntry in _lstPhoneEntries)
                        {
                            if (phoneEntry != item && phoneEntry.IsDefaultNumber)
                            {
                                phoneEntry.IsDefaultNumber = false;
                            }
                        }
                        lstViewPhones.Items.Refresh();
                    }
                }
            }
        }
        private void imgIcAdd_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Adding stops once four rows exist. The first row added to an empty list becomes the
            // default, and a new row starts with no speed-dial slot.
            if (_lstPhoneEntries.Count > 3)
            {
                return;
            }
            PhoneEntry item = new PhoneEntry();
            item.PhoneNumber = "";
            item.SpdDial = 0;
            item.EnPhoneType = PhoneType.enHome;
            item.IsDefaultNumber = (_lstPhoneEntries.Count == 0);
            _lstPhoneEntries.Add(item);

            lstViewPhones.Focus();
            lstViewPhones.Items.Refresh();
        }
        /// <summary>
        /// When the deleted row held the default, the flag moves to whichever row is now first.
        /// Removing the last row leaves no default.
        /// </summary>
        private void DeletePhoneEntryFromList(PhoneEntry item)
        {
            try
            {
                bool bIsDefaultDeleted = item.IsDefaultNumber;
                _lstPhoneEntries.Remove(item);
                if (bIsDefaultDeleted && _lstPhoneEntries.Count > 0)
                {
                    _lstPhoneEntries[0].IsDefaultNumber = true;
                }
                lstViewPhones.Focus();
                lstViewPhones.Items.Refresh();
            }
            catch (Exception s)
            {
                _logger.LogException(s);
            }
        }
        private void imgIcDelete_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img != null)
            {
                if (img.Tag is PhoneEntry)
                {
                    PhoneEntry item = img.Tag as PhoneEntry;
                    DeletePhoneEntryFromList(item);
                }
            }
        }

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Rows are copied field by field, so edits and deletions in the dialog do not touch
            // the contact's own entries until GetContactDetails swaps in this list. A contact with
            // no phones gets one blank default row.
            for (int i = 0; i < _Contact.LstPhoneEntries.Count; i++)
            {
                PhoneEntry item = new PhoneEntry();
                item.iPhoneType = _Contact.LstPhoneEntries[i].iPhoneType;
                item.EnPhoneType = _Contact.LstPhoneEntries[i].EnPhoneType;
                item.IsDefaultNumber = _Contact.LstPhoneEntries[i].IsDefaultNumber;
                item.PhoneNumber = _Contact.LstPhoneEntries[i].PhoneNumber;
                item.SpdDial = _Contact.LstPhoneEntries[i].SpdDial;
                item.SpdDialPosition = _Contact.LstPhoneEntries[i].SpdDialPosition;
                _lstPhoneEntries.Add(item);
            }
            if (_lstPhoneEntries.Count == 0)
            {
                imgIcAdd_MouseLeftButtonDown(this, null);
            }

            lstViewPhones.Items.Refresh();
        }

        private void btnSaveContact_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Both first and last name are required, and the same warning text covers both the
            // name and the phone checks.
            if (string.IsNullOrEmpty(txtbFirstName.Text) || string.IsNullOrEmpty(txtbLastName.Text))
            {
                System.Windows.MessageBox.Show(LorneDex.Properties.Resources.sSaveContactWarn, LorneDex.Properties.Resources.sAppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                return;
            }

            // IsValidPhones has already removed the blank rows, so when none remain a fresh blank
            // row is added for the user to fill in.
            if (!IsValidPhones())
            {
                System.Windows.MessageBox.Show(LorneDex.Properties.Resources.sSaveContactWarn, LorneDex.Properties.Resources.sAppCaption, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
                imgIcAdd_MouseLeftButtonDown(this, null);
                return;
            }
            // Setting DialogResult closes the dialog, and the caller then reads the edits through
            // GetContactDetails.
            this.DialogResult = true;

        }

        private void btnCancelContact_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        /// <summary>
        /// A slot is valid when the shared map holds no non-empty value for it and fewer than two
        /// rows carry it. For slot 3 with an empty map and one row already on 3, the count is 1 and
        /// the slot passes; a second row on 3 fails it.
        /// </summary>
        private bool CheckValidSpeedDial(int speedDialPosition)
        {
            int count = _lstPhoneEntries.Count(p => p.SpdDial == speedDialPosition);
            return !_lstSpeedDialItems.Any(p => p.Key == speedDialPosition && p.Value != string.Empty) && count < 2;
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (_handleSelection)
                {
                    string value = (sender as ComboBox).SelectedItem as string;
                    PhoneEntry entry = (sender as ComboBox).DataContext as PhoneEntry;
                    // "-" does not convert to a number, so the conversion throws; the exception is
                    // logged and the prompt is skipped. A null converts to 0 and fails the check below.
                    int iIndex = Convert.ToInt32(value);

                    // The prompt appears only for a real slot number that fails
                    // CheckValidSpeedDial; empty and dash selections pass without a check.
                    if (!string.IsNullOrEmpty(value) && 0 != String.Compare("-", value) && !CheckValidSpeedDial(iIndex))
                    {
                        string sFormat = "Speed dial {0} already in use. Override?";
                        if (System.Windows.MessageBox.Show( string.Format(sFormat, iIndex), Properties.Resources.sResOwerrideConfirm, System.Windows.MessageBoxButton.YesNo )
                            == System.Windows.MessageBoxResult.No)
                        {
                            ComboBox cb = (ComboBox)sender;
                            _handleSelection = false;
                            // Answering No restores the previously selected item, taken from
                            // RemovedItems.
                            cb.SelectedItem = e.RemovedItems[0];
                            return;
                        }
                        else
                        {
                            // On override, another entry with this position has its slot cleared.
                            // Find returns null when the conflict comes only from the shared map;
                            // the caller clears that slot on the other contact after saving.
                            PhoneEntry other = _lstPhoneEntries.Find( p => p.SpdDial == iIndex && p != entry );
                            if (other != null)
                            {
                                other.SpdDial = 0;
                            }
                            lstViewPhones.Items.Refresh();
                        }
                    }
                }
                // Turned back on on every path that does not return early, so only the single
                // revert event is skipped.
                _handleSelection = true;
            }
            catch (Exception s)
            {
                _logger.LogException(s);
            }
        }
    }
}
