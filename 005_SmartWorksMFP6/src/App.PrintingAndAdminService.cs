#define MULTI_PDF
namespace SmartWorks_MFP6
{
    using TELSALIA.Logic.TaskWrapper;
    using MFPAdminInterface;
    using SmartWorks_MFP6.Controls;
    using Scanner = TELSALIA.Logic.TaskWrapper.Scanner;
    using SmartWorks_MFP6.Views;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Security.Principal;
    using System.ServiceModel;
    using System.ServiceModel.Description;
    using System.ServiceProcess;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    /// <summary>
    /// Interaction logic for App.xaml
    /// This class exists presumably so that we can access the
    /// preset and appsettings from any window or for a function
    /// we need to get to easily
    /// Singleton class App
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Setea valores de la impresora.
        /// </summary>
        /// <param name="headerArray"></param>
        /// <param name="dataArray"></param>
        /// <param name="exref"></param>
        private void SetPrinterValuesInExRef(string[] headerArray, string[] dataArray, ref extendedLogInfo exref)
        {
            int i;
            exref.touched = true;
            for (i = 0; i < dataArray.Length; ++i)
            {
                switch (headerArray[i])
                {
                    case "job_account_item_id1":
                        if (!string.IsNullOrEmpty(exref.accountingAccountIDStr))
                        {
                            break;
                        }
                        exref.accountingAccountIDStr = dataArray[i];
                        break;
                    case "job_account_item_id2":
                        if (!string.IsNullOrEmpty(exref.accountingDepartmentStr))
                        {
                            break;
                        }
                        exref.accountingDepartmentStr = dataArray[i];
                        break;
                    case "job_account_item_id3":
                        if (!string.IsNullOrEmpty(exref.accountingProjectNumberStr))
                        {
                            break;
                        }
                        exref.accountingProjectNumberStr = dataArray[i];
                        break;
                    case "job_account_item_id4":
                        if (!string.IsNullOrEmpty(exref.accountingOrderNumberStr))
                        {
                            break;
                        }
                        exref.accountingOrderNumberStr = dataArray[i];
                        break;
                    case "job_account_item_id5":
                        if (!string.IsNullOrEmpty(exref.accountingCustomerIDStr))
                        {
                            break;
                        }
                        exref.accountingCustomerIDStr = dataArray[i];
                        break;
                    case "job_account_item_id6":
                        if (!string.IsNullOrEmpty(exref.accountingJobNumberIDStr))
                        {
                            break;
                        }
                        exref.accountingJobNumberIDStr = dataArray[i];
                        break;
                    case "job_account_item_id7":
                        if (!string.IsNullOrEmpty(exref.accountingCommentStr))
                        {
                            break;
                        }
                        exref.accountingCommentStr = dataArray[i];
                        break;
                    case "job_name":
                        exref.job_name = dataArray[i];
                        break;
                    case "job_record_number":
                        exref.job_record_number = dataArray[i];
                        break;
                    case "job_owner":
                        exref.job_owner = dataArray[i];
                        break;
                    case "job_description":
                        exref.job_description = dataArray[i];
                        break;
                    case "job_time_at_processing":
                        exref.job_time_at_processing = dataArray[i];
                        break;
                    case "job_time_at_completed":
                        exref.job_time_at_completed = dataArray[i];
                        break;
                    case "job_complete_state":
                        exref.job_complete_state = dataArray[i];
                        break;
                    case "job_media_type_name":
                        exref.job_media_type_name = dataArray[i];
                        break;
                    case "job_data_size_name":
                        exref.job_data_size_name = dataArray[i];
                        break;
                    case "job_data_size_width":
                        exref.job_data_size_width = dataArray[i];
                        break;
                    case "job_data_size_height":
                        exref.job_data_size_height = dataArray[i];
                        break;
                    case "job_impressions_completed":
                        exref.job_impressions_completed = dataArray[i];
                        break;
                    case "job_used_area":
                        exref.job_used_area = dataArray[i];
                        break;
                    case "job_used_size_width":
                        exref.job_used_size_width = dataArray[i];
                        break;
                    case "job_used_size_height":
                        exref.job_used_size_height = dataArray[i];
                        break;
                    case "job_printquality":
                        exref.job_printquality = dataArray[i];
                        break;
                    case "job_printpurpose":
                        exref.job_printpurpose = dataArray[i];
                        break;
                    case "job_inputbin_logical_name":
                        exref.job_inputbin_logical_name = dataArray[i];
                        break;
                    case "job_used_ink_MBK":
                        exref.job_used_ink_MBK = dataArray[i];
                        break;
                    case "job_used_ink_PBK":
                        exref.job_used_ink_PBK = dataArray[i];
                        break;
                    case "job_used_ink_BK":
                        exref.job_used_ink_BK = dataArray[i];
                        break;
                    case "job_used_ink_C":
                        exref.job_used_ink_C = dataArray[i];
                        break;
                    case "job_used_ink_M":
                        exref.job_used_ink_M = dataArray[i];
                        break;
                    case "job_used_ink_Y":
                        exref.job_used_ink_Y = dataArray[i];
                        break;
                    case "job_used_ink_PC":
                        exref.job_used_ink_PC = dataArray[i];
                        break;
                    case "job_used_ink_PM":
                        exref.job_used_ink_PM = dataArray[i];
                        break;
                    case "job_used_ink_R":
                        exref.job_used_ink_R = dataArray[i];
                        break;
                    case "job_used_ink_B":
                        exref.job_used_ink_B = dataArray[i];
                        break;
                    case "job_used_ink_GY":
                        exref.job_used_ink_GY = dataArray[i];
                        break;
                    case "job_used_ink_PGY":
                        exref.job_used_ink_PGY = dataArray[i];
                        break;
                    case "job_used_ink_G":
                        exref.job_used_ink_G = dataArray[i];
                        break;
                    case "job_used_ink_V":
                        exref.job_used_ink_V = dataArray[i];
                        break;
                    case "job_used_ink_O":
                        exref.job_used_ink_O = dataArray[i];
                        break;
                    case "job_used_ink_FP":
                        exref.job_used_ink_FP = dataArray[i];
                        break;
                }
            }
        }

