/*
 * Appends text to a log file only while the static flag is on, opening and closing the file on
 * every call; any exception is shown to the user in a dialog and is not rethrown.
 */
using SmartWorks_MFP6.Controls;
using System;
using System.IO;

namespace SmartWorks_MFP6
{
    class SWLog
    {
        /// <summary>
        /// Off by default, so WriteEntry returns at once until this is set to true.
        /// </summary>
        public static bool enbleLogging = false;
        public static void WriteEntry(string filePath, string logStr, bool showDateTime = false)
        {
            if (!enbleLogging)  return;

            try
            {
                // The true argument appends to the file, creating it if it does not exist.
                StreamWriter w = new StreamWriter(filePath, true);
                if (w != null)
                {
                    if (showDateTime)
                    {
                        DateTime dateTime = DateTime.Now;
                       // The "g" format gives short date and time without seconds, so the seconds
                       // are added after a colon.
                       string dateTime1 = dateTime.ToString("g") + ":" + dateTime.ToString("ss");
                        w.WriteLine(dateTime1);
                    }
                    w.WriteLine(logStr);
                    w.Close();
                }
            }
            catch (Exception ex)
            {
                BaseMessageDialog.ShowDialog("SW Log Error\n" + ex.Message, false, true);
            }
        }
    }
}
