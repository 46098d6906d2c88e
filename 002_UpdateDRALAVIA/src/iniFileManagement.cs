/*
 * Reads and writes INI files and builds and compares file manifests in INI form. Single values go
 * through the kernel32 profile-string functions. A whole section is read by a line parser of its
 * own. fillNewIniFile writes a "[Files]" section that maps paths (cut to start at a marker folder
 * name) to last-write times, and it closes that section with an "[endOfFiles]" header.
 * compareIniFiles reads the same section from two such manifests. It returns the entries of the
 * first that have no exact match in the second.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Security.Principal;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace UpdateDRALAVIA
{
    class iniFileManagement
    {
        #region external

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string Section,
        string Key, string Value, string FilePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string Section,
                 string Key, string Default, StringBuilder RetVal,
                 int Size, string FilePath);


        #endregion


        public static void IniWriteValue(string Section, string Key, string Value, string path)
        {
            WritePrivateProfileString(Section, Key, Value, path);
        }

        // Read Data Value From the Ini File
        public static string IniReadValue(string Section, string Key, string path)
        {
            StringBuilder temp = new StringBuilder(255);
            // GetPrivateProfileString returns the number of characters it copied. Zero covers both
            // a missing key and an empty value, and both are logged as errors; the caller then
            // gets an empty string. Values longer than 254 characters are truncated by the
            // 255-character buffer.
            int i = GetPrivateProfileString(Section, Key, "", temp, 255, path);
            if (i == 0)
            {
                Logfile log = new Logfile();
                log.writeLogFile("Update DRALAVIA", "IniReadValue", new Exception("Fehler beim auslesen des ini Files " + path));
            }
            return temp.ToString();

        }

        public static List<myFileInfo> IniReadAll(string Section, string i_path)
        {
            List<myFileInfo> fileNames = new List<myFileInfo>();
            try
            {
                // Encoding.Default matches the encoding Logfile uses. The manifest itself is
                // written by File.CreateText and the kernel32 API.
                using (StreamReader fileReader = new StreamReader(i_path, Encoding.Default))
                {
                    string line = String.Empty;
                    bool section = false;

                    while (!fileReader.EndOfStream && !section)
                    {
                        line = fileReader.ReadLine();

                        // The header must match exactly, with no surrounding spaces or case
                        // differences; otherwise nothing is collected.
                        if (line == "[" + Section + "]"){

                            //first line should be skipped
                            line = fileReader.ReadLine();
                            if (line[0] != '[')
                            do
                            {
                                string[] values = line.Split('=');
                                // Only the text before the first '=' and the text between the
                                // first and second '=' are kept, so a value that contains '=' is
                                // cut short.
                                fileNames.Add(new myFileInfo(values[0],values[1]));

                            } while ((line = fileReader.ReadLine())[0] != '[' && !fileReader.EndOfStream);
                              section = true;
                        }
                    }

                }
            }
            catch (System.IO.DirectoryNotFoundException dirEx)
            {
                Logfile log = new Logfile();
                log.writeLogFile("Update DRALAVIA", "IniReadAll DirectoryNotFound", dirEx);
            }
            catch (System.IO.FileNotFoundException fileEx)
            {
                Logfile log = new Logfile();
                log.writeLogFile("Update DRALAVIA", "IniReadAll FileNotfound", fileEx);
            }
            // Only missing-directory and missing-file errors are caught and logged. In those cases
            // the list returned is whatever was gathered so far, usually empty.
            return fileNames;
        }

        public static void fillNewIniFile(string iniPath, string folderPath){
            string[] subDirs = null;
            string relativePath = "";
            try
            {
                // The old manifest is deleted and the header is written with a plain stream, so
                // that WritePrivateProfileString afterwards adds keys under an existing "[Files]"
                // section.
                System.IO.File.Delete(iniPath);
                using (System.IO.StreamWriter iniWriter = System.IO.File.CreateText(iniPath))
                {
                    iniWriter.WriteLine("[Files]");
                }


                // Only files inside subfolders are listed; files directly in folderPath are
                // skipped.
                subDirs = Directory.GetDirectories(folderPath, @"*.*", SearchOption.AllDirectories);
                foreach (string subDir in subDirs)
                {
                    try
                    {
                        if (System.IO.Directory.GetFiles(subDir).Length != 0)
                        {
                            foreach (string file in System.IO.Directory.GetFiles(subDir))
                            {
                                if (rightDataType(file))
                                {
                                    //cut path
                                    int charIndex = file.IndexOf("Identify-Airbag-System");
                                    for (; charIndex < file.Length; charIndex++)
                                    {
                                        relativePath += file[charIndex];
                                    }

                                    // The value is the culture-formatted last-write time.
                                    // compareIniFiles matches it as a string, so both manifests
                                    // must be made under the same date format.
                                    WritePrivateProfileString("Files", relativePath, System.IO.File.GetLastWriteTime(file).ToString(), iniPath);
                                }
                                //next item
                                relativePath = "";
                            }
                        }
                    }
                    catch { }


                }

                using (System.IO.StreamWriter iniWriter = System.IO.File.AppendText(iniPath))
                {
                    iniWriter.WriteLine("[endOfFiles]");
                }
            }
            catch (Exception ex)
            {
                Logfile log = new Logfile();
                log.writeLogFile("Update DRALAVIA", "fillNewIniFile", ex);
            }

        }

        //checks that the file is no .db file
        private static bool rightDataType(string file)
        {
            // The test is case-sensitive and covers only the final three characters, so "x.db" is
            // excluded but "x.DB" is listed.
            if (file[file.Length - 3] != '.' || file[file.Length - 2] != 'd' || file[file.Length - 1] != 'b')
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //compares a selection of two INI Files
        public static List<myFileInfo> compareIniFiles(string firstIni, string secondIni, string selection)
        {
            List<myFileInfo> ListOfFiles = new List<myFileInfo>();
            List<myFileInfo> serverFiles = IniReadAll(selection, firstIni);
            List<myFileInfo> localFiles = IniReadAll(selection, secondIni);


            // Only entries of firstIni are returned; entries that exist only in secondIni are
            // ignored.
            foreach (myFileInfo serverFile in serverFiles)
            {
                if (!isInIni(serverFile, localFiles))
                {
                    ListOfFiles.Add(serverFile);
                }
            }
            return ListOfFiles;
        }

        //checks if a entry is in ini file
        private static bool isInIni(myFileInfo search, List<myFileInfo> ListOfFiles)
        {
            bool isInIni = true;
            var result = from it in ListOfFiles
                              where it.m_path == search.m_path && it.m_modTime == search.m_modTime
                              select 1;
            // Paths containing "UPDATE.INI" in any case count as not present even when they match,
            // so they are always returned by compareIniFiles.
            if (result.Count() != 0 && search.m_path.ToUpper().IndexOf("UPDATE.INI")==-1)
            {
                isInIni = true;
            }
            else
            {
                isInIni = false;
            }

            return isInIni;
        }

    }

    /// <summary>
    /// Holds one key/value pair of a manifest line. ToString gives the "path=time" form in which
    /// the pair appears in the file.
    /// </summary>
    public class myFileInfo{
        public string m_path;
        public string m_modTime;
        public myFileInfo(string path, string modTime)
        {
            m_path = path;
            m_modTime = modTime;
        }
        public override string ToString()
        {
            return m_path + "=" + m_modTime;
        }
    }
}
