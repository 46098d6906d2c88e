/*
 * Tests the licence gate: Key's check of a key, and Lizenz's counters against a server licence
 * list supplied as a stream. Each Layout gives a fresh Data folder, so Lizenz.lic starts empty in
 * every test.
 */
using System;
using System.IO;
using System.Text;
using Xunit;

namespace UpdateDRALAVIA.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// Stands in for the stream that Download reads from the server's Lizenzen.txt.
        /// </summary>
        private static Stream ServerList(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        // only the key derived from the drive's serial is right
        [Fact]
        public void KeyRefusesAnEmptyAndAWrongKey()
        {
            using (new Layout())
            {
                Key key = new Key();
                // Both an empty key and an arbitrary one are refused.
                Assert.False(key.isKeyRight(""));
                Assert.False(key.isKeyRight("falscherSchluessel01"));
            }
        }

        // on the server's list the licence is unlimited; off it the openings count down, and 0 blocks
        [Fact]
        public void OpeningsFollowTheServerLicenceList()
        {
            using (Layout layout = new Layout())
            {
                Lizenz.setLizenzKey("Kunde-1");

                // On the list: -1 means unlimited starts, nothing is blocked, and the last update
                // run is today.
                Assert.True(Lizenz.runUpdateApplication(ServerList("Feuerwehr Test = Kunde-1")));
                Assert.Equal(-1, Lizenz.runApplicationAllowed());
                Assert.Equal(-1, Lizenz.runApplicationAllowed());
                Assert.Equal(0, Lizenz.getIsLizenzBlocked());
                Assert.Equal(DateTime.Today, Lizenz.getLastUpdateRun());

                // Off the list after an earlier listed run, the starts count down 4, 3, 2, 1, 0
                // over five calls; the block is set only by the next call.
                Assert.False(Lizenz.runUpdateApplication(ServerList("Feuerwehr Test = Kunde-2")));
                for (int remaining = 4; remaining >= 0; remaining--)
                    Assert.Equal(remaining, Lizenz.runApplicationAllowed());
                Assert.Equal(0, Lizenz.getIsLizenzBlocked());
                Assert.Equal(0, Lizenz.runApplicationAllowed());
                Assert.Equal(1, Lizenz.getIsLizenzBlocked());
                // The two listed starts and the five counted ones make 7; the blocking call adds
                // none.
                Assert.Equal(7, Lizenz.getTotalRuns());

                // the values live encrypted in Data\Lizenz.lic
                string file = File.ReadAllText(Path.Combine(layout.Data, "Lizenz.lic"));
                // The key is not stored as plain text, yet it reads back.
                Assert.DoesNotContain("Kunde-1", file);
                Assert.Equal("Kunde-1", Lizenz.getLizenzKey());
            }
        }

        // a blocked licence stays blocked when its key is not on the server's list
        [Fact]
        public void BlockedLicenceOffTheListStaysBlocked()
        {
            using (new Layout())
            {
                Lizenz.setLizenzKey("Kunde-1");

                Assert.False(Lizenz.runUpdateApplication(ServerList("Feuerwehr Test = Kunde-2")));
                // Never listed, the first start is blocked at once and not counted, so the total
                // stays 0.
                Assert.Equal(0, Lizenz.runApplicationAllowed());
                Assert.Equal(1, Lizenz.getIsLizenzBlocked());
                Assert.Equal(0, Lizenz.getTotalRuns());
            }
        }
    }
}
