/*
 * Wraps FtpWebRequest for listing, downloading, uploading, deleting and renaming files on one FTP
 * site. connect only stores the site, credentials and SSL choice; each operation then builds a
 * fresh request from FTPSite plus CurrentDirectory plus a file name. Failures are shown in a
 * message dialog and reported as false or null. GetFile has no handler, so its exceptions reach
 * the caller. The shared state is cred, UseSSL, KeepAlive and the current directory, so connect
 * must come before any other call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;

namespace SmartWorks_MFP6
{
    class connecttoFTP

    {
        /// <summary>
        /// Setting FTPSite through its property makes it end with a separator, so FTPSite +
        /// CurrentDirectory forms a valid path.
        /// </summary>
        private string m_FTPSite = "";
        private string m_CurDir = "";
        public bool UseSSL = true;
        private NetworkCredential cred;
        public bool KeepAlive;

        public string FTPSite
        {
            get
            {
                return this.m_FTPSite;
            }
            set
            {
                this.m_FTPSite = value;
                if (this.m_FTPSite != null && !this.m_FTPSite.EndsWith("/") && !this.m_FTPSite.EndsWith("\\"))
                {
                    this.m_FTPSite += "/";
                }
            }
        }

        public string CurrentDirectory
        {
            get
            {
                return this.m_CurDir;
            }
            // Example: "/scans" becomes "/scans/" and then "scans/", and "/" trims to "".
            // Assigning null throws on EndsWith.
            set
            {
                this.m_CurDir = value;
                if (!this.m_CurDir.EndsWith("/") && this.m_CurDir != "")
                {
                    this.m_CurDir += "/";
                }
                this.m_CurDir = this.m_CurDir.TrimStart("/".ToCharArray());
            }
        }

        /// <summary>
        /// No network traffic happens here and the result is always true. CheckConnection is what
        /// actually contacts the server.
        /// </summary>
        public bool connect(string sFTPSite, NetworkCredential credin, bool useSSL)
        {
            cred = credin;
            FTPSite = sFTPSite;
            UseSSL = useSSL;

            return true;
        }

        /// <summary>
        /// An NLST directory listing is used as the probe. The keepAlive argument applies only to
        /// this request and does not change the KeepAlive field.
        /// </summary>
        public bool CheckConnection(bool keepAlive)
        {
            FtpWebRequest Req;

            try
            {
                Req = (FtpWebRequest)WebRequest.Create(FTPSite + CurrentDirectory);
                Req.Credentials = cred;
                Req.KeepAlive = keepAlive;

                Req.EnableSsl = UseSSL;

                if (UseSSL)
                {
                    // ServerCertificateValidationCallback is a static ServicePointManager
                    // property. Setting it replaces the callback for every later request in the
                    // process, not just this one.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                }

                Req.UseBinary = true;
                Req.Method = "NLST";
            }
            catch (Exception e)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);
                return false;
            }

            try
            {
                Req.GetResponse().Close();

                return true;
            }
            catch (Exception e)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);
                return false;
            }
        }

        /// <summary>
        /// A certificate is accepted only when there are no policy errors at all, so a name
        /// mismatch or chain error makes the SSL handshake fail.
        /// </summary>
        public static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }
        public List<string> GetFileList(string CurDirectory)
        {
            CurrentDirectory = CurDirectory;
            return GetFileList();
        }
        /// <summary>
        /// Returns null after any creation or response error. Otherwise it returns one entry per
        /// line of the NLST reply, so an empty directory gives an empty list rather than null.
        /// </summary>
        public List<string> GetFileList()
        {
            List<string> lst = null;
            FtpWebRequest Req = null;

            try
            {
                Req = (FtpWebRequest)WebRequest.Create(FTPSite + CurrentDirectory);
                Req.Credentials = cred;
                Req.KeepAlive = KeepAlive;
                Req.EnableSsl = UseSSL;

            }
            catch(Exception e)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);
                return null;
            }


            if (UseSSL)
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }

            Req.Method = "NLST";

            FtpWebResponse Resp=null;

            try
            {
                 Resp = (FtpWebResponse)Req.GetResponse();
            }
            catch(Exception e)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);
                return null;
            }

            if(Resp!=null)
            {
                StreamReader sr = new StreamReader(Resp.GetResponseStream());

                string line = sr.ReadLine();
                lst = new List<string>();

                while (line != null)
                {
                    lst.Add(line);
                    line = sr.ReadLine();
                }

                sr.Close();
                Resp.Close();
                Req = null;
            }

            return lst;
        }


        /// <summary>
        /// No try/catch is used, so network and file errors propagate to the caller. DestFile is
        /// opened with FileMode.Create, which overwrites an existing file.
        /// </summary>
        public bool GetFile(string Name, string DestFile)
        {
            FtpWebRequest Req = (FtpWebRequest)WebRequest.Create(FTPSite + CurrentDirectory + Name);
            Req.Credentials = cred;
            Req.Method = "RETR";
            Req.KeepAlive = KeepAlive;
            Req.EnableSsl = UseSSL;

            if (UseSSL)
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
            }

            Req.UseBinary = true;

            FtpWebResponse Resp = (FtpWebResponse)Req.GetResponse();
            Stream strm = Resp.GetResponseStream();

            FileStream fsout = new FileStream(DestFile, FileMode.Create);

            byte[] buff = new byte[2047];
            int x = 1;

            // x starts at 1 so the loop runs at least once. It ends after Read returns 0, and that
            // last Write of 0 bytes writes nothing.
            while (x != 0)
            {
                x = strm.Read(buff, 0, buff.Length);
                fsout.Write(buff, 0, x);
            }

            strm.Close();

            fsout.Flush();
            fsout.Close();
            strm.Close();
            Resp.Close();

            return true;
        }

        public bool UploadFile2(FileInfo oFile)
        {
            // This sets the shared KeepAlive field, so this upload and every later request on the
            // instance run without keep-alive.
            KeepAlive = false;

            try
            {
                FtpWebRequest Req = (FtpWebRequest)WebRequest.Create(FTPSite + CurrentDirectory + oFile.Name);
                Req.Method = "STOR";
                Req.Proxy = null;
                Req.UseBinary = true;
                Req.Credentials = cred;
                Req.KeepAlive = KeepAlive;
                Req.EnableSsl = UseSSL;

                if (UseSSL)
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                }

                int iSentBytes = 0;

                //Read the source file data into a byte array
                long iFileLength = oFile.Length;
                // The file is sent in 512000-byte chunks, and the last chunk shrinks to the
                // remaining bytes. Example: 1,200,000 bytes go as 512000, 512000 and 176000.
                int iDataLen = 512000;
                if (oFile.Length < iDataLen)
                    iDataLen = (int)oFile.Length;

                byte[] byteData = new byte[iDataLen];
                Stream writer = Req.GetRequestStream();

                using (FileStream fs = oFile.OpenRead())
                {
                    while (iSentBytes < oFile.Length)
                    {
                        if (oFile.Length - iSentBytes < iDataLen)
                            iDataLen = (int)(oFile.Length - iSentBytes);

                        int iReadBytes = fs.Read(byteData, 0, Convert.ToInt32(iDataLen));
                        writer.Write(byteData, 0, iDataLen);
                        iSentBytes += iReadBytes;
                    }
                }

                writer.Close();

                FtpWebResponse response = (FtpWebResponse)Req.GetResponse();

                response.Close();
                Req = null;

                return true;
            }
            catch (WebException e)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);
                return false;
            }
            
        }

        /// <summary>
        /// Reads the whole file into memory and writes it in one call. Only WebException is caught,
        /// so errors opening or reading the local file reach the caller.
        /// </summary>
        public bool UploadFile(FileInfo oFile)
        {
            try
            {
                FtpWebRequest Req = (FtpWebRequest)WebRequest.Create(FTPSite + CurrentDirectory + oFile.Name);
                Req.Method = "STOR";
                Req.Proxy = null;
                Req.UseBinary = true;
                Req.Credentials = cred;
                Req.KeepAlive = KeepAlive;
                Req.EnableSsl = UseSSL;

                if (UseSSL)
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                }

                byte[] UploadData = new byte[oFile.Length];

                using (FileStream fsUpload = oFile.OpenRead())
                {
                    fsUpload.Read(UploadData, 0, Convert.ToInt32(oFile.Length));
                }

                using (Stream str = Req.GetRequestStream())
                {
                    str.Write(UploadData, 0, UploadData.Length);
                }

                FtpWebResponse Resp = (FtpWebResponse)Req.GetResponse();

                Resp.Close();
                Req = null;

                return true;
            }
            catch (WebException e)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(e.Message, false, true);
                return false;
            }

        }



        /// <summary>
        /// Errors are shown in the dialog but not returned, so a caller cannot tell whether the
        /// delete succeeded.
        /// </summary>
        public void DeleteFile(String fileName)
        {

            try
            {
                FtpWebRequest Req = (FtpWebRequest)WebRequest.Create(FTPSite + CurrentDirectory + fileName);
                Req.Method = "DELE";
                Req.Proxy = null;
                Req.UseBinary = true;
                Req.Credentials = cred;
                Req.KeepAlive = KeepAlive;
                Req.EnableSsl = UseSSL;

                if (UseSSL)
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                }

                FtpWebResponse Resp = (FtpWebResponse)Req.GetResponse();

                Resp.Close();
            }
            catch (Exception ex)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }
        }

        public void RenameFile(String fileName, String newfileName)
        {

            try
            {

                // fileName is passed straight to WebRequest.Create, so it must be a complete URI.
                // It is not combined with FTPSite or CurrentDirectory, and newfileName becomes
                // RenameTo.
                FtpWebRequest Req = (FtpWebRequest)WebRequest.Create(fileName);

                Req.Method = "RENAME";
                Req.RenameTo = newfileName;
                Req.Proxy = null;
                Req.UseBinary = true;
                Req.Credentials = cred;
                Req.KeepAlive = KeepAlive;
                Req.EnableSsl = UseSSL;

                if (UseSSL)
                {
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                }

                FtpWebResponse Resp = (FtpWebResponse)Req.GetResponse();

                Resp.Close();
            }
            catch (Exception ex)
            {
                SmartWorks_MFP6.Controls.BaseMessageDialog.ShowDialog(ex.Message, false, true);
            }
        }


    }
}