        /// <summary>
        /// SW protocol to set the post scanner handling,
        /// called from the properties tab of the preset
        /// </summary>
        /// <param name="handling"></param>
        public void SetPostScanMediaHandling(string handling)
        {
            if (handling == SmartWorks_MFP6.Properties.Resources.HoldMediaString)
            {
                this.appSettings.scanEjectRear = false;
            }
            else
            {
                this.appSettings.scanEjectRear = true;
            }
        }

        /// <summary>
        /// Protocolo SW
        /// Determines the scanning positioning, setting from the Advanced Settings page in the app.
        /// </summary>
        /// <returns></returns>
        public Scanner.OriginalPositionType GetPostScanMediaHandling()
        {
            if (!this.appSettings.scanEjectRear)
            {
                {
                    return Scanner.OriginalPositionType.eScan_OriginalPosition_HoldStacker;
                }
            }
            else
            {
                return Scanner.OriginalPositionType.eScan_OriginalPosition_ReturnRear;
            }
        }

        /// <summary>
        /// Protocolo SW, in the Quality Properties page.
        /// This function is used jointly with the quality settings UI
        /// It resets the quality setting to  maximum or standard
        /// auto size for scanning
        /// </summary>
        public void SetAutoSizeType(string autoSizeTypeStr)
        {
            if (autoSizeTypeStr == SmartWorks_MFP6.Properties.Resources.StandardString)
            {
                this.appSettings.useScannerAutoSize = true;
            }
            else
            {
                this.appSettings.useScannerAutoSize = false;
            }
        }

        /// <summary>
        /// Returns true if GS will be doing the AutoSize with maximum quality
        /// </summary>
        /// <returns></returns>
        public bool IsGSAutoSizeActive()
        {
            bool gsAutoSizeActive = false;
            if (this.currentPreset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE && !this.appSettings.useScannerAutoSize)
            {
                gsAutoSizeActive = true;
                //multi-page file types are not supported
                if (IsMultipageFileType(this.currentPreset.scanFileType))
                    gsAutoSizeActive = false;
            }

            return gsAutoSizeActive;
        }


        /// <summary>
        /// Fucntion is used to get the autosize string
        /// </summary>
        /// <returns></returns>
        public string GetAutoSizeStr()
        {
            if (this.appSettings.useScannerAutoSize)
            {
                return SmartWorks_MFP6.Properties.Resources.StandardString;
            }
            else
            {
                return SmartWorks_MFP6.Properties.Resources.QualityVHighString;
            }
        }

