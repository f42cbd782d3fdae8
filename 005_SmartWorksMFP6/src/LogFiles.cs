/*
 * Records one job-log entry per preset job, e-mail send or printed copy, and exports those entries
 * as a CSV to a chosen file, a USB stick or an e-mail. Each entry is appended as an
 * extendedLogInfo XML fragment, with no root element, to a per-month .exlog file in the settings
 * folder's logs directory. To read a month, the code first wraps that file into a full
 * extendedInfoList document in a sibling .xml file, which XmlSerializer then loads. Every appended
 * entry records the static jobNumber as its job number, so AddInfo or SaveExList must set it
 * before ExtendendLogAddEntry runs. Export walks the month files from the start month to the end
 * month, filters by time and optionally by user, and writes a header row plus one row per entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Security.Policy;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Besides the last record built, its only state is the static job number, so separate
    /// instances append to the same month files and share that number.
    /// </summary>
    class LogFiles
    {
        /// <summary>
        /// ExtendendLogAddEntry stamps this job number into every entry it writes, whatever the
        /// entry's own jobnum holds, and the field is static, so all instances share it. AddInfo
        /// sets it from the app's next log number and SaveExList sets it for each entry before
        /// rewriting. AddEmail and AddPrintOut leave it as it is, so their entries carry the last
        /// number set.
        /// </summary>
        static int jobNumber;
        /// <summary>
        /// Last record returned by CreateExtendendInfo; each call replaces it with a new object, so
        /// callers work with the returned reference.
        /// </summary>
        extendedLogInfo exInfo;

        /// <summary>
        /// Does nothing; none of the other methods depend on it being called first.
        /// </summary>
        public void Init()
        {
        }

        /// <summary>
        /// Builds a new record pre-filled with the fields every kind of entry shares: the machine
        /// MAC address, the current user's name, the current static job number and the current
        /// local time. An accounting value is copied from settings only when accounting as a whole
        /// is on and that value's own flag is on. Otherwise the field stays null and
        /// ExtendendLogAddEntry writes no element for it.
        /// </summary>
        public extendedLogInfo CreateExtendendInfo()
        {
            exInfo = new extendedLogInfo();

            App appThis = (App)Application.Current;

            exInfo.systemMACaddress = appThis.GetMacAddress();

            User user = appThis.GetCurrentUser();

            // The user returned by GetCurrentUser is dereferenced directly, so it must not be null
            // here.
            exInfo.userName = user.name;
            // The job number is whatever the static field holds at this moment, turned into text
            // for the record's string field.
            exInfo.jobnum = jobNumber.ToString();
            // Local time, not UTC; the export filter compares this value directly against the
            // caller's start and end.
            exInfo.time = DateTime.Now;

            // Master switch: when it is off, none of the seven accounting values are copied, even
            // if their own flags are on.
            if (appThis.appSettings.accountingOn == true)
            {
                if (appThis.appSettings.accountingAccountIDOn == true)
                {
                    exInfo.accountingAccountIDStr = appThis.appSettings.accountingAccountIDStr;
                }
                if (appThis.appSettings.accountingDepartmentOn == true)
                {
                    exInfo.accountingDepartmentStr = appThis.appSettings.accountingDepartmentStr;
                }
                if (appThis.appSettings.accountingProjectNumberOn == true)
                {
                    exInfo.accountingProjectNumberStr = appThis.appSettings.accountingProjectNumberStr;
                }
                if (appThis.appSettings.accountingOrderNumberOn == true)
                {
                    exInfo.accountingOrderNumberStr = appThis.appSettings.accountingOrderNumberStr;
                }
                if (appThis.appSettings.accountingCustomerIDOn == true)
                {
                    exInfo.accountingCustomerIDStr = appThis.appSettings.accountingCustomerIDStr;
                }
                if (appThis.appSettings.accountingJobNumberOn == true)
                {
                    exInfo.accountingJobNumberIDStr = appThis.appSettings.accountingJobNumberIDStr;
                }
                if (appThis.appSettings.accountingCommentOn == true)
                {
                    exInfo.accountingCommentStr = appThis.appSettings.accountingCommentStr;
                }
            }

            return exInfo;
        }

        /// <summary>
        /// Maps the preset type to a localized job-type label, and scan and long scan share one
        /// label. A type not listed leaves jobType unchanged, which for a fresh record means null
        /// and no jobType element in the log.
        /// </summary>
        void ExtendendLogInfoSetJobType(Preset p, ref extendedLogInfo info)
        {
            switch (p.type)
            {
                case PresetType.COPY_AND_ARCHIVE_PRESET:
                    {
                        info.jobType = Properties.Resources.CopyAndArchiveString;
                        break;
                    }
                case PresetType.COPY_PRESET:
                    {
                        info.jobType = Properties.Resources.CopyString;
                        break;
                    }
                case PresetType.EDIT_PRESET:
                    {
                        info.jobType = Properties.Resources.EditString;
                        break;
                    }
                case PresetType.PRINT_PRESET:
                    {
                        info.jobType = Properties.Resources.PrintString;
                        break;
                    }
                case PresetType.SCAN_PRESET:
                case PresetType.LONG_SCAN_PRESET:
                    {
                        info.jobType = Properties.Resources.ScanString;
                        break;
                    }
            }
        }


        /// <summary>
        /// Records the preset's scan file type and splits the app's last actual scan name into a
        /// file name and a folder. For example, C:\Scans\doc.pdf gives scanFileName doc.pdf and
        /// scanPath C:\Scans. GetActualLastScanName is called once for each part.
        /// </summary>
        void ExtendedLogInfoSetScanToFileInfo(Preset p, ref extendedLogInfo info)
        {
            // The text stored is the ToString value of the preset's scan file type, not a
            // localized label.
            info.fileType = p.scanFileType.ToString();

            App appThis = (App)Application.Current;

            info.scanFileName = Path.GetFileName(appThis.GetActualLastScanName());
            info.scanPath = Path.GetDirectoryName(appThis.GetActualLastScanName());
        }

        /// <summary>
        /// Collects log entries from start to end, both inclusive, from every month file in that
        /// span; when all is false it keeps only UserName's entries. It writes them as a UTF-16 CSV
        /// with a header row. With sendToAdminEmail the target is logs\log.csv, which is mailed and
        /// then deleted; otherwise the user picks the file in a save dialog or on a USB stick. It
        /// returns false only when the USB check fails, so a cancelled dialog, no data or a write
        /// error still return true. showError gates the message boxes shown here, but the month
        /// readers it calls show their own errors regardless.
        /// </summary>
        public bool ExportLogDataForUser(bool all, string UserName, DateTime start, DateTime end, bool sendToAdminEmail, bool showError = true)
        {
            // Fixed at true, so the header row is always built and imin below is always 2.
            bool exportExtended = true;

            // Receives each month's deserialized entries; ExtendedAllLogGetInfo replaces it month
            // by month through its ref parameter.
            extendedInfoList list = new extendedInfoList();
            // Only its year and month matter to the loop. AddMonths carries the day along and
            // clamps it in short months (the 31st becomes the 28th or 29th in February), which has
            // no effect on which file is read.
            DateTime currentDate = start;
            // Row 0 is the header record. Data rows follow in month order and, within a month, in
            // the order they were appended to the file.
            List<extendedLogInfo> exportAsList = new List<extendedLogInfo>();

            //Add Column Heading
            if (exportExtended == true)
            {
                // The header row is an ordinary record whose fields hold the localized column
                // titles. This lets the CSV writer below emit the titles through the same code and
                // column order as the data rows.
                extendedLogInfo info = new extendedLogInfo();

                info.jobnum = Properties.Resources.JobNumberString;

                info.userName = Properties.Resources.UserString;
                info.jobType = Properties.Resources.FunctionUsuageString;
                info.scanFileName = Properties.Resources.FileString;
                info.emailFrom = Properties.Resources.FromEmailString;
                info.emailTo = Properties.Resources.ToEmailString;
                info.scanPath = Properties.Resources.ScanToFolderString;
                info.fileType = Properties.Resources.FileTypeString;
                info.systemMACaddress = Properties.Resources.SystemMacAddress;
                info.preset = Properties.Resources.PresetString;
                info.scanDpi = Properties.Resources.DpiString;
                info.colourMode = Properties.Resources.ColourModeString;
                info.docDimensions = Properties.Resources.PaperSizeString;
                info.printScale = Properties.Resources.ScaleString;
                info.printerName = Properties.Resources.PrinterNameString;
                info.printerMacAddress = Properties.Resources.PrinterMacAddressString;
                info.noOfCopies = Properties.Resources.CopiesString;
                info.copyNumber = Properties.Resources.CopyNumberString;
                info.accountingAccountIDStr = Properties.Resources.AccountIDString;
                info.accountingDepartmentStr = Properties.Resources.DepartmentString;
                info.accountingProjectNumberStr = Properties.Resources.ProjectNumberString;
                info.accountingOrderNumberStr = Properties.Resources.OrderNumberString;
                info.accountingCustomerIDStr = Properties.Resources.CustomerIDString;
                info.accountingJobNumberIDStr = Properties.Resources.JobNumberString;
                info.accountingCommentStr = Properties.Resources.CommentString;

                info.job_record_number = Properties.Resources.PrinterJobRecordNumberString;
                info.job_name = Properties.Resources.PrinterJobNameString;
                info.job_owner = Properties.Resources.PrinterJobOwnerString;
                info.job_description = Properties.Resources.PrinterJobDescriptionString;
                info.job_time_at_processing = Properties.Resources.PrinterJobTimeAtProcessingString;
                info.job_time_at_completed = Properties.Resources.PrinterJobTimeAtCompletionString;
                info.job_complete_state = Properties.Resources.PrinterJobCompleteStateString;
                info.job_media_type_name = Properties.Resources.PrinterJobMediaTypeNameString;
                info.job_data_size_name = Properties.Resources.PrinterJobDatatSizeNameString;
                info.job_data_size_width = Properties.Resources.PrinterJobDataWidthString;
                info.job_data_size_height = Properties.Resources.PrinterJobDataHeightString;
                info.job_impressions_completed = Properties.Resources.PrinterJobImpressionsCompletedString;
                info.job_used_area = Properties.Resources.PrinterJobMediaUsedAreaString;
                info.job_used_size_width = Properties.Resources.PrinterJobMediaUsedWidthString;
                info.job_used_size_height = Properties.Resources.PrinterJobMediaUsedHeightString;
                info.job_printquality = Properties.Resources.PrinterJobPrintQualityString;
                info.job_printpurpose = Properties.Resources.PrinterJobPrintPurposeString;
                info.job_inputbin_logical_name = Properties.Resources.PrinterJobjInputbinLogicalNameString;
                // Each ink column title joins one shared localized label with a colour suffix, so
                // the suffix text is all that tells the sixteen ink columns apart.
                info.job_used_ink_MBK = Properties.Resources.InkUsedString + " MBK";
                info.job_used_ink_PBK = Properties.Resources.InkUsedString + " PKB";
                info.job_used_ink_BK = Properties.Resources.InkUsedString + " BK";
                info.job_used_ink_C = Properties.Resources.InkUsedString + "  C";
                info.job_used_ink_M = Properties.Resources.InkUsedString + " M";
                info.job_used_ink_Y = Properties.Resources.InkUsedString + " Y";
                info.job_used_ink_PC = Properties.Resources.InkUsedString + " PC";
                info.job_used_ink_PM = Properties.Resources.InkUsedString + " PM";
                info.job_used_ink_R = Properties.Resources.InkUsedString + " R";
                info.job_used_ink_B = Properties.Resources.InkUsedString + " B";
                info.job_used_ink_GY = Properties.Resources.InkUsedString + " GY";
                info.job_used_ink_PGY = Properties.Resources.InkUsedString + " PGY";
                info.job_used_ink_G = Properties.Resources.InkUsedString + "  G";
                info.job_used_ink_V = Properties.Resources.InkUsedString + " V";
                info.job_used_ink_O = Properties.Resources.InkUsedString + " O";
                info.job_used_ink_FP = Properties.Resources.InkUsedString + " FP";

                exportAsList.Add(info);
            }

            // Reads each month from the start month through the end month. Being a do-while, it
            // reads the start month once even when end is earlier than start. For a start in
            // November and an end in February of the next year, it reads November, December,
            // January and February: four files.
            do
            {
                // Passing true makes the reader rebuild the month's .xml from its .exlog first; a
                // month with no .exlog returns false and is skipped.
                if (ExtendedAllLogGetInfo(currentDate.Year, currentDate.Month, ref list, true))
                {
                    if (all == false)
                    {
                        // The time test is inclusive at both ends and compares full timestamps, so
                        // an end at 00:00 admits only entries at exactly midnight of that day. The
                        // user match is an exact, case-sensitive string comparison.
                        exportAsList.AddRange(list.exInfoList.FindAll(x => ((x.time >= start) && (x.time <= end) && (x.userName == UserName))));
                    }
                    else
                    {
                        // With all true, the same time window applies but entries from every user
                        // are kept.
                        exportAsList.AddRange(list.exInfoList.FindAll(x => ((x.time >= start) && (x.time <= end))));
                    }
                }

                // Advances by one calendar month. The loop test compares years first, then months,
                // so it stops once currentDate passes end's month.
                currentDate = currentDate.AddMonths(1);
            }
            while ((currentDate.Year < (end.Year)) || ((currentDate.Year == (end.Year)) && (currentDate.Month <= (end.Month))));

            // Minimum row count needed to export anything: the header plus at least one entry.
            int imin = 0;

            if (exportExtended == true)
            {
                imin = 2;
            }

            // A count of 1 means only the header was collected, so the no-data message below is
            // shown instead.
            if (exportAsList.Count >= (imin)) //to account for title column
            {
                // Holds the outcome of whichever dialog ran, and null or false means no file is
                // written. The admin-email path sets it to true without asking.
                bool? firstResult = null;

                App appThis = (App)Application.Current;

                string fileName = "";
                bool deleteaftersend = false;

                if (sendToAdminEmail == true)
                {
                    // Fixed path in the logs folder. A log.csv left there is overwritten, because
                    // the writer below opens with append set to false.
                    fileName = Path.Combine(Path.Combine(appThis.GetSettingsFolder(), "logs"), "log.csv");
                    deleteaftersend = true;
                    firstResult = true;
                }
                else
                {
                    // Uses a standard Windows save dialog when local browsing is allowed;
                    // otherwise the export can only go to a USB stick the app finds.
                    if (appThis.appSettings.allowLocalFolderBrowsing == true)
                    {
                        Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
                        // The default extension and the filter keep the dialog to .csv files.
                        dialog.DefaultExt = "*.csv;";
                        dialog.Filter = Properties.Resources.ExportString + " (*.csv)|*.csv";
                        firstResult = dialog.ShowDialog();

                        // ShowDialog returns a nullable bool, and only an explicit true counts as
                        // confirmation, so the file name is read only then.
                        if ((firstResult != null) && (firstResult == true))
                        {
                            fileName = dialog.FileName;
                        }
                    }
                    else
                    {
                        string usbDrivePath = "";

                        // On failure the method returns false at once, before any file is written
                        // or mail sent; this is the method's only false return.
                        if (appThis.CheckForUSBDriveForExportOfData(out usbDrivePath) == false) // Don't have the same USB Drive as pervious save
                        {
                            if (showError == true)
                            {
                                // Only the prompt depends on showError; the false return happens
                                // either way.
                                Controls.BaseMessageDialog.ShowDialog(Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                            }

                            return false;
                        }

                        // The app's own USB save dialog, rooted at the drive path just found and
                        // limited to .csv.
                        UsbFileSave dialog = new UsbFileSave(usbDrivePath, ".csv", null);
                        firstResult = dialog.ShowDialog();

                        if ((firstResult != null) && ((bool)firstResult == true))
                        {
                            fileName = dialog.GetSelectedFilePath();
                        }
                    }
                }

                // In the email path this is always true. In the dialog paths a cancel skips
                // writing, and with sendToAdminEmail false nothing else follows, so the method
                // still returns true.
                if ((firstResult != null) && (firstResult == true))
                {
                    try
                    {
                        // Encoding.Unicode writes UTF-16 little-endian with a byte-order mark, the
                        // same encoding the log files use; append false replaces any existing
                        // file.
                        StreamWriter w = new StreamWriter(fileName, false, Encoding.Unicode);

                        // Every row writes the same fields in the same order. A null field still
                        // gets its separating comma, leaving an empty column, so column positions
                        // stay fixed.
                        for (int i = 0; i < exportAsList.Count; i++)
                        {
                            w.Write(exportAsList[i].jobnum + ",");
                            // Row 0 is the header and its time is unset, so the localized Date and
                            // Time titles fill those two columns instead.
                            if ((exportExtended == true) && (i == 0))
                            {
                                w.Write(Properties.Resources.DateString + ",");
                                w.Write(Properties.Resources.TimeString + ",");
                            }
                            else
                            {
                                // The date is written as yyyy-MM-dd and the time with TimeSpan's
                                // default format, such as 14:05:09. Log times are stored to whole
                                // seconds, so entries read back from the logs show no fraction.
                                string day = exportAsList[i].time.Date.ToString("yyyy-MM-dd");
                                string time = exportAsList[i].time.TimeOfDay.ToString();

                                w.Write(day + ",");
                                w.Write(time + ",");
                            }

                            if (exportAsList[i].userName != null)
                            {
                                w.Write(exportAsList[i].userName);
                            }
                            w.Write(",");
                            if (exportAsList[i].jobType != null)
                            {
                                w.Write(exportAsList[i].jobType);
                            }
                            w.Write(",");
                            if (exportAsList[i].emailFrom != null)
                            {
                                w.Write(exportAsList[i].emailFrom);
                            }
                            w.Write(",");
                            if (exportAsList[i].emailTo != null)
                            {
                                w.Write(exportAsList[i].emailTo);
                            }
                            w.Write(",");
                            if (exportAsList[i].scanFileName != null)
                            {
                                // The file name, folder, job name and comment are quoted. Other
                                // fields are written as they are, so a comma inside them moves the
                                // later columns along.
                                w.Write("\"" + exportAsList[i].scanFileName + "\"");
                            }
                            w.Write(",");
                            if (exportAsList[i].scanPath != null)
                            {
                                w.Write("\"" + exportAsList[i].scanPath + "\"");
                            }
                            w.Write(",");
                            if (exportAsList[i].fileType != null)
                            {
                                w.Write(exportAsList[i].fileType);
                            }
                            w.Write(",");
                            if (exportAsList[i].systemMACaddress != null)
                            {
                                w.Write(exportAsList[i].systemMACaddress);
                            }
                            w.Write(",");
                            if (exportAsList[i].preset != null)
                            {
                                w.Write(exportAsList[i].preset);
                            }
                            w.Write(",");
                            if (exportAsList[i].scanDpi != null)
                            {
                                w.Write(exportAsList[i].scanDpi);
                            }
                            w.Write(",");
                            if (exportAsList[i].colourMode != null)
                            {
                                w.Write(exportAsList[i].colourMode);
                            }
                            w.Write(",");
                            if (exportAsList[i].docDimensions != null)
                            {
                                w.Write(exportAsList[i].docDimensions);
                            }
                            w.Write(",");
                            if (exportAsList[i].noOfCopies != null)
                            {
                                w.Write(exportAsList[i].noOfCopies);
                            }
                            w.Write(",");
                            if (exportAsList[i].printerName != null)
                            {
                                w.Write(exportAsList[i].printerName);
                            }
                            w.Write(",");
                            if (exportAsList[i].printerMacAddress != null)
                            {
                                w.Write(exportAsList[i].printerMacAddress);
                            }
                            w.Write(",");
                            if (exportAsList[i].copyNumber != null)
                            {
                                w.Write(exportAsList[i].copyNumber);
                            }
                            w.Write(",");
                            if (exportAsList[i].printScale != null)
                            {
                                w.Write(exportAsList[i].printScale);
                            }
                            w.Write(",");

                            /*** accounting info ***/
                            if (exportAsList[i].accountingAccountIDStr != null)
                            {
                                // The accounting columns hold values only for entries logged while
                                // accounting and the matching flag were both on; other rows leave
                                // all seven empty.
                                w.Write(exportAsList[i].accountingAccountIDStr);
                            }
                            w.Write(",");
                            if (exportAsList[i].accountingDepartmentStr != null)
                            {
                                w.Write(exportAsList[i].accountingDepartmentStr);
                            }
                            w.Write(",");
                            if (exportAsList[i].accountingProjectNumberStr != null)
                            {
                                w.Write(exportAsList[i].accountingProjectNumberStr);
                            }
                            w.Write(",");
                            if (exportAsList[i].accountingOrderNumberStr != null)
                            {
                                w.Write(exportAsList[i].accountingOrderNumberStr);
                            }
                            w.Write(",");
                            if (exportAsList[i].accountingCustomerIDStr != null)
                            {
                                w.Write(exportAsList[i].accountingCustomerIDStr);
                            }
                            w.Write(",");
                            if (exportAsList[i].accountingJobNumberIDStr != null)
                            {
                                w.Write(exportAsList[i].accountingJobNumberIDStr);
                            }
                            w.Write(",");
                            if (exportAsList[i].accountingCommentStr != null)
                            {
                                w.Write("\"" + exportAsList[i].accountingCommentStr + "\"");
                            }

                            /***  record number ***/
                            w.Write(",");
                            // Within this class the printer job fields are set only on the header
                            // row. Entries logged by AddInfo, AddEmail and AddPrintOut therefore
                            // leave these columns empty.
                            if (exportAsList[i].job_record_number != null)
                            {
                                w.Write(exportAsList[i].job_record_number);
                            }
                            /***  job name ***/
                            w.Write(",");
                            if (exportAsList[i].job_name != null)
                            {
                                w.Write("\"" + exportAsList[i].job_name + "\"");
                            }

                            /***  job owner ***/
                            w.Write(",");
                            if (exportAsList[i].job_owner != null)
                            {
                                w.Write(exportAsList[i].job_owner);
                            }

                            /***  job description ***/
                            w.Write(",");
                            if (exportAsList[i].job_description != null)
                            {
                                w.Write(exportAsList[i].job_description);
                            }

                            /***  job_time_at_processing ***/
                            w.Write(",");
                            if (exportAsList[i].job_time_at_processing != null)
                            {
                                w.Write(exportAsList[i].job_time_at_processing);
                            }

                            /***  job_time_at_completed ***/
                            w.Write(",");
                            if (exportAsList[i].job_time_at_completed != null)
                            {
                                w.Write(exportAsList[i].job_time_at_completed);
                            }

                            /***  job_complete_state ***/
                            w.Write(",");
                            if (exportAsList[i].job_complete_state != null)
                            {
                                w.Write(exportAsList[i].job_complete_state);
                            }

                            /***  job_media_type_name ***/
                            w.Write(",");
                            if (exportAsList[i].job_media_type_name != null)
                            {
                                w.Write(exportAsList[i].job_media_type_name);
                            }

                            /***  job_data_size_name ***/
                            w.Write(",");
                            if (exportAsList[i].job_data_size_name != null)
                            {
                                w.Write(exportAsList[i].job_data_size_name);
                            }

                            /***  job_data_size_width ***/
                            w.Write(",");
                            if (exportAsList[i].job_data_size_width != null)
                            {
                                w.Write(exportAsList[i].job_data_size_width);
                            }

                            /***  job_data_size_height ***/
                            w.Write(",");
                            if (exportAsList[i].job_data_size_height != null)
                            {
                                w.Write(exportAsList[i].job_data_size_height);
                            }

                            /***  job_impressions_completed ***/
                            w.Write(",");
                            if (exportAsList[i].job_impressions_completed != null)
                            {
                                w.Write(exportAsList[i].job_impressions_completed);
                            }

                            /***  job_used_area ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_area != null)
                            {
                                w.Write(exportAsList[i].job_used_area);
                            }

                            /***  job_used_size_width ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_size_width != null)
                            {
                                w.Write(exportAsList[i].job_used_size_width);
                            }

                            /***  job_used_size_height ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_size_height != null)
                            {
                                w.Write(exportAsList[i].job_used_size_height);
                            }

                            /***  job_printquality ***/
                            w.Write(",");
                            if (exportAsList[i].job_printquality != null)
                            {
                                w.Write(exportAsList[i].job_printquality);
                            }

                            /***  job_printpurpose ***/
                            w.Write(",");
                            if (exportAsList[i].job_printpurpose != null)
                            {
                                w.Write(exportAsList[i].job_printpurpose);
                            }

                            /***  job_inputbin_logical_name ***/
                            w.Write(",");
                            if (exportAsList[i].job_inputbin_logical_name != null)
                            {
                                w.Write(exportAsList[i].job_inputbin_logical_name);
                            }

                            /***  job_used_ink_MBK ***/
                            w.Write(",");
                            // The sixteen ink columns follow the order of their header titles;
                            // each is empty when the entry has no value for that ink.
                            if (exportAsList[i].job_used_ink_MBK != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_MBK);
                            }

                            /***  job_used_ink_PBK ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_PBK != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_PBK);
                            }

                            /***  job_used_ink_BK ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_BK != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_BK);
                            }

                            /***  job_used_ink_C ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_C != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_C);
                            }

                            /***  job_used_ink_M ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_M != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_M);
                            }

                            /***  job_used_ink_Y ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_Y != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_Y);
                            }

                            /***  job_used_ink_PC ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_PC != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_PC);
                            }

                            /***  job_used_ink_PM ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_PM != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_PM);
                            }

                            /***  job_used_ink_R ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_R != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_R);
                            }

                            /***  job_used_ink_B ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_B != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_B);
                            }

                            /***  job_used_ink_GY ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_GY != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_GY);
                            }

                            /***  job_used_ink_PGY ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_PGY != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_PGY);
                            }

                            /***  job_used_ink_G ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_G != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_G);
                            }

                            /***  job_used_ink_V ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_V != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_V);
                            }

                            /***  job_used_ink_O ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_O != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_O);
                            }

                            /***  job_used_ink_FP ***/
                            w.Write(",");
                            if (exportAsList[i].job_used_ink_FP != null)
                            {
                                w.Write(exportAsList[i].job_used_ink_FP);
                            }

                            // This comma and the one in WriteLine below end every row, header
                            // included, with two empty final columns.
                            w.Write(",");

                            w.WriteLine(",");
                        }

                        // Flush and Close release the file before the email step below attaches it
                        // and deletes it.
                        w.Flush();
                        w.Close();
                    }
                    catch (Exception exc)
                    {
                        // A write error is reported only when showError is set. The email step
                        // still runs afterwards and the method returns true.
                        if (showError == true)
                        {
                            Controls.BaseMessageDialog.ShowDialog(exc.Message, false, true);
                        }
                    }
                }

                // Runs whenever sendToAdminEmail is true, after the write attempt, whether or not
                // that attempt succeeded.
                if (sendToAdminEmail == true)
                {
                    EmailSetup es = new EmailSetup();
                    List<String> attachments = new List<String>();

                    attachments.Add(fileName);

                    es.Attachments = new List<string>();
                    es.Attachments.Add(fileName);
                    es.FromAddress = appThis.appSettings.InfoFromEmailAddress;
                    // The password is stored encrypted in settings and decrypted here only to fill
                    // this send.
                    es.Password = SecString.Decrypt(appThis.appSettings.InfoEmailPasswordSec);
                    es.Host = appThis.appSettings.InfoEmailServer;
                    es.SSL = appThis.appSettings.useSSLInfoEmail;
                    // Convert.ToInt32 throws on a non-numeric port string, and this line is
                    // outside any try, so that exception leaves this method.
                    es.Port = Convert.ToInt32(appThis.appSettings.InfoEmailServerPort);
                    es.To = new List<string>();
                    // The mail goes to the configured info address, which is also the sender.
                    es.To.Add(appThis.appSettings.InfoFromEmailAddress);
                    es.Domain = appThis.appSettings.InfoEmailDomain;
                    es.User = appThis.appSettings.InfoEmailUser;
                    // start.Date.ToString() uses the current culture and, in the default format,
                    // still includes a midnight time part.
                    es.Subject = "SmartWorks MFP6 Log " + start.Date.ToString();
                    es.Body = "SmartWorks MFP6\n" + Properties.Resources.PCNameString
                        + " " + Environment.MachineName + "\n"
                        + Properties.Resources.JobLogsString + "\n"
                        + Properties.Resources.StartDateString + " "
                        + start.ToString() + "\n"
                        + Properties.Resources.EndDateString + " "
                        + end.ToString();

                    // Send returns before the delete below removes log.csv; any error from that
                    // delete is ignored.
                    EmailSMPT.Send(es, false, showError);

                    try
                    {
                      if (deleteaftersend == true)
                        File.Delete(fileName);
                    }
                    catch { }
                }
            }
            else
            {
                // Reached when only the header row was collected, meaning no entry fell in the
                // range.
                if (showError == true)
                {
                    Controls.BaseMessageDialog.ShowDialog(Properties.Resources.NoDataToExport, false, true);
                }
            }

            return true;
        }
        /// <summary>
        /// Builds the path of a month's raw log: settings folder, logs subfolder, named
        /// "&lt;year&gt; &lt;month&gt;.exlog" with no zero padding, so month 3 gives "... 3.exlog".
        /// Only t's year and month matter. The logs folder is created if needed, so callers can
        /// open the path for writing straight away.
        /// </summary>
        public string GetExtendedDatafileName(DateTime t)
        {
            App appThis = (App)Application.Current;

            String logName = t.Year.ToString() + " " + t.Month.ToString() + ".exlog";

            string logFolder = Path.Combine(appThis.GetSettingsFolder(), "logs");

            Directory.CreateDirectory(logFolder);

            return Path.Combine(logFolder, logName);
        }

        /// <summary>
        /// Uses the same naming as GetExtendedDatafileName but with .xml, for the wrapped copy that
        /// XmlSerializer reads; the two files sit side by side in the logs folder.
        /// </summary>
        string GetExtendedXMLfileName(DateTime t)
        {
            App appThis = (App)Application.Current;

            String logName = t.Year.ToString() + " " + t.Month.ToString() + ".xml";

            string logFolder = Path.Combine(appThis.GetSettingsFolder(), "logs");

            Directory.CreateDirectory(logFolder);

            return Path.Combine(logFolder, logName);
        }

        /// <summary>
        /// Turns a month's .exlog, a run of extendedLogInfo elements with no root, into a complete
        /// document in the month's .xml. That document is an XML declaration, an extendedInfoList
        /// root with the xsd and xsi namespace declarations, an exInfoList wrapper, and then every
        /// .exlog line copied verbatim. Any existing .xml is deleted before writing. Returns false,
        /// after a message box, when the month has no .exlog or when reading or writing fails.
        /// </summary>
        public bool ExtendedLogCreateXMLForStoteredInfo(DateTime t)
        {
            String logDataFile = GetExtendedDatafileName(t);

            // Nothing was logged that month, so there is nothing to build and the caller skips the
            // month.
            if (File.Exists(logDataFile) == false) return false;

            StreamReader r = null;
            StreamWriter w = null;

            try
            {
                // Read as UTF-16, matching how ExtendendLogAddEntry writes the file.
                r = new StreamReader(logDataFile, Encoding.Unicode);
            }
            catch (Exception exc)
            {
                Controls.BaseMessageDialog.ShowDialog(exc.Message, false, true);
                return false;
            }

            String logXMLFile = GetExtendedXMLfileName(t);

            if (File.Exists(logXMLFile) == true)
            {
                File.Delete(logXMLFile);
            }

            try
            {
                w = new StreamWriter(logXMLFile, false, Encoding.Unicode);

                w.WriteLine("<?xml version=\"1.0\"?>");
                // These root and wrapper element names are what the deserializer in
                // ExtendedAllLogGetInfo must find for extendedInfoList and its exInfoList;
                // renaming either one breaks reading.
                w.WriteLine("<extendedInfoList xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
                w.WriteLine("  <exInfoList>");

                String line = null;

                // Copies line by line until ReadLine returns null at the end of the file, so an
                // empty .exlog yields a document with an empty list.
                do
                {
                    line = r.ReadLine();

                    if (line != null)
                    {
                        w.WriteLine(line);
                    }

                } while (line != null);
            }
            catch (Exception exc)
            {
                Controls.BaseMessageDialog.ShowDialog(exc.Message, false, true);
                return false;
            }

            // The closing tags are written only after the copy loop finished without error, which
            // completes the document.
            if (w != null)
            {
                w.WriteLine("  </exInfoList>");
                w.WriteLine("</extendedInfoList>");

                w.Flush();
                w.Close();

            }

            r.Close();

            return true;
        }

        /// <summary>
        /// Loads one month's entries into ex through XmlSerializer. With creatxml true, the .xml is
        /// rebuilt from the .exlog first, and a missing .exlog returns false with ex untouched.
        /// With creatxml false, an existing .xml is read as it is. A deserialization error shows a
        /// message and still returns true, leaving ex as it was before the call.
        /// </summary>
        public bool ExtendedAllLogGetInfo(int year, int month, ref extendedInfoList ex, bool creatxml)
        {
            // Only the year and month select the file, so day 1 is used.
            DateTime xmlTime = new DateTime(year, month, 1);

            if (creatxml == true)
            {
                if (ExtendedLogCreateXMLForStoteredInfo(xmlTime) == false)
                {
                    return false;
                }
            }

            XmlSerializer serializer = new XmlSerializer(typeof(extendedInfoList));

            String logXMLFile = GetExtendedXMLfileName(xmlTime);

            try
            {
                // Read as UTF-16 to match the writer in ExtendedLogCreateXMLForStoteredInfo; the
                // using block closes the file even if deserialization throws.
                using (StreamReader sr = new StreamReader(logXMLFile, Encoding.Unicode))
                {
                    ex = (extendedInfoList)serializer.Deserialize(sr);
                }
            }
            catch (Exception exc)
            {
                Controls.BaseMessageDialog.ShowDialog(exc.Message, false, true);
            }

            return true;
        }

        /// <summary>
        /// Appends one entry as an extendedLogInfo XML fragment to the .exlog for fileTime's month,
        /// or for the current month when fileTime is null. The job number written is the static
        /// jobNumber, not info.jobnum. Only non-null, non-empty string fields become elements, in a
        /// fixed order, and touched is always written. Errors show a message box and are not
        /// rethrown.
        /// </summary>
        public void ExtendendLogAddEntry(extendedLogInfo info, DateTime? fileTime = null)
        {
            DateTime dt = DateTime.Now;

            if(fileTime != null)
            {
                dt = (DateTime)fileTime;
            }
            
            String logDataFile = GetExtendedDatafileName(dt);
            StreamWriter w = null;

            try
            {
                // Append mode adds to the month's file and creates it if missing. The file has no
                // root element of its own; ExtendedLogCreateXMLForStoteredInfo supplies one when
                // reading.
                w = new StreamWriter(logDataFile, true, Encoding.Unicode);

                // Indentation only: the entry tag gets three spaces, its fields five, and the
                // closing tag four. XML parsing ignores this whitespace between elements.
                String tab = "   ";

                w.WriteLine(tab + "<extendedLogInfo>");

                tab += "  ";

                // Written in the xsd:dateTime form that XmlSerializer reads back into a DateTime,
                // such as ...T14:05:09. The invariant culture keeps local calendars and digits out
                // of it. No offset is written and fractional seconds are dropped.
                String time = info.time.ToString("yyyy-MM-ddTHH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

                w.WriteLine(tab + "<time>" + time + "</time>");
                // Uses the static field, so SaveExList sets jobNumber for each entry to keep that
                // entry's own number on rewrite.
                w.WriteLine(tab + "<jobnum>" + jobNumber.ToString() + "</jobnum>");

                // Null or empty fields are skipped entirely, so no element appears for them in the
                // file.
                if ((info.userName != "") && (info.userName != null))
                {
                    // Free text goes through ExtendedLogCheckString so that &, <, > and ' are
                    // written as entities inside the element.
                    w.WriteLine(tab + "<userName>" + ExtendedLogCheckString(info.userName) + "</userName>");
                }

                if ((info.jobType != "") && (info.jobType != null))
                {
                    w.WriteLine(tab + "<jobType>" + info.jobType + "</jobType>");
                }

                if ((info.scanFileName != "") && (info.scanFileName != null))
                {
                    w.WriteLine(tab + "<scanFileName>" + ExtendedLogCheckString(info.scanFileName) + "</scanFileName>");
                }

                if ((info.emailFrom != "") && (info.emailFrom != null))
                {
                    w.WriteLine(tab + "<emailFrom>" + ExtendedLogCheckString(info.emailFrom) + "</emailFrom>");
                }

                if ((info.emailTo != "") && (info.emailTo != null))
                {
                    w.WriteLine(tab + "<emailTo>" + ExtendedLogCheckString(info.emailTo) + "</emailTo>");
                }

                if ((info.scanPath != "") && (info.scanPath != null))
                {
                    w.WriteLine(tab + "<scanPath>" + ExtendedLogCheckString(info.scanPath) + "</scanPath>");
                }

                if ((info.fileType != "") && (info.fileType != null))
                {
                    w.WriteLine(tab + "<fileType>" + info.fileType + "</fileType>");
                }

                if ((info.systemMACaddress != "") && (info.systemMACaddress != null))
                {
                    w.WriteLine(tab + "<systemMACaddress>" + info.systemMACaddress + "</systemMACaddress>");
                }

                if ((info.preset != "") && (info.preset != null))
                {
                    w.WriteLine(tab + "<preset>" + ExtendedLogCheckString(info.preset) + "</preset>");
                }

                if ((info.scanDpi != "") && (info.scanDpi != null))
                {
                    w.WriteLine(tab + "<scanDpi>" + info.scanDpi + "</scanDpi>");
                }

                if ((info.colourMode != "") && (info.colourMode != null))
                {
                    w.WriteLine(tab + "<colourMode>" + ExtendedLogCheckString(info.colourMode) + "</colourMode>");
                }

                if ((info.docDimensions != "") && (info.docDimensions != null))
                {
                    w.WriteLine(tab + "<docDimensions>" + ExtendedLogCheckString(info.docDimensions) + "</docDimensions>");
                }
                
                if ((info.printerName != "") && (info.printerName != null))
                {
                    w.WriteLine(tab + "<printerName>" + ExtendedLogCheckString(info.printerName) + "</printerName>");
                }

                if ((info.printerMacAddress != "") && (info.printerMacAddress != null))
                {
                    w.WriteLine(tab + "<printerMacAddress>" + ExtendedLogCheckString(info.printerMacAddress) + "</printerMacAddress>");
                }

                if ((info.printScale != "") && (info.printScale != null))
                {
                    w.WriteLine(tab + "<printScale>" + ExtendedLogCheckString(info.printScale) + "</printScale>");
                }

                if ((info.noOfCopies != "") && (info.noOfCopies != null))
                {
                    w.WriteLine(tab + "<noOfCopies>" + ExtendedLogCheckString(info.noOfCopies) + "</noOfCopies>");
                }


                if ((info.copyNumber != "") && (info.copyNumber != null))
                {
                    w.WriteLine(tab + "<copyNumber>" + ExtendedLogCheckString(info.copyNumber) + "</copyNumber>");
                }


                /*** accounting  ***/
                if ((info.accountingAccountIDStr != "") && (info.accountingAccountIDStr != null))
                {
                    w.WriteLine(tab + "<accountingAccountIDStr>" + ExtendedLogCheckString(info.accountingAccountIDStr) + "</accountingAccountIDStr>");
                }

                if ((info.accountingDepartmentStr != "") && (info.accountingDepartmentStr != null))
                {
                    w.WriteLine(tab + "<accountingDepartmentStr>" + ExtendedLogCheckString(info.accountingDepartmentStr) + "</accountingDepartmentStr>");
                }

                if ((info.accountingProjectNumberStr != "") && (info.accountingProjectNumberStr != null))
                {
                    w.WriteLine(tab + "<accountingProjectNumberStr>" + ExtendedLogCheckString(info.accountingProjectNumberStr) + "</accountingProjectNumberStr>");
                }

                if ((info.accountingOrderNumberStr != "") && (info.accountingOrderNumberStr != null))
                {
                    w.WriteLine(tab + "<accountingOrderNumberStr>" + ExtendedLogCheckString(info.accountingOrderNumberStr) + "</accountingOrderNumberStr>");
                }

                if ((info.accountingCustomerIDStr != "") && (info.accountingCustomerIDStr != null))
                {
                    w.WriteLine(tab + "<accountingCustomerIDStr>" + ExtendedLogCheckString(info.accountingCustomerIDStr) + "</accountingCustomerIDStr>");
                }

                if ((info.accountingJobNumberIDStr != "") && (info.accountingJobNumberIDStr != null))
                {
                    w.WriteLine(tab + "<accountingJobNumberIDStr>" + ExtendedLogCheckString(info.accountingJobNumberIDStr) + "</accountingJobNumberIDStr>");
                }

                if ((info.accountingCommentStr != "") && (info.accountingCommentStr != null))
                {
                    w.WriteLine(tab + "<accountingCommentStr>" + ExtendedLogCheckString(info.accountingCommentStr) + "</accountingCommentStr>");
                }


                /*** printer info ***/
                /***  record number ***/
                if ((info.job_record_number != "") && (info.job_record_number != null))
                {
                    w.WriteLine(tab + "<job_record_number>" + ExtendedLogCheckString(info.job_record_number) + "</job_record_number>");
                }

                /***  job name ***/
                if ((info.job_name != "") && (info.job_name != null))
                {
                    w.WriteLine(tab + "<job_name>" + ExtendedLogCheckString(info.job_name) + "</job_name>");
                }

                /***  job owner ***/
                if ((info.job_owner != "") && (info.job_owner != null))
                {
                    w.WriteLine(tab + "<job_owner>" + ExtendedLogCheckString(info.job_owner) + "</job_owner>");
                }

                /***  job description ***/
                if ((info.job_description != "") && (info.job_description != null))
                {
                    w.WriteLine(tab + "<job_description>" + ExtendedLogCheckString(info.job_description) + "</job_description>");
                }

                /***  job_time_at_processing ***/
                if ((info.job_time_at_processing != "") && (info.job_time_at_processing != null))
                {
                    w.WriteLine(tab + "<job_time_at_processing>" + ExtendedLogCheckString(info.job_time_at_processing) + "</job_time_at_processing>");
                }

                /***  job_time_at_completed ***/
                if ((info.job_time_at_completed != "") && (info.job_time_at_completed != null))
                {
                    w.WriteLine(tab + "<job_time_at_completed>" + ExtendedLogCheckString(info.job_time_at_completed) + "</job_time_at_completed>");
                }

                /***  job_complete_state ***/
                if ((info.job_complete_state != "") && (info.job_complete_state != null))
                {
                    w.WriteLine(tab + "<job_complete_state>" + ExtendedLogCheckString(info.job_complete_state) + "</job_complete_state>");
                }

                /***  job_media_type_name ***/
                if ((info.job_media_type_name != "") && (info.job_media_type_name != null))
                {
                    w.WriteLine(tab + "<job_media_type_name>" + ExtendedLogCheckString(info.job_media_type_name) + "</job_media_type_name>");
                }

                /***  job_data_size_name ***/
                if ((info.job_data_size_name != "") && (info.job_data_size_name != null))
                {
                    w.WriteLine(tab + "<job_data_size_name>" + ExtendedLogCheckString(info.job_data_size_name) + "</job_data_size_name>");
                }

                /***  job_data_size_width ***/
                if ((info.job_data_size_width != "") && (info.job_data_size_width != null))
                {
                    w.WriteLine(tab + "<job_data_size_width>" + ExtendedLogCheckString(info.job_data_size_width) + "</job_data_size_width>");
                }

                /***  job_data_size_height ***/
                if ((info.job_data_size_height != "") && (info.job_data_size_height != null))
                {
                    w.WriteLine(tab + "<job_data_size_height>" + ExtendedLogCheckString(info.job_data_size_height) + "</job_data_size_height>");
                }

                /***  job_impressions_completed ***/
                if ((info.job_impressions_completed != "") && (info.job_impressions_completed != null))
                {
                    w.WriteLine(tab + "<job_impressions_completed>" + ExtendedLogCheckString(info.job_impressions_completed) + "</job_impressions_completed>");
                }

                /***  job_used_area ***/
                if ((info.job_used_area != "") && (info.job_used_area != null))
                {
                    w.WriteLine(tab + "<job_used_area>" + ExtendedLogCheckString(info.job_used_area) + "</job_used_area>");
                }

                /***  job_used_size_width ***/
                if ((info.job_used_size_width != "") && (info.job_used_size_width != null))
                {
                    w.WriteLine(tab + "<job_used_size_width>" + ExtendedLogCheckString(info.job_used_size_width) + "</job_used_size_width>");
                }

                /***  job_used_size_height ***/
                if ((info.job_used_size_height != "") && (info.job_used_size_height != null))
                {
                    w.WriteLine(tab + "<job_used_size_height>" + ExtendedLogCheckString(info.job_used_size_height) + "</job_used_size_height>");
                }

                /***  job_printquality ***/
                if ((info.job_printquality != "") && (info.job_printquality != null))
                {
                    w.WriteLine(tab + "<job_printquality>" + ExtendedLogCheckString(info.job_printquality) + "</job_printquality>");
                }

                /***  job_printpurpose ***/
                if ((info.job_printpurpose != "") && (info.job_printpurpose != null))
                {
                    w.WriteLine(tab + "<job_printpurpose>" + ExtendedLogCheckString(info.job_printpurpose) + "</job_printpurpose>");
                }

                /***  job_inputbin_logical_name ***/
                if ((info.job_inputbin_logical_name != "") && (info.job_inputbin_logical_name != null))
                {
                    w.WriteLine(tab + "<job_inputbin_logical_name>" + ExtendedLogCheckString(info.job_inputbin_logical_name) + "</job_inputbin_logical_name>");
                }

                /***  job_used_ink_MBK ***/
                if ((info.job_used_ink_MBK != "") && (info.job_used_ink_MBK != null))
                {
                    w.WriteLine(tab + "<job_used_ink_MBK>" + ExtendedLogCheckString(info.job_used_ink_MBK) + "</job_used_ink_MBK>");
                }

                /***  job_used_ink_PBK ***/
                if ((info.job_used_ink_PBK != "") && (info.job_used_ink_PBK != null))
                {
                    w.WriteLine(tab + "<job_used_ink_PBK>" + ExtendedLogCheckString(info.job_used_ink_PBK) + "</job_used_ink_PBK>");
                }

                /***  job_used_ink_BK ***/
                if ((info.job_used_ink_BK != "") && (info.job_used_ink_BK != null))
                {
                    w.WriteLine(tab + "<job_used_ink_BK>" + ExtendedLogCheckString(info.job_used_ink_BK) + "</job_used_ink_BK>");
                }

                /***  job_used_ink_C ***/
                if ((info.job_used_ink_C != "") && (info.job_used_ink_C != null))
                {
                    w.WriteLine(tab + "<job_used_ink_C>" + ExtendedLogCheckString(info.job_used_ink_C) + "</job_used_ink_C>");
                }

                /***  job_used_ink_M ***/
                if ((info.job_used_ink_M != "") && (info.job_used_ink_M != null))
                {
                    w.WriteLine(tab + "<job_used_ink_M>" + ExtendedLogCheckString(info.job_used_ink_M) + "</job_used_ink_M>");
                }

                /***  job_used_ink_Y ***/
                if ((info.job_used_ink_Y != "") && (info.job_used_ink_Y != null))
                {
                    w.WriteLine(tab + "<job_used_ink_Y>" + ExtendedLogCheckString(info.job_used_ink_Y) + "</job_used_ink_Y>");
                }

                /***  job_used_ink_PC ***/
                if ((info.job_used_ink_PC != "") && (info.job_used_ink_PC != null))
                {
                    w.WriteLine(tab + "<job_used_ink_PC>" + ExtendedLogCheckString(info.job_used_ink_PC) + "</job_used_ink_PC>");
                }

                /***  job_used_ink_PM ***/
                if ((info.job_used_ink_PM != "") && (info.job_used_ink_PM != null))
                {
                    w.WriteLine(tab + "<job_used_ink_PM>" + ExtendedLogCheckString(info.job_used_ink_PM) + "</job_used_ink_PM>");
                }

                /***  job_used_ink_R ***/
                if ((info.job_used_ink_R != "") && (info.job_used_ink_R != null))
                {
                    w.WriteLine(tab + "<job_used_ink_R>" + ExtendedLogCheckString(info.job_used_ink_R) + "</job_used_ink_R>");
                }

                /***  job_used_ink_B ***/
                if ((info.job_used_ink_B != "") && (info.job_used_ink_B != null))
                {
                    w.WriteLine(tab + "<job_used_ink_B>" + ExtendedLogCheckString(info.job_used_ink_B) + "</job_used_ink_B>");
                }

                /***  job_used_ink_GY ***/
                if ((info.job_used_ink_GY != "") && (info.job_used_ink_GY != null))
                {
                    w.WriteLine(tab + "<job_used_ink_GY>" + ExtendedLogCheckString(info.job_used_ink_GY) + "</job_used_ink_GY>");
                }

                /***  job_used_ink_PGY ***/
                if ((info.job_used_ink_PGY != "") && (info.job_used_ink_PGY != null))
                {
                    w.WriteLine(tab + "<job_used_ink_PGY>" + ExtendedLogCheckString(info.job_used_ink_PGY) + "</job_used_ink_PGY>");
                }

                /***  job_used_ink_G ***/
                if ((info.job_used_ink_G != "") && (info.job_used_ink_G != null))
                {
                    w.WriteLine(tab + "<job_used_ink_G>" + ExtendedLogCheckString(info.job_used_ink_G) + "</job_used_ink_G>");
                }

                /***  job_used_ink_V ***/
                if ((info.job_used_ink_V != "") && (info.job_used_ink_V != null))
                {
                    w.WriteLine(tab + "<job_used_ink_V>" + ExtendedLogCheckString(info.job_used_ink_V) + "</job_used_ink_V>");
                }

                /***  job_used_ink_O ***/
                if ((info.job_used_ink_O != "") && (info.job_used_ink_O != null))
                {
                    w.WriteLine(tab + "<job_used_ink_O>" + ExtendedLogCheckString(info.job_used_ink_O) + "</job_used_ink_O>");
                }

                /***  job_used_ink_FP ***/
                if ((info.job_used_ink_FP != "") && (info.job_used_ink_FP != null))
                {
                    w.WriteLine(tab + "<job_used_ink_FP>" + ExtendedLogCheckString(info.job_used_ink_FP) + "</job_used_ink_FP>");
                }

                // Always written, as true or false, unlike the string fields, which are omitted
                // when empty.
                if (info.touched == true)
                {
                    w.WriteLine(tab + "<touched>true</touched>");
                }
                else
                {
                    w.WriteLine(tab + "<touched>false</touched>");
                }

                tab = "    ";

                w.WriteLine(tab + "</extendedLogInfo>");

                w.Flush();
                w.Close();
            }
            catch (Exception exc)
            {
                Controls.BaseMessageDialog.ShowDialog(exc.Message, false, true);
            }
        }

        /// <summary>
        /// Logs an e-mail send of the app's current actual file: the from and to addresses plus the
        /// file's name and folder, along with the shared fields from CreateExtendendInfo. No preset
        /// is involved, and the job number is whatever jobNumber last held.
        /// </summary>
        public void AddEmail(String from, String to)
        {
            string filePath = ((App)Application.Current).GetActualFileName();

            var info = CreateExtendendInfo();

            // AddEmail sets no preset, dpi or colour fields, only this localized sent-to-email
            // label as the job type.
            info.jobType = Properties.Resources.SentToEmailString;
            info.emailTo = to;
            info.emailFrom = from;
            info.scanFileName = Path.GetFileName(filePath);
            info.scanPath = Path.GetDirectoryName(filePath);

            ExtendendLogAddEntry(info);
        }

        /// <summary>
        /// Writes one entry per printed copy, numbered 1 to noOfCopies. Each entry gets the current
        /// printer's spooler name, the preset's name and the scale at two decimals in the current
        /// culture. For example, 3 copies at 1.5 give three entries with copyNumber 1, 2 and 3 and
        /// printScale 1.50. A noOfCopies of zero or less writes nothing.
        /// </summary>
        public void AddPrintOut(Preset p, int noOfCopies, double printScale)
        {
            App appThis = (App)Application.Current;

            DateTime dt = DateTime.Now;

            for (int i = 0; i < noOfCopies; i++)
            {
                // A fresh record for each copy, so each copy's entry carries its own timestamp
                // taken at this call.
                var info = CreateExtendendInfo();

                info.printerName = appThis.currentPrinterInfo.spoolerName;
                info.preset = p.PresetName;
                info.copyNumber = (i + 1).ToString();
                info.printScale = String.Format("{0:0.00}", printScale);
                info.jobType = Properties.Resources.SentToPrinterString; ;

                ExtendendLogAddEntry(info);
            }
        }

        /// <summary>
        /// Escapes &amp;, &gt;, &lt; and ' as XML entities for element text. The &amp; goes first,
        /// because replacing it later would turn the &amp;lt; made for &lt; into &amp;amp;lt;. For
        /// example, a&lt;b &amp; c's becomes a&amp;lt;b &amp;amp; c&amp;#39;s, which XmlSerializer
        /// decodes back to the original. A null inStr throws, and every caller in this class checks
        /// for null before calling.
        /// </summary>
        string ExtendedLogCheckString(String inStr)
        {
            return inStr.Replace("&", "&amp;").
                Replace(">", "&gt;").
                Replace("<", "&lt;").
                Replace("'", "&#39;");
        }

        /// <summary>
        /// Logs one job for a preset. It takes the next log number into the shared jobNumber, fills
        /// the shared fields, preset name, job type, paper size and colour mode, then adds
        /// type-specific fields and appends the entry. Scan presets record dpi and the last scan's
        /// file. Copy presets record dpi and the copy count, and copy-and-archive adds the scan
        /// file too. Print and edit record the app's open file, with print also adding the copy
        /// count. Any other preset type writes nothing.
        /// </summary>
        public void AddInfo(Preset ps)
        {
            App appThis = (App)Application.Current;

            // Set before CreateExtendendInfo so that both the record and the written element carry
            // the new number; AddEmail and AddPrintOut entries logged afterwards reuse it.
            jobNumber = appThis.GextNextLogNumber();

            DateTime dt = DateTime.Now;
            int yearDay = dt.DayOfYear;

            var info = CreateExtendendInfo();

            info.preset = ps.PresetName;

            ExtendendLogInfoSetJobType(ps, ref info);

            // dpi is fetched for every preset type but written only for copy and scan presets.
            int dpi = TaltaDor.GetScanDpi(ps);

            // An empty string when the preset's paper size is not in the app's list, and
            // ExtendendLogAddEntry then omits the element.
            info.docDimensions = ExtendedInfoSetPaperSize(ps, ref info);

            // A colour mode not listed here leaves colourMode null, so no element is written for
            // it.
            switch (ps.colourMode)
            {
                case ColourMode.Auto:
                    {
                        info.colourMode = Properties.Resources.AutoString;
                        break;
                    }
                case ColourMode.BlackAndWhite:
                    {
                        info.colourMode = Properties.Resources.MonoString;
                        break;
                    }
                case ColourMode.Colour:
                    {
                        info.colourMode = Properties.Resources.ColourString;
                        break;
                    }
                case ColourMode.Greyscale:
                    {
                        info.colourMode = Properties.Resources.GreyScaleString;
                        break;
                    }
            }

            switch (ps.type)
            {
                case PresetType.COPY_AND_ARCHIVE_PRESET:
                    {
                        info.scanDpi = dpi.ToString();
                        info.noOfCopies = ps.noOfCopies.ToString();

                        // Unlike a plain copy, copy-and-archive also records the last scan's file
                        // type, name and folder.
                        ExtendedLogInfoSetScanToFileInfo(ps, ref info);

                        ExtendendLogAddEntry(info);
                        break;
                    }

                case PresetType.COPY_PRESET:
                    {
                        info.scanDpi = dpi.ToString();
                        info.noOfCopies = ps.noOfCopies.ToString();
                        ExtendendLogAddEntry(info);
                        break;
                    }
                case PresetType.SCAN_PRESET:
                case PresetType.LONG_SCAN_PRESET:
                    {
                        // Scan presets log dpi but no copy count.
                        info.scanDpi = dpi.ToString();

                        ExtendedLogInfoSetScanToFileInfo(ps, ref info);

                        ExtendendLogAddEntry(info);

                        break;
                    }

                case PresetType.PRINT_PRESET:
                    {
                        // GetOpenFilePath is called once for the file name and once for the
                        // folder.
                        info.scanFileName = Path.GetFileName(appThis.GetOpenFilePath());
                        info.scanPath = Path.GetDirectoryName(appThis.GetOpenFilePath());
                        info.noOfCopies = ps.noOfCopies.ToString();
                        ExtendendLogAddEntry(info);
                        break;
                    }

                case PresetType.EDIT_PRESET:
                    {
                        // Edit presets log the open file without a dpi or a copy count.
                        info.scanFileName = Path.GetFileName(appThis.GetOpenFilePath());
                        info.scanPath = Path.GetDirectoryName(appThis.GetOpenFilePath());
                        ExtendendLogAddEntry(info);
                        break;
                    }

                // Unlisted preset types log nothing, although jobNumber has already been advanced
                // above.
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Looks up the preset's paper reference in the app's paper size list and returns the name
        /// of the first match, or an empty string when none matches; info is only passed through
        /// and is not changed.
        /// </summary>
        string ExtendedInfoSetPaperSize(Preset ps, ref extendedLogInfo info)
        {
            String retStr = "";

            PaperSizesList list = ((App)Application.Current).GetPaperSizeList();

            foreach (PaperSizesList.PaperSizes listP in list.paperList)
            {
                if (listP.paperRef == ps.paperSize)
                {
                    retStr = listP.paperName;

                    break;
                }
            }

            return retStr;
        }

        /// <summary>
        /// Rewrites lastLogFile from ex: deletes the file, then appends each entry again through
        /// ExtendendLogAddEntry. Each entry's own time picks its month file and its own jobnum
        /// becomes the job number written. An entry whose time falls in another month goes to that
        /// month's file, not to lastLogFile.
        /// </summary>
        internal void SaveExList(string lastLogFile, extendedInfoList ex)
        {
            // Checked first, so an empty list returns before the existing file is deleted.
            if (ex.exInfoList.Count <= 0) return;

            if (File.Exists(lastLogFile) == true)
            {
                try
                {
                    File.Delete(lastLogFile);
                }
                catch
                {
                    // A failed delete is reported but does not stop the rewrite, so the entries
                    // are then appended to the file that still exists.
                    Controls.BaseMessageDialog.ShowDialog("ERROR LOG", false, true);
                }
            }

            try
            {
                for (int i = 0; i < ex.exInfoList.Count; i++)
                {
                    // Restores the entry's own number into the static field that
                    // ExtendendLogAddEntry writes, with a null or empty jobnum becoming 0. A
                    // non-numeric jobnum makes int.Parse throw. The empty catch below then ends
                    // the loop without a message, so the remaining entries are not written back.
                    if (!String.IsNullOrEmpty(ex.exInfoList[i].jobnum))
                        jobNumber = int.Parse(ex.exInfoList[i].jobnum);
                    else
                        jobNumber = 0;

                    // Passing the entry's time as fileTime sends it to the file for its own month
                    // rather than the current month; after the loop jobNumber keeps the last
                    // entry's value.
                    ExtendendLogAddEntry(ex.exInfoList[i], ex.exInfoList[i].time);

                }
            }
            catch
            {

            }
        }
    }
}
