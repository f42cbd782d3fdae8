/*
 * Builds and handles the preset submenus for image adjustment (red shift, sharpening, brightness,
 * contrast and gamma) and for print settings (copies, position, scale, auto-crop, auto-rotate and
 * purpose) inside the partial SettingsView. Each builder creates a view, stores it in one of the
 * shared menu6, menu7 or menu8 fields, fills it with controls tied to settingsViewData, wires its
 * back button to the parent level's handler and shows it with SlideLeft. Slider handlers pass the
 * changed value to a settingsViewData setter together with the preset's current values for the
 * other parameters, so only one parameter changes at a time. Scaling by paper keeps a current
 * from/to paper pair and a saved "last" pair; a scale is computed only once both sides share a
 * group, and the back button restores the saved pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using TELSALIA.Logic.TaskWrapper;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        /// <summary>
        /// Only the red shift changes; green and blue are read back from currentEditPreset so they
        /// keep their values. The slider's double is cast to float for the setter.
        /// </summary>
        private void OnRedAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetColourChange((float)e.NewValue,
                                             settingsViewData.currentEditPreset.GreenShift,
                                             settingsViewData.currentEditPreset.BlueShift);
        }

        /// <summary>
        /// Fills the menu7 level with three sliders; its back button returns to the menu6 level.
        /// Ranges: amount 0 to 100 in steps of 0.1, radius 0 to 20 in steps of 0.1, threshold 0 to
        /// 255 in whole steps.
        /// </summary>
        private void OnPresetSharpening(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("");
            ListMenuView listMenu = menu7 as ListMenuView;
            listMenu.title.Text = Properties.Resources.SharpeningString;
            listMenu.BackButton.Visibility = Visibility.Visible;
            listMenu.BackButton.hitButton.Click += OnBackButtonToMenu6;
            MenuTextBlock menutext1 = new MenuTextBlock();
            BindTextBlock(menutext1.TBlock, "sharpeningAmountString");
            listMenu.scrollerPanel.Children.Add(menutext1);
            SliderControl slider1 = new SliderControl();
            slider1.SetMaxMinStep(0, 100, .1);
            // The start value is set before ValueChanged is subscribed, so loading the preset's
            // value does not call OnSharpeningAmount and push it back into settingsViewData.
            slider1.mainSlider.Value = settingsViewData.currentEditPreset.sharpenIntensity;
            slider1.mainSlider.ValueChanged += OnSharpeningAmount;
            listMenu.scrollerPanel.Children.Add(slider1);

            MenuTextBlock menutext2 = new MenuTextBlock();
            BindTextBlock(menutext2.TBlock, "sharpeningRadiusString");
            listMenu.scrollerPanel.Children.Add(menutext2);
            SliderControl slider2 = new SliderControl();
            slider2.SetMaxMinStep(0, 20, .1);
            slider2.mainSlider.Value = settingsViewData.currentEditPreset.sharpenRadius;
            slider2.mainSlider.ValueChanged += OnSharpeningRadius;
            listMenu.scrollerPanel.Children.Add(slider2);

            MenuTextBlock menutext3 = new MenuTextBlock();
            BindTextBlock(menutext3.TBlock, "sharpeningThresholdString");
            listMenu.scrollerPanel.Children.Add(menutext3);
            SliderControl slider3 = new SliderControl();
            slider3.SetMaxMinStep(0, 255, 1);
            slider3.mainSlider.Value = settingsViewData.currentEditPreset.sharpenThreshold;
            slider3.mainSlider.ValueChanged += OnSharpeningThreshold;
            listMenu.scrollerPanel.Children.Add(slider3);

            this.SlideLeft(listMenu);
        }

        /// <summary>
        /// The threshold is cast to int, which truncates toward zero; for example 12.7 becomes 12.
        /// With a step of 1 the slider normally yields whole numbers anyway.
        /// </summary>
        private void OnSharpeningThreshold(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetSharpening(settingsViewData.currentEditPreset.sharpenIntensity,
                                              settingsViewData.currentEditPreset.sharpenRadius,
                                              (int)e.NewValue);
        }

        /// <summary>
        /// The radius is passed as a double without conversion; intensity and threshold are re-read
        /// from currentEditPreset.
        /// </summary>
        private void OnSharpeningRadius(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetSharpening(settingsViewData.currentEditPreset.sharpenIntensity,
                                              e.NewValue,
                                              settingsViewData.currentEditPreset.sharpenThreshold);
        }

        /// <summary>
        /// The changed intensity goes first in SetSharpening, with radius and threshold taken from
        /// the current preset.
        /// </summary>
        private void OnSharpeningAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetSharpening(e.NewValue,
                                              settingsViewData.currentEditPreset.sharpenRadius,
                                              settingsViewData.currentEditPreset.sharpenThreshold);
        }

        /// <summary>
        /// Same pattern as the sharpening menu at the menu7 level. Brightness runs from -255 to 255
        /// and contrast from -100 to 100, both in whole steps. Gamma runs from 0 to 3 in steps of
        /// 0.1.
        /// </summary>
        private void OnPresetBrightnessAndContrast(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("");
            ListMenuView listMenu = menu7 as ListMenuView;
            listMenu.title.Text = Properties.Resources.BrightnessContrastString;
            listMenu.BackButton.Visibility = Visibility.Visible;
            listMenu.BackButton.hitButton.Click += OnBackButtonToMenu6;
            MenuTextBlock menutext1 = new MenuTextBlock();
            BindTextBlock(menutext1.TBlock, "brightnessString");
            listMenu.scrollerPanel.Children.Add(menutext1);
            SliderControl slider1 = new SliderControl();
            slider1.SetMaxMinStep(-255, 255, 1);
            // Each slider gets its preset value before its handler is attached, so opening the
            // menu does not fire OnBrightness, OnContrast or OnGamma.
            slider1.mainSlider.Value = settingsViewData.currentEditPreset.filterBrightness;
            slider1.mainSlider.ValueChanged += OnBrightness;
            listMenu.scrollerPanel.Children.Add(slider1);

            MenuTextBlock menutext2 = new MenuTextBlock();
            BindTextBlock(menutext2.TBlock, "ContrastString");
            listMenu.scrollerPanel.Children.Add(menutext2);
            SliderControl slider2 = new SliderControl();
            slider2.SetMaxMinStep(-100, 100, 1);
            slider2.mainSlider.Value = settingsViewData.currentEditPreset.filterContrast;
            slider2.mainSlider.ValueChanged += OnContrast;
            listMenu.scrollerPanel.Children.Add(slider2);

            MenuTextBlock menutext3 = new MenuTextBlock();
            BindTextBlock(menutext3.TBlock, "GammaString");
            listMenu.scrollerPanel.Children.Add(menutext3);
            SliderControl slider3 = new SliderControl();
            slider3.SetMaxMinStep(0, 3, 0.1);
            slider3.mainSlider.Value = settingsViewData.currentEditPreset.filterGamma;
            slider3.mainSlider.ValueChanged += OnGamma;
            listMenu.scrollerPanel.Children.Add(slider3);

            this.SlideLeft(listMenu);
        }

        /// <summary>
        /// Gamma is cast to float. Brightness and contrast are taken from the preset unchanged.
        /// </summary>
        private void OnGamma(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBrightnessContrast(settingsViewData.currentEditPreset.filterBrightness,
                                              settingsViewData.currentEditPreset.filterContrast,
                                              (float)e.NewValue);
        }

        /// <summary>
        /// Contrast is truncated to int. For example, -12.9 becomes -12.
        /// </summary>
        private void OnContrast(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBrightnessContrast(settingsViewData.currentEditPreset.filterBrightness,
                                              (int)e.NewValue,
                                              settingsViewData.currentEditPreset.filterGamma);
        }

        private void OnBrightness(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBrightnessContrast((int)e.NewValue,
                                              settingsViewData.currentEditPreset.filterContrast,
                                              settingsViewData.currentEditPreset.filterGamma);
        }

        /// <summary>
        /// The print settings list replaces menu6, and its back button goes to the menu5 level.
        /// Rows with an onward arrow open deeper menus. The two switch rows toggle preset flags in
        /// place.
        /// </summary>
        private void OnPresetPrintSettings(object sender, RoutedEventArgs e)
        {
            menu6 = new ListMenuView("PRESETS");
            ListMenuView listMenu = menu6 as ListMenuView;
            listMenu.title.Text = Properties.Resources.PrinterSettingsString;
            listMenu.BackButton.Visibility = Visibility.Visible;
            listMenu.BackButton.hitButton.Click += OnBackButtonToMenu5;

            MenuSelection menu1 = new MenuSelection();
            BindTextBlock(menu1.title, "presetCopiesStr");
            menu1.OnwardArrow.Visibility = Visibility.Visible;
            // A routed Click calls its handlers in the order they were added. Here
            // OnStackItemSelected runs before OnChangePresetCopies. For the print position row the
            // order is reversed.
            menu1.hitButton.Click += OnStackItemSelected;
            menu1.hitButton.Click += OnChangePresetCopies;
            listMenu.scrollerPanel.Children.Add(menu1);


            MenuSelection menu2 = new MenuSelection();
            menu2.OnwardArrow.Visibility = Visibility.Visible;
            menu2.hitButton.Click += OnPrintPosition;
            menu2.hitButton.Click += OnStackItemSelected;
            BindTextBlock(menu2.title, "printpositionStr");
            listMenu.scrollerPanel.Children.Add(menu2);

            MenuSelection menu4 = new MenuSelection();
            menu4.OnwardArrow.Visibility = Visibility.Visible;
            menu4.hitButton.Click += OnStackItemSelected;
            menu4.hitButton.Click += OnPrintScaleList;
            BindTextBlock(menu4.title, "printScaleString");
            listMenu.scrollerPanel.Children.Add(menu4);

            MenuSelectionSwitch menu5 = new MenuSelectionSwitch();
            // Switch titles come from fixed resource text plus ": ", not from a binding. Their
            // start state is copied from the preset once, when the menu is built.
            menu5.SetTitleText(Properties.Resources.AutoCropString + ": ", MaxSwitchTextSize, true, true);
            menu5.SetSwitch(settingsViewData.currentEditPreset.autoCrop);
            menu5.hitButton.Click += OnAutoCrop;
            listMenu.scrollerPanel.Children.Add(menu5);

            MenuSelectionSwitch menu3 = new MenuSelectionSwitch();
            menu3.SetTitleText(Properties.Resources.PrintAutoRotateString + ": ",MaxSwitchTextSize, true, true);
            menu3.SetSwitch(settingsViewData.currentEditPreset.printAutoRotate);
            menu3.hitButton.Click += OnPresetAutoRotate;
            listMenu.scrollerPanel.Children.Add(menu3);

            MenuSelection menuPurpose = new MenuSelection();
            BindTextBlock(menuPurpose.title, "printPurposeString");
            menuPurpose.OnwardArrow.Visibility = Visibility.Visible;
            menuPurpose.hitButton.Click += OnStackItemSelected;
            menuPurpose.hitButton.Click += OnPrintPurpose;
            listMenu.scrollerPanel.Children.Add(menuPurpose);

            this.SlideLeft(menu6);
        }

        /// <summary>
        /// The position list is stored in menu8, but its back button goes to the menu6 handler,
        /// because it opens from the print settings list at menu6.
        /// </summary>
        private void OnPrintPosition(object sender, RoutedEventArgs e)
        {
            menu8 = new ListMenuView("PRINT");
            ListMenuView listMenu = menu8 as ListMenuView;
            listMenu.title.Text = Properties.Resources.PrintPostionString;
            listMenu.BackButton.hitButton.Click += OnBackButtonToMenu6;
            listMenu.BackButton.Visibility = Visibility.Visible;

            MenuSelection sel1 = new MenuSelection();
            sel1.title.Text = Properties.Resources.LeftString;
            sel1.hitButton.Click += OnStackItemSelected;
            sel1.hitButton.Click += OnLeftPrinterJustify;
            listMenu.scrollerPanel.Children.Add(sel1);

            MenuSelection sel2 = new MenuSelection();
            sel2.title.Text = Properties.Resources.CentreString;
            sel2.hitButton.Click += OnStackItemSelected;
            sel2.hitButton.Click += OnCenterPrinterJustify;
            listMenu.scrollerPanel.Children.Add(sel2);

            MenuSelection sel3 = new MenuSelection();
            sel3.title.Text = Properties.Resources.RightString;
            sel3.hitButton.Click += OnStackItemSelected;
            sel3.hitButton.Click += OnRightPrinterJustify;
            listMenu.scrollerPanel.Children.Add(sel3);

            // Marks the row matching the preset's current justification. Any other value falls
            // through to default and leaves all three rows unmarked.
            switch (settingsViewData.currentEditPreset.printJustify)
            {
                case PrintJustification.PRINT_JUSTIFY_LEFT:
                    sel1.selected = true;
                    break;
                case PrintJustification.PRINT_JUSTIFY_CENTER:
                    sel2.selected = true;
                    break;
                case PrintJustification.PRINT_JUSTIFY_RIGHT:
                    sel3.selected = true;
                    break;
                default:
                    break;
            }

            this.SlideLeft(menu8);
        }

        /// <summary>
        /// Each justification handler only assigns the matching resource string to
        /// printpositionStr. The print settings row shows this same text through its binding.
        /// </summary>
        private void OnRightPrinterJustify(object sender, RoutedEventArgs e)
        {
            settingsViewData.printpositionStr = Properties.Resources.RightString;
        }

        private void OnCenterPrinterJustify(object sender, RoutedEventArgs e)
        {
            settingsViewData.printpositionStr = Properties.Resources.CentreString;
        }

        private void OnLeftPrinterJustify(object sender, RoutedEventArgs e)
        {
            settingsViewData.printpositionStr = Properties.Resources.LeftString;
        }

        /// <summary>
        /// The scale list is stored in menu7 and returns to menu6. Each row's highlight rectangle
        /// is bound to an Active property in settingsViewData, so the selected row follows that
        /// data and not a flag set here.
        /// </summary>
        private void OnPrintScaleList(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("PRESETS");
            ListMenuView listMenu = menu7 as ListMenuView;
            listMenu.title.Text = Properties.Resources.ScaleString;
            listMenu.BackButton.hitButton.Click += OnBackButtonToMenu6;
            listMenu.BackButton.Visibility = Visibility.Visible;

            MenuSelection2 sel1 = new MenuSelection2();
            sel1.title.Text = Properties.Resources.PrintAutoScaletoRollString;
            sel1.hitButton.Click += OnAutoScaleToRoll;
            // Fit-to-roll is the only row without an onward arrow. Clicking it applies the mode
            // directly and does not open a submenu.
            BindSelectRect(sel1.selectRect, "AutoScaleRollActive");
            listMenu.scrollerPanel.Children.Add(sel1);

            MenuSelection2 sel3 = new MenuSelection2();
            sel3.OnwardArrow.Visibility = Visibility.Visible;
            sel3.hitButton.Click += OnScalePecentage;
            BindTextBlock(sel3.title, "PercentageScaleString");
            BindSelectRect(sel3.selectRect, "PercentageScaleActive");
            listMenu.scrollerPanel.Children.Add(sel3);

            MenuSelection2 sel4 = new MenuSelection2();
            sel4.title.Text = "ISO";
            sel4.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(sel4.title, "ISOScaleString");
            BindSelectRect(sel4.selectRect, "ISOScaleActive");
            sel4.hitButton.Click += OnScaleByISO;  // Menus.ScaleByPaperSizeView(group)
            listMenu.scrollerPanel.Children.Add(sel4);

            MenuSelection2 sel5 = new MenuSelection2();
            sel5.title.Text = "ANSI";
            sel5.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(sel5.title, "ANSIScaleString");
            BindSelectRect(sel5.selectRect, "ANSIScaleActive");
            sel5.hitButton.Click += OnScaleByANSI;  // Menus.ScaleByPaperSizeView(group)
            listMenu.scrollerPanel.Children.Add(sel5);

            MenuSelection2 sel6 = new MenuSelection2();
            sel6.title.Text = "ARCH";
            sel6.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(sel6.title, "ARCHScaleString");
            BindSelectRect(sel6.selectRect, "ARCHScaleActive");
            sel6.hitButton.Click += OnScaleByARCH;  // Menus.ScaleByPaperSizeView(group)
            listMenu.scrollerPanel.Children.Add(sel6);

            MenuSelection2 sel7 = new MenuSelection2();
            sel7.title.Text = "JIS";
            sel7.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(sel7.title, "JISBScaleString");
            BindSelectRect(sel7.selectRect, "JISBScaleActive");
            sel7.hitButton.Click += OnScaleByJISB;  // Menus.ScaleByPaperSizeView(group)
            listMenu.scrollerPanel.Children.Add(sel7);

            MenuSelection2 sel8 = new MenuSelection2();
            sel8.title.Text = Properties.Resources.PaperSizeString;
            sel8.OnwardArrow.Visibility = Visibility.Visible;
            BindTextBlock(sel8.title, "ANYScaleString");
            BindSelectRect(sel8.selectRect, "ANYScaleActive");
            sel8.hitButton.Click += OnScaleByAnyPaperSize;  // Menus.ScaleByAnyPaperSizeView
            listMenu.scrollerPanel.Children.Add(sel8);

            this.SlideLeft(menu7);
        }

        /// <summary>
        /// The any-paper view is stored in menu8. Its back button has two handlers: the first
        /// restores the saved paper pair, the second returns to the menu7 level.
        /// </summary>
        private void OnScaleByAnyPaperSize(object sender, RoutedEventArgs e)
        {
            menu8 = new ScaleByAnyPaperSize("SCALE");
            ScaleByAnyPaperSize scaleView = menu8 as ScaleByAnyPaperSize;
            scaleView.scalePapersChanged += OnScaleByAnyPapersChanged;
            scaleView.BackButton.hitButton.Click += OnScaleFromPaperBackButton;
            scaleView.BackButton.hitButton.Click += OnBackButtonToMenu7;
            this.SlideLeft(menu8);
        }

        /// <summary>
        /// KeepPaperGroup runs before the new values are stored. The "last" fields therefore hold
        /// the pair as it was before this event, and a later back press returns to that pair.
        /// </summary>
        private void OnScaleByAnyPapersChanged(PAPER_SIZE_REF inPaper, PAPER_GROUP_REF inGroup, PAPER_SIZE_REF outPaper, PAPER_GROUP_REF outGroup)
        {
            this.KeepPaperGroup();
            this.fromScalePaper = inPaper;
            this.fromScalePaperGroup = inGroup;
            this.toScalePaper = outPaper;
            this.toScalePaperGroup = outGroup;

            App pApp = (App)Application.Current;
            // A scale is computed only when a from group is present. It is rounded by the "0"
            // format into ANYScaleString; for example, 141.4 shows as "141" and 70.7 as "71".
            if (this.fromScalePaperGroup.HasValue)
            {
                double scale = pApp.CalcScaleFromPaperSizes((PAPER_SIZE_REF)this.fromScalePaper, (PAPER_SIZE_REF)this.toScalePaper);

                settingsViewData.ANYScaleString = scale.ToString("0");
            }

        }

        /// <summary>
        /// The calculator accepts at most three digits and has no decimal point, so the entered
        /// percentage is a whole number from 0 to 999. It starts with the preset's printScale
        /// rounded the same way.
        /// </summary>
        private void OnScalePecentage(object sender, RoutedEventArgs e)
        {
            menu8 = new Calculator("SCALE");
            Calculator menu = menu8 as Calculator;
            menu.SetMaxCharacters(3);
            menu.SetInitDisplay(settingsViewData.currentEditPreset.printScale.ToString("0"));
            menu.HideDecimalPoint();
            menu.title.Text = Properties.Resources.ScaleString + " (%)";
            menu.BackButton.Visibility = Visibility.Visible;
            menu.BackButton.hitButton.Click += OnBackButtonToMenu7;
            
            // The calculator's label text is watched through
            // DependencyPropertyDescriptor.AddValueChanged, which calls OnCalculatorScaleChanged
            // on every change to valLabel.Text, including each digit typed.
            DependencyPropertyDescriptor prop = DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            prop.AddValueChanged(menu.valLabel, OnCalculatorScaleChanged);

            this.SlideLeft(menu8);
        }

        private void OnCalculatorScaleChanged(object sender, EventArgs e)
        {
            Calculator menu = menu8 as Calculator;
            double tempScale;
            // Empty, null or non-numeric label text is ignored, so an intermediate blank display
            // does not overwrite the percentage.
            if (menu.valLabel.Text!=null && menu.valLabel.Text!="" && Double.TryParse(menu.valLabel.Text,out tempScale))
            {
                // The value is written only if it differs from the current printScale or
                // fit-to-roll is on. For example, with printScale 100 and fit-to-roll off, typing
                // "100" writes nothing and "50" writes "50". With fit-to-roll on, "100" is written
                // as well.
                if ((tempScale != settingsViewData.currentEditPreset.printScale) || (settingsViewData.currentEditPreset.printFitToRoll==true))
                {
                    settingsViewData.PercentageScaleString = menu.valLabel.Text;
                }
            }
        }

        /// <summary>
        /// After fit-to-roll is chosen, both the current and the saved paper pairs are cleared, so
        /// a paper scale menu opened later shows no preselected rows.
        /// </summary>
        private void OnAutoScaleToRoll(object sender, RoutedEventArgs e)
        {
            settingsViewData.OnScaleToRoll();
            
            this.fromScalePaper = null;
            this.fromScalePaperGroup = null;
            this.toScalePaper = null;
            this.toScalePaperGroup = null;
            ResetScalePaperInfo();
        }

        /// <summary>
        /// Clears only the saved pair used by the back button. The current pair is left unchanged.
        /// </summary>
        private void ResetScalePaperInfo()
        {
            this.lastfromScalePaper = null;
            this.lastfromScalePaperGroup = null;
            this.lasttoScalePaper = null;
            this.lasttoScalePaperGroup = null;
        }

        /// <summary>
        /// The four group handlers differ only in the group they pass to OnScaleByPaper.
        /// </summary>
        private void OnScaleByARCH(object sender, RoutedEventArgs e)
        {
            this.OnScaleByPaper(PAPER_GROUP_REF.ARCH);
        }

        private void OnScaleByANSI(object sender, RoutedEventArgs e)
        {
            this.OnScaleByPaper(PAPER_GROUP_REF.ANSI);
        }

        private void OnScaleByISO(object sender, RoutedEventArgs e)
        {
            this.OnScaleByPaper(PAPER_GROUP_REF.ISO);
        }

        private void OnScaleByJISB(object sender, RoutedEventArgs e)
        {
            this.OnScaleByPaper(PAPER_GROUP_REF.JIS_B);
        }
        /// <summary>
        /// Builds a two-column from/to paper picker for one group in menu8. Both columns list the
        /// same papers, and a scale appears once a from paper and a to paper of the same group are
        /// chosen.
        /// </summary>
        private void OnScaleByPaper(PAPER_GROUP_REF group)
        {
            menu8 = new ScaleByPaperSizeView("SCALE");
            ScaleByPaperSizeView listMenu = menu8 as ScaleByPaperSizeView;
            listMenu.BackButton.hitButton.Click += OnScaleFromPaperBackButton;
            listMenu.BackButton.hitButton.Click += OnBackButtonToMenu7;

            bool ansi = false;
            bool arch = false;
            bool iso = false;
            bool jis = false;


            // The matching flag limits GetPaperSizeList to one group, and the group name is added
            // to the title. An unlisted group leaves every flag false and the title unchanged.
            switch (group)
            {
                case PAPER_GROUP_REF.ISO:
                    {
                        iso = true;
                        listMenu.title.Text = Properties.Resources.ScaleString + " (" + "ISO" + ")";
                    }
                    break;
                case PAPER_GROUP_REF.ARCH:
                    {
                        arch = true;
                        listMenu.title.Text = Properties.Resources.ScaleString + " (" + "ARCH" + ")";
                    }
                    break;
                case PAPER_GROUP_REF.ANSI:
                    {
                        ansi = true;
                        listMenu.title.Text = Properties.Resources.ScaleString + " (" + "ANSI" + ")";
                    }
                    break;
                case PAPER_GROUP_REF.JIS_B:
                    {
                        jis = true;
                        listMenu.title.Text = Properties.Resources.ScaleString + " (" + "JIS" + ")";
                    }
                    break;

                default:
                    {
                    }
                    break;
            }

            App pApp = (App)Application.Current;
            List<PaperSizesList.PaperSizes> paperSizes = pApp.GetPaperSizeList(false, iso, ansi, arch, jis, false);

            for (int i = 0; i < paperSizes.Count; i++)
            {
                // Only portrait entries become rows, so a paper is not listed a second time in
                // landscape form. Each paper adds one row to the from column and one to the to
                // column.
                if (paperSizes[i].isPortrait)
                {
                    MenuSelection menu1 = new MenuSelection();
                    menu1.title.Text = paperSizes[i].paperName;
                    menu1.hitButton.Click += this.OnFromPaperScaleClicked;
                    listMenu.fromPanel.Children.Add(menu1);

                    // Compares the paper with the stored current selection. When fromScalePaper is
                    // null the nullable comparison is false, so no row is marked.
                    if (paperSizes[i].paperRef == this.fromScalePaper)
                    {
                        menu1.selected = true;
                    }

                    MenuSelection menu2 = new MenuSelection();
                    menu2.title.Text = paperSizes[i].paperName;
                    menu2.hitButton.Click += this.OnToPaperScaleClicked;
                    listMenu.toPanel.Children.Add(menu2);

                    if (paperSizes[i].paperRef == this.toScalePaper)
                    {
                        menu2.selected = true;
                    }
                }
            }


            this.SlideLeft(menu8);
        }

        /// <summary>
        /// Restores the saved pair. A choice made since the last save is discarded, for example a
        /// from paper whose matching to paper was never picked. It is wired before the navigation
        /// handler, so it runs first.
        /// </summary>
        private void OnScaleFromPaperBackButton(object sender, RoutedEventArgs e)
        {
            this.toScalePaper = this.lasttoScalePaper;
            this.toScalePaperGroup = this.lasttoScalePaperGroup;
            this.fromScalePaper = this.lastfromScalePaper;
            this.fromScalePaperGroup = this.lastfromScalePaperGroup;
        }

        /// <summary>
        /// Highlights the clicked row in its column, looks up the paper and group from the row's
        /// title text, and stores them as the to side.
        /// </summary>
        private void OnToPaperScaleClicked(object sender, RoutedEventArgs e)
        {
            App pApp = (App)Application.Current;
            MenuSelection selectedButton = GetMenuSelectionFromButton(sender);
            if (selectedButton != null)
                this.SelectScalePaperSelections(selectedButton);

            PAPER_SIZE_REF size;
            PAPER_GROUP_REF group;
            pApp.GetPaperSizeInfoFromString(selectedButton.title.Text, out size, out group);

            this.toScalePaper = size;
            this.toScalePaperGroup = group;

            // A to paper of a different group clears the from side. For example, from A4 (ISO) and
            // to Letter (ANSI) leaves only Letter stored. An empty from side also differs from any
            // group, so it stays empty. When both groups match, the pair is saved and the scale is
            // shown.
            if (this.toScalePaperGroup != this.fromScalePaperGroup)
            {
                this.fromScalePaperGroup = null;
                this.fromScalePaper = null;
            }
            else
            {
                this.KeepPaperGroup();
                this.SetUIScale();
            }
        }

        /// <summary>
        /// Copies the current pair into the saved fields that OnScaleFromPaperBackButton restores.
        /// </summary>
        private void KeepPaperGroup()
        {
            this.lasttoScalePaper = this.toScalePaper;
            this.lasttoScalePaperGroup = this.toScalePaperGroup;
            this.lastfromScalePaper = this.fromScalePaper;
            this.lastfromScalePaperGroup = this.fromScalePaperGroup;
        }

        /// <summary>
        /// Writes the rounded scale into the string property for the from group. Its callers in
        /// this view only reach here when the from and to groups match. A group outside the four
        /// cases changes nothing.
        /// </summary>
        private void SetUIScale()
        {
            if (this.fromScalePaperGroup.HasValue)
            {
                double scale = pApp.CalcScaleFromPaperSizes((PAPER_SIZE_REF)this.fromScalePaper, (PAPER_SIZE_REF)this.toScalePaper);
                switch (this.fromScalePaperGroup)
                {
                    case PAPER_GROUP_REF.ANSI:
                        {
                            settingsViewData.ANSIScaleString = scale.ToString("0");
                        }
                        break;
                    case PAPER_GROUP_REF.ARCH:
                        {
                            settingsViewData.ARCHScaleString = scale.ToString("0");
                        }
                        break;
                    case PAPER_GROUP_REF.ISO:
                        {
                            settingsViewData.ISOScaleString = scale.ToString("0");
                        }
                        break;
                    case PAPER_GROUP_REF.JIS_B:
                        {
                            settingsViewData.JISBScaleString = scale.ToString("0");
                        }
                        break;
                    default:
                        {
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Mirror of OnToPaperScaleClicked for the from column. A mismatched group clears the to
        /// side, and a match saves the pair and refreshes the scale.
        /// </summary>
        private void OnFromPaperScaleClicked(object sender, RoutedEventArgs e)
        {
            MenuSelection selectedButton = GetMenuSelectionFromButton(sender);
            if (selectedButton != null)
                this.SelectScalePaperSelections(selectedButton);

            PAPER_SIZE_REF size;
            PAPER_GROUP_REF group;
            pApp.GetPaperSizeInfoFromString(selectedButton.title.Text, out size, out group);

            this.fromScalePaper = size;
            this.fromScalePaperGroup = group;

            if (this.toScalePaperGroup != this.fromScalePaperGroup)
            {
                this.toScalePaperGroup = null;
                this.toScalePaper = null;
            }
            else
            {
                this.KeepPaperGroup();
                this.SetUIScale();
            }
        }

        /// <summary>
        /// Walks up the logical tree from the row to the first StackPanel, which is the fromPanel
        /// or toPanel column, and clears every MenuSelection in it before marking the clicked row.
        /// Each column thus keeps its own single selection.
        /// </summary>
        private void SelectScalePaperSelections(MenuSelection selected)
        {
            DependencyObject Node = selected.Parent;
            while (!(Node is StackPanel))
            {
                Node = LogicalTreeHelper.GetParent(Node);
            }
            if (Node != null)
            {
                StackPanel lParentPanel = Node as StackPanel;
                if (lParentPanel != null)
                {
                    for (int i = 0; i < lParentPanel.Children.Count; i++)
                    {
                        MenuSelection sel = lParentPanel.Children[i] as MenuSelection;
                        if (sel != null)
                        {
                            sel.selected = false;
                        }
                    }
                }
            }
            selected.selected = true;
        }
    }
}
