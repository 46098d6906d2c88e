/*
 * Tests how iniFileManagement lists local files, compares the server's list with the local one,
 * and reads and writes single values. Lists are compared through Entries, which sorts the
 * "path=time" strings, so the order in which entries are read does not matter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace UpdateDRALAVIA.Tests
{
    public class IniFileManagementTests
    {
        /// <summary>
        /// A fixed time, so the expected values can be built from the same DateTime string as the
        /// written ones.
        /// </summary>
        private static readonly DateTime Listed = new DateTime(2020, 1, 2, 3, 4, 5);

        private static string[] Entries(List<myFileInfo> files)
        {
            return files.Select(file => file.ToString()).OrderBy(entry => entry).ToArray();
        }

        // the files in the subfolders, with their times; no .db files and none at the top
        [Fact]
        public void FillNewIniFileListsTheFilesInSubfoldersWithTheirTimes()
        {
            using (Layout layout = new Layout())
            {
                // A file directly in the basic folder; together with Thumbs.db it must not be
                // listed.
                layout.WriteFile("Identify-Airbag-System/oben.txt", "x", Listed);
                layout.WriteFile("Identify-Airbag-System/Pics/Bild1.jpg", "x", Listed);
                layout.WriteFile("Identify-Airbag-System/Pics/Fahrzeuge/Bild2.jpg", "x", Listed.AddDays(1));
                layout.WriteFile("Identify-Airbag-System/Pics/Thumbs.db", "x", Listed);
                string ini = Path.Combine(layout.Temp, "update.ini");

                // The basic folder is Identify-Airbag-System; listed paths start with its name,
                // relative to its parent.
                iniFileManagement.fillNewIniFile(ini, Path.Combine(layout.Root, "Identify-Airbag-System"));

                // Path.Combine gives the platform's separator, as the listing does; Bild2's later
                // time proves that each file's own time is taken.
                Assert.Equal(new[]
                {
                    Path.Combine("Identify-Airbag-System", "Pics", "Bild1.jpg") + "=" + Listed,
                    Path.Combine("Identify-Airbag-System", "Pics", "Fahrzeuge", "Bild2.jpg") + "=" + Listed.AddDays(1),
                }, Entries(iniFileManagement.IniReadAll("Files", ini)));
            }
        }

        // the server's entries that are missing or changed locally, and always update.ini
        [Fact]
        public void CompareIniFilesGivesTheMissingAndChangedEntriesAndUpdateIni()
        {
            using (Layout layout = new Layout())
            {
                // Entries sit between [Files] and [endOfFiles].
                string server = layout.WriteFile("server.ini",
                    "[Files]\nPics/gleich.jpg=1\nPics/geaendert.jpg=2\nPics/fehlt.jpg=3\nData/update.ini=4\n[endOfFiles]\n");
                string local = layout.WriteFile("local.ini",
                    "[Files]\nPics/gleich.jpg=1\nPics/geaendert.jpg=9\nPics/nurLokal.jpg=5\nData/update.ini=4\n[endOfFiles]\n");

                // gleich has equal values and is skipped; geaendert (2 against 9) comes with the
                // server's value; fehlt is missing locally; nurLokal is ignored, so nothing is
                // deleted; update.ini is equal but is still returned.
                Assert.Equal(new[] { "Data/update.ini=4", "Pics/fehlt.jpg=3", "Pics/geaendert.jpg=2" },
                    Entries(iniFileManagement.compareIniFiles(server, local, "Files")));
                // a local list without files: every server entry is fetched
                string empty = layout.WriteFile("empty.ini", "[Files]\n[endOfFiles]\n");
                // All 4 server entries, with update.ini counted once.
                Assert.Equal(4, iniFileManagement.compareIniFiles(server, empty, "Files").Count);
            }
        }

        // a written value reads back; what is not there reads empty and is logged
        [Fact]
        public void IniValuesReadBackAndMissingOnesAreLogged()
        {
            using (Layout layout = new Layout())
            {
                string ini = Path.Combine(layout.Data, "test.ini");
                // Writing creates the file.
                iniFileManagement.IniWriteValue("Files", "Pics/Bild1.jpg", "eins", ini);

                Assert.Equal("eins", iniFileManagement.IniReadValue("Files", "Pics/Bild1.jpg", ini));
                // A missing key reads as "", and the failure is logged.
                Assert.Equal("", iniFileManagement.IniReadValue("Files", "Pics/fehlt.jpg", ini));
                // A missing file gives an empty list rather than an exception.
                Assert.Empty(iniFileManagement.IniReadAll("Files", Path.Combine(layout.Data, "fehlt.ini")));
                Assert.Contains("Fehler beim auslesen des ini Files", layout.Log());
                Assert.Contains("IniReadAll FileNotfound", layout.Log());
            }
        }
    }
}