        /// <summary>
        /// Determines if we need to rotate the image for post printing (this is only done for certain paper sizes)
        /// </summary>
        /// <param name="preset"></param>
        /// <param name="printRotation"></param>
        /// <returns></returns>
        public bool GetPrintRotationScale(Preset preset, out int printRotation, out double printScale)
        {
            printScale = 1.0;
            printRotation = 0;
            if (preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_FULL_WIDTH ||
                preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_SIZE ||
                preset.paperSize == PAPER_SIZE_REF.PAPER_SIZE_AUTO_TO_PAPER_WIDTH)
            {
                return false;
            }

            PaperSizesList psl = new PaperSizesList();

            //we have to populate the paper sizes so that we can make sure we have the
            //correct data for determining the aspect ratio
            psl.maxWidthInches = 200;
            psl.maxHeightInches = 400;
            psl.populatePaperSizeList(true, true, true, true, true, true);
            psl.getPaperSizes(preset.paperSize);

            double widthInches = 0;
            double heightInches = 0;

            psl.GetPaperSizeInches(preset.paperSize, out widthInches, out heightInches);

            if (widthInches == 0 || heightInches == 0)
                return false;

            int dpi = 300;
            dpi = TaltaDor.GetScanDpi(preset);

            //this size obj will represent our scanned image size
            System.Drawing.Size size = new System.Drawing.Size();
            size.Width = (int)(widthInches * dpi);
            size.Height = (int)(heightInches * dpi);

            GetPrintRotationScale(preset, out printRotation, out printScale, size);
            return true;
        }

        /// <summary>
        /// Method to determine the print rotation and scale with specific scanner image size
        /// Determines if we need to rotate the image for post printing (this is only done for specific paper sizes)
        /// </summary>
        /// <param name="preset"></param>
        /// <param name="printRotation"></param>
        public void GetPrintRotationScale(Preset preset, out int printRotation, out double printScale, System.Drawing.Size size)
        {
            printScale = 1.0;
            printRotation = 0;

            if (preset != null)
            {
                printScale = (double)preset.printScale / 100.0; ;

                //get the width of the paper that is loaded
                double inkWidthInches = 0;

                int scanDpi = this.GetCurrentScanDpi();

                double widthInches = (double)size.Width / (double)scanDpi;

                int trayNumber = this.currentPrinterInfo.trayNumber;
                bool retVal = this.GetCurrentMediaWidthInches(trayNumber, ref inkWidthInches);
                // The media type, for when the printer selects media by type

                string printMediaStr = "";
                this.GetCurrentPrintMediaStr(trayNumber, ref printMediaStr);
                // Fit to roll
                if (preset.printFitToRoll)
                {
                    //Assume a dependable print margin of 0.1" (0.2362204724409449cm)
                    inkWidthInches = inkWidthInches - 0.2362204724409449;
                    if (retVal)
                        printScale = inkWidthInches / widthInches;
                    return;
                }

                bool autoRotateActive = true;
                // Auto-rotate
                if (preset.printAutoRotate == true && autoRotateActive == true &&
                    size.Height > size.Width)
                {
                    if (this.currentPrinterInfo.selectByMediaType)
                    {
                        this.UpdatePrintMediaInfo();
                        int numBins = this.GetNumberOfPrintTrays();
                        if (numBins > 1)
                        {
                            double widestSoFar = 0;
                            string typeStr = "";
                            double widthInchesTemp = 0.0;
                            for (int i = 0; i < numBins; ++i)
                            {
                                if (this.GetCurrentPrintMediaStr(i, ref typeStr) && typeStr == printMediaStr)
                                {
                                    if (this.GetCurrentMediaWidthInches(i, ref widthInchesTemp) && widthInchesTemp > widestSoFar)
                                    {
                                        widestSoFar = widthInchesTemp;
                                    }
                                }
                            }
                            inkWidthInches = widestSoFar;
                        }
                    }

                    //assume we do get the the ink info
                    bool printerWider = false;
                    double scanCrop = 0;
                    if (preset.type == PresetType.COPY_PRESET ||
                        preset.type == PresetType.COPY_AND_ARCHIVE_PRESET)
                    {
                        if (preset.autoCrop)
                        {
                            scanCrop = appSettings.autoCropSizemm / 25.4;
                        }
                    }
                    if (scanDpi != 0 & retVal == true)
                    {
                        if ((((double)(size.Height) * printScale) / scanDpi) - (scanCrop * 2) <= inkWidthInches)
                        {
                            printerWider = true;
                        }
                    }
                    else
                    {
                        retVal = false;
                    }

                    if (retVal == true && printerWider == true)
                    {
                        printRotation = 270;
                    }
                }
            }
        }

