/*
 * Shows a WPF password dialog whose bindings resolve against the window itself, and passes the
 * result to the shared app object in ZendaRioMFP.MfpApp.thisApp. On load it moves itself to
 * coordinates that object supplies. OK copies the PasswordBox text into the app's PassWord, and
 * Cancel sets it to null; both then close the dialog.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SellaVan.Views
{
    public partial class LogOnDia : Window,INotifyPropertyChanged
    {
        public String passWord { get; set; }

        private String errText{ get; set; }

        /// <summary>
        /// Only this public wrapper raises PropertyChanged, so a binding to errorText refreshes;
        /// writing errText directly skips the notification.
        /// </summary>
        public String errorText { get { return errText; } set { errText = value; OnPropertyChanged("errorText"); } }

        public LogOnDia()
        {
            errorText = null;
            InitializeComponent();
            // Setting the DataContext to the window lets XAML bindings such as errorText find this
            // class's own properties.
            this.DataContext = this;
            this.Loaded += Wnd_Loaded;
        }

        public void Wnd_Loaded(object sender, RoutedEventArgs e)
        {
            Point pos = new Point(ZendaRioMFP.MfpApp.thisApp.getNextXPosForWindow(),
                                 ZendaRioMFP.MfpApp.thisApp.getYPosForWindow());
            Rect bounds = ZendaRioMFP.MfpApp.thisApp.getBoundsForWindow();
            // For some reason the y-pos is relative to the whole screen rather than the MFP display 
            this.Top = ZendaRioMFP.MfpApp.thisApp.getYPosForWindow();

            // Always pick left-hand edge for the left
            this.Left = ZendaRioMFP.MfpApp.thisApp.getNextXPosForWindow();

        }
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string info)
        {
            // Verify PropertyChanged is not null to trigger event  
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ZendaRioMFP.MfpApp.thisApp.PassWord = txPassword.Password;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            ZendaRioMFP.MfpApp.thisApp.PassWord = null;
            this.Close();
        }
    }
}
