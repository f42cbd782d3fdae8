using System;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// How long the kiosk has had no keyboard, mouse or touch input.
    /// </summary>
    public class IdleTimeInfo
    {
        public TimeSpan IdleTime { get; set; }
    }
}
