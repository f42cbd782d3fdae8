/*
 * Lets the user edit stitch values for up to six scanner cameras in two groups of text boxes,
 * left/right and front/back, one group for 600 dpi and one for 1200 dpi. A caller calls
 * SetNumberOfCameras to hide unused boxes and SetStitch600 and SetStitch1200 to fill them, then
 * shows the dialog. On OK, GetStitch600 and GetStitch1200 parse the text back, and each value is
 * range-checked. The dialog closes with DialogResult true only when every stage passes; otherwise
 * a message is left in error1Txt or error2Txt. PreviewTextInputForNumbers limits typing to digits.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SmartWorks_MFP6.Views;

namespace SmartWorks_MFP6.Controls
{
    public partial class ScannerStitchDia : BaseDia
    {
        /// <summary>
        /// Camera count stored by SetNumberOfCameras. It stays 0 until that call, and only the
        /// value 5 makes OnOkButton check boxes 4 and 5.
        /// </summary>
        int numberOfCameras;
        /// <summary>
        /// Only the OK button's click is subscribed here, and its handler decides whether the
        /// dialog closes.
        /// </summary>
        public ScannerStitchDia()
        {
            InitializeComponent();
            this.okCancel.okButton.title.Text = Properties.Resources.OkString;
            this.okCancel.cancelButton.title.Text = Properties.Resources.CancelString;
            this.okCancel.okButton.hitButton.Click += this.OnOkButton;
        }

        //Called when user have hit an OK button 
        void OnOkButton(object sender, RoutedEventArgs e)
        {
            // Validation runs as a fixed chain: parse 600, check 600 left/right, check 600
            // front/back, parse 1200, check 1200 left/right, check 1200 front/back. Each stage
            // runs only while ret is still true, so only the first failing stage reports a
            // message.
            bool ret = false;
            long valueLR1_600 = 0;
            long valueLR2_600 = 0;
            long valueLR3_600 = 0;
            long valueLR4_600 = 0;
            long valueLR5_600 = 0;
            long valueLR6_600 = 0;

            long valueTB1_600 = 0;
            long valueTB2_600 = 0;
            long valueTB3_600 = 0;
            long valueTB4_600 = 0;
            long valueTB5_600 = 0;
            long valueTB6_600 = 0;
            // If any 600 box fails to parse, ret is false and no message is written. Every later
            // stage is skipped, so the dialog stays open showing its previous error text.
            ret = GetStitch600(out valueLR1_600, out valueLR2_600, out valueLR3_600, out valueLR4_600, out valueLR5_600, out valueLR6_600, out valueTB1_600, out valueTB2_600, out valueTB3_600, out valueTB4_600, out valueTB5_600, out valueTB6_600);
            if (ret)
            {
                bool retLR1600 = this.CheckLRMaxMin600(valueLR1_600);
                bool retLR2600 = this.CheckLRMaxMin600(valueLR2_600);
                bool retLR3600 = this.CheckLRMaxMin600(valueLR3_600);
                // Box 6 is never checked, and boxes 4 and 5 are checked only with exactly five
                // cameras. With three cameras, or when SetNumberOfCameras was never called, only
                // boxes 1 to 3 are checked, although all six were parsed.
                bool retLR4600 = true;
                bool retLR5600 = true;
                bool retLR6600 = true;
                if (this.numberOfCameras == 5)
                {
                    retLR4600 = this.CheckLRMaxMin600(valueLR4_600);
                    retLR5600 = this.CheckLRMaxMin600(valueLR5_600);
                }

                //Scanner 6 stitch left right does not exist

                ret = retLR1600 && retLR2600 && retLR3600 && retLR4600 && retLR5600 && retLR6600;
                if (!ret)
                {
                    this.error1Txt.Text = Properties.Resources.LeftRightRangeStitch600String;
                }
                else
                {
                    // The 600 error line is cleared only after the left/right check passes; a
                    // front/back failure below overwrites it again.
                    this.error1Txt.Text = "";
                }
            }
            if (ret)
            {
                bool retTB1600 = this.CheckFBMaxMin600(valueTB1_600);
                bool retTB2600 = this.CheckFBMaxMin600(valueTB2_600);
                bool retTB3600 = this.CheckFBMaxMin600(valueTB3_600);
                bool retTB4600 = true;
                bool retTB5600 = true;
                bool retTB6600 = true;
                if (this.numberOfCameras == 5)
                {
                    retTB4600 = this.CheckFBMaxMin600(valueTB4_600);
                    retTB5600 = this.CheckFBMaxMin600(valueTB5_600);
                }

                ret = retTB1600 && retTB2600 && retTB3600 && retTB4600 && retTB5600 && retTB6600;
                if (!ret)
                {
                    this.error1Txt.Text = Properties.Resources.FrontBackRangeStitch600String;
                }
            }

            long valueLR1_1200 = 0;
            long valueLR2_1200 = 0;
            long valueLR3_1200 = 0;
            long valueLR4_1200 = 0;
            long valueLR5_1200 = 0;
            long valueLR6_1200 = 0;

            long valueTB1_1200 = 0;
            long valueTB2_1200 = 0;
            long valueTB3_1200 = 0;
            long valueTB4_1200 = 0;
            long valueTB5_1200 = 0;
            long valueTB6_1200 = 0;
            if (ret)
            {
                // The 1200 boxes are parsed only after every 600 check has passed.
                ret = GetStitch1200(out valueLR1_1200, out valueLR2_1200, out valueLR3_1200, out valueLR4_1200, out valueLR5_1200, out valueLR6_1200, out valueTB1_1200, out valueTB2_1200, out valueTB3_1200, out valueTB4_1200, out valueTB5_1200, out valueTB6_1200);
                if (!ret)
                {
                    // A parse failure in the 1200 boxes is reported in error1Txt, using the 1200
                    // left/right message, and error2Txt is left unchanged.
                    this.error1Txt.Text = Properties.Resources.LeftRightRangeStitch1200String;
                }
                if (ret)
                {
                    bool retLR11200 = this.CheckLRMaxMin1200(valueLR1_1200);
                    bool retLR21200 = this.CheckLRMaxMin1200(valueLR2_1200);
                    bool retLR31200 = this.CheckLRMaxMin1200(valueLR3_1200);
                    bool retLR41200 = true;
                    bool retLR51200 = true;
                    bool retLR61200 = true;
                    if (this.numberOfCameras == 5)
                    {
                        retLR41200 = this.CheckLRMaxMin1200(valueLR4_1200);
                        retLR51200 = this.CheckLRMaxMin1200(valueLR5_1200);
                    }

                    //Scanner 6 stitch left right does not exist

                    ret = retLR11200 && retLR21200 && retLR31200 && retLR41200 && retLR51200 && retLR61200;
                    if (!ret)
                    {
                        this.error2Txt.Text = Properties.Resources.LeftRightRangeStitch1200String;
                    }
                    else
                    {
                        this.error2Txt.Text = "";
                    }
                }
            }
            if (ret)
            {
                bool retTB11200 = this.CheckFBMaxMin1200(valueTB1_1200);
                bool retTB21200 = this.CheckFBMaxMin1200(valueTB2_1200);
                bool retTB31200 = this.CheckFBMaxMin1200(valueTB3_1200);
                bool retTB41200 = true;
                bool retTB51200 = true;
                bool retTB61200 = true;
                if (this.numberOfCameras == 5)
                {
                    retTB41200 = this.CheckFBMaxMin1200(valueTB4_1200);
                    retTB51200 = this.CheckFBMaxMin1200(valueTB5_1200);
                }

                ret = retTB11200 && retTB21200 && retTB31200 && retTB41200 && retTB51200 && retTB61200;
                if (!ret)
                {
                    this.error2Txt.Text = Properties.Resources.FrontBackRangeStitch1200String;
                }
            }
            if (ret)
            {
                // Reached only when every stage passed. The boxes keep their text, so the caller
                // can read the accepted values back through GetStitch600 and GetStitch1200.
                this.DialogResult = true;
                this.Close();
            }
        }

        //check the stitch value of the dual camera in dpi 600
        bool CheckLRMaxMin600(long val)
        {
            // Only an upper bound is applied, with no lower limit: 100 passes and 101 fails.
            if (val > 100)
            {
                return false;
            }
            return true;
        }

        //check the stitch value of the dual camera in dpi 1200
        bool CheckLRMaxMin1200(long val)
        {
            // The limit is twice the 600 dpi left/right one: 200 passes and 201 fails.
            if (val > 200)
            {
                return false;
            }
            return true;
        }

        //check the stitch value of the dual camera in dpi 600
        bool CheckFBMaxMin600(long val)
        {
            // The front/back limit at 600 dpi is tighter than the left/right one: 32 passes and 33
            // fails.
            if (val > 32)
            {
                return false;
            }
            return true;
        }

        //check the stitch value of the dual camera in dpi 1200
        bool CheckFBMaxMin1200(long val)
        {
            // Twice the 600 dpi front/back limit: 64 passes and 65 fails.
            if (val > 64)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Collapsing only hides boxes and keeps their text, and GetStitch600 and GetStitch1200
        /// still parse it. Hidden boxes must therefore still hold numbers for OK to succeed. Values
        /// other than 3 and 5 hide nothing but are still stored.
        /// </summary>
        public void SetNumberOfCameras(int numCams)
        {
            if (numCams == 3)
            {
                this.LR4.Visibility = System.Windows.Visibility.Collapsed;
                this.LR5.Visibility = System.Windows.Visibility.Collapsed;
                this.LR6.Visibility = System.Windows.Visibility.Collapsed;
                this.TB4.Visibility = System.Windows.Visibility.Collapsed;
                this.TB5.Visibility = System.Windows.Visibility.Collapsed;
                this.TB6.Visibility = System.Windows.Visibility.Collapsed;
                this.LR2_4.Visibility = System.Windows.Visibility.Collapsed;
                this.LR2_5.Visibility = System.Windows.Visibility.Collapsed;
                this.LR2_6.Visibility = System.Windows.Visibility.Collapsed;
                this.TB2_4.Visibility = System.Windows.Visibility.Collapsed;
                this.TB2_5.Visibility = System.Windows.Visibility.Collapsed;
                this.TB2_6.Visibility = System.Windows.Visibility.Collapsed;
            }
            if (numCams == 5)
            {
                this.LR6.Visibility = System.Windows.Visibility.Collapsed;
                this.TB6.Visibility = System.Windows.Visibility.Collapsed;
                this.LR2_6.Visibility = System.Windows.Visibility.Collapsed;
                this.TB2_6.Visibility = System.Windows.Visibility.Collapsed;
            }
            this.numberOfCameras = numCams;
        }
        /// <summary>
        /// Fills the six left/right and six front/back 600 dpi boxes in order, and SetStitch1200
        /// does the same for the LR2_ and TB2_ boxes. Filling all twelve, hidden ones included, is
        /// what lets later parsing succeed.
        /// </summary>
        public void SetStitch600(long lr1, long lr2, long lr3, long lr4, long lr5, long lr6,
                                 long fb1, long fb2, long fb3, long fb4, long fb5, long fb6)
        {
            this.LR1.Text = lr1.ToString();
            this.LR2.Text = lr2.ToString();
            this.LR3.Text = lr3.ToString();
            this.LR4.Text = lr4.ToString();
            this.LR5.Text = lr5.ToString();
            this.LR6.Text = lr6.ToString();
            this.TB1.Text = fb1.ToString();
            this.TB2.Text = fb2.ToString();
            this.TB3.Text = fb3.ToString();
            this.TB4.Text = fb4.ToString();
            this.TB5.Text = fb5.ToString();
            this.TB6.Text = fb6.ToString();
        }

        public void SetStitch1200(long lr1, long lr2, long lr3, long lr4, long lr5, long lr6,
                                  long fb1, long fb2, long fb3, long fb4, long fb5, long fb6)
        {
            this.LR2_1.Text = lr1.ToString();
            this.LR2_2.Text = lr2.ToString();
            this.LR2_3.Text = lr3.ToString();
            this.LR2_4.Text = lr4.ToString();
            this.LR2_5.Text = lr5.ToString();
            this.LR2_6.Text = lr6.ToString();
            this.TB2_1.Text = fb1.ToString();
            this.TB2_2.Text = fb2.ToString();
            this.TB2_3.Text = fb3.ToString();
            this.TB2_4.Text = fb4.ToString();
            this.TB2_5.Text = fb5.ToString();
            this.TB2_6.Text = fb6.ToString();
        }


        public bool GetStitch600(out long lr1, out long lr2, out long lr3, out long lr4, out long lr5, out long lr6,
                                  out long fb1, out long fb2, out long fb3, out long fb4, out long fb5, out long fb6)
        {
            // Every out parameter must be assigned before the early returns can happen, so all
            // twelve start at 0.
            lr1 = lr2 = lr3 = lr4 = lr5 = lr6 = fb1 = fb2 = fb3 = fb4 = fb5 = fb6 = 0;
            // Boxes are parsed left/right 1 to 6, then front/back 1 to 6, stopping at the first
            // failure. The failing value is set to 0 by TryParse and all later ones stay 0. Empty
            // text counts as a failure.
            bool ret = long.TryParse(this.LR1.Text, out lr1);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR2.Text, out lr2);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR3.Text, out lr3);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR4.Text, out lr4);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR5.Text, out lr5);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR6.Text, out lr6);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB1.Text, out fb1);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB2.Text, out fb2);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB3.Text, out fb3);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB4.Text, out fb4);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB5.Text, out fb5);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB6.Text, out fb6);
            if (!ret)
            {
                return false;
            }
            // ret is always true here, since every failure has already returned.
            return ret;
        }

        /// <summary>
        /// Follows the same order and rules as GetStitch600, reading the LR2_ and TB2_ boxes
        /// instead.
        /// </summary>
        public bool GetStitch1200(out long lr1, out long lr2, out long lr3, out long lr4, out long lr5, out long lr6,
                                   out long fb1, out long fb2, out long fb3, out long fb4, out long fb5, out long fb6)
        {
            lr1 = lr2 = lr3 = lr4 = lr5 = lr6 = fb1 = fb2 = fb3 = fb4 = fb5 = fb6 = 0;
            bool ret = long.TryParse(this.LR2_1.Text, out lr1);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR2_2.Text, out lr2);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR2_3.Text, out lr3);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR2_4.Text, out lr4);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR2_5.Text, out lr5);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.LR2_6.Text, out lr6);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB2_1.Text, out fb1);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB2_2.Text, out fb2);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB2_3.Text, out fb3);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB2_4.Text, out fb4);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB2_5.Text, out fb5);
            if (!ret)
            {
                return false;
            }
            ret = long.TryParse(this.TB2_6.Text, out fb6);
            if (!ret)
            {
                return false;
            }
            return ret;
        }

        //This event will be called each time a text box gets text input it will clear out any non
        //numeric input so only numbers will be allowed to be specified
        void PreviewTextInputForNumbers(object sender, TextCompositionEventArgs e)
        {
            // e.Text holds the text being typed, usually one character, and setting Handled to
            // true stops it from reaching the box. For example, '7' matches and is inserted, while
            // 'a' does not match and is dropped.
            Regex regex = new Regex(@"[0-9]");
            e.Handled = !regex.IsMatch(e.Text);
        }

        //Called when window is being loaded and it is time to adjust itself to the parent window
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Centres the window horizontally on the primary screen using its Width and leaves Top
            // as it is. Example: a screen 1920 wide and a window 800 wide give Left = 960 - 400 =
            // 560.
            this.Left = (SystemParameters.PrimaryScreenWidth / 2) - (this.Width / 2);
        }
    }
}