        /// <summary>
        /// Return the number of printer bins
        /// THIS is used by the PosterPrintingVM
        /// </summary>
        /// <returns></returns>
        public int GetNumberOfPrintTrays()
        {
            return this.numPrinterBins;
        }

        /// <summary>
        /// Gets the dpi we are scanning at
        /// </summary>
        /// <returns></returns>
        public int GetCurrentScanDpi()
        {
            return TaltaDor.GetScanDpi(currentPreset);
        }

        /// <summary>
        /// Gets the printer ink status at the time
        /// It loops to check the status of the printer and update the inhformation
        /// to show the user when it's the state of the printer is busy
        /// </summary>
        /// <returns></returns>
        public PRINTERSTATUS GetPrinterOnlineStatusAndWait()
        {
            return this.taltaDor.GetPrinterOnlineStatusAndWait();
        }

        public bool UpdatePrintMediaInfo()
        {
            bool retVal = this.taltaDor.UpdatePrinterData(this.currentPrinterInfo, this.canonLang);
            this.numPrinterBins = this.currentPrinterInfo.numPrinterBins;
            return retVal;
        }

        public bool IsUsingMM()
        {
            return appSettings.usesMM;
        }

        public int GetPreviewDpi()
        {
            return previewDpi;
        }

        public void UpdatePreview(int prevDpi)
        {
            this.previewDpi = prevDpi;
            if (this.updatePreview != null)
            {
                this.updatePreview();
            }

        }

        public void PreviewNextPage()
        {
#if MULTI_PDF
            if (multiPdfActive && previewNextPageEvent != null)
                multiPdfPgNum++;
#endif
            if (this.previewNextPageEvent != null)
            {
                this.previewNextPageEvent();
            }
        }

        public string GetMacAddress()
        {
            return macAddress;
        }

