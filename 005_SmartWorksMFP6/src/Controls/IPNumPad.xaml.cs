/*
 * Builds a dotted IPv4 address from presses on an on-screen keypad, keeping each of the four
 * octets as its own digit string and redrawing valLabel from those strings. NumClick and
 * OnResetButton both work through GetCurrentIPStr, which returns a reference to the octet selected
 * by currIP so they can edit that field in place. A dot or a fourth digit moves currIP forward,
 * and a reset on an empty octet moves it back. GetIPAddress and CheckPort read the finished
 * strings.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using SmartWorks_MFP6.Controls;


namespace SmartWorks_MFP6.Controls
{
    /// <summary>
    /// Interaction logic for IPNumPad.xaml
    /// </summary>
    public partial class IPNumPad : UserControl
    {
        /// <summary>
        /// Index of the octet being edited, 0 to 3; it reaches 4 only when a digit is typed after
        /// the fourth octet is full, and 4 selects badipString.
        /// </summary>
        int currIP = 0;
        string ip1String = "";
        string ip2String = "";
        string ip3String = "";
        string ip4String = "";
        /// <summary>
        /// Value returned by reference for an out-of-range currIP; callers compare against it and
        /// return before writing through the reference.
        /// </summary>
        string badipString = "zzz";
        /// <summary>
        /// Last key accepted; while it holds "." a second dot is ignored until a digit is typed.
        /// </summary>
        string lastCh = "";

        public IPNumPad()
        {
            InitializeComponent();
        }

        // get reference to te currently selected IP str
        private ref string GetCurrentIPStr()
        {
            // Returns a ref so callers assign straight into the chosen field, e.g. with currIP 1
            // an assignment to the result changes ip2String.
            switch (currIP)
            {
                case 0:
                    return ref (ip1String);
                case 1:
                    return ref (ip2String);
                case 2:
                    return ref (ip3String);
                case 3:
                    return ref (ip4String);
                default:
                    return ref (badipString);
            }
        }

        private void NumClick(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            ref string str = ref GetCurrentIPStr();

            if (str == badipString)
            {
                return;
            }

            // A dot cannot start the address.
            if ((valLabel.Text == "") && (b.Content.ToString() == "."))
            {
                return;
            }

            // dot clicked
            if (b.Content.ToString() == ".")
            {
                // A dot only ends an octet that has digits and does not follow another dot; on the
                // fourth octet it still adds a dot to the label, but currIP stays at 3.
                if (str != "")
                {
                    // IP number entered
                    if (lastCh != ".")
                    {
                        valLabel.Text += ".";
                        if (currIP < 3)
                        {
                            currIP++;
                        }
                    }
                    lastCh = ".";
                }
                return;
            }

            // three digits already, move to next ip
            if (str.Length == 3)
            {
                // The ref must be rebound, otherwise the digit would be appended to the full
                // octet; typing 1921 therefore gives 192.1, and a fourth digit after the last
                // octet selects badipString.
                currIP++;
                str = ref GetCurrentIPStr();
            }

            // last ip reached, do not allow more numbers
            if (str == badipString)
            {
                    return;
            }

            // first entered ip and input 0, reject
            if ((currIP == 0) && (str.Length == 0) && (b.Content.ToString() == "0"))
            {
                // Only the first octet refuses a leading zero; later octets accept it, and
                // GetIPAddress(true) strips it.
                return;
            }

            // attach new character to string at current ip and remember last ch
            str = str + b.Content.ToString();
            lastCh = b.Content.ToString();

            // Rebuilding from the strings replaces any trailing dot added by a dot press, e.g.
            // label "192." followed by digit 1 in ip2String becomes "192.1".
            UpdateIPText();
        }

        public string GetIPAddress(bool removeLeadingZeros = false)
        {
            string newIP;
            if (removeLeadingZeros == true)
            {
                newIP = RemoveLeadingZeros();
            }
            else
            {
                // Octets are joined as typed, so empty ones give adjacent dots such as "10.1..".
                newIP = ip1String + "." + ip2String + "." + ip3String + "." + ip4String;
            }
            return newIP;
        }

        private string RemoveLeadingZeros()
        {
            string ip1 = RemoveLeadingZeros(ip1String);
            string ip2 = RemoveLeadingZeros(ip2String);
            string ip3 = RemoveLeadingZeros(ip3String);
            string ip4 = RemoveLeadingZeros(ip4String);
            return ip1 + "." + ip2 + "." + ip3 + "." + ip4;
        }

        /// <summary>
        /// Drops leading '0' characters: "007" gives "7", "000" gives "0", and "100" stays "100"
        /// because isNum stays true after the first non-zero digit; empty or whitespace input gives
        /// "0".
        /// </summary>
        private string RemoveLeadingZeros(string str)
        {
            if (String.IsNullOrWhiteSpace(str))
            {
                return "0";
            }
            else
            {
                if (str.Length <= 1)
                {
                    return str;
                }
                else
                {
                    bool isNum = false;
                    string reversedString = "";
                    foreach (char ch in str)
                    {
                        if (ch != '0')
                        {
                            isNum = true;
                        }
                        if (isNum == true)
                        {
                            reversedString += ch;
                        }
                    }

                    if (reversedString == "")
                    {
                        reversedString = "0";
                    }

                    return reversedString;
                }
            }
        }

        /// <summary>
        /// Returns true only when all four octets are non-empty and parse to 0-255, so "256" or a
        /// parse failure gives false.
        /// </summary>
        public bool CheckPort()
        {
            if ((ip1String == "") || (ip2String == "") || (ip3String == "") || (ip4String == ""))
            {
                return false;
            }

            try
            {
                int ip = int.Parse(ip1String);
                if ((ip < 0) || (ip > 255)) return false;
                ip = int.Parse(ip2String);
                if ((ip < 0) || (ip > 255)) return false;
                ip = int.Parse(ip3String);
                if ((ip < 0) || (ip > 255)) return false;
                ip = int.Parse(ip4String);
                if ((ip < 0) || (ip > 255)) return false;
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Clears the whole current octet rather than one digit; when currIP is 4 it only steps
        /// back to the fourth octet without clearing anything.
        /// </summary>
        public void OnResetButton(object sender, RoutedEventArgs e)
        {
            ref string str = ref GetCurrentIPStr();
            if (str == badipString)
            {
                currIP = 3;
                UpdateIPText();
                return;
            }

            string oldStr = str;
            str = "";
            // Reset on an already empty octet moves to the previous one and leaves its digits for
            // the next reset. From 192.168.1, the first reset shows "192.168.", the second
            // "192.168" with currIP 1, and the third "192.".
            if ((oldStr == "") && (currIP > 0))
            {
                currIP--;
            }
            UpdateIPText();

            if ((currIP != 0) && (oldStr != ""))
            {
                // Restores the separator for the octet now being re-entered, since UpdateIPText
                // drops it along with the emptied octet; the first octet gets none.
                valLabel.Text = valLabel.Text + ".";
            }
            // Blocks a dot until a digit is typed again.
            lastCh = ".";
        }

        private void UpdateIPText()
        {
            // Octets are shown only up to the first empty one, e.g. ip1 "10", ip2 "" and ip3 "5"
            // display as "10".
            valLabel.Text = "";
            if (ip1String != "")
            {
                valLabel.Text = ip1String;
                if (ip2String != "")
                {
                    valLabel.Text = valLabel.Text + "." + ip2String;
                    if (ip3String != "")
                    {
                        valLabel.Text = valLabel.Text + "." + ip3String;
                        if (ip4String != "")
                        {
                            valLabel.Text = valLabel.Text + "." + ip4String;
                        }
                    }
                }
            }
        }
    }
}
