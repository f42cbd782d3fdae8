/*
 * Plain data holders for job log records. extendedInfoList wraps a list of extendedLogInfo
 * entries. Each entry has fields for scan, print and email jobs, the device's job counters,
 * per-colour ink use and accounting codes. Apart from time and touched, all values are kept as
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace SmartWorks_MFP6
{
    public class extendedInfoList
    {
        /// <summary>
        /// Starts as an empty, non-null list, so entries can be added without a null check.
        /// </summary>
        public List<extendedLogInfo> exInfoList = new List<extendedLogInfo>();
    }

    public class extendedLogInfo
    {
        public string jobnum;
        /// <summary>
        /// time is the only DateTime field, so it needs no parsing when records are sorted or
        /// filtered by time.
        /// </summary>
        public DateTime time;
        public string userName;

        public string jobType;

        public string scanFileName;
        public string emailFrom;
        public string emailTo;
        public string scanPath;
        public string fileType;
        public string systemMACaddress;
        public string preset;
        public string scanDpi;
        public string colourMode;
        public string docDimensions;
        public string printerName;
        public string printerMacAddress;
        public string printScale;
        public string noOfCopies;
        public string copyNumber;
        public bool touched;

        /// <summary>
        /// These job_ values are held as strings. Sizes, areas and impression counts must be parsed
        /// by any code that does arithmetic with them.
        /// </summary>
        public string job_record_number;
        public string job_name;
        public string job_owner;
        public string job_description;
        public string job_time_at_processing;
        public string job_time_at_completed;
        public string job_complete_state;
        public string job_media_type_name;
        public string job_data_size_name;
        public string job_data_size_width;
        public string job_data_size_height;
        public string job_impressions_completed;
        public string job_used_area;
        public string job_used_size_width;
        public string job_used_size_height;
        public string job_printquality;
        public string job_printpurpose;
        public string job_inputbin_logical_name;
        /// <summary>
        /// There is one ink-usage string per ink code, kept as text like the other job_ fields.
        /// </summary>
        public string job_used_ink_MBK;
        public string job_used_ink_PBK;
        public string job_used_ink_BK;
        public string job_used_ink_C;
        public string job_used_ink_M;
        public string job_used_ink_Y;
        public string job_used_ink_PC;
        public string job_used_ink_PM;
        public string job_used_ink_R;
        public string job_used_ink_B;
        public string job_used_ink_GY;
        public string job_used_ink_PGY;
        public string job_used_ink_G;
        public string job_used_ink_V;
        public string job_used_ink_O;
        public string job_used_ink_FP;

        //ricoh accounting codes from user
        public string accountingAccountIDStr = "";
        /// <summary>
        /// These accounting fields start as empty strings, while the other string fields start as
        /// null until they are assigned.
        /// </summary>
        public string accountingDepartmentStr = "";
        public string accountingProjectNumberStr = "";
        public string accountingOrderNumberStr = "";
        public string accountingCustomerIDStr = "";
        public string accountingJobNumberIDStr = "";
        public string accountingCommentStr = "";
    }
}
