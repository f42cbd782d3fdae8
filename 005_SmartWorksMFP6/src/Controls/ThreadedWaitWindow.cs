using System;
using System.Threading;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Shows a "please wait" window on its own STA thread with its own dispatcher, so it keeps
    /// drawing while the calling thread is busy.
    /// </summary>
    internal class ThreadedWaitWindow
    {
        Thread StatusThread;
        WaitWindow Popup;

        public void Start()
        {
            ManualResetEvent shown = new ManualResetEvent(false);
            StatusThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    Popup = new WaitWindow();
                    Popup.SetTitleMessage(Properties.Resources.PleaseWaitString);
                    Popup.Show();
                    shown.Set();

                    // Shutting down this thread's dispatcher ends Dispatcher.Run, which lets the
                    // thread exit.
                    Popup.Closed += (lsender, le) =>
                    {
                        Popup.Dispatcher.InvokeShutdown();
                        Popup = null;
                        StatusThread = null;
                    };
                    System.Windows.Threading.Dispatcher.Run();
                }
                catch { shown.Set(); }
            }));

            // WPF windows require an STA thread.
            StatusThread.SetApartmentState(ApartmentState.STA);

            StatusThread.Priority = ThreadPriority.Normal;

            StatusThread.Start();

            // Stop can be called at once: it needs the window made.
            shown.WaitOne();
        }

        /// <summary>
        /// Start returns once the window is shown, so Popup is null here only when it could not be made.
        /// The window belongs to the worker thread, so Close is posted to its dispatcher.
        /// </summary>
        public void Stop()
        {
            // This is a little messy, but you can't close this window from the original thread
            if (Popup != null)
            {
                Popup.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Popup.Close();
                }), Array.Empty<object>());
            }
        }
    }
}
