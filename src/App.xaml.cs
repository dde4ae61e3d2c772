using LorneDex.Test;
using System.Globalization;
using System.Threading;
using System.Windows;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {

        private App()
        {
            // Ugliest of Hacks
            AppTest.Prepare();
            // Set in the constructor, before the startup window is created, so its interface uses
            // English.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
        }

    }
}
