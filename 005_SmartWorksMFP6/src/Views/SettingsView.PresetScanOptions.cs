/*
 * Builds the scan-preset submenus of the settings view: a paper-size drill-down, the file name
 * prefix editor, the file type list and the default quality list. Each menu handler replaces one
 * of the numbered menu slots (menu6 to menu9) with a fresh ListMenuView, wires its back button to
 * the handler for the level above, fills scrollerPanel with selection items and then calls
 * SlideLeft. The paper-size path runs menu7 (top list), then menu8 (fixed categories or user
 * sizes), then menu9 (sizes in one category). Selection handlers write their result into
 * settingsViewData, and settingsViewData.currentEditPreset is the shared state read to decide
 * which item starts out highlighted. Most list items get OnStackItemSelected first and a specific
 * handler second, so both run on one click in that order.
 */
#define DEBUG_OFF
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using System.Security.Cryptography;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    // BRIEF
    // the settings view handles all the display for the menu of the device
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        #region settings scan callbacks
        /// <summary>
        /// Builds the top paper-size list in menu7. Its back button returns to menu6. The Auto,
        /// auto-size-to-fixed-width and full-width options are always added, while the Fixed and
        /// User entries depend on the flags from PaperSizesInfo.
        /// </summary>
        private void OnShowScanPaperSizeTypeList(object sender, RoutedEventArgs e)
        {

            // A new ListMenuView is created on every call, so the list is rebuilt from current
            // data each time it opens.
            menu7 = new ListMenuView("PAPER_SIZE");
            (menu7 as ListMenuView).title.Text = Properties.Resources.PaperSizeString;
            (menu7 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu7 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu6;

            var playclient = (App)App.Current;

            // add the auto paper size option
            MenuSelection2 autopapersizeoption = new MenuSelection2();
            autopapersizeoption.title.Text = Properties.Resources.AutoString;
            (menu7 as ListMenuView).scrollerPanel.Children.Add(autopapersizeoption);
            // The highlight of these MenuSelection2 items is handed to BindSelectRect with a
            // property name rather than set through a selected flag, as the MenuSelection lists
            // further down do.
            BindSelectRect(autopapersizeoption.selectRect, "AutoActive");
            // These three options share OnScanSizeSelected2 and, unlike the deeper lists, get no
            // OnStackItemSelected handler.
            autopapersizeoption.hitButton.Click += OnScanSizeSelected2;


            // add the auto size to fixed width option
            MenuSelection2 autopapersizefixedoption = new MenuSelection2();
            autopapersizefixedoption.title.Text = Properties.Resources.AutoSizetoFixedWidthString;
            BindSelectRect(autopapersizefixedoption.selectRect, "AutoSizeToFixActive");
            (menu7 as ListMenuView).scrollerPanel.Children.Add(autopapersizefixedoption);
            autopapersizefixedoption.hitButton.Click += OnScanSizeSelected2;

            // add the full width option
            MenuSelection2 fullpapersizeoption = new MenuSelection2();
            fullpapersizeoption.title.Text = Properties.Resources.FullWidthString;
            (menu7 as ListMenuView).scrollerPanel.Children.Add(fullpapersizeoption);
            BindSelectRect(fullpapersizeoption.selectRect, "FullWidthActive");
            fullpapersizeoption.hitButton.Click += OnScanSizeSelected2;


            // FIXED SIZES
            // setup however many options there are for fixed rectangular sizes

            bool iso, ansi, arch, user, jisb;
            // The out arguments run iso, ansi, arch, jisb, user, which is not the order of the
            // declaration above. Swapping jisb and user here would show the wrong entries.
            playclient.PaperSizesInfo(out iso, out ansi, out arch, out jisb, out user);

            // One enabled category is enough to show the Fixed entry. For example, with only jisb
            // true it still appears, and OnFixedScanPaperSize then lists JIS B alone.
            if (iso || ansi || arch || jisb)
            {
                MenuSelection2 papersizetypeoption = new MenuSelection2();
                // The title is passed to BindTextBlock with fixedPaperString instead of being
                // given fixed resource text like the three options above.
                BindTextBlock(papersizetypeoption.title, "fixedPaperString");
                // The onward arrow marks entries that open a further list instead of choosing a
                // size directly.
                papersizetypeoption.OnwardArrow.Visibility = Visibility.Visible;
                (menu7 as ListMenuView).scrollerPanel.Children.Add(papersizetypeoption);
                BindSelectRect(papersizetypeoption.selectRect, "FixedActive");
                papersizetypeoption.hitButton.Click += OnFixedScanPaperSize;
            }

            // user defined menu item
            if(user)
            {
                // Added only when PaperSizesInfo reports user sizes. A tap opens menu8 with the
                // user-defined list.
                MenuSelection2 papersizetypeoption = new MenuSelection2();
                BindTextBlock(papersizetypeoption.title, "userPaperString");
                papersizetypeoption.OnwardArrow.Visibility = Visibility.Visible;
                (menu7 as ListMenuView).scrollerPanel.Children.Add(papersizetypeoption);
                BindSelectRect(papersizetypeoption.selectRect, "UserSizeActive");
                papersizetypeoption.hitButton.Click += OnUserScanPaperSizeSelected;
            }

            SlideLeft(menu7);

        }
        /// <summary>
        /// Lists user-defined sizes in menu8. Its back button goes to menu7.
        /// </summary>
        private void OnUserScanPaperSizeSelected(object sender, RoutedEventArgs e)
        {
            var playclient = (App)App.Current;
            // Of the six GetPaperSizeList flags, only the sixth is set here. The category handlers
            // below set the second (ISO), third (ANSI), fourth (ARCH) and fifth (JIS), and every
            // call in this file passes false as the first flag.
            List<PaperSizesList.PaperSizes> paperList = playclient.GetPaperSizeList(false, false, false, false,false,true);

            menu8 = new ListMenuView("PAPER_SIZE");
            (menu8 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu8 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu7;
            (menu8 as ListMenuView).title.Text = Properties.Resources.PaperSizeString + " (" + Properties.Resources.UserString + ")";

            // An empty list still produces menu8 and slides it in, with no items.
            for (int scancount = 0; scancount < paperList.Count; scancount++)
            {
                MenuSelection newStackScanPaperSizeItem = new MenuSelection();
                newStackScanPaperSizeItem.title.Text = paperList[scancount].getPaperName();

                // The initial highlight compares paperRef with the preset's paperSize, not names.
                // If no entry matches, nothing starts selected.
                if (paperList[scancount].paperRef == settingsViewData.currentEditPreset.paperSize)
                {
                    newStackScanPaperSizeItem.selected = true;
                }
                newStackScanPaperSizeItem.hitButton.Click += OnStackItemSelected;
                // Runs after OnStackItemSelected because handlers on the same button run in the
                // order they were added.
                newStackScanPaperSizeItem.hitButton.Click += OnScanSizeSelected;


                (menu8 as ListMenuView).scrollerPanel.Children.Add(newStackScanPaperSizeItem);
            }

            SlideLeft(menu8);

        }
        /// <summary>
        /// Records the tapped size for items in the menu8 and menu9 lists. The sender is mapped
        /// back to its MenuSelection, and when that lookup gives null, paperSizeString is left
        /// unchanged.
        /// </summary>
        private void OnScanSizeSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection selection = GetMenuSelectionFromButton(sender);

            if(selection != null)
            {
                // What is stored is the displayed title text. The preset's paperSize is not
                // written in this handler.
                settingsViewData.paperSizeString = selection.title.Text;
            }
        }

        /// <summary>
        /// Builds menu8 with one entry for each enabled fixed category. The flags are read again at
        /// tap time rather than reused from when menu7 was built. Each entry opens its own menu9
        /// list.
        /// </summary>
        private void OnFixedScanPaperSize(object sender, RoutedEventArgs e)
        {
            menu8 = new ListMenuView("PAPER_SIZE");
            (menu8 as ListMenuView).title.Text = Properties.Resources.PaperSizeString + " (" + Properties.Resources.FixedString + ")";

            // this produces a list of the availble paper size types,
            // used for the on screen menu to lists things
            // Only displays paper size types that are enabled in the system

            var playclient = (App)App.Current;

            bool iso, ansi, arch, user, jisb;
            // Same out-argument order as in OnShowScanPaperSizeTypeList: jisb comes before user.
            playclient.PaperSizesInfo(out iso, out ansi, out arch, out jisb, out user);

            (menu8 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu8 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu7;

            // The four category blocks below share one pattern: a bound title, an onward arrow, a
            // bound highlight and a handler that builds menu9.
            if (iso)
            {
                // ISO
                MenuSelection2 papersizetype = new MenuSelection2();
                BindTextBlock(papersizetype.title, "ISOPaperName");
                papersizetype.OnwardArrow.Visibility = Visibility.Visible;
                BindSelectRect(papersizetype.selectRect , "ISOActive");
                // Opens the ISO size list in menu9.
                papersizetype.hitButton.Click += OnIsoScanSizeSelected;
                (menu8 as ListMenuView).scrollerPanel.Children.Add(papersizetype);
            }

            if (ansi)
            {
                // ANSI
                MenuSelection2 papersizetype = new MenuSelection2();
                BindTextBlock(papersizetype.title, "ANSIPaperName");
                papersizetype.OnwardArrow.Visibility = Visibility.Visible;
                BindSelectRect(papersizetype.selectRect, "ANSIActive");
                // Opens the ANSI size list in menu9.
                papersizetype.hitButton.Click += OnAnsiScanSizeSelected;
                (menu8 as ListMenuView).scrollerPanel.Children.Add(papersizetype);
            }

            if (arch)
            {
                // ARCH
                MenuSelection2 papersizetype = new MenuSelection2();
                BindTextBlock(papersizetype.title, "ARCHPaperName");
                papersizetype.OnwardArrow.Visibility = Visibility.Visible;
                BindSelectRect(papersizetype.selectRect, "ARCHActive");
                // Opens the ARCH size list in menu9.
                papersizetype.hitButton.Click += OnArchScanSizeSelected;
                (menu8 as ListMenuView).scrollerPanel.Children.Add(papersizetype);
            }

            if (jisb)
            {
                // JIS B
                MenuSelection2 papersizetype = new MenuSelection2();
                BindTextBlock(papersizetype.title, "JISBPaperName");
                papersizetype.OnwardArrow.Visibility = Visibility.Visible;
                BindSelectRect(papersizetype.selectRect, "JISActive");
                // Opens the JIS B size list in menu9.
                papersizetype.hitButton.Click += OnJISScanSizeSelected;
                (menu8 as ListMenuView).scrollerPanel.Children.Add(papersizetype);
            }

            SlideLeft(menu8);
        }

        /// <summary>
        /// Lists the enabled JIS sizes in menu9, with the back button returning to menu8. Only the
        /// fifth GetPaperSizeList flag is set.
        /// </summary>
        private void OnJISScanSizeSelected(object sender, RoutedEventArgs e)
        {
            menu9 = new ListMenuView("PAPER_SIZE");
            (menu9 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu9 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu8;
            (menu9 as ListMenuView).title.Text = Properties.Resources.PaperSizeString + " (JIS)";

            // produces a list of the paper sizes in this category
            // Only displays paper sizes that are enabled in the system

            var playclient = (App)App.Current;
            List<PaperSizesList.PaperSizes> paperList = playclient.GetPaperSizeList(false, false, false, false,true,false);

            for (int scancount = 0; scancount < paperList.Count; scancount++)
            {
                // itemise
                MenuSelection newStackScanPaperSizeItem = new MenuSelection();
                newStackScanPaperSizeItem.title.Text = paperList[scancount].getPaperName();

                // Highlights the entry whose paperRef equals the preset's current paperSize. The
                // same check is used in each category list.
                if (paperList[scancount].paperRef == settingsViewData.currentEditPreset.paperSize)
                {
                    newStackScanPaperSizeItem.selected = true;
                }
                newStackScanPaperSizeItem.hitButton.Click += OnStackItemSelected;
                // Both handlers run in order. The second stores the tapped title in
                // paperSizeString.
                newStackScanPaperSizeItem.hitButton.Click += OnScanSizeSelected;


                (menu9 as ListMenuView).scrollerPanel.Children.Add(newStackScanPaperSizeItem);
            }

            SlideLeft(menu9);
        }
        /// <summary>
        /// Lists the enabled ARCH sizes in menu9 using the fourth GetPaperSizeList flag. Otherwise
        /// it matches OnJISScanSizeSelected.
        /// </summary>
        private void OnArchScanSizeSelected(object sender, RoutedEventArgs e)
        {
            var playclient = (App)App.Current;
            List<PaperSizesList.PaperSizes> paperList = playclient.GetPaperSizeList(false, false, false, true, false, false);

            menu9 = new ListMenuView("PAPER_SIZE");
            (menu9 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu9 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu8;
            (menu9 as ListMenuView).title.Text = Properties.Resources.PaperSizeString + " (ARCH)";

            for (int scancount = 0; scancount < paperList.Count; scancount++)
            {
                MenuSelection newStackScanPaperSizeItem = new MenuSelection();
                newStackScanPaperSizeItem.title.Text = paperList[scancount].getPaperName();

                if (paperList[scancount].paperRef == settingsViewData.currentEditPreset.paperSize)
                {
                    newStackScanPaperSizeItem.selected = true;
                }
                newStackScanPaperSizeItem.hitButton.Click += OnStackItemSelected;
                newStackScanPaperSizeItem.hitButton.Click += OnScanSizeSelected;


                (menu9 as ListMenuView).scrollerPanel.Children.Add(newStackScanPaperSizeItem);
            }

            SlideLeft(menu9);
        }
        /// <summary>
        /// Lists the enabled ANSI sizes in menu9 using the third GetPaperSizeList flag, with the
        /// same item wiring as the other category lists.
        /// </summary>
        private void OnAnsiScanSizeSelected(object sender, RoutedEventArgs e)
        {
            var playclient = (App)App.Current;
            List<PaperSizesList.PaperSizes> paperList = playclient.GetPaperSizeList(false, false, true, false, false, false);

            menu9 = new ListMenuView("PAPER_SIZE");
            (menu9 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu9 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu8;
            (menu9 as ListMenuView).title.Text = Properties.Resources.PaperSizeString + " (ANSI)";

            for (int scancount = 0; scancount < paperList.Count; scancount++)
            {
                MenuSelection newStackScanPaperSizeItem = new MenuSelection();
                newStackScanPaperSizeItem.title.Text = paperList[scancount].getPaperName();

                if (paperList[scancount].paperRef == settingsViewData.currentEditPreset.paperSize)
                {
                    newStackScanPaperSizeItem.selected = true;
                }
                newStackScanPaperSizeItem.hitButton.Click += OnStackItemSelected;
                newStackScanPaperSizeItem.hitButton.Click += OnScanSizeSelected;


                (menu9 as ListMenuView).scrollerPanel.Children.Add(newStackScanPaperSizeItem);
            }

            SlideLeft(menu9);
        }
        /// <summary>
        /// Lists the enabled ISO sizes in menu9 using the second GetPaperSizeList flag, with the
        /// same item wiring as the other category lists.
        /// </summary>
        private void OnIsoScanSizeSelected(object sender, RoutedEventArgs e)
        {
            var playclient = (App)App.Current;
            List<PaperSizesList.PaperSizes> paperList = playclient.GetPaperSizeList(false, true, false, false, false, false);

            menu9 = new ListMenuView("PAPER_SIZE");
            (menu9 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu9 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu8;
            (menu9 as ListMenuView).title.Text = Properties.Resources.PaperSizeString + " (ISO)";

            for (int scancount = 0; scancount < paperList.Count; scancount++)
            {
                MenuSelection newStackScanPaperSizeItem = new MenuSelection();
                newStackScanPaperSizeItem.title.Text = paperList[scancount].getPaperName();

                if (paperList[scancount].paperRef == settingsViewData.currentEditPreset.paperSize)
                {
                    newStackScanPaperSizeItem.selected = true;
                }
                newStackScanPaperSizeItem.hitButton.Click += OnStackItemSelected;
                newStackScanPaperSizeItem.hitButton.Click += OnScanSizeSelected;


                (menu9 as ListMenuView).scrollerPanel.Children.Add(newStackScanPaperSizeItem);
            }

            SlideLeft(menu9);
        }


        // just to handle the additional 2 options 
        private void OnScanSizeSelected2(object sender, RoutedEventArgs e)
        {
            // Differs from OnScanSizeSelected only in mapping the sender to a MenuSelection2, the
            // item type used by the three fixed options in menu7.
            MenuSelection2 selection = GetMenuSelectionFromButton2(sender);

            if (selection != null)
            {
                settingsViewData.paperSizeString = selection.title.Text;
            }
        }

        #endregion

        #region callbacks for the presets


        /// <summary>
        /// Each call inverts scanToCloud, so the stored value stays in step with the control only
        /// if this runs exactly once per visible change.
        /// </summary>
        private void OnPresetCloudChanged(object sender, RoutedEventArgs e)
        {
                settingsViewData.currentEditPreset.scanToCloud = !settingsViewData.currentEditPreset.scanToCloud;
        }

        private void OnPresetEmailChanged(object sender, RoutedEventArgs e)
        {
            // Same inversion rule as for scanToCloud, applied to scanToEmail.
            settingsViewData.currentEditPreset.scanToEmail = !settingsViewData.currentEditPreset.scanToEmail;
        }

        // called when timestamp is altered
        private void OnChangePresetFilenameTimeStamp(object sender, RoutedEventArgs e)
        {

            // Inverts scanTimeStampOn on each call, with the same once-per-change rule.
            settingsViewData.currentEditPreset.scanTimeStampOn = !settingsViewData.currentEditPreset.scanTimeStampOn;

        }

        // called when file name prefix changed
        private void OnPresetScanPrefix(object sender, RoutedEventArgs e)
        {
            // menu7 here holds a single TextBox and no list items. The back button returns to
            // menu6.
            menu7 = new ListMenuView("");
            (menu7 as ListMenuView).title.Text = Properties.Resources.FileNamePrefixString;
            (menu7 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu7 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu6;

            TextBox lreset = new TextBox();
            lreset.FontSize = 24;
            // The box starts from the preset's stored prefix, but edits go to
            // settingsViewData.filePrefixStr rather than straight back into the preset.
            lreset.Text = settingsViewData.currentEditPreset.scanFilenamePrefix;
            lreset.TextChanged += OnScanPrefixChanged;
            // OnCharacterCheckKeyDown sees typed input first. OnScanPrefixChanged then filters the
            // whole text after every change, so the stored prefix holds only accepted characters.
            lreset.PreviewTextInput += OnCharacterCheckKeyDown;
            (menu7 as ListMenuView).scrollerPanel.Children.Add(lreset);

            SlideLeft(menu7);
        }



        /// <summary>
        /// Rebuilds the prefix from the TextBox text and keeps only the characters
        /// CheckValidFileChar accepts. For example, if the second of four characters is rejected,
        /// the stored prefix has the other three in order. Empty text gives an empty prefix.
        /// </summary>
        private void OnScanPrefixChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            string temprefix = "";

            var playclient = (App)App.Current;

            for (int i = 0; i < textBox.Text.Length; i++)
            {
                if (playclient.CheckValidFileChar(textBox.Text[i]))
                {
                    temprefix += textBox.Text[i].ToString();
                }
                else // reject the character
                {
                    // Setting Handled does not remove the character from the TextBox. It is only
                    // left out of temprefix.
                    e.Handled = true;
                }
            }

            // Written after every change, including when the result is empty.
            settingsViewData.filePrefixStr = temprefix;
        }




        /// <summary>
        /// Builds the file type list in menu7. The types come from GetFileTypeList for the preset's
        /// colourMode, and the back button returns to menu6.
        /// </summary>
        private void OnPresetFileType(object sender, RoutedEventArgs e)
        {
            // preset filetype list
            menu7 = new ListMenuView("");
            (menu7 as ListMenuView).title.Text = Properties.Resources.FileTypeString;
            (menu7 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu7 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu6;

            List<FileType> itin = new List<FileType>();
            // GetFileTypeList fills itin in place. The list starts empty, so only the returned
            // types are shown.
            pApp.GetFileTypeList(itin, settingsViewData.currentEditPreset.colourMode, true);
            for (int i = 0; i < itin.Count; i++)
            {
                MenuSelection selector = new MenuSelection();
                selector.title.Text = itin[i].name;
                // The match is on display strings: an entry is selected when its name equals the
                // string for the preset's current scanFileType.
                if (selector.title.Text == pApp.GetFileTypeString(settingsViewData.currentEditPreset.scanFileType))
                {
                    selector.selected = true;
                }
                else
                {
                    selector.selected = false;
                }
                selector.hitButton.Click += OnStackItemSelected;
                selector.hitButton.Click += OnChangePresetFileType;
                (menu7 as ListMenuView).scrollerPanel.Children.Add(selector);
            }

            SlideLeft(menu7);
        }

        /// <summary>
        /// Stores the tapped name as presetfileTypeStr and converts it back to the internal type.
        /// This relies on each listed name converting back through GetInternalFileTypeFromString.
        /// There is no null check on the selection here.
        /// </summary>
        private void OnChangePresetFileType(object sender, RoutedEventArgs e)
        {
            MenuSelection selection = GetMenuSelectionFromButton(sender as Button);
            settingsViewData.presetfileTypeStr = selection.title.Text;
            settingsViewData.currentEditPreset.scanFileType = pApp.GetInternalFileTypeFromString(selection.title.Text);
        }


        /// <summary>
        /// Builds the quality list in menu6, one level above the other preset menus in this file,
        /// so the back button returns to menu5. Exactly three fixed items are added: low, standard
        /// and high.
        /// </summary>
        private void OnPresetDefaultQuality(object sender, RoutedEventArgs e)
        {
            // create the new list to view
            menu6 = new ListMenuView("PRESETS");
            (menu6 as ListMenuView).title.Text = Properties.Resources.QualityString;
            (menu6 as ListMenuView).BackButton.Visibility = Visibility.Visible;
            (menu6 as ListMenuView).BackButton.hitButton.Click += OnBackButtonToMenu5;

            MenuSelection newStackScanQualityItem = new MenuSelection();
            newStackScanQualityItem.title.Text = Properties.Resources.QualityLowString;
            newStackScanQualityItem.hitButton.Click += OnStackItemSelected;
            newStackScanQualityItem.hitButton.Click += OnPresetDefaultQualitySelected;

            // Each item is highlighted only when the preset's defaultQuality equals its
            // QUALITY_SETTING value, so at most one starts selected.
            if (settingsViewData.currentEditPreset.defaultQuality == QUALITY_SETTING.QUALITY_LOW)
            {
                newStackScanQualityItem.selected = true;
            }

            (menu6 as ListMenuView).scrollerPanel.Children.Add(newStackScanQualityItem);


            MenuSelection newStackScanQualityItem2 = new MenuSelection();
            newStackScanQualityItem2.title.Text = Properties.Resources.QualityStandardString;
            newStackScanQualityItem2.hitButton.Click += OnStackItemSelected;
            newStackScanQualityItem2.hitButton.Click += OnPresetDefaultQualitySelected;

            if (settingsViewData.currentEditPreset.defaultQuality == QUALITY_SETTING.QUALITY_STANDARD)
            {
                newStackScanQualityItem2.selected = true;
            }

            (menu6 as ListMenuView).scrollerPanel.Children.Add(newStackScanQualityItem2);


            MenuSelection newStackScanQualityItem3 = new MenuSelection();
            newStackScanQualityItem3.title.Text = Properties.Resources.QualityHighString;
            newStackScanQualityItem3.hitButton.Click += OnStackItemSelected;
            newStackScanQualityItem3.hitButton.Click += OnPresetDefaultQualitySelected;

            if (settingsViewData.currentEditPreset.defaultQuality == QUALITY_SETTING.QUALITY_HIGH)
            {
                newStackScanQualityItem3.selected = true;
            }

            (menu6 as ListMenuView).scrollerPanel.Children.Add(newStackScanQualityItem3);

            SlideLeft(menu6);
        }

        /// <summary>
        /// Passes the tapped item's displayed title text to
        /// settingsViewData.OnChangeDefaultPresetQuality, so turning that text back into a quality
        /// value happens there.
        /// </summary>
        private void OnPresetDefaultQualitySelected(object sender, RoutedEventArgs e)
        {
            MenuSelection selection = GetMenuSelectionFromButton(sender);

            settingsViewData.OnChangeDefaultPresetQuality(selection.title.Text);

        }

        #endregion
    }
}
