/*
 * Reads two integer switches from a bracketed key=value text file in the working directory, and
 * reads the FTP base address from the application settings. DoStartNewExe and DoRemovePics each
 * create the file with default values when it is absent, so readConfigNum always has a file to
 * open. DoRemovePics also rewrites the file once its switch is found set, so a removal request is
 * consumed by a single call.
 */
using System;
using System.Configuration;

using System.IO; 

namespace UpdateDRALAVIA
{
    static class Configurations
    {
        public static bool DoStartNewExe()
        {
            int doNewStart = 0;
            // The path comes from the current working directory, not the executable's folder, so
            // the file is looked up wherever the process was started from.
            string appConfigFile = Environment.CurrentDirectory + "\\UpdateConfigs.config";
            if (!File.Exists(appConfigFile))
            {
                createNewConfigFile(appConfigFile);
            }
            doNewStart = readConfigNum(appConfigFile, "RestartUpload");
            // Only the exact value 1 counts as true; a key missing from the file makes
            // readConfigNum return 0, which gives false.
            if (doNewStart == 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static bool DoRemovePics()
        {
            int doRemovePics = 0;
            string appConfigFile = Environment.CurrentDirectory + "\\UpdateConfigs.config";
            if (!File.Exists(appConfigFile))
            {
                createNewConfigFile(appConfigFile);
            }
            doRemovePics = readConfigNum(appConfigFile, "deleteWholePics");
            if (doRemovePics == 1)
            {
                // neue Datei:
                using (Stream sWrtPics = System.IO.File.Create(appConfigFile))
                {
                    using (StreamWriter writerPics = new StreamWriter(sWrtPics))
                    {
                        writerPics.WriteLine("[RestartUpload=1]");
                        writerPics.WriteLine("[deleteWholePics=0]");
                    }
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        // liest die basisadresse des ftp-servers aus der App.config
        public static string FtpServer()
        {
            AppSettingsReader ConfigReader = new AppSettingsReader();
            // AppSettingsReader.GetValue throws InvalidOperationException when FtpServer is not
            // present in appSettings.
            return (string)ConfigReader.GetValue("FtpServer", typeof(string));
        }

        #region HelperMethods
        // legt eine konfigurationsdatei für den Upload neu an
        private static void createNewConfigFile(string file)
        {
            // File.Create truncates an existing file; the defaults turn the restart switch on and
            // the removal switch off.
            using (Stream sWrt = System.IO.File.Create(file))
            {
                using (StreamWriter writer = new StreamWriter(sWrt))
                {
                    writer.WriteLine("[RestartUpload=1]"); 
                    writer.WriteLine("[deleteWholePics=0]");
                }
            }
        }
        // liest einen wert aus der kondigurations datei aus
        private static int readConfigNum(string file, string config)
        {
            string line = "";
            using (StreamReader sReader = new StreamReader(file))
            {
                // Lines are scanned in order and the first line that contains the key as a
                // substring wins, so a key that is part of a longer key name can match that other
                // line.
                while ((line = sReader.ReadLine()) != null)
                {
                    // wird denn überhaupt etwas gefunden?
                    if (line.IndexOf(config) > -1)
                    {
                        // The value is the text between the first '=' and the first ']': for
                        // "[RestartUpload=1]" '=' is at 14 and ']' at 16, giving Substring(15, 1)
                        // = "1"; non-numeric text makes Convert.ToInt32 throw FormatException.
                        return Convert.ToInt32(line.Substring(line.IndexOf('=') + 1, line.IndexOf(']') - line.IndexOf('=') - 1));
                    }
                }
            }
            return 0;

        }
        #endregion  
    }
}
