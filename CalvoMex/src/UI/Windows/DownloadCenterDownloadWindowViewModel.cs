/*
 * Tracks a download run by the static DownloadCenterManagement and exposes its progress as
 * bindable properties. Download records the start time, subscribes to the manager's progress and
 * completion events and starts the transfer. Each progress event updates the percentage, the byte
 * counts and an estimated time remaining. On completion the handlers are removed, the installer is
 * launched, and if there was no error CloseDownloadWindow is raised for the owning window.
 */
using CalvoMex.Manager;
using CalvoMex.MVVM;
using System;
using System.ComponentModel;
using System.Net;
using System.Windows;

namespace CalvoMex.UI.Windows
{
    class DownloadCenterDownloadWindowViewModel : BindableBase
    {
        #region Constructor
        #region Private Members
        /// <summary>
        /// Holds the raw percentage from the progress events, 0 to 100.
        /// </summary>
        private double _progressValue;
        private int _downloadPercentage;
        private long _totalDownloadSize;
        private long _recievedSize;
        private string _timeRemaining;
        private bool _isDownloading;
        #endregion

        #region Constructor
        public DownloadCenterDownloadWindowViewModel()
        {

        }
        #endregion
        #endregion

        #region Public Members
        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                OnPropertyChanged("ProgressValue");
            }
        }

        public int DownloadPercentage
        {
            get { return _downloadPercentage; }
            set
            {
                _downloadPercentage = value;
                OnPropertyChanged("DownloadPercentage");
            }
        }

        public long TotalDownloadSize
        {
            get { return _totalDownloadSize; }
            set
            {
                _totalDownloadSize = value;
                OnPropertyChanged("TotalDownloadSize");
            }
        }

        public long RecievedSize
        {
            get { return _recievedSize; }
            set
            {
                _recievedSize = value;
                OnPropertyChanged("RecievedSize");
            }
        }

        public string TimeRemaining
        {
            get { return _timeRemaining; }
            set
            {
                _timeRemaining = value;
                OnPropertyChanged("TimeRemaining");
            }
        }

        public bool IsDownloading
        {
            get { return _isDownloading; }
            set
            {
                _isDownloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// Set when Download starts; CalculateRemainingTime measures elapsed time from here.
        /// </summary>
        private DateTime _startTime { get; set; }
        #endregion

        #region Methods
        public void Download()
        {
            _startTime = DateTime.Now;

            // Handlers are attached before the download starts so that no early progress or
            // completion event is missed.
            DownloadCenterManagement.DownloadChanged += wc_DownloadProgressChanged;
            DownloadCenterManagement.DownloadFinished += wc_DownloadFileCompleted;

            if (DownloadCenterManagement.Download())
            {
                IsDownloading = true;
            }
            else
            {
                IsDownloading = false;
                // If the manager cannot start the download, only this message is shown and no
                // completion event is awaited.
                EZMDialogView.Show("Something went wrong and we were unable to start your download", "", MessageBoxButton.OK, MessageBoxImage.None);
            }

        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            ProgressValue = e.ProgressPercentage;
            RecievedSize = e.BytesReceived;
            TotalDownloadSize = e.TotalBytesToReceive;
            // The remaining seconds are turned into a TimeSpan so they can be split into minutes
            // and seconds.
            TimeSpan timeRemaining = TimeSpan.FromSeconds(CalculateRemainingTime(e.TotalBytesToReceive, e.BytesReceived));
            // Only the Minutes and Seconds components are shown, so an estimate of 125 seconds
            // reads "2 Minutes, 5 Seconds".
            TimeRemaining = string.Format("Time Remaining: {0} Minutes, {1} Seconds", timeRemaining.Minutes, timeRemaining.Seconds);
        }

        private void wc_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsDownloading = false;
            // Handlers are detached because the manager's events are static; without this a later
            // download would update this view model again.
            DownloadCenterManagement.DownloadChanged -= wc_DownloadProgressChanged;
            DownloadCenterManagement.DownloadFinished -= wc_DownloadFileCompleted;

            try
            {
                if (e.Error == null)
                {
                    // A null result from RunInstaller is treated as a failure to launch. A warning
                    // is shown, but the window is still closed.
                    if (DownloadCenterManagement.RunInstaller() == null)
                    {
                        EZMDialogView.Show("Problem running Download Center Installation Media, Please try again or contact support"
                                        , "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    }

                    OnCloseDownloadWindow(this, new EventArgs());
                }
                else
                    EZMDialogView.Show("Something went wrong please try again or contact support.", "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception)
            {
                EZMDialogView.Show("Something went wrong please try again or contact support.", "Warning", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// With zero bytes received no rate is known yet, so zero is returned.
        /// </summary>
        private double CalculateRemainingTime(long total, long received)
        {
            // Also guards against division by zero on the first progress event.
            if (received <= 0)
                return 0;
            double timeElapsed = (DateTime.Now - _startTime).TotalSeconds;
            // The remaining time extrapolates the average rate so far. For example, 25 of 100
            // bytes after 10 seconds gives 10×100/25 − 10 = 30 seconds left.
            return ((timeElapsed * total) / received) - timeElapsed;
        }
        #endregion

        public event EventHandler<EventArgs> CloseDownloadWindow;

        public void OnCloseDownloadWindow(object sender, EventArgs e)
        {
            // If nothing has subscribed, raising the event does nothing.
            CloseDownloadWindow?.Invoke(sender, e);
        }
    }
}
