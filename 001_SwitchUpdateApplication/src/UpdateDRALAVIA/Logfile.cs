/*
 * Writes error reports and download-time notes into daily log files in a Log folder under the
 * parent of the working directory. The constructor creates that folder and picks the file-name
 * prefix. Each file name is built as prefix + GetDateName() + ".log". writeLogFile appends by
 * reading the whole file, writing it back and adding the new entry, and it ignores I/O errors.
 * writeLogFileDownloadTime replaces the day's file with a single line.
 */
using System;
using System.IO;

namespace UpdateDRALAVIA
{
    class Logfile
    {
        private string logPath = "";
        private string logFileName = "";
        public long MSBOX_JA = 6;
        public long MSBOX_NEIN = 7;

        private static String basicPath()
        {
            DirectoryInfo d = new DirectoryInfo(Environment.CurrentDirectory);
            return d.Parent.FullName + '\\';
        }

        public Logfile(String logFlieName = null)
        {

            // Example: a working directory of C:\App\Bin gives C:\App\Log\.
            logPath = basicPath() + "Log\\";
            
            if (Directory.Exists(logPath) != true)
            {
                Directory.CreateDirectory(logPath);

            }

            if (logFlieName == null)
                logFileName = "LogFileDRALAVIAUpdate_";
            else
                logFileName = logFlieName;
        }

        public long writeLogFile(String i_strErrorForm,
                                  String i_strErrorFunction,
                                  Exception ex, String logPath = null)
        {
            string existingText = "";
            // A non-null logPath argument replaces the field as the directory. Because it is
            // concatenated directly, it must end with a separator.
            string nlogPath = logPath == null ? this.logPath + logFileName + GetDateName() + ".log": logPath + logFileName + GetDateName() + ".log";
            // ex is read outside the try. Exceptions that are created but never thrown, as in
            // Program.cs, have a null StackTrace, so that log line ends empty.
            string StrFehlerText = ex.Message;
            string StrFehlerDetail = ex.StackTrace;

            try
            {
                if (File.Exists(nlogPath))
                {
                    existingText = File.ReadAllText(nlogPath);
                }

                // OpenOrCreate does not truncate and writes from offset 0, which is why the
                // earlier text is written back before the new entry.
                FileStream logFile = new FileStream(nlogPath, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter w_Datei = new StreamWriter(logFile, System.Text.Encoding.Default);

                // The FileStream above has already created the file, so this check always passes;
                // for a new file existingText is empty.
                if (File.Exists(nlogPath))
                {
                    w_Datei.Write(existingText);
                }
                w_Datei.WriteLine("{0} {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
                w_Datei.WriteLine("Error_Form    : " + i_strErrorForm + "\n");
                w_Datei.WriteLine("Error_Function: " + i_strErrorFunction + "\n");
                w_Datei.WriteLine("Message       : " + StrFehlerText + "\n");
                w_Datei.WriteLine("StackTrace    : " + StrFehlerDetail + "\n");
                w_Datei.WriteLine("\n\n");

                w_Datei.Close();

                logFile.Close();

            }
            catch (Exception)
            {
 
            }


            // Failures inside the try are swallowed, so callers always get 0 and cannot tell
            // whether the entry was written.
            return 0;
        }

        public long writeLogFileDownloadTime(DateTime timeFrom, DateTime timeTo)
        {
            String nlogPath = logPath + logFileName + GetDateName() + ".log";

            // Deleting first means this line replaces everything in the day's file, including any
            // error entries from writeLogFile when the prefix is the same.
            if (File.Exists(nlogPath))
            {
                File.Delete(nlogPath);
            }

            
                FileStream logFile = new FileStream(nlogPath, FileMode.OpenOrCreate, FileAccess.Write);
                StreamWriter w_Datei = new StreamWriter(logFile, System.Text.Encoding.Default);

                // TotalMinutes is fractional: a span of 90 seconds prints 1.5. This method has no
                // try, so I/O errors reach the caller.
                w_Datei.WriteLine("Download Time From: \"{0}\" To: \"{1}\" TimeSpan in Min: \"{2}\"", 
                    timeFrom.ToString(), timeTo.ToString(), (timeTo - timeFrom).TotalMinutes);

                w_Datei.Close();
                logFile.Close();
            


            return 0;
        }

        private string GetDateName()
        {
            string nStrDate;
            // Day and month are padded to two digits, so month 3 and day 7 give "03" and "07",
            // joined after the year as year + month + day.
            string nStrTag = System.Convert.ToString(DateTime.Today.Day);
            if (nStrTag.Length == 1)
            {
                nStrTag = "0" + nStrTag;
            }
            string nStrMonat = System.Convert.ToString(DateTime.Today.Month);
            if (nStrMonat.Length == 1)
            {
                nStrMonat = "0" + nStrMonat;
            }
            string nStrJahr = System.Convert.ToString(DateTime.Today.Year);
            nStrDate = nStrJahr + nStrMonat + nStrTag;
            return nStrDate;
        }
    }
}
