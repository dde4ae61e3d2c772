/*
 * Picks an embedded bitmap resource by the binding's converter parameter and turns it into a WPF
 * ImageSource for display. For the navigation icons the bound value must be a Visibility, and
 * Visible selects the orange variant. Any other Visibility, or a null value, selects the grey or
 * plain variant. An unknown parameter returns the bound value unchanged, and ConvertBack is not
 * supported, so the converter is one-way only.
 */
using LorneDex.Properties;
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;

namespace LorneDex.Converters
{
    public class WPFBitmapConverter : IValueConverter
    {
        /// <summary>
        /// The hard cast of value to Visibility throws InvalidCastException when a non-null value
        /// of any other type is bound. For example, parameter "Dialer" with Visibility.Collapsed
        /// gives Dialer_grey_32, and with Visible gives Dialer_orange_32.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Bitmap bitmap = null;
            bool bVisible = false;
            if (value != null)
                bVisible = (System.Windows.Visibility)value == System.Windows.Visibility.Visible;
            // The as cast yields null for a missing or non-string parameter, and the switch then
            // takes the default branch.
            string sParam = (parameter as string);

            switch (sParam)
            {
                // The sort and call-forward icons are fixed and ignore the visibility flag.
                case "SortIcon":
                    bitmap = Resources.Sort_32;
                    break;
                case "CallFWEnabled":
                    bitmap = Resources.Forward_enabled_64;
                    break;
                case "CallFW":
                    bitmap = Resources.Forward_64;
                    break;
                case "Favorites":
                    if (bVisible == false)
                        bitmap = Resources.Favorite_grey_32;
                    else
                        bitmap = Resources.Favorite_orange_32;
                    break;
                case "Dialer":
                    if (bVisible == false)
                        bitmap = Resources.Dialer_grey_32;
                    else
                        bitmap = Resources.Dialer_orange_32;
                    break;
                case "PhoneBook":
                    if (bVisible == false)
                        bitmap = Resources.Phone_book_grey_32;
                    else
                        bitmap = Resources.Phone_book_orange_32;
                    break;
                case "Logs":
                    if (bVisible == false)
                        bitmap = Resources.Call_log_32;
                    else
                        bitmap = Resources.Call_log_orange_32;
                    break;
                case "Settings":
                    if (bVisible == false)
                        bitmap = Resources.Settings_grey_32;
                    else
                        bitmap = Resources.Settings_orange_32;
                    break;
                default:
                    break;
            }

            // With no matching parameter the bound value is returned as is (a Visibility or null),
            // not an image.
            if (bitmap != null)
            {
                return (ConvertBitmap(bitmap));
            }
            else
            {
                return (value);
            }            
        }

        /// <summary>
        /// Releases the GDI handle that GetHbitmap allocates; the garbage collector does not free
        /// it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// Every call creates a new GDI bitmap handle through GetHbitmap and a fresh BitmapSource;
        /// the BitmapSource holds a copy, so the handle is deleted once it is made.
        /// </summary>
        private ImageSource ConvertBitmap(Bitmap bitmap)
        {
          IntPtr hBitmap = bitmap.GetHbitmap();
          // A zero palette, an empty rectangle and empty size options copy the whole bitmap at its
          // own size.
          ImageSource source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
          DeleteObject(hBitmap);
          return source;
        }

        /// <summary>
        /// Throws for any call, so a TwoWay or OneWayToSource binding fails on its first
        /// write-back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

} //--- LorneDex
