/*
 * A WPF warning dialog: callers set Message, choose whether Cancel is shown and whether text is
 * cut to one line, then show it. When it is shown with ShowDialog, OK and Cancel set DialogResult
 * to true or false, which closes the window and becomes ShowDialog's return value. The warning
 * icon is loaded after the content first renders.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;

namespace LorneDex.View.Dialog
{
    /// <summary>
    /// Interaction logic for C1MessageDialog.xaml
    /// </summary>
    public partial class C1MessageDialog : Window
    {
        #region Public Properties

        public string Message
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public bool CancelButtonPresent
        {
            set { if (value) { btnDialogCancel.Visibility = Visibility.Visible; } else { btnDialogCancel.Visibility = Visibility.Collapsed; } }
            // Collapsed reads as false; the setter never uses Hidden.
            get { return (btnDialogCancel.Visibility == Visibility.Visible); }
        }

        public bool TrimText
        {
            set
            {
                // True keeps one line ending in an ellipsis when too long; false wraps and never
                // trims.
                if (value) 
                {
                    lblMessage.TextTrimming = TextTrimming.CharacterEllipsis;
                    lblMessage.TextWrapping = TextWrapping.NoWrap;
                }
                else
                {
                    lblMessage.TextTrimming = TextTrimming.None;
                    lblMessage.TextWrapping= TextWrapping.Wrap;
                }
            }
            get
            {
                // Only the trimming mode is checked, not wrapping.
                return (lblMessage.TextTrimming == TextTrimming.CharacterEllipsis);
            }
        }

        #endregion

        public C1MessageDialog()
        {
            InitializeComponent();
        }

        #region Override/Event Methods

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // Copies the system warning icon's handle into a WPF bitmap; Int32Rect.Empty takes the
            // whole image.
            this.imgWarning.Source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }

        private void btnDialogOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void btnDialogCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
        #endregion
    }
}
