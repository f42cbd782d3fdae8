/*
 * Runs a WPF dialog that creates a new user or edits an existing one, chosen by whether the
 * constructor finds a user for the given name. The constructor fills the controls from the edited
 * user or from app defaults. Several fields then carry the dialog's state between handlers: the
 * home-folder and network-folder flags, the chosen share type and the selected folder. The radio,
 * switch and combo handlers update those fields, and SetFolderSelectionsVis redraws the folder
 * section from them. OnOkClick validates the inputs, then either builds and saves a new User
 * (optionally changing Windows accounts and shares) or changes the edited User in place, rolls
 * back on a name clash, and saves it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Management;
using System.Net.NetworkInformation;
using System.Net.Sockets;

using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
	public partial class NewUserDialog : BaseDia
	{
		/// <summary>
		/// Cached application instance, used for settings, the user store and the timer calls.
		/// </summary>
		App pApp = (App)Application.Current;
		/// <summary>
		/// The user being edited, or null when the dialog is creating a new user; most branches
		/// below test this to pick new-user or edit behaviour.
		/// </summary>
		User editUser;
		/// <summary>
		/// Folder that OnOkClick writes to scanFolder; set from defaults or the stored user in the
		/// constructor and replaced by either folder picker.
		/// </summary>
		string homeFolder = "";
		/// <summary>
		/// Mirrors the home-folder switch; toggled on every click in OnUseHomeFolder, so it must
		/// start equal to the switch state set in the constructor.
		/// </summary>
		bool bUseHomeFolder;
		/// <summary>
		/// Share type used by the connection test and saved with network folders; kept in step with
		/// the server type combo by OnServerTypeChanged.
		/// </summary>
		folderShareType fst = folderShareType.Windows_share;
		/// <summary>
		/// True when the network radio is selected rather than the local folder radio.
		/// </summary>
		bool bUseNetworkFolder;

		/// <summary>
		/// Written into both password boxes when editing, so OnOkClick can tell an untouched
		/// password (still equal to this string) from a new one.
		/// </summary>
		string fakePasswordStr = "●●●●";
		/// <summary>
		/// Whether the Windows folder-sharing panels may appear: only on an embedded system without
		/// Active Directory, and only for a new user.
		/// </summary>
		bool showSharing;

		/// <summary>
		/// Local Windows account names, loaded only when showSharing is true; OnOkClick reads it
		/// when the sharing box is ticked for a new user.
		/// </summary>
		List<string> windowsUsers;

		/// <summary>
		/// The new user dialog
		/// </summary>
		public NewUserDialog(string editUserName = null)
		{
			// Named controls only exist after InitializeComponent, so every assignment below must
			// follow it.
			InitializeComponent();

			this.folderSharingTitle.Text = Properties.Resources.AllowFolderSharingString;
			this.ShareFolderCheckTitle.Text = Properties.Resources.AddNewSharedFolderString;

			// Sharing starts out allowed only on an embedded system with Active Directory turned
			// off; the edit check just below can still turn it off.
			showSharing = pApp.IsEmbeddedSystem() && !pApp.appSettings.UseActiveDirectory;
			//only show for new user

			editUser = pApp.users.GetUserInfo(editUserName);

			// A null result means no stored user matched, so the dialog runs in new-user mode.
			if (editUser != null)
			{
				showSharing = false;
			}

			if (showSharing)
			{
				// Loaded here so the new-user save can check whether a Windows account with the
				// chosen name already exists.
				this.windowsUsers = LocalWindowsUser.GetLocalUserList();
			}
			else
			{
				allowSharePanel.Visibility = System.Windows.Visibility.Hidden;
				AddSharePanel.Visibility = System.Windows.Visibility.Hidden;
			}

			FolderSharingCheck.Click += OnAllowFileSharing;

			if (editUserName != null)
			{
				// The sharing box is pre-ticked only for a user who had sharing allowed and only
				// when sharing is shown.
				if (showSharing && editUser.userAllowedSharing)
				{
					FolderSharingCheck.IsChecked = true;
				}

				if (editUser != null)
				{
					// The real PIN is never put in the box; the fake string only shows that a
					// password exists.
					PasswordControl.tBox.Password = fakePasswordStr;
					PasswordControl2.tBox.Password = fakePasswordStr;
				}

				// Active Directory users keep their name and password in the directory, so the
				// password boxes are collapsed and the name is read-only.
				if (editUser.userType == UserType.ActiveDirectoryUserType)
				{
					PasswordControl.Visibility = System.Windows.Visibility.Collapsed;
					PasswordControl2.Visibility = System.Windows.Visibility.Collapsed;
					UserNameControl.tBox.IsReadOnly = true;
					// Setting the fake string again keeps both hidden boxes equal, so the empty
					// and mismatch checks in OnOkClick pass without input.
					PasswordControl.tBox.Password = fakePasswordStr;
					PasswordControl2.tBox.Password = fakePasswordStr;
				}
			}
			else
			{
				// A new user starts with both sharing panels hidden; SetFolderSelectionsVis at the
				// end may show the allow panel again once a local home folder is chosen.
				allowSharePanel.Visibility = System.Windows.Visibility.Hidden;
				AddSharePanel.Visibility = System.Windows.Visibility.Hidden;
			}

			this.title.Text = Properties.Resources.NewUserString;
			this.OkButton.title.Text = Properties.Resources.OkString;
			this.CancelButton.title.Text = Properties.Resources.CancelString;

			this.OkButton.hitButton.Click += new RoutedEventHandler(OnOkClick);
			this.CancelButton.hitButton.Click += new RoutedEventHandler(OnCancel);

			this.UserNameControl.title.Text = Properties.Resources.UserString;
			this.PasswordControl.title.Text = Properties.Resources.PasswordString;
			this.PasswordControl2.title.Text = Properties.Resources.ConfilmPasswordString;
			this.standardUserControl.title.Text = Properties.Resources.UserString;
			this.powerUserControl.title.Text = Properties.Resources.PowerUserString;

			this.TestConnectionButton.title.Text = Properties.Resources.TestNetworkConnectionString;

			// New users default to the standard level; the edit branch below can switch the marker
			// to power user.
			this.standardUserControl.Selected.Visibility = Visibility.Visible;
			this.powerUserControl.Selected.Visibility = Visibility.Hidden;

			this.standardUserControl.hitButton.Click += new RoutedEventHandler(OnStandardUser);
			this.powerUserControl.hitButton.Click += new RoutedEventHandler(OnPowerUser);

			// Edit mode: retitle the dialog and copy the stored user's level, name and network
			// credentials into the controls.
			if (editUser != null)
			{
				this.title.Text = Properties.Resources.EditUserString;

				if (editUser.userLevel == UserLevel.Administrator)
				{
					this.title.Text += " (" + Properties.Resources.AdministratorString + ")";
					AdminText.Text = Properties.Resources.AdministratorString;
				}

				UserNameControl.tBox.Text = editUser.name;

				// Administrators get no level choice, and OnOkClick never changes their level.
				if (editUser.userLevel == UserLevel.Administrator)
				{
					standardUserControl.Visibility = Visibility.Collapsed;
					powerUserControl.Visibility = Visibility.Collapsed;
				}
				else if (editUser.userLevel == UserLevel.PowerUser)
				{
					standardUserControl.Selected.Visibility = Visibility.Hidden;
					powerUserControl.Selected.Visibility = Visibility.Visible;
				}
				else
				{
					standardUserControl.Selected.Visibility = Visibility.Visible;
					powerUserControl.Selected.Visibility = Visibility.Hidden;
				}

				Server.tBox.Text = editUser.networkServer;
				ServerDirectory.tBox.Text = editUser.baseNetworkFolder;
				UserServerName.tBox.Text = editUser.userCredenatialsName;
				// The stored network password is encrypted, so it is decrypted before it goes into
				// the password box.
				UserServerPassword.tBox.Password = SecString.Decrypt(editUser.userCredentialsPasswordSec);
				Domain.tBox.Text = editUser.userCredentialsDomain;
			}
			// Both the name box and the password box use the same per-character filter.
			UserNameControl.tBox.PreviewTextInput += new TextCompositionEventHandler(OnNamePreviewTextInput);
			PasswordControl.tBox.PreviewTextInput += new TextCompositionEventHandler(OnNamePreviewTextInput);

			UserNameControl.title.MinWidth = 220;
			PasswordControl.title.MinWidth = 240;
			PasswordControl2.title.MinWidth = 300;

			useHomeScanFolder.SetTitleText(Properties.Resources.UseHomeFolderString + ": ", 700, true, false);
			useHomeScanFolder.TitleVBox.Width = 600;

			serverType.title.Text = Properties.Resources.TypeString;
			useSeverFolderItem.title.Text = Properties.Resources.NetworkString;
			useHomeDirectoryLocal.title.Text = Properties.Resources.LocalString;
			Server.title.Text = Properties.Resources.ServerString;
			ServerDirectory.title.Text = Properties.Resources.SubFolderString;
			UserServerName.title.Text = Properties.Resources.UserString;
			UserServerPassword.title.Text = Properties.Resources.PasswordString;
			Domain.title.Text = Properties.Resources.DomainString;
			// The order items are added sets the indices 0, 1 and 2 that OnServerTypeChanged and
			// the switch below map to share types, so these three lines must stay in that order.
			this.serverType.lBox.Items.Add(Properties.Resources.ServerString);
			this.serverType.lBox.Items.Add(Properties.Resources.FTPString);
			this.serverType.lBox.Items.Add(Properties.Resources.FTPSSLString);

			useSeverFolderItem.Selected.Visibility = Visibility.Hidden;
			// The handler is attached before any SelectedIndex is set below, so those assignments
			// also update fst through OnServerTypeChanged.
			serverType.lBox.SelectionChanged += new SelectionChangedEventHandler(OnServerTypeChanged);
			useHomeDirectoryLocal.hitButton.Click += new RoutedEventHandler(OnUseLocalFolderRadio);
			useSeverFolderItem.hitButton.Click += new RoutedEventHandler(OnUseNetWorkFolderRadio);
			useHomeScanFolder.hitButton.Click += new RoutedEventHandler(OnUseHomeFolder);

			int fSize = 20;
			serverType.lBox.FontSize = fSize;
			Server.tBox.FontSize = fSize;
			ServerDirectory.tBox.FontSize = fSize;
			UserServerName.tBox.FontSize = fSize;
			UserServerPassword.tBox.FontSize = fSize;
			Domain.tBox.FontSize = fSize;

			this.TestConnectionButton.hitButton.Click += new RoutedEventHandler(OnTestNetworkConnection);

			if (editUser != null)
			{
				useHomeScanFolder.SetSwitch(editUser.useScanFolderInfo);

				// The user already had a home folder, so the folder, its network details and the
				// share type are restored.
				if (editUser.useScanFolderInfo)
				{
					// When local browsing is turned off, the home folder must lie inside the
					// restricted scan root. For example, a root of R and a stored folder of R plus
					// "Bob" is kept; otherwise the default folder is used if it lies inside R, and
					// if not, R plus the Scan resource string.
					if (pApp.appSettings.allowLocalFolderBrowsing)
					{
						homeFolder = editUser.scanFolder;
					}
					else
					{
						if (editUser.scanFolder.Contains(pApp.restrictedScanFolder))
						{
                            homeFolder = editUser.scanFolder;
                        }
						else if (pApp.appSettings.defaultScanFolder.Contains(pApp.restrictedScanFolder))
						{
							homeFolder = pApp.appSettings.defaultScanFolder;
                        }
						else
						{
							homeFolder = pApp.restrictedScanFolder + Properties.Resources.ScanString;
						}
                    }
                    

					userLocalHomeDirectory.title.Text = editUser.scanFolder;
					this.bUseHomeFolder = true;
					useHomeScanFolder.SetSwitch(true);
					Server.tBox.Text = editUser.networkServer;
					ServerDirectory.tBox.Text = editUser.baseNetworkFolder;
					UserServerName.tBox.Text = editUser.userCredenatialsName;
					if(editUser.userCredentialsPasswordSec != "")
					{
						UserServerPassword.tBox.Password = SecString.Decrypt(editUser.userCredentialsPasswordSec);
					}
					// fst is also set directly because selecting the same index again raises no
					// SelectionChanged event.
					this.fst = editUser.userfoldershareType;
					switch (editUser.userfoldershareType)
					{
						case folderShareType.Windows_share:
							serverType.lBox.SelectedIndex = 0;
							break;
						case folderShareType.FTP_share:
							serverType.lBox.SelectedIndex = 1;
							break;
						case folderShareType.FTP_ssl_share:
							serverType.lBox.SelectedIndex = 2;
							break;
						default:
							break;
					}

					// Picks the local or network radio to match the stored user and sets the flag
					// that SetFolderSelectionsVis reads.
					if (editUser.useNetworkFolder)
					{
						this.useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Hidden;
						this.useSeverFolderItem.Selected.Visibility = Visibility.Visible;
						this.bUseNetworkFolder = true;
					}
					else
					{
						this.useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Visible;
						this.useSeverFolderItem.Selected.Visibility = System.Windows.Visibility.Hidden;
						this.bUseNetworkFolder = false;
					}
				}
				else
				{
					// The user had no home folder; when browsing is restricted, the label shows
					// the restricted root plus the Scan resource string.
					if (!pApp.appSettings.allowLocalFolderBrowsing) {
						userLocalHomeDirectory.title.Text = pApp.restrictedScanFolder + Properties.Resources.ScanString;
					}
				}
			}
			else
			{
				// New user: local folder radio selected, home folder switch off, and the folder
				// taken from the app default.
				this.bUseNetworkFolder = false;
				this.useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Visible;
				this.useSeverFolderItem.Selected.Visibility = System.Windows.Visibility.Hidden;
                useHomeScanFolder.SetSwitch(false);

                if (!pApp.appSettings.allowLocalFolderBrowsing)
                {
					userLocalHomeDirectory.title.Text = pApp.restrictedScanFolder + Properties.Resources.ScanString;
                }
                else
                {
					userLocalHomeDirectory.title.Text = pApp.appSettings.defaultScanFolder;
				}
				
				homeFolder = pApp.appSettings.defaultScanFolder;
				// Selecting index 0 raises OnServerTypeChanged, which sets fst to Windows_share.
				serverType.lBox.SelectedIndex = 0;
			}

			this.userLocalHomeDirectory.hitButton.Click += new RoutedEventHandler(OnSelectFolder);

			// If the label still reads "L" or is empty, both the label and homeFolder fall back to
			// the default scan folder, and the server type gets a valid selection if none was
			// made.
			if (userLocalHomeDirectory.title.Text == "L"  || userLocalHomeDirectory.title.Text == "")
			{
				userLocalHomeDirectory.title.Text = pApp.appSettings.defaultScanFolder;
				homeFolder = pApp.appSettings.defaultScanFolder;

				if (serverType.lBox.SelectedIndex == -1)
				{
					serverType.lBox.SelectedIndex = 0;
				}
			}

			// Called last so the folder controls match the final values of bUseHomeFolder and
			// bUseNetworkFolder.
			SetFolderSelectionsVis();
		}

		/// <summary>
		/// Shows the add-share panel only while the sharing box is ticked and only for a new user.
		/// When editing, the panel stays hidden, which is also why OnUseLocalFolderRadio calls this
		/// with null arguments.
		/// </summary>
		private void OnAllowFileSharing(object sender, RoutedEventArgs e)
		{
			if (editUser == null)
			{
				bool showOk = FolderSharingCheck.IsChecked== true;

				if (showOk)
				{
					AddSharePanel.Visibility = Visibility.Visible;
				}
				else
				{
					AddSharePanel.Visibility = Visibility.Hidden;
				}
			}
			else
			{
				AddSharePanel.Visibility = Visibility.Hidden;
			}
		}

		void OnCancel(object sender, System.Windows.RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Tests the credentials now in the boxes against the chosen server type. The OK message
		/// appears only on success; when the connection fails, or Connect throws, nothing is shown.
		/// </summary>
		void OnTestNetworkConnection(object sender, System.Windows.RoutedEventArgs e)
		{
			if (this.fst == folderShareType.Windows_share)
			{
				ConnectToSharedFolder NetWorkFolder = new ConnectToSharedFolder();



				try
				{
					// For a Windows share, the server and subfolder text are joined with nothing
					// in between, so the subfolder box must begin with a separator, for example
					// "\\host" and "\share".
					if (NetWorkFolder.Connect(Server.tBox.Text + this.ServerDirectory.tBox.Text, App.MakeNetworkCredentials(this.UserServerName.tBox.Text, this.UserServerPassword.tBox.Password, this.Domain.tBox.Text), true))
					{
						BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
					}
				}
				catch
				{
				}
			}
			else //ftp case
			{
				// The FTP path uses only the server box; the subfolder box plays no part in the
				// test.
				bool isSSL = false;
				if (this.fst == folderShareType.FTP_ssl_share)
				{
					isSSL = true;
				}

				connecttoFTP conftp = new connecttoFTP();
			
				conftp.connect(Server.tBox.Text, App.MakeNetworkCredentials(this.UserServerName.tBox.Text, this.UserServerPassword.tBox.Password, this.Domain.tBox.Text), isSSL);

				if (conftp.CheckConnection(false))
				{
					BaseMessageDialog.ShowDialog(Properties.Resources.NetworkConnectionOkString, false, true);
				}
			}
		}

		/// <summary>
		/// Selecting a network folder hides the local folder picker and shows the server fields
		/// through SetFolderSelectionsVis.
		/// </summary>
		void OnUseNetWorkFolderRadio(object sender, RoutedEventArgs e)
		{
			this.useHomeDirectoryLocal.Selected.Visibility = System.Windows.Visibility.Hidden;
			this.useSeverFolderItem.Selected.Visibility = Visibility.Visible;
			this.bUseNetworkFolder = true;
			SetFolderSelectionsVis();
		}

		void OnUseLocalFolderRadio(object sender, RoutedEventArgs e)
		{
			this.useHomeDirectoryLocal.Selected.Visibility = Visibility.Visible;
			this.useSeverFolderItem.Selected.Visibility = System.Windows.Visibility.Hidden;
			this.bUseNetworkFolder = false;
			SetFolderSelectionsVis();
			if (editUser != null)
			{
				OnAllowFileSharing(null, null);
			}
		}

		/// <summary>
		/// Maps the combo index to a share type; any other index, such as -1 when nothing is
		/// selected, leaves fst unchanged.
		/// </summary>
		private void OnServerTypeChanged(Object sender, SelectionChangedEventArgs e)
		{
			ComboBox myCmbo = sender as ComboBox;

			switch (myCmbo.SelectedIndex)
			{
				case 0:
					fst = folderShareType.Windows_share;
					break;

				case 1:
					fst = folderShareType.FTP_share;
					break;

				case 2:
					fst = folderShareType.FTP_ssl_share;
					break;
			}
		}

		/// <summary>
		/// Picks the free Windows folder browser or the restricted picker, depending on the
		/// local-folder-browsing setting.
		/// </summary>
		private void OnSelectFolder(object sender, RoutedEventArgs e)
		{
			App pApp = (App)App.Current;
			if (pApp.appSettings.allowLocalFolderBrowsing) {
				this.OnShowSelectFolder();
			} else {
				this.OnSelectRestrictedFolder();
			}
		}

		private void OnSelectRestrictedFolder() {
			// select home folder for this user
			UsbFolderSelection folderDlg;

			App pApp = (App)Application.Current;

			if (pApp.appSettings.allowLocalFolderBrowsing)
			{
				folderDlg = new UsbFolderSelection(true, pApp.restrictedScanFolder, null);
			}
			else
			{
				folderDlg = new UsbFolderSelection(true, pApp.restrictedScanFolder, null);
			}

			// App timers are stopped while the modal picker is open and restarted after it closes,
			// matching OnShowSelectFolder.
			pApp.TimersStop();

			bool? ret = folderDlg.ShowDialog();
			pApp.TimersStart();

			// Only a confirmed choice replaces homeFolder and the label; when the picker is
			// cancelled, both keep their previous values.
			if (ret == true)
			{
				homeFolder = folderDlg.GetSelectedPath();
				userLocalHomeDirectory.title.Text = homeFolder;
			}
		}

		/// <summary>
		/// Flips the home-folder flag instead of reading the switch, so the flag and the switch
		/// stay matched only while every click goes through this handler.
		/// </summary>
		void OnUseHomeFolder(object sender, RoutedEventArgs e)
		{
			bUseHomeFolder = !bUseHomeFolder;

			if (editUser != null)
			{
				// The edited user is marked as modified as soon as the switch is clicked.
				editUser.modified = true;
			}

			SetFolderSelectionsVis();
		}

		/// <summary>
		/// Redraws the folder section from the flags. With the home folder off, everything is
		/// hidden. With the network radio on, the server fields and test button are shown. With the
		/// local radio on, the folder picker is shown, plus the sharing panels when showSharing is
		/// true.
		/// </summary>
		void SetFolderSelectionsVis()
		{

			if (!bUseHomeFolder)
			{
				this.useHomeDirectoryLocal.Visibility = Visibility.Hidden;
				this.userLocalHomeDirectory.Visibility = Visibility.Hidden;
				allowSharePanel.Visibility = System.Windows.Visibility.Hidden;
				AddSharePanel.Visibility = System.Windows.Visibility.Hidden;

				useSeverFolderItem.Visibility = Visibility.Hidden;
				serverType.Visibility = Visibility.Hidden;
				Server.Visibility = Visibility.Hidden;
				ServerDirectory.Visibility = Visibility.Hidden;
				UserServerName.Visibility = Visibility.Hidden;
				UserServerPassword.Visibility = Visibility.Hidden;
				Domain.Visibility = Visibility.Hidden;
				TestConnectionButton.Visibility = Visibility.Hidden;
			}
			else
			{
				this.useHomeDirectoryLocal.Visibility = Visibility.Visible;
				this.useSeverFolderItem.Visibility = Visibility.Visible;

				if (this.bUseNetworkFolder)
				{
					this.userLocalHomeDirectory.Visibility = System.Windows.Visibility.Hidden;
					serverType.Visibility = Visibility.Visible;
					Server.Visibility = Visibility.Visible;
					ServerDirectory.Visibility = Visibility.Visible;
					UserServerName.Visibility = Visibility.Visible;
					UserServerPassword.Visibility = Visibility.Visible;
					Domain.Visibility = Visibility.Visible;
					TestConnectionButton.Visibility = Visibility.Visible;
					allowSharePanel.Visibility = System.Windows.Visibility.Hidden;
					AddSharePanel.Visibility = System.Windows.Visibility.Hidden;
				}
				else
				{
					this.userLocalHomeDirectory.Visibility = Visibility.Visible;
					serverType.Visibility = Visibility.Hidden;
					Server.Visibility = Visibility.Hidden;
					ServerDirectory.Visibility = Visibility.Hidden;
					UserServerName.Visibility = Visibility.Hidden;
					UserServerPassword.Visibility = Visibility.Hidden;
					Domain.Visibility = Visibility.Hidden;
					TestConnectionButton.Visibility = Visibility.Hidden;
					if (showSharing)
					{
						allowSharePanel.Visibility = System.Windows.Visibility.Visible;

						// When editing, the add-share panel follows the tick box; for a new user
						// it stays hidden here, and OnAllowFileSharing shows it once the box is
						// clicked.
						if (editUser != null)
						{
							bool showOk = FolderSharingCheck.IsChecked== true;

							if (showOk)
							{
								AddSharePanel.Visibility = Visibility.Visible;
							}
							else
							{
								AddSharePanel.Visibility = Visibility.Hidden;
							}
						}
						else
						{
							AddSharePanel.Visibility = Visibility.Hidden;
						}

					}
				}
			}
		}

		/// <summary>
		/// Returns true and stores the path only when the Windows Forms browser closes with OK.
		/// </summary>
		bool OnShowSelectFolder()
		{
			App pApp = (App)Application.Current;

			// Timers are paused before the folder browser opens and restarted once it closes.
			pApp.TimersStop();

			System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();

			var result = folderDlg.ShowDialog();
			pApp.TimersStart();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				homeFolder = folderDlg.SelectedPath;
				userLocalHomeDirectory.title.Text = homeFolder;
				return true;
			}
			return false;
		}


		/// <summary>
		/// Checks only the first character of each text input; empty input is rejected outright.
		/// </summary>
		void OnNamePreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			// stop user name from having unsupported characters
			App app = (App)Application.Current;
			string myTxt = e.Text;
			if (myTxt != "")
			{
				// A character is rejected when CheckForUserNameForBadChars returns false; setting
				// Handled keeps it out of the box.
				if (!app.CheckForUserNameForBadChars(myTxt[0])) e.Handled = true;
			}
			else
			{
				e.Handled = true;
			}
		}

		void OnPowerUser(object sender, RoutedEventArgs e)
		{
			this.powerUserControl.Selected.Visibility = Visibility.Visible;
			this.standardUserControl.Selected.Visibility = Visibility.Hidden;
		}

		void OnStandardUser(object sender, RoutedEventArgs e)
		{
			this.standardUserControl.Selected.Visibility = Visibility.Visible;
			this.powerUserControl.Selected.Visibility = Visibility.Hidden;
		}

		/// <summary>
		/// Each failed check writes a message to errorText and returns, so the dialog stays open;
		/// only the empty-server error also opens a message dialog.
		/// </summary>
		void OnOkClick(object sender, RoutedEventArgs e)
		{
			Focus();
			App app = (App)Application.Current;


			// A server name is required only when a network home folder is in use.
			if (bUseHomeFolder && bUseNetworkFolder)
			{
				if (String.IsNullOrEmpty(this.Server.tBox.Text))
				{
					this.errorText.Text = Properties.Resources.ErrorEmptyServerNameString;
					BaseMessageDialog.ShowDialog(errorText.Text, false, true);
					return;
				}
			}



			// check for blanks
			bool bFoundCharInUserName = false;
			// Sets the flag if any character is not a space, so a name like "   " counts as blank;
			// other whitespace, such as a tab, counts as content.
			for (int i = 0; i < UserNameControl.tBox.Text.Length; i++)
			{
				if (UserNameControl.tBox.Text[i] != ' ')
				{
					bFoundCharInUserName = true;
				}
			}
			if (String.IsNullOrEmpty(UserNameControl.tBox.Text) || !bFoundCharInUserName)
			{
				errorText.Text = Properties.Resources.NameCannotBeEmptyString;
				return;
			}

			if (!app.CheckPathForBadChars((UserNameControl.tBox.Text)))
			{
				errorText.Text = Properties.Resources.InvalidUserString;
				return;
			}

			// Also rejects any character that Path.GetInvalidFileNameChars reports, such as ':' on
			// Windows, and adds the suffix " (2)" to the message so it can be told apart from the
			// check above.
			char[] invalidFileChars = Path.GetInvalidFileNameChars();
			string thisFileName = UserNameControl.tBox.Text;
			foreach (char invalidFileChar in thisFileName)
			{
				if (invalidFileChars.Contains(invalidFileChar))
				{
					errorText.Text = Properties.Resources.InvalidUserString + " (2)";
					return;
				}
			}

			// check password
			if (PasswordControl.Visibility == Visibility.Visible)
			{
				// Runs only while the password box is visible, so Active Directory users skip both
				// password checks.
				if (PasswordControl.tBox.Password != fakePasswordStr && String.IsNullOrEmpty(PasswordControl.tBox.Password))
				{
					errorText.Text = Properties.Resources.PasswordCannotBeEmptyString;
					return;
				}

				if (PasswordControl.tBox.Password != PasswordControl2.tBox.Password)
				{
					errorText.Text = Properties.Resources.PasswordsDonotMatchString;
					return;
				}
			}

			string errorStr = " ";
			// New-user path: build the user, check it, add folder settings, save it, then
			// optionally share the folder.
			if (editUser == null)
			{
				User newUser = new User();
				bool useShare = false;
				bool useCompanyShare = false;
				newUser.name = UserNameControl.tBox.Text;
				newUser.pin = PasswordControl.tBox.Password;
				// The password is stored both as pin and in encrypted form.
				newUser.adminSecString = SecString.Encrypt(PasswordControl.tBox.Password);

				if (powerUserControl.Selected.Visibility == Visibility.Visible)
				{
					newUser.userLevel = UserLevel.PowerUser;
				}
				else
				{
					newUser.userLevel = UserLevel.User;
				}

				// check for user exists with same name
				if (!app.CheckNewUserDetailsOk(newUser, ref errorStr))
				{
					errorText.Text = (string)errorStr;
					return;
				}

				newUser.useScanFolderInfo = bUseHomeFolder;
				newUser.useNetworkFolder = bUseNetworkFolder;

				if (bUseHomeFolder)
				{
					newUser.scanFolder = homeFolder;

					if (bUseNetworkFolder)
					{
						newUser.networkServer = Server.tBox.Text;
						newUser.networkScanFolder = ServerDirectory.tBox.Text;
						// The subfolder box is written to both networkScanFolder and
						// baseNetworkFolder.
						newUser.baseNetworkFolder = ServerDirectory.tBox.Text;
						newUser.userCredenatialsName = UserServerName.tBox.Text;
						newUser.userCredentialsPasswordSec = SecString.Encrypt(UserServerPassword.tBox.Password);
						newUser.userCredentialsDomain = Domain.tBox.Text;
						newUser.userfoldershareType = this.fst;
					}
					else
					{
						// With sharing ticked, a name not yet among the local Windows accounts
						// requests a share at save time; an existing account instead has its
						// security ID string encrypted and stored on the user.
						if (FolderSharingCheck.IsChecked== true)
						{
							if (!this.windowsUsers.Contains(newUser.name))
							{
								useShare = true;
							}
							else
							{
								String userSecId = LocalWindowsUser.GetSecIdString("", newUser.name);
								if(!string.IsNullOrWhiteSpace(userSecId))
								{
									newUser.userSecDesSecString = SecString.Encrypt(userSecId);
								}
							}

							if (ShareFolderCheck.IsChecked== true)
							{
								useCompanyShare = true;
							}
						}
						else
						{
							// With sharing unticked, any existing local Windows account that has
							// the same name is removed.
							List<string> localUsers = LocalWindowsUser.GetLocalUserList();

							if (localUsers != null && localUsers.Contains(newUser.name))
							{
								LocalWindowsUser.RemoveLocalWindowsAccountUser(newUser.name);
							}
						}
					}
				}

				newUser.modified = true;
				app.SaveUser(newUser, useShare, useShare);

				// Shares the home folder unless it is already shared, then grants the user read
				// and delete rights and copies them to subfolders. For "C:\Scans\Bob", the share
				// name is "Bob". Any exception here is caught and the dialog still closes.
				if (useCompanyShare)
				{
					try
					{
						string tempPath = newUser.scanFolder;
						string fullPath = Path.GetFullPath(tempPath).TrimEnd(Path.DirectorySeparatorChar);
						string folderName = newUser.scanFolder.Split(Path.DirectorySeparatorChar).Last();

						List<ShareLocalFolder> currentShares = ShareLocalFolder.GetAllShares();

						bool makeShare = true;

						foreach (ShareLocalFolder item in currentShares)
						{
							// An existing share counts as a match when its path equals either the
							// raw folder string or the full path without a trailing separator.
							if (item.Path == tempPath || item.Path == fullPath)
							{
								makeShare = false;
							}
						}

						if (makeShare)
						{
							ShareLocalFolder.ShareFolder(tempPath, folderName, "");
						}

						ShareLocalFolder.AddUsersAccessRule(tempPath, newUser.name, System.Security.AccessControl.FileSystemRights.Read);
						ShareLocalFolder.AddUsersAccessRule(tempPath, newUser.name, System.Security.AccessControl.FileSystemRights.Delete);
						ShareLocalFolder.AddUsersAccessRule(tempPath, newUser.name, System.Security.AccessControl.FileSystemRights.DeleteSubdirectoriesAndFiles);

						ShareLocalFolder.CopyPermissionsToSubFolders(tempPath, newUser.name, true);

					}
					catch
					{

					}
				}
			}
			else
			{
				// Saves the fields that are about to change, so they can be restored if
				// CheckEditUserOk rejects the edit.
				User snapShot = new User();
				snapShot.userLevel = editUser.userLevel;
				snapShot.name = editUser.name;
				snapShot.pin = editUser.pin;
				snapShot.useScanFolderInfo = editUser.useScanFolderInfo;
				snapShot.sPass = editUser.sPass;

				// don't allow level changes for admin
				if (editUser.userLevel != UserLevel.Administrator)
				{
					if (powerUserControl.Selected.Visibility == Visibility.Visible)
					{
						editUser.userLevel = UserLevel.PowerUser;
					}
					else
					{
						editUser.userLevel = UserLevel.User;
					}
				}

				// to allow us to check for name clash we will modify user details

				editUser.name = UserNameControl.tBox.Text;

				// Only a password that differs from the fake string replaces the pin; sPass is
				// cleared when that happens.
				if (PasswordControl.tBox.Password != fakePasswordStr)
				{
					editUser.pin = PasswordControl.tBox.Password;
					editUser.sPass = null;
				}

				// check for user exists with same name excluding this user
				if (!app.CheckEditUserOk(editUser, ref errorStr))
				{
					// put back existing values then show error
					editUser.userLevel = snapShot.userLevel;
					editUser.name = snapShot.name;
					editUser.pin = snapShot.pin;
					editUser.sPass = snapShot.sPass;
					errorText.Text = (string)errorStr;
					return;
				}

				// These folder settings are written only after the clash check passes, so the
				// rollback above never needs to restore them.
				editUser.useScanFolderInfo = bUseHomeFolder;
				editUser.useNetworkFolder = bUseNetworkFolder;

				if (bUseHomeFolder) {
					editUser.scanFolder = homeFolder;

					if (bUseNetworkFolder) {
						editUser.networkServer = Server.tBox.Text;
						editUser.networkScanFolder = ServerDirectory.tBox.Text;
						editUser.baseNetworkFolder = ServerDirectory.tBox.Text;
						editUser.userCredenatialsName = UserServerName.tBox.Text;
						editUser.userCredentialsPasswordSec = SecString.Encrypt(UserServerPassword.tBox.Password);
						editUser.userCredentialsDomain = Domain.tBox.Text;
						editUser.userfoldershareType = this.fst;
					}
				}

				// Deletes by the old name from the snapshot, because editUser.name may already
				// hold the new name.
				app.DeleteUserFile(snapShot.name);

				try
				{
					// After a rename, the local Windows account under the old name is removed; a
					// failure there does not stop the save.
					if (snapShot.name != editUser.name)
					{
						LocalWindowsUser.RemoveLocalWindowsAccountUser(snapShot.name);
					}
				}
				catch
				{
				}

				editUser.modified = true;

				app.SaveUser(editUser, true);

				// reload all users
				app.LoadUsers(false);

				// if we are editing the admin user name/password or level we want to 
				// change the current user to reflect these new details
				if (editUser.userLevel == UserLevel.Administrator)
				{
					// When an administrator is edited, the current user is reset with the new name
					// and pin.
					app.SetCurrentUser(editUser.name, editUser.pin, false);
				}
			}
			DialogResult = true;

			Close();
		}

		void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Centres the dialog horizontally on the primary screen: for a screen 1920 wide and a
			// dialog 800 wide, Left is 960 - 400 = 560.
			this.Left = SystemParameters.PrimaryScreenWidth / 2.0d - this.Width / 2;

		}
	}
}
