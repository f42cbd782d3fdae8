/*
 * Shows a progress window while a native library installs scanner firmware and FPGA images, then
 * reports how it went. The constructor stores both paths and CRC values, and once the window has
 * rendered, Window_ContentRendered passes them to Utils_InstallFirmware with a callback. The
 * native side reports a result code through OnUtilsFirmwareCallback, which stores it and queues
 * OnFimwareComplete to swap the wait indicator for the OK button and show the outcome.
 * GetFirmawareInstallResult returns that code to the caller.
 */
using SmartWorks_MFP6.Views;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Controls
{
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void ScannerUtillCallBack(int iReturn);
    /// <summary>
    /// Interaction logic for ScannerFirmwareDialog.xaml
    /// </summary>
    public partial class ScannerFirmwareDialog : Window
    {
        delegate void UpdateMessage();
        public ScannerFirmwareDialog(string firmwarePathA, UInt64 firmwareCRCA, string fpgaPathA, UInt64 fpgaCRCA)
        {
            this.InitializeComponent();
            // Kept in a field so the delegate stays reachable for as long as the native code may
            // call back through its pointer.
            this.utilsCallback = new ScannerUtillCallBack(this.OnUtilsFirmwareCallback);
            this.firmwarePath = firmwarePathA;
            this.firmwareCRC = firmwareCRCA;
            this.fpgaPath = fpgaPathA;
            this.fpgaCRC = fpgaCRCA;

            Label1.Content = Properties.Resources.UpdatingFimwareString;
            Label2.Content = Properties.Resources.DonotSwitchOffScannerString;
            Label3.Content = Properties.Resources.DonotOpenScanner;
            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += OnOkButton;

        }
        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        [DllImport("MFPUtill.dll", EntryPoint = "?Utils_InstallFirmware@@YAXP6AXH@ZPEA_WK1K@Z", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void Utils_InstallFirmware([MarshalAs(UnmanagedType.FunctionPtr)] ScannerUtillCallBack utilsCallBack, [MarshalAs(UnmanagedType.LPWStr)] string firmPath, UInt64 firmCRC, string fpgaPath, UInt64 fpgaCRC);
        ScannerUtillCallBack utilsCallback;
        string firmwarePath;
        UInt64 firmwareCRC;
        string fpgaPath;
        UInt64 fpgaCRC;
        private void OnUtilsFirmwareCallback(int value)
        {
            returnVal = value;
            // BeginInvoke queues the label update on the window's dispatcher thread, since the
            // native callback may arrive on a thread that cannot touch the controls.
            this.Dispatcher.BeginInvoke(new UpdateMessage(this.OnFimwareComplete));
        }
        private void OnFimwareComplete()
        {
            okButton.Visibility = Visibility.Visible;
            wait.Visibility = Visibility.Hidden;
            // Zero means success; any other code is shown in brackets, so a result of 5 reads as
            // the error text followed by " (5)".
            if (returnVal == 0)
            {

                Label2.Content = Properties.Resources.SuccesfulString;

                Label3.Content = Properties.Resources.PleaseRestartScanner;
            }
            else
            {
                Label2.Content = Properties.Resources.FailedString;
                Label3.Content = Properties.Resources.FirmwareErrorString + " (" + returnVal.ToString() + ")";
            }
        }
        int returnVal;
        public int GetFirmawareInstallResult()
        {
            return returnVal;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Utils_InstallFirmware(utilsCallback, firmwarePath, firmwareCRC, fpgaPath, fpgaCRC);
        }
    }
}
