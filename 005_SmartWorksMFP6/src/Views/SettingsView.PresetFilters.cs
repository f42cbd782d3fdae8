/*
 * Builds the filter settings page for the preset being edited, plus the second-level pages it
 * opens, and passes every slider, switch and choice made on them to setters on settingsViewData.
 * OnPresetFilterSettings fills menu6 with content chosen by the blueprint-filter flag, the colour
 * mode and the preset type. Its items open pages that are built fresh into menu7 by the other
 * handlers, each with a back button wired to OnBackButtonToMenu6. Each page is completely filled
 * before SlideLeft shows it. Initial values are read from settingsViewData.currentEditPreset, and
 * the invertSwitch and fineDetailSwitch fields hold the switch controls so their click handlers
 * can read the switch state later.
 */
using MFPAdminInterface;
using SmartWorks_MFP6.Controls;
using SmartWorks_MFP6.Properties;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using SettingsViewData = SmartWorks_MFP6.ViewModels.Settings.SettingsViewData;

namespace SmartWorks_MFP6.Views
{
    /// <summary>
    /// Interaction logic for SettingsView.xaml
    /// </summary>
    public partial class SettingsView : UserControl
    {
        #region event handlers

        private void OnPresetFilterSettings(object sender, RoutedEventArgs e)
        {
            // A new ListMenuView replaces menu6 each time this page opens, so items from an
            // earlier visit are discarded and the list reflects the preset's current mode and
            // flags; the "PRESETS" argument is passed to the constructor unchanged.
            this.menu6 = new ListMenuView("PRESETS");
            ListMenuView submenuView = (ListMenuView)this.menu6;
            submenuView.title.Text = Properties.Resources.FilterSettingsString;
            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu5;

            // When the blueprint filter is enabled this branch builds the whole page from
            // blueprint label and slider pairs, and the threshold, colour and switch items of the
            // else branch are left out; children show in the order they are added, so each label
            // sits just above its slider.
            if (this.settingsViewData.currentEditPreset.specialBluePrintFilterEnabled)
            {
                {
                    MenuTextBlock mtb = new MenuTextBlock();
                    BindTextBlock(mtb.TBlock, "bluePrintBluesString");
                    submenuView.scrollerPanel.Children.Add(mtb);
                }
                // Slider control for blue channel
                {
                    // Range 0 to 255 in steps of 1; the slider is seeded once from the preset
                    // rather than bound, so a change made to the preset elsewhere does not move it
                    // while the page is open, and the preset value is cast to double because
                    // Slider.Value is a double.
                    SliderControl sc = new SliderControl();
                    sc.SetMaxMinStep(0, 255, 1);
                    sc.mainSlider.Value = (double)this.settingsViewData.currentEditPreset.bluePrintBlueThreshold;
                    sc.mainSlider.ValueChanged += OnBluePrintBlueChanged;
                    submenuView.scrollerPanel.Children.Add(sc);
                }


                {
                    MenuTextBlock mtb = new MenuTextBlock();
                    BindTextBlock(mtb.TBlock, "bluePrintRedString");
                    submenuView.scrollerPanel.Children.Add(mtb);
                }
                // Slider control for red channel
                {
                    // This slider spans 0 to 100, is seeded from bluePrintTolerance and reports to
                    // OnBluePrintRedChanged, which calls SetBluePrintRedValue.
                    SliderControl sc = new SliderControl();
                    sc.SetMaxMinStep(0, 100, 1);
                    sc.mainSlider.Value = (double)this.settingsViewData.currentEditPreset.bluePrintTolerance;
                    sc.mainSlider.ValueChanged += OnBluePrintRedChanged;
                    submenuView.scrollerPanel.Children.Add(sc);
                }

                {
                    // This block adds a heading label with no slider of its own; the three label
                    // and slider pairs after it set the red, green and blue reference values, each
                    // over 0 to 255.
                    MenuTextBlock mtb = new MenuTextBlock();
                    BindTextBlock(mtb.TBlock, "bluePrintReferenceString");
                    submenuView.scrollerPanel.Children.Add(mtb);
                }
                {
                    MenuTextBlock mtb = new MenuTextBlock();
                    BindTextBlock(mtb.TBlock, "bluePrintRedRefString");
                    submenuView.scrollerPanel.Children.Add(mtb);
                }
                // Slider control for red Reference channel
                {
                    SliderControl sc = new SliderControl();
                    sc.SetMaxMinStep(0, 255, 1);
                    sc.mainSlider.Value = (double)this.settingsViewData.currentEditPreset.bluePrintFilterReferenceR;
                    sc.mainSlider.ValueChanged += OnBluePrintRedRefChanged;
                    submenuView.scrollerPanel.Children.Add(sc);
                }
                {
                    MenuTextBlock mtb = new MenuTextBlock();
                    BindTextBlock(mtb.TBlock, "bluePrintGreenRefString");
                    submenuView.scrollerPanel.Children.Add(mtb);
                }
                // Slider control for Green Reference channel
                {
                    SliderControl sc = new SliderControl();
                    sc.SetMaxMinStep(0, 255, 1);
                    sc.mainSlider.Value = (double)this.settingsViewData.currentEditPreset.bluePrintFilterReferenceG;
                    sc.mainSlider.ValueChanged += OnBluePrintGreenRefChanged;
                    submenuView.scrollerPanel.Children.Add(sc);
                }
                {
                    MenuTextBlock mtb = new MenuTextBlock();
                    BindTextBlock(mtb.TBlock, "bluePrintBlueRefString");
                    submenuView.scrollerPanel.Children.Add(mtb);
                }
                // Slider control for Blue Reference channel
                {
                    SliderControl sc = new SliderControl();
                    sc.SetMaxMinStep(0, 255, 1);
                    sc.mainSlider.Value = (double)this.settingsViewData.currentEditPreset.bluePrintFilterReferenceB;
                    sc.mainSlider.ValueChanged += OnBluePrintBlueRefChanged;
                    submenuView.scrollerPanel.Children.Add(sc);
                }
            }
            else
            {
                // The non-blueprint path runs three mode checks in sequence: BlackAndWhite gets
                // the threshold items; any other mode gets brightness and contrast, sharpening and
                // the two black and white point entries; Colour also gets the point type, colour
                // change and rendering intent entries; for example a Colour preset that is not a
                // long scan ends with nine items, and a BlackAndWhite preset with four.
                if (this.settingsViewData.currentEditPreset.colourMode == ColourMode.BlackAndWhite)
                {
                    // threshold type
                    MenuSelection level1 = new MenuSelection();
                    BindTextBlock(level1.title, "thresholdType");
                    level1.OnwardArrow.Visibility = Visibility.Visible;
                    // Each item subscribes two click handlers, which run in subscription order:
                    // here the page builder runs first and OnStackItemSelected second.
                    level1.hitButton.Click += OnThresholdType;
                    level1.hitButton.Click += OnStackItemSelected;
                    submenuView.scrollerPanel.Children.Add(level1);

                    // black and white points
                    MenuSelection level2 = new MenuSelection();
                    BindTextBlock(level2.title, "advancedThresholdLevel");
                    // This entry's visibility is bound by name to advancedThresholdVis rather than
                    // fixed at build time, and no onward arrow is shown for it; the simple level
                    // entry below is bound to simpleThresholdVisibility in the same way.
                    BindUserControlVisability(level2, "advancedThresholdVis");
                    level2.hitButton.Click += OnAdvanvedThresholdLevel;
                    level2.hitButton.Click += OnStackItemSelected;
                    submenuView.scrollerPanel.Children.Add(level2);

                    MenuSelection level3 = new MenuSelection();
                    BindTextBlock(level3.title, "simpleThresholdLevel");
                    BindUserControlVisability(level3, "simpleThresholdVisibility");
                    level3.hitButton.Click += OnSimpleThresholdLevel;
                    level3.hitButton.Click += OnStackItemSelected;
                    submenuView.scrollerPanel.Children.Add(level3);
                }
                // This is the complement of the check above, so exactly one of the two blocks is
                // added for any colour mode.
                if (this.settingsViewData.currentEditPreset.colourMode != ColourMode.BlackAndWhite)
                {
                    // BC
                    MenuSelection level1 = new MenuSelection();
                    BindTextBlock(level1.title, "brightnessContrastString");
                    level1.OnwardArrow.Visibility = Visibility.Visible;
                    level1.hitButton.Click += OnPresetBrightnessAndContrast;
                    level1.hitButton.Click += OnStackItemSelected;
                    submenuView.scrollerPanel.Children.Add(level1);

                    // sharpening
                    MenuSelection level2 = new MenuSelection();
                    BindTextBlock(level2.title, "sharpeningString");
                    level2.OnwardArrow.Visibility = Visibility.Visible;
                    level2.hitButton.Click += OnPresetSharpening;
                    level2.hitButton.Click += OnStackItemSelected;
                    submenuView.scrollerPanel.Children.Add(level2);

                    // This entry is nested in the non-black-and-white block, and it is added only
                    // for Colour, placed between sharpening and the point entries.
                    if (this.settingsViewData.currentEditPreset.colourMode == ColourMode.Colour)
                    {
                        MenuSelection colourPointType = new MenuSelection();
                        BindTextBlock(colourPointType.title, "blackAndWhitePtType");
                        colourPointType.OnwardArrow.Visibility = Visibility.Visible;
                        colourPointType.hitButton.Click += OnBWPointType;
                        colourPointType.hitButton.Click += OnStackItemSelected;
                        submenuView.scrollerPanel.Children.Add(colourPointType);
                    }

                    // black and white point
                    MenuSelection level4 = new MenuSelection();
                    BindTextBlock(level4.title, "standardBWPointStr");
                    level4.OnwardArrow.Visibility = Visibility.Visible;
                    // Both point entries are always added in this branch, and their visibility is
                    // bound to standardBWVis and thresholdBWPointsVis; OnStackItemSelected is
                    // subscribed before the page builder here, so it runs first, which is the
                    // reverse of the order used for the other items.
                    BindUserControlVisability(level4, "standardBWVis");
                    level4.hitButton.Click += OnStackItemSelected;
                    level4.hitButton.Click += OnStandardBW;
                    submenuView.scrollerPanel.Children.Add(level4);

                    // black and white point
                    MenuSelection level5 = new MenuSelection();
                    BindTextBlock(level5.title, "thresholdBWPointStr");
                    level5.OnwardArrow.Visibility = Visibility.Visible;
                    BindUserControlVisability(level5, "thresholdBWPointsVis");
                    level5.hitButton.Click += OnStackItemSelected;
                    level5.hitButton.Click += OnBWThreshold;
                    submenuView.scrollerPanel.Children.Add(level5);
                }

                // This is a second Colour check after the non-black-and-white block, so colour
                // change and rendering intent come after the point entries in the list.
                if (this.settingsViewData.currentEditPreset.colourMode == ColourMode.Colour)
                {
                    MenuSelection level6 = new MenuSelection();
                    BindTextBlock(level6.title, "colourChangeString");
                    level6.OnwardArrow.Visibility = Visibility.Visible;
                    level6.hitButton.Click += OnPresetcolourChange;
                    level6.hitButton.Click += OnStackItemSelected;
                    submenuView.scrollerPanel.Children.Add(level6);

                    MenuSelection renderingIntent = new MenuSelection();
                    BindTextBlock(renderingIntent.title, "renderingIntentStr");
                    renderingIntent.hitButton.Click += OnRenderingIntent;
                    renderingIntent.hitButton.Click += OnStackItemSelected;
                    renderingIntent.OnwardArrow.Visibility = Visibility.Visible;
                    submenuView.scrollerPanel.Children.Add(renderingIntent);
                }

                // Fine detail is offered only when the mode is not BlackAndWhite and the preset
                // type is not LONG_SCAN_PRESET; the switch is kept in a field because
                // OnFineDetailSwitch reads its state from there rather than from the sender.
                if (this.settingsViewData.currentEditPreset.colourMode != ColourMode.BlackAndWhite &&
                    this.settingsViewData.currentEditPreset.type != PresetType.LONG_SCAN_PRESET)
                {
                    this.fineDetailSwitch = new MenuSelectionSwitch();
                    // The title gets ": " appended and is sized against MaxSwitchTextSize; the
                    // switch starts from GetFineDetail instead of reading the preset directly.
                    this.fineDetailSwitch.SetTitleText(Properties.Resources.FineDetailString + ": ", this.MaxSwitchTextSize, true, true);
                    this.fineDetailSwitch.SetSwitch(this.settingsViewData.GetFineDetail());
                    this.fineDetailSwitch.hitButton.Click += OnFineDetailSwitch;
                    submenuView.scrollerPanel.Children.Add(this.fineDetailSwitch);
                }

                // The invert switch is added in every non-blueprint mode and always comes last; it
                // is stored in a field for OnInvertSwitch to read.
                this.invertSwitch = new MenuSelectionSwitch();
                this.invertSwitch.SetTitleText(Properties.Resources.InvertString + ":", this.MaxSwitchTextSize, true, true);
                this.invertSwitch.SetSwitch(this.settingsViewData.GetInvert());
                this.invertSwitch.hitButton.Click += OnInvertSwitch;
                submenuView.scrollerPanel.Children.Add(this.invertSwitch);

            }
            // The page is slid in only after all of its children have been added.
            SlideLeft(this.menu6);
        }

