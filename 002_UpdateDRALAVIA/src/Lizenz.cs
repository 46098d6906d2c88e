/*
 * Keeps the license state as one encrypted line in Data\Lizenz.lic under the parent of the working
 * directory. The state is exposed through getters, setters and a start counter. Every public
 * method reads the whole record with readLizenzFile, may change fields, and writes the whole
 * record back with saveLizenzFile, so no state stays in memory between calls. The record is eight
 * '|'-separated fields, encrypted with Triple DES and stored as Base64. remainingOpeningsCnt uses
 * -1 for an unlimited licensed state, a positive number for remaining grace starts, and 0 for
 * exhausted, which blocks the license on the next start.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace UpdateDRALAVIA
{
    internal static class Lizenz
    {
        private const int MAX_AVAIL_OPENS_WITHOUT_LIZENZ = 5;
        private const string VerschluesselungsString = "<LICENSE_FILE_PASSWORD>";
        #region General
        /// <summary>
        /// dInfo.Parent is null when the working directory is a drive root, which makes FullName
        /// throw NullReferenceException.
        /// </summary>
        private static string basicPath()
        {
            DirectoryInfo dInfo = new DirectoryInfo(Environment.CurrentDirectory);
            string lPath = dInfo.Parent.FullName;
            lPath += '\\';
            return lPath;
        }
        private static LizenzData readLizenzFile()
        {
            LizenzData ldata = new LizenzData();
            string LizenzFile = "";
            string decryptedLizenzFile = "";
            LizenzFile = basicPath() + @"Data\Lizenz.lic";
            if (!File.Exists(LizenzFile))
            {
                // An empty file is created so the reader can open it; ReadLine then returns null
                // and the default record is used.
                using (File.Create(LizenzFile))
                {
                }
            }
            string[] values;
            using (StreamReader trdr = new StreamReader(LizenzFile))
            {
                if ((decryptedLizenzFile = trdr.ReadLine()) != null)
                {
                    decryptedLizenzFile = DecryptMessage(decryptedLizenzFile, VerschluesselungsString);
                    // The field order must match saveLizenzFile: key, name, mobile version, last
                    // update, last open, total starts, remaining starts, blocked. Fewer than eight
                    // fields throws IndexOutOfRangeException, and bad numbers or dates throw
                    // FormatException.
                    values = decryptedLizenzFile.Split('|');
                    ldata.key = values[0].ToString();
                    ldata.FeuerwehrName = values[1].ToString();
                    ldata.mobileVersion = Convert.ToInt32(values[2]);
                    // Dates are parsed with the current culture, matching the culture-dependent
                    // DateTime.ToString in saveLizenzFile, so a file written under one culture may
                    // not parse under another.
                    ldata.lastUpdate = Convert.ToDateTime(values[3]);
                    ldata.lastOpenDRALAVIA = Convert.ToDateTime(values[4]);
                    ldata.totalOpenedCnt = Convert.ToInt32(values[5]);
                    ldata.remainingOpeningsCnt = Convert.ToInt32(values[6]);
                    ldata.blocked = Convert.ToInt32(values[7]);
                }
                else
                {
                    ldata.key = "";
                    ldata.FeuerwehrName = "";
                    ldata.mobileVersion = 0;
                    ldata.lastUpdate = DateTime.Today;
                    ldata.lastOpenDRALAVIA = DateTime.Today;
                    ldata.totalOpenedCnt = 0;
                    ldata.remainingOpeningsCnt = 0;
                    // A missing record counts as blocked with no key and no starts left.
                    ldata.blocked = 1;
                }
            }
            return ldata;
        }
        private static void saveLizenzFile(LizenzData LizenzValues)
        {
            string LizenzFile = "";
            LizenzFile = basicPath() + @"Data\Lizenz.lic";
            if (!File.Exists(LizenzFile))
            {
                using (File.Create(LizenzFile))
                {
                }
            }
            // Passing false overwrites the file, so each save replaces the whole record with one
            // new line.
            using (StreamWriter fswrt = new StreamWriter(LizenzFile, false))
            {
                // A '|' inside the key or the name would shift every later field when the record
                // is read back.
                fswrt.WriteLine(EncryptMessage(LizenzValues.key.ToString() + '|' + LizenzValues.FeuerwehrName.ToString() + '|' +
                    LizenzValues.mobileVersion.ToString() + '|' + LizenzValues.lastUpdate.ToString() + '|' +
                    LizenzValues.lastOpenDRALAVIA.ToString() + '|' + LizenzValues.totalOpenedCnt.ToString() + '|' +
                    LizenzValues.remainingOpeningsCnt.ToString() + '|' + LizenzValues.blocked.ToString(), VerschluesselungsString));
            }
        }
        private static string EncryptMessage(string plainMessage, string password)
        {
            System.Security.Cryptography.TripleDESCryptoServiceProvider tdsp = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            // The IV and key setup here must stay identical to DecryptMessage, or stored records
            // can no longer be read. The 16-byte MD5 hash is a valid Triple DES key length.
            tdsp.IV = new byte[8];
            // CryptDeriveKey("RC2", "MD5", 128, ...) gives the MD5 hash of the password; derived here, as Mono has no CryptoAPI
            tdsp.Key = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.UTF8Encoding.UTF8.GetBytes(password));
            // With the default CBC mode and PKCS7 padding, the output is padded to a multiple of 8
            // bytes: 20 plain bytes become 24 encrypted bytes and 32 Base64 characters.
            MemoryStream msEncrypt = new MemoryStream(plainMessage.Length * 2);
            System.Security.Cryptography.CryptoStream encStream = new System.Security.Cryptography.CryptoStream(msEncrypt, tdsp.CreateEncryptor(), 
                System.Security.Cryptography.CryptoStreamMode.Write);
            byte[] toEncrypt = System.Text.UTF8Encoding.UTF8.GetBytes(plainMessage);
            encStream.Write(toEncrypt, 0, toEncrypt.Length);
            // FlushFinalBlock writes the padded last block; without it the memory stream would
            // lack the final bytes.
            encStream.FlushFinalBlock();
            byte[] encrypted = new byte[msEncrypt.Length];
            msEncrypt.Position = 0;
            // The ciphertext is copied out before encStream.Close, because closing the crypto
            // stream also closes msEncrypt.
            msEncrypt.Read(encrypted, 0, (int)msEncrypt.Length);
            encStream.Close();
            return Convert.ToBase64String(encrypted);
        }
        private static string DecryptMessage(string encryptedBase64, string password)
        {
            System.Security.Cryptography.TripleDESCryptoServiceProvider tdsp = new System.Security.Cryptography.TripleDESCryptoServiceProvider();
            tdsp.IV = new byte[8];
            tdsp.Key = System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.UTF8Encoding.UTF8.GetBytes(password));
            // Text that is not valid Base64 throws FormatException here; corrupt data or another
            // password surfaces as a CryptographicException from FlushFinalBlock.
            byte[] decryptedBytes = Convert.FromBase64String(encryptedBase64);
            MemoryStream msDecrypt = new MemoryStream(encryptedBase64.Length);
            System.Security.Cryptography.CryptoStream encStream =
                new System.Security.Cryptography.CryptoStream(msDecrypt, tdsp.CreateDecryptor(),
                System.Security.Cryptography.CryptoStreamMode.Write);
            encStream.Write(decryptedBytes, 0, decryptedBytes.Length);
            encStream.FlushFinalBlock();
            byte[] decrypted = new byte[msDecrypt.Length];
            msDecrypt.Position = 0;
            msDecrypt.Read(decrypted, 0, (int)msDecrypt.Length);
            encStream.Close();
            return System.Text.UTF8Encoding.UTF8.GetString(decrypted);
        }
        #endregion

        #region APIs

        /// <summary>
        /// Counts one start and returns the remaining starts: -1 while licensed, otherwise the
        /// count left after this start, and 0 when blocked or exhausted. For example, 3 becomes 2
        /// and returns 2; 1 becomes 0 and returns 0, and the next call then sets blocked.
        /// </summary>
        public static int runApplicationAllowed()
        {
            LizenzData ldata = new LizenzData();
            int retVal = 0;
            ldata = readLizenzFile();
            if (ldata.blocked != 1)
            {
                if (ldata.remainingOpeningsCnt != 0)
                {
                    if (ldata.remainingOpeningsCnt != -1)
                    {
                        ldata.remainingOpeningsCnt = ldata.remainingOpeningsCnt - 1;
                    }
                    else
                    {
                        // An unlimited license stays -1 while lastUpdate is no more than a year
                        // before today and the last start is not in the future; otherwise it falls
                        // back to 5 grace starts, returned without taking one off for this start.
                        if ((ldata.lastUpdate.AddYears(1) >= DateTime.Today) && (ldata.lastOpenDRALAVIA <= DateTime.Today))
                        {
                            ldata.remainingOpeningsCnt = -1;
                        }
                        else
                        {
                            ldata.remainingOpeningsCnt = MAX_AVAIL_OPENS_WITHOUT_LIZENZ;
                        }
                    }
                    retVal = ldata.remainingOpeningsCnt;
                    ldata.totalOpenedCnt = ldata.totalOpenedCnt + 1;
                    ldata.lastOpenDRALAVIA = DateTime.Today;
                }
                else
                {
                    // A blocked license stays blocked until runUpdateApplication finds the stored
                    // key in the license stream.
                    ldata.blocked = 1;
                }
            }
            // The record is saved even when blocked, rewriting the unchanged values.
            saveLizenzFile(ldata);
            return retVal;
        }
        /// <summary>
        /// Reads the stream as text and treats the update as allowed when the stored key appears
        /// anywhere in it; the stream is closed before returning.
        /// </summary>
        public static bool runUpdateApplication(Stream lizenzStream)
        {
            LizenzData ldata = new LizenzData();
            string sKey = "";
            bool isRunUpdate = false;
            ldata = readLizenzFile();
            sKey = ldata.key;
            using (StreamReader frdr = new StreamReader(lizenzStream))
            {
                if (frdr.ReadToEnd().IndexOf(sKey) > -1)
                {
                    isRunUpdate = true;
                }
            }
            lizenzStream.Close();
            if (isRunUpdate)
            {
                // Success restarts the one-year window, sets unlimited starts and removes the
                // block.
                ldata.lastUpdate = DateTime.Today;
                ldata.remainingOpeningsCnt = -1;
                ldata.blocked = 0;
            }
            else
            {
                // On a failed check only an unblocked, unlimited license is downgraded to 5 grace
                // starts; other states keep their block and counts.
                if ((ldata.blocked == 0) && (ldata.remainingOpeningsCnt == -1))
                {
                    ldata.remainingOpeningsCnt = MAX_AVAIL_OPENS_WITHOUT_LIZENZ;
                }
            }
            saveLizenzFile(ldata);
            return isRunUpdate;
        }
        /// <summary>
        /// Each getter reads and decrypts the file again, so values reflect any save made since the
        /// last call.
        /// </summary>
        public static DateTime getLastStartApp()
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            return ldata.lastOpenDRALAVIA;
        }
        public static Int32 getIsLizenzBlocked()
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            return ldata.blocked;
        }
        public static DateTime getLastUpdateRun()
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            return ldata.lastUpdate;
        }
        public static Int32 getTotalRuns()
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            return ldata.totalOpenedCnt;
        }
        public static string getLizenzKey()
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            return ldata.key;
        }
        /// <summary>
        /// Setters rewrite the full record, so a setter call also persists every other field
        /// exactly as it was read.
        /// </summary>
        public static void setLizenzKey(string i_key)
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            ldata.key = i_key;
            saveLizenzFile(ldata);
        }
        public static string getFeuerwehrName()
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            return ldata.FeuerwehrName;
        }
        public static void setFeuerwehrName(string i_feuerwehrName)
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            ldata.FeuerwehrName = i_feuerwehrName;
            saveLizenzFile(ldata);
        }
        public static Int32 getMobileVersion()
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            return ldata.mobileVersion;
        }
        public static void setMobileVersion(Int32 i_mobileVersion)
        {
            LizenzData ldata = new LizenzData();
            ldata = readLizenzFile();
            ldata.mobileVersion = i_mobileVersion;
            saveLizenzFile(ldata);
        }

        #endregion

        /// <summary>
        /// A value type: readLizenzFile returns a copy, and changes persist only when that copy is
        /// passed to saveLizenzFile.
        /// </summary>
        private struct LizenzData
        {
            internal String key;
            internal String FeuerwehrName;
            internal Int32 mobileVersion;
            internal DateTime lastUpdate;
            internal DateTime lastOpenDRALAVIA;
            internal Int32 totalOpenedCnt;
            internal Int32 remainingOpeningsCnt;
            internal Int32 blocked;
        }
    }
}
