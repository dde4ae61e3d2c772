using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace LorneDex
{
    /// <summary>
    /// Window Helpers
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Check If Window Is Opened
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsWindowOpen<T>(string name = "") where T : Window
        {
            // An empty name matches any open window of type T. Otherwise the match is on the
            // exact, case-sensitive Name. The Windows collection is read on the UI thread.
            return string.IsNullOrEmpty(name) ? Application.Current.Windows.OfType<T>().Any() : Application.Current.Windows.OfType<T>().Any(w => w.Name.Equals(name));
        }
    }
}
