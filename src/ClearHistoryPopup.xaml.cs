using System;
using System.Windows;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for ClearHistoryPopup.xaml: a Yes/No confirmation. Closing it any other
    /// way (the title bar, Alt+F4) leaves DialogResult false, as WPF does for a dialog.
    /// </summary>
    public partial class ClearHistoryPopup
    {
        /// <summary>
        /// Default constructor, asks whether to clear the call history.
        /// </summary>
        public ClearHistoryPopup()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Constructor that shows the question in two lines.
        /// </summary>
        /// <param name="sLine1"></param>
        /// <param name="sLine2"></param>
        public ClearHistoryPopup(String sLine1, String sLine2)
        {
            InitializeComponent();
            txtbLine1.Text = sLine1;
            txtbLine2.Text = sLine2;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
