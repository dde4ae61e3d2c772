/*
 * A volume popup that binds to itself and hides after a spell with no volume changes. ShowForm
 * restores its size and opacity and starts a half-second timer. Each tick counts down from 6, and
 * at zero the window shrinks to 1x1 and near-transparent instead of closing, then the timer stops.
 * Setting Volume within the slider's range resets the countdown, so steady changes keep it
 * visible. SetSliderRanges sets the limits the Volume setter checks against.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace LorneDex
{
    /// <summary>
    /// Interaction logic for VolumeControlWindow.xaml
    /// </summary>
    public partial class VolumeControlWindow : Window, INotifyPropertyChanged
    {
        // Private Data Members
        private double _volume;
        /// <summary>
        /// Six ticks of 500 ms give about three seconds of visibility after the last reset.
        /// </summary>
        private int _iTimeToClose = 6;
        private DispatcherTimer _tmCanCloseItNow =    new DispatcherTimer();
        private bool   _bIsShown                 =    false;



        // Ctor
        public VolumeControlWindow()
        {
            InitializeComponent();
            // Binding to itself lets the XAML reach Volume, and OnPropertyChanged("Volume")
            // refreshes those bindings.
            DataContext = this;

            // Set Up The TimeOut Timer
            _tmCanCloseItNow.Interval   =  new TimeSpan( 0, 0, 0, 0, 500);      // About 500 Milliseconds
            _tmCanCloseItNow.Tick      +=  tmCanCloseItNow_Tick;
        }

        #region Public Properties
        //------------------------------------------------------------------------------
        public double Volume
        {
            get { return _volume; }
            set
            {
                // Values outside the slider's current limits are dropped without notice, leaving
                // the volume and the countdown unchanged.
                if (value >= sliderVolume.Minimum && value <= sliderVolume.Maximum)
                {
                    // Invalidate the TimeOut Counter
                    _iTimeToClose = 6;
                    _volume = value;
                    // Notify bound events
                    OnPropertyChanged("Volume");
                }
            }
        }

        //------------------------------------------------------------------------------
        public bool IsShown
        {
            get { return _bIsShown; }
            set { _bIsShown = value; }
        }
        #endregion     // Public  Properties

        #region INotifyPropertyChanged Implementation
        //------------------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        //------------------------------------------------------------------------------
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion   // INotifyPropertyChanged Implementation

        #region Timer Implementation
        // This timer is fired every .5 seconds 
        //--------------------------------------------------------------------
        private void tmCanCloseItNow_Tick( object sender, EventArgs e )
        {
            try
            {
                _iTimeToClose--;

                if(_iTimeToClose <= 0 )
                {
                    // Clearing the flag lets callers read IsShown to tell that the popup has
                    // hidden itself.
                    _bIsShown      = false;
                    // The window object stays alive, so ShowForm can restore this size and opacity
                    // later.
                    this.Width     = 1;    // Effectively Close By Shrinking
                    this.Height    = 1;
                    this.Opacity   = 0.1;
                    // Stopping here keeps the count from running below zero until ShowForm starts
                    // the timer again.
                    _tmCanCloseItNow.Stop();
                }
            }
            catch( Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

        }
        #endregion          // Timer Implementation

        //------------------------------------------------------------------------------
        public void SetSliderRanges(double dMinRange, double dMaxRange )
        {
            // These limits also bound the values the Volume setter accepts.
            sliderVolume.Minimum    = dMinRange;
            sliderVolume.Maximum    = dMaxRange;
        }

       //------------------------------------------------------------------------------
        public void ShowForm ( )  // Show It and start TimeOut Procedure
        {
            Height  = 100;
            Width   = 480;
            Opacity = 1.0;
            _bIsShown = true;
            // Invalidate the TimeOut Counter
            _iTimeToClose = 6;
            _tmCanCloseItNow.Start();
        }

    }// class VolumeControlWindow
}
