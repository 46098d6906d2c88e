/*
 * Derives license key strings from the decimal serial number of the volume that holds the current
 * working directory. Each key shifts selected digit characters by fixed offsets and joins four
 * five-character groups into a 20-character string. getKeyOld reads only digits 0 and 5, while
 * getKeyNew mixes digits 0 to 8. isKeyRight accepts a value equal to either result, so both
 * migrated and unmigrated licenses pass. The static getKeyForSendOld and getKeyForSendNew use the
 * same digit positions with other offsets. Every call queries the volume again, so the result
 * depends on the drive the process was started from.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
   
namespace UpdateDRALAVIA
{
    class Key
    {
        /// <summary>
        /// Win32 volume query; the serial number comes back through the ref parameter, while the
        /// label and file system name buffers are filled but not used here.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern long GetVolumeInformation(
            string PathName,
            StringBuilder VolumeNameBuffer,
            UInt32 VolumeNameSize,
            ref UInt32 VolumeSerialNumber,
            ref UInt32 MaximumComponentLength,
            ref UInt32 FileSystemFlags,
            StringBuilder FileSystemNameBuffer,
            UInt32 FileSystemNameSize);

        private static string GetVolumeSerial(string strDriveLetter)
        {
            UInt32 serNum = 0;
            UInt32 maxCompLen = 0;
            StringBuilder VolLabel = new StringBuilder(256); // Label
            UInt32 VolFlags = 0;
            StringBuilder FSName = new StringBuilder(256); // File System Name
            // Turns a drive letter such as "E" into the root path "E:\" that the volume query
            // expects.
            strDriveLetter += @":\";
            long Ret = GetVolumeInformation(strDriveLetter, VolLabel, (UInt32)VolLabel.Capacity, ref serNum, ref maxCompLen, ref VolFlags, FSName, (UInt32)FSName.Capacity);
            // A UInt32 converts to decimal digits without leading zeros, so the string has 1 to 10
            // characters; a serial left at 0 comes back as "0".
            return Convert.ToString(serNum);
        }

        private bool getKey(string i_strTestKey)
        {
            bool lRetVal = false;
            // Computes both key schemes on every check, so a license passes with either the old or
            // the new key for this volume.
            if (i_strTestKey == getKeyOld() || i_strTestKey == getKeyNew())
            {
                lRetVal = true;
            }
            else
            {
                lRetVal = false;
            }
            return lRetVal;
        }
     
        internal string getKeyOld()
        {
             string lRetValue = "";

            string retKey1 = "";
            string retKey2 = "";
            string retKey3 = "";
            string retKey4 = "";
            string volumeSerial = "0";
            string keyPartZero = "";
            int x = 0;
            try
            {
                // lese laufwerkskennung des care deployment medium
                keyPartZero = System.Environment.CurrentDirectory[0].ToString();
                // gibt es das laufwerk
                volumeSerial = GetVolumeSerial(keyPartZero);   
            }
            catch 
            {
                volumeSerial = "0";
            }


            // For a serial of "0" no key is built and the method returns an empty string.
            if (volumeSerial != "0")
            {
                retKey1 = string.Empty;
                retKey2 = string.Empty;
                retKey3 = string.Empty;
                retKey4 = string.Empty;

                // Each character is a digit's character code plus an offset: digit '3' (code 51)
                // plus 18 gives 69, which is 'E'. The old scheme reads only indexes 0 and 5, so a
                // serial of fewer than six digits throws IndexOutOfRangeException, and that
                // exception is not caught here.
                retKey1 += Convert.ToChar(volumeSerial[0] + 18);
                retKey1 += Convert.ToChar(volumeSerial[0] + 21);
                retKey1 += Convert.ToChar(volumeSerial[0] + 23);
                retKey1 += Convert.ToChar(volumeSerial[0] + 18);
                retKey1 += Convert.ToChar(volumeSerial[0] + 24);

                retKey2 += Convert.ToChar(volumeSerial[5] + 35);
                retKey2 += Convert.ToChar(volumeSerial[5] + 19);
                retKey2 += Convert.ToChar(volumeSerial[5] + 27);
                retKey2 += Convert.ToChar(volumeSerial[5] + 15);
                retKey2 += Convert.ToChar(volumeSerial[5] + 55);

                retKey3 += Convert.ToChar(volumeSerial[0] + 67);
                retKey3 += Convert.ToChar(volumeSerial[0] + 49);
                retKey3 += Convert.ToChar(volumeSerial[0] + 38);
                retKey3 += Convert.ToChar(volumeSerial[0] + 34);
                retKey3 += Convert.ToChar(volumeSerial[0] + 59);

                retKey4 += Convert.ToChar(volumeSerial[5] + 2);
                retKey4 += Convert.ToChar(volumeSerial[5] + 12);
                retKey4 += Convert.ToChar(volumeSerial[5] + 22);
                retKey4 += Convert.ToChar(volumeSerial[5] + 33);
                retKey4 += Convert.ToChar(volumeSerial[5] + 42);

                lRetValue = retKey1 + retKey2 + retKey3 + retKey4;
            }
            return lRetValue;
        }

        internal string getKeyNew()
        {
            string lRetValue = "";

            string retKey1 = "";
            string retKey2 = "";
            string retKey3 = "";
            string retKey4 = "";
            string volumeSerial = "0";
            string keyPartZero = "";
            int x = 0;
            try
            {
                // lese laufwerkskennung des care deployment medium
                keyPartZero = System.Environment.CurrentDirectory[0].ToString();
                // gibt es das laufwerk
                volumeSerial = GetVolumeSerial(keyPartZero);
            }
            catch
            {
                volumeSerial = "0";
            }


            if (volumeSerial != "0")
            {
                retKey1 = string.Empty;
                retKey2 = string.Empty;
                retKey3 = string.Empty;
                retKey4 = string.Empty;

                // The new scheme reads indexes up to 8, so it needs a serial of at least nine
                // digits or it throws IndexOutOfRangeException; the offsets per group position are
                // the same as in getKeyOld.
                retKey1 += Convert.ToChar(volumeSerial[1] + 18);
                retKey1 += Convert.ToChar(volumeSerial[3] + 21);
                retKey1 += Convert.ToChar(volumeSerial[2] + 23);
                retKey1 += Convert.ToChar(volumeSerial[5] + 18);
                retKey1 += Convert.ToChar(volumeSerial[4] + 24);

                retKey2 += Convert.ToChar(volumeSerial[7] + 35);
                retKey2 += Convert.ToChar(volumeSerial[5] + 19);
                retKey2 += Convert.ToChar(volumeSerial[3] + 27);
                retKey2 += Convert.ToChar(volumeSerial[1] + 15);
                retKey2 += Convert.ToChar(volumeSerial[0] + 55);

                retKey3 += Convert.ToChar(volumeSerial[3] + 67);
                retKey3 += Convert.ToChar(volumeSerial[8] + 49);
                retKey3 += Convert.ToChar(volumeSerial[4] + 38);
                retKey3 += Convert.ToChar(volumeSerial[2] + 34);
                retKey3 += Convert.ToChar(volumeSerial[6] + 59);

                retKey4 += Convert.ToChar(volumeSerial[7] + 2);
                retKey4 += Convert.ToChar(volumeSerial[1] + 12);
                retKey4 += Convert.ToChar(volumeSerial[4] + 22);
                retKey4 += Convert.ToChar(volumeSerial[8] + 33);
                retKey4 += Convert.ToChar(volumeSerial[1] + 42);

                lRetValue = retKey1 + retKey2 + retKey3 + retKey4;
            }
            return lRetValue;
        }

        internal static string getKeyForSendOld()
        {
            string lRetValue = "";

            string retKey1 = "";
            string retKey2 = "";
            string retKey3 = "";
            string retKey4 = "";
            string volumeSerial = "0";
            string keyPartZero = "";
            int x = 0;
            try
            {
                // lese laufwerkskennung des care deployment medium
                keyPartZero = System.Environment.CurrentDirectory[0].ToString();
                // gibt es das laufwerk
                volumeSerial = GetVolumeSerial(keyPartZero);
            }
            catch(Exception )
            {
                volumeSerial = "0";
            }
            // Unlike the instance methods, these build the key even when the serial is "0", and
            // indexing position 5 of that one-character string throws IndexOutOfRangeException.
            retKey1 = string.Empty;
            retKey2 = string.Empty;
            retKey3 = string.Empty;
            retKey4 = string.Empty;

            retKey1 += Convert.ToChar(volumeSerial[0] + 2);
            retKey1 += Convert.ToChar(volumeSerial[0] + 9);
            retKey1 += Convert.ToChar(volumeSerial[0] + 30);
            retKey1 += Convert.ToChar(volumeSerial[0] + 50);
            retKey1 += Convert.ToChar(volumeSerial[0] + 20);

            retKey2 += Convert.ToChar(volumeSerial[5] + 7);
            retKey2 += Convert.ToChar(volumeSerial[5] + 13);
            retKey2 += Convert.ToChar(volumeSerial[5] + 40);
            retKey2 += Convert.ToChar(volumeSerial[5] + 29);
            retKey2 += Convert.ToChar(volumeSerial[5] + 32);

            retKey3 += Convert.ToChar(volumeSerial[0] + 1);
            // With no offset the digit character itself becomes part of the key.
            retKey3 += Convert.ToChar(volumeSerial[0]);
            retKey3 += Convert.ToChar(volumeSerial[0] + 8);
            retKey3 += Convert.ToChar(volumeSerial[0] + 25);
            retKey3 += Convert.ToChar(volumeSerial[0] + 46);

            retKey4 += Convert.ToChar(volumeSerial[5] + 15);
            retKey4 += Convert.ToChar(volumeSerial[5] + 19);
            retKey4 += Convert.ToChar(volumeSerial[5] + 26);
            retKey4 += Convert.ToChar(volumeSerial[5] + 18);
            retKey4 += Convert.ToChar(volumeSerial[5] + 37);

            lRetValue = retKey1 + retKey2 + retKey3 + retKey4;
            return lRetValue;
        }

        internal static string getKeyForSendNew()
        {
            string lRetValue = "";

            string retKey1 = "";
            string retKey2 = "";
            string retKey3 = "";
            string retKey4 = "";
            string volumeSerial = "0";
            string keyPartZero = "";
            int x = 0;
            try
            {
                // lese laufwerkskennung des care deployment medium
                keyPartZero = System.Environment.CurrentDirectory[0].ToString();
                // gibt es das laufwerk
                volumeSerial = GetVolumeSerial(keyPartZero);
            }
            catch (Exception)
            {
                volumeSerial = "0";
            }
            retKey1 = string.Empty;
            retKey2 = string.Empty;
            retKey3 = string.Empty;
            retKey4 = string.Empty;

            // The digit positions match getKeyNew group by group, and only the offsets differ.
            retKey1 += Convert.ToChar(volumeSerial[1] + 2);
            retKey1 += Convert.ToChar(volumeSerial[3] + 9);
            retKey1 += Convert.ToChar(volumeSerial[2] + 30);
            retKey1 += Convert.ToChar(volumeSerial[5] + 50);
            retKey1 += Convert.ToChar(volumeSerial[4] + 20);

            retKey2 += Convert.ToChar(volumeSerial[7] + 7);
            retKey2 += Convert.ToChar(volumeSerial[5] + 13);
            retKey2 += Convert.ToChar(volumeSerial[3] + 40);
            retKey2 += Convert.ToChar(volumeSerial[1] + 29);
            retKey2 += Convert.ToChar(volumeSerial[0] + 32);

            retKey3 += Convert.ToChar(volumeSerial[3] + 1);
            // Again no offset, so digit 8 is copied unchanged.
            retKey3 += Convert.ToChar(volumeSerial[8]);
            retKey3 += Convert.ToChar(volumeSerial[4] + 8);
            retKey3 += Convert.ToChar(volumeSerial[2] + 25);
            retKey3 += Convert.ToChar(volumeSerial[6] + 46);

            retKey4 += Convert.ToChar(volumeSerial[7] + 15);
            retKey4 += Convert.ToChar(volumeSerial[1] + 19);
            retKey4 += Convert.ToChar(volumeSerial[4] + 26);
            retKey4 += Convert.ToChar(volumeSerial[8] + 18);
            retKey4 += Convert.ToChar(volumeSerial[1] + 37);

            lRetValue = retKey1 + retKey2 + retKey3 + retKey4;
            return lRetValue;
        }

        /// <summary>
        /// Returns getKey's answer, so both key schemes are derived afresh from the volume on each
        /// call.
        /// </summary>
        public bool isKeyRight(string i_strTestKey)
        {
            if (getKey(i_strTestKey))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
