/*
 * Shows a status line, then either fetches a new updater or runs the Download window. With
 * DoStartNewExe true, UpdateDRALAVIA.exe and its config are fetched into %temp%, and
 * SwitchUpdateApplication.exe is started from the working directory. Otherwise Download is shown
 * modally. Any exception is logged, and the window closes in every case.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows.Forms;

namespace UpdateDRALAVIA
{
    public partial class Upload : Form
    {
        public Upload(string[] args)
        {
            InitializeComponent();
        }

        // holt den neuen updater und übergibt an SwitchUpdateApplication, sonst gleich zum download
        private void Upload_Shown(object sender, EventArgs e)
        {
            // Shown runs before the label is painted; this draws it before the blocking network
            // calls.
            Application.DoEvents();
            try
            {
                if (Configurations.DoStartNewExe())
                {
                    string tempDir = Environment.GetEnvironmentVariable("temp");
                    string serverPath = Configurations.FtpServer() + "Identify-Airbag-System/Admin/DRALAVIATool/";
                    using (WebClient wClient = new WebClient())
                    {
                        wClient.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");
                        // Both files land in %temp%, where SwitchUpdateApplication takes them
                        // from.
                        wClient.DownloadFile(serverPath + "UpdateDRALAVIA.exe", tempDir + "\\UpdateDRALAVIA.exe");
                        wClient.DownloadFile(serverPath + "UpdateDRALAVIA.exe.config", tempDir + "\\UpdateDRALAVIA.exe.config");
                    }
                    // Not waited for; this window closes at once, so in this branch the files are
                    // fetched by the restarted updater rather than by this process.
                    Process.Start(Environment.CurrentDirectory + "\\SwitchUpdateApplication.exe");
                }
                else
                {
                    // Blocks until Download closes itself.
                    new Download(false).ShowDialog();
                }
            }
            catch (Exception ex)
            {
                Logfile log = new Logfile();
                log.writeLogFile("Upload", "Upload_Shown", ex);
            }
            Close();
        }
    }
}
