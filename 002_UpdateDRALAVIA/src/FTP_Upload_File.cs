using System;
using System.Net;
using System.IO;

namespace UpdateDRALAVIA
{
      internal static class FTP_Upload_File
    {
        /// <summary>
        /// Upload someFile to an FTP server.
        /// </summary>
        /// <param name="FilePath">Fullpath to file.</param>
        /// <param name="ServerFile">url of the file on the ftp server.</param>
        /// <param name="accountName">username to an authenticated ftp server.</param>
        /// <param name="password">password to the server.</param>
        /// 
        public static int upload(string FilePath, string ServerFile, string accountName, string password)
        {

            int success = 0;
            Logfile log = new Logfile();
            // An FTP upload request names the file it creates.
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create(new Uri(ServerFile));
            request.Method = WebRequestMethods.Ftp.UploadFile;
            request.Credentials = new NetworkCredential(accountName, password);

            //Upload datei tmp informationen 
            FileStream fstream = new FileStream(FilePath, FileMode.Open);
            byte[] file_to_bytes = new byte[fstream.Length];
            // One Read call is assumed to fill the whole buffer.
            fstream.Read(file_to_bytes, 0, Convert.ToInt32(fstream.Length));
            fstream.Flush();
            fstream.Close();
            //bytdata mit steam Object verbinden
            Stream reqStream = request.GetRequestStream();
            reqStream.Write(file_to_bytes, 0, file_to_bytes.Length);
            reqStream.Close();
            try
            {
                //Response
                WebResponse response = request.GetResponse();
                response.Close();
            }catch(Exception ex)
            {
                log.writeLogFile("-E- Update DRALAVIA", "Versuch eine Verbindung zu erstellen und eine Antwort zu erhalten",ex);
                success = -1;
            }
            request.Abort();
            // Returns 0, or -1 when the server's response is a failure.
            return success;
        }
    }
}
