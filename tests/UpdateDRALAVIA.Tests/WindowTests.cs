using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace UpdateDRALAVIA.Tests
{
    // The windows are created here, behind the licence gate, and close themselves when done.
    public class WindowTests
    {
        private static readonly DateTime Listed = new DateTime(2020, 1, 2, 3, 4, 5);

        // RestartUpload=1 (the default): the new updater comes from the server and is swapped in by SwitchUpdateApplication
        [Fact]
        public void UploadFetchesTheNewUpdaterAndHandsOverToSwitchUpdateApplication()
        {
            using (Layout layout = new Layout())
            {
                layout.CopyProgram("SwitchUpdateApplication.exe");
                string dataExe = layout.WriteFile("Identify-Airbag-System/Data/UpdateDRALAVIA.exe", "alte Version");
                string serverExe = layout.WriteFile("Identify-Airbag-System/Admin/DRALAVIATool/UpdateDRALAVIA.exe", "", onServer: true);
                File.Copy(Layout.Program("UpdateDRALAVIA.exe"), serverExe, true);
                layout.WriteFile("Identify-Airbag-System/Admin/DRALAVIATool/UpdateDRALAVIA.exe.config", "<configuration />", onServer: true);
                layout.StartFtp();

                Application.Run(new Upload(new string[0]));

                Assert.True(Layout.WaitFor(() => File.Exists(Path.Combine(layout.Data, "Lizenz.lic"))), "the updater was not restarted");
                Assert.Equal(File.ReadAllBytes(serverExe), File.ReadAllBytes(dataExe));
                Assert.Equal("<configuration />", File.ReadAllText(dataExe + ".config"));
            }
        }

        // with the server unreachable the failure is logged and the window closes
        [Fact]
        public void UploadLogsAnUnreachableServer()
        {
            using (Layout layout = new Layout())
            {
                Application.Run(new Upload(new string[0]));

                Assert.False(File.Exists(Path.Combine(layout.Temp, "UpdateDRALAVIA.exe")));
                Assert.Contains("Upload_Shown", layout.Log());
            }
        }

        // RestartUpload=0: the Download window runs instead
        [Fact]
        public void UploadWithoutRestartRunsTheDownloadWindow()
        {
            using (Layout layout = new Layout())
            {
                layout.WriteFile("Identify-Airbag-System/Data/UpdateConfigs.config", "[RestartUpload=0]\n[deleteWholePics=0]\n");
                Lizenz.setLizenzKey("Kunde-1");
                string picture = layout.WriteFile("Identify-Airbag-System/Pics/Bild1.txt", "neu", Listed, onServer: true);
                layout.PublishServer("Kunde-1");
                layout.StartFtp();

                Application.Run(new Upload(new string[0]));

                Assert.Equal("neu", File.ReadAllText(picture.Replace(layout.Server, layout.Root)));
                Assert.False(File.Exists(Path.Combine(layout.Temp, "UpdateDRALAVIA.exe")));
            }
        }

        // missing and changed files arrive with the listed times; a second run fetches nothing more
        [Fact]
        public void DownloadBringsTheLocalFilesUpToTheServerList()
        {
            using (Layout layout = new Layout())
            {
                Lizenz.setLizenzKey("Kunde-1");
                string changed = layout.WriteFile("Identify-Airbag-System/Pics/Bild1.txt", "neu", Listed, onServer: true);
                string missing = layout.WriteFile("Identify-Airbag-System/Pics/Fahrzeuge/Bild2.txt", "neu", Listed, onServer: true);
                layout.WriteFile("Identify-Airbag-System/Pics/Bild1.txt", "alt");
                layout.PublishServer("Kunde-1");
                layout.StartFtp();

                Application.Run(new Download(false));

                foreach (string serverFile in new[] { changed, missing })
                {
                    string localFile = serverFile.Replace(layout.Server, layout.Root);
                    Assert.Equal("neu", File.ReadAllText(localFile));
                    Assert.Equal(Listed, File.GetLastWriteTime(localFile));
                }

                // changed on the server but not in its list: the local list matches, so nothing is fetched
                layout.WriteFile("Identify-Airbag-System/Pics/Bild1.txt", "nicht gelistet", Listed, onServer: true);
                Application.Run(new Download(false));

                Assert.Equal("neu", File.ReadAllText(changed.Replace(layout.Server, layout.Root)));
                // HotFix left the server's licence list alone: the local key is no old-scheme key
                Assert.Equal("Feuerwehr Test = Kunde-1", File.ReadAllText(Path.Combine(layout.Server, "Identify-Airbag-System/Admin/Lizenzen.txt")));
                Assert.Contains("Download Time From", layout.Log());
            }
        }

        // deleteWholePics=1 deletes the local pictures before the lists are compared
        [Fact]
        public void DownloadDeletesThePicturesWhenAskedTo()
        {
            using (Layout layout = new Layout())
            {
                Lizenz.setLizenzKey("Kunde-1");
                layout.WriteFile("Identify-Airbag-System/Data/UpdateConfigs.config", "[RestartUpload=1]\n[deleteWholePics=1]\n");
                string localOnly = layout.WriteFile("Identify-Airbag-System/Pics/nurLokal.jpg", "alt");
                layout.PublishServer("Kunde-1");
                layout.StartFtp();

                Application.Run(new Download(false));

                Assert.False(File.Exists(localOnly));
                Assert.Contains("Download Time From", layout.Log());
            }
        }

        // a local key that is not on the server's licence list fetches nothing
        [Fact]
        public void DownloadWithAKeyOffTheServerListFetchesNothing()
        {
            using (Layout layout = new Layout())
            {
                Lizenz.setLizenzKey("Kunde-2");
                string picture = layout.WriteFile("Identify-Airbag-System/Pics/Bild1.txt", "neu", Listed, onServer: true);
                layout.PublishServer("Kunde-1");
                layout.StartFtp();

                Application.Run(new Download(false));

                Assert.False(File.Exists(picture.Replace(layout.Server, layout.Root)));
                Assert.Contains("nicht für Updates freigegeben", layout.Log());
            }
        }
    }
}