        /// <summary>
        /// The double from the slider is cast to int, which drops any fraction toward zero, for
        /// example 127.6 becomes 127; the same conversion is used in the other blueprint handlers
        /// below.
        /// </summary>
        private void OnBluePrintBlueRefChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBluePrintBlueReference((int)e.NewValue);
        }

        private void OnBluePrintGreenRefChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBluePrintGreenReference((int)e.NewValue);
        }

        private void OnBluePrintRedRefChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBluePrintRedReference((int)e.NewValue);
        }

        /// <summary>
        /// This handler is attached to the slider seeded from bluePrintTolerance over 0 to 100, and
        /// it passes the value on as an int.
        /// </summary>
        private void OnBluePrintRedChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBluePrintRedValue((int)e.NewValue);
        }

        private void OnBluePrintBlueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            settingsViewData.SetBluePrintBlueValue((int)e.NewValue);
        }

        private void OnRenderingIntent(object sender, RoutedEventArgs e)
        {
            // menu7 is replaced on each visit; every second-level page in this file writes to this
            // same field, so only the page opened last is held there.
            menu7 = new ListMenuView("");
            ListMenuView submenuView = (ListMenuView)menu7;
            submenuView.title.Text = Properties.Resources.RenderingIntentString;
            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;

            // The two choices are given their titles directly from resources instead of through
            // BindTextBlock, and their title text is what OnRenderingIntentChanged sends on.
            MenuSelection absolute = new MenuSelection();
            absolute.title.Text = Properties.Resources.AbsoluteWhitePointString;
            absolute.hitButton.Click += OnStackItemSelected;
            absolute.hitButton.Click += OnRenderingIntentChanged;
            submenuView.scrollerPanel.Children.Add(absolute);

            MenuSelection relative = new MenuSelection();
            relative.title.Text = Properties.Resources.RelativeWhitePointString;
            relative.hitButton.Click += OnStackItemSelected;
            relative.hitButton.Click += OnRenderingIntentChanged;
            submenuView.scrollerPanel.Children.Add(relative);
            SlideLeft(menu7);
            // The selection mark is set after SlideLeft: ABSOLUTE marks the absolute item, and any
            // other value of renderingIntent marks the relative one, so exactly one item is
            // marked.
            if (settingsViewData.currentEditPreset.renderingIntent == RENDERING_INTENT.ABSOLUTE)
            {
                absolute.selected = true;
            }
            else
            {
                relative.selected = true;
            }
        }

        private void OnRenderingIntentChanged(object sender, RoutedEventArgs e)
        {
            // The MenuSelection is found from the clicked button, and only its displayed title
            // text reaches SetRenderingIntent, so the setter receives the localized string rather
            // than an enum value.
            MenuSelection myObject = GetMenuSelectionFromButton(sender);
            settingsViewData.SetRenderingIntent(myObject.title.Text);
        }

        private void OnInvertSwitch(object sender, RoutedEventArgs e)
        {
            // The state is read from the invertSwitch field set when the filter page was built,
            // not from the sender.
            this.settingsViewData.SetInvert(this.invertSwitch.onSwitch.on);
        }

        private void OnFineDetailSwitch(object sender, RoutedEventArgs e)
        {
            // This works the same way as the invert handler and depends on fineDetailSwitch having
            // been built, which happens only for presets where the fine detail switch was added.
            this.settingsViewData.SetFineDetail(this.fineDetailSwitch.onSwitch.on);
        }

        private void OnStandardBW(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("");
            ListMenuView submenuView = (ListMenuView)menu7;
            submenuView.title.Text = Properties.Resources.BWPointsString;
            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;

            {
                MenuTextBlock mtb = new MenuTextBlock();
                BindTextBlock(mtb.TBlock, "standardBpString");
                submenuView.scrollerPanel.Children.Add(mtb);
            }
            {
                SliderControl sc = new SliderControl();
                // The black point spans 0 to 254 and the white point 1 to 255, so black can never
                // reach 255 and white can never reach 0; the sliders do not stop the black point
                // from being set above the white point.
                sc.SetMaxMinStep(0, 254, 1);
                // Unlike the seeded sliders, this value is bound to the standardBp property of
                // settingsViewData, and user moves are also pushed through
                // SetStandardBlackPointValue by the ValueChanged handler.
                Binding b = new Binding("standardBp");
                b.Source = settingsViewData;
                sc.mainSlider.SetBinding(Slider.ValueProperty, b);
                sc.mainSlider.ValueChanged += this.OnStandardBPChanged;
                submenuView.scrollerPanel.Children.Add(sc);
            }

            {
                MenuTextBlock mtb = new MenuTextBlock();
                BindTextBlock(mtb.TBlock, "standardWpString");
                submenuView.scrollerPanel.Children.Add(mtb);
            }
            {
                SliderControl sc = new SliderControl();
                sc.SetMaxMinStep(1, 255, 1);
                // The white point slider is bound to standardWp in the same way, and reports
                // through OnStandardWPChanged.
                Binding b = new Binding("standardWp");
                b.Source = settingsViewData;
                sc.mainSlider.SetBinding(Slider.ValueProperty, b);
                sc.mainSlider.ValueChanged += this.OnStandardWPChanged;
                submenuView.scrollerPanel.Children.Add(sc);
            }
            SlideLeft(menu7);
        }

        private void OnStandardBPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The double is cast to int, dropping any fraction, before it reaches the setter.
            this.settingsViewData.SetStandardBlackPointValue((int)e.NewValue);
        }

        private void OnStandardWPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.settingsViewData.SetStandardWhitePointValue((int)e.NewValue);
        }

        private void OnBWThreshold(object sender, RoutedEventArgs e)
        {
            // This page mirrors the standard point page but binds to the threshold point
            // properties and adds a paper white gain slider at the end.
            menu7 = new ListMenuView("");
            ListMenuView submenuView = (ListMenuView)menu7;
            submenuView.title.Text = Properties.Resources.BWPointsString;
            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;

            {
                MenuTextBlock mtb = new MenuTextBlock();
                BindTextBlock(mtb.TBlock, "thresholdBpString");
                submenuView.scrollerPanel.Children.Add(mtb);
            }
            {
                SliderControl sc = new SliderControl();
                sc.SetMaxMinStep(0, 254, 1);
                Binding b = new Binding("thresholdBp");
                b.Source = settingsViewData;
                sc.mainSlider.SetBinding(Slider.ValueProperty, b);
                sc.mainSlider.ValueChanged += this.OnThresholdBPChanged;
                submenuView.scrollerPanel.Children.Add(sc);
            }

            {
                MenuTextBlock mtb = new MenuTextBlock();
                BindTextBlock(mtb.TBlock, "thresholdWpString");
                submenuView.scrollerPanel.Children.Add(mtb);
            }
            {
                SliderControl sc = new SliderControl();
                sc.SetMaxMinStep(1, 255, 1);
                Binding b = new Binding("thresholdWp");
                b.Source = settingsViewData;
                sc.mainSlider.SetBinding(Slider.ValueProperty, b);
                sc.mainSlider.ValueChanged += this.OnThresholdWPChanged;
                submenuView.scrollerPanel.Children.Add(sc);
            }

            {
                MenuTextBlock mtb = new MenuTextBlock();
                BindTextBlock(mtb.TBlock, "paperWhiteGainString");
                submenuView.scrollerPanel.Children.Add(mtb);
            }
            {
                SliderControl sc = new SliderControl();
                // Paper white gain runs from 1 to 5 in 0.1 steps; it is seeded once from the
                // preset and not bound, and its handler passes the double on without rounding.
                sc.SetMaxMinStep(1, 5, 0.1);
                sc.mainSlider.Value = this.settingsViewData.currentEditPreset.paperWhiteGain;
                sc.mainSlider.ValueChanged += this.OnPaperWhiteGain;
                submenuView.scrollerPanel.Children.Add(sc);
            }
            SlideLeft(menu7);
        }

        private void OnPaperWhiteGain(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // No cast is made here, so fractional gains such as 2.3 reach SetThresholdWhiteGain
            // unchanged.
            this.settingsViewData.SetThresholdWhiteGain(e.NewValue);
        }

        private void OnThresholdWPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.settingsViewData.SetThresholdWhitePointValue((int)e.NewValue);
        }

        private void OnThresholdBPChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            this.settingsViewData.SetThresholdBlackPointValue((int)e.NewValue);
        }

        private void OnBWPointType(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("");

            ListMenuView submenuView = (ListMenuView)menu7;
            submenuView.title.Text = Properties.Resources.BWPointString;

            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;

            MenuSelection standard = new MenuSelection();
            standard.title.Text = Properties.Resources.StandardString;
            // Exactly one of the two choices is marked, depending on useAbsoluteThresholdWBPoint:
            // false marks standard and true marks threshold.
            if (!settingsViewData.currentEditPreset.useAbsoluteThresholdWBPoint)
            {
                standard.selected = true;
            }
            standard.hitButton.Click += OnBWtypeSelected;
            standard.hitButton.Click += OnStackItemSelected;
            submenuView.scrollerPanel.Children.Add(standard);

            MenuSelection threshold = new MenuSelection();
            threshold.title.Text = Properties.Resources.ThresholdString;
            if (settingsViewData.currentEditPreset.useAbsoluteThresholdWBPoint)
            {
                threshold.selected = true;
            }
            threshold.hitButton.Click += OnBWtypeSelected;
            threshold.hitButton.Click += OnStackItemSelected;
            submenuView.scrollerPanel.Children.Add(threshold);
            SlideLeft(menu7);
        }

        private void OnBWtypeSelected(object sender, RoutedEventArgs e)
        {
            MenuSelection myObject = GetMenuSelectionFromButton(sender);
            // The choice is sent as the item's title text, StandardString or ThresholdString, for
            // SetBlackWhitePointsType to interpret.
            settingsViewData.SetBlackWhitePointsType(myObject.title.Text);
        }

        private void OnSimpleThresholdLevel(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("");
            ListMenuView submenuView = (ListMenuView)menu7;
            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;
            submenuView.title.Text = Properties.Resources.SimpleThresholdingString;

            MenuTextBlock textBlock = new MenuTextBlock();
            BindTextBlock(textBlock.TBlock, "simpleThresholdLevel");
            submenuView.scrollerPanel.Children.Add(textBlock);

            SliderControl sc = new SliderControl();
            // The simple threshold spans 0 to 255 and is seeded from monoThreshold.
            sc.SetMaxMinStep(0, 255, 1);
            sc.mainSlider.Value = (double)settingsViewData.currentEditPreset.monoThreshold;
            sc.mainSlider.ValueChanged += this.OnSimpleThresholdChanged;
            submenuView.scrollerPanel.Children.Add(sc);
            SlideLeft(menu7);
        }

        private void OnSimpleThresholdChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The cast to byte fits the 0 to 255 range of the slider; a fractional value is cut
            // down, for example 200.7 becomes 200.
            this.settingsViewData.SetSimpleThresholdLevel((byte)e.NewValue);
        }

        private void OnAdvanvedThresholdLevel(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("");
            ListMenuView submenuView = (ListMenuView)menu7;
            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;
            submenuView.title.Text = Properties.Resources.AdaptiveThresholding;

            MenuTextBlock textBlock = new MenuTextBlock();
            BindTextBlock(textBlock.TBlock, "advancedThresholdLevel");
            submenuView.scrollerPanel.Children.Add(textBlock);

            SliderControl sc = new SliderControl();
            // The adaptive level runs from -10 to 20, so negative values are valid here.
            sc.SetMaxMinStep(-10, 20, 1);
            sc.mainSlider.Value = (double)settingsViewData.currentEditPreset.adaptiveThresholdLevel;
            sc.mainSlider.ValueChanged += this.OnAdaptiveThresholdChanged;
            submenuView.scrollerPanel.Children.Add(sc);
            SlideLeft(menu7);
        }

        private void OnAdaptiveThresholdChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The int cast drops the fraction toward zero, so -3.7 becomes -3 and 3.7 becomes 3.
            this.settingsViewData.SetAdavancedThresholdLevel((int)e.NewValue);
        }

        private void OnThresholdType(object sender, RoutedEventArgs e)
        {
            menu7 = new ListMenuView("");
            ListMenuView submenuView = (ListMenuView)menu7;
            submenuView.title.Text = Properties.Resources.ThresholdTypeString;
            submenuView.BackButton.Visibility = Visibility.Visible;
            submenuView.BackButton.hitButton.Click += OnBackButtonToMenu6;

            MenuSelection standard = new MenuSelection();
            standard.title.Text = Properties.Resources.SimpleThresholdingString;
            standard.hitButton.Click += OnThresholdTypeChanged;
            standard.hitButton.Click += this.OnStackItemSelected;

            // monoMode Threshold marks the simple item and Adaptive marks the adaptive one; any
            // other value leaves both unmarked.
            if (settingsViewData.currentEditPreset.monoMode == MonoMode.Threshold)
            {
                standard.selected = true;
            }
            submenuView.scrollerPanel.Children.Add(standard);

            MenuSelection advanced = new MenuSelection();
            advanced.title.Text = Properties.Resources.AdaptiveThresholding;
            advanced.hitButton.Click += OnThresholdTypeChanged;
            advanced.hitButton.Click += this.OnStackItemSelected;
            if (settingsViewData.currentEditPreset.monoMode == MonoMode.Adaptive)
            {
                advanced.selected = true;
            }
            submenuView.scrollerPanel.Children.Add(advanced);

            SlideLeft(menu7);
        }

        private void OnThresholdTypeChanged(object sender, RoutedEventArgs e)
        {
            MenuSelection myObject = GetMenuSelectionFromButton(sender);
            // This is the only selection handler in the file that checks for a null MenuSelection
            // before using its title text.
            if (myObject != null)
            {
                settingsViewData.SetThresholdType(myObject.title.Text);
            }
        }


        private void OnPresetcolourChange(object sender, RoutedEventArgs e)
        {
            // The colour change page holds three label and slider pairs for red, green and blue,
            // each seeded once from the preset's shift value.
            this.menu7 = new ListMenuView("");
            ListMenuView subView = (ListMenuView)this.menu7;
            subView.title.Text = Properties.Resources.ColourChangeString;
            subView.BackButton.Visibility = Visibility.Visible;
            subView.BackButton.hitButton.Click += OnBackButtonToMenu6;

            MenuTextBlock mtb1 = new MenuTextBlock();
            BindTextBlock(mtb1.TBlock, "redString");
            subView.scrollerPanel.Children.Add(mtb1);
            SliderControl sc1 = new SliderControl();
            // Each channel slider spans 0 to 2 in 0.1 steps.
            sc1.SetMaxMinStep(0, 2, 0.1);
            sc1.mainSlider.Value = this.settingsViewData.currentEditPreset.RedShift;
            sc1.mainSlider.ValueChanged += this.OnRedAmount;
            subView.scrollerPanel.Children.Add(sc1);

            MenuTextBlock mtb2 = new MenuTextBlock();
            BindTextBlock(mtb2.TBlock, "greenString");
            subView.scrollerPanel.Children.Add(mtb2);
            SliderControl sc2 = new SliderControl();
            sc2.SetMaxMinStep(0, 2, 0.1);
            sc2.mainSlider.Value = this.settingsViewData.currentEditPreset.GreenShift;
            sc2.mainSlider.ValueChanged += this.OnGreenAmount;
            subView.scrollerPanel.Children.Add(sc2);

            MenuTextBlock mtb3 = new MenuTextBlock();
            BindTextBlock(mtb3.TBlock, "blueString");
            subView.scrollerPanel.Children.Add(mtb3);
            SliderControl sc3 = new SliderControl();
            sc3.SetMaxMinStep(0, 2, 0.1);
            sc3.mainSlider.Value = this.settingsViewData.currentEditPreset.BlueShift;
            sc3.mainSlider.ValueChanged += this.OnBlueAmount;
            subView.scrollerPanel.Children.Add(sc3);
            SlideLeft(menu7);
        }

        private void OnBlueAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // SetColourChange always takes all three channels, so this handler pairs the new blue
            // value, cast to float, with red and green read back from the preset; for example,
            // with red 1.0 and green 0.5, moving blue to 1.3 sends (1.0, 0.5, 1.3).
            this.settingsViewData.SetColourChange(this.settingsViewData.currentEditPreset.RedShift, this.settingsViewData.currentEditPreset.GreenShift, (float)e.NewValue);
        }

        private void OnGreenAmount(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The new green value, cast to float, is sent with the stored red and blue values, so
            // the two untouched channels are passed back as they are in the preset.
            this.settingsViewData.SetColourChange(this.settingsViewData.currentEditPreset.RedShift, (float)e.NewValue, this.settingsViewData.currentEditPreset.BlueShift);

        }

        #endregion
    }
}
