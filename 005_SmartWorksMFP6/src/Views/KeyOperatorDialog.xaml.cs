/*
 * Shows the key operator's name, phone, email, system location and system identifier, loaded
 * through the App. On OK it saves edits back through the App unless the dialog was opened
 * read-only. In read-only mode every box is locked and greyed and Cancel is hidden, leaving only
 * OK.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SmartWorks_MFP6.Controls;
using System.Xml.Serialization;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for KeyOperatorDialog.xaml
    /// </summary>
    public partial class KeyOperatorDialog : BaseDia
    {
        private bool readOnly;
        private App pApp = (App)Application.Current;
        /// <summary>
        /// bReadOnly has to be applied before the greying below, since SetTextBoxBackground greys a
        /// box only when that box is already read-only.
        /// </summary>
        public KeyOperatorDialog(bool bReadOnly)
        {
            InitializeComponent();
            readOnly = bReadOnly;
            NameEdit.title.Text = Properties.Resources.KeyOperatorNameString;
            PhoneEdit.title.Text = Properties.Resources.PhoneString;
            EmailEdit.title.Text = Properties.Resources.EmailAddressString;
            LocationEdit.title.Text = Properties.Resources.SystemLocationString;
            SystemNameEdit.title.Text = Properties.Resources.SytemIdentifierString;
            okButton.title.Text = Properties.Resources.OkString;
            cancelButton.title.Text = Properties.Resources.CancelString;

            okButton.hitButton.Click += OnOkButton;
            cancelButton.hitButton.Click += OnCancelButton;

            if (readOnly)
            {
                //make all read only
                NameEdit.tBox.IsReadOnly = true;
                PhoneEdit.tBox.IsReadOnly = true;
                EmailEdit.tBox.IsReadOnly = true;
                LocationEdit.tBox.IsReadOnly = true;
                SystemNameEdit.tBox.IsReadOnly = true;
                cancelButton.Visibility = Visibility.Collapsed;
            }

            // Any failure while loading is swallowed, and a null result leaves the boxes empty
            // too, so the dialog still opens.
            try
            {
                KeyOperatorInformation keyInfo = pApp.LoadKeyOperatorInfo();
                if (keyInfo != null)
                {
                    PhoneEdit.tBox.Text = keyInfo.phoneNumber;
                    EmailEdit.tBox.Text = keyInfo.email;
                    SystemNameEdit.tBox.Text = keyInfo.systemIdentifierStr;
                    NameEdit.tBox.Text = keyInfo.keyOperatorName;
                    LocationEdit.tBox.Text = keyInfo.systemLocation;
                }
            }
            catch { }

            SetTextBoxBackground(NameEdit.tBox);
            SetTextBoxBackground(PhoneEdit.tBox);
            SetTextBoxBackground(EmailEdit.tBox);
            SetTextBoxBackground(LocationEdit.tBox);
            SetTextBoxBackground(SystemNameEdit.tBox);
        }


        /// <summary>
        /// Greys read-only boxes; editable boxes keep the background they were given in XAML.
        /// </summary>
        private void SetTextBoxBackground(TextBox box)
        {
            if (box.IsReadOnly==true) //read only
            {
                if (box != null)
                {
                    box.Background = new SolidColorBrush(Colors.Gray);
                }
            }
        }

        private void OnCancelButton(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// In editable mode, builds a new record from the boxes plus the value of
        /// pApp.GetMacAddress() and hands it to SaveKeyOperatorInformation. Any exception there is
        /// swallowed, and the dialog returns true in both modes, even when saving failed.
        /// </summary>
        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            //try to save all the values (if not ro)

            if (readOnly == false)
            {
                try
                {

                    XmlSerializer xmlNodesSerializer = new XmlSerializer(typeof(KeyOperatorInformation));

                    if (xmlNodesSerializer != null)
                    {
                        KeyOperatorInformation keyInfo = new KeyOperatorInformation();
                        if (keyInfo != null)
                        {
                            keyInfo.macAddress = pApp.GetMacAddress();
                            keyInfo.keyOperatorName = NameEdit.tBox.Text;
                            keyInfo.phoneNumber = PhoneEdit.tBox.Text;
                            keyInfo.email = EmailEdit.tBox.Text;
                            keyInfo.systemIdentifierStr = SystemNameEdit.tBox.Text;
                            keyInfo.systemLocation = LocationEdit.tBox.Text;
                            pApp.SaveKeyOperatorInformation(keyInfo);
                        }
                    }
                }
                catch { }
            }

            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Centres the dialog horizontally on the primary screen: with a 1920-wide screen and an
        /// 800-wide dialog, Left becomes 960 - 400 = 560. The vertical position is not touched.
        /// </summary>
        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            this.Left = (SystemParameters.PrimaryScreenWidth / 2.0) - this.Width / 2.0 ;
        }
    }
}
