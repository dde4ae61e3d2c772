/*
 * Dialog that lists speed-dial entries and reports the choice. Selecting a row, or pressing Done
 * with a row selected, stores that entry's Id in ContactId and its speed-dial digit in
 * SpdDialDigit, then closes with DialogResult true. Clicking the background or Cancel closes with
 * false and leaves both values at -1 and 0 unless the caller set them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace LorneDex
{
    public partial class SpeedDialPopup : Window
    {
        /// <summary>
        /// Becomes the list view's ItemsSource in Window_Loaded; the parameterless constructor
        /// leaves it null, and then no source is set.
        /// </summary>
        List<SortEntry> _lstSpeedDialNumbers = null;

        private int _contactId = -1;
        public int ContactId
        {
            get 
            {
                return _contactId;
            }
            set
            {
                _contactId = value;
            }

        }

        private int _spdDialDigit = 0;

        public int SpdDialDigit
        {
            get { return _spdDialDigit; }
            set { _spdDialDigit = value; }
        }
        public SpeedDialPopup()
        {
            InitializeComponent();
        }

        public SpeedDialPopup(List<SortEntry> lstSpeedDialNumbers)
        {
            InitializeComponent();
            _lstSpeedDialNumbers = lstSpeedDialNumbers;
        }
        protected void HandleSpeedDialItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        protected void HandleSpeedDialItemLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
           
        }

        public void ChangeSpeedDialListPosition()
        {
            try
            {
                // Moves grdList to 121 units from the top of its Canvas; if this throws, the
                // message is written to the console.
                Canvas.SetTop(grdList, 121);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (_lstSpeedDialNumbers != null)
            {
                lstviewSpeedDial.ItemsSource = _lstSpeedDialNumbers;
            }
        }

        private void rcBackground_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left click on the background cancels the dialog.
            DialogResult = false;
        }

        private void lstviewSpeedDial_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ListView lstView = sender as ListView;
            SortEntry spedEntry = lstView.SelectedItem as SortEntry;

            if (spedEntry != null)
            {
                _contactId = spedEntry.Id;
                // The digit is the row position plus one, so the first row gives 1 and the fifth
                // gives 5; the order of the list therefore decides each entry's digit.
                _spdDialDigit = lstviewSpeedDial.SelectedIndex + 1;
                DialogResult = true;
            }
        }

        /// <summary>
        /// Does the same as a selection change, and does nothing if no row is selected, leaving the
        /// dialog open.
        /// </summary>
        private void speedDialDone(object sender, RoutedEventArgs e)
        {
            SortEntry spedEntry = lstviewSpeedDial.SelectedItem as SortEntry;

            if (spedEntry != null)
            {
                _contactId = spedEntry.Id;
                _spdDialDigit = lstviewSpeedDial.SelectedIndex + 1;
                DialogResult = true;
            }
        }

        private void speedDialCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
