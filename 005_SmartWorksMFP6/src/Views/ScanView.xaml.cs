/*
 * Builds the settings screens for scanning, copying, copy and archive, FADGI scanning and printing
 * a file, all in one view. Each Build method fills the left-hand menu (menu1) with rows. Tapping a
 * row puts a submenu into the slide panel, held in menu2 and, for deeper levels, menu3 to menu5.
 * Row texts, selection fills and visibilities are bound to one ScanViewData object, so handlers
 * mostly write to it and the bindings repaint the rows. Printer trays, presets, user folders and
 * the multi-folder destination list live on the App object, which handlers read and change
 * directly. The start button's state comes from the preset type and the app's scanner and printer
 * status.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Shapes;
using SmartWorks_MFP6.Controls;
using System.Net.NetworkInformation;

namespace SmartWorks_MFP6.Views
{
    public partial class ScanView : UserControl
    {
        /// <summary>
        /// The left-hand settings menu. Each Build method creates a new one. OnMenu1ItemSelected
        /// clears and sets the highlight across its TopPanel, its scrollerPanel and its
        /// ScrollerTitle header, so only one left-menu row is marked at a time.
        /// </summary>
        MenuView menu1;
        /// <summary>
        /// Slide-panel levels. menu2 is the first submenu, shown with SetFirstMenu; menu3 to menu5
        /// are deeper levels pushed with SlideLeft, and the back buttons slide right to the level
        /// they name. Many handlers cast menu2 back to the view type they expect, so the submenu
        /// opened last decides what those casts find.
        /// </summary>
        UserControl menu2, menu3, menu4, menu5;
        /// <summary>
        /// Holds the completion handler passed to the last slide animation. SlideLeft and
        /// SlideRight set it just before starting each animation.
        /// </summary>
        EventHandler storyBoardComplete;
        /// <summary>
        /// The single binding source for the view. Every Bind helper points at this object, so
        /// handlers change row texts, fills and visibilities by writing its properties rather than
        /// touching the controls.
        /// </summary>
        ScanViewData scanViewData = new ScanViewData();
        /// <summary>
        /// One flag per page of a multipage print file, where true means the page is printed. The
        /// PageSelector rows receive this same array by reference, and SetPrintPageList hands it to
        /// the app after each bulk change.
        /// </summary>
        public bool[] pageOnArray;
        /// <summary>
        /// Created only when the media list offers the auto roll switch, and null until then.
        /// OnMediaSelected checks it before turning the switch off, because a printer whose trays
        /// differ never gets one.
        /// </summary>
        MenuSelectionSwitch autoRollSwitch = null;
        /// <summary>
        /// Kept as fields so OnPresetChanged can push preset values into them after any preset
        /// change. Each is null until a build that adds it runs, and OnPresetChanged skips the null
        /// ones.
        /// </summary>
        MenuSelectionSwitch autoRotateSwitch, autoCropSwitch;
        /// <summary>
        /// Scale-by-paper state. The first and third fields are the current from and to papers, and
        /// the "last" fields are the pair saved by KeepPaperGroup for the back button. Null means
        /// no paper is chosen on that side.
        /// </summary>
        public PAPER_SIZE_REF? fromScalePaper, lastfromScalePaper, toScalePaper, lasttoScalePaper;
        /// <summary>
        /// Groups of the papers above. A scale is computed only when the from and to groups match;
        /// choosing a paper from another group clears the opposite side.
        /// </summary>
        public PAPER_GROUP_REF? fromScalePaperGroup, lastfromScalePaperGroup, toScalePaperGroup, lasttoScalePaperGroup;
        /// <summary>
        /// Same pattern as the other switch fields: each is created by the builds that show it, and
        /// OnPresetChanged sets it from the matching preset flag whenever it is not null.
        /// </summary>
        MenuSelectionSwitch fineDetailSwitch, timeStampSwitch, emailSwitch, cloudSwitch;
        /// <summary>
        /// The cloud service row, created together with the cloud switch. It is shown or hidden
        /// through the cloudSelectVis binding, which OnPresetChanged sets from the preset.
        /// </summary>
        MenuSelection cloudSelection = null;

        /// <summary>
        /// Brushes are read from resources now, and again on each theme change, because
        /// scanViewData hands them to the selection rectangles.
        /// </summary>
        public ScanView()
        {
            // InitializeComponent must come first, because it creates BackButton, scanControl,
            // menuSlide, LHSMenu and the other named parts that the lines below and every Build
            // method use.
            InitializeComponent();
            scanViewData.on = (SolidColorBrush)this.FindResource("ItemSelectedColour");
            scanViewData.off = (SolidColorBrush)this.FindResource("ItemUnSelectedColour");
            // The shared back button is relabelled as the home button. Its click runs
            // HomeButton_Click, which clears the per-visit job state and may offer to save a
            // custom preset before returning to the home screen.
            this.BackButton.contentControl1.Content = "HOME";
            BackButton.hitButton.Click += new RoutedEventHandler(HomeButton_Click);

            // The view subscribes to the app's preset and theme events here.
            App app = ((App)Application.Current);
            // OnPresetChanged runs on the app's preset event as well as after local preset
            // changes. It re-syncs only the switches that exist and clears any scale-by-paper
            // pair.
            app.ChangePresetEvent += OnPresetChanged;
            app.ChangeThemeEvent += OnThemeChange;

            // The start button inside the scan control forwards each tap to the app's OnGoButton.
            // Whether the button is enabled at all is decided separately by SetStartButton.
            this.scanControl.goButton.hitButton.Click += new RoutedEventHandler(OnGoButton);
        }

        /// <summary>
        /// Runs on the app's theme event. The two brushes are looked up again on this control, so
        /// the resources in force after the theme change decide the colours that scanViewData hands
        /// out.
        /// </summary>
        private void OnThemeChange()
        {
            scanViewData.on = (SolidColorBrush)this.FindResource("ItemSelectedColour");
            scanViewData.off = (SolidColorBrush)this.FindResource("ItemUnSelectedColour");
        }

        /// <summary>
        /// Builds the print-file screen. The file row and the printer media row go at the top, then
        /// either a pages row or a preview switch, followed by copies, position, quality, scale and
        /// auto-rotate. A blank view fills the slide panel at the start.
        /// </summary>
        public void BuildPrintFile(string fileName)
        {
            title.Text = Properties.Resources.PrintString;

            menu1 = new MenuView();
            // BlankMenuView is only a placeholder; menuSlide.Init receives it below, so the slide
            // panel shows nothing until a row is tapped.
            menu2 = new BlankMenuView(); ;
            menu1.ScrollerTitle.ResetPreset.contentControl1.Content = "RESET_SMALL";
            menu1.ScrollerTitle.ResetPreset.hitButton.Click += new RoutedEventHandler(OnResetPreset);
            // The reset button is shown or hidden by binding it to resetVis, so scanViewData
            // decides when it appears rather than this method.
            BindUserControlVisability(menu1.ScrollerTitle.ResetPreset, "resetVis");

            // A null or empty name leaves printFileNameString as it stands at this point, so the
            // file row shows whatever name scanViewData already held.
            if (string.IsNullOrEmpty(fileName) == false)
            {
                scanViewData.printFileNameString = fileName;
            }
            MenuSelection filemmss = new MenuSelection();
            // The row's text is bound to printFileNameString, so OnSelectPrintFile only has to
            // write the new path and the row updates itself.
            BindTextBlock(filemmss.title, "printFileNameString");
            filemmss.hitButton.Click += new RoutedEventHandler(OnSelectPrintFile);
            menu1.TopPanel.Children.Add(filemmss);

            App app = ((App)Application.Current);

            MenuSelection pmss = new MenuSelection();
            pmss.title.Text = Properties.Resources.PrinterMediaString;
            pmss.hitButton.Click += new RoutedEventHandler(OnPrinterMedia);
            // Two handlers on one click run in the order they were added. OnPrinterMedia first
            // builds and shows the media submenu, then OnMenu1ItemSelected moves the left-menu
            // highlight onto this row.
            pmss.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            menu1.TopPanel.Children.Add(pmss);

            menuSlide.Init(menu2);
            scanViewData.Init();
            menu1.ScrollerTitle.title.Text = Properties.Resources.PrintSettingsString;

            // For multipage files preview is forced off. A pages menu replaces the preview switch.
            if (app.fileopenForPrintIsMultipage == true)
            {
                scanViewData.previewOn = false;
                MenuSelection msPage = new MenuSelection();
                msPage.hitButton.Click += new RoutedEventHandler(OnShowPages);
                // The pages row uses OnStackItemSelected rather than OnMenu1ItemSelected, so its
                // mark is set only among the rows of scrollerPanel.
                msPage.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                msPage.title.Text = Properties.Resources.PagesString;
                // The pages row goes into scrollerPanel ahead of the rows that AddCopies and the
                // other Add calls append below, so it is listed first.
                menu1.scrollerPanel.Children.Add(msPage);

                // When the page count is unknown (0 or less), two pages are assumed. Every page
                // starts selected, and the list is passed to the app straight away.
                if (app.fileopenForPrintNumPages > 0)
                {
                    pageOnArray = new bool[app.fileopenForPrintNumPages];
                }
                else
                {
                    pageOnArray = new bool[2];         // if we do not know the number of pages
                }
                for (int i = 0; i < pageOnArray.Length; i++)      // fill in all of the pages with a true value 
                {
                    pageOnArray[i] = true;
                }
                app.SetPrintPageList(pageOnArray);
            }
            else
            {
                // Single-page files get a preview switch in TopPanel in place of the pages row.
                // Its starting state is scanViewData.previewOn.
                AddPreviewSwitch();
            }
            // The remaining rows are appended to scrollerPanel in this order, which is the order
            // in which they are shown.
            AddCopies();
            AddPrintPostion();
            AddQualitySelection();
            AddPrintScale();
            AddAutoRotate();
            // The finished menu is attached last, after every row exists. BuildScanToPrint
            // attaches its menu before adding the rows.
            LHSMenu.Child = menu1;
        }

        /// <summary>
        /// Rebuilds the pages submenu each time it opens, with one PageSelector per entry of
        /// pageOnArray, so the ticks always reflect the array's current contents.
        /// </summary>
        private void OnShowPages(object sender, RoutedEventArgs e)
        {
            menu2 = new GraphicMenuView("PAGES");
            GraphicMenuView glv = menu2 as GraphicMenuView;

            // Select all and deselect all change both the rows of this view and the array. Those
            // handlers find the view again through menu2.
            glv.SelectAllButton.hitButton.Click += new RoutedEventHandler(OnSelectAllPages);
            glv.DeselectAllButton.hitButton.Click += new RoutedEventHandler(OnDeselectAllPages);

            // With 3 pages the loop creates selectors 0, 1 and 2, each seeded from its own array
            // entry.
            for (int i = 0; i < pageOnArray.Length; i++)
            {
                // Each selector gets the shared page array by reference, so ticking a page writes
                // straight into pageOnArray.
                PageSelector p = new PageSelector(i, pageOnArray[i], ref pageOnArray);
                glv.scrollerPanel.Children.Add(p);
            }

            // The new view is shown as the first level of the slide panel, replacing whatever
            // submenu was there.
            menuSlide.SetFirstMenu(menu2);
        }

        private void OnDeselectAllPages(object sender, RoutedEventArgs e)
        {
            // menu2 is a GraphicMenuView only while the pages submenu is the one opened last;
            // otherwise the cast gives null and only the app call below runs.
            GraphicMenuView glv = menu2 as GraphicMenuView;

            if (glv != null)
            {
                // The panel holds only the PageSelector rows that OnShowPages added, so each child
                // can be taken as one.
                foreach (PageSelector p in glv.scrollerPanel.Children)
                {
                    // Clearing each checkbox keeps the visible ticks in step with the array, which
                    // is cleared just below.
                    p.pageCheck.IsChecked = false;
                }
                // The checkboxes and the array are changed only when the pages view is open. The
                // list is sent to the app in every case.
                for (int i = 0; i < pageOnArray.Length; i++)
                {
                    pageOnArray[i] = false;
                }
            }
            App app = ((App)Application.Current); app.SetPrintPageList(pageOnArray);
        }

        /// <summary>
        /// Mirror of OnDeselectAllPages that ticks every page. With a 5-page file, all five
        /// checkboxes and all five array entries become true, and then the full list is sent to the
        /// app.
        /// </summary>
        private void OnSelectAllPages(object sender, RoutedEventArgs e)
        {
            GraphicMenuView glv = menu2 as GraphicMenuView;
            if (glv != null)
            {
                foreach (PageSelector p in glv.scrollerPanel.Children)
                {
                    p.pageCheck.IsChecked = true;
                }
                for (int i = 0; i < pageOnArray.Length; i++)
                {
                    pageOnArray[i] = true;
                }
            }
            App app = ((App)Application.Current); app.SetPrintPageList(pageOnArray);
        }

        #region Printer Media

        /// <summary>
        /// Opens the media submenu. The new ListMenuViewPrinterMedia is stored in menu2 before the
        /// list is built, because SetAutoMediaListSections, which runs during the build, finds the
        /// list only through menu2.
        /// </summary>
        private void OnPrinterMedia(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            menu2 = new ListMenuViewPrinterMedia("PRINT");
            ListMenuViewPrinterMedia lmv = menu2 as ListMenuViewPrinterMedia;
            // The tray rows are filled by BuildPrinterMediaList before the view is shown, so the
            // submenu appears complete.
            lmv.mediaTitle.Text = Properties.Resources.MediaString;
            BuildPrinterMediaList(lmv);
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Fills the media view with one row per readable tray, an optional auto roll switch and a
        /// refresh button at the end. Tray data comes from the app, and pInfo holds the tray in use
        /// and the auto-select setting that the rows are marked from.
        /// </summary>
        private void BuildPrinterMediaList(ListMenuViewPrinterMedia lmv)
        {
            // The panel is cleared first so the refresh button can call this again on the same
            // view without doubling the rows.
            lmv.scrollerPanel.Children.Clear();
            App app = ((App)Application.Current);
            PrinterInfo pInfo = app.GetCurrentPrinterInfo();

            // The printer timer is stopped while media info is read and restarted before the
            // method returns. Refresh is skipped when PrinterTimerStop reports false.
            bool isStopped = app.PrinterTimerStop();

            // Media details are read only while the printer is online. The "retrieve media" button
            // is added even when it is offline, so the user can retry.
            if (app.printerStatus.currentPrinterStatus == PRINTERSTATUS.PRINTER_ON_LINE)
            {
                // On this path the media is re-read when PrinterTimerStop returned false.
                // OnUpdatePrinterMedia tests the opposite value before it re-reads, and then calls
                // this method as well.
                if (isStopped == false)
                {
                    app.UpdatePrintMediaInfo();
                }

                // A tray count below 1 adds no tray rows and no auto roll switch, so only the
                // refresh button follows.
                int numberOfPrintTrays = app.GetNumberOfPrintTrays();
                List<string> mediaInfoList = new List<string>();

                if (numberOfPrintTrays >= 1)
                {
                    for (int i = 0; i < numberOfPrintTrays; i++)
                    {
                        // These are declared inside the loop, so each tray starts from empty text
                        // and a zero width and never reuses the previous tray's values.
                        string mediaInfo = "";
                        double width = 0.0;
                        string mediaTitleStr = "";
                        // A tray whose media string cannot be read is skipped: it gets no row and
                        // is left out of the comparison for auto roll.
                        if (app.GetCurrentPrintMediaStr(i, ref mediaInfo) == true)
                        {
                            MenuSelection ms = new MenuSelection();

                            mediaTitleStr = mediaInfo;
                            // Only readable trays feed mediaInfoList, so the equality check
                            // further down compares just those trays.
                            mediaInfoList.Add(mediaInfo);
                            string sizeTitle = Properties.Resources.InchesString;
                            // When the width cannot be read, the title stays as the media string
                            // alone, with no size in brackets.
                            if (app.GetCurrentMediaWidthInches(i, ref width) == true)
                            {
                                // Widths are reported in inches. For mm they are converted at 25.4
                                // mm per inch, so 36 in shows as 914.4 mm. A zero width stays in
                                // inches.
                                if (width != 0 && app.GetUsesMM() == true) // check to see if MM
                                {
                                    sizeTitle = Properties.Resources.mmString;
                                    width = width * 25.4;
                                }

                                // The double is joined to the text with the current culture's
                                // default number format. A 36-inch roll in a mm setup becomes
                                // 914.4 and shows with the mm text; a comma may appear in place of
                                // the point in some cultures.
                                mediaTitleStr = mediaTitleStr + " (" + width + sizeTitle + ")";
                            }


                            // The tray in use is marked selected, and its output tray choices are
                            // shown.
                            if (i == pInfo.trayNumber)
                            {
                                // trayNumber is compared with the tray index i, not with the row's
                                // position in the panel.
                                ms.selected = true;
                                // Runs only for the tray in use and fills the output tray section
                                // for it. OnMediaSelected calls it again when the tray changes.
                                ShowOututTrayInfo(lmv);
                            }

                            ms.title.Text = mediaTitleStr;
                            // The tray index is stored as text, and OnMediaSelected parses it back
                            // into trayNumber.
                            ms.dataTextStr = i.ToString();
                            // OnStackItemSelected runs first and moves the mark onto this row,
                            // then OnMediaSelected records the tray number and ends auto
                            // selection.
                            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                            ms.hitButton.Click += new RoutedEventHandler(OnMediaSelected);
                            lmv.scrollerPanel.Children.Add(ms);
                        }
                    }
                    // Auto roll select is offered only when there are two or more trays and they
                    // all report the same media string. In every other case the select-by-media
                    // setting is forced off.
                    bool allEqual = true;
                    // Example: two trays both reporting "Plain" keep allEqual true; "Plain" and
                    // "Photo" set it false; a single readable tray sets it false through the else
                    // branch.
                    if (mediaInfoList.Count > 1)
                    {
                        string firstVal = mediaInfoList[0];
                        for (int i = 0; i < mediaInfoList.Count; i++)
                        {
                            // The loop starts at 0, so the first entry is compared with itself,
                            // which never clears the flag; the result is the same as starting at
                            // 1.
                            if (mediaInfoList[i] != firstVal)
                            {
                                allEqual = false;
                            }
                        }
                    }
                    else
                    {
                        allEqual = false;
                    }
                    if (allEqual == true)
                    {
                        autoRollSwitch = new MenuSelectionSwitch();
                        autoRollSwitch.SetTitleText(Properties.Resources.AutoRollSelectString + ": ", 320);
                        // The switch starts from the printer's stored auto-select setting, so
                        // reopening the menu shows the choice made last time.
                        if (pInfo.selectByMediaType == true)
                        {
                            autoRollSwitch.SetSwitch(true);
                        }
                        else
                        {
                            autoRollSwitch.SetSwitch(false);
                        }
                        autoRollSwitch.hitButton.Click += new RoutedEventHandler(OnAutoRollSwitch);
                        lmv.scrollerPanel.Children.Add(autoRollSwitch);
                    }
                    else
                    {
                        pInfo.selectByMediaType = false;
                    }

                    // This syncs the selection marks with the auto setting.
                    // SetAutoMediaListSections finds the list through menu2, so menu2 must already
                    // be this media view.
                    SetAutoMediaListSections(pInfo.selectByMediaType);
                }
            }

            // The refresh button is built on every path and added as the last child of the panel,
            // after the tray rows and the switch.
            MenuSelection2 updateButton = new MenuSelection2();
            updateButton.title.Text = Properties.Resources.RetrieveMediaInfoString;
            // The two handlers run in this order: OnSelectPrinterMedia marks the button through
            // the dispatcher, then OnUpdatePrinterMedia re-reads the media and rebuilds this list.
            updateButton.hitButton.Click += new RoutedEventHandler(OnSelectPrinterMedia);
            updateButton.hitButton.Click += new RoutedEventHandler(OnUpdatePrinterMedia);
            // The timer is restarted here whatever PrinterTimerStop returned above, so each build
            // leaves it running.
            app.PrinterTimerStart();
            lmv.scrollerPanel.Children.Add(updateButton);

        }

        /// <summary>
        /// Rebuilds the output tray section for the input tray in app.currentPrinterInfo. It starts
        /// hidden and empty, and the AUTO, TOP and FRONT rows are added only when the printer
        /// allows the top tray for that input tray.
        /// </summary>
        private void ShowOututTrayInfo(ListMenuViewPrinterMedia lmv)
        {
            // The panel is cleared on every call, because OnMediaSelected calls this again each
            // time the input tray changes.
            lmv.trayPanel.Children.Clear();
            lmv.OutTray.Visibility = Visibility.Hidden;


            App app = ((App)Application.Current);
            // The output tray choice is shown only when the printer has output trays and the
            // selected input tray's media may go to the top tray. Otherwise the section stays
            // hidden.
            if (app.currentPrinterInfo.printerHasOutputTrays == true && TaltaDor.MfpPrinter_GetMediaAllowedToTopTray(app.currentPrinterInfo.trayNumber) == true)
            {
                lmv.OutputTrayTitle.Text = Properties.Resources.OutputTrayString;
                lmv.OutTray.Visibility = Visibility.Visible;

                MenuSelection tray = new MenuSelection();
                tray = new MenuSelection();
                // The tags AUTO, TOP and FRONT map to outTray 0, 1 and 2 in OnOutTraySelected. The
                // selection marks here use the same numbers.
                tray.dataTextStr = "AUTO";
                tray.title.Text = Properties.Resources.AutoString;
                // Each row is marked when outTray holds its number, so at most one of the three
                // rows starts selected; any other value marks none.
                if (app.currentPrinterInfo.outTray == 0)
                {
                    tray.selected = true;
                }
                tray.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                tray.hitButton.Click += new RoutedEventHandler(OnOutTraySelected);

                lmv.trayPanel.Children.Add(tray);

                tray = new MenuSelection();
                tray.title.Text = Properties.Resources.TopTrayString;
                tray.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                tray.hitButton.Click += new RoutedEventHandler(OnOutTraySelected);
                if (app.currentPrinterInfo.outTray == 1)
                {
                    tray.selected = true;
                }
                // The tag is set after the click handlers are attached. It is read only when a
                // click happens, so the order does not matter.
                tray.dataTextStr = "TOP";
                lmv.trayPanel.Children.Add(tray);

                tray = new MenuSelection();
                tray.title.Text = Properties.Resources.FrontTrayString;
                tray.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                tray.hitButton.Click += new RoutedEventHandler(OnOutTraySelected);
                if (app.currentPrinterInfo.outTray == 2)
                {
                    tray.selected = true;
                }
                tray.dataTextStr = "FRONT";
                lmv.trayPanel.Children.Add(tray);
            }
        }

        /// <summary>
        /// Maps the tapped row's tag to outTray. A tag outside the three known ones falls to the
        /// default case and leaves outTray unchanged.
        /// </summary>
        private void OnOutTraySelected(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                switch (ms.dataTextStr)
                {
                    case "AUTO":
                        {
                            app.currentPrinterInfo.outTray = 0;
                            break;
                        }
                    case "TOP":
                        {
                            app.currentPrinterInfo.outTray = 1;
                            break;
                        }
                    case "FRONT":
                        {
                            app.currentPrinterInfo.outTray = 2;
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Picking a tray by hand always turns auto roll selection off. A tray string that fails to
        /// parse falls back to tray 0.
        /// </summary>
        private void OnMediaSelected(object sender, RoutedEventArgs e)
        {
            // The tray row is found by walking up from the tapped button. Its text tag holds the
            // tray index written by BuildPrinterMediaList.
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            PrinterInfo pInfo = ((App)Application.Current).GetCurrentPrinterInfo();

            if (ms != null)
            {
                // Example: a tag of "2" sets trayNumber to 2; a tag that is not a whole number
                // sets it to 0.
                if (Int32.TryParse(ms.dataTextStr, out int pNum))
                {
                    pInfo.trayNumber = pNum;
                }
                else
                {
                    pInfo.trayNumber = 0;
                }
            }
            pInfo.selectByMediaType = false;
            if (autoRollSwitch != null)
            {
                // The switch is set to off so its display matches the flag cleared just above.
                autoRollSwitch.SetSwitch(false);
            }

            // This climbs to the owning media view to redraw the output-tray section for the new
            // tray.
            System.Windows.DependencyObject Parent = ms.Parent;
            while (!(Parent is ListMenuViewPrinterMedia))
            {
                Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
            }

            ListMenuViewPrinterMedia lmv = Parent as ListMenuViewPrinterMedia;
            if (lmv != null)
            {
                ShowOututTrayInfo(lmv);
            }
        }

        private void OnAutoRollSwitch(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            PrinterInfo pInfo = app.GetCurrentPrinterInfo();

            // The switch's state is copied into selectByMediaType, and SetAutoMediaListSections
            // then makes the row marks follow it.
            if (autoRollSwitch.onSwitch.on == true)
            {
                pInfo.selectByMediaType = true;
            }
            else
            {
                pInfo.selectByMediaType = false;
            }

            SetAutoMediaListSections(pInfo.selectByMediaType);
        }

        /// <summary>
        /// With auto select on, every tray row is marked. Otherwise only the row at trayNumber is
        /// marked. The index counts every child of the panel, not only MenuSelections, so tray rows
        /// must come first in the panel.
        /// </summary>
        private void SetAutoMediaListSections(bool on)
        {
            App app = ((App)Application.Current);
            PrinterInfo pInfo = app.GetCurrentPrinterInfo();
            // menu2 must still be the media view here; the list is reached only through this cast.
            ListMenuViewPrinterMedia lmv = menu2 as ListMenuViewPrinterMedia;
            int i = 0;
            bool foundTray = false;
            foreach (object o in lmv.scrollerPanel.Children)
            {
                MenuSelection ms = o as MenuSelection;
                if (ms != null)
                {
                    if (pInfo.selectByMediaType == true)
                    {
                        ms.selected = true;
                    }
                    else
                    {
                        if (i == pInfo.trayNumber)
                        {
                            ms.selected = true;
                            foundTray = true;
                        }
                        else
                        {
                            ms.selected = false;
                        }
                    }
                }
                i++;
            }
            // If trayNumber matched no row, the first row is marked and trayNumber is reset to 0,
            // so a stale index never survives a rebuild.
            if (pInfo.selectByMediaType == false && foundTray == false)
            {
                if (lmv.scrollerPanel.Children != null)
                {
                    MenuSelection ms = (lmv.scrollerPanel.Children[0] as MenuSelection);
                    if (ms != null)
                    {
                        ms.selected = true;
                    }
                }
                pInfo.trayNumber = 0;
            }
        }

        /// <summary>
        /// The selection is set through the dispatcher so it takes effect on the UI thread.
        /// </summary>
        private void OnSelectPrinterMedia(object sender, RoutedEventArgs e)
        {
            MenuSelection2 ms = GetMenuSelectionFromButton2(sender);
            if (ms != null)
            {
                // Dispatcher.Invoke runs the delegate on the control's thread and waits for it to
                // finish before returning.
                ms.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    ms.selected = true;
                }));
            }
        }

        /// <summary>
        /// The refresh button marks itself busy, re-reads the media and rebuilds the list, then
        /// clears its mark. Media is re-read here only when the timer was running and has just been
        /// stopped.
        /// </summary>
        private void OnUpdatePrinterMedia(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            // menu2 is the open media view, and the same view is rebuilt in place rather than
            // replaced.
            ListMenuViewPrinterMedia lmv = menu2 as ListMenuViewPrinterMedia;

            MenuSelection2 ms = GetMenuSelectionFromButton2(sender);
            if (ms != null)
            {
                // The mark is set on the refresh button before the work and cleared again after
                // it, on both the online and the offline path.
                ms.selected = true;
            }

            // This stops the timer once; BuildPrinterMediaList, called below, stops it again and
            // restarts it at its end.
            bool isStopped = app.PrinterTimerStop();

            if (app.printerStatus.currentPrinterStatus == PRINTERSTATUS.PRINTER_ON_LINE)
            {
                if (isStopped == true)
                {
                    app.UpdatePrintMediaInfo();
                }
                BuildPrinterMediaList(lmv);

                ms = GetMenuSelectionFromButton2(sender);
                if (ms != null)
                {
                    ms.selected = false;
                }

                // A modal dialog confirms the update. It has only an OK button.
                MessageDialog mediaInfoUpdatedDialog = new MessageDialog(Properties.Resources.MediaInfoUpdatedString, true)
                {
                    title = { Text = Properties.Resources.MediaInfoUpdatedString },
                    okButton = { title = { Text = Properties.Resources.OkString } },
                    cancelButton = { Visibility = Visibility.Collapsed }
                };
                mediaInfoUpdatedDialog.ShowDialog();
            }
            else
            {
                // Offline, no rebuild runs to restart the timer, so it is restarted here directly.
                app.PrinterTimerStart();
                if (ms != null)
                {
                    ms.selected = false;
                }
            }
        }

        #endregion

        /// <summary>
        /// Only when OpenFile returns true is the file path replaced; otherwise the name already
        /// shown is kept.
        /// </summary>
        private void OnSelectPrintFile(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            if (app.OpenFile(true) == true)
            {
                scanViewData.printFileNameString = app.GetOpenFilePath();
            }
        }

        /// <summary>
        /// The switch starts from scanViewData.previewOn, and each tap flips that flag through
        /// OnPreviewForPrintFileSwitch.
        /// </summary>
        private void AddPreviewSwitch()
        {
            MenuSelectionSwitch previewSwitch = new MenuSelectionSwitch();
            previewSwitch.SetTitleText(Properties.Resources.PreviewString + ": ", 320);
            previewSwitch.SetSwitch(scanViewData.previewOn);
            previewSwitch.hitButton.Click += new RoutedEventHandler(OnPreviewForPrintFileSwitch);
            menu1.TopPanel.Children.Add(previewSwitch);
        }

        private void OnPreviewForPrintFileSwitch(object sender, RoutedEventArgs e)
        {
            // The flag is toggled rather than read from the switch. This stays correct only while
            // the switch and the flag start equal, as AddPreviewSwitch arranges.
            scanViewData.previewOn = !scanViewData.previewOn;
        }

        /// <summary>
        /// Builds the copy screen. Scan preferences, presets and paper size come before the print
        /// settings, and a preset information row ends the list.
        /// </summary>
        public void BuildScanToPrint()
        {
            title.Text = Properties.Resources.CopyString;

            menu1 = new MenuView();
            // Unlike BuildPrintFile, menu2 starts as a MenuView and is given to menuSlide.Init as
            // the first content of the slide panel.
            menu2 = new MenuView();
            menu1.ScrollerTitle.ResetPreset.contentControl1.Content = "RESET_SMALL";
            menu1.ScrollerTitle.ResetPreset.hitButton.Click += new RoutedEventHandler(OnResetPreset);

            MenuSelection ms = new MenuSelection();
            ms.title.Text = Properties.Resources.PrinterMediaString;
            ms.hitButton.Click += new RoutedEventHandler(OnPrinterMedia);
            ms.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            menu1.TopPanel.Children.Add(ms);

            BindUserControlVisability(menu1.ScrollerTitle.ResetPreset, "resetVis");
            // Here menu1 is attached before its rows are added, whereas BuildPrintFile attaches
            // its menu last; the rows still appear in the order of the Add calls.
            LHSMenu.Child = menu1;
            menuSlide.Init(menu2);
            scanViewData.Init();

            AddScanPreferences();
            // AddPresetsSelection copies the current preset's name into PresetName, marks the menu
            // header and wires it to the preset list.
            AddPresetsSelection();
            AddScanPaperSizeList();
            AddCopies();
            AddPrintPostion();
            AddQualitySelection();
            AddPrintScale();
            AddAutoCrop();
            AddAutoRotate();
            AddFineDetail();

            AddPresetInfo();
            // Need to do this update after all menus made
            OnShowPresetsList(null, null);
            // OnPresetChanged then pushes the preset's settings into the switches just created and
            // clears the scale-by-paper pair.
            OnPresetChanged();
        }

        /// <summary>
        /// Adds the print position row. Its text is bound to printpositionStr, which the three
        /// justify handlers set.
        /// </summary>
        private void AddPrintPostion()
        {
            MenuSelection ms = new MenuSelection();
            ms.hitButton.Click += new RoutedEventHandler(OnPrintPosition);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            BindTextBlock(ms.title, "printpositionStr");
            menu1.scrollerPanel.Children.Add(ms);
        }

        #region Fixed Print Size

        /// <summary>
        /// Opens a three-row list for left, centre and right. The row matching the preset's
        /// printJustify starts marked, and any other value leaves none marked.
        /// </summary>
        private void OnPrintPosition(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("PRINT");
            ListMenuView lmv2 = menu2 as ListMenuView;
            lmv2.title.Text = Properties.Resources.PrintPostionString;
            MenuSelection ms1 = new MenuSelection();
            ms1.title.Text = Properties.Resources.LeftString;
            ms1.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            // OnStackItemSelected runs first and moves the mark, then the justify handler writes
            // the label that the menu row shows.
            ms1.hitButton.Click += new RoutedEventHandler(OnLeftPrinterJustify);
            lmv2.scrollerPanel.Children.Add(ms1);

            MenuSelection ms2 = new MenuSelection();
            ms2.title.Text = Properties.Resources.CentreString;
            ms2.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms2.hitButton.Click += new RoutedEventHandler(OnCenterPrinterJustify);
            lmv2.scrollerPanel.Children.Add(ms2);

            MenuSelection ms3 = new MenuSelection();
            ms3.title.Text = Properties.Resources.RightString;
            ms3.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms3.hitButton.Click += new RoutedEventHandler(OnRightPrinterJustify);
            lmv2.scrollerPanel.Children.Add(ms3);

            switch (scanViewData.currentPreset.printJustify)
            {
                case PrintJustification.PRINT_JUSTIFY_LEFT:
                    {

                        ms1.selected = true;
                        break;
                    }
                case PrintJustification.PRINT_JUSTIFY_CENTER:
                    {
                        ms2.selected = true;
                        break;
                    }
                case PrintJustification.PRINT_JUSTIFY_RIGHT:
                    {
                        ms3.selected = true;
                        break;
                    }
            }

            menuSlide.SetFirstMenu(menu2);

        }

        #endregion

        /// <summary>
        /// Each justify handler writes only the label text to printpositionStr; the left-menu row
        /// follows through its binding.
        /// </summary>
        private void OnRightPrinterJustify(object sender, RoutedEventArgs e)
        {
            scanViewData.printpositionStr = Properties.Resources.RightString;
        }

        private void OnCenterPrinterJustify(object sender, RoutedEventArgs e)
        {
            scanViewData.printpositionStr = Properties.Resources.CentreString;
        }

        private void OnLeftPrinterJustify(object sender, RoutedEventArgs e)
        {
            scanViewData.printpositionStr = Properties.Resources.LeftString;
        }

        /// <summary>
        /// Adds the copies row, whose text is bound to copies. Tapping it opens a calculator in the
        /// slide panel.
        /// </summary>
        private void AddCopies()
        {
            MenuSelection ms = new MenuSelection();
            ms.hitButton.Click += new RoutedEventHandler(OnCopies);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            BindTextBlock(ms.title, "copies");
            menu1.scrollerPanel.Children.Add(ms);
        }

        private void OnCopies(object sender, RoutedEventArgs e)
        {
            // Each tap creates a new Calculator and stores it in menu2, so the value watcher below
            // belongs to that instance.
            menu2 = new Calculator("COPIES");
            Calculator c = menu2 as Calculator;
            c.title.Text = Properties.Resources.CopiesString;
            // Two digits without a decimal point allow 0–99 copies.
            c.SetMaxCharacters(2);
            c.HideDecimalPoint();
            // The calculator starts from the preset's copy count formatted without decimals, so 3
            // shows as "3".
            c.SetInitDisplay(scanViewData.currentPreset.noOfCopies.ToString("0"));
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            // OnCalculatorCopiesChanged reads the value back through menu2, so it relies on the
            // calculator still being the open submenu.
            dpd.AddValueChanged(c.valLabel, OnCalculatorCopiesChanged);


            menuSlide.SetFirstMenu(menu2);
        }

        private void OnCalculatorCopiesChanged(object sender, EventArgs e)
        {
            Calculator c = menu2 as Calculator;


            int copiesInt;
            // Empty or non-numeric text is ignored. The copies string is written only when the
            // parsed number differs from the preset, so redisplaying the initial value does not
            // mark the preset as changed.
            if ((c.valLabel.Text != null) && (c.valLabel.Text != ""))
            {
                if (Int32.TryParse(c.valLabel.Text, out copiesInt))
                {
                    // Example: with 2 copies in the preset, a display of "2" writes nothing, while
                    // "5" writes "5" to copies.
                    if (copiesInt != scanViewData.currentPreset.noOfCopies)
                    {
                        scanViewData.copies = c.valLabel.Text;
                    }
                }
            }
        }

        /// <summary>
        /// The switch is kept in autoRotateSwitch so OnPresetChanged can set it from the preset's
        /// printAutoRotate.
        /// </summary>
        private void AddAutoRotate()
        {
            autoRotateSwitch = new MenuSelectionSwitch();
            autoRotateSwitch.SetTitleText(Properties.Resources.PrintAutoRotateString + ": ", 320);
            autoRotateSwitch.hitButton.Click += new RoutedEventHandler(OnAutoRotate);
            menu1.scrollerPanel.Children.Add(autoRotateSwitch);
        }

        private void OnAutoRotate(object sender, RoutedEventArgs e)
        {
            // The flag is read from the switch after the tap, unlike the preview switch, which
            // toggles its flag.
            scanViewData.autoRotateOn = autoRotateSwitch.onSwitch.on;
        }

        private void AddAutoCrop()
        {

            // Same pattern as auto-rotate: the field lets OnPresetChanged set this switch from the
            // preset's autoCrop.
            autoCropSwitch = new MenuSelectionSwitch();
            autoCropSwitch.SetTitleText(Properties.Resources.AutoCropString + ": ", 320);
            autoCropSwitch.hitButton.Click += new RoutedEventHandler(OnAutoCrop);
            menu1.scrollerPanel.Children.Add(autoCropSwitch);
        }

        private void OnAutoCrop(object sender, RoutedEventArgs e)
        {
            scanViewData.autoCropOn = autoCropSwitch.onSwitch.on;
        }

        /// <summary>
        /// Adds the print scale row bound to printScaleString. A tap highlights the row and opens
        /// the scale list.
        /// </summary>
        private void AddPrintScale()
        {
            MenuSelection ps = new MenuSelection();
            BindTextBlock(ps.title, "printScaleString");
            menu1.scrollerPanel.Children.Add(ps);
            // The row is added to the panel before its handlers are wired. They run as highlight
            // first, then the list.
            ps.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            ps.hitButton.Click += new RoutedEventHandler(OnPrintScaleList);
        }

        /// <summary>
        /// Opens the scale list: fit-to-roll, percentage, one entry per paper group and an any-size
        /// entry. Each entry's fill is bound to an Active property of scanViewData, so the marks
        /// follow that object and not OnStackItemSelected.
        /// </summary>
        private void OnPrintScaleList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("SCALE");
            ListMenuView lmv = menu2 as ListMenuView;
            lmv.title.Text = Properties.Resources.ScaleString;

            // No OnStackItemSelected handler is attached to these rows; their marks come only from
            // the bound Active properties.
            MenuSelection2 rollFit = new MenuSelection2();
            rollFit.title.Text = Properties.Resources.PrintAutoScaletoRollString;
            rollFit.hitButton.Click += new RoutedEventHandler(OnAutoScaleToRoll);
            BindSelectRect(rollFit.selectRect, "AutoScaleRollActive");
            lmv.scrollerPanel.Children.Add(rollFit);

            MenuSelection2 percentScale = new MenuSelection2();
            percentScale.OnwardArrow.Visibility = Visibility.Visible;
            percentScale.hitButton.Click += new RoutedEventHandler(OnScalePecentage);
            BindTextBlock(percentScale.title, "PercentageScaleString");
            BindSelectRect(percentScale.selectRect, "PercentageScaleActive");
            lmv.scrollerPanel.Children.Add(percentScale);

            MenuSelection2 isoScaling = new MenuSelection2();
            // The fixed title is replaced by the ISOScaleString binding on a later line, because
            // setting a binding replaces the local value.
            isoScaling.title.Text = "ISO";
            isoScaling.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(isoScaling.title, "ISOScaleString");
            BindSelectRect(isoScaling.selectRect, "ISOScaleActive");
            isoScaling.hitButton.Click += new RoutedEventHandler(OnScaleByISO);
            lmv.scrollerPanel.Children.Add(isoScaling);

            MenuSelection2 ansiScaling = new MenuSelection2();
            ansiScaling.title.Text = "ANSI";
            ansiScaling.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(ansiScaling.title, "ANSIScaleString");
            BindSelectRect(ansiScaling.selectRect, "ANSIScaleActive");
            ansiScaling.hitButton.Click += new RoutedEventHandler(OnScaleByANSI);
            lmv.scrollerPanel.Children.Add(ansiScaling);

            MenuSelection2 archScaling = new MenuSelection2();
            archScaling.title.Text = "ARCH";
            archScaling.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(archScaling.title, "ARCHScaleString");
            BindSelectRect(archScaling.selectRect, "ARCHScaleActive");
            archScaling.hitButton.Click += new RoutedEventHandler(OnScaleByARCH);
            lmv.scrollerPanel.Children.Add(archScaling);

            // The JIS entry keeps a fixed title and binds neither text nor fill, although
            // SetUIScale still writes its scale into JISBScalingString.
            MenuSelection2 jpiScaling = new MenuSelection2();
            jpiScaling.title.Text = "JIS";
            jpiScaling.OnwardArrow.Visibility = Visibility.Visible;
            jpiScaling.hitButton.Click += new RoutedEventHandler(OnScaleByJISB);
            lmv.scrollerPanel.Children.Add(jpiScaling);

            // The any-size entry keeps its fixed title and binds only its selection fill.
            MenuSelection2 anySizeScaling = new MenuSelection2();
            anySizeScaling.title.Text = Properties.Resources.PaperSizeString;
            anySizeScaling.OnwardArrow.Visibility = Visibility.Visible;
            BindSelectRect(anySizeScaling.selectRect, "ANYScaleActive");
            anySizeScaling.hitButton.Click += new RoutedEventHandler(OnScaleByAnyPaperSize);
            lmv.scrollerPanel.Children.Add(anySizeScaling);

            menuSlide.SetFirstMenu(menu2);
        }

        private void OnScalePecentage(object sender, RoutedEventArgs e)
        {
            // menu3 is the second slide level, pushed with SlideLeft on top of the scale list.
            menu3 = new Calculator("SCALE");
            Calculator c = menu3 as Calculator;
            // Three digits without a decimal point limit entry to 0–999 whole numbers.
            // OnCalculatorScaleChanged then caps the value at 500.
            c.SetMaxCharacters(3);
            c.SetInitDisplay(scanViewData.currentPreset.printScale.ToString("0"));
            c.HideDecimalPoint();
            c.title.Text = Properties.Resources.ScaleString + " (%)";

            c.BackButton.Visibility = Visibility.Visible;
            // The back button slides right to menu2, the scale list.
            c.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);
            // The calculator exposes no change event, so the Text property of its value label is
            // watched through a DependencyPropertyDescriptor. Each open adds a new watcher on a
            // new Calculator instance.
            DependencyPropertyDescriptor dpd = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            dpd.AddValueChanged(c.valLabel, OnCalculatorScaleChanged);


            SlideLeft(menu3);
        }

        private void OnCalculatorScaleChanged(object sender, EventArgs e)
        {
            // menu3 must still be this calculator, because the value is reached only through that
            // field.
            Calculator c = menu3 as Calculator;
            double printScale;
            if ((c.valLabel.Text != null) && (c.valLabel.Text != ""))
            {
                // Example: with a preset scale of 100 and fit-to-roll off, "100" does nothing and
                // "150" stores "150".
                if (Double.TryParse(c.valLabel.Text, out printScale))
                {
                    // The single | evaluates both sides. The value is taken when it differs from
                    // the preset, or when fit-to-roll is on, because then even the same percentage
                    // must switch the mode back to a percentage scale.
                    if ((printScale != scanViewData.currentPreset.printScale) | (scanViewData.currentPreset.printFitToRoll == true))
                    {
                        // Entries above 500 are clamped to 500, and the calculator display is
                        // rewritten to match. With three characters at most, an entry of 750 shows
                        // and stores 500.
                        if (printScale > 500)
                        {
                            // Rewriting the label fires this handler again with 500. That value is
                            // not above the limit, so the second pass ends in the else branch or
                            // does nothing.
                            c.valLabel.Text = "500";
                            scanViewData.PercentageScaleString = "500";
                        }
                        else
                        {
                            scanViewData.PercentageScaleString = c.valLabel.Text;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scale-to-roll replaces any paper-based scale, so both the current pair and the
        /// remembered pair are cleared. Otherwise a later back press could bring back a paper scale
        /// that no longer applies.
        /// </summary>
        private void OnAutoScaleToRoll(object sender, RoutedEventArgs e)
        {
            scanViewData.OnScaleToRoll();
            fromScalePaper = null;
            fromScalePaperGroup = null;
            toScalePaper = null;
            toScalePaperGroup = null;
            ResetScalePaperInfo();
        }

        /// <summary>
        /// Clears only the remembered pair; the current pair is left to the caller.
        /// </summary>
        private void ResetScalePaperInfo()
        {
            lastfromScalePaper = null;
            lastfromScalePaperGroup = null;
            lasttoScalePaper = null;
            lasttoScalePaperGroup = null;
        }

        #region ScaleByAnyPaper

        /// <summary>
        /// Opens the any-size scale view at the second slide level. The view reports a chosen pair
        /// through scalePapersChanged.
        /// </summary>
        private void OnScaleByAnyPaperSize(object sender, RoutedEventArgs e)
        {
            menu3 = new ScaleByAnyPaperSize("SCALE");
            ScaleByAnyPaperSize sbv = menu3 as ScaleByAnyPaperSize;

            sbv.scalePapersChanged += OnScaleByAnyPapersChanged;
            // Handlers run in the order they were added, so the saved pair is restored before the
            // slide back to the scale list starts.
            sbv.BackButton.hitButton.Click += new RoutedEventHandler(OnScaleFromPaperBackButton);
            sbv.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);

            SlideLeft(menu3);
        }

        /// <summary>
        /// The any-paper view reports a full pair at once. The previous pair is kept first so the
        /// back button can still return to it, and then the new pair becomes current.
        /// </summary>
        private void OnScaleByAnyPapersChanged(PAPER_SIZE_REF inPaper, PAPER_GROUP_REF inGroup, PAPER_SIZE_REF outPaper, PAPER_GROUP_REF outGroup)
        {
            KeepPaperGroup();

            fromScalePaper = inPaper;
            fromScalePaperGroup = inGroup;
            toScalePaper = outPaper;
            toScalePaperGroup = outGroup;
            SetUIScale();
        }

        #endregion

        #region Scale by Paper

        /// <summary>
        /// Each group button opens the same two-column list, filtered to its group, through
        /// OnScaleByPaper.
        /// </summary>
        private void OnScaleByARCH(object sender, RoutedEventArgs e)
        {
            OnScaleByPaper(PAPER_GROUP_REF.ARCH);
        }

        private void OnScaleByJISB(object sender, RoutedEventArgs e)
        {
            OnScaleByPaper(PAPER_GROUP_REF.JIS_B);
        }

        private void OnScaleByANSI(object sender, RoutedEventArgs e)
        {
            OnScaleByPaper(PAPER_GROUP_REF.ANSI);
        }

        private void OnScaleByISO(object sender, RoutedEventArgs e)
        {
            OnScaleByPaper(PAPER_GROUP_REF.ISO);
        }

        /// <summary>
        /// Builds a two-column paper list for one group. Each portrait size appears once as a from
        /// row and once as a to row, and the current from and to papers are marked.
        /// </summary>
        private void OnScaleByPaper(PAPER_GROUP_REF group)
        {
            menu3 = new ScaleByPaperSizeView("SCALE");
            ScaleByPaperSizeView sbpv = menu3 as ScaleByPaperSizeView;

            sbpv.BackButton.hitButton.Click += new RoutedEventHandler(OnScaleFromPaperBackButton);

            sbpv.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);
            // Exactly one flag is set by the switch below and passed as the group filter. A group
            // outside the four leaves every flag false and the title unset.
            bool isANSI = false;
            bool isARCH = false;
            bool isISO = false;
            bool isJISB = false;
            switch (group)
            {
                case PAPER_GROUP_REF.ISO:
                    {
                        isISO = true;
                        sbpv.title.Text = Properties.Resources.ScaleString + " (ISO)";
                        break;
                    }
                case PAPER_GROUP_REF.ARCH:
                    {
                        isARCH = true;
                        sbpv.title.Text = Properties.Resources.ScaleString + " (ARCH)";
                        break;
                    }
                case PAPER_GROUP_REF.ANSI:
                    {
                        isANSI = true;
                        sbpv.title.Text = Properties.Resources.ScaleString + " (ANSI)";
                        break;
                    }
                case PAPER_GROUP_REF.JIS_B:
                    {
                        isJISB = true;
                        sbpv.title.Text = Properties.Resources.ScaleString + " (JIS)";
                        break;
                    }
            }

            // The arguments give ISO, ANSI, ARCH and JIS B between two false values, the same
            // positions the per-group scan size lists further down use.
            List<PaperSizesList.PaperSizes> pszList = ((App)Application.Current).GetPaperSizeList(false, isISO, isANSI, isARCH, isJISB, false);

            // Only portrait entries are listed, so each size appears once. Every size is added to
            // both the "from" and the "to" column.
            for (int i = 0; i < pszList.Count; i++)
            {
                if (pszList[i].isPortrait == true)
                {
                    MenuSelection ms = new MenuSelection();
                    ms.title.Text = pszList[i].paperName;

                    // The from and to rows carry no OnStackItemSelected. The paper handlers mark
                    // rows themselves within their own column.
                    ms.hitButton.Click += new RoutedEventHandler(OnFromPaperScaleClicked);
                    sbpv.fromPanel.Children.Add(ms);
                    // Comparing with a nullable field that holds null gives false, so nothing is
                    // marked while no paper is chosen.
                    if (pszList[i].paperRef == fromScalePaper)
                    {
                        ms.selected = true;
                    }

                    ms = new MenuSelection();
                    ms.title.Text = pszList[i].paperName;

                    ms.hitButton.Click += new RoutedEventHandler(OnToPaperScaleClicked);
                    sbpv.toPanel.Children.Add(ms);
                    if (pszList[i].paperRef == toScalePaper)
                    {
                        ms.selected = true;
                    }
                }
            }
            SlideLeft(menu3);
        }

        /// <summary>
        /// The back button restores the last pair saved by KeepPaperGroup. Any side cleared by
        /// choosing papers from different groups comes back as it was before. This handler is
        /// attached before OnBackButtonToMenu2, so the state is restored before the slide starts.
        /// </summary>
        private void OnScaleFromPaperBackButton(object sender, RoutedEventArgs e)
        {
            toScalePaper = lasttoScalePaper;
            toScalePaperGroup = lasttoScalePaperGroup;
            fromScalePaper = lastfromScalePaper;
            fromScalePaperGroup = lastfromScalePaperGroup;
        }

        private void OnToPaperScaleClicked(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                SelectScalePaperSelections(ms);
            }

            // The paper and its group are found from the row's visible name, the same paperName
            // that OnScaleByPaper put in the title.
            app.GetPaperSizeInfoFromString(ms.title.Text, out PAPER_SIZE_REF pszRef, out PAPER_GROUP_REF pszGroup);
            toScalePaper = pszRef;
            toScalePaperGroup = pszGroup;

            // A "to" paper from a different group than the current "from" paper clears the "from"
            // side. This keeps the pair in one group. The scale is computed and the pair is
            // remembered as the last good pair only when both sides share a group.
            if (toScalePaperGroup != fromScalePaperGroup)
            {
                fromScalePaperGroup = null;
                fromScalePaper = null;
            }
            else
            {
                // Example: an ISO from paper followed by an ISO to paper saves the pair and
                // updates ISOScaleString; an ARCH to paper instead clears the from side.
                KeepPaperGroup();
                SetUIScale();
            }
        }

        /// <summary>
        /// This snapshots the current from/to pair as the last good pair.
        /// OnScaleFromPaperBackButton restores this snapshot when the user backs out, so a
        /// half-made pair (one side nulled by a group mismatch) does not survive leaving the menu.
        /// </summary>
        private void KeepPaperGroup()
        {
            lasttoScalePaper = toScalePaper;
            lasttoScalePaperGroup = toScalePaperGroup;
            lastfromScalePaper = fromScalePaper;
            lastfromScalePaperGroup = fromScalePaperGroup;
        }

        /// <summary>
        /// The scale is computed only when a "from" group is set. Callers reach this after both
        /// sides were set to the same group, so the casts of fromScalePaper and toScalePaper to
        /// non-nullable assume both are filled. The result is rounded to a whole percent for
        /// display. For example, a value of 141.4 shows as "141".
        /// </summary>
        private void SetUIScale()
        {
            App app = ((App)Application.Current);
            if (fromScalePaperGroup != null)
            {
                double scale = app.CalcScaleFromPaperSizes((PAPER_SIZE_REF)fromScalePaper, (PAPER_SIZE_REF)toScalePaper);

                if (fromScalePaperGroup != null)
                {
                    // Only the display string of the group that owns the pair is updated, so each
                    // group's menu entry shows its own last scale.
                    switch (fromScalePaperGroup)
                    {
                        case PAPER_GROUP_REF.ANSI:
                            {
                                scanViewData.ANSIScaleString = scale.ToString("0");
                                break;
                            }
                        case PAPER_GROUP_REF.ARCH:
                            {
                                scanViewData.ARCHScaleString = scale.ToString("0");
                                break;
                            }
                        case PAPER_GROUP_REF.ISO:
                            {
                                scanViewData.ISOScaleString = scale.ToString("0");
                                break;
                            }
                        case PAPER_GROUP_REF.JIS_B:
                            {
                                scanViewData.JISBScalingString = scale.ToString("0");
                                break;
                            }
                    }
                }
            }
        }

        private void OnFromPaperScaleClicked(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                SelectScalePaperSelections(ms);
            }
            // As in the to handler, the paper is looked up from the row's displayed name.
            app.GetPaperSizeInfoFromString(ms.title.Text, out PAPER_SIZE_REF pszRef, out PAPER_GROUP_REF pszGroup);
            fromScalePaper = pszRef;
            fromScalePaperGroup = pszGroup;

            // This mirrors OnToPaperScaleClicked. Choosing a "from" paper in another group drops
            // the "to" side, so the scale is only calculated for a pair within one group.
            if (toScalePaperGroup != fromScalePaperGroup)
            {
                toScalePaperGroup = null;
                toScalePaper = null;
            }
            else
            {
                KeepPaperGroup();
                SetUIScale();
            }
        }
        /// <summary>
        /// Selecting a scale paper deselects every MenuSelection in the nearest StackPanel that
        /// holds the item, then selects the item itself. This keeps the "from" column and the "to"
        /// column independent, because each column is its own StackPanel.
        /// </summary>
        private void SelectScalePaperSelections(MenuSelection selected)
        {
            System.Windows.DependencyObject Parent = selected.Parent;
            while (!(Parent is StackPanel))
            {
                Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
            }
            if (Parent != null)
            {
                StackPanel sp = Parent as StackPanel;
                if (sp != null)
                {

                    for (int i = 0; i < sp.Children.Count; i++)
                    {
                        MenuSelection ms = sp.Children[i] as MenuSelection;
                        if (ms != null)
                        {
                            ms.selected = false;
                        }
                    }
                }
            }
            selected.selected = true;
        }

        #endregion

        /// <summary>
        /// Builds the copy and archive screen, which combines the copy print settings with the scan
        /// file settings: file type, quality, folder, USB eject, name prefix and time stamp.
        /// </summary>
        public void BuildCopyAndArchive()
        {
            title.Text = Properties.Resources.CopyAndArchiveString;

            menu1 = new MenuView();
            menu2 = new MenuView();

            menu1.ScrollerTitle.ResetPreset.contentControl1.Content = "RESET_SMALL";
            menu1.ScrollerTitle.ResetPreset.hitButton.Click += new RoutedEventHandler(OnResetPreset);

            BindUserControlVisability(menu1.ScrollerTitle.ResetPreset, "resetVis");
            LHSMenu.Child = menu1;
            // A null first menu leaves the right panel empty until an item is chosen.
            menuSlide.Init(null);
            scanViewData.Init();

            App app = ((App)Application.Current);

            MenuSelection ms = new MenuSelection();
            ms.title.Text = Properties.Resources.PrinterMediaString;
            ms.hitButton.Click += new RoutedEventHandler(OnPrinterMedia);
            ms.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            // The printer media row sits in TopPanel above the scrolling list, as on the copy
            // screen.
            menu1.TopPanel.Children.Add(ms);

            AddScanPreferences();
            AddPresetsSelection();
            AddScanPaperSizeList();
            AddCopies();
            AddFileType();
            AddQualitySelection();
            AddScanFolder();
            AddEjectUSB();
            AddFileNamePrefix();
            AddTimeStamp();
            AddPrintScale();
            AddPrintPostion();
            AddAutoCrop();
            AddAutoRotate();
            AddFineDetail();

            // The preset information row is added after all other rows, so it ends the list.
            AddPresetInfo();
            // Need to do this update after all menus made
            OnShowPresetsList(null, null);
            OnPresetChanged();
        }

        /// <summary>
        /// Builds the FADGI scan screen: no reset button, a FADGI preset list and file type list,
        /// and no quality, copies or print rows.
        /// </summary>
        internal void BuildScanToFADGI()
        {
            menu1 = new MenuView();
            menu2 = new MenuView();
            // The slide panel starts empty. The FADGI preset list is opened later by
            // AddFadgiPresetsSelection.
            menuSlide.Init(null);
            scanViewData.Init();

            title.Text = Properties.Resources.ScanString + " [FADGI]";

            // Hide the reset button in FADGI mode.
            menu1.ScrollerTitle.ResetPreset.IsEnabled = false;
            menu1.ScrollerTitle.ResetPreset.Visibility = Visibility.Hidden;
            LHSMenu.Child = menu1;

            AddScanPreferences();
            AddFadgiPresetsSelection();
            AddScanPaperSizeList();
            AddFadgiFileType();
            AddScanFolder();
            AddEjectUSB();
            AddFileNamePrefix();
            AddTimeStamp();
            AddScanToEmail();
            AddScanToCloud();
        }

        /// <summary>
        /// Same as AddFileType, but without the long-scan visibility binding, and it opens the
        /// FADGI file type list.
        /// </summary>
        private void AddFadgiFileType()
        {
            MenuSelection fileType = new MenuSelection();
            BindTextBlock(fileType.title, "fileTypeStr");

            menu1.scrollerPanel.Children.Add(fileType);
            fileType.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            fileType.hitButton.Click += new RoutedEventHandler(OnShowFadgiFileTypeList);
        }

        /// <summary>
        /// Wires the menu header to the FADGI preset list. Unlike AddPresetsSelection, it does not
        /// set PresetName or mark the header.
        /// </summary>
        private void AddFadgiPresetsSelection()
        {
            menu1.ScrollerTitle.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            menu1.ScrollerTitle.hitButton.Click += new RoutedEventHandler(OnShowFadgiPresetsList);
            BindTextBlock(menu1.ScrollerTitle.title, "PresetName");
            // The FADGI preset list opens at once, and the switches are synced to the current
            // preset.
            OnShowFadgiPresetsList(null, null);
            OnPresetChanged();
        }

        /// <summary>
        /// Lists every preset that GetPresetsDisplay returns for the current type and user, without
        /// the favourite ordering or hiding that OnShowPresetsList applies.
        /// </summary>
        private void OnShowFadgiPresetsList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("SETTINGS");
            ListMenuView mls = menu2 as ListMenuView;
            mls.scrollerPanel.Children.Clear();
            mls.title.Text = Properties.Resources.PresetString;

            App app = ((App)Application.Current);
            List<Preset> presetList = new List<Preset>();
            app.presets.GetPresetsDisplay(presetList, scanViewData.currentPreset.type, app.currentUser.name);

            for (int i = 0; i < presetList.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = presetList[i].PresetName;

                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnChangePreset);
                mls.scrollerPanel.Children.Add(ms);

                // The current preset is found by name, as in OnShowPresetsList.
                if (ms.title.Text == scanViewData.currentPreset.PresetName)
                {
                    ms.selected = true;
                }
            }

            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Lists the FADGI file types allowed for the preset's colour mode and multi-PDF state. The
        /// row whose name equals the preset's file type string starts marked.
        /// </summary>
        private void OnShowFadgiFileTypeList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("FILE_TYPE");
            ListMenuView mls = menu2 as ListMenuView;
            mls.title.Text = Properties.Resources.FileTypeString;

            App app = ((App)Application.Current);
            List<FileType> ftl = new List<FileType>();
            app.GetFadgiFileTypeList(ftl, scanViewData.currentPreset.colourMode, scanViewData.multiPdfValid);

            for (int i = 0; i < ftl.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = ftl[i].name;
                if (ms.title.Text == app.GetFileTypeString(scanViewData.currentPreset.scanFileType))
                {
                    ms.selected = true;
                }
                else
                {
                    ms.selected = false;
                }
                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnChangeFileType);

                mls.scrollerPanel.Children.Add(ms);
            }
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Builds the plain scan screen: file type, long-scan compression, quality, folder, USB
        /// eject, prefix, time stamp, email, cloud and fine detail, then the preset information
        /// row.
        /// </summary>
        public void BuildScanToFile()
        {
            title.Text = Properties.Resources.ScanString;

            menu1 = new MenuView();
            menu2 = new MenuView();
            menu1.ScrollerTitle.ResetPreset.contentControl1.Content = "RESET_SMALL";
            menu1.ScrollerTitle.ResetPreset.hitButton.Click += new RoutedEventHandler(OnResetPreset);
            BindUserControlVisability(menu1.ScrollerTitle.ResetPreset, "resetVis");
            LHSMenu.Child = menu1;
            menuSlide.Init(null);
            scanViewData.Init();

            AddScanPreferences();

            AddPresetsSelection();
            AddScanPaperSizeList();
            AddFileType();
            AddLongScanFileCompression();
            AddQualitySelection();
            AddScanFolder();
            AddEjectUSB();
            AddFileNamePrefix();
            AddTimeStamp();
            AddScanToEmail();
            AddScanToCloud();
            AddFineDetail();

            AddPresetInfo();
            // The cloud label is set after the cloud row exists, from the user's last service with
            // the fallbacks of GetUsersLastCloudService.
            scanViewData.SetCloudServiceString(GetUsersLastCloudService());
            // Need to do this update after all menus made
            OnShowPresetsList(null, null);
            OnPresetChanged();
        }

        /// <summary>
        /// The prefix row is added only when the current user may change file names; otherwise it
        /// is absent.
        /// </summary>
        private void AddFileNamePrefix()
        {
            bool show = ((App)Application.Current).CanCurrentChangeFilname();
            if (show == true)
            {
                MenuSelection ms = new MenuSelection();

                BindTextBlock(ms.title, "filePrefixStr");
                menu1.scrollerPanel.Children.Add(ms);

                ms.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnShowFilePrefixList);
            }
        }

        /// <summary>
        /// Shows a text box seeded with the preset's prefix. Typed characters are filtered key by
        /// key, and the whole text is filtered again on every change.
        /// </summary>
        private void OnShowFilePrefixList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("SETTINGS");

            ListMenuView lmv = menu2 as ListMenuView;
            lmv.title.Text = Properties.Resources.FileNamePrefixString;
            TextBox fileName = new TextBox();
            fileName.FontSize = 24;
            fileName.Text = scanViewData.currentPreset.scanFilenamePrefix;
            // Text is set before the handler is attached, so the seed value does not fire
            // OnScanPrefixChanged.
            fileName.TextChanged += new TextChangedEventHandler(OnScanPrefixChanged);
            fileName.PreviewTextInput += new System.Windows.Input.TextCompositionEventHandler(OnCharacterCheckKeyDown);
            lmv.scrollerPanel.Children.Add(fileName);
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Input is checked one character at a time with the app's file-name rule. Empty input is
        /// blocked.
        /// </summary>
        private void OnCharacterCheckKeyDown(object sender, System.Windows.Input.TextCompositionEventArgs e)
        {
            App app = ((App)Application.Current);

            string text = e.Text;
            if (text != "")
            {
                // Only the first character of the composed text is checked, and Handled set to
                // true drops the whole composition.
                if (app.CheckValidFileChar(text[0]) == false)
                {
                    e.Handled = true;
                }
            }
            else
            {
                e.Handled = true;
            }
        }

        private void OnScanPrefixChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            string newName = "";
            App app = ((App)Application.Current);
            // Pasted text bypasses the key check, so the prefix is rebuilt from only the valid
            // characters. The text box itself still shows the pasted text.
            for (int i = 0; i < tb.Text.Length; i++)
            {
                if (app.CheckValidFileChar(tb.Text[i]) == true)
                {
                    newName = newName + tb.Text[i].ToString();
                }
                else
                {
                    e.Handled = true;
                }
            }
            scanViewData.filePrefixStr = newName;
        }

        /// <summary>
        /// The fine detail switch is hidden in long-scan mode through longScanItemsHidden, and the
        /// field lets OnPresetChanged set it from the preset.
        /// </summary>
        private void AddFineDetail()
        {
            fineDetailSwitch = new MenuSelectionSwitch();
            fineDetailSwitch.SetTitleText(Properties.Resources.FineDetailString + ": ", 320);
            BindUserControlVisability(fineDetailSwitch, "longScanItemsHidden");
            fineDetailSwitch.hitButton.Click += new RoutedEventHandler(OnFineDetailSwitch);
            menu1.scrollerPanel.Children.Add(fineDetailSwitch);
        }

        private void OnFineDetailSwitch(object sender, RoutedEventArgs e)
        {

            scanViewData.fineDetail = fineDetailSwitch.onSwitch.on;
        }

        /// <summary>
        /// Adds the preferences row to TopPanel with its text bound to scanPreferencesString. A tap
        /// opens the preferences view.
        /// </summary>
        private void AddScanPreferences()
        {
            MenuSelection prefs = new MenuSelection();
            BindTextBlock(prefs.title, "scanPreferencesString");

            menu1.TopPanel.Children.Add(prefs);

            prefs.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            prefs.hitButton.Click += new RoutedEventHandler(OnScanPrefs);
        }

        /// <summary>
        /// Adds the folder row only for users allowed to change folders. When multi-folder
        /// destinations already exist, the label starts as the multi marker.
        /// </summary>
        private void AddScanFolder()
        {
            App app = ((App)Application.Current);
            bool show = app.CanCurrentChangeFolder();
            if (show == true)
            {
                if (app.multipleDestiantionScanToFileList.Count > 0)
                {
                    // The same marker text is written by the multi-folder handlers, and it is set
                    // here before the row binds to it.
                    scanViewData.scanFolderStr = "***MULTI***";
                }
                MenuSelection folder = new MenuSelection();

                BindTextBlock(folder.title, "scanFolderStr");
                menu1.TopPanel.Children.Add(folder);

                folder.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
                folder.hitButton.Click += new RoutedEventHandler(OnSelectScanFolder);
            }
        }

        /// <summary>
        /// The eject row's visibility follows removeUSBVis, and the row has no selection handling.
        /// </summary>
        private void AddEjectUSB()
        {
            MenuSelection out_usb = new MenuSelection();
            out_usb.title.Text = Properties.Resources.SafelyRemoveUSB;
            out_usb.hitButton.Click += new RoutedEventHandler(OnEjectUSBDrive);
            BindUserControlVisability(out_usb, "removeUSBVis");
            menu1.scrollerPanel.Children.Add(out_usb);
        }

        private void OnEjectUSBDrive(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).OnRemoveUsbDrive();
        }

        private void OnSelectScanFolder(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            User user = app.GetCurrentUser();

            // With a removable drive present, the USB folder picker is used in place of the folder
            // list menu.
            if (app.GetRemovableDriveAvailable() == true)
            {
                UsbFolderSelection fsd = new UsbFolderSelection(false, app.usbDriveStr, null);
                // Timers are paused while the modal USB picker is open and restarted once it
                // closes.
                app.TimersStop();
                bool? result = fsd.ShowDialog();
                app.TimersStart();
                // Only a confirmed choice is stored, and the label then shows the folder as the
                // app reports it back.
                if (result == true)
                {
                    app.SetUsbFolder(fsd.GetSelectedPath());
                    scanViewData.scanFolderStr = app.GetUsbFolder();
                }
            }
            else
            {
                // The folder list view goes into menu2, which the folder handlers later cast back
                // to ListMenuViewUsersFolders.
                menu2 = new ListMenuViewUsersFolders("FILE_SETTINGS");
                ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
                lmv.EditListButton.hitButton.Click += new RoutedEventHandler(OnEditUserFolderList);
                lmv.BrowseItem.hitButton.Click += new RoutedEventHandler(OnBrowseHome);
                bool multiButton = false;

                // Multi-folder mode counts as on when the app already holds destinations, or when
                // the switch is on.
                if (app.multipleDestiantionScanToFileList.Count > 0)
                {
                    multiButton = true;
                }
                if (lmv.multipleLocationButton.onSwitch.on == true)
                {
                    multiButton = true;
                }
                lmv.multipleLocationButton.SetSwitch(multiButton);
                lmv.multipleLocationButton.hitButton.Click += new RoutedEventHandler(OnMultifolderLocations);

                // The folder menu is shown only when a current user exists.
                if (user != null)
                {
                    // The rows are built in select mode with the home row first. In multi mode,
                    // the rows already in the destination list start ticked.
                    UpdateUserFolderList(user, lmv.scrollerPanel, "select folder", true, false, multiButton);
                    menuSlide.SetFirstMenu(menu2);
                }
            }
        }

        /// <summary>
        /// Multi mode is on when the switch in the open folder menu is on, or when any destinations
        /// are listed. The list alone is enough when the menu is closed.
        /// </summary>
        private bool IsMultiFolderSelected()
        {
            bool multiButton = false;
            ListMenuViewUsersFolders lmv2 = menu2 as ListMenuViewUsersFolders;
            App app = ((App)Application.Current);

            if (lmv2 != null)
            {
                if (lmv2.multipleLocationButton.onSwitch.on == true)
                {
                    multiButton = true;
                }
            }
            if (app.multipleDestiantionScanToFileList.Count > 0)
            {
                multiButton = true;
            }

            return multiButton;
        }

        private void OnMultifolderLocations(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            User user = app.GetCurrentUser();
            Preset p = app.GetCurrentPreset();
            // Toggling multi mode first overrides the preset's folder settings. Any folder
            // selection at the top of the list is cleared.
            app.OverrideCurrentPresetFolderSettings();
            // The switch is found from the tapped button, and its current on state is taken as the
            // new mode.
            MenuSelectionSwitch ms = GetMenuSelectionSwitchFromButton(sender);

            ClearUpperListMenuViewUsersFoldersSelection();
            if (ms.onSwitch.on == true)
            {
                scanViewData.scanFolderStr = "***MULTI***";
                User u = app.GetCurrentUser();
                scanViewData.scanFolderStr = "***MULTI***";
                UsersFolderItem ufiHome = null;

                // The home lookup is consulted only when the user has folders. With none, a new
                // home entry is always created below.
                if (u.userFolders.Count > 0)
                {
                    ufiHome = GetUsersFolderListHome();

                }
                // Multi mode needs a home entry in the user's folder list so that it has an id for
                // the destination list. One is built from the preset's folder, with network
                // credentials from the user or from the app defaults, kept hidden, and saved.
                if (ufiHome == null)
                {
                    UsersFolderItem ufiH = new UsersFolderItem();
                    // A new id lets the home entry be listed in the destination list like any
                    // other folder.
                    ufiH.CreateId();
                    ufiH.isUsersHomeFolder = true;
                    ufiH.isNetworkFolder = p.folderIsNetwork;
                    ufiH.SetFolderName(p.scanFolder);
                    if (ufiH.isNetworkFolder == true)
                    {
                        if (u.useScanFolderInfo == true)
                        {
                            ufiH.userCredentialsDomain = u.userCredentialsDomain;
                            ufiH.userCredentialsPasswordSec = u.userCredentialsPasswordSec;
                            ufiH.userCredenatialsName = u.userCredenatialsName;
                            ufiH.userfoldershareType = u.userfoldershareType;
                            ufiH.networkServer = u.networkServer;
                        }
                        else
                        {
                            ufiH.userCredentialsDomain = app.appSettings.defaultUserCredentialsDomain;
                            ufiH.userCredentialsPasswordSec = app.appSettings.defaultUserCredentialsPasswordSec;
                            ufiH.userCredenatialsName = app.appSettings.defaultUserCredenatialsName;
                            ufiH.userfoldershareType = app.appSettings.defaultFoldershareType;
                            ufiH.networkServer = app.appSettings.defaultNetworkServer;
                        }
                        // The server prefix is removed from the path, as for a folder added by
                        // name: the sender joins the server and the folder again.
                        if (ufiH.folderName.StartsWith(ufiH.networkServer) == true)
                        {
                            ufiH.folderName = ufiH.folderName.Remove(0, ufiH.networkServer.Length);
                        }
                    }
                    // The entry is hidden; AddUserFolderToMenu never lists home entries anyway,
                    // because the lists add their own home row.
                    ufiH.isDisplayed = false;
                    u.userFolders.Add(ufiH);
                    u.modified = true;
                    // The user is saved so the new home entry and its id persist.
                    app.SaveCurrentUser();
                }
            }
            else
            {
                // Turning multi mode off empties the destination list and returns the label to the
                // preset's single folder.
                app.multipleDestiantionScanToFileList.Clear();
                app.OverrideCurrentPresetFolderSettings();
                scanViewData.scanFolderStr = app.GetCurrentPreset().scanFolder;
            }
            ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
            // The list is rebuilt with the switch state, so multi mode shows toggle rows and
            // single mode shows select rows.
            UpdateUserFolderList(user, lmv.scrollerPanel, "select folder", true, false, ms.onSwitch.on);
        }

        /// <summary>
        /// Deselects every row in the folder list's scroll panel. Any exception, such as menu2 not
        /// being a folder view, is caught and ignored.
        /// </summary>
        private void ClearUpperListMenuViewUsersFolders()
        {
            try { 
                 ListMenuViewUsersFolders lmv5 = menu2 as ListMenuViewUsersFolders;
                 DeselectSpanelMenuSelections(lmv5.scrollerPanel);  
            }   catch {}
        }

        /// <summary>
        /// The same, for the TopSelector panel above the list.
        /// </summary>
        private void ClearUpperListMenuViewUsersFoldersSelection()
        {
            try {
                   ListMenuViewUsersFolders lmv5e = menu2 as ListMenuViewUsersFolders;
                   DeselectSpanelMenuSelections(lmv5e.TopSelector);  
            }   catch {}
        }

        /// <summary>
        /// Runs the folder browser that BrowseFolder picks and, on success, rebuilds the list in
        /// single-folder mode.
        /// </summary>
        private void OnBrowseHome(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            ListMenuViewUsersFolders lmv5 = menu2 as ListMenuViewUsersFolders;
            bool multiButton = false;
            if (lmv5.multipleLocationButton.onSwitch.on == true)
            {
                multiButton = true;
            }

            // In single-folder mode the browse row is marked selected like any other choice. In
            // multi mode the existing marks are left alone.
            if (multiButton == false)
            {
                OnStackItemSelected(sender, e);

            }
            // After a successful browse the list is rebuilt in single-folder mode, and the multi
            // switch is turned off.
            if (BrowseFolder(true, AddToUserFolderListEnum.Ask) == true)
            {
                lmv5.multipleLocationButton.SetSwitch(false);
                UpdateUserFolderList(app.GetCurrentUser(), lmv5.scrollerPanel, "select folder", true);
            }
            if (multiButton == false)
            {
                ClearUpperListMenuViewUsersFoldersSelection();
                ClearUpperListMenuViewUsersFolders();
            }
        }

        /// <summary>
        /// How a browsed folder is treated: Yes adds it, No does not, and Ask shows a dialog first.
        /// What each answer does depends on the browser method.
        /// </summary>
        enum AddToUserFolderListEnum
        {
            Yes,
            No,
            Ask
        };

        /// <summary>
        /// Returns true when a folder was picked. setCurrentFolder decides whether the pick also
        /// becomes the current folder.
        /// </summary>
        private bool BrowseFolder(bool setCurrentFolder = true, AddToUserFolderListEnum addToUserFolderList = AddToUserFolderListEnum.No)
        {
            bool success = false;
            App app = ((App)Application.Current);
            User user = app.GetCurrentUser();

            // The browser used depends on settings. When the user has their own folder info, their
            // network or local choice decides. Otherwise the app's default network setting
            // decides, then whether local browsing is allowed.
            if (user.useScanFolderInfo == true)
            {
                if (user.useNetworkFolder == true)
                {
                    success = SelectNetWorkFolder(user, setCurrentFolder, addToUserFolderList);
                }
                else
                {
                    success = SelectLocalRestrictedFolder(user, setCurrentFolder, addToUserFolderList);
                }
            }
            else
            {
                if (app.appSettings.isDefaultScanFolderNetwork == true)
                {
                    success = SelectNetWorkFolder(user, setCurrentFolder, addToUserFolderList);
                }
                else
                {
                    if (app.appSettings.allowLocalFolderBrowsing == true)
                    {
                        success = SelectLocalUnrestictedFolder(user, setCurrentFolder, addToUserFolderList);
                    }
                    else
                    {
                        success = SelectLocalRestrictedFolder(user, setCurrentFolder, addToUserFolderList);
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Appends one row per folder entry whose favourite flag equals the favourite argument.
        /// Hidden entries are skipped unless showHidden is set, and home entries are never listed.
        /// </summary>
        private void AddUserFolderToMenu(StackPanel scrollerPanel, bool favourite, string data2Purpose, bool showHidden = false, bool multiFolderSelect = false)
        {
            App app = ((App)Application.Current);
            // The folders are read from app.currentUser. The user that UpdateUserFolderList
            // receives only decides whether this runs.
            foreach (UsersFolderItem uf in app.currentUser.userFolders)
            {
                // A row is created for every entry but is added to the panel only when foundDir is
                // set.
                MenuSelection ms = new MenuSelection();
                bool foundDir = false;
                // This is called once for favourites and once for the rest, so favourites are
                // listed first.
                if (favourite == uf.isFavourite)
                {
                    if ((uf.isDisplayed == true) || (showHidden == true))
                    {
                        // The home folder is left out here because UpdateUserFolderList adds its
                        // own home row.
                        if (uf.isUsersHomeFolder == false)
                        {
                            // The display name wins. Without one, a network folder shows its
                            // server path and a local folder shows its name. An entry with neither
                            // is skipped.
                            if (string.IsNullOrWhiteSpace(uf.displayName) == true)
                            {
                                if (string.IsNullOrWhiteSpace(uf.networkServer + uf.folderName) == false)
                                {
                                    if (uf.isNetworkFolder == true)
                                    {
                                        ms.title.Text = app.GetServerPath(uf.networkServer, uf.folderName);
                                    }
                                    else
                                    {
                                        ms.title.Text = uf.folderName;
                                    }
                                    foundDir = true;
                                }
                            }
                            else
                            {
                                ms.title.Text = uf.displayName;
                                foundDir = true;
                            }
                        }
                        if (foundDir == true)
                        {
                            // Items without an id get one now, because selection and the multi
                            // list refer to folders by id.
                            if (string.IsNullOrWhiteSpace(uf.id) == true)
                            {
                                uf.CreateId();
                            }
                            ms.dataTextStr = uf.id;
                            // The purpose text ("select folder", "edit folder", "remove folder")
                            // travels with the row and tells OnUsersListedFolderSelected what a
                            // tap does.
                            ms.dataTextStr2 = data2Purpose;
                            if (multiFolderSelect == false)
                            {
                                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                                ms.hitButton.Click += new RoutedEventHandler(OnUsersListedFolderSelected);
                            }
                            else
                            {
                                ms.hitButton.Click += new RoutedEventHandler(OnMultiStackItemSelected);

                                // In multi mode the rows already in the destination list are shown
                                // selected.
                                if (app.multipleDestiantionScanToFileList.IndexOf(ms.dataTextStr) >= 0)
                                {
                                    ms.selected = true;
                                }
                            }
                            scrollerPanel.Children.Add(ms);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the panel and rebuilds it: an optional home row, then favourites, then other
        /// folders. modetext becomes each row's purpose, and multiFolderSelect swaps the select
        /// handlers for toggle handlers.
        /// </summary>
        private void UpdateUserFolderList(User user, StackPanel scrollerPanel, string modetext, bool addHomeDirectory, bool showHidden = false, bool multiFolderSelect = false)
        {
            App app = ((App)Application.Current);

            // The panel is cleared even when user is null, which leaves an empty list.
            scrollerPanel.Children.Clear();
            if (user != null)
            {
                if (addHomeDirectory == true)
                {
                    MenuSelection ms = new MenuSelection();
                    // Users with their own folder info see the home label; others see the default
                    // folder label.
                    if (user.useScanFolderInfo == true)
                    {
                        ms.title.Text = Properties.Resources.HomeFolderString;
                    }
                    else
                    {
                        ms.title.Text = Properties.Resources.DefaultFolderString;
                    }
                    if (multiFolderSelect == false)
                    {
                        ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                        ms.hitButton.Click += new RoutedEventHandler(OnHomeFolderClick);
                    }
                    else
                    {
                        ms.hitButton.Click += new RoutedEventHandler(ONMultiStackHomeButtonSelected);
                        // In multi mode the home row is marked when the user's list has a home
                        // entry. It carries the tag "Home" until it is first ticked, and then the
                        // entry's id replaces the tag.
                        if (modetext == "select folder")
                        {
                            foreach (UsersFolderItem ufi in app.currentUser.userFolders)
                            {
                                if (ufi.isUsersHomeFolder == true)
                                {
                                    ms.selected = true;
                                }
                            }
                        }
                        ms.dataTextStr = "Home";
                    }
                    scrollerPanel.Children.Add(ms);
                }

                // No folder rows are added when the list is null or empty.
                if ((user.userFolders != null) && (user.userFolders.Count > 0))
                {
                    AddUserFolderToMenu(scrollerPanel, true, modetext, showHidden, multiFolderSelect);
                    AddUserFolderToMenu(scrollerPanel, false, modetext, showHidden, multiFolderSelect);
                }
            }
        }

        /// <summary>
        /// Toggles the tapped row's mark, then adds or removes its id in the destination list to
        /// match.
        /// </summary>
        private void OnMultiStackItemSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender as Button);
            ms.selected = !ms.selected;
            AddRemoveItemToMultiFolderList(sender);
        }

        /// <summary>
        /// Only values the app accepts as folder ids are added or removed, and an id is never added
        /// twice.
        /// </summary>
        private void AddRemoveItemToMultiFolderList(object sender)
        {
            App app = ((App)Application.Current);
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if ((ms != null) && (app.IsFolderStringAnID(ms.dataTextStr) == true))
            {
                if (ms.selected == true)
                {
                    if (app.multipleDestiantionScanToFileList.IndexOf(ms.dataTextStr) < 0)
                    {
                        app.multipleDestiantionScanToFileList.Add(ms.dataTextStr);
                    }
                }
                else
                {
                    if (app.multipleDestiantionScanToFileList.IndexOf(ms.dataTextStr) >= 0)
                    {
                        app.multipleDestiantionScanToFileList.Remove(ms.dataTextStr);
                    }
                }
            }
        }

        private void ONMultiStackHomeButtonSelected(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            MenuSelection ms1 = GetMenuSelectionFromButton(sender);
            // The mark is flipped first, and the new state decides whether the home id is added or
            // removed.
            ms1.selected = !ms1.selected;
            Preset p = app.GetCurrentPreset();
            User u = app.GetCurrentUser();
            UsersFolderItem ufiHome = null;
            if (u.userFolders.Count > 0)
            {
                ufiHome = GetUsersFolderListHome();
            }
            // Ticking home adds the home entry's id to the destination list. Nothing is added when
            // the user has no home entry.
            if (ms1.selected == true)
            {
                if (ufiHome != null)
                {
                    app.multipleDestiantionScanToFileList.Add(ufiHome.id);
                    ms1.dataTextStr = ufiHome.id;
                }
            }
            else
            {
                if (ufiHome != null)
                {
                    if (app.multipleDestiantionScanToFileList.IndexOf(ufiHome.id) >= 0)
                    {
                        app.multipleDestiantionScanToFileList.Remove(ufiHome.id);
                    }

                }
            }
            // Every tap here overrides the preset's folder and sets the multi marker, even when
            // the home mark was just cleared.
            app.OverrideCurrentPresetFolderSettings();
            scanViewData.scanFolderStr = "***MULTI***";
        }

        /// <summary>
        /// Takes the home entry's id out of the destination list when it is there. Nothing happens
        /// when the list is empty or no home entry exists.
        /// </summary>
        private void RemoveHomeFolderFromMultiFolderList()
        {
            App app = ((App)Application.Current);
            if (app.multipleDestiantionScanToFileList.Count > 0)
            {
                UsersFolderItem ufiHome = GetUsersFolderListHome();
                if (ufiHome != null)
                {
                    if (app.multipleDestiantionScanToFileList.IndexOf(ufiHome.id) >= 0)
                    {
                        app.multipleDestiantionScanToFileList.Remove(ufiHome.id);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first entry flagged as home, or null when the user has none or the folder
        /// list is null.
        /// </summary>
        private UsersFolderItem GetUsersFolderListHome()
        {
            App app = ((App)Application.Current);
            UsersFolderItem ufiHome = null;
            User u = app.GetCurrentUser();
            if (u.userFolders != null)
            {
                foreach (UsersFolderItem ufi in u.userFolders)
                {
                    if (ufi.isUsersHomeFolder == true)
                    {
                        ufiHome = ufi;
                        break;
                    }
                }
            }
            return ufiHome;
        }

        /// <summary>
        /// Home restores the preset's own folder and clears any chosen folder id.
        /// </summary>
        private void OnHomeFolderClick(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            User u = app.GetCurrentUser();
            app.OverrideCurrentPresetFolderSettings();
            scanViewData.scanFolderStr = scanViewData.currentPreset.scanFolder;
            scanViewData.FolderID = "";
        }

        /// <summary>
        /// Opens the edit level with add, edit and remove entries. In single mode it also marks
        /// this row and clears the marks in the list.
        /// </summary>
        private void OnEditUserFolderList(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            ListMenuViewUsersFolders lmv5 = menu2 as ListMenuViewUsersFolders;
            bool enableAddButton = true;

            if (lmv5 != null)
            {
                if (lmv5.multipleLocationButton.onSwitch.on == true)
                {
                    enableAddButton = false;
                }
                else
                {
                    // In single mode the edit row is marked like any other choice.
                    OnStackItemSelected(sender, e);
                }
            }
            // The upper folder marks are cleared only when multi mode is off.
            if (enableAddButton == true)
            {
                ClearUpperListMenuViewUsersFolders();
            }

            menu3 = new ListMenuView("FILE_SETTINGS");
            ListMenuView lmv = menu3 as ListMenuView;
            lmv.title.Text = Properties.Resources.EditFolderListString;
            // menu3 is the edit level, and its back button slides to menu2, the folder list.
            lmv.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);
            lmv.BackButton.Visibility = Visibility.Visible;

            MenuSelection ms1 = new MenuSelection();

            ms1.title.Text = Properties.Resources.AddLocationString;
            ms1.OnwardArrow.Visibility = Visibility.Visible;
            ms1.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms1.hitButton.Click += new RoutedEventHandler(OnAddUserFolderLocation);
            lmv.scrollerPanel.Children.Add(ms1);

            MenuSelection ms2 = new MenuSelection();

            ms2.title.Text = Properties.Resources.EditFolderSettingsString;
            ms2.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms2.hitButton.Click += new RoutedEventHandler(OnEditFolderSettings);
            ms2.OnwardArrow.Visibility = Visibility.Visible;
            lmv.scrollerPanel.Children.Add(ms2);

            MenuSelection ms3 = new MenuSelection();

            ms3.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms3.hitButton.Click += new RoutedEventHandler(OnShowRemoveUseFolderList);
            ms3.title.Text = Properties.Resources.RemoveFolderString;
            ms3.OnwardArrow.Visibility = Visibility.Visible;
            lmv.scrollerPanel.Children.Add(ms3);

            SlideLeft(menu3);
        }

        /// <summary>
        /// Lists every folder, hidden ones included, in edit mode at level four. A tap reaches
        /// OnEditFolder through OnUsersListedFolderSelected.
        /// </summary>
        private void OnEditFolderSettings(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            menu4 = new ListMenuView("FILE_SETTINGS");
            ListMenuView lmv4 = menu4 as ListMenuView;
            lmv4.title.Text = Properties.Resources.EditFolderSettingsString;
            lmv4.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);
            lmv4.BackButton.Visibility = Visibility.Visible;

            UpdateUserFolderList(app.GetCurrentUser(), lmv4.scrollerPanel, "edit folder", false, true);

            SlideLeft(menu4);
        }

        /// <summary>
        /// The same list in remove mode; a tap asks for confirmation before the folder is removed.
        /// </summary>
        private void OnShowRemoveUseFolderList(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            menu4 = new ListMenuView("FILE_SETTINGS");
            ListMenuView lmv4 = menu4 as ListMenuView;
            lmv4.title.Text = Properties.Resources.RemoveFolderString;
            lmv4.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);
            lmv4.BackButton.Visibility = Visibility.Visible;

            UpdateUserFolderList(app.GetCurrentUser(), lmv4.scrollerPanel, "remove folder", false, true);

            SlideLeft(menu4);
        }

        private void OnAddUserFolderLocation(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            User u = app.GetCurrentUser();

            bool allowNetworkLocationAccess = true;
            // Each user level has its own setting for network entries in the folder list. When it
            // is off, the local browsers are used instead, unrestricted if local browsing is
            // allowed.
            if (((u.userLevel == UserLevel.PowerUser) && (app.appSettings.allowUserFolderListNetworkLocationsForPowerUsers == false)) ||
                ((u.userLevel == UserLevel.User) && (app.appSettings.allowUserFolderListNetworkLocationsForUsers == false)) ||
                ((!app.appSettings.UsersActive) && (app.appSettings.allowUsersFolderListNetworkLocationsForNoUsers == false)))
            {
                allowNetworkLocationAccess = false;
            }
            if (allowNetworkLocationAccess == true)
            { 
                UserListFolderDialog uld = new UserListFolderDialog();
                // A confirmed dialog adds its folder as it is and saves the user.
                bool? result = uld.ShowDialog();

                if (result == true)
                {
                    u.userFolders.Add(uld.folderInfo);
                    u.modified = true;
                    app.SaveCurrentUser();
                }
            }
            else if (app.appSettings.allowLocalFolderBrowsing == true)
            {
                // open unrestricted folder explorer
                SelectLocalUnrestictedFolder(u, false, AddToUserFolderListEnum.Yes);
            }
            else
            {
                // Current user directory can select from restricted files based on setup in settings file
                SelectLocalRestrictedFolder(u, false, AddToUserFolderListEnum.Yes);
            }

            // The folder list is rebuilt afterwards, keeping the current multi mode.
            ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
            UpdateUserFolderList(u, lmv.scrollerPanel, "select folder", true, false, lmv.multipleLocationButton.onSwitch.on);
        }

        private void OnUsersListedFolderSelected(object sender, RoutedEventArgs e)
        {
            ClearUpperListMenuViewUsersFoldersSelection();
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                UsersFolderItem ufi = GetUserFolderFromID(ms.dataTextStr);

                // A row without an id does nothing.
                if (string.IsNullOrWhiteSpace(ms.dataTextStr) == true)
                {

                }
                else if (ufi != null)
                {
                    // For "select folder" the folder id is stored, not the path.
                    if (ms.dataTextStr2 == "select folder")
                    {
                        scanViewData.scanFolderStr = ufi.id;
                    }
                    if (ms.dataTextStr2 == "remove folder")
                    {
                        // The result is true only for yes; any other result keeps the folder.
                        bool? result = new AreYouSureDialog { title = { Text = Properties.Resources.RemoveThisStringFolder } }.ShowDialog();
                        if (result == true)
                        {
                            // The tapped button is passed so RemoveFolderListItem can collapse its
                            // row at once.
                            RemoveFolderListItem(sender, ufi);
                        }
                    }
                    if (ms.dataTextStr2 == "edit folder")
                    {
                        OnEditFolder(ufi);
                    }
                }
            }
        }

        /// <summary>
        /// Builds level five for one folder: path and alias rows that open dialogs, plus favourite
        /// and display switches. Each row carries the folder id so its handler can find the entry
        /// again.
        /// </summary>
        private void OnEditFolder(UsersFolderItem uf)
        {
            App app = ((App)Application.Current);
            menu5 = new ListMenuView("FILE_SETTINGS");
            ListMenuView lmv5 = menu5 as ListMenuView;
            lmv5.title.Text = Properties.Resources.EditFolderSettingsString;
            // Back slides to menu4, the edit list.
            lmv5.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu4);
            lmv5.BackButton.Visibility = Visibility.Visible;

            MenuSelection ms1 = new MenuSelection();

            if (uf.isNetworkFolder == true)
            {
                ms1.title.Text = Properties.Resources.FolderString + ": " + app.GetServerPath(uf.networkServer, uf.folderName);
            }
            else
            {
                ms1.title.Text = Properties.Resources.FolderString + ": " + uf.folderName;
            }
            ms1.hitButton.Click += new RoutedEventHandler(OnEditFolderInfo);
            ms1.OnwardArrow.Visibility = Visibility.Visible;
            ms1.dataTextStr = uf.id;
            lmv5.scrollerPanel.Children.Add(ms1);

            MenuSelection ms2 = new MenuSelection();

            ms2.title.Text = Properties.Resources.FolderAliasString + ": " + uf.displayName;
            ms2.hitButton.Click += new RoutedEventHandler(OnFolderAlias);
            ms2.OnwardArrow.Visibility = Visibility.Visible;
            ms2.dataTextStr = uf.id;
            lmv5.scrollerPanel.Children.Add(ms2);

            MenuSelectionSwitch ms3 = new MenuSelectionSwitch();

            ms3.SetTitleText(Properties.Resources.FavouriteString + ": ", 320);
            ms3.dataTextStr = uf.id;
            ms3.hitButton.Click += new RoutedEventHandler(OnChangeFolderIsFavouriteSwitch);
            if (uf.isFavourite == true)
            {
                ms3.SetSwitch(true);
            }
            else
            {
                ms3.SetSwitch(false);
            }
            lmv5.scrollerPanel.Children.Add(ms3);

            MenuSelectionSwitch ms4 = new MenuSelectionSwitch();

            ms4.SetTitleText(Properties.Resources.DisplayString + ": ", 320);
            ms4.dataTextStr = uf.id;
            ms4.hitButton.Click += new RoutedEventHandler(OnChangeFolderIsDisplayedSwitch);
            if (uf.isDisplayed == true)
            {
                ms4.SetSwitch(true);
            }
            else
            {
                ms4.SetSwitch(false);
            }
            lmv5.scrollerPanel.Children.Add(ms4);

            SlideLeft(menu5);
        }
        private void OnFolderAlias(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            App app = ((App)Application.Current);
            if (ms != null)
            {
                UsersFolderItem uf = GetUserFolderFromID(ms.dataTextStr);
                if (uf != null)
                {
                    // The alias dialog starts with the current display name.
                    FolderAliasDia lvli = new FolderAliasDia(uf.displayName);
                    bool? result = lvli.ShowDialog();
                    if (result == true)
                    {
                        uf.displayName = lvli.name;
                        User u = app.GetCurrentUser();
                        ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
                        // The folder list in menu2 is rebuilt so the new alias shows, keeping the
                        // current multi mode.
                        UpdateUserFolderList(u, lmv.scrollerPanel, "select folder", true, false, IsMultiFolderSelected());
                        // This row's own label is updated directly, because level five is not
                        // rebuilt.
                        ms.title.Text = Properties.Resources.FolderAliasString + ": " + uf.displayName;
                        ListMenuView lmv4 = menu4 as ListMenuView;
                        UpdateUserFolderList(u, lmv4.scrollerPanel, "edit folder", false, false, false);
                        u.modified = true;
                        app.SaveCurrentUser();
                    }
                }
            }
        }

        private void OnEditFolderInfo(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                UsersFolderItem uf = GetUserFolderFromID(ms.dataTextStr);
                if (uf != null)
                {
                    // The dialog is given the existing entry to edit.
                    UserListFolderDialog uld = new UserListFolderDialog(uf);
                    bool? result = uld.ShowDialog();

                    if (result == true)
                    {
                        // An edit replaces the old entry with the dialog's result, removing it and
                        // then adding the new one, so the folder gets whatever id the dialog's
                        // item carries.
                        RemoveFolderListItem(null, uf);
                        App app = ((App)Application.Current);
                        User u = app.GetCurrentUser();
                        if (u != null)
                        {
                            u.userFolders.Add(uld.folderInfo);
                            u.modified = true;
                            app.SaveCurrentUser();
                            ms.title.Text = Properties.Resources.FolderString + ": " + uld.folderInfo.GetDisplayedName();
                        }

                        ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
                        UpdateUserFolderList(app.GetCurrentUser(), lmv.scrollerPanel, "select folder", true, false, IsMultiFolderSelected());
                        ListMenuView lmv5 = menu4 as ListMenuView;
                        UpdateUserFolderList(app.GetCurrentUser(), lmv5.scrollerPanel, "edit folder", false, true);
                    }
                }
            }
        }

        /// <summary>
        /// Flips the entry's display flag in memory and rebuilds the list in menu2, so a hidden
        /// entry drops out of it.
        /// </summary>
        private void OnChangeFolderIsDisplayedSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch ms = GetMenuSelectionSwitchFromButton(sender);
            if (ms != null)
            {
                UsersFolderItem uf = GetUserFolderFromID(ms.dataTextStr);
                if (uf != null)
                {
                    uf.isDisplayed = !uf.isDisplayed;
                }

                App app = ((App)Application.Current);
                ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
                UpdateUserFolderList(app.GetCurrentUser(), lmv.scrollerPanel, "select folder", true, false, IsMultiFolderSelected());
            }
        }

        /// <summary>
        /// Flips the favourite flag, and the rebuild then moves the entry between the favourite
        /// group and the other group.
        /// </summary>
        private void OnChangeFolderIsFavouriteSwitch(object sender, RoutedEventArgs e)
        {
            MenuSelectionSwitch ms = GetMenuSelectionSwitchFromButton(sender);
            if (ms != null)
            {
                UsersFolderItem uf = GetUserFolderFromID(ms.dataTextStr);
                if (uf != null)
                {
                    uf.isFavourite = !uf.isFavourite;
                }

                App app = ((App)Application.Current);
                ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
                UpdateUserFolderList(app.GetCurrentUser(), lmv.scrollerPanel, "select folder", true, false, IsMultiFolderSelected());
            }
        }

        /// <summary>
        /// Removes the entry with the matching id from the current user, saves, drops its id from
        /// the destination list and rebuilds menu2's list. A null sender skips collapsing a row, as
        /// OnEditFolderInfo uses it.
        /// </summary>
        private void RemoveFolderListItem(object sender, UsersFolderItem uf)
        {
            if (sender != null)
            {
                MenuSelection ms = GetMenuSelectionFromButton(sender);
                if (ms != null)
                {
                    // Collapsing hides the tapped row at once, before menu2's list is rebuilt.
                    ms.Visibility = Visibility.Collapsed;
                }
            }
            App app = ((App)Application.Current);

            User u = app.GetCurrentUser();
            if (u != null)
            {
                foreach (UsersFolderItem ufi in u.userFolders)
                {
                    if (ufi.id == uf.id)
                    {
                        // If the removed folder is the preset's current folder, the choice falls
                        // back to home first.
                        if (scanViewData.currentPreset.scanFolder == uf.id)
                        {
                            // OnHomeFolderClick reads neither argument, so nulls are passed.
                            OnHomeFolderClick(null, null);
                        }
                        u.userFolders.Remove(ufi);
                        u.modified = true;
                        app.SaveCurrentUser();

                        if (app.multipleDestiantionScanToFileList.Contains(ufi.id) == true)
                        {
                            app.multipleDestiantionScanToFileList.Remove(ufi.id);
                        }

                        ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
                        UpdateUserFolderList(u, lmv.scrollerPanel, "select folder", true, false, IsMultiFolderSelected());
                        // This stops after the first match. The collection was changed inside the
                        // foreach, so iterating on would throw.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A linear search of the current user's folders by id. It returns null when there is no
        /// user or no match.
        /// </summary>
        private UsersFolderItem GetUserFolderFromID(string idStr)
        {
            User u = ((App)Application.Current).GetCurrentUser();
            if (u != null)
            {
                foreach (UsersFolderItem ufi in u.userFolders)
                {
                    if (ufi.id == idStr)
                    {
                        return ufi;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Opens a server folder browser. Users without their own folder info browse the app's
        /// default share with the default credentials, and users with their own info browse their
        /// base folder. Returns true only when a folder was picked.
        /// </summary>
        private bool SelectNetWorkFolder(User user = null, bool setCurrentFolder = true, AddToUserFolderListEnum addToUserFolderList = AddToUserFolderListEnum.No)
        {
            string baseNetworkFolder = "";
            App app = ((App)Application.Current);
            // The add-to-list question is built up front with yes and no labels, and is shown only
            // in Ask mode.
            MessageDialog af = new MessageDialog(Properties.Resources.AddTheFolderToFolderListString, true);
            af.SetOkCancelText(Properties.Resources.YesString, Properties.Resources.NoString);
            // The default network folder branch runs only for users without their own folder info,
            // and only for Windows shares with a non-empty base path.
            if (user.useScanFolderInfo == false)
            {
                if (app.appSettings.isDefaultScanFolderNetwork == true)
                {
                    if (app.appSettings.defaultFoldershareType == folderShareType.Windows_share)
                    {
                        baseNetworkFolder = app.GetServerPath(app.appSettings.defaultNetworkServer, app.appSettings.defaultNetworkScanFolder);
                        if (baseNetworkFolder != "")
                        {
                            // The stored password is decrypted only to build the credentials for
                            // the folder browser.
                            NetworkCredential creds = App.MakeNetworkCredentials(app.appSettings.defaultUserCredenatialsName, SecString.Decrypt(app.appSettings.defaultUserCredentialsPasswordSec), app.appSettings.defaultUserCredentialsDomain);
                            ServerFolderSelection fsd = new ServerFolderSelection(baseNetworkFolder, creds);
                            // Timers pause while the browser is open. They restart right after it
                            // closes, or in the catch block if it throws.
                            app.TimersStop();
                            try
                            {
                                bool? result = fsd.ShowDialog();
                                app.TimersStart();
                                bool needToAdd = true;
                                bool isTemp = false;
                                if (result == true)
                                {
                                    if (setCurrentFolder == true)
                                    {
                                        // The raw picked path becomes the current folder before
                                        // any entry is added.
                                        scanViewData.scanFolderStr = fsd.GetSelectedPath();
                                    }
                                    // Both answers add the folder. Yes adds it as displayed. No
                                    // adds it hidden and marked temporary, so the chosen path
                                    // still has an entry.
                                    if (addToUserFolderList == AddToUserFolderListEnum.Ask)
                                    {
                                        bool? result3 = af.ShowDialog();
                                        if (result3 != null)
                                        {
                                            if ((bool)result3)
                                            {
                                                addToUserFolderList = AddToUserFolderListEnum.Yes;
                                                needToAdd = true;
                                            }
                                            else
                                            {
                                                addToUserFolderList = AddToUserFolderListEnum.Yes;
                                                needToAdd = false;
                                                isTemp = true;
                                            }
                                        }
                                    }
                                    if (addToUserFolderList == AddToUserFolderListEnum.Yes)
                                    {
                                        // Both answers reach here, since each sets Yes. A dialog
                                        // that returns null leaves Ask, and nothing is added.
                                        AddNetworkHomeSubFolderToUsersFolderList(user, fsd.GetSelectedPath(), needToAdd, isTemp);
                                    }
                                    return true;
                                }
                            }
                            catch (Exception e)
                            {
                                // A failed browse shows the error and restarts the timers. It then
                                // falls through to return false.
                                BaseMessageDialog.ShowDialog(e.Message, false);
                                app.TimersStart();
                            }
                        }
                    }
                }
            }
            else
            {
                // This branch covers users who have their own Windows-share network folder.
                if ((user.useScanFolderInfo == true) && (user.useNetworkFolder == true) && (user.userfoldershareType == folderShareType.Windows_share))
                {
                    NetworkCredential creds = app.GetUserNetworkCredentials(null);
                    baseNetworkFolder = app.GetServerPath(user.networkServer, user.baseNetworkFolder);
                    ServerFolderSelection fsd = new ServerFolderSelection(baseNetworkFolder, creds);
                    try
                    {
                        bool? result2 = fsd.ShowDialog();
                        if (result2 == true)
                        {
                            if (addToUserFolderList == AddToUserFolderListEnum.Ask)
                            {
                                // Here a no answer adds nothing, unlike the default-share branch.
                                bool? result3 = af.ShowDialog();
                                if (result3 != null)
                                {
                                    if ((bool)result3)
                                    {
                                        addToUserFolderList = AddToUserFolderListEnum.Yes;
                                    }
                                }
                            }
                            if (addToUserFolderList == AddToUserFolderListEnum.Yes)
                            {
                                // When added, the new entry's id becomes the current folder.
                                // Otherwise the raw path is used and multi mode is switched off.
                                UsersFolderItem ufi = AddFoldertoUsersFolderList(user, fsd.GetSelectedPath());
                                if (setCurrentFolder == true)
                                {
                                    scanViewData.scanFolderStr = ufi.id;
                                }
                            }
                            else
                            {
                                if (setCurrentFolder == true)
                                {
                                    scanViewData.scanFolderStr = fsd.GetSelectedPath();
                                    ListMenuViewUsersFolders lmv = menu2 as ListMenuViewUsersFolders;
                                    if (lmv != null)
                                    {
                                        lmv.multipleLocationButton.SetSwitch(false);
                                    }
                                }
                            }
                            return true;
                        }
                    }
                    catch (Exception e)
                    {
                        BaseMessageDialog.ShowDialog(e.Message, false);
                        app.TimersStart();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Creates and saves a network entry for a folder picked on a share. It gets a new id,
        /// display and temp flags from the caller, and credentials from the user or the app
        /// defaults.
        /// </summary>
        private void AddNetworkHomeSubFolderToUsersFolderList(User user, string folder, bool isDisplayed, bool isTemp)
        {
            App app = ((App)Application.Current);

            UsersFolderItem uf = new UsersFolderItem();
            uf.CreateId();
            uf.isNetworkFolder = true;
            uf.isDisplayed = isDisplayed;
            uf.isTemp = isTemp;
            if (user.useScanFolderInfo == true)
            {
                uf.userCredenatialsName = user.userCredenatialsName;
                uf.userCredentialsPasswordSec = user.userCredentialsPasswordSec;
                uf.userfoldershareType = user.userfoldershareType;
                uf.networkServer = user.networkServer;
                uf.userCredentialsDomain = user.userCredentialsDomain;
            }
            else
            {
                uf.userCredenatialsName = app.appSettings.defaultUserCredenatialsName;
                uf.userCredentialsPasswordSec = app.appSettings.defaultUserCredentialsPasswordSec;
                // The default branch always stores a Windows share type.
                uf.userfoldershareType = folderShareType.Windows_share;
                uf.networkServer = app.appSettings.defaultNetworkServer;
                uf.userCredentialsDomain = app.appSettings.defaultUserCredentialsDomain;
            }
            uf.folderName = folder;
            // The server prefix is removed from the path, because the server is stored on its own
            // field. For example, with server "\\srv" the path "\\srv\scans" stores "\scans".
            if (uf.folderName.StartsWith(uf.networkServer) == true)
            {
                uf.folderName = uf.folderName.Remove(0, uf.networkServer.Length);
            }
            user.userFolders.Add(uf);
            user.modified = true;
            app.SaveCurrentUser();
        }

        /// <summary>
        /// Creates a folder entry with a new id, adds it and saves. For network users the
        /// credentials are then copied on and the user is saved a second time. The new entry is
        /// returned so callers can use its id.
        /// </summary>
        private UsersFolderItem AddFoldertoUsersFolderList(User user, string folder, bool isDisplayed = true, bool isTemp = false)
        {
            App app = ((App)Application.Current);

            UsersFolderItem uf = new UsersFolderItem();
            uf.CreateId();
            // The path is stored whole; no server prefix is removed here.
            uf.folderName = folder;
            uf.isDisplayed = isDisplayed;
            uf.isTemp = isTemp;
            user.userFolders.Add(uf);
            user.modified = true;
            app.SaveCurrentUser();
            // Network credentials are copied from the user, or from the app defaults, only when
            // the user scans to a network folder. The item is saved again afterwards.
            if (user.useNetworkFolder == true)
            {
                if (user.useScanFolderInfo == true)
                {
                    uf.userCredenatialsName = user.userCredenatialsName;
                    uf.userCredentialsPasswordSec = user.userCredentialsPasswordSec;
                    uf.userCredentialsDomain = user.userCredentialsDomain;
                }
                else
                {
                    uf.userCredenatialsName = app.appSettings.defaultUserCredenatialsName;
                    uf.userCredentialsPasswordSec = app.appSettings.defaultUserCredentialsPasswordSec;
                    uf.userCredentialsDomain = app.appSettings.defaultUserCredentialsDomain;
                }
            }
            app.SaveCurrentUser();
            return uf;
        }

        /// <summary>
        /// Uses the Windows Forms folder browser with no root limit. Timers are paused around the
        /// browser and the add question, and restarted before the method returns.
        /// </summary>
        private bool SelectLocalUnrestictedFolder(User user = null, bool setCurrentFolder = true, AddToUserFolderListEnum addToUserFolderList = AddToUserFolderListEnum.No)
        {
            App app = ((App)Application.Current);
            var fbd = new System.Windows.Forms.FolderBrowserDialog();
            MessageDialog af = new MessageDialog(Properties.Resources.AddTheFolderToFolderListString, true);
            af.SetOkCancelText(Properties.Resources.YesString, Properties.Resources.NoString);
            app.TimersStop();
            bool success = false;
            // Only OK counts; any other result returns false.
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (setCurrentFolder == true)
                {
                    scanViewData.scanFolderStr = fbd.SelectedPath;
                }

                bool needToAdd = true;
                bool isTemp = false;
                if (addToUserFolderList == AddToUserFolderListEnum.Ask)
                {
                    bool? result3 = af.ShowDialog();
                    if (result3 != null)
                    {
                        if ((bool)result3)
                        {
                            addToUserFolderList = AddToUserFolderListEnum.Yes;
                            needToAdd = true;
                        }
                        else
                        {
                            // A no answer still adds the folder, hidden and marked temporary.
                            addToUserFolderList = AddToUserFolderListEnum.Yes;
                            needToAdd = false;
                            isTemp = true;
                        }
                    }
                }
                if (addToUserFolderList == AddToUserFolderListEnum.Yes)
                {
                    AddFoldertoUsersFolderList(user, fbd.SelectedPath, needToAdd, isTemp);
                }
                success = true;
            }
            app.TimersStart();
            return success;
        }

        private bool SelectLocalRestrictedFolder(User user, bool setCurrentFolder = true, AddToUserFolderListEnum addToUserFolderList = AddToUserFolderListEnum.No)
        {
            App app = ((App)Application.Current);

            MessageDialog af = new MessageDialog(Properties.Resources.AddTheFolderToFolderListString, true);
            af.SetOkCancelText(Properties.Resources.YesString, Properties.Resources.NoString);

            UsbFolderSelection fsd;

            // The restricted browser is rooted at the user's folder when local browsing is
            // allowed. Otherwise it is rooted at the app's restricted folder, and it opens at the
            // preset folder when that lies inside the restricted root.
            if (app.appSettings.allowLocalFolderBrowsing == true)
            {
                fsd = new UsbFolderSelection(true, user.scanFolder, null);
            }
            else if (scanViewData.currentPreset.scanFolder.Contains(app.restrictedScanFolder) == true)
            {
                fsd = new UsbFolderSelection(true, app.restrictedScanFolder, scanViewData.currentPreset.scanFolder);
            }
            else
            {
                fsd = new UsbFolderSelection(true, app.restrictedScanFolder, null);
            }

            app.TimersStop();
            // Timers pause only for the browser; the add question below runs with the timers on.
            bool? result = fsd.ShowDialog();
            app.TimersStart();
            if (result == true)
            {
                if (setCurrentFolder == true)
                {
                    scanViewData.scanFolderStr = fsd.GetSelectedPath();
                }
                bool needToAdd = true;
                bool isTemp = false;

                if (addToUserFolderList == AddToUserFolderListEnum.Ask)
                {
                    bool? result3 = af.ShowDialog();
                    if (result3 != null)
                    {
                        if ((bool)result3)
                        {
                            addToUserFolderList = AddToUserFolderListEnum.Yes;
                            needToAdd = true;
                        }
                        else
                        {
                            addToUserFolderList = AddToUserFolderListEnum.Yes;
                            needToAdd = false;
                            isTemp = true;
                        }
                    }
                }
                if (addToUserFolderList == AddToUserFolderListEnum.Yes)
                {
                    UsersFolderItem ufi = AddFoldertoUsersFolderList(user, fsd.GetSelectedPath(), needToAdd, isTemp);
                    // When the folder was added as temporary, its id replaces the raw path as the
                    // current folder.
                    if (needToAdd == false)
                    {
                        // Example: a no answer leaves needToAdd false, so the new entry's id
                        // replaces the path as the current folder.
                        scanViewData.scanFolderStr = ufi.id;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the file type row, hidden in long-scan mode through longScanItemsHidden.
        /// </summary>
        private void AddFileType()
        {
            MenuSelection fileType = new MenuSelection();
            BindTextBlock(fileType.title, "fileTypeStr");
            BindUserControlVisability(fileType, "longScanItemsHidden");

            menu1.scrollerPanel.Children.Add(fileType);

            fileType.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            fileType.hitButton.Click += new RoutedEventHandler(OnShowFileTypeList);
        }

        /// <summary>
        /// Lists the file types allowed for the colour mode and multi-PDF state. The row that
        /// matches the preset's file type string starts marked.
        /// </summary>
        private void OnShowFileTypeList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("FILE_TYPE");
            ListMenuView mls = menu2 as ListMenuView;
            mls.title.Text = Properties.Resources.FileTypeString;

            App app = ((App)Application.Current);
            List<FileType> ftl = new List<FileType>();
            app.GetFileTypeList(ftl, scanViewData.currentPreset.colourMode, scanViewData.multiPdfValid);

            for (int i = 0; i < ftl.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = ftl[i].name;
                if (ms.title.Text == app.GetFileTypeString(scanViewData.currentPreset.scanFileType))
                {
                    ms.selected = true;
                }
                else
                {
                    ms.selected = false;

                }
                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnChangeFileType);

                mls.scrollerPanel.Children.Add(ms);
            }
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// The row's visible name is what is stored in fileTypeStr.
        /// </summary>
        private void OnChangeFileType(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            scanViewData.fileTypeStr = ms.title.Text;
        }

        /// <summary>
        /// Added only for users allowed to change file names, the same test used for the prefix
        /// row.
        /// </summary>
        private void AddTimeStamp()
        {
            App app = ((App)Application.Current);
            bool show = app.CanCurrentChangeFilname();
            if (show == true)
            {
                timeStampSwitch = new MenuSelectionSwitch();
                timeStampSwitch.SetTitleText(Properties.Resources.FileNameDateStampString + ": ", 320);
                timeStampSwitch.hitButton.Click += new RoutedEventHandler(OnChangetimeStamp);
                menu1.scrollerPanel.Children.Add(timeStampSwitch);
            }
        }

        private void OnChangetimeStamp(object sender, RoutedEventArgs e)
        {
            scanViewData.timeStampOn = timeStampSwitch.onSwitch.on;
        }

        private void AddScanToEmail()
        {
            App app = ((App)Application.Current);
            bool allowed = app.CanCurrentUserUseEmail();
            if (allowed == true)
            {
                emailSwitch = new MenuSelectionSwitch();
                BindUserControlVisability(emailSwitch, "longScanItemsHidden");
                emailSwitch.SetTitleText(Properties.Resources.EmailString + ": ", 320);
                menu1.scrollerPanel.Children.Add(emailSwitch);
                // Without email details, the switch stays in the list but is disabled, its toggle
                // is hidden and its setting text is replaced; no click handler is attached.
                if (app.appSettings.emailDetailsSet == false)
                {
                    emailSwitch.IsEnabled = false;
                    emailSwitch.onSwitch.Visibility = Visibility.Hidden;
                    emailSwitch.setting.Text = Properties.Resources.UnavailableString;
                }
                else
                {
                    emailSwitch.hitButton.Click += new RoutedEventHandler(OnChangeEmail);
                }
            }
        }

        private void OnChangeEmail(object sender, RoutedEventArgs e)
        {
            scanViewData.emailOn = emailSwitch.onSwitch.on;
        }

        private void AddScanToCloud()
        {
            App app = ((App)Application.Current);
            // The switch and the service row are added only when some cloud service can upload.
            bool cloudIsAvailable = app.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_UPLOAD);

            if (cloudIsAvailable == true)
            {
                cloudSwitch = new MenuSelectionSwitch();
                BindUserControlVisability(cloudSwitch, "longScanItemsHidden");
                cloudSwitch.SetTitleText(Properties.Resources.CloudString + ": ", 320);
                cloudSwitch.hitButton.Click += new RoutedEventHandler(OnChangecloud);
                menu1.scrollerPanel.Children.Add(cloudSwitch);
                cloudSelection = new MenuSelection();
                // The service row's visibility follows cloudSelectVis, which OnPresetChanged sets
                // from the preset.
                BindUserControlVisability(cloudSelection, "cloudSelectVis");
                BindTextBlock(cloudSelection.title, "cloudServiceString");
                // The service picker is wired only when both Dropbox and Box can upload. With one
                // service, the row only shows its name.
                if ((app.IsCloudServiceAvailable(CloudServiceName.CSN_DROPBOX, CloudServiceFunction.CSF_UPLOAD) == true) && (app.IsCloudServiceAvailable(CloudServiceName.CSN_BOX, CloudServiceFunction.CSF_UPLOAD) == true))
                {
                    cloudSelection.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
                    cloudSelection.hitButton.Click += new RoutedEventHandler(OnSelectCloudService);

                }
                menu1.scrollerPanel.Children.Add(cloudSelection);
            }
        }

        /// <summary>
        /// Only the flag is written; the service row's visibility changes in OnPresetChanged, not
        /// here.
        /// </summary>
        private void OnChangecloud(object sender, RoutedEventArgs e)
        {
            scanViewData.cloudOn = cloudSwitch.onSwitch.on;
        }

        /// <summary>
        /// Two fixed rows, and the one matching the user's effective last service starts marked.
        /// </summary>
        private void OnSelectCloudService(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("SETTINGS");
            ListMenuView lmv = menu2 as ListMenuView;
            lmv.title.Text = Properties.Resources.CloudServiceString;

            CloudServiceName last = GetUsersLastCloudService();
            MenuSelection ms = new MenuSelection();
            ms.title.Text = "DropBox";
            if (last == CloudServiceName.CSN_DROPBOX)
            {
                ms.selected = true;
            }

            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnCloudServiceDropBoxSelected);
            lmv.scrollerPanel.Children.Add(ms);

            ms = new MenuSelection();
            ms.title.Text = "Box";
            if (last == CloudServiceName.CSN_BOX)
            {
                ms.selected = true;
            }
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnCloudServiceBoxSelected);
            lmv.scrollerPanel.Children.Add(ms);
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Stores the choice on the current user object and updates the bound label.
        /// </summary>
        private void OnCloudServiceDropBoxSelected(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).GetCurrentUser().lastUsedCloudService = CloudServiceName.CSN_DROPBOX;
            scanViewData.SetCloudServiceString(CloudServiceName.CSN_DROPBOX);
        }

        private void OnCloudServiceBoxSelected(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).GetCurrentUser().lastUsedCloudService = CloudServiceName.CSN_BOX;
            scanViewData.SetCloudServiceString(CloudServiceName.CSN_BOX);
        }

        /// <summary>
        /// Dropbox is the default when the user has no last service. If the preferred service
        /// cannot upload, the other one is chosen. If neither can, the preference is returned as it
        /// is.
        /// </summary>
        private CloudServiceName GetUsersLastCloudService()
        {
            App app = ((App)Application.Current);
            User u = app.GetCurrentUser();
            CloudServiceName usersLast = CloudServiceName.CSN_DROPBOX;
            // CSN_ANY counts as no preference, so Dropbox stays the starting choice.
            if (u.lastUsedCloudService != CloudServiceName.CSN_ANY)
            {
                usersLast = u.lastUsedCloudService;
            }
            if (app.IsAnyCloudServiceAvailable(CloudServiceFunction.CSF_UPLOAD) == true)
            {
                if ((usersLast == CloudServiceName.CSN_DROPBOX) && (app.IsCloudServiceAvailable(CloudServiceName.CSN_DROPBOX, CloudServiceFunction.CSF_UPLOAD) == false))
                {
                    usersLast = CloudServiceName.CSN_BOX;
                }
                // Example: with Box preferred but only Dropbox able to upload, the first test is
                // passed over and the second switches to Dropbox.
                if ((usersLast == CloudServiceName.CSN_BOX) && (app.IsCloudServiceAvailable(CloudServiceName.CSN_BOX, CloudServiceFunction.CSF_UPLOAD) == false))
                {
                    usersLast = CloudServiceName.CSN_DROPBOX;
                }
            }
            return usersLast;
        }

        /// <summary>
        /// Its visibility follows longScanItemsVisable, while file type, quality and fine detail
        /// follow longScanItemsHidden.
        /// </summary>
        private void AddLongScanFileCompression()
        {
            MenuSelection fileType = new MenuSelection();
            BindTextBlock(fileType.title, "longFileCompression");
            BindUserControlVisability(fileType, "longScanItemsVisable");

            menu1.scrollerPanel.Children.Add(fileType);

            fileType.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            fileType.hitButton.Click += new RoutedEventHandler(OnShowLongScanFileCompression);
        }

        private void OnShowLongScanFileCompression(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("QUALITY");
            ListMenuView mls = menu2 as ListMenuView;
            mls.title.Text = Properties.Resources.FileCompressionString;

            App app = ((App)Application.Current);

            MenuTextBlock setting = new MenuTextBlock();
            // The text block is bound to the same longFileCompression property as the menu row, so
            // both update as the slider moves.
            this.BindTextBlock(setting.TBlock, "longFileCompression");
            mls.scrollerPanel.Children.Add(setting);

            SliderControl sc = new SliderControl();
            // JPEG quality is 1–100 in steps of 1. The label is seeded from the preset before the
            // handler is attached.
            sc.SetMaxMinStep(1, 100, 1);
            sc.mainSlider.Value = scanViewData.currentPreset.longScanJpqQuality;
            scanViewData.longFileCompression = scanViewData.currentPreset.longScanJpqQuality.ToString();
            sc.mainSlider.ValueChanged += OnLongFileCompressionChanged;
            mls.scrollerPanel.Children.Add(sc);
            // This list opens with SlideLeft, while the other menu2 lists open with SetFirstMenu.
            SlideLeft(menu2);
        }

        private void OnLongFileCompressionChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider gives doubles, and the value is truncated to a whole number: 72.9 becomes
            // 72.
            scanViewData.longFileCompression = ((int)e.NewValue).ToString();
            // Both the label and the stored setting get the truncated value.
            scanViewData.SetLongScanFileCompression((int)e.NewValue);
        }

        /// <summary>
        /// The quality row is hidden in long-scan mode, like the file type row.
        /// </summary>
        private void AddQualitySelection()
        {
            MenuSelection qualityType = new MenuSelection();
            BindTextBlock(qualityType.title, "qualityTypeStr");
            BindUserControlVisability(qualityType, "longScanItemsHidden");

            menu1.scrollerPanel.Children.Add(qualityType);

            qualityType.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            qualityType.hitButton.Click += new RoutedEventHandler(OnShowQualityTypeList);
        }

        /// <summary>
        /// The marked row is the one whose name converts back to the preset's default quality.
        /// </summary>
        private void OnShowQualityTypeList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("QUALITY");
            ListMenuView mls = menu2 as ListMenuView;
            mls.title.Text = Properties.Resources.QualityString;

            App app = ((App)Application.Current);
            List<string> namel = new List<string>();
            app.GetQualityNameList(namel);

            for (int i = 0; i < namel.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = namel[i];
                if (app.GetQualityFromString(ms.title.Text) == scanViewData.currentPreset.defaultQuality)
                {
                    ms.selected = true;
                }
                else
                {
                    ms.selected = false;

                }
                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnChangeQualityType);

                mls.scrollerPanel.Children.Add(ms);
            }
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// The tapped row's name is stored as qualityTypeStr.
        /// </summary>
        private void OnChangeQualityType(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                scanViewData.qualityTypeStr = ms.title.Text;
            }
        }

        /// <summary>
        /// Adds the paper size row bound to paperSizeString. It has no long-scan binding.
        /// </summary>
        private void AddScanPaperSizeList()
        {
            MenuSelection paperType = new MenuSelection();
            BindTextBlock(paperType.title, "paperSizeString");

            menu1.scrollerPanel.Children.Add(paperType);

            paperType.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            paperType.hitButton.Click += new RoutedEventHandler(OnShowScanPaperSizeTypeList);
        }

        /// <summary>
        /// Opens the paper size list. Auto, auto to fixed width and full width always appear, then
        /// fixed and user entries depending on which size groups exist. The marks come from bound
        /// Active properties.
        /// </summary>
        private void OnShowScanPaperSizeTypeList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("PAPER_SIZE");
            ListMenuView mls = menu2 as ListMenuView;
            mls.title.Text = Properties.Resources.PaperSizeString;
            App app = ((App)Application.Current);

            MenuSelection2 autoSize = new MenuSelection2();
            autoSize.title.Text = Properties.Resources.AutoString;
            mls.scrollerPanel.Children.Add(autoSize);
            this.BindSelectRect(autoSize.selectRect, "AutoActive");
            // The three mode rows share OnScanSizeSelected2, which stores the row's title as the
            // paper size string.
            autoSize.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected2);

            MenuSelection2 autoSizeToFixed = new MenuSelection2();
            autoSizeToFixed.title.Text = Properties.Resources.AutoSizetoFixedWidthString;
            this.BindSelectRect(autoSizeToFixed.selectRect, "AutoSizeToFixActive");
            mls.scrollerPanel.Children.Add(autoSizeToFixed);
            autoSizeToFixed.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected2);

            MenuSelection2 fullWidth = new MenuSelection2();
            fullWidth.title.Text = Properties.Resources.FullWidthString;
            mls.scrollerPanel.Children.Add(fullWidth);
            this.BindSelectRect(fullWidth.selectRect, "FullWidthActive");
            fullWidth.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected2);

            // The fixed-size entry is shown only when at least one standard group is enabled, and
            // the user-size entry only when user sizes exist.
            app.PaperSizesInfo(out bool isISO, out bool isAnsi, out bool isJISB, out bool isARCH, out bool isUser);
            if (isISO || isAnsi|| isJISB|| isARCH)
            {
                MenuSelection2 fixedSizes = new MenuSelection2();
                // The title is bound to fixedPaperString rather than set to fixed text.
                this.BindTextBlock(fixedSizes.title, "fixedPaperString");
                fixedSizes.OnwardArrow.Visibility = Visibility.Visible;
                mls.scrollerPanel.Children.Add(fixedSizes);
                this.BindSelectRect(fixedSizes.selectRect, "FixedActive");
                fixedSizes.hitButton.Click += new RoutedEventHandler(OnFixedScanPaperSize);
            }

            if (isUser)
            {
                MenuSelection2 userSizes = new MenuSelection2();
                BindTextBlock(userSizes.title, "userPaperString");
                userSizes.OnwardArrow.Visibility = Visibility.Visible;
                mls.scrollerPanel.Children.Add(userSizes);
                BindSelectRect(userSizes.selectRect, "UserSizeActive");
                userSizes.hitButton.Click += new RoutedEventHandler(OnUserScanPaperSizeSelected);
            }

            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Level three: one row per enabled standard group, each opening its size list at level
        /// four.
        /// </summary>
        private void OnFixedScanPaperSize(object sender, RoutedEventArgs e)
        {
            menu3 = new ListMenuView("PAPER_SIZE");
            ListMenuView mls = menu3 as ListMenuView;
            mls.title.Text = Properties.Resources.PaperSizeString + " (" + Properties.Resources.FixedString + ")";
            App app = ((App)Application.Current);
            // The out parameters are listed as ISO, ANSI, ARCH, JISB here. In
            // OnShowScanPaperSizeTypeList the order is ISO, ANSI, JISB, ARCH.
            app.PaperSizesInfo(out bool isISO, out bool isAnsi, out bool isARCH, out bool isJISB, out bool isUSer);
            mls.BackButton.Visibility = Visibility.Visible;
            mls.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);
            if (isISO)
            {
                MenuSelection2 isoScaling = new MenuSelection2();
                BindTextBlock(isoScaling.title, "ISOPaperName");
                isoScaling.OnwardArrow.Visibility = Visibility.Visible;
                BindSelectRect(isoScaling.selectRect, "ISOActive");
                isoScaling.hitButton.Click += new RoutedEventHandler(OnIsoScanSizeSelected);
                mls.scrollerPanel.Children.Add(isoScaling);
            }
            if (isAnsi)
            {
                MenuSelection2 ansiScaling = new MenuSelection2();
                BindTextBlock(ansiScaling.title, "ANSIPaperName");
                ansiScaling.OnwardArrow.Visibility = Visibility.Visible;
                BindSelectRect(ansiScaling.selectRect, "ANSIActive");
                ansiScaling.hitButton.Click += new RoutedEventHandler(OnAnsiScanSizeSelected);
                mls.scrollerPanel.Children.Add(ansiScaling);
            }

            if (isARCH)
            {
                MenuSelection2 archScaling = new MenuSelection2();
                BindTextBlock(archScaling.title, "ARCHPaperName");
                archScaling.OnwardArrow.Visibility = Visibility.Visible;
                BindSelectRect(archScaling.selectRect, "ARCHActive");
                archScaling.hitButton.Click += new RoutedEventHandler(OnArchScanSizeSelected);
                mls.scrollerPanel.Children.Add(archScaling);
            }
            if (isJISB)
            {
                MenuSelection2 jisbScaling = new MenuSelection2();
                BindTextBlock(jisbScaling.title, "JISBPaperName");
                jisbScaling.OnwardArrow.Visibility = Visibility.Visible;
                // The JIS row binds only its title, with no selection fill.
                jisbScaling.hitButton.Click += new RoutedEventHandler(OnJISBScanSizeSelected);
                mls.scrollerPanel.Children.Add(jisbScaling);
            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// Level four list of JIS B sizes. The size equal to the preset's paperSize starts marked,
        /// and a tap stores the row's name.
        /// </summary>
        private void OnJISBScanSizeSelected(object sender, RoutedEventArgs e)
        {
            List<PaperSizesList.PaperSizes> pszList = ((App)Application.Current).GetPaperSizeList(false, false, false, false, true, false);
            menu4 = new ListMenuView("PAPER_SIZE");
            ListMenuView lmv4 = menu4 as ListMenuView;
            lmv4.BackButton.Visibility = Visibility.Visible;
            lmv4.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);
            lmv4.title.Text = Properties.Resources.PaperSizeString + " (JIS)";
            // Every entry is listed, with no portrait filter as in OnScaleByPaper, and labels come
            // from getPaperName().
            for (int i = 0; i < pszList.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = pszList[i].getPaperName();
                if (pszList[i].paperRef == scanViewData.currentPreset.paperSize)
                {
                    ms.selected = true;
                }

                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected);
                lmv4.scrollerPanel.Children.Add(ms);
            }

            SlideLeft(menu4);
        }

        /// <summary>
        /// User sizes open at level three directly from the paper size list, so back returns to
        /// menu2.
        /// </summary>
        private void OnUserScanPaperSizeSelected(object sender, RoutedEventArgs e)
        {
            List<PaperSizesList.PaperSizes> pszList = ((App)Application.Current).GetPaperSizeList(false, false, false, false, false, true);
            menu3 = new ListMenuView("PAPER_SIZE");
            ListMenuView lmv4 = menu3 as ListMenuView;
            lmv4.BackButton.Visibility = Visibility.Visible;
            lmv4.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu2);
            lmv4.title.Text = Properties.Resources.PaperSizeString + " (" + Properties.Resources.UserString + ")";
            for (int i = 0; i < pszList.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = pszList[i].getPaperName();
                if (pszList[i].paperRef == scanViewData.currentPreset.paperSize)
                {
                    ms.selected = true;
                }

                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected);
                lmv4.scrollerPanel.Children.Add(ms);
            }

            SlideLeft(menu3);
        }

        /// <summary>
        /// The same as the JIS B list, for ARCH sizes.
        /// </summary>
        private void OnArchScanSizeSelected(object sender, RoutedEventArgs e)
        {
            List<PaperSizesList.PaperSizes> pszList = ((App)Application.Current).GetPaperSizeList(false, false, false, true, false, false);
            menu4 = new ListMenuView("PAPER_SIZE");
            ListMenuView lmv4 = menu4 as ListMenuView;
            lmv4.BackButton.Visibility = Visibility.Visible;
            lmv4.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);
            lmv4.title.Text = Properties.Resources.PaperSizeString + " (ARCH)";
            for (int i = 0; i < pszList.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = pszList[i].getPaperName();
                if (pszList[i].paperRef == scanViewData.currentPreset.paperSize)
                {
                    ms.selected = true;
                }

                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected);
                lmv4.scrollerPanel.Children.Add(ms);
            }

            SlideLeft(menu4);
        }

        /// <summary>
        /// The same as the JIS B list, for ANSI sizes.
        /// </summary>
        private void OnAnsiScanSizeSelected(object sender, RoutedEventArgs e)
        {
            List<PaperSizesList.PaperSizes> pszList = ((App)Application.Current).GetPaperSizeList(false, false, true, false, false, false);
            menu4 = new ListMenuView("PAPER_SIZE");
            ListMenuView lmv4 = menu4 as ListMenuView;
            lmv4.BackButton.Visibility = Visibility.Visible;
            lmv4.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);
            lmv4.title.Text = Properties.Resources.PaperSizeString + " (ANSI)";
            for (int i = 0; i < pszList.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = pszList[i].getPaperName();
                if (pszList[i].paperRef == scanViewData.currentPreset.paperSize)
                {
                    ms.selected = true;
                }

                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected);
                lmv4.scrollerPanel.Children.Add(ms);
            }

            SlideLeft(menu4);
        }

        /// <summary>
        /// The same as the JIS B list, for ISO sizes.
        /// </summary>
        private void OnIsoScanSizeSelected(object sender, RoutedEventArgs e)
        {
            List<PaperSizesList.PaperSizes> pszList = ((App)Application.Current).GetPaperSizeList(false, true, false, false, false, false);
            menu4 = new ListMenuView("PAPER_SIZE");
            ListMenuView lmv4 = menu4 as ListMenuView;
            lmv4.BackButton.Visibility = Visibility.Visible;
            lmv4.BackButton.hitButton.Click += new RoutedEventHandler(OnBackButtonToMenu3);
            lmv4.title.Text = Properties.Resources.PaperSizeString + " (ISO)";
            for (int i = 0; i < pszList.Count; i++)
            {
                MenuSelection ms = new MenuSelection();
                ms.title.Text = pszList[i].getPaperName();
                if (pszList[i].paperRef == scanViewData.currentPreset.paperSize)
                {
                    ms.selected = true;
                }

                ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                ms.hitButton.Click += new RoutedEventHandler(OnScanSizeSelected);
                lmv4.scrollerPanel.Children.Add(ms);
            }

            SlideLeft(menu4);
        }
        /// <summary>
        /// For the mode rows, the row's title is stored as the paper size string.
        /// </summary>
        private void OnScanSizeSelected2(object sender, RoutedEventArgs e)
        {
            MenuSelection2 ms = GetMenuSelectionFromButton2(sender);
            if (ms != null)
            {
                scanViewData.paperSizeString = ms.title.Text;
            }
        }
        /// <summary>
        /// The same for the plain rows of the size lists.
        /// </summary>
        private void OnScanSizeSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection ms = GetMenuSelectionFromButton(sender);
            if (ms != null)
            {
                scanViewData.paperSizeString = ms.title.Text;
            }
        }

        /// <summary>
        /// Adds a rendering intent row bound to renderingIntentStr.
        /// </summary>
        private void AddRenderingIntent()
        {
            MenuSelection rend_i = new MenuSelection();
            BindTextBlock(rend_i.title, "renderingIntentStr");
            menu1.scrollerPanel.Children.Add(rend_i);
            rend_i.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            rend_i.hitButton.Click += new RoutedEventHandler(OnRenderingIntent);
        }

        /// <summary>
        /// Two rows, absolute and relative. The mark follows the preset's renderingIntent, with
        /// COLORIMETRIC marking the relative row.
        /// </summary>
        private void OnRenderingIntent(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("INTENT");
            ListMenuView mls = menu2 as ListMenuView;
            mls.title.Text =Properties.Resources.RenderingIntentString;
            MenuSelection ms = new MenuSelection();
            ms.title.Text = Properties.Resources.AbsoluteWhitePointString;
            ms.hitButton.Click += new RoutedEventHandler(OnAbsoluteRenderingIntent);
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            if (scanViewData.currentPreset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
            {
                ms.selected = true;
            }
            mls.scrollerPanel.Children.Add(ms);
            ms = new MenuSelection();
            ms.title.Text = Properties.Resources.RelativeWhitePointString;
            ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
            ms.hitButton.Click += new RoutedEventHandler(OnRelativeRenderingIntent);
            if (scanViewData.currentPreset.renderingIntent == RENDERING_INTENT.COLORIMETRIC)
            {
                ms.selected = true;
            }
            mls.scrollerPanel.Children.Add(ms);
            menuSlide.SetFirstMenu(menu2);
        }

        private void OnRelativeRenderingIntent(object sender, RoutedEventArgs e)
        {
            scanViewData.renderingIntentStr = Properties.Resources.RelativeWhitePointString;
        }

        private void OnAbsoluteRenderingIntent(object sender, RoutedEventArgs e)
        {
            scanViewData.renderingIntentStr = Properties.Resources.AbsoluteWhitePointString;
        }

        /// <summary>
        /// Marks the preset header as the first highlight, and copies the preset name so the header
        /// binding shows it.
        /// </summary>
        private void AddPresetsSelection()
        {
            scanViewData.PresetName = scanViewData.currentPreset.PresetName;
            menu1.ScrollerTitle.selected = true;
            menu1.ScrollerTitle.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            menu1.ScrollerTitle.hitButton.Click += new RoutedEventHandler(OnShowPresetsList);
            BindTextBlock(menu1.ScrollerTitle.title, "PresetName");

        }

        /// <summary>
        /// Resetting rebuilds the preset list and reselects the preset header in the left menu, so
        /// the right panel and the highlight agree. OnPresetChanged then pushes the preset's values
        /// into the switches.
        /// </summary>
        private void OnResetPreset(object sender, RoutedEventArgs e)
        {
            scanViewData.ResetCustomPreset();
            OnShowPresetsList(null, null);
            // The header button is passed as sender so OnMenu1ItemSelected takes its header
            // branch.
            OnMenu1ItemSelected(menu1.ScrollerTitle.hitButton, null);
            OnPresetChanged();
            
        }

        private void OnShowPresetsList(object sender, RoutedEventArgs e)
        {
            menu2 = new ListMenuView("SETTINGS");
            ListMenuView mls = menu2 as ListMenuView;
            mls.scrollerPanel.Children.Clear();
            mls.title.Text = Properties.Resources.PresetString;

            App app = ((App)Application.Current);
            List<Preset> presetList = new List<Preset>();
            // GetPresetsDisplay fills the list for the current type and user name.
            app.presets.GetPresetsDisplay(presetList, scanViewData.currentPreset.type, app.currentUser.name);
            // Power users have a per-user favourite list stored on the preset, so their favourite
            // flag is recomputed from that list. Other users use the preset's own isFavorite flag.
            if (app.GetCurrentUserLevel(false) == UserLevel.PowerUser)
            {

                for (int i = 0; i < presetList.Count; i++)
                {
                    if (presetList[i].favouriteList.Contains(app.currentUser.name))
                    {
                        presetList[i].isFavoritePowerUser = true;
                    }
                    else
                    {
                        presetList[i].isFavoritePowerUser = false;
                    }
                }
                // Ordering by the negated flag puts favourites first: false sorts before true.
                // OrderBy is stable, so the order that GetPresetsDisplay returned is kept within
                // each group.
                presetList = presetList.OrderBy(o => !o.isFavoritePowerUser).ToList();
            }
            else
            {
                // Example: the list [A, B*, C, D*], where * marks a favourite, orders as [B, D, A,
                // C].
                presetList = presetList.OrderBy(o => !o.isFavorite).ToList();
            }

            for (int i = 0; i < presetList.Count; i++)
            {
                bool presetAvailable = true;
                // A preset is hidden when it is switched off globally, or, for a power user only,
                // when that user is on its display-off list.
                if ((app.GetCurrentUserLevel(false) == UserLevel.PowerUser) && (presetList[i].displayOffUserList.Contains(app.currentUser.name)))
                {
                    presetAvailable = false;
                }

                if (presetList[i].presetDisplayed == false)
                {
                    presetAvailable = false;
                }

                if (presetAvailable == true)
                {
                    MenuSelection ms = new MenuSelection();
                    ms.title.Text = presetList[i].PresetName;

                    ms.hitButton.Click += new RoutedEventHandler(OnStackItemSelected);
                    ms.hitButton.Click += new RoutedEventHandler(OnChangePreset);
                    mls.scrollerPanel.Children.Add(ms);

                    // The selection mark is matched by name against the current preset, so a
                    // hidden current preset leaves no item selected.
                    if (ms.title.Text == scanViewData.currentPreset.PresetName)
                    {
                        ms.selected = true;
                    }
                }
            }

            menuSlide.SetFirstMenu(menu2);
        }

        private void OnChangePreset(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);

            // This walks up the logical tree from the clicked button to its MenuSelection, because
            // the preset name lives in that item's title. The loop expects such an ancestor to
            // exist.
            DependencyObject Parent = (sender as Button).Parent;
            while (!(Parent is MenuSelection))
            {
                Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
            }
            MenuSelection ms = Parent as MenuSelection;

            // The preset is looked up by its displayed name and the current preset type. Two
            // presets of one type with the same name therefore cannot be told apart here.
            scanViewData.SetCurrentPreset(ms.title.Text, scanViewData.currentPreset.type);
            // OnPresetChanged then re-syncs the switches and clears any scale-by-paper pair.
            OnPresetChanged();
        }

        /// <summary>
        /// Walks up from the button to the first MenuSelection2 ancestor. sender must be a Button,
        /// and the loop assumes such an ancestor exists.
        /// </summary>
        private MenuSelection2 GetMenuSelectionFromButton2(object sender)
        {
            DependencyObject Parent = (sender as Button).Parent;
            while (!(Parent is MenuSelection2))
            {
                Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
            }

            return Parent as MenuSelection2;
        }
        /// <summary>
        /// The same walk, stopping at a MenuSelectionSwitch.
        /// </summary>
        private MenuSelectionSwitch GetMenuSelectionSwitchFromButton(object sender)
        {
            DependencyObject Parent = (sender as Button).Parent;
            while (!(Parent is MenuSelectionSwitch))
            {
                Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
            }

            return Parent as MenuSelectionSwitch;
        }
        /// <summary>
        /// The same walk, stopping at a MenuSelection.
        /// </summary>
        private MenuSelection GetMenuSelectionFromButton(object sender)
        {
            DependencyObject Parent = (sender as Button).Parent;
            while (!(Parent is MenuSelection))
            {
                Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
            }

            return Parent as MenuSelection;
        }

        /// <summary>
        /// Adds the preset information row. The view it opens is built from the current preset each
        /// time.
        /// </summary>
        private void AddPresetInfo()
        {
            MenuSelection info = new MenuSelection();
            info.title.Text = Properties.Resources.PresetInformationString;
            info.hitButton.Click += new RoutedEventHandler(OnMenu1ItemSelected);
            info.hitButton.Click += new RoutedEventHandler(OnDisplayPresetInfo);
            this.menu1.scrollerPanel.Children.Add(info);
        }

        private void OnDisplayPresetInfo(object sender, RoutedEventArgs e)
        {
            menu2 = new PresetInformationView(scanViewData.currentPreset);
            menuSlide.SetFirstMenu(menu2);
        }

        /// <summary>
        /// Each switch is optional because each build adds a different subset. A null field means
        /// that build did not create it.
        /// </summary>
        private void OnPresetChanged()
        {
            if (emailSwitch != null)
            {
                emailSwitch.SetSwitch(scanViewData.currentPreset.scanToEmail);
            }

            if (cloudSwitch != null)
            {
                bool cloudOn = scanViewData.currentPreset.scanToCloud;
                cloudSwitch.SetSwitch(cloudOn);
                // The cloud service picker is shown only while cloud upload is on for the preset.
                if (cloudOn == true)
                {
                    scanViewData.cloudSelectVis = Visibility.Visible;

                }
                else
                {
                    scanViewData.cloudSelectVis = Visibility.Collapsed;
                }
            }
            if (timeStampSwitch != null)
            {
                timeStampSwitch.SetSwitch(scanViewData.currentPreset.scanTimeStampOn);

            }
            if (autoCropSwitch != null)
            {
                autoCropSwitch.SetSwitch(scanViewData.currentPreset.autoCrop);
            }
            if (autoRotateSwitch != null)
            {
                autoRotateSwitch.SetSwitch(scanViewData.currentPreset.printAutoRotate);
            }
            if (fineDetailSwitch != null)
            {
                fineDetailSwitch.SetSwitch(scanViewData.currentPreset.fineDetail);
            }

            // Reset the scale-by-paper selection on preset change
            fromScalePaper = null;
            fromScalePaperGroup = null;
            toScalePaper = null;
            toScalePaperGroup = null;

        }

        /// <summary>
        /// Every MenuSelection in both panels of the left menu is deselected, and then the tapped
        /// item, or the preset header, is selected. This keeps exactly one item highlighted.
        /// </summary>
        void OnMenu1ItemSelected(object sender, RoutedEventArgs e)
        {

            if (menu1 != null)
            {
                for (int i = 0; i < menu1.TopPanel.Children.Count; i++)
                {
                    MenuSelection ms = menu1.TopPanel.Children[i] as MenuSelection;
                    if (ms != null)
                    {
                        ms.selected = false;
                    }
                }
                for (int i = 0; i < menu1.scrollerPanel.Children.Count; i++)
                {
                    MenuSelection ms = menu1.scrollerPanel.Children[i] as MenuSelection;
                    if (ms != null)
                    {
                        ms.selected = false;
                    }
                }
            }
            // The header is cleared here too, apart from the panel loops.
            menu1.ScrollerTitle.selected = false;

            Button selected = sender as Button;
            // The comparison is by reference, so only the header's own button takes the header
            // branch.
            if (selected != menu1.ScrollerTitle.hitButton)
            {
                DependencyObject Parent = selected.Parent;
                while (!(Parent is MenuSelection))
                {
                    Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
                }
                (Parent as MenuSelection).selected = true;
            }
            else
            {
                menu1.ScrollerTitle.selected = true;
            }
        }

        /// <summary>
        /// This is single selection within one list: everything in the nearest StackPanel is
        /// cleared, and then the tapped item's MenuSelection is set.
        /// </summary>
        void OnStackItemSelected(object sender, RoutedEventArgs e)
        {
            Button selected = sender as Button;

            DependencyObject ParentP = selected.Parent;
            // The first StackPanel ancestor is the list that holds the row.
            while (!(ParentP is StackPanel))
            {
                ParentP = System.Windows.LogicalTreeHelper.GetParent(ParentP);
            }
            StackPanel sp = ParentP as StackPanel;
            if (sp != null)
            {
                for (int i = 0; i < sp.Children.Count; i++)
                {
                    MenuSelection ms = sp.Children[i] as MenuSelection;
                    if (ms != null)
                    {
                        ms.selected = false;
                    }
                }
            }

            DependencyObject Parent = selected.Parent;
            while (!(Parent is MenuSelection))
            {
                Parent = System.Windows.LogicalTreeHelper.GetParent(Parent);
            }
            (Parent as MenuSelection).selected = true;
        }

        /// <summary>
        /// Clears every MenuSelection mark in one panel without marking anything.
        /// </summary>
        private void DeselectSpanelMenuSelections(StackPanel sp)
        {
            {
                for (int i = 0; i < sp.Children.Count; i++)
                {
                    MenuSelection ms = sp.Children[i] as MenuSelection;
                    if (ms != null)
                    {
                        ms.selected = false;
                    }
                }
            }
        }
        #region Preferences

        private void OnScanPrefs(object sender, RoutedEventArgs e)
        {
             bool showCopySettings = false;
            // Copy settings (sets) are shown only for copy presets, and the long-scan option only
            // for scan and long-scan presets.
            if (scanViewData.currentPreset.type == PresetType.COPY_PRESET)
            {
                showCopySettings = true;
            }
            bool longScan = false;
            if ((scanViewData.currentPreset.type == PresetType.SCAN_PRESET) || (scanViewData.currentPreset.type == PresetType.LONG_SCAN_PRESET))
            {
                longScan = true;
            }
             // The preferences view is given the current values and builds its switches from them.
             // The handlers below read the switches back after each tap.
             menu2 = new MenuScanPreferences(scanViewData.previewOn, scanViewData.batchOn, scanViewData.setsOn, 
                        showCopySettings,
                        scanViewData.longScanOn, longScan);
            MenuScanPreferences psp = menu2 as MenuScanPreferences;
            // The view is shown before its switch handlers are attached.
            menuSlide.SetFirstMenu(menu2);

            psp.PreviewCntrl.hitButton.Click += new RoutedEventHandler(OnPreviewOnChanged);
            psp.SetsModeCntrl.hitButton.Click += new RoutedEventHandler(OnSetsOnChanged);
            psp.BatchModeCntrl.hitButton.Click += new RoutedEventHandler(OnBatchModeChanged);
            psp.LongScanCntrl.hitButton.Click += new RoutedEventHandler(OnLongScanChanged);

        }

        /// <summary>
        /// Long scan is switched by loading the default preset of the other type. The preset is
        /// loaded before the flag is flipped, and OnPresetChanged then syncs the switches to it.
        /// </summary>
        private void OnLongScanChanged(object sender, RoutedEventArgs e)
        {
            // swap is the new long-scan state: true loads the long-scan default preset, false the
            // scan default.
            bool swap = !scanViewData.longScanOn;
            App app = ((App)Application.Current);
            if (swap == true)
            {
                scanViewData.SetCurrentPreset(app.appSettings.defaultLongScanPresetName, PresetType.LONG_SCAN_PRESET);
            }
            else
            {
                scanViewData.SetCurrentPreset(app.appSettings.defaultPresetNameSCAN, PresetType.SCAN_PRESET);
            }
            scanViewData.longScanOn = !scanViewData.longScanOn;
            OnPresetChanged();
        }

        /// <summary>
        /// Turning batch mode off also ends an active batch and marks the scanner complete before
        /// the button is re-evaluated. Turning it on only re-evaluates the button.
        /// </summary>
        private void OnBatchModeChanged(object sender, RoutedEventArgs e)
        {
            MenuScanPreferences psp = menu2 as MenuScanPreferences;
            scanViewData.batchOn = psp.BatchModeCntrl.onSwitch.on;
            App app = ((App)Application.Current);
            if (psp.BatchModeCntrl.onSwitch.on)
            {
                SetGoButtonStatus(scanViewData.currentPreset.type);
            }
            else
            {
                app.batchModeActive = false;
                app.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
                SetGoButtonStatus(scanViewData.currentPreset.type);
            }
        }

        /// <summary>
        /// Copies the sets switch into setsOn. menu2 must still be the preferences view.
        /// </summary>
        private void OnSetsOnChanged(object sender, RoutedEventArgs e)
        {
            MenuScanPreferences psp = menu2 as MenuScanPreferences;
            scanViewData.setsOn = psp.SetsModeCntrl.onSwitch.on;
        }

        /// <summary>
        /// Copies the preview switch into previewOn. menu2 must still be the preferences view.
        /// </summary>
        private void OnPreviewOnChanged(object sender, RoutedEventArgs e)
        {
            MenuScanPreferences psp = menu2 as MenuScanPreferences;
            scanViewData.previewOn = psp.PreviewCntrl.onSwitch.on;
        }

        #endregion

        #region Grid View Bind Calls

        /// <summary>
        /// All bindings use scanViewData as their source, so the view updates when its properties
        /// change.
        /// </summary>
        private void BindTextBlock(TextBlock textBlock, string propertyName)
        {
            Binding binding = new Binding(propertyName);
            binding.Source = scanViewData;
            textBlock.SetBinding(TextBlock.TextProperty, binding);
        }

        private void BindSelectRect(Rectangle rec, string propertyName)
        {
            Binding binding = new Binding(propertyName);
            binding.Source = scanViewData;
            rec.SetBinding(Rectangle.FillProperty, binding);
        }

        private void BindUserControlVisability(UserControl uc, string propertyName)
        {
            Binding binding = new Binding(propertyName);
            binding.Source = scanViewData;
            // BindingOperations.SetBinding is the static form of SetBinding and has the same
            // effect.
            BindingOperations.SetBinding(uc, UserControl.VisibilityProperty, binding);
        }

        #endregion

        #region Slide Menu
        /// <summary>
        /// Runs when a slide animation finishes and turns the menus back on.
        /// </summary>
        private void OnStoryBoardComplete(object sender, EventArgs e)
        {
            EnableMenus(true);
        }

        /// <summary>
        /// Menus are disabled while a slide animation runs, so taps cannot start a second slide.
        /// They are enabled again when the storyboard completes.
        /// </summary>
        private void EnableMenus(bool enable)
        {
            if (menu1 != null)
            {
                menu1.IsEnabled = enable;
            }
            if (menu2 != null)
            {
                menu2.IsEnabled = enable;
            }
            if (menu3 != null)
            {
                menu3.IsEnabled = enable;
            }
            if (menu4 != null)
            {
                menu4.IsEnabled = enable;
            }
        }

        /// <summary>
        /// Disables the menus, records the completion handler, then starts the slide to the given
        /// level.
        /// </summary>
        private void SlideLeft(UserControl menu)
        {
            EnableMenus(false);
            storyBoardComplete = OnStoryBoardComplete;
            menuSlide.SlideLeft(menu, OnStoryBoardComplete);
        }

        /// <summary>
        /// The same as SlideLeft, in the other direction.
        /// </summary>
        private void SlideRight(UserControl menu)
        {
            EnableMenus(false);
            storyBoardComplete = OnStoryBoardComplete;
            menuSlide.SlideRight(menu, OnStoryBoardComplete);
        }

        /// <summary>
        /// Back buttons slide right to the level they name: menu4, menu3 or menu2.
        /// </summary>
        private void OnBackButtonToMenu4(object sender, RoutedEventArgs e)
        {
            SlideRight(menu4);
        }

        private void OnBackButtonToMenu3(object sender, RoutedEventArgs e)
        {
            SlideRight(menu3);
        }

        private void OnBackButtonToMenu2(object sender, RoutedEventArgs e)
        {
            SlideRight(menu2);
        }
        #endregion

        private void HomeButton_Click(object sender, RoutedEventArgs e)
        {
            App app = ((App)Application.Current);
            // Leaving the screen clears the per-visit job state: the multi-folder list, the
            // multi-PDF state, batch and sets mode. Preview and batch mode go back to their
            // defaults, so the next screen starts fresh.
            app.multipleDestiantionScanToFileList.Clear();
            app.multiPdfPgNum = 0;
            app.multiPdfActive = false;
            app.DeActivateBatchMode();
            app.CloseMultiPDF();
            // Pending sets printing is cleared only when sets mode was on. The flag is then forced
            // off in every case.
            if (app.appSettings.setsOn == true)
            {
                app.ClearSetsPrinting();
            }
            app.appSettings.setsOn = false;
            app.appSettings.batchModeOn = app.appSettings.defaultBatchModeOn;
            app.appSettings.previewOn = app.appSettings.defaultPreviewModeOn;
            if (app.CanCurrentUserSavePreset() == true)
            {
                // The offer to save applies only when the working preset is the custom one and the
                // screen is not print. It also requires that the user may save presets.
                if ((scanViewData.currentPreset.PresetName == Properties.Resources.CustomPresetString) && (scanViewData.currentPreset.type != PresetType.PRINT_PRESET))
                {
                    // Check to see if we want to save a custom preset
                    AreYouSureDialog msyn = new AreYouSureDialog();
                    msyn.title.Text = Properties.Resources.SaveCutomPreset;
                    // App timers are paused around each modal dialog and restarted afterwards, so
                    // the timers do not run while the dialog blocks.
                    app.TimersStop();
                    bool ? result = msyn.ShowDialog();
                    app.TimersStart();
                    if (result == true)
                    {
                        List<Preset> presetList = new List<Preset>();
                        // The numbered names are checked against this list, filled for the current
                        // preset type.
                        app.presets.GetPresetsAdmin(presetList, scanViewData.currentPreset.type);
                        string presetName = Properties.Resources.PresetString;
                        // When the default name is taken, numbered names are tried in turn until
                        // one matches no preset of this type. For example, with "Preset" and
                        // "Preset (1)" both taken, the loop settles on "Preset (2)".
                        if (app.GetPresetAdmin(presetName, scanViewData.currentPreset.type) != null)
                        {
                            int i = 0;
                            bool foundValid = false;
                            do
                            {
                                i++;
                                // NextName rebuilds from the text before " (", so feeding the
                                // previous result back in still gives "Preset (2)" from "Preset
                                // (1)", and not "Preset (1) (2)".
                                presetName = NextName(presetName, i);
                                foundValid = true;
                                for (int j = 0; j < presetList.Count; j++)
                                {
                                    if (presetName == presetList[j].PresetName)
                                    {
                                        foundValid = false;
                                    }
                                }

                            } while (foundValid == false);
                        }

                        // The dialog proposes the free name found above.
                        NewPresetNameDialog clNPND = new NewPresetNameDialog(presetName);
                        app.TimersStop();
                        bool? result2 = clNPND.ShowDialog();
                        app.TimersStart();

                        if (result2 == true)
                        {
                            string newPresetName = clNPND.GetPresetName();
                            // The name the user typed is checked again, because the dialog may
                            // return a name that already exists. It is then bumped the same way.
                            if (app.GetPresetAdmin(newPresetName, scanViewData.currentPreset.type) != null)
                            {
                                int i = 0;
                                bool foundValid = false;
                                do
                                {
                                    i++;
                                    newPresetName = NextName(newPresetName, i);
                                    foundValid = true;
                                    for (int j = 0; j < presetList.Count; j++)
                                    {
                                        if (newPresetName == presetList[j].PresetName)
                                        {
                                            foundValid = false;
                                        }
                                    }
                                } while (foundValid == false);
                            }
                            // The new preset is a copy of the working preset. It is stored at user
                            // level, so the custom preset itself stays untouched.
                            Preset addpreset = new Preset(scanViewData.currentPreset);
                            addpreset.PresetName = newPresetName;
                            addpreset.level = PresetLevel.USER_PRESET;
                            app.AddNewPreset(addpreset);
                        }
                    }
                }
            }
            // The scanner status is set to complete before going home, so the next screen does not
            // see a state left from this one.
            app.SetScannerStatus(SCANNERSTATUS.SCANNER_SCAN_COMPLETE);
            Switcher.ReturnToHome();
        }

        /// <summary>
        /// This replaces everything from the first " (" onward with " (num)", or appends it when
        /// there is no " (" or no ")". For example, "Scan (3)" with num 4 gives "Scan (4)", and
        /// "Scan" with num 1 gives "Scan (1)". A name with " (" in the middle, such as "A (b) c",
        /// also loses its tail.
        /// </summary>
        private string NextName(string presetName, int num)
        {
            string numString = " (" + num.ToString() + ")";
            string newName = presetName;
            bool foundNum = false;
            if (presetName.Contains(" (") && presetName.Contains(")"))
            {
                int loc = presetName.IndexOf(" (");
                newName = presetName.Substring(0, loc);
                newName += numString;
                foundNum = true;
            }
            if (foundNum == false)
            {
                newName = presetName + " (" + num.ToString() + ")";
            }
            return newName;
        }

        /// <summary>
        /// This maps a preset type to a start-button mode. FADGI and long scan use the scan rule.
        /// Any type not listed leaves the button unchanged.
        /// </summary>
        private void SetGoButtonStatus(PresetType func)
        {
            switch (func)
            {
                case PresetType.COPY_AND_ARCHIVE_PRESET:
                    {
                        SetStartButton("COPY_AND_ARCHIVE");
                        break;
                    }
                case PresetType.COPY_PRESET:
                    {
                        SetStartButton("COPY");
                        break;
                    }
                case PresetType.SCAN_PRESET:
                case PresetType.LONG_SCAN_PRESET:
                case PresetType.FADGI_PRESET:
                    {
                        SetStartButton("SCAN_TO_PC");
                        break;
                    }
                case PresetType.EDIT_PRESET:
                    {
                        SetStartButton("EDIT");
                        break;
                    }
                case PresetType.PRINT_PRESET:
                    {
                        SetStartButton("PRINT");
                        break;
                    }
            }
        }

        /// <summary>
        /// Decides whether the start button shows busy, waiting or enabled, from the app status,
        /// the scanner status and the readiness rule for the mode name.
        /// </summary>
        public void SetStartButton(string name)
        {
            App app = ((App)Application.Current);
            bool buttonOn = false;
            // While the app is busy the button only shows busy, and the readiness checks are
            // skipped.
            if (app.GetAppStatus() == APP_STATUS.APP_STATUS_BUSY)
            {
                // The UI is updated through the application dispatcher, so this method can also be
                // called from threads other than the UI thread.
                app.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    scanControl.goButton.ShowBusy();
                    return;
                }));
                // The outer return skips every check below.
                return;
            }
            bool showWait = false;

            // A scanner that is waiting for media overrides the enabled state. The button shows
            // the wait state whatever the readiness checks decide.
            if ( app.GetScannerStatus() == SCANNERSTATUS.SCANNER_AWAITING_MEDIA)
            {
                showWait = true;
            }

            switch (name)
            {
                case "COPY_AND_ARCHIVE":
                    {
                        // Copy and copy-and-archive need both the scanner and the printer ready.
                        if ((app.ScannerReady() == true) && (app.IsPrinterReady() == true))
                        {
                            buttonOn = true;
                        }
                        break;
                    }
                // FADGI_SCAN shares the scan rule, although SetGoButtonStatus passes SCAN_TO_PC
                // for FADGI presets.
                case "FADGI_SCAN":
                case "SCAN_TO_PC":
                    {
                        if (app.ScannerReady() == true)
                        {
                            // Scan needs the scanner ready. It is allowed when TaltaDor.isSC is set,
                            // or when a printer has been seen, or when printerLockAllowance is
                            // set.
                            if (TaltaDor.isSC == true)
                            {
                                buttonOn = true;
                            }
                            else if (((app.HasPrinterBeenSeen() == true) || (app.printerLockAllowance == true)))
                            {
                                buttonOn = true;
                            }
                        }
                        break;
                    }
                case "COPY":
                    {
                        if ((app.ScannerReady() == true) && (app.IsPrinterReady() == true))
                        {
                            buttonOn = true;
                        }
                        break;
                    }
                // All of these names share the print rule: the printer must be ready and a file
                // must be open for printing.
                case "TZ_32000_PRINTER":
                case "TZ_PRINTER":
                case "TM_PRINTER":
                case "TX_1300_PRINTER":
                case "TM_PRINTER_2023":
                case "GP300_PRINTER":
                case "GP2000_PRINTER":
                case "PRO_PRINTER":
                case "PRINT":
                    {
                        if ((app.IsPrinterReady() == true) && (app.fileOpenForPrint == true))
                        {
                            buttonOn = true;
                        }
                        break;
                    }
                case "EDIT":
                    {
                        if (app.fileOpenEdit == true)
                        {
                            buttonOn = true;
                        }
                        break;
                    }
            }
            // The enabled state is applied only when the scanner is not waiting for media.
            if (showWait == false)
            {
                app.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    scanControl.goButton.ShowEnabled(buttonOn);
                    return;
                }));
                return;
            }
            else
            {
                app.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate ()
                {
                    scanControl.goButton.ShowWait();
                    return;
                }));
            }
        }

        /// <summary>
        /// Unlike SetStartButton, this calls the button without the dispatcher.
        /// </summary>
        public void DisableGoButton()
        {
            scanControl.goButton.ShowEnabled(false);
        }

        /// <summary>
        /// Forwards the start tap to the app with false as its argument.
        /// </summary>
        void OnGoButton(object sender, RoutedEventArgs e)
        {
            ((App)Application.Current).OnGoButton(false);
        }
    }
}
