/*
 * A dialog for building an email recipient list. The left list combines the current user's own
 * saved addresses (demi-bold) with directory addresses (normal weight) when Active Directory is
 * on. The arrow copies the selected addresses to the recipients list and skips ones already there.
 * Adding or deleting saved addresses changes the current user's emailRecipiantList and sets
 * modified. OK copies the recipients into recipientStrList, which the caller reads through
 * GetRecipientList after the dialog closes.
 */
using PdfSharp.Pdf.Filters;
using SmartWorks_MFP6.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;


namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for EmailAddressBookDialog.xaml
    /// </summary>
    public partial class EmailAddressBookDialog : Window
    {


        App pApp = (App)System.Windows.Application.Current;
        /// <summary>
        /// Filled by OnOkButton; if the dialog closes any other way, the caller gets an empty list.
        /// </summary>
        List<string> recipientStrList = new List<string>();


        /// <summary>
        /// repList holds recipients to show at first and may be null. Entries that
        /// pApp.IsValidEmailAddress rejects are dropped without a message.
        /// </summary>
        public EmailAddressBookDialog(List<string> repList)
        {


            InitializeComponent();


            ArrowButton.contentControl1.Content = "RIGHT_ARROW";
            ArrowButton.hitButton.Click += new RoutedEventHandler(OnAddRecipients);

            okButton.title.Text = Properties.Resources.OkString;
            okButton.hitButton.Click += new RoutedEventHandler(OnOkButton);

            AddToAddressBook.title.Text = Properties.Resources.AddNewEntryString;
            AddToAddressBook.hitButton.Click += new RoutedEventHandler(OnAddNewEmailAddress);


            RemoveFromAddressBook.title.Text = Properties.Resources.DeleteString;
            RemoveFromAddressBook.hitButton.Click += new RoutedEventHandler(OnDeleteAddressBookEntries);

            RemoveFromRecipients.title.Text = Properties.Resources.RemoveString;
            RemoveFromRecipients.hitButton.Click += new RoutedEventHandler(OnRemoveFromRecipients);


            if (repList != null)
            {
                InitRepcipientList(repList);
            }

            UpdateAddressList();

      
        }

        private void OnRemoveFromRecipients(object sender, RoutedEventArgs e)
        {
            // Removes only the single SelectedItem, even if the list allows more than one
            // selection.
            RecipientsListBox.Items.Remove(RecipientsListBox.SelectedItem);
        }

        /// <summary>
        /// Removes the picked entries from the user's own list only; directory addresses come back
        /// on the next refresh. modified is set when an entry is removed, as on add.
        /// </summary>
        private void OnDeleteAddressBookEntries(object sender, RoutedEventArgs e)
        {
            var u = pApp.GetCurrentUser();

            var selected = addressBookList.SelectedItems;

            if (u != null)
            {

                foreach (var item in selected)
                {
                    // The item's text is compared with the stored addresses by exact match, so
                    // directory addresses are never found and nothing changes for them.
                    string email = ((ListBoxItem)item).Content.ToString();

                    if (u.emailRecipiantList.Contains(email))
                    {
                        u.emailRecipiantList.Remove(email);
                        u.modified = true;
                    }
                }

                UpdateAddressList();
            }
        }

        /// <summary>
        /// Hides this dialog while the modal entry dialog is open and shows it again afterwards. An
        /// address is ignored if it is blank, if there is no current user, or if it is already
        /// saved (exact match).
        /// </summary>
        private void OnAddNewEmailAddress(object sender, RoutedEventArgs e)
        {

            this.Visibility = Visibility.Collapsed;


            var enterDialog = new NewEmailRecipientDialog();

            enterDialog.ShowDialog();

            string address = enterDialog.GetEmailAddress();

            if (!string.IsNullOrWhiteSpace(address))
            {
                var u = pApp.GetCurrentUser();

                if (u != null && !u.emailRecipiantList.Contains(address))
                {
                    u.emailRecipiantList.Add(address);
                    u.modified = true;
                    UpdateAddressList();
                }
            }

            this.Visibility = Visibility.Visible;


        }


        private void OnOkButton(object sender, RoutedEventArgs e)
        {

            if (RecipientsListBox.Items.Count > 0)
            {
                foreach (var item in RecipientsListBox.Items)
                {

                    ListBoxItem lbi = item as ListBoxItem;
                    if (lbi != null)
                    {
                        // Only ListBoxItem entries are copied, as their text content.
                        recipientStrList.Add(lbi.Content.ToString());
                    }
                
                }

            }


            Close();
        }

        internal List<string> GetRecipientList()
        {
            return recipientStrList;
        }

        private void InitRepcipientList(List<string> repList)
        {
            foreach(var rep in repList)
            {
                if (pApp.IsValidEmailAddress(rep))
                {
                    ListBoxItem newItem = new ListBoxItem();
                    newItem.Content = rep;

                    RecipientsListBox.Items.Add(newItem);
                }
            }

        }

        private void OnAddRecipients(object sender, RoutedEventArgs e)
        {
            //cast to child
            foreach (var item in addressBookList.SelectedItems)
            {
                ListBoxItem lbItem = item as ListBoxItem;

                bool found = false;
                foreach (ListBoxItem rl in RecipientsListBox.Items)
                {
                    try
                    {
                        if (rl.Content.ToString() == lbItem.Content.ToString())
                        {
                            found = true;
                        }
                    }
                    catch { }
                }

                if (!found)
                {
                    ListBoxItem recipientItem = new ListBoxItem();

                    recipientItem.Content = lbItem.Content.ToString();

                    RecipientsListBox.Items.Add(recipientItem);
                }
            }

            addressBookList.SelectedItems.Clear();
        }

        /// <summary>
        /// Rebuilds the address list from scratch: the user's own addresses first, then the
        /// directory addresses. Nothing is shown when there is no current user, and an address in
        /// both sources appears twice.
        /// </summary>
        void UpdateAddressList()
        {

            var u = pApp.GetCurrentUser();

            addressBookList.Items.Clear();

            if (u != null)
            {

                if (u.emailRecipiantList != null && u.emailRecipiantList.Count() > 0)
                {

                    foreach (string email in u.emailRecipiantList)
                    {
                        ListBoxItem newItem = new ListBoxItem();
                        newItem.Content = email;
                        newItem.FontWeight = FontWeights.DemiBold;

                        addressBookList.Items.Add(newItem);
                    }
                }


                // The directory is fetched only when the cached list is empty and Active Directory
                // is on; later calls reuse pApp.emailDirectoryList.
                if (pApp.emailDirectoryList.Count == 0)
                {
                    if (pApp.appSettings.UseActiveDirectory)
                    {
                        pApp.UpdateADEmailDirectory();
                    }
                }


                if (pApp.emailDirectoryList.Count > 0)
                {
                    if (pApp.appSettings.UseActiveDirectory)
                    {
                        foreach (string email in pApp.emailDirectoryList)
                        {

                            // Blank directory entries are skipped.
                            if (!string.IsNullOrWhiteSpace(email))
                            {
                                ListBoxItem newItem = new ListBoxItem();
                                newItem.Content = email;
                                newItem.FontWeight = FontWeights.Normal;

                                addressBookList.Items.Add(newItem);

                            }

                        }

                    }

                }


            }
        }

    }
}
