/*
 * Modal logon dialog that collects a user name and a password or PIN, checks them, and closes with
 * DialogResult true on success. The constructor uses app settings to choose the inputs: a
 * drop-down of local users, a free text box, a fixed administrator name, and a password box or a
 * plain text box for touch screens. It also blocks pasting into the typed fields. OnLogonUser
 * reads the visible inputs and requires the enabled ones to be filled. In admin mode it checks
 * them at once against a locally loaded user list; otherwise it checks them on a background task,
 * and ShowLogonResult reports the outcome on the UI thread.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
	public partial class LogonDialog : BaseDia
	{
		/// <summary>
		/// Separate user list that is filled from disk only in admin mode; administrator
		/// credentials are checked against it rather than against the application's list.
		/// </summary>
		Users us = new Users();

		String userName;
		internal String passWord;
		/// <summary>
		/// Set for administrator-only checks, which use the local list and leave the application's
		/// current user unchanged.
		/// </summary>
		bool adminCheckOnly;
		bool useTextBoxForPassword = false;
		bool useComboBoxForUser = false;
		/// <summary>
		/// Source object of the errorText binding; status and error messages are written to its
		/// errText property.
		/// </summary>
		LogOnDiaData lodata;


		public LogonDialog(bool allowCancel, bool allowShutDown, bool adminOnly = false)
		{
			InitializeComponent();

			adminCheckOnly = adminOnly;
			
			lodata = new LogOnDiaData();

			// setup binding sources
			this.BindTextBlock(errorText, "errText");

			App pApp = (App)System.Windows.Application.Current;

			// The drop-down of known names is used only for local accounts; with Active Directory,
			// or in admin mode, the name must be typed.
			if (pApp.appSettings.UsersActive && !pApp.appSettings.UseActiveDirectory)
			{
				useComboBoxForUser = true;
			}

			if (adminOnly)
			{
				// never use combo box for admin
				useComboBoxForUser = false;
			}

			// set the titles
			title.Text = Properties.Resources.LogonDetailsString;
			if (adminOnly)
			{
				title.Text = Properties.Resources.AdministratorString;
			}

			UserNameControl.title.Text = Properties.Resources.UserString;
			PasswordControl.title.Text = Properties.Resources.PasswordString;
			PasswordControlTextBox.title.Text = Properties.Resources.PasswordString;

			UserNameCombo.title.Text = Properties.Resources.UserString;


			// hack for touch screen
			useTextBoxForPassword = pApp.IsTouchScreenTextPasswordRequired();

			// UI
			if (pApp.appSettings.LogonUsesName || pApp.appSettings.UseActiveDirectory)
			{
				// Paste binding whose CanExecute handler always refuses, so text cannot be pasted
				// into the field.
				CommandBinding myRequiredCommand = new CommandBinding(ApplicationCommands.Paste, dummytextRouted, PasteCmdCanExecute);

				if (useComboBoxForUser)
				{
					UserNameControl.Visibility = System.Windows.Visibility.Collapsed;
					UserNameCombo.Visibility = System.Windows.Visibility.Visible;
					UserNameCombo.cBox.SelectionChanged += OnUserNameComboChanged;

					// Lists each non-null local user with a non-empty name, except the one named
					// Default.
					foreach (User us in pApp.users.usersList)
					{
						if (us != null)
						{
							if (!string.IsNullOrEmpty(us.name) && us.userType == UserType.LocalUserType)
							{
								if (us.name != "Default")
								{
									UserNameCombo.cBox.Items.Add(us.name);
								}
							}
						}
					}
				}
				else
				{
					UserNameControl.Visibility = System.Windows.Visibility.Visible;
					UserNameCombo.Visibility = System.Windows.Visibility.Collapsed;

					// Admin mode loads the users from disk and shows the administrator name
					// read-only; if no administrator is found, the dialog closes at once.
					if (adminOnly)
					{
						User useTemp = null;

						pApp.CheckSystemForAdministrator();

						if (pApp.LoadUsersFromDisk( us, false, true))
						{
							useTemp = us.UsersGetAdmin();
						}
						if (useTemp != null)
						{
							UserNameControl.tBox.Text = useTemp.name;
							UserNameControl.IsEnabled = false;
						}
						else
						{
							this.Close();       // this will cause user to get back out
						}
					}
					else
					{
						UserNameControl.tBox.CommandBindings.Add(myRequiredCommand);
						UserNameControl.tBox.TextChanged += OnNameChanged;
					}
				}
			}
			else
			{
				UserNameCombo.Visibility = System.Windows.Visibility.Collapsed;
				UserNameControl.Visibility = System.Windows.Visibility.Collapsed;
			}

			// The password input follows the same rule as the name: it is needed when PINs are
			// used or Active Directory is on.
			if (pApp.appSettings.LogonUsesPin || pApp.appSettings.UseActiveDirectory)
			{
				CommandBinding myRequiredCommand = new CommandBinding(ApplicationCommands.Paste, dummytextRouted, PasteCmdCanExecute);

				PasswordControl.tBox.CommandBindings.Add(myRequiredCommand);

				// On touch screens a plain text box replaces the password box, so OnLogonUser
				// reads tBox.Text instead of Password.
				if (useTextBoxForPassword)
				{
					// Touch screen keyboard
					PasswordControl.Visibility = System.Windows.Visibility.Collapsed;
					PasswordControlTextBox.Visibility = System.Windows.Visibility.Visible;
				}
			}
			else
			{
				PasswordControl.Visibility = System.Windows.Visibility.Collapsed;
				PasswordControlTextBox.Visibility = System.Windows.Visibility.Collapsed;
			}
		 

			okStack.okButton.hitButton.Click += OnLogonUser;

			okStack.cancelButton.Visibility = System.Windows.Visibility.Collapsed;
			if (allowCancel)
			{
				okStack.cancelButton.Visibility = System.Windows.Visibility.Visible;
			}

			if (allowShutDown)
			{
				ShutDownButton.Visibility = System.Windows.Visibility.Visible;
				ShutDownButton.hitButton.Click += OnAppExit;

				// The shutdown button is labelled Shutdown when GetShutDownPC is true and Exit
				// otherwise.
				if (pApp.GetShutDownPC())
				{
					ShutDownButton.title.Text = Properties.Resources.ShutdownString;
				} else
				{
					ShutDownButton.title.Text = Properties.Resources.ExitString;
				}
			}
		}

		/// <summary>
		/// Binds the Text of textBlock to the named property of lodata, so messages are set through
		/// lodata and not on the TextBlock itself.
		/// </summary>
		private void BindTextBlock(TextBlock textBlock, string propertyName)
		{
			var binding = new Binding(propertyName);
			binding.Source = lodata;
			textBlock.SetBinding(TextBlock.TextProperty, binding);
		}

		private void OnUserNameComboChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		private void OnAppExit(object sender, RoutedEventArgs e)
		{
			App pApp = (App)Application.Current;

			// If EndApp accepts the power-off, the dialog closes with true; otherwise it stays
			// open, shows the invalid-user message and sets isClosing.
			if (pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_POWER_OFF, true))
			{
				this.DialogResult = true;
				Close();
			}
			else
			{
				this.DialogResult = false;
				lodata.errText = Properties.Resources.InvalidUserString;
				errorText.Visibility = System.Windows.Visibility.Visible;
				isClosing = true;
			}
		}

		private void OnNameChanged(object sender, TextChangedEventArgs e)
		{
		}

		private void OnLogonUser(object sender, RoutedEventArgs e)
		{
			// Input stays disabled while the check runs; failure paths set IsEnabled back to true
			// so the user can retry.
			IsEnabled = false;

			App pApp = (App)System.Windows.Application.Current;

			bool bUserNameEnabled = pApp.appSettings.LogonUsesName;
			bool bPinEnabled = pApp.appSettings.LogonUsesPin;

			// Active Directory always needs both a name and a password, whatever the name and PIN
			// settings say.
			if (pApp.appSettings.UseActiveDirectory)
			{
				bUserNameEnabled = true;
				bPinEnabled = true;
			}

			if (!useComboBoxForUser)
			{
				userName = UserNameControl.tBox.Text;
			}
			else
			{
				userName = UserNameCombo.cBox.Text;
			}
			if (useTextBoxForPassword)
			{
				passWord = PasswordControlTextBox.tBox.Text;
			}
			else
			{
				passWord = PasswordControl.tBox.Password;
			}

			// Only enabled inputs are passed on and a disabled one stays null; for example, with
			// PIN only, userTemp is null and passTemp holds the PIN.
			String userTemp = null;
			String passTemp = null;
			Boolean bOK = true;

			// Whitespace-only entries count as empty, so "  " fails here without any lookup.
			if (bUserNameEnabled == true && String.IsNullOrWhiteSpace(userName))
			{
				bOK = false;
			}
			if (bPinEnabled == true && String.IsNullOrWhiteSpace(passWord))
			{
				bOK = false;
			}
			if (bOK)
			{
				if (bUserNameEnabled == true)
				{
					userTemp = userName;
				}
				if (bPinEnabled == true)
				{
					passTemp = passWord;
				}
				if (adminCheckOnly)
				{
					if (us != null)
					{
						if (!us.CheckUser(ref userTemp, ref passTemp))
						{
							lodata.errText = Properties.Resources.InvalidUserString;
							errorText.Visibility = System.Windows.Visibility.Visible;
							IsEnabled = true;
						}
						else
						{
							this.DialogResult = true;
							Close();
						}
					}
				}
				else
				{
					// Other users are checked on a worker task; the continuation reports success
					// only when the task threw nothing and CheckUser returned true.
					Task.Factory.StartNew(() =>
					{
						lodata.errText = Properties.Resources.PleaseWaitString;

						bOK = pApp.users.CheckUser(ref userTemp, ref passTemp);

					}).ContinueWith((task) =>
					{
						ShowLogonResult(task.Exception == null && bOK, userTemp, passTemp);

					});
				}
			}
			else
			{
				this.lodata.errText = Properties.Resources.InvalidUserString;
				errorText.Visibility = System.Windows.Visibility.Visible;
				IsEnabled = true;
			}

		}

		/// <summary>
		/// The control and dialog changes are sent to the UI thread through the dispatcher. On
		/// success, the credentials as left by CheckUser become the current user, unless in admin
		/// mode, and the dialog then closes.
		/// </summary>
		private void ShowLogonResult(bool bOK, String userTemp, String passTemp)
		{

			App pApp = (App)System.Windows.Application.Current;
			pApp.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
			{
				if (bOK == false)
				{
					this.lodata.errText = Properties.Resources.InvalidUserString;
					errorText.Visibility = System.Windows.Visibility.Visible;
					IsEnabled = true;
				}
				else
				{
					this.DialogResult = true;

					if (!adminCheckOnly)
					{
						pApp.SetCurrentUser(userTemp, passTemp, true);
					}

					Close();
				}
			}));
		}


		/// <summary>
		/// Refuses paste in every box carrying the binding and marks the query handled so it goes
		/// no further.
		/// </summary>
		private void PasteCmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
			e.Handled = true;
		}

		/// <summary>
		/// Executed handler that CommandBinding requires; paste never runs here because CanExecute
		/// is refused.
		/// </summary>
		private void dummytextRouted(Object sender, ExecutedRoutedEventArgs e)
		{
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Centres the dialog horizontally on the primary screen; for example, a width of 1920
			// and Width 600 give Left = 960 - 300 = 660.
			this.Left = System.Windows.SystemParameters.PrimaryScreenWidth / 2 - this.Width / 2;
		}

	}
}
