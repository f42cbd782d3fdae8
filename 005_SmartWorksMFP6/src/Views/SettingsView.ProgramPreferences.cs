/*
 * Builds the program-preferences branch of the settings screen's sliding menus and applies each
 * choice straight to the shared application settings. OnProgramPreferences fills the first menu
 * level (menu2) with rows chosen by the current user level. Each row's click handler builds a list
 * or calculator in menu3, and the paper-size screen goes one level deeper into menu4, with each
 * back button wired to return to the level above. Pickers mark the current value as selected, and
 * their handlers write pApp.appSettings and the matching settingsViewData summary string, so the
 * bound text on the parent row follows. Calculator screens watch their display label's Text and
 * save on every change, so there is no confirm step.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using SmartWorks_MFP6.Controls;


namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Builds the top program-preferences list and hands it to the slider as its first menu.
        /// Rows are added in a fixed order, and the user level decides which appear. Each row's
        /// Click runs OnStackItemSelected first and then the row-specific handler, because handlers
        /// run in subscription order; the themes row subscribes in the other order.
        /// </summary>
        private void OnProgramPreferences(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("PROGRAM_SETTINGS");
            ListMenuView lmv = menu2 as ListMenuView;
            BindTextBlock(lmv.title, "progPrefsString");

            // The back button is hidden because this list is the first level of the slider; deeper
            // levels show theirs and wire it back to the level above.
            lmv.BackButton.Visibility = Visibility.Hidden;

            // Both display flags are fixed at true here, so the functions and paper-sizes rows are
            // added for every user level.
            bool functionsDisplayActive = true;

            // The general-preferences row stays for every level except power user; a power user
            // sees it only when allowProgramPreferencesForPowerUsers is set.
            bool progprefsActive = true;
            if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.PowerUser)
            {
                progprefsActive = pApp.appSettings.allowProgramPreferencesForPowerUsers;
            }

            bool paperSizesDisplayActive = true;

            if (progprefsActive)
            {
                MenuSelection ms;


                ms = new MenuSelection();
                BindTextBlock(ms.title, "prefsString");
                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += OnGeneralPreferences;
                ms.OnwardArrow.Visibility = Visibility.Visible;
                lmv.scrollerPanel.Children.Add(ms);
            }
            // Units, language and timeout rows appear only at the administrator level.
            if (pApp.GetCurrentUserLevel(inSetupMode) == UserLevel.Administrator)
            {
                MenuSelection ms;
                ms = new MenuSelection();
                BindTextBlock(ms.title, "unitsString");
                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += OnUnits;
                ms.OnwardArrow.Visibility = Visibility.Visible;
                lmv.scrollerPanel.Children.Add(ms);

                ms = new MenuSelection();
                BindTextBlock(ms.title, "langString");
                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += OnLang;
                ms.OnwardArrow.Visibility = Visibility.Visible;
                lmv.scrollerPanel.Children.Add(ms);

                ms = new MenuSelection();
                // The timeout row shows a fixed localized label in title and the bound minutes
                // value in title2, so it reads as the label followed by the current minutes.
                ms.title.Text = Properties.Resources.TimeOutString + ": ";
                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += OnProgramTimeOut;
                BindTextBlock(ms.title2, "progTimeOutMins");
                ms.OnwardArrow.Visibility = Visibility.Visible;
                lmv.scrollerPanel.Children.Add(ms);
            }

            if (functionsDisplayActive)
            {
                MenuSelection ms = new MenuSelection();
                BindTextBlock(ms.title, "functionsDisplayedString");
                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += OnFunctions;
                ms.OnwardArrow.Visibility = Visibility.Visible;
                lmv.scrollerPanel.Children.Add(ms);
            }
            if (paperSizesDisplayActive)
            {
                MenuSelection ms3 = new MenuSelection();
                BindTextBlock(ms3.title, "papersDisplayedString");
                ms3.hitButton.Click += OnStackItemSelected;
                ms3.hitButton.Click += OnPaperSizeTypes;
                ms3.OnwardArrow.Visibility = Visibility.Visible;
                lmv.scrollerPanel.Children.Add(ms3);
            }

            {
                MenuSelection ms4 = new MenuSelection();
                BindTextBlock(ms4.title, "themeString");
                ms4.hitButton.Click += OnShowThemes;
                ms4.hitButton.Click += OnStackItemSelected;
                ms4.OnwardArrow.Visibility = Visibility.Visible;
                lmv.scrollerPanel.Children.Add(ms4);
            }


            {
                MenuSelectionSwitch ms4 = new MenuSelectionSwitch();
                ms4.title.Text = Properties.Resources.SlideMenusString + ": ";
                BindTextBlock(ms4.title, "slideMenuString");
                // The switch starts from the stored slideMenus flag, which OnSlideMenusButton
                // flips on each click.
                ms4.SetSwitch(pApp.appSettings.slideMenus);
                ms4.hitButton.Click += OnSlideMenusButton;
                lmv.scrollerPanel.Children.Add(ms4);
            }

            menuSlide.SetFirstMenu(menu2);
        }


        /// <summary>
        /// Opens a calculator in menu3 showing the current timeout in minutes. A value-changed hook
        /// on the calculator's display label calls OnProgramTimeOutChanged after each change, so
        /// the timer and the summary string follow what is typed.
        /// </summary>
        private void OnProgramTimeOut(object sender, RoutedEventArgs e)
        {
            menu3 = new Calculator("");
            Calculator calc = menu3 as Calculator;
            calc.BackButton.Visibility = Visibility.Visible;
            calc.BackButton.hitButton.Click += OnBackButtonToMenu2;
            calc.title.Text = Properties.Resources.TimeOutString;
            // Two characters and no decimal point limit entry to whole numbers from 0 to 99, which
            // OnProgramTimeOutChanged then clamps.
            calc.SetMaxCharacters(2);
            calc.HideDecimalPoint();
            calc.SetInitDisplay(pApp.appSettings.TimeOutMins.ToString());

            // DependencyPropertyDescriptor lets code observe the Text dependency property of a
            // TextBlock, which has no Text-changed event of its own; the handler receives
            // calc.valLabel as sender.
            System.ComponentModel.DependencyPropertyDescriptor dependencyPropertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            dependencyPropertyDescriptor.AddValueChanged(calc.valLabel, OnProgramTimeOutChanged);
            SlideLeft(calc);
        }

        /// <summary>
        /// Reads menu3 as the calculator, so it depends on menu3 still being the timeout calculator
        /// while its label changes. Empty or non-numeric text is ignored, which leaves the previous
        /// timer setting in place.
        /// </summary>
        private void OnProgramTimeOutChanged(object sender, EventArgs e)
        {
            Calculator calc = menu3 as Calculator;
            int displayedval=0;
            if (calc.valLabel.Text != null && calc.valLabel.Text != "")
            {
                if (int.TryParse(calc.valLabel.Text, out displayedval))
                {
                    // Values below 2 are raised to 2 for the timer call; for example "1" gives
                    // SetAppTimer(2).
                    if (displayedval < 2)
                    {
                        displayedval = 2; 
                    }

                    if (displayedval > 1)
                    {
                        // Values over 60 are clamped both in the value and on the display: "75"
                        // becomes 60 and the label is reset to "60". That label change fires this
                        // handler again, which sees 60, changes nothing and applies 60 as well.
                        if(displayedval > 60)
                        {
                            displayedval = 60;
                            calc.valLabel.Text = "60";
                        }

                        pApp.SetAppTimer(displayedval);
                        // progTimeOutMins is bound to title2 of the timeout row, so this updates
                        // the parent menu row.
                        settingsViewData.progTimeOutMins=calc.valLabel.Text;
                    }
                }
            }
        }
        private void OnSlideMenusButton(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.slideMenus = !pApp.appSettings.slideMenus;            
        }


        /// <summary>
        /// Builds a two-item theme picker in menu3 and marks the entry that matches
        /// pApp.GetCurrentTheme. The theme numbers used here are 0 for dark and 1 for light; any
        /// other number leaves neither entry selected.
        /// </summary>
        private void OnShowThemes(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("");
            ListMenuView lmv = menu3 as ListMenuView;

            int currentTheme;
            string currentThemeName;
            pApp.GetCurrentTheme(out currentTheme, out currentThemeName);


            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;
            lmv.title.Text = Properties.Resources.ThemeString;

            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = Properties.Resources.DarkString;
                // The theme handler is subscribed before OnStackItemSelected, so the theme is
                // applied before the row selection is updated.
                ms.hitButton.Click += OnDarkTheme;
                ms.hitButton.Click += OnStackItemSelected;

                if(currentTheme==0)
                {
                    ms.selected = true;
                }
                lmv.scrollerPanel.Children.Add(ms);
            }

            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = Properties.Resources.LightString;
                ms.hitButton.Click += OnLightTheme;
                ms.hitButton.Click += OnStackItemSelected;
                if (currentTheme == 1)
                {
                    ms.selected = true;
                }
                lmv.scrollerPanel.Children.Add(ms);
            }



            SlideLeft(menu3);
        }

        /// <summary>
        /// Applies theme 1, then sets the summary text bound to the themes row.
        /// </summary>
        private void OnLightTheme(object sender, RoutedEventArgs e)
        {
            OnThemeSelected(1);
            settingsViewData.themeString = Properties.Resources.LightString;
        }

        private void OnDarkTheme(object sender, RoutedEventArgs e)
        {
            OnThemeSelected(0);
            settingsViewData.themeString = Properties.Resources.DarkString;
        }

        /// <summary>
        /// Changes the theme through pApp with a null resource locator, then calls
        /// SaveAllUsersSettings so the choice is written out as soon as it is picked.
        /// </summary>
        void OnThemeSelected(int selectedTheme)
        {
            string resourceLocater = null;

            pApp.ChangeTheme(selectedTheme, resourceLocater);
            pApp.SaveAllUsersSettings();
        }


        /// <summary>
        /// Builds the paper-size list in menu3. It holds five on/off switches for the paper
        /// families, seeded from pApp.PaperSizesInfo, followed by three rows that open menu4
        /// screens: custom sizes, auto-to-standard tolerance and auto-crop size.
        /// </summary>
        private void OnPaperSizeTypes(object sender, RoutedEventArgs e)
        {
            bool isoVisable;
            bool ansiVisable;
            bool archVisable;
            bool jisbVisable;
            bool customVisable;

            // The out values arrive in the order ISO, ANSI, ARCH, JIS B, custom, and each one
            // seeds the matching switch below.
            pApp.PaperSizesInfo(out isoVisable,
             out ansiVisable,
             out archVisable,
             out jisbVisable,
             out customVisable);


            menu3 = new ListMenuView("");
            ListMenuView lmv = menu3 as ListMenuView;


            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;
            lmv.title.Text = Properties.Resources.PapersDisplayedString;

            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.title.Text = "ISO: ";
                ms.SetSwitch(isoVisable);
                ms.hitButton.Click += OnISOSwitch;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.title.Text = "ANSI: ";
                ms.SetSwitch(ansiVisable);
                ms.hitButton.Click += OnANSISwitch;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.title.Text = "ARCH: ";
                ms.SetSwitch(archVisable);
                ms.hitButton.Click += OnARCHSwitch;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.title.Text = "JIS: ";
                ms.SetSwitch(jisbVisable);
                ms.hitButton.Click += OnJISBSwitch;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.title.Text = Properties.Resources.CustomString+": ";
                ms.SetSwitch(customVisable);
                ms.hitButton.Click += OnCustomPaperSwitch;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                // These three rows have no OnStackItemSelected handler, so clicking them opens the
                // next screen without marking them selected.
                MenuSelection ms = new MenuSelection();
                ms.title.Text = Properties.Resources.EditCustomPaperSizesString;
                ms.OnwardArrow.Visibility = Visibility.Visible;
                ms.hitButton.Click += OnEditUserPaperSizes;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelection ms = new MenuSelection();
                BindTextBlock(ms.title, "autoToPaperSizeToleranceString");
                ms.OnwardArrow.Visibility = Visibility.Visible;
                ms.hitButton.Click += OnAutoToStandardTolerance;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelection ms = new MenuSelection();
                BindTextBlock(ms.title, "autoCropSizeString");
                ms.OnwardArrow.Visibility = Visibility.Visible;
                ms.hitButton.Click += OnAutoCropSize;
                lmv.scrollerPanel.Children.Add(ms);
            }
            SlideLeft(menu3);
        }

        /// <summary>
        /// Lists crop sizes from 3 through 9 mm in menu4, each labelled in millimetres and inches
        /// and carrying its mm value in dataTextStr. The row equal to autoCropSizemm starts
        /// selected; a stored value outside 3..9 leaves no row selected.
        /// </summary>
        private void OnAutoCropSize(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("");
            ListMenuView aCUserControl = menu4 as ListMenuView;

            aCUserControl.BackButton.Visibility = Visibility.Visible;
            aCUserControl.BackButton.hitButton.Click += OnBackButtonToMenu3;
            aCUserControl.title.Text = Properties.Resources.AutoCropSizeString;
            for (int i = 3; i < 10; i++)
            {
                string str;
                str = i.ToString() + Properties.Resources.mmString;
                str += "  (";
                // Inches are mm divided by 25.4, shown to two places. For i = 5 the label reads 5,
                // the mm string, then "  (0.20" and the inches string, because 5 / 25.4 = 0.197.
                str += ((double)i / 25.4).ToString("0.00");
                str += Properties.Resources.InchesString + ")";

                MenuSelection ms = new MenuSelection();
                ms.title.Text = str;
                ms.dataTextStr = i.ToString();
                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += OnAutoCropSizeChanged;
                if (i == pApp.appSettings.autoCropSizemm)
                {
                    ms.selected = true;
                }
                aCUserControl.scrollerPanel.Children.Add(ms);
            }

            SlideLeft(menu4);
        }

        /// <summary>
        /// Stores the picked size in mm as an int in autoCropSizemm, while the summary string
        /// follows the unit setting. For example "7" stays "7" in mm mode and in inch mode becomes
        /// 7 / 25.4 = 0.2756, shown as "0.28". dataTextStr was set from the loop index in
        /// OnAutoCropSize, so the parses get whole numbers.
        /// </summary>
        private void OnAutoCropSizeChanged(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                if (pApp.appSettings.usesMM)
                {
                    settingsViewData.autoCropSizeString = ms.dataTextStr;
                }
                else
                {
                    settingsViewData.autoCropSizeString = ((double.Parse(ms.dataTextStr)) / 25.4).ToString("0.00");
                }
                int intVal = (int)int.Parse(ms.dataTextStr);
                pApp.appSettings.autoCropSizemm = intVal;
            }
        }



        /// <summary>
        /// Edits the snap-to-standard tolerance in a four-character calculator in menu4. The
        /// setting is kept in inches and shown in the current unit, so with usesMM set a stored 0.1
        /// inch appears as 2.54.
        /// </summary>
        private void OnAutoToStandardTolerance(object sender, RoutedEventArgs e)
        {
            double conversion = 1.0;
            if (pApp.appSettings.usesMM)
            {
                conversion = 25.4;
            }

            menu4 = new Calculator("");
            Calculator calc = menu4 as Calculator;

            double currentVal=pApp.appSettings.autoToPaperSizeToleranceInches * conversion;
            calc.title.Text = Properties.Resources.AutotonearestStandardToleranceString;
            calc.SetMaxCharacters(4);
            calc.BackButton.Visibility = Visibility.Visible;
            calc.BackButton.hitButton.Click += OnBackButtonToMenu3;
            calc.SetInitDisplay(currentVal.ToString("0.00"));

            // As with the timeout calculator, every Text change of the display label is applied at
            // once by OnAutoToStandrardToleranceChanged.
            System.ComponentModel.DependencyPropertyDescriptor dependencyPropertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            dependencyPropertyDescriptor.AddValueChanged(calc.valLabel, OnAutoToStandrardToleranceChanged);
            SlideLeft(menu4);
        }

        /// <summary>
        /// Converts the typed value back to inches before storing it, using the same factor as the
        /// opening screen. For example, 3 typed in mm mode stores 3 / 25.4 = 0.118 inches and the
        /// summary shows "3.00". Empty or unparseable text leaves the stored tolerance unchanged.
        /// </summary>
        private void OnAutoToStandrardToleranceChanged(object sender, EventArgs e)
        {
            double conversion = 1.0;
            if (pApp.appSettings.usesMM)
            {
                conversion = 25.4;
            }

            // Like the timeout handler, this depends on menu4 still being the tolerance
            // calculator.
            Calculator calc = menu4 as Calculator;
            double result;
            if (calc.valLabel.Text != null && calc.valLabel.Text != "")
            {
                if (Double.TryParse(calc.valLabel.Text, out result))
                {
                    double inchesval = result / conversion;
                    pApp.appSettings.autoToPaperSizeToleranceInches = inchesval;
                    settingsViewData.autoToPaperSizeToleranceString = result.ToString("0.00");
                }
            }
        }



        /// <summary>
        /// Lists six user paper-size slots in menu4. Each row carries its slot index 0 to 5 in
        /// dataTextStr and binds its title to the matching property, so slot i uses
        /// paperSize(i+1)Str.
        /// </summary>
        private void OnEditUserPaperSizes(object sender, RoutedEventArgs e)
        {
            menu4 = new ListMenuView("");
            ListMenuView ps = menu4 as ListMenuView;


            ps.BackButton.Visibility = Visibility.Visible;
            ps.BackButton.hitButton.Click += OnBackButtonToMenu3;
            for (int i = 0; i < 6; i++)
            {
                MenuSelection ms = new MenuSelection();
                pApp.GetUserPaperSize(i);
                ms.dataTextStr = i.ToString();
                ms.hitButton.Click += OnEditUserPaperSize;
                ms.OnwardArrow.Visibility = Visibility.Visible;
                string localesStr = "";
                switch (i)
                {
                    case 0:
                        localesStr = "paperSize1Str";
                        break;
                    case 1:
                        localesStr = "paperSize2Str";
                        break;
                    case 2:
                        localesStr = "paperSize3Str";
                        break;
                    case 3:
                        localesStr = "paperSize4Str";
                        break;
                    case 4:
                        localesStr = "paperSize5Str";
                        break;
                    case 5:
                        localesStr = "paperSize6Str";
                        break;
                }
                BindTextBlock(ms.title, localesStr);
                ps.scrollerPanel.Children.Add(ms);
            }


            SlideLeft(ps);
        }

        /// <summary>
        /// Opens the edit dialog for the clicked slot, parsed from dataTextStr, and passes it the
        /// slot's current size. The app timers are stopped while the modal dialog is open and
        /// restarted after it closes, whatever the result. Only an OK result (DialogResult true)
        /// passes the new width and length in mm to OnChangePaperSize; cancel changes nothing.
        /// </summary>
        private void OnEditUserPaperSize(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                int indexVal = 0;
                if (int.TryParse(ms.dataTextStr, out indexVal))
                {
                    EditPaperSizesDialog dlg = new EditPaperSizesDialog(pApp.GetUserPaperSize(indexVal),true); ;

                    pApp.TimersStop();
                    dlg.ShowDialog();
                    pApp.TimersStart();
                    if (dlg.DialogResult == true)
                    {
                        double newWidthmm = dlg.currentWidthMM;
                        double newLengthmm = dlg.currentLengthMM;
                        settingsViewData.OnChangePaperSize(indexVal, newWidthmm, newLengthmm, true);

                    }
                }
            }
        }


        /// <summary>
        /// Each paper-family switch flips one appSettings flag, then rebuilds the papers-displayed
        /// summary bound to the program-preferences row.
        /// </summary>
        private void OnCustomPaperSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.papersizesCUSTOMActive = !pApp.appSettings.papersizesCUSTOMActive;
            settingsViewData.UpdatePapersDisplayedSting();
        }

        private void OnJISBSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.papersizesJISBActive = !pApp.appSettings.papersizesJISBActive;
            settingsViewData.UpdatePapersDisplayedSting();
        }

        private void OnARCHSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.papersizesARCHActive = !pApp.appSettings.papersizesARCHActive;
            settingsViewData.UpdatePapersDisplayedSting();
        }

        private void OnANSISwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.papersizesANSIActive = !pApp.appSettings.papersizesANSIActive;
            settingsViewData.UpdatePapersDisplayedSting();
        }

        private void OnISOSwitch(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.papersizesISOActive = !pApp.appSettings.papersizesISOActive;
            settingsViewData.UpdatePapersDisplayedSting();
        }



        /// <summary>
        /// Builds the functions list in menu3 with one switch per home function, seeded from
        /// pApp.GetFunctionsAvailable. The out arguments are passed in the order copy, scan, print,
        /// edit, archive, while the switches are added as copy, scan, copy-and-archive, print,
        /// edit.
        /// </summary>
        private void OnFunctions(object sender, RoutedEventArgs e)
        {
            bool isCopyActive;
            bool isScanActive;
            bool isArchiveActive;
            bool isPrintActive;
            bool isEditActive;
            bool displayedMessage;

            pApp.GetFunctionsAvailable(out isCopyActive,
                                           out isScanActive,
             out isPrintActive,
             out isEditActive,
             out isArchiveActive,
             out displayedMessage);

            menu3 = new ListMenuView("HOME_FUNCTIONS");
            ListMenuView lmv = menu3 as ListMenuView;

            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;
            lmv.title.Text = Properties.Resources.FunctionsDisplayedString;
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                // Titles go through SetTitleText with MaxSwitchTextSize, unlike the paper
                // switches, which set title.Text directly.
                ms.SetTitleText(Properties.Resources.CopyString + ": ", MaxSwitchTextSize, true, true);
                ms.SetSwitch(isCopyActive);
                ms.hitButton.Click += OnChangeCopyFunctionActive;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.SetTitleText(Properties.Resources.ScanString + ": ", MaxSwitchTextSize, true, true);
                ms.SetSwitch(isScanActive);
                ms.hitButton.Click += OnScanFunctionActive;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.SetTitleText(Properties.Resources.CopyAndArchiveString + ": ", MaxSwitchTextSize, true, true);
                ms.SetSwitch(isArchiveActive);
                ms.hitButton.Click += OnArchiveFuntionActive;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.SetTitleText(Properties.Resources.PrintString + ": ", MaxSwitchTextSize, true, true);
                ms.SetSwitch(isPrintActive);
                ms.hitButton.Click += OnPrintFunctionActive;
                lmv.scrollerPanel.Children.Add(ms);
            }
            {
                MenuSelectionSwitch ms = new MenuSelectionSwitch();
                ms.SetTitleText(Properties.Resources.EditString + ": ", MaxSwitchTextSize, true, true);
                ms.SetSwitch(isEditActive);
                ms.hitButton.Click += OnEditFunctionActive;
                lmv.scrollerPanel.Children.Add(ms);
            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// Each function switch flips one carousel flag and refreshes the functions summary on the
        /// parent row. It then calls SetVisableMainFunctions so the main screen follows the new set
        /// of flags.
        /// </summary>
        private void OnEditFunctionActive(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.carouselEditActive = !pApp.appSettings.carouselEditActive;
            settingsViewData.UpdateFunctionsDisplayedSting();
            pApp.SetVisableMainFunctions();
        }

        private void OnPrintFunctionActive(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.carouselPrintActive = !pApp.appSettings.carouselPrintActive;
            settingsViewData.UpdateFunctionsDisplayedSting();
            pApp.SetVisableMainFunctions();
        }

        private void OnArchiveFuntionActive(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.carouselCopyAndArchiveActive = !pApp.appSettings.carouselCopyAndArchiveActive;
            settingsViewData.UpdateFunctionsDisplayedSting();
            pApp.SetVisableMainFunctions();
        }

        private void OnScanFunctionActive(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.carouselScanToPCActive = !pApp.appSettings.carouselScanToPCActive;
            settingsViewData.UpdateFunctionsDisplayedSting();
            pApp.SetVisableMainFunctions();
        }

        private void OnChangeCopyFunctionActive(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.carouselCopyActive = !pApp.appSettings.carouselCopyActive;
            settingsViewData.UpdateFunctionsDisplayedSting();
            pApp.SetVisableMainFunctions();
        }



        /// <summary>
        /// Builds the language picker in menu3 from a fixed list of culture codes;
        /// AddLanguageButton marks the one that equals pApp.GetUILang.
        /// </summary>
        private void OnLang(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("LANG");
            ListMenuView lmv = menu3 as ListMenuView;

            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;
            lmv.title.Text = Properties.Resources.LanguageString;

            string defLangString = pApp.GetUILang();

            AddLanguageButton(lmv, "en-US", defLangString);
            AddLanguageButton(lmv, "cs", defLangString);
            AddLanguageButton(lmv, "fr-FR", defLangString);
            AddLanguageButton(lmv, "de-DE", defLangString);
            AddLanguageButton(lmv, "it-IT", defLangString);
            AddLanguageButton(lmv, "zh-CHS", defLangString);
            AddLanguageButton(lmv, "zh-CHT", defLangString);
            AddLanguageButton(lmv, "ja-JP", defLangString);
            AddLanguageButton(lmv, "es-ES", defLangString);
            AddLanguageButton(lmv, "ko-KR", defLangString);
            AddLanguageButton(lmv, "pl-PL", defLangString);
            AddLanguageButton(lmv, "pt-BR", defLangString);
            AddLanguageButton(lmv, "ru-RU", defLangString);
            AddLanguageButton(lmv, "sv-SE", defLangString);
            AddLanguageButton(lmv, "nl-NL", defLangString);
            AddLanguageButton(lmv, "fi-FI", defLangString);
            AddLanguageButton(lmv, "da-DK", defLangString);


            SlideLeft(menu3);
        }

        /// <summary>
        /// Adds one row titled with the full language name from settingsViewData and keeps the code
        /// in dataTextStr for OnLanguageSelected. The check against the current language is an
        /// exact string compare, so "en-US" does not match "en".
        /// </summary>
        void AddLanguageButton(ListMenuView lmv,string languageCode,string defLangString)
        {
            string fullName = settingsViewData.GetFullLanguageNameFromLanguageCode(languageCode);
            MenuSelection ms = new MenuSelection();
            ms.title.Text = fullName;
            ms.dataTextStr = languageCode;
            ms.hitButton.Click += OnStackItemSelected;
            ms.hitButton.Click += OnStackItemSelected;
            ms.hitButton.Click += OnLanguageSelected;
            if (ms.dataTextStr==defLangString)
            {
                ms.selected = true;
            }
            lmv.scrollerPanel.Children.Add(ms);
        }

        /// <summary>
        /// Clicking the current language does nothing. Otherwise the language summary is updated
        /// first and the path then splits. On an embedded system a confirmation dialog chooses
        /// between two outcomes: set the new language and end the app with the language-change
        /// shutdown reason, or restore the current language and deselect the row. On other systems
        /// the language is switched in place. Every SetUILanguage call is made with the printer
        /// timer stopped.
        /// </summary>
        private void OnLanguageSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            string currentSelectedLanguage=pApp.GetUILang();
            if (currentSelectedLanguage==ms.dataTextStr)
            {
                return;
            }
            settingsViewData.langString = ms.title.Text;
            
            if (pApp.IsEmbeddedSystem() == true)
            {
                ChangeLanguageOKDialog pChangeLanguageOKDialog = new ChangeLanguageOKDialog();
                bool okFlag = false;
                Nullable<bool> dialogResult = pChangeLanguageOKDialog.ShowDialog();
                // ShowDialog returns a nullable bool and only true counts as OK, so closing the
                // dialog any other way takes the cancel path.
                if (dialogResult == true)
                {
                    // User Chose OK
                    okFlag = true;
                }

                if (okFlag == true)
                {
                    // The printer timer is not restarted on this path because the app is ended
                    // right after the language is set.
                    pApp.PrinterTimerStop();
                    pApp.SetUILanguage(ms.dataTextStr, false);
                    // Close App
                    pApp.EndApp(EMBEDDED_SHUT_DOWN.SHUTDOWN_CHANGE_LANGUAGE, true);
                }
                else
                {
                    // Cancel
                    pApp.PrinterTimerStop();
                    pApp.SetUILanguage(currentSelectedLanguage, true);
                    pApp.PrinterTimerStart();
                    ms.selected = false;
                }

            }
            else
            {
                if (ms != null)
                {
                    pApp.PrinterTimerStop();
                    pApp.SetUILanguage(ms.dataTextStr, true);
                    pApp.PrinterTimerStart();
                }
            }
        }

        /// <summary>
        /// Builds the two-row units picker in menu3. The mm row is added first and the inches row
        /// second, which the Children[0] and Children[1] lookups below rely on.
        /// </summary>
        private void OnUnits(object sender, RoutedEventArgs e)
        {

            menu3 = new ListMenuView("UNITS");
            ListMenuView lmv = menu3 as ListMenuView;
            lmv.title.Text = Properties.Resources.UnitsString;

            lmv.BackButton.Visibility = Visibility.Visible;
            lmv.BackButton.hitButton.Click += OnBackButtonToMenu2;

            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = Properties.Resources.mmString;
                ms.hitButton.Click += OnStackItemSelected;

                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += onUsemm;

                lmv.scrollerPanel.Children.Add(ms);
            }

            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = Properties.Resources.InchesString;
                ms.hitButton.Click += OnStackItemSelected;

                ms.hitButton.Click += OnStackItemSelected;
                ms.hitButton.Click += onUseinches;

                lmv.scrollerPanel.Children.Add(ms);
            }

            if (pApp.appSettings.usesMM)
            {
                // Marks the row for the current unit; reordering the rows above would select the
                // wrong one.
                MenuSelection ms = lmv.scrollerPanel.Children[0] as MenuSelection;
                ms.selected = true;

            }
            else
            {
                MenuSelection ms = lmv.scrollerPanel.Children[1] as MenuSelection;
                ms.selected = true;

            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// Only the flag and the summary change. Stored lengths such as
        /// autoToPaperSizeToleranceInches and autoCropSizemm keep their fixed units and are
        /// converted when shown.
        /// </summary>
        private void onUseinches(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.usesMM = false;
            settingsViewData.unitsString = Properties.Resources.InchesString;
        }

        private void onUsemm(object sender, RoutedEventArgs e)
        {
            pApp.appSettings.usesMM = true;
            settingsViewData.unitsString = Properties.Resources.mmString;
        }
    }
}
