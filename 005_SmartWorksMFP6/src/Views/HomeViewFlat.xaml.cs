/*
 * Builds the flat home screen from six function tiles, each a HomePageButton. The tiles are laid
 * out across two panels according to which functions the app reports as available, and their
 * titles follow language changes. Every tile click runs through one handler, which identifies the
 * tile by its content string, resets the matching preset and switches views; print and edit first
 * ask for a file. App events drive rebuilding, retitling, and showing or hiding the USB button. On
 * the embedded system that button's click offers drive removal or file browsing.
 */
using System.Linq;

using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using SmartWorks_MFP6.Controls;
using System.Diagnostics;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for HomeView.xaml
    /// </summary>
    public partial class HomeViewFlat : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The six tiles are created once in the constructor. BuildView only re-adds these same
        /// instances, so the click handlers attached to them stay in place across rebuilds.
        /// </summary>
        HomePageButton copyItem;
        HomePageButton scanToPc ;
        HomePageButton printItem ;
        HomePageButton editItem;
        HomePageButton archiveItem;
        HomePageButton fadgiScan;
        private App pApp = (App)System.Windows.Application.Current;
        /// <summary>
        /// Side margins for each tile. top and bottom are never assigned and stay 0, so every tile
        /// gets Thickness(50, 0, 50, 0).
        /// </summary>
        private int left = 50;
        private int right = 50;
        private int top;
        private int bottom;

        public HomeViewFlat()
        {
            InitializeComponent();

            // The tiles must exist before BuildView adds them to the panels and before
            // UpdatePrinterGraphic sets the printer tile's graphic.
            copyItem = new HomePageButton("COPY");
            scanToPc = new HomePageButton("SCAN_TO_PC");
            printItem = new HomePageButton("PRINTER");
            editItem = new HomePageButton("EDIT");
            archiveItem = new HomePageButton("COPY_AND_ARCHIVE");
            fadgiScan = new HomePageButton("FADGI_SCAN");

            BuildView();
            // A function change rebuilds the whole layout, while a language change only retitles
            // the existing tiles.
            pApp.ChangeLanguageEvent += OnLanguageChange;
            pApp.ChangeFunctionsEvent += OnChangeAvailableFuctions;
            copyItem.hitButton.Click += OnItemSelected;
            scanToPc.hitButton.Click += OnItemSelected;
            printItem.hitButton.Click += OnItemSelected;
            editItem.hitButton.Click += OnItemSelected;
            archiveItem.hitButton.Click += OnItemSelected;
            fadgiScan.hitButton.Click += OnItemSelected;
            
            
            // USB button visibility is driven only by drive connect and remove events; it keeps
            // whatever state it starts with until the first one arrives.
            pApp.usbDriveConnected += OnUsbDriveConnected;
            pApp.usbDriveRemoved += OnUsbDriveRemoved;
            USBButton.hitButton.Click += OnUsbStickClick;
            UpdatePrinterGraphic();
        }

		private void OnUsbStickClick(object sender, System.Windows.RoutedEventArgs e)
		{
            // Only the embedded system offers the function dialog; anywhere else a click goes
            // straight to removing the drive.
            if (pApp.IsEmbeddedSystem())
            {
                SelectUSBStickFunction dlg = new SelectUSBStickFunction();
                dlg.ShowDialog();
                int whichFunction = -1;
                // Codes from the dialog: 0 removes the drive, 1 browses the drive, 2 browses the
                // scan folder. A false return or any other code does nothing.
                if (dlg.GetUSBFunction(out whichFunction))
                {
                    switch(whichFunction)
					{
                        default:
                            break;      //Do nothing i.e. Cancel
                        case 0:         //Safely Remove
                            OnSafelyRemoveUSB();
                            break;
                            
                        case 1://Open File Manager
                            {
                                FileManageView v = new FileManageView(pApp.usbDriveStr, true, false);
                                v.ShowDialog();
                            }
                            break;
                        case 2://Upload from Scanner
                            // With users active, the folder is the current user's own scan folder
                            // when they use it, else the default scan folder. When users are
                            // inactive or the chosen path is blank, restrictedScanFolder is used
                            // instead. For example, a user with useScanFolderInfo set but an empty
                            // scanFolder falls back to restrictedScanFolder.
                            string fromFolder = null;
                            if (pApp.appSettings.UsersActive)
                            {
                                User user = pApp.GetCurrentUser();
                                if (user.useScanFolderInfo)
                                {
                                    fromFolder = user.scanFolder;
                                }
                                else
                                {
                                    fromFolder = pApp.appSettings.defaultScanFolder;
                                }
                            }
                            if (string.IsNullOrWhiteSpace(fromFolder))
                            {
                                fromFolder = pApp.restrictedScanFolder;
                            }
                            {
                                FileManageView v = new FileManageView(fromFolder, false, true);
                                v.ShowDialog();
                            }
                            break;
                    }
                }
            }
            else//Simulation Safely Remove
            {
                OnSafelyRemoveUSB();
            }
        }


		private void OnPrinterStatusButton(object sender, System.Windows.RoutedEventArgs e)
        {
            Switcher.GetHardwareBarView().OnPrinterInfo(null, null);
        }

        private void OnSafelyRemoveUSB()
        {
            pApp.OnRemoveUsbDrive();
        }

        private void OnUsbDriveRemoved()
        {
            this.USBButton.Visibility = Visibility.Hidden;
        }

        private void OnUsbDriveConnected()
        {
            // The button is restricted only when users are active. A User or PowerUser sees it
            // only when the matching allow setting is on; any other level always sees it.
            bool show = true;
            // Check if user has admin priviledge to see USB Icon
            if (pApp.appSettings.UsersActive)
            {
                if (pApp.GetCurrentUserLevel() == UserLevel.User && !pApp.appSettings.allowAutoDectectUSBStickForUsers)
                {
                    show = false;
                }
                if (pApp.GetCurrentUserLevel() == UserLevel.PowerUser && !pApp.appSettings.allowAutoDectectUSBStickForPowerUsers)
                {
                    show = false;
                }
            }
            if (show)
            {
                this.USBButton.Visibility = Visibility.Visible;
            }
            else
            {
                this.USBButton.Visibility = Visibility.Hidden;
            }
        }

        void OnChangeAvailableFuctions()
        {
            BuildView();
        }
        
        /// <summary>
        /// Only retitles the tiles; layout and visibility stay as BuildView left them. These titles
        /// must match the ones BuildView sets.
        /// </summary>
        void OnLanguageChange()
        {
            copyItem.Title.Text = SmartWorks_MFP6.Properties.Resources.CopyString;
            scanToPc.Title.Text = SmartWorks_MFP6.Properties.Resources.ScanString;
            printItem.Title.Text = SmartWorks_MFP6.Properties.Resources.PrintString;
            editItem.Title.Text = SmartWorks_MFP6.Properties.Resources.EditString;
            archiveItem.Title.Text = SmartWorks_MFP6.Properties.Resources.CopyAndArchiveString;
            fadgiScan.Title.Text = SmartWorks_MFP6.Properties.Resources.ScanString + " [FADGI]";
        }

        private void fullScreenButton_Click(object sender, RoutedEventArgs e)
        {            
            // Collapses the menu expander when it is open; a closed expander is left alone.
            if (this.menuExpender.IsExpanded)
            {
                this.menuExpender.IsExpanded = false;
            }
        }

        /// <summary>
        /// Rebuilds the tile layout from the app's current function flags. The panels are cleared
        /// first because the same tile instances are re-added, and a WPF element can belong to only
        /// one parent panel at a time. Tiles are placed in the fixed order copy, FADGI scan, scan,
        /// copy-and-archive, edit, print. Once three tiles are placed, the rest go to panel2, so
        /// panel1 never holds more than three.
        /// </summary>
        public void BuildView()
        {

            int count = 0;

            panel1.Children.Clear();
            panel2.Children.Clear();
            bool showCopy, showScanItem, showPrint, showEdit, showCopyArchive, showFadgiScan;
            pApp.GetFunctionsAvailable(out showCopy, out showScanItem, out showPrint, out showEdit, out showCopyArchive, out showFadgiScan);

            // Example: with copy, scan, edit and print available, copy and scan go to panel1
            // (count 2). The check before archive leaves whichPanel on panel1, so edit becomes the
            // third tile there. The check after edit switches to panel2, so print lands in panel2.
            var whichPanel = panel1;
            if (showCopy)
            {
                copyItem.hitButton.IsEnabled = true;
                copyItem.Margin = new Thickness(left, top, right, bottom);
                count++;
                copyItem.Title.Text = SmartWorks_MFP6.Properties.Resources.CopyString;
                whichPanel.Children.Add(copyItem);
            }

            if (showFadgiScan)
            {
                fadgiScan.hitButton.IsEnabled = true;
                fadgiScan.Margin = new Thickness(left, top, right, bottom);
                fadgiScan.Title.Text = SmartWorks_MFP6.Properties.Resources.ScanString + " [FADGI]";
                count++;
                whichPanel.Children.Add(fadgiScan);
            }

            if (showScanItem)
            {
                scanToPc.hitButton.IsEnabled = true;
                scanToPc.Margin = new Thickness(left, top, right, bottom);
                scanToPc.Title.Text = SmartWorks_MFP6.Properties.Resources.ScanString;
                count++;
                whichPanel.Children.Add(scanToPc);
            }

            // The same check is repeated after each later tile, because the third tile placed may
            // be any of the first five shown.
            if (count >= 3)
            {
                whichPanel = panel2;
            }

            if (showCopyArchive)
            {
                archiveItem.hitButton.IsEnabled = true;
                archiveItem.Margin = new Thickness(left, top, right, bottom);
                archiveItem.Title.Text = SmartWorks_MFP6.Properties.Resources.CopyAndArchiveString;
                count++;
                whichPanel.Children.Add(archiveItem);
            }

            if (count >= 3)
            {
                whichPanel = panel2;
            }

            if (showEdit)
            {
                editItem.hitButton.IsEnabled = true;
                editItem.Margin = new Thickness(left, top, right, bottom);
                editItem.Title.Text = SmartWorks_MFP6.Properties.Resources.EditString;
                count++;
                whichPanel.Children.Add(editItem);
            }

            if (count >= 3)
            {
                whichPanel = panel2;
            }

            if (showPrint)
            {
                printItem.hitButton.IsEnabled = true;
                printItem.Margin = new Thickness(left, top, right, bottom);
                printItem.Title.Text = SmartWorks_MFP6.Properties.Resources.PrintString;
                count++;
                whichPanel.Children.Add(printItem);
            }

            // To make the panel expand properly, insert a dummy control when the second panel stays empty;
            
            if(count <= 3)
            {
                // A count of three or fewer means panel2 received no tile, since the switch to
                // panel2 happens only after a third tile is placed. A blank 370 by 250 rectangle
                // is added in that case.
                var filler = new System.Windows.Shapes.Rectangle();
                filler.Width = 370.0;
                filler.Height = 250.0;
                panel2.Children.Add(filler);
            }
            


        }

        /// <summary>
        /// Handles clicks from all six tiles. It walks up the logical tree from the clicked button
        /// to its HomePageButton and collapses the menu. It then dispatches on that tile's content
        /// string, resetting the matching preset before switching views. whichMenu is passed to
        /// SetGoButtonStatus after every click, whichever branch ran.
        /// </summary>
        void OnItemSelected(object sender, RoutedEventArgs e)
        {
            string whichMenu = "";
            var parent = ((System.Windows.Controls.Button)sender).Parent;
            while (!(parent is HomePageButton))
            {
                parent = LogicalTreeHelper.GetParent(parent);
            }
            var button = parent as HomePageButton;
            if (this.menuExpender.IsExpanded)
            {
                this.menuExpender.IsExpanded = false;
            }
            if (button != null)
            {
                whichMenu = button.contentControl1.Content.ToString();
                switch (whichMenu)
                {
                    case "SCAN_TO_PC":
                        pApp.ResetCurrentPreset(PresetType.SCAN_PRESET);
                        Switcher.Switch(MyViews.VIEW_SCAN_TO_FILE);
                        break;

                    case "FADGI_SCAN":
                        // The FADGI view opens only when this check passes; otherwise the
                        // calibration message is shown and the home view stays.
                        if (pApp.CheckForFadgiFiles(true))
                        {
                            pApp.ResetCurrentPreset(PresetType.FADGI_PRESET);
                            Switcher.Switch(MyViews.VIEW_SCAN_TO_FADGI);
                        }
                        else
                        {
                            BaseMessageDialog.ShowDialog(SmartWorks_MFP6.Properties.Resources.ScannerRequiresCalibrationString, false, true);
                        }
                        break;

                    case "COPY":
                        pApp.ResetCurrentPreset(PresetType.COPY_PRESET);
                        Switcher.Switch(MyViews.VIEW_SCAN_TO_PRINT);
                        break;

                    case "COPY_AND_ARCHIVE":
                        pApp.ResetCurrentPreset(PresetType.COPY_AND_ARCHIVE_PRESET);
                        Switcher.Switch(MyViews.VIEW_COPY_AND_ARCHIVE);
                        break;
                    // Print branch, taken when the tile's content is PRINT or one of these printer
                    // names.
                    case "TZ_PRINTER":
                    case "TM_PRINTER":
                    case "TZ_32000_PRINTER":
                    case "PRINT":
                    case "TX_1300_PRINTER":
                    case "TM_PRINTER_2023":
                    case "GP300_PRINTER":
                    case "GP2000_PRINTER":
                    case "PRO_PRINTER":
                        pApp.ResetCurrentPreset(PresetType.PRINT_PRESET);
                        bool openOk = false;
                        bool cloudCheckOn = false;
                        CloudServiceName cloudName = CloudServiceName.CSN_DROPBOX;
                        
                        // The cloud dialog is offered only when no USB stick is available and at
                        // least one cloud service can download. Its default is Box when only Box
                        // is available, Dropbox when only Dropbox is, and CSN_ANY when both or
                        // neither of those two are.
                        if(!pApp.usbStickAvailble && pApp.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_DOWNLOAD))
                        {
                            bool dbxAccount = pApp.IsCloudServiceAvailable(CloudServiceName.CSN_DROPBOX, CloudServiceFunction.CSF_DOWNLOAD);
                            bool boxAccount = pApp.IsCloudServiceAvailable(CloudServiceName.CSN_BOX, CloudServiceFunction.CSF_DOWNLOAD);
                            CloudServiceName defaultService = CloudServiceName.CSN_ANY;
                            if(dbxAccount == false)
                            {
                                if(boxAccount == true)
                                {
                                    defaultService = CloudServiceName.CSN_BOX;
                                }
                            }
                            if(dbxAccount && boxAccount == false)
                            {
                                defaultService = CloudServiceName.CSN_DROPBOX;
                            }
                            var cloudImport = new PrintFromCloudCloudDialog(defaultService);
                            
                            cloudImport.ShowDialog();
                            if(cloudImport != null)
                            {
                                if(cloudImport.cloudCheck.IsChecked == true)
                                {
                                    cloudCheckOn = true;
                                    cloudName = cloudImport.GetCloudSelectedCloudService();
                                }
                            }
                        }
                        // Without a ticked cloud checkbox, including when the dialog never
                        // appeared, the file is opened locally with OpenFile(true).
                        if(cloudCheckOn)
                        {
                            openOk = pApp.OpenFileFromCloud(cloudName);
                        }
						else
						{
                            openOk = pApp.OpenFile(true);
                        }
                        
                        // The print view opens only after a file was opened; a cancelled or failed
                        // open leaves the home view showing.
                        if (openOk)
                        {
                            try
                            {
                                Switcher.Switch(MyViews.VIEW_PRINT_FILE);
                            }
                            catch
                            {
                                BaseMessageDialog.ShowDialog("Error Launch Print FIle Screen", false, true);
                            }
                        }
                        break;
                    case "EDIT":
                        pApp.ResetCurrentPreset(PresetType.EDIT_PRESET);
                        // The preview opens only when OpenFile(false) succeeds; the edit preset is
                        // reset either way.
                        if (pApp.OpenFile(false))
						{
                            pApp.OpenEditFileToPreview();
                        }
                        break;
                }
            }
            Switcher.SetGoButtonStatus(whichMenu);
        }

        /// <summary>
        /// Fetches the graphic name from the app and hands it to the printer tile. The constructor
        /// calls this, so printItem must already be created by then.
        /// </summary>
        internal void UpdatePrinterGraphic()
        {
            string name = pApp.GetPrinterGraphicName();
            printItem.SetGraphic(name);
        }   // Update printer graphic
    }
}
