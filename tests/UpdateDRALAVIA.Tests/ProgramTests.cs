using System.Diagnostics;
using System.IO;
using Xunit;

namespace UpdateDRALAVIA.Tests
{
    public class ProgramTests
    {
        // without a licence for this machine the start ends at the gate
        [Fact]
        public void StartWithoutLicenceEndsAtTheGate()
        {
            using (Layout layout = new Layout())
            {
                string exe = layout.CopyProgram("UpdateDRALAVIA.exe");
                Assert.True(layout.Start(exe).WaitForExit(60000));
                Assert.Equal(0, new FileInfo(Path.Combine(layout.Data, "Lizenz.lic")).Length);
                // the Upload window would have created its settings
                Assert.False(File.Exists(Path.Combine(layout.Data, "UpdateConfigs.config")));
            }
        }

        // the new updater and its config are taken from %temp%, then the updater is restarted
        [Fact]
        public void SwitchUpdateApplicationSwapsInTheNewUpdaterAndRestartsIt()
        {
            using (Layout layout = new Layout())
            {
                string switcher = layout.CopyProgram("SwitchUpdateApplication.exe");
                File.WriteAllText(Path.Combine(layout.Data, "UpdateDRALAVIA.exe"), "alte Version");
                File.WriteAllText(Path.Combine(layout.Data, "UpdateDRALAVIA.exe.config"), "alte Version");
                File.Copy(Layout.Program("UpdateDRALAVIA.exe"), Path.Combine(layout.Temp, "UpdateDRALAVIA.exe"));
                File.WriteAllText(Path.Combine(layout.Temp, "UpdateDRALAVIA.exe.config"), "<configuration />");

                Assert.True(layout.Start(switcher).WaitForExit(60000));
                Assert.Equal(File.ReadAllBytes(Layout.Program("UpdateDRALAVIA.exe")), File.ReadAllBytes(Path.Combine(layout.Data, "UpdateDRALAVIA.exe")));
                Assert.Equal("<configuration />", File.ReadAllText(Path.Combine(layout.Data, "UpdateDRALAVIA.exe.config")));
                // the restarted updater reads its licence at the gate
                Assert.True(Layout.WaitFor(() => File.Exists(Path.Combine(layout.Data, "Lizenz.lic"))));
            }
        }

        // an updater that is in use cannot be replaced: it is kept, and this is written to
        // SwitchUpdateApplication's own log
        [Fact]
        public void SwitchUpdateApplicationLogsAnUpdaterItCannotReplace()
        {
            using (Layout layout = new Layout())
            {
                string switcher = layout.CopyProgram("SwitchUpdateApplication.exe");
                // a running native program, whose file Linux, like Windows, does not let be written
                string inUse = Path.Combine(layout.Data, "UpdateDRALAVIA.exe");
                File.Copy("/bin/sleep", inUse);
                File.Copy(Layout.Program("UpdateDRALAVIA.exe"), Path.Combine(layout.Temp, "UpdateDRALAVIA.exe"));
                using (Process running = Process.Start(new ProcessStartInfo(inUse, "60") { UseShellExecute = false }))
                {
                    Assert.True(layout.Start(switcher).WaitForExit(60000));
                    running.Kill();
                }
                Assert.Contains("File already in use: ", layout.Log());
                Assert.Equal(File.ReadAllBytes("/bin/sleep"), File.ReadAllBytes(inUse));
            }
        }
    }
}
