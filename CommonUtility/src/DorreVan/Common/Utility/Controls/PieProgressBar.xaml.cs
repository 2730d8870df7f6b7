/*
 * Shows a window holding a pie-styled ProgressBar that counts from 1 to 100 in steps of one every
 * 100 ms, about 9.9 seconds, and then closes itself. It can be driven in three ways: a
 * DispatcherTimer on the UI thread, a thread-pool worker that stops when OnClosed sets closed, or
 * a dedicated thread whose field doubles as the run flag under thisLock. In both worker modes the
 * background loop only sleeps and posts updates, and the bar is touched only by methods that run
 * on the dispatcher.
 */
using System;
using System.Threading;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;


namespace DorreVan.Common.Utility.Controls
{
    /// <summary>
    /// Interaction logic for PieProgressBar.xaml
    /// </summary>
    public partial class PieProgressBar : Window
    {
        /// <summary>
        /// Signature used to post the switcher methods onto the application dispatcher.
        /// </summary>
        public delegate void ApplicationInvoke();
        /// <summary>
        /// Signature used to start BarRoutine asynchronously through the delegate's BeginInvoke.
        /// </summary>
        public delegate void AsyncReciver();
        private DispatcherTimer objTimerCtrl;
        private DispatcherOperation objBarRoutine;
        private Thread objThreadProgressBar;
        private ProgressBar progressBar;
        /// <summary>
        /// Guards objThreadProgressBar, so the worker's check-and-post cannot interleave with a
        /// release.
        /// </summary>
        private object thisLock = new object();
        /// <summary>
        /// Volatile so the thread-pool loop in BarRoutine sees the UI thread's write from OnClosed.
        /// </summary>
        private volatile bool closed = false;

        public PieProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The style comes from the window's resources under "pieStyle"; with Minimum 1 and Value
        /// 1, reaching 100 takes 99 increments.
        /// </summary>
        private void CreateProgressBar()
        {
         
            progressBar = new ProgressBar();
            progressBar.Style = this.Resources["pieStyle"] as Style;
            progressBar.Visibility = Visibility.Visible;
            progressBar.Height = 100;
            progressBar.Width = 100;
            progressBar.Minimum = 1;
            progressBar.Maximum = 100;
            progressBar.Value   = 1;

            
        }

        public void StartProgressBar()
        {
            CreateProgressBar();
            MainGrid.Children.Add(progressBar);
            objTimerCtrl = new DispatcherTimer();
            objTimerCtrl.Interval = TimeSpan.FromMilliseconds(100);
            objTimerCtrl.Tick += new EventHandler(OnTimerTick);
            objTimerCtrl.Start();
        }

        /// <summary>
        /// Requires StartProgressBar to have run first, because it stops the timer that method
        /// creates.
        /// </summary>
        public void StopProgressBar()
        {
            objTimerCtrl.Stop();
            this.Hide();
            this.Close();
        }

        /// <summary>
        /// Runs on the UI thread, so the bar can be changed directly; at 100 the timer stops before
        /// the window closes.
        /// </summary>
        void OnTimerTick(object sender, EventArgs e)
        {
           
            if (this.progressBar.Value < 100)
                this.progressBar.Value += 1;
            else
            {
                objTimerCtrl.Stop();
                this.Close();
            }
        }

        #region SetPiePareBar function private member
        private void BarRoutineSwitcher()
        {
            if (this.progressBar.Value < 100)
                this.progressBar.Value += 1;
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Each post is asynchronous, so the loop keeps its 100 ms pace regardless of how busy the
        /// UI thread is.
        /// </summary>
        private void BarRoutine()
        {
            // Runs until the window closes: at the bar's end, or by ReleaseProgressBar.
            while (!closed)
            {
                Thread.Sleep(100);
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new PieProgressBar.ApplicationInvoke(BarRoutineSwitcher));
            }

            
        }
        #endregion

        #region SetRoutinePareBar function

        /// <summary>
        /// Create Routin Progress Bar and Update it 
        /// </summary>
        public void SetPieProgressBar()
        {
            CreateProgressBar();
            MainGrid.Children.Add(progressBar);
            PieProgressBar.AsyncReciver AsyncShock = new AsyncReciver(BarRoutine);

            // Starts BarRoutine on a thread-pool thread, so this call returns at once.
            AsyncShock.BeginInvoke(null, null);
           
        }

        /// <summary>
        /// Closing triggers OnClosed, which sets closed and ends the BarRoutine loop.
        /// </summary>
        public void ReleaseProgressBar()
        {
            
            this.Close();

        }

        protected override void OnClosed(EventArgs e)
        {
            // The only place closed is set, so every route that closes the window stops
            // BarRoutine.
            closed = true;
            base.OnClosed(e);
        }


        
        #endregion //SetRoutinePareBar function

        
        #region SetThreadPorgressBar function private member

        
        void BarThreadSwitcher()
        {
            if (this.progressBar.Value < 100)
                this.progressBar.Value += 1;
            else
            {
                // Clearing the field under the lock makes the worker's next locked check fail, so
                // no further updates are posted.
                lock (this.thisLock)
                {
                    objThreadProgressBar = null;
                    this.Close();
                }
            }
        }


        void ThreadProcProgressBar()
        {
            // Ends once the bar is released or has run to its end.
            while (objThreadProgressBar != null)
            {
                Thread.Sleep(100);
                lock (this.thisLock)
                {
                    // Rechecked inside the lock, because a release between the loop test and the
                    // lock would otherwise still post one update to a closed window.
                    if (objThreadProgressBar != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new PieProgressBar.ApplicationInvoke(BarThreadSwitcher));
                    }
                }
            }
        }
        #endregion // SetThreadProgressBar function private member

        #region SetThreadPorgressBar function

        /// <summary>
        /// Set/Create Thread ProgressBar and Update it. 
        /// </summary>
        public void SetThreadPorgressBar()
        {
            
            CreateProgressBar();
            MainGrid.Children.Add(progressBar);
            // The field is set before Start, so the worker's first loop test sees it as non-null.
            this.objThreadProgressBar = new Thread(new ThreadStart(this.ThreadProcProgressBar)); 
            this.objThreadProgressBar.Start();

        }

        public void ReleaseThreadProgressBar()
        {
            lock (this.thisLock)
            {
                
                // The check keeps a second release, or a release after the bar finished on its
                // own, from closing the window again.
                if (objThreadProgressBar != null)
                {
                   
                    objThreadProgressBar = null;
                    this.Close();
                   
                }
            }
        }
        #endregion // SetThreadPorgressBar function
    }


   
}
