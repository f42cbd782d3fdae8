/*
 * Lets the user pick an IT8 reference file from a fixed local folder, or first import one from a
 * USB stick, and hands the chosen file's full path back to the caller. The constructor wires the
 * buttons and fills the list box with the folder's .txt file names, without their extension.
 * UpdateFileList rebuilds that list the same way after an import. OnOkButton turns the chosen name
 * back into a path, stores it in seclectedPath and closes with DialogResult true, so callers
 * should read that field only after ShowDialog returns true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using SmartWorks_MFP6.Controls;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using System.Management;
using System.Printing;


namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SelectIt8ReferenceDialog.xaml
    /// </summary>
    public partial class SelectIt8ReferenceDialog : Window
    {
        #region Initalisation /Loading /Unloading
        App pApp = (App)App.Current;
        string it8Path = "U:\\Users\\mfpuser\\gssystem\\it8";
        /// <summary>
        /// Used both to rebuild the selected path and to filter the USB file picker, so listed
        /// names resolve only for files saved under this extension.
        /// </summary>
        string exten = ".txt";
        /// <summary>
        /// Stays empty until OK succeeds; the list item "ref1", for example, becomes
        /// it8Path\ref1.txt.
        /// </summary>
        internal string seclectedPath = string.Empty;

        public SelectIt8ReferenceDialog()
        {
            this.InitializeComponent();

            this.importFromUSBStick.title.Text = SmartWorks_MFP6.Properties.Resources.ImportFromUSBStickString;
            this.importFromUSBStick.hitButton.Click += OnImportFromUsb;

            this.okStack.okButton.hitButton.Click += OnOkButton;
            this.okStack.cancelButton.hitButton.Click += OnCancelButton;
        
            try
            {
                if (!Directory.Exists(it8Path))
                {
                    Directory.CreateDirectory(it8Path);
                }

                string[] allTxtFiles = Directory.GetFiles(it8Path);
                foreach (string item in allTxtFiles)
                {
                    string extension = Path.GetExtension(item);
                    // GetExtension returns the dotted form, so the ".txt" test is the one that
                    // matches; the compare is case-sensitive, so a file ending in ".TXT" is not
                    // listed.
                    if (extension == "txt" || extension ==".txt")
                    {
                        string fileName = Path.GetFileNameWithoutExtension(item);
                        this.it8ReferenceList.Items.Add(fileName);
                    }
                }

            }catch
            {

            }
            UpdateFileList();
        }

        // Updates the Name List
        void UpdateFileList()
        {
            // Clearing first stops a refresh after an import from duplicating entries; an IO
            // exception is swallowed, leaving whatever names were added before it.
            this.it8ReferenceList.Items.Clear();
            try
            {
                if (!Directory.Exists(it8Path))
                {
                    Directory.CreateDirectory(it8Path);
                }

                string[] allTxtFiles = Directory.GetFiles(it8Path);
                foreach (string item in allTxtFiles)
                {
                    string extension = Path.GetExtension(item);
                    if (extension == "txt" || extension == ".txt")
                    {
                        string fileName = Path.GetFileNameWithoutExtension(item);
                        this.it8ReferenceList.Items.Add(fileName);
                    }
                }

            }
            catch
            {

            }
        }

        #endregion

        #region Callbacks

        // Callback when the Ok Buttons are Pessed
        void OnOkButton(Object sender, RoutedEventArgs e)
        {
            // With nothing selected the click is ignored and the dialog stays open.
            if (this.it8ReferenceList.SelectedIndex != -1)
            {
                seclectedPath = Path.Combine(it8Path, this.it8ReferenceList.SelectedItem.ToString() + exten);
                this.DialogResult = true;
                Close();
            }
        }

        void OnCancelButton(Object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }

        // Callback when Import It8 file from USB
        void OnImportFromUsb(Object sender, RoutedEventArgs e)
        {
            string usbDriveletter = string.Empty;
            if (!pApp.CheckForUSBDriveForExportOfData(out usbDriveletter))
            {
                BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.PleaseInsertUSBMemoryStickString, false, true);
                return;
            }
            
            USBFileOpen usbFileOpenDialog = new USBFileOpen(usbDriveletter, exten);
            bool? result = usbFileOpenDialog.ShowDialog();
            if (result.HasValue && result.Value == true)
            {
                // Copy file from USB to disk
                try
                {
                    string fileToCopy = usbFileOpenDialog.GetSelectedFilePath();
                    string destFilePath = Path.Combine(it8Path, Path.GetFileName(fileToCopy));
                    // File.Copy without overwrite throws if the folder already holds a file of
                    // that name, so importing an existing name shows the error dialog instead of
                    // replacing the file.
                    File.Copy(fileToCopy, destFilePath);
                }
                catch
                {
                    BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ErrorFileString , false, true);
                }
                // Update the list
                UpdateFileList();
            }

        }
        #endregion

    }
}