        private void UpdateMacAddress()
        {
            SWLog.WriteEntry(startuplog, "UpdateMacAddress", false);

            // Get the MAC (physical) address of the first ethernet adapter that is up.
            try
            {
                macAddress = "";
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface adapter in nics)
                {
                    NetworkInterfaceType type = adapter.NetworkInterfaceType;

                    // Quick sanity to disallow wifi connected machines
                    bool isEthernet = type == NetworkInterfaceType.Ethernet;

                    if (isEthernet && adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        macAddress += (adapter.GetPhysicalAddress().ToString());
                        break;
                    }
                }
                if (macAddress == "")
                {
                    if (appSettings.lastMACAddress != "")
                        macAddress = appSettings.lastMACAddress;
                }
                else if (appSettings.lastMACAddress != macAddress)
                {
                    appSettings.lastMACAddress = macAddress;
                    SaveAllUsersSettings();
                }
            }
            catch (Exception e)
            {
                SWLog.WriteEntry(startuplog, "UpdateMacAddress failed /n" + e.Message, false);
            }
        }

        public string GetDomainName()
        {
            string domainName;
            GetDomainName(out domainName);
            return domainName;
        }

        public bool GetDomainName(out string domainName)
        {
            domainName = "";
            try
            {
                domainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                if (string.IsNullOrWhiteSpace(domainName))
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);
                return false;
            }
        }

        public void SendAutoLogAdminEmail()
        {
            if (appSettings.AutoEmailLogs && CheckInfoEmailSettings(false))
            {
                Thread emailThread = new Thread(() =>
                {
                    try
                    {
                        DateTime lastDate;
                        DateTime now = DateTime.Now;
                        if (!DateTime.TryParse(appSettings.LastLogInfoEmailDate, out lastDate))
                        {
                            switch (appSettings.LogEmailInfoFrequency)
                            {
                                case 0://Daily
                                    lastDate = now.Date.AddDays(-1);
                                    break;
                                case 1://Weekly
                                    int weekday = (int)now.DayOfWeek - 1;
                                    if (weekday < 0)
                                        weekday = 6;
                                    lastDate = now.Date.AddDays(-weekday);
                                    lastDate = lastDate.AddDays(-7);
                                    break;
                                case 2://Monthly
                                    DateTime monthStart = new DateTime(now.Date.Year, now.Date.Month, 1);
                                    lastDate = monthStart.AddMonths(-1);
                                    break;
                            }
                        }

                        DateTime nextDate;
                        switch (appSettings.LogEmailInfoFrequency)
                        {
                            case 0://Daily
                                nextDate = lastDate.Date.AddDays(1);
                                break;
                            case 1://Weekly
                                nextDate = lastDate.Date.AddDays(7);
                                break;
                            case 2://Monthly
                                nextDate = lastDate.Date.AddMonths(1);
                                break;
                            default:
                                nextDate = lastDate.Date.AddMonths(1);
                                break;
                        }

                        DateTime endDate = now;
                        DateTime startDate = lastDate;
                        if (now.Date >= nextDate.Date)
                        {
                            switch (appSettings.LogEmailInfoFrequency)
                            {
                                case 0://Daily
                                    endDate = now.Date.AddDays(-1);
                                    break;
                                case 1://Weekly
                                    int wDay = (int)now.DayOfWeek;
                                    endDate = now.Date.AddDays(-wDay);
                                    break;
                                default:
                                    DateTime monthStart = new DateTime(now.Year, now.Month, 1);
                                    monthStart = monthStart.AddDays(-1);
                                    endDate = monthStart;
                                    break;
                            }
                            endDate = endDate.AddHours(23);
                            endDate = endDate.AddMinutes(59.99);
                            LogFiles logFile = new LogFiles();
                            if (logFile.ExportLogDataForUser(true, "", startDate, endDate, true, false))
                            {
                                appSettings.LastLogInfoEmailDate = endDate.Date.AddDays(1).ToString();
                            }
                        }
                    }
                    catch { }
                });
                emailThread.Start();
            }
        }

        public bool CheckInfoEmailSettings(bool showMessage = true)
        {
            if (string.IsNullOrWhiteSpace(appSettings.InfoEmailServer))
            {
                if (showMessage)
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorInvalidServerString, false, true);
                return false;
            }

            if (!IsValidEmailAddress(appSettings.InfoFromEmailAddress))
            {
                if (showMessage)
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorInvalidEmailAdressString, false, true);
                return false;
            }

            if (!IsValidEmailPort(Convert.ToInt32(appSettings.InfoEmailServerPort)))
            {
                if (showMessage)
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorInvalidEmailPort, false, true);
                return false;
            }

            if (string.IsNullOrWhiteSpace(appSettings.InfoEmailPasswordSec))
            {
                if (showMessage)
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.InvalidPasswordString, false, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// General function to send the printer status email to the admin.
        /// </summary>
        internal void SendAdminPrinterStatusEmail(PRINTERSTATUS printerStatus, PRINTERSTATUS_DETAIL printerStatusDetail, int errorCode)
        {
            string subject = "";

            //Stop timer to speed up error code return
            if (PrinterTimerStop())
                System.Threading.Thread.Sleep(appSettings.printerPollingSecs);

            int errCodeTemp;
            int severityCodeTemp;

            int maxNumberOfChars = 50;
            StringBuilder description = new StringBuilder(maxNumberOfChars);
            TaltaDor.MfpPrinter_GetPrinterErrorInfo(out errCodeTemp, out severityCodeTemp, description, maxNumberOfChars);

            //Get Media and paper info
            int mediaNum = currentPrinterInfo.numPrinterBins;
            string mediaString = "";
            string mediaBinString = "";
            double mediaWidth = 0;
            double remainingMedia = 0;
            string unitString = " " + SmartWorks_MFP6.Properties.Resources.InchesString;
            bool mediaAvailable = false;

            if (mediaNum > 0)
            {
                for (int i = 0; i < mediaNum; ++i)
                {
                    bool retVal = GetCurrentPrintMediaStr(i, ref mediaBinString);
                    bool bRetVal = GetCurrentMediaWidthInches(i, ref mediaWidth);

                    if (retVal && bRetVal)
                    {
                        mediaAvailable = true;
                        if (appSettings.usesMM)
                        {
                            mediaWidth *= 25.4;
                        }

                        mediaString += mediaBinString + " " + SmartWorks_MFP6.Properties.Resources.WidthString + ": " + unitString + " ";
                        if (TaltaDor.MfpPrinter_GetRemainingMediaLength(i, out remainingMedia))
                        {
                            if (remainingMedia > 0)
                            {
                                if (appSettings.usesMM)
                                {
                                    remainingMedia *= 0.0254;
                                    unitString = "m";
                                }
                                mediaString += SmartWorks_MFP6.Properties.Resources.MediaRemainingString + " " + remainingMedia.ToString("0.0") + unitString + "\n";
                            }
                            else
                            {
                                mediaString += "\n";
                            }
                        }
                        else
                        {
                            mediaString += "\n";
                        }

                    }
                }
            }
            else
            {
                mediaString = SmartWorks_MFP6.Properties.Resources.NoMediaString;
            }

            PrinterTimerStart();


            string severity = SmartWorks_MFP6.Properties.Resources.SeverityString + ": ";
            switch (severityCodeTemp)
            {
                case 10:
                    severity += SmartWorks_MFP6.Properties.Resources.ServiceCallString;
                    break;
                case 20:
                    severity += SmartWorks_MFP6.Properties.Resources.OperatorCallString;
                    break;
                case 30:
                    severity += SmartWorks_MFP6.Properties.Resources.WarningString;
                    break;
                case 40:
                    severity += SmartWorks_MFP6.Properties.Resources.BusyString;
                    break;
                case 50:
                    severity += SmartWorks_MFP6.Properties.Resources.GuideString;
                    break;
                case 60:
                    severity += SmartWorks_MFP6.Properties.Resources.InformationString;
                    break;
            }
            severity += " (" + severityCodeTemp.ToString() + ")";
            string error = "";
            if (errCodeTemp != 0)
            {
                for (int i = 0; i < PrinterErrorStrct.ErrArray.Count; ++i)
                {
                    if (errCodeTemp == PrinterErrorStrct.ErrArray[i].Errorval)
                    {
                        error = PrinterErrorStrct.ErrArray[i].ErrorStr;
                        break;
                    }
                }
            }

            if (printerStatus == PRINTERSTATUS.PRINTER_CRITICAL_FAULT)
            {
                subject = SmartWorks_MFP6.Properties.Resources.PrinterErrorString;
            }
            if (printerStatusDetail == PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MEDIA_EMPTY)
            {
                subject = SmartWorks_MFP6.Properties.Resources.NoMediaString;
            }
            else if (printerStatusDetail == PRINTERSTATUS_DETAIL.PRINTER_DETAIL_STATUS_MARK_SUPPLY_ATTENTION)
            {
                subject = SmartWorks_MFP6.Properties.Resources.LowInkString;
            }
            EmailSetup newEmail = new EmailSetup();
            newEmail.FromAddress = appSettings.InfoFromEmailAddress;
            newEmail.Password = SecString.Decrypt(appSettings.InfoEmailPasswordSec);

            newEmail.Host = appSettings.InfoEmailServer;
            newEmail.SSL = appSettings.useSSLInfoEmail;
            newEmail.Port = Convert.ToInt32(appSettings.InfoEmailServerPort);
            newEmail.To = new System.Collections.Generic.List<string>();
            newEmail.To.Add(appSettings.InfoFromEmailAddress);
            newEmail.Domain = appSettings.InfoEmailDomain;

            newEmail.User = appSettings.InfoEmailUser;
            newEmail.Subject = "SmartWorks MFP6 " + subject;
            newEmail.Body = "SmartWorks MFP6\n" + SmartWorks_MFP6.Properties.Resources.PCNameString + " " + Environment.MachineName + "\n\n";
            newEmail.Body += SmartWorks_MFP6.Properties.Resources.PrinterNameString + ": " + currentPrinterInfo.spoolerName + "\n";
            if (!currentPrinterInfo.isUSB)
            {
                newEmail.Body += "IP: " + currentPrinterInfo.ipAddress + "\n";
            }
            newEmail.Body += "MAC: " + currentPrinterInfo.macAddress + "\n";
            newEmail.Body += subject + "\n";
            if (!string.IsNullOrWhiteSpace(error))
            {
                newEmail.Body += SmartWorks_MFP6.Properties.Resources.PrinterErrorString + ": " + error + " (" + errCodeTemp.ToString() + ")\n";
                if (!string.IsNullOrWhiteSpace(severity))
                    newEmail.Body += severity + "\n";
            }
            newEmail.Body += "\n";
            if (currentPrinterInfo.cartridgeInfo != null && currentPrinterInfo.cartridgeInfo.Count > 0)
            {
                newEmail.Body += SmartWorks_MFP6.Properties.Resources.InksString + "\n";
                foreach (InkLevel level in currentPrinterInfo.cartridgeInfo)
                {
                    newEmail.Body += level.cartridgeName + " " + level.level + "\n";
                }

            }
            newEmail.Body += "\n";
            if (mediaAvailable)
            {
                newEmail.Body += SmartWorks_MFP6.Properties.Resources.MediaString + "\n";
                newEmail.Body += mediaString;
            }

            if (!EmailSMPT.Send(newEmail, false, false))
            {
                SWLog.WriteEntry(SWlogPath, "SendPrinterErrorEmailFailed", true);
            }
        }

        private void SetupUnhandledExceptionHandling()
        {
            // Catch exceptions from all threads in the AppDomain.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) =>
                ShowUnhandledException(args.ExceptionObject as Exception, "AppDomain.CurrentDomain.UnhandledException");

            // Catch exceptions from each AppDomain that uses a task scheduler for async operations.
            TaskScheduler.UnobservedTaskException += (sender, args) =>
                ShowUnhandledException(args.Exception, "TaskScheduler.UnobservedTaskException");

            // Catch exceptions from a single specific UI dispatcher thread.
            Dispatcher.UnhandledException += (sender, args) =>
            {
                // If we are debugging, let Visual Studio handle the exception and take us to the code that threw it.
                if (!Debugger.IsAttached)
                {
                    args.Handled = true;
                    ShowUnhandledException(args.Exception, "Dispatcher.UnhandledException");
                }
            };
        }

        private void ShowUnhandledException(Exception ex, string v1)
        {
            BaseMessageDialog.ShowDialog(ex.Message, false, true);
        }

        internal void EndApachiServer()
        {
            Process myProcess = new Process();

            string arg = "stop Apache2.4";
            ProcessStartInfo processInfo = new ProcessStartInfo("net", arg);

            processInfo.Verb = "runas";
            processInfo.RedirectStandardOutput = false;
            processInfo.CreateNoWindow = true;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.UseShellExecute = false;
            myProcess.StartInfo = processInfo;

            try
            {
                myProcess.Start();
                myProcess.WaitForExit();
            }
            catch
            {
            }

        }

        internal void StartApachiServer()
        {
            Process myProcess = new Process();

            string arg = "start Apache2.4";
            ProcessStartInfo processInfo = new ProcessStartInfo("net", arg);

            processInfo.Verb = "runas";
            processInfo.RedirectStandardOutput = false;
            processInfo.CreateNoWindow = true;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.UseShellExecute = false;
            myProcess.StartInfo = processInfo;

            try
            {
                myProcess.Start();
                myProcess.WaitForExit();
            }
            catch
            {
            }
        }

        private void RemoveAdminAddress(string portStr)
        {
            int port;
            if (!int.TryParse(portStr, out port))
            {
                return;
            }

            Process myProcess = new Process();

            string sid = new SecurityIdentifier("S-1-1-0").Translate(typeof(NTAccount)).ToString();
            string arg = "http remove urlacl url=http://+:" + port.ToString() + "/AdminService/ user=" + "\\" + sid;

            ProcessStartInfo processInfo = new ProcessStartInfo("netsh", arg);

            processInfo.Verb = "runas";
            processInfo.RedirectStandardOutput = false;
            processInfo.CreateNoWindow = true;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.UseShellExecute = false;
            myProcess.StartInfo = processInfo;
            myProcess.Start();
            myProcess.WaitForExit();
        }

        //http://stackoverflow.com/questions/596830/provide-service-programatically-with-wcf-in-c-sharp-app
        private void SetAdminServerAddress(string portStr)
        {
            int port;
            if (!int.TryParse(portStr, out port))
            {
                return;
            }

            Process myProcess = new Process();

            string sid = new SecurityIdentifier("S-1-1-0").Translate(typeof(NTAccount)).ToString();
            string arg = "http add urlacl url=http://+:" + port.ToString() + "/AdminService/ user=" + "\\" + sid;

            ProcessStartInfo processInfo = new ProcessStartInfo("netsh", arg);

            processInfo.Verb = "runas";
            processInfo.RedirectStandardOutput = false;
            processInfo.CreateNoWindow = true;
            processInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processInfo.UseShellExecute = false;
            myProcess.StartInfo = processInfo;
            myProcess.Start();
            myProcess.WaitForExit();
        }

        private void StartAdminService(string wcfportString)
        {
            try
            {
                Uri address = new Uri("net.tcp://" + Dns.GetHostName() + ":" + wcfportString + "/AdminService");

                adminHost = new ServiceHost(typeof(AdminService), address);

                // The one endpoint of IAdminService. The service encrypts what it hands over itself
                // (the Init/Init2 key exchange), so the binding adds no security of its own; users,
                // presets and settings travel as whole byte arrays, so no size limit is put on them.
                NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.ReaderQuotas = System.Xml.XmlDictionaryReaderQuotas.Max;
                adminHost.AddServiceEndpoint(typeof(IAdminService), binding, "");

                adminHost.Open();

            }
            catch (Exception ex)
            {
                if (IsEmbeddedSystem())
                {
                    bool earlierSetting = SWLog.enbleLogging;
                    SWLog.enbleLogging = true;
                    BaseMessageDialog.ShowDialog(ex.Message + " ", false, true);
                    SWLog.WriteEntry(settingsFolder + "\\ServiceServer.log", ex.Message, false);
                    SWLog.enbleLogging = earlierSetting;
                }
            }
        }

        private void CloseAdminService()
        {
            try
            {
                if (this.adminHost != null)
                {
                    adminHost.Close();
                }

            }
            catch { }
        }

        internal bool GetAdminFilesFromServer()
        {
            SendToAdminLog("--------------GetAdminFilesFromServer--------");
            bool retVal = false;
            string macAddress = GetMacAddress();
            string serverPath = GetServerPath(appSettings.remoteAdminNetworkFolderServerName, appSettings.remoteAdminNetworkFolderSubFolderName);
            SendToAdminLog("Server Path:-" + serverPath);
            if (serverPath != "")
            {
                NetworkCredential netCredential = MakeNetworkCredentials(appSettings.remoteAdminFolderCredenatialsName, SecString.Decrypt(appSettings.remoteAdminFolderCredentialsPasswordSec), appSettings.remoteAdminFolderCredentialsFolderDomain);
                int result = GetRemoteAdminFilesFromServer(serverPath, macAddress, netCredential);
                if (result == 0)
                {
                    retVal = true;
                }
                if (result == -2)
                {
                    SendToAdminLog("GetRemoteAdminFilesFromServer - Retry");
                    System.Threading.Thread.Sleep(3000);
                    if (GetRemoteAdminFilesFromServer(serverPath, macAddress, netCredential) == 0)
                    {
                        retVal = true;
                    }
                    else
                    {
                        retVal = false;
                    }
                }
            }
            return retVal;
        }

        internal void SendAdminFilesToServer()
        {
            SendToAdminLog("--------------SendAdminFilesToServer--------");
            string macAddress = GetMacAddress();
            string serverPath = GetServerPath(appSettings.remoteAdminNetworkFolderServerName, appSettings.remoteAdminNetworkFolderSubFolderName);
            SendToAdminLog("SendAdminFilesToServer path = " + serverPath);
            if (serverPath != "")
            {
                Thread t = new Thread(delegate ()
                {
                    NetworkCredential netCredential = MakeNetworkCredentials(appSettings.remoteAdminFolderCredenatialsName, SecString.Decrypt(appSettings.remoteAdminFolderCredentialsPasswordSec), appSettings.remoteAdminFolderCredentialsFolderDomain);
                    SendRemoteAdminFilesToServer(serverPath, macAddress, netCredential);
                });
                t.Start();
            }
            else
            {
                SendAdminError(SmartWorks_MFP6.Properties.Resources.ErrorEmptyServerNameString);
            }

        }

        private void SendAdminError(string error)
        {
            if (IsEmbeddedSystem())
            {
                SendToAdminLog(error);
            }
        }

        internal void SendToAdminLog(string message)
        {
            if (this.adminLogOn)
            {
                bool earlierSetting = SWLog.enbleLogging;
                SWLog.enbleLogging = true;
                SWLog.WriteEntry(settingsFolder + "\\AdminError.log", message, true);
                SWLog.enbleLogging = earlierSetting;
            }
        }
    }


}
