using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace UpdateDRALAVIA
{
    public partial class Download : Form
    {
        public Download(bool preDownloadDone)
        {
            InitializeComponent();
        }

        // gleicht die lokalen dateien mit der dateiliste des servers ab
        private void Download_Shown(object sender, EventArgs e)
        {
            // Taken before HotFix and the licence check, so the logged span covers the whole run,
            // not only the file transfers.
            DateTime timeFrom = DateTime.Now;
            Logfile log = new Logfile();
            try
            {
                HotFix.doWork();
                string serverPath = Configurations.FtpServer();
                using (WebClient wClient = new WebClient())
                {
                    wClient.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");
                    // A false answer ends the run here, before the pictures or any local list are
                    // touched; Close is called here because the return skips the Close at the end.
                    if (!Lizenz.runUpdateApplication(wClient.OpenRead(serverPath + "Identify-Airbag-System/Admin/Lizenzen.txt")))
                    {
                        log.writeLogFile("Download", "Download_Shown", new Exception("Lizenz ist nicht für Updates freigegeben"));
                        Close();
                        return;
                    }
                    // ...\Identify-Airbag-System
                    DirectoryInfo basicDir = new DirectoryInfo(Environment.CurrentDirectory).Parent;
                    // Deleting before fillNewIniFile keeps the deleted pictures out of the local
                    // list, so the comparison fetches all of them again.
                    if (Configurations.DoRemovePics() && Directory.Exists(basicDir.FullName + "\\Pics"))
                    {
                        Directory.Delete(basicDir.FullName + "\\Pics", true);
                    }
                    string localIni = Environment.CurrentDirectory + "\\update.ini";
                    string serverIni = Environment.GetEnvironmentVariable("temp") + "\\update.ini";
                    iniFileManagement.fillNewIniFile(localIni, basicDir.FullName);
                    wClient.DownloadFile(serverPath + "Identify-Airbag-System/Data/update.ini", serverIni);
                    // Gives the server's entries that are missing or differ locally, and always
                    // the list's own update.ini entry, so the server's list is copied into Data as
                    // the next run's reference.
                    List<myFileInfo> files = iniFileManagement.compareIniFiles(serverIni, localIni, "Files");

                    progressBar.Maximum = files.Count;
                    foreach (myFileInfo file in files)
                    {
                        lblFile.Text = file.m_path;
                        // The loop runs on the UI thread; without this the label and progress bar
                        // would not repaint between downloads.
                        Application.DoEvents();
                        // Listed paths begin with Identify-Airbag-System, so they are resolved
                        // against its parent: "Identify-Airbag-System\Pics\Bild1.jpg" becomes
                        // ...\Identify-Airbag-System\Pics\Bild1.jpg.
                        string localFile = basicDir.Parent.FullName + "\\" + file.m_path;
                        Directory.CreateDirectory(Path.GetDirectoryName(localFile));
                        wClient.DownloadFile(serverPath + file.m_path.Replace('\\', '/'), localFile);
                        // Matching the listed time lets the next local list equal the server's
                        // entry, so the file is not fetched again.
                        File.SetLastWriteTime(localFile, Convert.ToDateTime(file.m_modTime));
                        // Raised once per file, so it ends at Maximum; with no files Maximum is 0
                        // and the loop is skipped.
                        progressBar.Value++;
                    }
                }
                Logfile timeLog = new Logfile("LogFileDRALAVIADownloadTime_");
                timeLog.writeLogFileDownloadTime(timeFrom, DateTime.Now);
            }
            catch (Exception ex)
            {
                // Files fetched before the failure stay in place, and no time log is written.
                log.writeLogFile("Download", "Download_Shown", ex);
            }
            Close();
        }
    }
}
