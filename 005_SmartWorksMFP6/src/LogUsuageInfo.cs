/*
 * Holds lastUsed, set at construction to the current year as text.
 */
using System;

namespace SmartWorks_MFP6
{
    public class LogUsuageInfo
    {
        public string lastUsed = System.DateTime.Now.Year.ToString();
    }
}
