namespace EVTAVAN.ARC.Engine
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Threading;

    /// <summary>
    /// this type encapsulates functionality for performing long running operations related to archive.
    /// In addition to the features of BackgroundWorker, it permits an operation to signal that partial
    /// results of the operation would be useful, and it enable the operation to report a set of partial results to 
    /// a client. 
    /// 
    /// </summary>
    public class ArcBackGroundWorker : BackgroundWorker, IDisposable
    {
        /// <summary>
        /// A Windows Forms timer raises Tick on the thread that created it, and only while that
        /// thread pumps messages. If the worker is built on a thread without a message loop,
        /// PartialResultIsWanted is never set.
        /// </summary>
        System.Windows.Forms.Timer _timer;

        /// <summary>
        /// is set to true when interval time is reached for partial result
        /// should be set back to false immediately
        /// </summary>
        public bool PartialResultIsWanted { get; internal set; }

        /// <summary>
        /// timer interval for partial result
        /// </summary>
        public int PartialResultInterval 
        { 
            get 
            {
                return _timer.Interval;
            }

            set 
            {
                _timer.Interval = value;
            }
        }

        /// <summary>
        /// raised every _timer.Interval ms
        /// </summary>
        public event EventHandler<PartialResultEventArgs> PartialResultChanged;


        /// <summary>
        /// Constructor
        /// </summary>
        public ArcBackGroundWorker()
        {
            // The timer starts in the constructor, so the flag is set every 5000 ms from creation
            // on, whether or not the worker is running.
            _timer = new System.Windows.Forms.Timer();
            _timer.Interval = 5000;
            _timer.Tick += new EventHandler(timer_Tick);
            _timer.Enabled = true;
            _timer.Start();
        }


        /// <summary>
        /// Called when Timer is up, indicate that partial result is wanted => external access to 
        /// report partial result
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            // Only raises the flag. ReportPartialResult is the only place that clears it.
            PartialResultIsWanted = true;
        }


        /// <summary>
        /// Can be called by external code, to report partial result and fire event if subscribed by outside code
        /// </summary>
        /// <param name="e">the partial result</param>
        public void ReportPartialResult(PartialResultEventArgs e)
        {
            // Handlers run synchronously on the calling thread. When this is called from DoWork,
            // they run on the worker thread, not the UI thread.
            PartialResultIsWanted = false;
            // Copy the delegate first, so an unsubscribe between the null check and the call
            // cannot leave it null.
            EventHandler<PartialResultEventArgs> handler = PartialResultChanged;
            if (handler != null)
                handler(this, e);
        }


        #region IDisposable
        /// <summary>
        /// Explicit implementation, reached only through an IDisposable reference. It forwards to
        /// the public Dispose inherited from Component, which releases the timer through
        /// Dispose(bool).
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose();
        }

        /// <summary>
        /// Releases the timer and then runs the inherited cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _timer != null)
                _timer.Dispose();
            base.Dispose(disposing);
        }
        #endregion //IDisposable
    }


    
    /// <summary>
    /// Event args used when reporting back partial result
    /// </summary>
    public class PartialResultEventArgs : EventArgs
    {
        /// <summary>
        /// Partial result string to return
        /// </summary>
        public IList<string> PartialResults { get; internal set; }

        /// <summary>
        /// The list is stored as given, not copied.
        /// </summary>
        public PartialResultEventArgs(IList<string> result)
        {
            PartialResults = result;
        }
        
    }




   

}
