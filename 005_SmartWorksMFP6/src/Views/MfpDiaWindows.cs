/*
 * Four modal dialogs, each built on BaseDia, keep the user's choice in fields that callers read
 * through getter methods once the window has closed. SelectDates reads a start and end date from
 * six numeric text boxes and checks them. SelectPrinterDialog fills a printer list on a worker
 * thread through TaltaDor calls and hands each item to the UI thread. It tracks which row is
 * selected, keeps that row's port text in step with it, and can open PrinterPortDia to change the
 * port of the selected printer. SetsWindow and SetsWindow2 each record a PRINT_SETS_STATUS value
 * that the caller picks up after ShowDialog returns.
 */
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SelectDates.xaml
    /// </summary>
    public partial class SelectDates : BaseDia
    {
        /// <summary>
        /// Set by Init and replaced only when OK passes validation, so after a rejected entry
        /// GetDataInfo still returns the last good range.
        /// </summary>
        private DateTime startDate;
        private DateTime endDate;
        /// <summary>
        /// Starts true, so if GetDataInfo is called before any button is pressed, it reports the
        /// values from Init as valid.
        /// </summary>
        private bool dateOk = true;
        /// <summary>
        /// Set true only when OK succeeds and the window closes.
        /// </summary>
        public bool ok = false;

        public SelectDates()
        {
            InitializeComponent();

            this.okStack.okButton.hitButton.Click += OnOkButton;
            this.okStack.cancelButton.hitButton.Click += OnCancelButton;
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            // Both flags are cleared so that neither ok nor GetDataInfo reports a cancelled dialog
            // as a valid range.
            ok = false;
            dateOk = false;
            this.Close();
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // each OK checks the dates as they are now, after any rejected entry
            dateOk = true;
            // Parse failures and impossible dates both end up in this single flag, so the user
            // sees one error message for every kind of bad input.
            bool containsError = false;
            DateTime? Startdate = null;
            DateTime? Enddate = null;
            try
            {
                // Int32.Parse throws on an empty or non-numeric box, and the DateTime constructor
                // throws on an impossible date such as day 31 of month 2; the catch below turns
                // either into containsError.
                int StartD = Int32.Parse(StartDay.Text);
                int StartM = Int32.Parse(StartMonth.Text);
                int StartY = Int32.Parse(StartYear.Text);
                Startdate = new DateTime(StartY, StartM, StartD);

                int EndD = Int32.Parse(EndDay.Text);
                int EndM = Int32.Parse(EndMonth.Text);
                int EndY = Int32.Parse(EndYear.Text);
                Enddate = new DateTime(EndY, EndM, EndD);
            }
            catch
            {
                containsError = true;
            }

            // A lifted comparison on nullables is false when either side is null, so this test
            // only fires when both dates were built and the end comes before the start; an equal
            // start and end is accepted.
            if(Enddate < Startdate)
            {
                containsError = true;
            }

            if(containsError)
            {
                // The dialog stays open after the message so the user can correct the fields and
                // press OK again.
                BaseMessageDialog.ShowDialog(Properties.Resources.ErrorSelectDateString,false,true);
                dateOk = false;
                return;
            }

            if (dateOk)
            {
                if(Startdate != null)
                {
                    startDate = (DateTime)Startdate;
                }
                // Reaching here means the try block finished, so both nullables hold values and
                // the cast cannot fail.
                endDate = (DateTime)Enddate;
                ok = true;
                this.Close();
            }
        }

        /// <summary>
        /// Call this before ShowDialog to fill the six boxes. The stored dates drop any time of
        /// day, so a result that reaches GetDataInfo without passing through OK has the same form
        /// as one built in OnOkButton.
        /// </summary>
        public void Init(DateTime start, DateTime end)
        {
            this.StartDay.Text = start.Day.ToString();
            this.StartMonth.Text = start.Month.ToString();
            this.StartYear.Text = start.Year.ToString();
            this.EndDay.Text = end.Day.ToString();
            this.EndMonth.Text = end.Month.ToString();
            this.EndYear.Text = end.Year.ToString();

            startDate = new DateTime(start.Year, start.Month, start.Day);
            endDate = new DateTime(end.Year, end.Month, end.Day);
        }

        // USED TO ONLY ALLOW NUMBERS
        private void PreviewTextInputForNumbers(object sender, TextCompositionEventArgs e)
        {
            // IsMatch is true when the incoming text contains at least one digit. Marking the
            // event handled otherwise stops the character from reaching the box, so letters and
            // signs are rejected while keys are typed.
            e.Handled = !(new System.Text.RegularExpressions.Regex("[0-9]").IsMatch(e.Text));
        }

        /// <summary>
        /// Returns the stored range together with dateOk. After Cancel the result is false, while
        /// the out values still hold the last dates from Init or OK.
        /// </summary>
        public bool GetDataInfo(out DateTime s, out DateTime e)
        {
            s = startDate;
            e = endDate;
            return dateOk;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only Left is set, so the window is centred horizontally on the primary screen and
            // keeps its Top from the XAML.
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }
    }

    /// <summary>
    /// Interaction logic for SelectPrinterDialog.xaml
    /// </summary>
    public partial class SelectPrinterDialog : BaseDia
    {
        App pApp = (App)App.Current;
        /// <summary>
        /// True after OK with a printer selected, or after a successful port change; Cancel resets
        /// it to false.
        /// </summary>
        bool diaRes = false;
        /// <summary>
        /// Index of the highlighted row. It is used for printerList, portList and
        /// printerStack.Children alike, which share one order because items are added in list
        /// order.
        /// </summary>
        int currSelected = 0;
        bool allowShowSetPort = false;

        /// <summary>
        /// With showSetPort false, the Set Port button is hidden and never wired, and CheckPortVis
        /// does nothing.
        /// </summary>
        public SelectPrinterDialog(bool showSetPort = true)
        {
            InitializeComponent();
            this.okStack.okButton.hitButton.Click += OnOkButton;
            this.okStack.cancelButton.hitButton.Click += OnCancelButton;

            this.SetPortButton.title.Text = Properties.Resources.SetPortString;

            allowShowSetPort = showSetPort;

            if(allowShowSetPort == false)
            {
                this.SetPortButton.Visibility = Visibility.Hidden;
            }
            else
            {
                this.SetPortButton.hitButton.Click += OnSetPort;
            }

        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            diaRes = false;
            this.Close();
        }

        private void OnSetPort(object sender, RoutedEventArgs e)
        {
            // This dialog is hidden while PrinterPortDia is open and made visible again on every
            // way out of this method.
            this.Visibility = Visibility.Hidden;
            PrinterPortDia dia = new PrinterPortDia(printerList[currSelected]);
            dia.ShowDialog();

            if(dia.GetDiaRes() == false)
            {
                this.Visibility = Visibility.Visible;
                return;
            }

            PrinterPort prtPort = new PrinterPort();
            bool done = false;

            // The wait window is shown without blocking, while SetPrintersPort then runs on the UI
            // thread; the window is closed as soon as that call returns.
            WaitWindow dWin = new WaitWindow();
            dWin.SetTitleMessage(Properties.Resources.SettingPrinterPortString);
            dWin.Show();

            // An empty port name leaves done false, so it leads to the same failure message as a
            // rejected port change.
            if(dia.currentPortName != "")
            {
                done = prtPort.SetPrintersPort(printerList[currSelected], dia.currentPortName);
            }           

            dWin.Close();
            this.Visibility = Visibility.Visible;

            if(done == false)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.FailedToSetPrinterPortString, false, true);
            }
            else
            {
                // Updating the cached port keeps PortText correct if the user moves to another row
                // and back.
                portList[currSelected] = dia.currentPortName;
                PortText.Text = portList[currSelected];
                diaRes = true;
            }
        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // Stops OK from closing the dialog until some row is marked selected.
            if(GetSelected() == -1)
            {
                BaseMessageDialog.ShowDialog(Properties.Resources.PleaseSelectaPrinterString, false, true);
                return;
            }
            diaRes = true;
            this.Close();
        }

        public bool GetDiaRes()
        {
            return diaRes;
        }

        /// <summary>
        /// Returns the index of the first selected child, or -1 when none is selected, for example
        /// before the list has loaded.
        /// </summary>
        public int GetSelected()
        {
            int index = -1;
            for (int i = 0; i < this.printerStack.Children.Count; i++)
            {
                if (((MenuSelection)printerStack.Children[i]).selected)
                {
                    index = i; break;
                }
            }
            return index;
        }

        /// <summary>
        /// Returns an empty string when nothing is selected; otherwise it uses the child index to
        /// look up printerList, relying on the same ordering as currSelected.
        /// </summary>
        public string GetSelectedPrinterName()
        {
            string printerName = "";
            for (int i = 0; i < this.printerStack.Children.Count; i++)
            {
                if (((MenuSelection)printerStack.Children[i]).selected)
                {
                    printerName = printerList[i]; break;
                }
            }
            return printerName;
        }


        List<string> printerList = new List<string>();
        List<string> portList = new List<string>();

        private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// The printer list is read off the UI thread. Every change to controls goes through
			// Dispatcher.Invoke because WPF elements can only be touched on the thread that
			// created them.
			Thread workerThread = new Thread(() =>
			{
				GetPrinterList(this.printerList, this.portList);

				// Invoke blocks until the delegate has run, so index is incremented once per
				// printer, in order, before the loop moves on. Each row therefore gets the index
				// of its printer, e.g. the third printer reads portList[2].
				int index = 0;
				foreach (var printer in printerList)
				{
					this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
												{
													MenuSelection item = new MenuSelection();
													item.title.Text = printer;
													item.hitButton.Click += OnItemSelected;
													this.printerStack.Children.Add(item);

													// The printer whose name matches the application's
													// current spooler name starts out highlighted, and
													// its port and Set Port visibility are applied right
													// away.
													if (pApp.currentPrinterInfo.spoolerName == printer)
													{
														item.selected = true;
														this.PortText.Text = portList[index];
														currSelected = index;
														CheckPortVis();
													}
													index++;
												}));
				}

				// The OK buttons, title and port area appear only after every row has been added,
				// so OK cannot be pressed while the list is still being filled.
				this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
													{
														okStack.Visibility = Visibility.Visible;
														this.title.Text = Properties.Resources.PrinterString;
														SetPortGrid.Visibility = Visibility.Visible;
													}));
			});
			workerThread.Start();
		}


        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            Button hitButton = sender as Button;

            // Walks up the logical tree from the clicked button to its nearest StackPanel
            // ancestor, which is treated as the list of rows. A second walk finds the
            // MenuSelection that owns the button.
            DependencyObject objectPanel = hitButton.Parent;
            while (!(objectPanel is StackPanel))
            {
                objectPanel = LogicalTreeHelper.GetParent(objectPanel);
            }

            StackPanel stackPanel = objectPanel as StackPanel;

            DependencyObject objectOfInterest = hitButton.Parent;
            while (!(objectOfInterest is MenuSelection))
            {
                objectOfInterest = LogicalTreeHelper.GetParent(objectOfInterest);
            }

            if((stackPanel != null))
            {
                // Every row is cleared and the clicked row's position is stored, so at most one
                // row stays selected. The clicked row is marked again after this loop.
                for (int i = 0; i < stackPanel.Children.Count; i++)
                {
                    MenuSelection child = stackPanel.Children[i] as MenuSelection;

                    if (child != null)
                    {
                        child.selected = false;
                    }

                    if (child == (objectOfInterest as MenuSelection))
                    {
                        currSelected = i;
                    }
                }
            }

            // Shows the cached port of the row just chosen, taken from the list built by
            // GetPrinterList.
            PortText.Text = portList[currSelected];

            if (allowShowSetPort)
            {
                CheckPortVis();
            }

            (objectOfInterest as MenuSelection).selected = true;

        }

        void CheckPortVis()
        {
            if (allowShowSetPort)
            {
                // These buffers are passed with capacities matching their sizes (300, 50, 10, 50),
                // so the native call knows how many characters each one may receive.
                StringBuilder printerName = new StringBuilder(300);
                bool defaultPrinter;
                StringBuilder port = new StringBuilder(50);
                bool portMutable;
                StringBuilder driver = new StringBuilder(50);
                StringBuilder status = new StringBuilder(10);

                // Queries the printer at index currSelected. The button is hidden when portMutable
                // comes back true and shown when it comes back false; if the call fails, the
                // current visibility is left as it is.
                bool res = TaltaDor.MfpPrinter_GetInfo(pApp.IsTX1300Version(), currSelected, printerName, 300, driver, 50, status, 10, out defaultPrinter, port, 50, out portMutable, out _, out _, out _);
                if (res)
                {
                    if (portMutable)
                    {
                        SetPortButton.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        SetPortButton.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the two lists in parallel, one entry each per printer whose info call succeeds.
        /// Both lists are filled on the worker thread before any UI rows are created.
        /// </summary>
        public void GetPrinterList(List<string> printerList, List<string> portList)
        {
            printerList.Clear();
            int count = TaltaDor.MfpPrinter_GetNoOfValidWindowsDrivers(pApp.IsTX1300Version());

            // The same buffers are reused on every pass, so each call overwrites what the previous
            // index wrote.
            StringBuilder printerName = new StringBuilder(300);
            bool defaultPrinter;
            StringBuilder port = new StringBuilder(50);
            bool isUSB;
            StringBuilder driver = new StringBuilder(50);
            StringBuilder status = new StringBuilder(10);

            if (count != 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (TaltaDor.MfpPrinter_GetInfo(pApp.IsTX1300Version(), i, printerName, 300, driver, 50, status, 10, out defaultPrinter, port, 50, out isUSB, out _, out _, out _))
                    {
                        printerList.Add(printerName.ToString());
                        // A printer reported as USB gets the literal "USB" as its port instead of
                        // the port text returned by the call.
                        if (isUSB)
                        {
                            portList.Add("USB");
                        }
                        else
                        {
                            portList.Add(port.ToString());
                        }
                    }
                    TaltaDor.MfpPrinter_ClosePrinterList();
                }
            }
        }
    }


    /// <summary>
    /// Interaction logic for SetsWindow.xaml
    /// </summary>
    public partial class SetsWindow : BaseDia
    {
        PRINT_SETS_STATUS status = PRINT_SETS_STATUS.PRINT_SETS_CANCEL;
        public SetsWindow()
        {
            InitializeComponent();

            // UNKNOWN replaces the field's initial value, so closing the window without pressing
            // one of the four buttons returns UNKNOWN rather than CANCEL.
            status = PRINT_SETS_STATUS.PRINT_SETS_UNKNOWN;
            this.ScanNextButton.title.Text = Properties.Resources.ScanNextPageString;
            this.ScanNextButton.hitButton.Click += OnScanNextPage;

            this.ReScanButton.title.Text = Properties.Resources.RescanLastPageString;
            this.ReScanButton.hitButton.Click += OnRescanPage;

            this.CompleteScanningButton.title.Text = Properties.Resources.PrintString;
            this.CompleteScanningButton.hitButton.Click += OnFinishDoc;

            this.CancelButton.title.Text = Properties.Resources.CancelJobString;
            this.CancelButton.hitButton.Click += OnCancelJob;
        }

        /// <summary>
        /// Each of the four handlers sets one status and closes the window, so the caller reads the
        /// choice through GetSetsStatus.
        /// </summary>
        private void OnCancelJob(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_CANCEL;
            this.Close();
        }

        private void OnFinishDoc(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_COMPLETE;
            this.Close();
        }

        private void OnRescanPage(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_RESCAN;
            this.Close();
        }

        private void OnScanNextPage(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_SCAN_NEXT;
            this.Close();
        }

        public PRINT_SETS_STATUS GetSetsStatus()
        {
            return status;
        }

    }


    /// <summary>
    /// Interaction logic for SetsWindow2.xaml
    /// </summary>
    public partial class SetsWindow2 : BaseDia
    {
        PRINT_SETS_STATUS status = PRINT_SETS_STATUS.PRINT_SETS_CANCEL;
        public SetsWindow2()
        {
            InitializeComponent();
            this.Button123.title.Text = "123...123...123...";
            this.Button123.selected = true;
            // The 123 row starts highlighted to match this default, so pressing OK straight away
            // returns PRINT123.
            status = PRINT_SETS_STATUS.PRINT_SETS_PRINT123; // this is the default
            // Each row has two Click handlers that run in subscription order: OnOrderSelected
            // moves the highlight, then the row's own handler sets status.
            this.Button123.hitButton.Click += OnOrderSelected;
            this.Button123.hitButton.Click += On123;

            this.Button321.title.Text = "321...321...321...";
            this.Button321.selected = false;
            this.Button321.hitButton.Click += OnOrderSelected;
            this.Button321.hitButton.Click += On321;

            this.Button111.title.Text = "111...222...333...";
            this.Button111.selected = false;
            this.Button111.hitButton.Click += OnOrderSelected;
            this.Button111.hitButton.Click += On111;

            this.Button333.title.Text = "333...222...111...";
            this.Button333.selected = false;
            this.Button333.hitButton.Click += OnOrderSelected;
            this.Button333.hitButton.Click += On333;

            OkStack.okButton.title.Text = Properties.Resources.OkString;
            OkStack.cancelButton.title.Text = Properties.Resources.CancelString;

            OkStack.okButton.hitButton.Click += OnOk;
            // IsDefault makes Enter trigger OK, and IsCancel on the cancel button makes Escape
            // trigger cancel.
            OkStack.okButton.hitButton.IsDefault = true;
            OkStack.cancelButton.hitButton.Click += OnCancel;
            OkStack.cancelButton.hitButton.IsCancel = true;
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_CANCEL;
            this.Close();
        }

        /// <summary>
        /// OK keeps whichever order was last clicked, so closing through OK or the window frame
        /// returns that order.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void On333(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_PRINT333;
        }

        private void On111(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_PRINT111;
        }

        private void On321(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_PRINT321;
        }

        private void On123(object sender, RoutedEventArgs e)
        {
            status = PRINT_SETS_STATUS.PRINT_SETS_PRINT123;
        }

        private void OnOrderSelected(object sender, RoutedEventArgs e)
        {
            this.Button123.selected = false;
            this.Button321.selected = false;
            this.Button111.selected = false;
            this.Button333.selected = false;

            // Every highlight is cleared first. The code then walks up the logical tree from the
            // clicked button to its MenuSelection and highlights only that row.
            Button hitButton = sender as Button;

            DependencyObject objectOfInterest = hitButton.Parent;
            while (!(objectOfInterest is MenuSelection))
            {
                objectOfInterest = LogicalTreeHelper.GetParent(objectOfInterest);
            }

            MenuSelection option = objectOfInterest as MenuSelection;

            if (option != null)
            {
                option.selected = true;
            }
        }

        public PRINT_SETS_STATUS GetPrintSetType()
        {
            return status;
        }
    }
}
