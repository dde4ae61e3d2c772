/*
 * Asks for a password and compares it with the one passed in. A match closes the window with
 * DialogResult true. A mismatch shows a warning and leaves the window open for another try. Cancel
 * closes it with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using LorneDex.Properties;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for CheckSecurityPassWindow.xaml
    /// </summary>
    public partial class CheckSecurityPassWindow : Window
    {
        #region Private Fields

        private string _sSecurityPassword;

        #endregion

        #region Constructors

        public CheckSecurityPassWindow(string sSecurityPassword)
        {
            InitializeComponent();
            this._sSecurityPassword = sSecurityPassword;
        }

        #endregion

        #region Events Handlers

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With ignoreCase false the comparison is case-sensitive, so "Abc" does not match
            // "abc".
            if (String.Compare(txtbSecurityPass.Password, _sSecurityPassword, false) == 0)
            {
                this.DialogResult = true;
            }
            else
            {
                MessageBox.Show( LorneDex.Properties.Resources.sResPassIncorrect , LorneDex.Properties.Resources.sAppCaption, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion
    }
}
