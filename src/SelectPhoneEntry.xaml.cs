using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace LorneDex
{
    /// <summary>
    /// Picks one of a contact's numbers. The caller fills ListPhoneEntries and reads SelectedEntry
    /// after a true DialogResult.
    /// </summary>
    public partial class SelectPhoneEntry : Window
    {
        private PhoneEntry _selectedEntry = null;
        public PhoneEntry SelectedEntry
        {
            get { return _selectedEntry; }
        }

        public SelectPhoneEntry()
        {
            InitializeComponent();
        }

        protected void HandlePhoneEntryItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            PickEntry(((ListViewItem)sender).Content as PhoneEntry);
        }

        /// <summary>
        /// A click on the backdrop outside the list cancels.
        /// </summary>
        private void rcBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DialogResult = false;
        }

        private void btnDone_Click(object sender, RoutedEventArgs e)
        {
            PickEntry(ListPhoneEntries.SelectedItem as PhoneEntry);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// With no entry picked, the popup stays open.
        /// </summary>
        private void PickEntry(PhoneEntry entry)
        {
            if (entry != null)
            {
                _selectedEntry = entry;
                DialogResult = true;
            }
        }
    }
}
