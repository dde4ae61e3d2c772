using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private void lblPhoneNumber_FocusableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.lblPhoneNumber.IsFocused && lblPhoneNumber.Text != null && lblPhoneNumber.Text.Length > 0)
            {
                // When focus is acquired, set the insertion pointer to the end of existing entry.
                this.lblPhoneNumber.SelectionStart = this.lblPhoneNumber.Text.Length;
                this.lblPhoneNumber.SelectionLength = 0;
            }
        }

        private void lblPhoneNumber_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // If the user has used the mouse or keyboard to set the current insertion pointer to somewhere other than the end of existing entry,
            // set it back to the end of existing entry.
            if (lblPhoneNumber.Text != null && lblPhoneNumber.Text.Length > 0 && lblPhoneNumber.SelectionStart != lblPhoneNumber.Text.Length)
            {
                // Setting this raises SelectionChanged again, but the check then fails, so it does
                // not loop.
                lblPhoneNumber.SelectionStart = lblPhoneNumber.Text.Length;
                lblPhoneNumber.SelectionLength = 0;
            }
        }

        private void cnvDialerKeyPadArea_MouseUp(object sender, MouseButtonEventArgs e)
        {
            lblPhoneNumber.Focus();
        }
        
        private void btnUser1_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        
        private void ListViewScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Throws unless this handler is attached to a ScrollViewer.
            ScrollViewer scv = (ScrollViewer)sender;
            // One wheel notch is usually a Delta of 120, so an offset of 300 becomes 180 when
            // rolling away from the user, which scrolls the list up.
            scv.ScrollToVerticalOffset(scv.VerticalOffset - e.Delta);
            // Marking it handled stops the inner list from applying its own wheel scroll on top of
            // this one.
            e.Handled = true;
        }
    }
}
