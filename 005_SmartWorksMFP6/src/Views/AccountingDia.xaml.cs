/*
 * Dialog for viewing and editing seven accounting values kept in the shared app settings. Each
 * value has an on-flag in the settings, and when the flag is set the value's text box and title
 * are shown and the box is filled from the stored string. Reset only empties the text boxes. OK
 * copies every box back into the settings, hidden ones included, and then closes the dialog.
 * Because the idle auto-close comes from BaseDia, an unattended dialog closes without saving.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for AccountingDia.xaml
    /// </summary>
    public partial class AccountingDia : BaseDia
    {
        /// <summary>
        /// Shared application object whose appSettings holds both the visibility flags and the
        /// stored accounting strings.
        /// </summary>
        readonly App pApp = (App)System.Windows.Application.Current;
        public AccountingDia() : base()
        {
            this.InitializeComponent();
            okButton.hitButton.Click += OnOkButton;
            clearButton.hitButton.Click += OnClearButton;

            // The reset button's title is set in code rather than left to the markup.
            clearButton.title.Text = Properties.Resources.ResetString;
            // Every box starts empty, so a box whose flag is off keeps the empty string, and OK
            // will write that empty string back to its setting.
            accountIDEdit.Text = "";
            departmentEdit.Text = "";
            projectNumberEdit.Text = "";
            orderNumberEdit.Text = "";
            customerIDEdit.Text = "";
            jobNumberEdit.Text = "";
            commentEdit.Text = "";

            // Each of the seven blocks below follows one pattern: a cleared flag collapses both
            // the box and its title, and a set flag prefills the box from the matching stored
            // string.
            if (!pApp.appSettings.accountingAccountIDOn)
            {
                accountIDEdit.Visibility = Visibility.Collapsed;
                accountIDTiltle.Visibility = Visibility.Collapsed;
            }
            else
            {
                accountIDEdit.Text = pApp.appSettings.accountingAccountIDStr;
            }
            if (!pApp.appSettings.accountingDepartmentOn)
            {
                departmentEdit.Visibility = Visibility.Collapsed;
                departmentTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                departmentEdit.Text = pApp.appSettings.accountingDepartmentStr;
            }
            if (!pApp.appSettings.accountingProjectNumberOn)
            {
                projectNumberEdit.Visibility = Visibility.Collapsed;
                projectNumberTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                projectNumberEdit.Text = pApp.appSettings.accountingProjectNumberStr;
            }
            if (!pApp.appSettings.accountingOrderNumberOn)
            {
                orderNumberEdit.Visibility = Visibility.Collapsed;
                orderNumberTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                orderNumberEdit.Text = pApp.appSettings.accountingOrderNumberStr;
            }
            if (!pApp.appSettings.accountingCustomerIDOn)
            {
                customerIDEdit.Visibility = Visibility.Collapsed;
                customerIdTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                customerIDEdit.Text = pApp.appSettings.accountingCustomerIDStr;
            }
            if (!pApp.appSettings.accountingJobNumberOn)
            {
                jobNumberEdit.Visibility = Visibility.Collapsed;
                jobNumberIdTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                // The job number box maps to the setting named accountingJobNumberIDStr, the same
                // name OK writes back to.
                jobNumberEdit.Text = pApp.appSettings.accountingJobNumberIDStr;
            }
            if (!pApp.appSettings.accountingCommentOn)
            {
                commentEdit.Visibility = Visibility.Collapsed;
                commentTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                commentEdit.Text = pApp.appSettings.accountingCommentStr;
            }

            okButton.title.Text = Properties.Resources.OkString;
        }

        /// <summary>
        /// Clearing affects only what is on screen; the stored settings keep their old values until
        /// OK is pressed.
        /// </summary>
        private void OnClearButton(object sender, RoutedEventArgs e)
        {
            accountIDEdit.Text = "";
            departmentEdit.Text = "";
            projectNumberEdit.Text = "";
            orderNumberEdit.Text = "";
            customerIDEdit.Text = "";
            jobNumberEdit.Text = "";
            commentEdit.Text = "";

        }

        private void OnOkButton(object sender, RoutedEventArgs e)
        {
            // All seven boxes are saved unconditionally, whatever their visibility.
            pApp.appSettings.accountingAccountIDStr = accountIDEdit.Text;
            pApp.appSettings.accountingDepartmentStr = departmentEdit.Text;
            pApp.appSettings.accountingProjectNumberStr = projectNumberEdit.Text;
            pApp.appSettings.accountingOrderNumberStr = orderNumberEdit.Text;
            pApp.appSettings.accountingCustomerIDStr = customerIDEdit.Text;
            pApp.appSettings.accountingJobNumberIDStr = jobNumberEdit.Text;
            pApp.appSettings.accountingCommentStr = commentEdit.Text;

            // Settings are assigned before Close, so whoever opened the dialog sees the new values
            // once it returns.
            Close();
        }

        private void BaseDia_Loaded(object sender, RoutedEventArgs e)
        {
            // Centers the dialog horizontally on the primary screen and leaves the vertical
            // position alone; for example, a 1920-wide screen and an 800-wide dialog give Left =
            // 960 - 400 = 560.
            this.Left = SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
        }
    }
}
