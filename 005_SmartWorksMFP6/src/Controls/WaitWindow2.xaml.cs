using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for WaitWindow2.xaml
    /// </summary>
    public partial class WaitWindow2 : Window
    {
        /// <summary>
        /// Stays null until Show runs, so InvokeUICall before Show has no dispatcher to post to.
        /// </summary>
        private Dispatcher _dispatcher;
        /// <summary>
        /// Starts unset so the worker waits until the window has been shown before running the
        /// task.
        /// </summary>
        private readonly ManualResetEvent _beginWork = new ManualResetEvent(false);

        public WaitWindow2()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Invoke UI call is passed action
        /// </summary>
        /// <param name="uiWorker"></param>
        public void InvokeUICall(Action uiWorker)
        {
            // Posts the action without waiting, so the worker thread never blocks on the UI
            // thread.
            _dispatcher.BeginInvoke(DispatcherPriority.DataBind, uiWorker);
        }

        public Action WorkerReady { get; set; }

        /// <summary>
        /// Start function over the other Thread
        /// </summary>
        /// <param name="workerMethod"></param>
        /// <param name="dispatcher">The Dispatcher that the tread Events will be called in. 
        /// You can set the dispatcher in the call Dispatcher = CurrentDispatcher, 
        /// where CurrentDispatcher = Dispatcher.CurrentDispatcher is called from the Form/User Control</param>
        public void Show(Action workerMethod, Dispatcher dispatcher)
        {
            // The worker's completion and failure calls are posted to this dispatcher, so it must
            // belong to the thread that owns the window.
            _dispatcher = dispatcher;

            // start working
            ThreadPool.QueueUserWorkItem(o =>
            {
                try
                {
                    // Blocks the pool thread until Set below, so workerMethod can count on the
                    // window being visible.
                    _beginWork.WaitOne();// wait for signal

                    // perform work
                    workerMethod();

                    // done working

                    InvokeUICall(() =>
                    {
                        // WorkerReady runs before Close, while the labels and window still exist.
                        if (WorkerReady != null)
                        {
                            WorkerReady();
                        }
                        Close();
                    });

                }// try
                catch (Exception exception)
                {
                    InvokeUICall(() =>
                    {
                        // Closing first means the window goes away even though the rethrow then
                        // escapes on the UI thread.
                        Close(); // close no matter what
                        throw exception;
                    });

                }
            });

            // show the wait window.  This does not block.
            base.Show();

            // start work
            _beginWork.Set();
        }

        /// <summary>
        /// Change sets the title message while we wait. 
        /// </summary>
        /// <param name="message"></param>
        public void SetTitleMessage(string message)
        {
            Label1.Content = message;
        }

        /// <summary>
        /// Change sets the second title message while we wait. 
        /// </summary>
        /// <param name="message"></param>

        public void SetSecondTitleMessage(string message)
        {
            Label2.Content = message;
        }

    }
}
