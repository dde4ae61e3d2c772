using System;
using System.Windows;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for EditHistoryEntryPopup.xaml
    /// </summary>
    public partial class EditHistoryEntryPopup
    {
        Contact _contDetails;

        #region Public Properties
        /// <summary>
        /// Reads the text box directly, so after ShowDialog returns it gives the number as the user
        /// left it, edits included.
        /// </summary>
        public String Phone
        {
            get { return txtbPhoneNumber.Text; }
        }
        #endregion

        /// <summary>
        /// Default constructor, leaves the caller name and phone number empty.
        /// </summary>
        public EditHistoryEntryPopup()
        {
          InitializeComponent();
        }
        /// <summary>
        /// Constructor that takes a Contact object (call history)
        /// </summary>
        /// <param name="contDetails"></param>
        /// <param name="sNumber"></param>
        public EditHistoryEntryPopup(Contact contDetails, String sNumber)
        {
            InitializeComponent();
            _contDetails = contDetails;

            txtbPhoneNumber.Text = sNumber;
            // A null contact still shows the number; only the name label stays empty.
            if (contDetails != null)
            {
                lblCallerName.Content = _contDetails.Name;
            }
        }
        /// <summary>
        /// Constructor sets the displayed values from individual provided values.
        /// Does not use the Contact object to pass the phone number.
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="sCompany"></param>
        /// <param name="sPhoneDesignation"></param>
        /// <param name="sNumber"></param>
        public EditHistoryEntryPopup(String sName, String sCompany, String sPhoneDesignation, String sNumber)
        {
            InitializeComponent();

            _contDetails = null;
            txtbPhoneNumber.Text = sNumber;
            lblCallerName.Content = sName;
        }

        private void btnDial_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return true; this works
            // only when the window was opened with ShowDialog.
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
