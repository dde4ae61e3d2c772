/*
 * Lets the user pick one of the caller's connections and choose which one auto-connects on
 * startup. The caller passes the list and a preselected index, and on DialogResult true it reads
 * SelectedIndex and DoAutoConnectOnStartup. Selecting a row copies its name and AutoConnect flag
 * into the detail controls. Toggling the checkbox writes the flag back into the selected
 * Connections object and clears it on the others. The _bDoUpdateChecked flag keeps those two
 * directions apart.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LorneDex.Properties;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for ChangeConnectionWindow.xaml
    /// </summary>
    public partial class ChangeConnectionWindow : Window
    {
        #region Ctor/dtor

        /// <summary>
        /// Without a list, Window_Loaded binds nothing and SelectedIndex stays -1.
        /// </summary>
        public ChangeConnectionWindow()
        {
            this.InitializeComponent();
        }

        public ChangeConnectionWindow(int iSelectedIndex, List<Connections> lstConnections)
        {
            this.InitializeComponent();
            _lstAvailableConnections = lstConnections;
            _iSelectedIndex = iSelectedIndex;
        }

        #endregion

        #region Properties

        public int SelectedIndex
        {
            get { return _iSelectedIndex; }
            set { _iSelectedIndex = value; }
        }
        public bool DoAutoConnectOnStartup
        {
            get { return _bDoAutoConnectOnStartup; }
            set { _bDoAutoConnectOnStartup = value; }
        }
        #endregion
        #region Private fields
        /// <summary>
        /// -1 means no row is selected, as with ListView.SelectedIndex.
        /// </summary>
        private int _iSelectedIndex = -1;
        private bool _bDoAutoConnectOnStartup;
        /// <summary>
        /// Set to false while SelectionChanged pushes a row's flag into the checkbox, so the
        /// Checked or Unchecked handler that this raises does not write it back.
        /// </summary>
        private bool _bDoUpdateChecked = true;
        private List<Connections> _lstAvailableConnections;
        #endregion

        #region Private methods

        /// <summary>
        /// Binding waits for Loaded. A valid stored index then selects its row, which raises
        /// SelectionChanged and fills in the details.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if(null != _lstAvailableConnections)
            {
                lstviewAvailableConnections.ItemsSource = _lstAvailableConnections;
                lstviewAvailableConnections.SelectedIndex = _iSelectedIndex;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// Handles double click on connection list item
        /// </summary>
        protected void HandleMyConnectionsItemDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click accepts the current selection, the same as the connect button.
            GetConnectionDetails();
            this.DialogResult = true;
        }
        protected void HandleMyConnectionsItemLeftButtonClick(object sender, MouseButtonEventArgs e)
        {
        }
        private void lstviewAvailableConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // When the selection is cleared, SelectedIndex is -1 and the indexing throws; the
                // catch writes the message to the console and leaves the details unchanged.
                int iIndex = ((ListBox)sender).SelectedIndex;
                txtbConnectionNameItem.Text = _lstAvailableConnections[iIndex].ConnectionName;
                _bDoUpdateChecked = false;
                chbDoAutoConnectOnStartUp.IsChecked = _lstAvailableConnections[iIndex].AutoConnect;
                _bDoUpdateChecked = true;
            }
            catch(Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private void btnDoConnect_Click(object sender, RoutedEventArgs e)
        {
            GetConnectionDetails();
            this.DialogResult = true;
        }

        private void btnCloseForm_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        private void GetConnectionDetails()
        {
            // Takes a snapshot of the checkbox and the selection, which the caller reads through
            // the properties once the dialog closes.
            _bDoAutoConnectOnStartup = (bool)chbDoAutoConnectOnStartUp.IsChecked;
            _iSelectedIndex = lstviewAvailableConnections.SelectedIndex;
        }

        private void chbDoAutoConnectOnStartUp_Checked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if(_bDoUpdateChecked)
            UpdateAutoConnectOption(lstviewAvailableConnections, (bool)cb.IsChecked);
        }

        private void chbDoAutoConnectOnStartUp_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox cb = sender as CheckBox;
            if (_bDoUpdateChecked)
                UpdateAutoConnectOption(lstviewAvailableConnections, (bool)cb.IsChecked);
        }

        /// <summary>
        /// Sets the flag on the selected connection. Turning it on also clears it on every
        /// connection with a different Id, so only that connection, or ones sharing its Id, stay
        /// marked. Turning it off leaves the others as they are. Items.Refresh redraws the rows so
        /// they show the change.
        /// </summary>
        private void UpdateAutoConnectOption(ListView lstViewSource, bool bChecked)
        {
            try
            {
                Connections connection = lstViewSource.SelectedItem as Connections;
                if (null != connection)
                {
                    connection.AutoConnect = bChecked;
                    if (connection.AutoConnect)
                    {
                        foreach (Connections litm in _lstAvailableConnections)
                        {
                            if (litm.Id != connection.Id)
                            {
                                litm.AutoConnect = false;
                            }
                        }
                    }

                    lstviewAvailableConnections.Items.Refresh();

                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Uses the row's own DataContext, so the index is that row's position even when a
        /// different row is selected; IndexOf gives -1 if the connection is not in the list.
        /// </summary>
        private void btnConnectConnection_Click(object sender, RoutedEventArgs e)
        {
            Button tempButton = sender as Button;
            Connections connection = tempButton.DataContext as Connections;
            _bDoAutoConnectOnStartup = (bool)chbDoAutoConnectOnStartUp.IsChecked;
            _iSelectedIndex = _lstAvailableConnections.IndexOf(connection);
            this.DialogResult = true;
        }
        #endregion


    }
}
