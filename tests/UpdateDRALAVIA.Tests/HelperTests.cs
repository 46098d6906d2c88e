/*
 * Tests Configurations, Logfile and FTP_Upload_File, each inside a fresh Layout. Layout makes
 * Root\Identify-Airbag-System\Data the working directory, so the settings file and the log folder
 * are found relative to it. The FTP test also starts a local server whose folder is checked
 * afterwards.
 */
using System;
using System.IO;
using Xunit;

namespace UpdateDRALAVIA.Tests
{
    public class HelperTests
    {
        // a missing UpdateConfigs.config is made with its defaults: restart with a new updater, keep the pictures
        [Fact]
        public void MissingUpdateConfigsIsCreatedWithItsDefaults()
        {
            // The new Data folder has no UpdateConfigs.config, so the first read has to create it.
            using (Layout layout = new Layout())
            {
                Assert.True(Configurations.DoStartNewExe());
                Assert.False(Configurations.DoRemovePics());
                // One bracketed line per setting, in this order.
                Assert.Equal(new[] { "[RestartUpload=1]", "[deleteWholePics=0]" },
                    File.ReadAllLines(Path.Combine(layout.Data, "UpdateConfigs.config")));
            }
        }

        // deleteWholePics=1 deletes the pictures once
        [Fact]
        public void RemovePicsIsTrueOnceThenFalse()
        {
            using (Layout layout = new Layout())
            {
                // Paths are taken below Root, so this lands in the working directory.
                layout.WriteFile("Identify-Airbag-System/Data/UpdateConfigs.config", "[RestartUpload=0]\n[deleteWholePics=1]\n");

                // Each setting answers once and then reads back at its default: 0 gives false,
                // then true; 1 gives true, then false.
                Assert.False(Configurations.DoStartNewExe());
                Assert.True(Configurations.DoRemovePics());
                Assert.False(Configurations.DoRemovePics());
                Assert.True(Configurations.DoStartNewExe());
            }
        }

        // exception entries are appended; without an exception a debug line is written
        [Fact]
        public void WriteLogFileAppendsEntries()
        {
            using (Layout layout = new Layout())
            {
                // The prefix only names the file; Layout.Log joins every file in the Log folder.
                Logfile log = new Logfile("Test_");
                log.writeLogFile("Download", "eins", new Exception("erster Fehler"));
                log.writeLogFile("Download", "zwei", new Exception("zweiter Fehler"));
                // With a null exception the first two arguments are written as one line, "Debug:
                // dritte Zeile", followed by a newline.
                log.writeLogFile("Debug: ", "dritte Zeile", null);

                string text = layout.Log();
                // The first entry comes before the second, so writes append rather than replace.
                Assert.True(text.IndexOf("erster Fehler") < text.IndexOf("zweiter Fehler"));
                Assert.EndsWith("Debug: dritte Zeile" + Environment.NewLine, text);
            }
        }

        // the download time replaces the day's file of its prefix, with the span from start to end
        [Fact]
        public void DownloadTimeReplacesTheDaysFileWithAPositiveSpan()
        {
            using (Layout layout = new Layout())
            {
                Logfile log = new Logfile("Test_");
                log.writeLogFile("Download", "eins", new Exception("alter Eintrag"));
                // A fixed start two minutes before the end makes the expected span exactly "2".
                DateTime start = new DateTime(2024, 3, 5, 10, 0, 0);

                log.writeLogFileDownloadTime(start, start.AddMinutes(2));

                string text = layout.Log();
                // The earlier entry in the same prefix's file is gone, so the time entry rewrites
                // that file.
                Assert.DoesNotContain("alter Eintrag", text);
                Assert.Contains("TimeSpan in Min: \"2\"", text);
            }
        }

        // a file is put on the FTP server
        [Fact]
        public void UploadPutsAFileOnTheServer()
        {
            using (Layout layout = new Layout())
            {
                string file = layout.WriteFile("Identify-Airbag-System/Data/Lizenzen.txt", "Feuerwehr Test = Kunde-1");
                // The server serves layout.Server at FtpServer()'s port, so the URL below maps to
                // Server\Lizenzen.txt.
                layout.StartFtp();

                FTP_Upload_File.upload(file, Configurations.FtpServer() + "Lizenzen.txt", "<FTP_USER>", "<FTP_PASSWORD>");

                Assert.Equal("Feuerwehr Test = Kunde-1", File.ReadAllText(Path.Combine(layout.Server, "Lizenzen.txt")));
            }
        }
    }
}
