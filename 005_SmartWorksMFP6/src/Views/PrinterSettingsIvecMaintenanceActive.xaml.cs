/*
 * Runs one printer maintenance operation, either a test print or a cleaning, and reports its
 * progress. The constructor labels the window for the chosen maintenance type. Begin stops the
 * application's timers and starts a worker thread that calls TaltaDor.MfpPrinter_IvecMaintenace
 * with the type and the callback delegate. The callback turns each status and detail code into UI
 * updates through Dispatcher.Invoke and returns the static cancelJob flag; Cancel Job sets that
 * flag, and so does any stopping status. Completion, or the Cancel button, closes the window
 * through OnCancel, which restarts the timers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MFPAdminInterface;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for PrinterSettingsIvecMaintenanceActive.xaml
    /// </summary>
    public partial class PrinterSettingsIvecMaintenanceActive : Window
    {
        /// <summary>
        /// Maintenance type chosen at construction; it is cast to int when the operation is
        /// started.
        /// </summary>
        PRINTER_MAINTENANCE_TYPE pmt;
        /// <summary>
        /// Static, so it is shared by every instance of this window; OnBeginButton resets it to
        /// false before each run, and the callback returns it on every call.
        /// </summary>
        static bool cancelJob = false;
        /// <summary>
        /// Assigned OnMaintenanceCallback in the constructor and handed to the worker thread in
        /// OnBeginButton.
        /// </summary>
        public MFPPrinterMaintenanceCallback PrinterMaintenanceCallback = null;
        public PrinterSettingsIvecMaintenanceActive(PRINTER_MAINTENANCE_TYPE maintenanceType)
        {
            InitializeComponent();
            pmt = maintenanceType;
            title.Text = Properties.Resources.PrinterMaintenanceString;
            CancelJobButton.title.Text = Properties.Resources.CancelString;
            // Cancel Job only applies while an operation runs, so it stays hidden until Begin is
            // pressed.
            CancelJobButton.Visibility = Visibility.Hidden;
            CancelJobButton.hitButton.Click += OnCancelJob;
            CancelButton.title.Text = Properties.Resources.CancelString;
            CancelButton.hitButton.Click += OnCancel;
            // The test-print types share the begin and target text and differ only in the type
            // label, while the three cleaning types share the cleaning text. Types not listed
            // leave these three labels untouched by this code.
            switch (maintenanceType)
            {
                case PRINTER_MAINTENANCE_TYPE.MAINTENANCE_NOZZLE_CHECK:
                    BeginButton.title.Text = Properties.Resources.BeginTestPrintString;
                    MaintenaceTitle.Text = Properties.Resources.PrintTestTargetString;
                    MaintenaceTypeTitle.Text = Properties.Resources.NozzleCheckPatternString;
                    break;
                case PRINTER_MAINTENANCE_TYPE.MAINTENANCE_AUTO_REGISTRATION:
                    BeginButton.title.Text = Properties.Resources.BeginTestPrintString;
                    MaintenaceTitle.Text = Properties.Resources.PrintTestTargetString;
                    MaintenaceTypeTitle.Text = Properties.Resources.autoRegistrationAdjustmentString;
                    break;
                case (PRINTER_MAINTENANCE_TYPE.SIMPLE_AUTO_REGISTRATION):
                    BeginButton.title.Text = Properties.Resources.BeginTestPrintString;
                    MaintenaceTitle.Text = Properties.Resources.PrintTestTargetString;
                    MaintenaceTypeTitle.Text = Properties.Resources.simpleAutoRegistrationAdjustmentString;
                    break;
                case PRINTER_MAINTENANCE_TYPE.CALIBRATION:
                    BeginButton.title.Text = Properties.Resources.BeginTestPrintString;
                    MaintenaceTitle.Text = Properties.Resources.PrintTestTargetString;
                    MaintenaceTypeTitle.Text = Properties.Resources.CalibrateString;
                    break;
                case PRINTER_MAINTENANCE_TYPE.AUTO_REGISTRATION_DETAIL:
                    BeginButton.title.Text = Properties.Resources.BeginTestPrintString;
                    MaintenaceTitle.Text = Properties.Resources.PrintTestTargetString;
                    MaintenaceTypeTitle.Text = Properties.Resources.autoRegistrationDetailString;
                    break;
                case PRINTER_MAINTENANCE_TYPE.LF_ADJUST:
                    BeginButton.title.Text = Properties.Resources.BeginTestPrintString;
                    MaintenaceTitle.Text = Properties.Resources.PrintTestTargetString;
                    MaintenaceTypeTitle.Text = Properties.Resources.LineFeedAdjustString;
                    break;
                case PRINTER_MAINTENANCE_TYPE.CLEANING_REGULAR:
                    BeginButton.title.Text = Properties.Resources.BeginCleaningString;
                    MaintenaceTitle.Text = Properties.Resources.CleaningString1;
                    MaintenaceTypeTitle.Text = Properties.Resources.RegularCleaningString;
                    break;
                case PRINTER_MAINTENANCE_TYPE.CLEANING_DEEP:
                    BeginButton.title.Text = Properties.Resources.BeginCleaningString;
                    MaintenaceTitle.Text = Properties.Resources.CleaningString1;
                    MaintenaceTypeTitle.Text = Properties.Resources.DeepCleaningString;
                    break;
                case PRINTER_MAINTENANCE_TYPE.CLEANING_CHOKE:
                    BeginButton.title.Text = Properties.Resources.BeginCleaningString;
                    MaintenaceTitle.Text = Properties.Resources.CleaningString1;
                    MaintenaceTypeTitle.Text = Properties.Resources.SystemCleaningString;
                    break;
            }
            BeginButton.hitButton.Click += OnBeginButton;
            PrinterMaintenanceCallback = OnMaintenanceCallback;
        }

        /// <summary>
        /// Receives a status code in value and a detail code in detail, and returns the cancel flag
        /// to the operation. Statuses not handled below leave stop false and simply return the
        /// current flag.
        /// </summary>
        private bool OnMaintenanceCallback(int value, int detail)
        {
            PRINTER_MAINTENANCE_STATUS airValue= (PRINTER_MAINTENANCE_STATUS) value; 
            bool stop = false;
            string errorStr = "";
            switch (airValue)
            {
                case PRINTER_MAINTENANCE_STATUS.MAINTENANCE_STATUS_FAILED_CONNECTION:
                    stop = true;
                    errorStr = Properties.Resources.FailedToConnectToPrinterString;
                    break;
                case PRINTER_MAINTENANCE_STATUS.MAINTENANCE_STATUS_FAILED_JOB_ID:
                    errorStr = Properties.Resources.FailedToConnectToPrinterString + " (JOBID)";
                    stop = true;
                    break;
                case PRINTER_MAINTENANCE_STATUS.MAINTENANCE_STATUS_FAILED_UNSUPPORTED:
                    errorStr = "ERROR Unknown Parameter";
                    stop = true;
                    break;
                case PRINTER_MAINTENANCE_STATUS.MAINTENANCE_STATUS_BUSY:
                    errorStr = Properties.Resources.PrinterisBusyString;
                    stop = true;
                    break;
                case PRINTER_MAINTENANCE_STATUS.MAINTENANCE_STATUS_OPERATION_TEST_PRINT_FAILED:
                    stop = true;
                    errorStr = Properties.Resources.MaintenceOperationFailedString;
                    break;
                case PRINTER_MAINTENANCE_STATUS.MAINTENANCE_STATUS_OPERATION_COMPLETE:
                    stop = false;
                    // Completion closes the window on the UI thread, and OnCancel also restarts
                    // the timers; OnCancel does not use its arguments, so nulls are passed.
                    Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                    {
                        OnCancel(null, null);
                    }));
                    break;
                case PRINTER_MAINTENANCE_STATUS.MAINTENANCE_STATUS_OPERATION_INCOMPLETE:
                    stop = false;
                    // Progress text is suppressed once cancelJob is set, so the cancelling text
                    // written by OnCancelJob stays visible.
                    if (detail == (int)PRINTER_MAINTENANCE_INCOMPLETE.PRINTER_MAINTENANCE_IN_PROGRESS)
                    {
                        Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                        {
                            if (!cancelJob)
                            {
                                MaintenaceStatusTitle.Text = Properties.Resources.MaintenceOperationInProgressString;
                            }
                        }));
                    }
                    // Cancelled and failed test prints stop the job, each with its own message.
                    if (detail == (int)PRINTER_MAINTENANCE_INCOMPLETE.PRINTER_MAINTENANCE_TEST_PRINT_CANCELLED)
                    {
                        errorStr = Properties.Resources.MaintenceOperationCancelledString;
                        stop = true;
                    }
                    if (detail == (int)PRINTER_MAINTENANCE_INCOMPLETE.PRINTER_MAINTENANCE_TEST_PRINT_FAILED)
                    {
                        errorStr = Properties.Resources.MaintenceOperationFailedString;
                        stop = true;
                    }
                    // An incomplete test print is reported as a failure and stops the job.
                    if (detail == (int)PRINTER_MAINTENANCE_INCOMPLETE.PRINTER_MAINTENANCE_TEST_PRINT_INCOMPLETE)
                    {
                        errorStr = Properties.Resources.MaintenceOperationFailedString;
                        stop = true;
                    }
                    break;
            }
            if (stop)
            {
                // The detail code is appended except when it equals the in-progress code; for
                // example, detail 4 turns the message into the message followed by " [4] ".
                if (detail != (int)PRINTER_MAINTENANCE_INCOMPLETE.PRINTER_MAINTENANCE_IN_PROGRESS)
                {
                    errorStr = errorStr + " [" + detail.ToString() + "] ";
                }
                // Invoke waits for the UI thread and the message dialog is modal, so the calling
                // thread is held until the user dismisses it. Cancel Job is then hidden and Cancel
                // shown.
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate
                {
                    BaseMessageDialog.ShowDialog(errorStr, false, true);
                    CancelJobButton.Visibility = Visibility.Hidden;
                    CancelButton.Visibility = Visibility.Visible;
                }));
                // Setting the flag after any stopping status makes this call and later ones return
                // true until Begin resets it.
                cancelJob = true;
            }

            return cancelJob;
        }

        private void OnBeginButton(object sender, RoutedEventArgs e)
        {
            // Begin is hidden and not shown again by this code, so each window instance runs its
            // operation once.
            BeginButton.Visibility = Visibility.Hidden;
            CancelJobButton.Visibility = Visibility.Visible;
            cancelJob = false;
            ((App)Application.Current).TimersStop();
            // The maintenance call runs on its own thread so the UI stays responsive; the callback
            // marshals all UI changes through Dispatcher.Invoke.
            System.Threading.Thread t = new System.Threading.Thread(() =>
            {
                TaltaDor.MfpPrinter_IvecMaintenace((int)pmt, PrinterMaintenanceCallback);
            });
            t.Start();
        }
        private void OnCancel(object sender, RoutedEventArgs e)
        {
            OnClosing();
            Close();
        }
        void OnClosing()
        {
            ((App)Application.Current).TimersStart();
        }
        /// <summary>
        /// Does not stop the operation directly: it sets the flag that the callback returns on its
        /// next call, and hides the button so it can only be pressed once.
        /// </summary>
        private void OnCancelJob(object sender, RoutedEventArgs e)
        {
            cancelJob = true;
            MaintenaceStatusTitle.Text = Properties.Resources.CancellingString;
            CancelJobButton.Visibility = Visibility.Hidden;
        }

    }
}
