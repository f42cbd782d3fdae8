/*
 * Checks that an SMTP host accepts TCP connections, and sends mail built from an EmailSetup
 * through System.Net.Mail. Send creates the client and message, fills them through SetupClient and
 * SetupMessage, sends, and can record the sender and recipients in the log. Failures become a
 * false result, with optional error dialogs, instead of being thrown to the caller.
 * CheckEmailServer only tests that host and port are reachable; it does not speak SMTP or log in.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Net.Mail;
using System.Text;
using SmartWorks_MFP6.Controls;

namespace SmartWorks_MFP6
{
    class EmailSMPT
    {
        public static bool CheckEmailServer(EmailSetup setup)
        {
            bool success = false;

            try
            {
                Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                var result = socket.BeginConnect(setup.Host, setup.Port, null, null);

                // Waits up to 10 seconds for the connect; on a timeout success stays false and no
                // further wait happens.
                success = result.AsyncWaitHandle.WaitOne(10000, true);

                if (success)
                {
                    try
                    {
                        // EndConnect throws if the attempt finished but failed, for example a
                        // refused connection, which turns a completed wait into false.
                        socket.EndConnect(result);
                    }
                    catch (SocketException)
                    {
                        success = false;
                    }
                }

                socket.Close();
            }
            catch
            {
                // Any other error, such as a host name that cannot be resolved, also yields false.
                return false;
            }

            return success;
        }

        public static bool Send(EmailSetup setup, bool addLogEntry = true, bool showError=true)
        {
            try
            {
                // The client and the message are disposed on every path, and disposing the message
                // also releases the attachment files opened in SetupMessage.
                using (var client = new SmtpClient())
                {
                    SetupClient(client, setup);

                    using (MailMessage message = new MailMessage())
                    {
                        SetupMessage(message, setup);

                        client.Send(message);

                        if (addLogEntry) // 11.09.2020 new parameter added to stop email log entries
                        {
                            LogFiles logFile = new LogFiles();
                            string toAddress = "";
                            // Each recipient is followed by a space, so the logged string ends
                            // with a trailing space; Cc and Bcc addresses are not logged.
                            foreach (MailAddress address in message.To)
                            {
                                toAddress += address.Address + " ";
                            }
                            logFile.AddEmail(setup.FromAddress, toAddress);
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                // An exception whose HResult is zero counts as a user abort and returns false
                // without any dialog, even when showError is true.
                if (ex.HResult == 0)
                {
                    // aborted by user
                    return false;
                }

                if (showError)
                {
                    // Errors from bad addresses, unreadable attachments or the SMTP exchange all
                    // end up here. The outer message is shown first and the inner one in a second
                    // dialog.
                    BaseMessageDialog.ShowDialog(ex.Message, false, true);
                    if (ex.InnerException != null)
                    {
                        if (ex.InnerException.Message != null)
                        {
                            BaseMessageDialog.ShowDialog(ex.InnerException.Message, false, true);
                        }
                    }
                }
                return false;
            }

            return true;
        }

        private static void SetupClient(SmtpClient client, EmailSetup setup)
        {
            client.Host = setup.Host;
            client.Port = setup.Port;
            
            // NOTE https://stackoverflow.com/questions/35364269/using-system-net-mail-to-send-a-message-to-an-office365-email-address-but-getti
            //          By default, this class reads system credentials from the local process
            //          and uses those to authenticate the message. To specify different credentials
            //          set Credentials to a new NetworkCredential instance.
            client.UseDefaultCredentials = false;

            // No credentials are sent unless both a from address and a password are present. A
            // blank User falls back to the from address as the login name.
            if (string.IsNullOrEmpty(setup.FromAddress) || string.IsNullOrEmpty(setup.Password))
            {
                client.Credentials = null;
            }
            else if ( string.IsNullOrWhiteSpace(setup.User) )
            {
                client.Credentials = App.MakeNetworkCredentials(setup.FromAddress, setup.Password, setup.Domain);
            }
            else
            {
                client.Credentials = App.MakeNetworkCredentials(setup.User, setup.Password, setup.Domain);
            }

            client.EnableSsl = setup.SSL;
        }

        static void SetupMessage(MailMessage message, EmailSetup setup)
        {

            if (string.IsNullOrEmpty(setup.FromName))
            {
                // MailAddress throws for an empty or malformed from address, and Send catches that
                // and returns false.
                message.From = new MailAddress(setup.FromAddress);
            }
            else
            {
                message.From = new MailAddress(setup.FromAddress, setup.FromName);
            }

            if (setup.To != null)
            {
                // MailAddressCollection.Add(string) parses comma-separated lists, so one entry may
                // hold several addresses; a null list is simply skipped.
                foreach (string email in setup.To)
                {
                    message.To.Add(email);
                }
            }

            if (setup.Cc != null)
            {
                foreach (string email in setup.Cc)
                {
                    message.CC.Add(email);
                }
            }

            if (setup.Bcc != null)
            {
                foreach (string email in setup.Bcc)
                {
                    message.Bcc.Add(email);
                }
            }

            if (setup.Attachments != null)
            {
                foreach (string file in setup.Attachments)
                {
                    // Each Attachment opens its file here, so a missing file fails before anything
                    // is sent.
                    message.Attachments.Add(new Attachment(file));
                }
            }

            message.Subject = setup.Subject;
            // UTF-8 for both subject and body keeps non-ASCII text intact.
            message.SubjectEncoding = Encoding.UTF8;
            message.Body = setup.Body;
            message.BodyEncoding = Encoding.UTF8;
        }
    }
}
