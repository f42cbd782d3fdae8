using System;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Tells whoever shows the name the next scan is saved under that it changed: a page added to
    /// or taken from a multipage file, or another scan folder.
    /// </summary>
    public static class ScanFileNameUpdater
    {
        public static event Action ScanFileNameChangedEvent;

        public static void ScanFileNameChanged()
        {
            ScanFileNameChangedEvent?.Invoke();
        }
    }
}
