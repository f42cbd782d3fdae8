/*
 * Fills the inkStack panel with one PrinterInkItem per in-use ink reported by TaltaDor, showing
 * its name, cartridge text, a colour bar sized from the remaining-ink percentage and a warning or
 * cross icon. The constructor builds the list once, and only when TaltaDor.SupportsAllIvec() is
 * true. UpdateInkList pauses the app's printer timer, reads the ink count from either fresh or
 * last-known info, and queries each position into reused StringBuilder buffers. It restarts the
 * timer at the end. An entry named MC is held back and drawn last under its own heading.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows;
using SmartWorks_MFP6.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using SmartWorks_MFP6;

namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for InkStack.xaml
    /// </summary>
    public partial class InkStack : UserControl
    {

        public InkStack()
        {
            InitializeComponent();
            if (TaltaDor.SupportsAllIvec())
            {
                UpdateInkList();
            }
        }
        private void UpdateInkList()
        {
            App app = (App)App.Current;
            // The result picks the data source below: when it is true the code waits and then
            // reads the last known info instead of fresh info.
            bool bTimerStop = app.PrinterTimerStop();
            // Thread.Sleep reads printerPollingSecs as milliseconds and blocks the calling thread,
            // here the UI thread building the control, for that long.
            if (bTimerStop)
            {
                // wait to make sure timer is stopped
                System.Threading.Thread.Sleep(app.appSettings.printerPollingSecs);
            }

            // Height of each spacer Rectangle placed between items.
            int rectHeight = 10;
            // Capacity of every text buffer, also passed to GetIvecInkInfo as each buffer's size.
            int strLen = 50;
            int numColors = 0;

            if (!bTimerStop)
            {
                // numColors bounds the loop below; 0 or less adds no items at all, though the
                // timer is still restarted.
                numColors = TaltaDor.MfpPrinter_AquireIvecInkInfo(); // gets current info
            }
            else
            {
                numColors = TaltaDor.MfpPrinter_AquireIvecLastInkInfo();   // gets details from last known info 
            }

            // These buffers and the has-flags are reused for every position; a buffer is only read
            // when its flag came back true, apart from inkColor, which is read for any in-use ink.
            StringBuilder inkColor = new StringBuilder(strLen);
            bool bInUse;
            bool bHasColourName;
            bool bHasLowInkStatus;
            bool bHasCartridgeLife;
            bool bHasRemainingInk;
            bool bHasChipId;

            StringBuilder colorName = new StringBuilder(strLen);
            StringBuilder cartridgeLife = new StringBuilder(strLen);
            StringBuilder lowInkStatus = new StringBuilder(strLen);
            StringBuilder remainingInk = new StringBuilder(strLen);
            StringBuilder chipID = new StringBuilder(strLen);
            // Defaults for the maintenance cartridge; remainingInkMc is only parsed when bShowMc
            // is set, and both are set together.
            string remainingInkMc = " "; 
            string cartridgeNameMc = " "; 
            // Stays empty if no low-ink status is reported, and since "" differs from "none" the
            // MC icon grid is then shown.
            string lowInkStatusMc = ""; 
            bool bShowMc = false;

            for (int position = 0; position < numColors; ++position)
            {
                // Positions whose query returns false, or whose ink is not in use, add nothing to
                // the panel.
                if (TaltaDor.GetIvecInkInfo(position, out bInUse,
                            inkColor, strLen,
                            out bHasColourName, colorName, strLen,
                            out bHasLowInkStatus, lowInkStatus, strLen,
                            out bHasCartridgeLife, cartridgeLife, strLen,
                            out bHasRemainingInk, remainingInk, strLen,
                            out bHasChipId, chipID, strLen
                    ))
                {

                    // Starts white, which stays the colour for any name not listed in the switch
                    // below.
                    System.Windows.Media.Color curColor = new System.Windows.Media.Color();
                    curColor.A = 255; curColor.R = 255; curColor.G = 255; curColor.B = 255;


                    bool bIsNA = false;
                    bool bShowSquare = false;
                    int maintenanceLevel = 0;

                    if ( bInUse )
                    {
                        if ( bHasColourName )
                        {
                            // Names with a 1 or 2 suffix share the colour of their base name.
                            switch (colorName.ToString())
                            {
                                case "BK":
                                case "MBK":
                                case "PBK":
                                case "MBK1":
                                case "PBK1":
                                case "MBK2":
                                case "PBK2":
                                case "BK1":
                                case "BK2":
                                    curColor.A = 255; curColor.R = 0; curColor.G = 0; curColor.B = 0;
                                    break;
                                case "C":
                                case "C1":
                                case "C2":
                                    curColor.A = 255; curColor.R = 0; curColor.G = 207; curColor.B = 255;
                                    break;
                                case "PC":
                                case "PC1":
                                case "PC2":
                                    curColor.A = 255; curColor.R = 80; curColor.G = 207; curColor.B = 255;
                                    break;
                                case "M":
                                case "M1":
                                case "M2":
                                    curColor.A = 255; curColor.R = 242; curColor.G = 0; curColor.B = 255;
                                    break;
                                case "PM":
                                case "PM1":
                                case "PM2":
                                    curColor.A = 255; curColor.R = 242; curColor.G = 80; curColor.B = 255;
                                    break;
                                case "Y":
                                case "Y1":
                                case "Y2":
                                case "PY":
                                case "PY1":
                                case "PY2":
                                    curColor.A = 255; curColor.R = 255; curColor.G = 218; curColor.B = 0;
                                    break;
                                case "GY":
                                case "GY1":
                                case "GY2":
                                    curColor.A = 255; curColor.R = 100; curColor.G = 100; curColor.B = 100;
                                    break;
                                case "PGY":
                                case "PGY1":
                                case "PGY2":
                                    curColor.A = 255; curColor.R = 180; curColor.G = 180; curColor.B = 180;
                                    break;
                                case "R":
                                    curColor.A = 255; curColor.R = 255; curColor.G = 0; curColor.B = 0;
                                    break;
                                case "B":
                                    curColor.A = 255; curColor.R = 0; curColor.G = 0; curColor.B = 255;
                                    break;
                                case "G":
                                    curColor.A = 255; curColor.R = 0; curColor.G = 255; curColor.B = 0;
                                    break;
                                case "V":
                                    curColor.A = 255; curColor.R = 127; curColor.G = 0; curColor.B = 255;
                                    break;
                                case "O":
                                    curColor.A = 255; curColor.R = 255; curColor.G = 127; curColor.B = 0;
                                    break;
                                case "FP":
                                    curColor.A = 255; curColor.R = 248; curColor.G = 24; curColor.B = 148;
                                    break;

                                // FM Printer
                                case "MC":
                                    // The same RGB is used again for the MC item after the loop;
                                    // bShowSquare sends this entry there instead of into the
                                    // regular list.
                                    curColor.A = 255; curColor.R = 0; curColor.G = 128; curColor.B = 128;
                                    bShowSquare = true;
                                    break;

                                default:
                                    break;
                            }
                        }

                        SolidColorBrush scb = new SolidColorBrush(curColor);
                        if (!bShowSquare)
                        {
                            // create new printer ink control and set the text for colour, cartridge life and ink
                            PrinterInkItem inkItem = new PrinterInkItem();
                            if (bHasColourName)
                            {
                                inkItem.InkColor.Text = colorName.ToString();
                                // Without a colour name the bar keeps the PrinterInkItem's own
                                // fill.
                                inkItem.InkAmountRect.Fill = scb; // set colour of level to colour of ink
                            }
                            else
                            {
                                inkItem.InkColor.Text = "   ";
                            }

                            if (bInUse)
                            {
                                inkItem.InkCartridge.Text = inkColor.ToString();
                                // A cartridge life of 220, for example, appends " (220ml)" to the
                                // cartridge text.
                                if (bHasCartridgeLife)
                                    inkItem.InkCartridge.Text += " (" + cartridgeLife.ToString() + "ml)";
                            }
                            else
                            {
                                inkItem.InkCartridge.Text = " ";
                            }

                            int inkAmount = 0;
                            // Without a remaining-ink value both stay 0 and the item is drawn as
                            // empty; only a negative reported value takes the N/A branch.
                            int inkAmountCheck = 0;
                            if (bHasRemainingInk)
                            {
                                // Convert.ToInt32 throws a FormatException on non-numeric text.
                                inkAmount = Convert.ToInt32(remainingInk.ToString());
                                inkAmountCheck = inkAmount;
                            }

                            if (inkAmountCheck >= 0)
                            {
                                // The bar spans inkAmount/10 + 1 grid columns and the gradient
                                // starts in the column after it: 45 spans 5 columns with the
                                // gradient at column 5, 100 spans 11 with the gradient hidden, and
                                // 0 spans 1 with the gradient at column 1.
                                switch (inkAmount)
                                {
                                    case 100:
                                        inkItem.GradRect.Visibility = Visibility.Hidden;
                                        inkItem.InkAmountRect.Visibility = Visibility.Visible;
                                        Grid.SetColumnSpan(inkItem.InkAmountRect, ((inkAmount / 10)+1));
                                        break;
                                    case 0:
                                        inkItem.InkAmountRect.Visibility = Visibility.Visible;
                                        Grid.SetColumnSpan(inkItem.InkAmountRect, 1);
                                        inkItem.gradColour.Color = curColor;
                                        inkItem.gradColour.Offset = 0;
                                        Grid.SetColumn(inkItem.GradRect, 1);
                                        break;
                                    default:
                                        inkItem.InkAmountRect.Visibility = Visibility.Visible;
                                        Grid.SetColumnSpan(inkItem.InkAmountRect, ((inkAmount / 10) + 1));
                                        inkItem.gradColour.Color = curColor;
                                        inkItem.gradColour.Offset = 0;
                                        Grid.SetColumn(inkItem.GradRect, (inkAmount / 10) + 1);
                                        break;
                                }
                            }
                            else
                            {
                                // A negative amount hides both bars and sets maintenanceLevel 1,
                                // which selects the cross icon below.
                                bIsNA = true;
                                inkItem.InkAmountRect.Visibility = Visibility.Hidden;
                                inkItem.GradRect.Visibility = Visibility.Hidden;
                                maintenanceLevel = 1;
                            }

                            // Any reported low-ink status other than "none" shows an icon.
                            if ((bHasLowInkStatus) && (lowInkStatus.ToString()) != "none")
                            {
                                bIsNA = true;
                            }


                            if (bIsNA)
                            {
                                inkItem.InkIconGrid.Visibility = Visibility.Visible;
                                // The cross takes precedence: a negative amount shows the cross
                                // even with a low-ink status, while a low-ink status alone shows
                                // the exclamation mark.
                                if (maintenanceLevel == 1)
                                {
                                    inkItem.CrossGrid.Visibility = Visibility.Visible;
                                    inkItem.ExclamationGrid.Visibility = Visibility.Hidden;
                                }
                                else
                                {
                                    inkItem.CrossGrid.Visibility = Visibility.Hidden;
                                    inkItem.ExclamationGrid.Visibility = Visibility.Visible;
                                }
                            }
                            else
                            {
                                inkItem.InkIconGrid.Visibility = Visibility.Hidden;
                            }

                            // add a blank rectangle to space between cartridge widgits
                            Rectangle blank = new Rectangle();
                            // The spacer goes before each item, so the first item is also preceded
                            // by a gap.
                            blank.Height = rectHeight;
                            inkStack.Children.Add(blank);

                            // add the ink item to the list
                            inkStack.Children.Add(inkItem);
                        }
                        else
                        {
                            // maintenance cartridge, need to save this and render it after the regular ink cartridges
                            cartridgeNameMc = inkColor.ToString();
                            // If several MC entries are reported, the later one's name, status and
                            // amount overwrite the earlier ones.
                            if (bHasLowInkStatus)
                            {
                                lowInkStatusMc = lowInkStatus.ToString();
                            }

                            if (bHasRemainingInk)
                            {
                                remainingInkMc = remainingInk.ToString();
                                // The MC item is drawn only when a remaining-ink value was
                                // reported.
                                bShowMc = true;
                            }
                        }
                    }
                }
            }

            if (bShowMc)
            {
                // Same teal as the MC case in the colour switch.
                SolidColorBrush scb = new SolidColorBrush(new System.Windows.Media.Color { A = 255, R = 0, G = 128, B = 128 });

                TextBlock maintenanceCart = new TextBlock();
                maintenanceCart.Text = SmartWorks_MFP6.Properties.Resources.MaintenanceCartridgeString;

                // The as cast gives null if the TextColour resource is not a SolidColorBrush.
                maintenanceCart.Foreground = Application.Current.Resources["TextColour"] as SolidColorBrush;
                maintenanceCart.FontSize = 20;
                maintenanceCart.FontWeight = FontWeights.Light;
                maintenanceCart.HorizontalAlignment = HorizontalAlignment.Center;

                // add a blank rectangle to space between cartridge widgits
                Rectangle blank = new Rectangle();
                blank.Height = rectHeight;
                inkStack.Children.Add(blank);
                inkStack.Children.Add(maintenanceCart);

                Rectangle blank2 = new Rectangle(); // add another blank to set it apart from the rest of the ink
                blank2.Height = rectHeight;
                inkStack.Children.Add(blank2); 

                // create new printer ink control and set the text for colour, cartridge life and ink
                PrinterInkItem inkItem = new PrinterInkItem();
                inkItem.InkColor.Text = "MC";
                inkItem.InkAmountRect.Fill = scb; // set colour of level to colour of ink

                int inkAmount = Convert.ToInt32(remainingInkMc.ToString());

                // The MC bar maps amounts differently from the regular inks: 0 hides both
                // rectangles, 100 spans 11 columns with no gradient, and otherwise the gradient
                // starts at inkAmount/10, e.g. 45 spans 5 columns with the gradient at column 4.
                if (inkAmount == 0 )
                {
                    inkItem.GradRect.Visibility = Visibility.Hidden;
                    inkItem.InkAmountRect.Visibility = Visibility.Hidden;
                }
                else if (inkAmount == 100)
                {
                    inkItem.GradRect.Visibility = Visibility.Hidden;
                    Grid.SetColumnSpan(inkItem.InkAmountRect, ((inkAmount / 10)+1));
                }
                else
                {
                    inkItem.GradRect.Visibility = Visibility.Visible;
                    Grid.SetColumnSpan(inkItem.InkAmountRect, ((inkAmount / 10)+1));
                    Grid.SetColumn(inkItem.GradRect, (inkAmount / 10));
                }
                inkItem.InkCartridge.Text = cartridgeNameMc;

                // add the ink item to the list
                inkStack.Children.Add(inkItem);

                // Only the icon container is shown here; CrossGrid and ExclamationGrid are not set
                // for the MC item.
                if (lowInkStatusMc != "none")
                {
                    inkItem.InkIconGrid.Visibility = Visibility.Visible;
                }

            }

            // Restarted after every build, whichever data source was read.
            app.PrinterTimerStart();
        }
    }
}
