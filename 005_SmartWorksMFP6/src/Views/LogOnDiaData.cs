/*
 * Holds an error message for binding. Setting errText stores it and raises PropertyChanged with
 * the name "errText", so a WPF binding on that property refreshes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SmartWorks_MFP6.Views
{
    public class LogOnDiaData : INotifyPropertyChanged
    {
        private String _errText;
        public String errText 
        {
            get
            {
                return _errText;
            }
            set
            {
                _errText = value;
                OnPropertyChanged("errText");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Any caller can raise the event for any property name, even a name this class does not
        /// have.
        /// </summary>
        public void OnPropertyChanged(string info)
        {
            // Verify PropertyChanged is not null to trigger event  
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
