/*
 * Dialog asking for a transfer type: the two transfer buttons set EnTransferType to assigned or
 * blind and close with DialogResult true. Cancel closes with false and leaves the value as it was,
 * which is enUnknown unless the caller set it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace LorneDex
{
    public partial class TransferTypePopup : Window
    {
        TransferType _enTransferType = TransferType.enUnknown;
        public TransferType EnTransferType
        {
            get
            {
                return _enTransferType;
            }
            set
            {
                _enTransferType = value;
            }
        }

        public TransferTypePopup()
        {
            InitializeComponent();
        }

        private void btnAssignedTransfer_Click(object sender, RoutedEventArgs e)
        {
            _enTransferType = TransferType.enAssigned;
            DialogResult = true;
        }

        private void btnBlindTransfer_Click(object sender, RoutedEventArgs e)
        {
            _enTransferType = TransferType.enBlind;
            DialogResult = true;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
