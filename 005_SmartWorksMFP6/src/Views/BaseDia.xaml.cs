/*
 * Base window for dialogs that keeps itself on top and, on an embedded system, shuts itself and
 * the application down after the user has been idle too long. Once the window has rendered, a
 * timer ticks every 30 seconds and compares the system idle time with the TimeOutMins setting.
 * When that limit is passed, the timer stops, the window is marked as closing and closed, and the
 * app is ended in standby mode. Closing the window by any path stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    public class BaseDia : Window
    {
        readonly App pApp = (App)System.Windows.Application.Current;
        /// <summary>
        /// Set only by the idle timeout, so derived dialogs can tell an automatic close from a
        /// user's close.
        /// </summary>
        protected bool isClosing = false;
        System.Windows.Threading.DispatcherTimer closeTimer;

        public BaseDia()
        {
            closeTimer = new System.Windows.Threading.DispatcherTimer();
            closeTimer.Tick += OnCloseTick;
            closeTimer.Interval = new TimeSpan(0, 0, 30); //30 seconds
            // The timer starts on ContentRendered instead of in the constructor, so the countdown
            // begins only once the window is visible.
            this.ContentRendered += OnRend;
            this.Topmost = true;
        }

        void OnRend(object sender, EventArgs e)
        {
            if (pApp.IsEmbeddedSystem())
            {
                if (closeTimer != null)
                {
                    closeTimer.Start();

                }
            }
        }

        void OnCloseTick(object sender, EventArgs e)
        {
            if (pApp.IsEmbeddedSystem())
            {
                    // For example, TimeOutMins = 5 gives a 300 second limit. Because idle time is
                    // sampled only every 30 seconds, the close can lag the limit by up to 30
                    // seconds.
                    TimeSpan closeMaxTime = new TimeSpan(0, pApp.appSettings.TimeOutMins, 0);

                if (UserActivityFilter.GetIdleTimeInfo().IdleTime.TotalSeconds > closeMaxTime.TotalSeconds)
                {
                    closeTimer.Stop();
                    // Set before Close, so closing handlers can already see it through IsClosing.
                    isClosing = true;
                    Close();
                    // EndApp is queued through the dispatcher after the window closes.
                    this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                (delegate ()
                {
                    pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_STANDBY, true);
                })));
                }
            }
        }

        public bool IsClosing()
        {
            return isClosing;
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (closeTimer != null)
            {
                closeTimer.Stop();

            }
        }
    }
}
