/*
 * Writes dated log files into a Log folder that sits beside the current working directory, one
 * file per day and per file-name prefix. The constructor fixes the folder and the prefix, and it
 * creates the folder if it does not exist. writeLogFile keeps the existing text of the day's file
 * and adds a new entry after it. writeLogFileDownloadTime uses the same file name but replaces the
 * whole file. Neither write method reports failure to the caller, since both return 0.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Diagnostics;
using System.Security.Principal;


namespace UpdateDRALAVIA
{
    class Logfile
    {
        /// <summary>
        /// Takes the parent of the current working directory and adds a trailing backslash, so the
        /// Log folder is a sibling of the directory the program runs in.
        /// </summary>
        private string basicPath()
        {
            DirectoryInfo dir = new DirectoryInfo(Environment.CurrentDirectory);
            return dir.Parent.FullName + '\\';
        }

        public long MSBOX_JA = 6;
        public long MSBOX_NEIN = 7;
        string logPath = "";
        string logFileName = "";

        /// <summary>
        /// initializes the path for the log file
        /// </summary>
        /// <param name="logFlieName">empty string for the default value or given name for grouping log files by application</param>
        public Logfile(string logFlieName = null )
        {
            logPath = basicPath() + @"Log\";
            if (!System.IO.Directory.Exists(logPath))
            {
                Directory.CreateDirectory(logPath);
            }
            // A null argument selects the default prefix. Any other value, including an empty
            // string, is used as the prefix unchanged.
            if (logFlieName == null)
              logFileName = "LogFileDRALAVIAUpdate_";
            else logFileName = logFlieName;
        }

        /// <summary>
        /// writes Log Files
        /// </summary>
        /// <param name="ex">enter null if an excepion didn't occur</param>
        public long writeLogFile(string i_strErrorForm, string i_strErrorFunction, Exception ex,string logPath=null)
        {
            string strContent="";
            // A caller-supplied folder replaces the instance folder and must end with a separator,
            // because the file name is concatenated onto it directly.
            string myLogPath = (logPath==null)? this.logPath : logPath;
            myLogPath += logFileName + GetDateName() + ".log";

            try
            {
                if (System.IO.File.Exists(myLogPath))
                {
                    // The old content is read first and then written back through a fresh writer
                    // before the new entry. This makes the method behave as an append.
                    strContent = System.IO.File.ReadAllText(myLogPath);
                }
                FileStream FS = new FileStream(myLogPath, FileMode.OpenOrCreate, FileAccess.Write);

                StreamWriter m_streamWriter = new StreamWriter(FS, Encoding.Default);

                if (System.IO.File.Exists(myLogPath))
                {
                    m_streamWriter.Write(strContent);
                }

                // With an exception the entry is a timestamped block; without one, the two strings
                // are joined into a single line.
                if (ex != null)
                {
                    m_streamWriter.WriteLine("{0} {1}", System.DateTime.Now.ToLongDateString(), System.DateTime.Now.ToLongTimeString());
                    m_streamWriter.WriteLine("Error_Form    : " + i_strErrorForm + "\n");
                    m_streamWriter.WriteLine("Error_Function: " + i_strErrorFunction + "\n");
                    m_streamWriter.WriteLine("Message       : " + ex.Message + "\n");
                    m_streamWriter.WriteLine("StackTrace    : " + ex.StackTrace + "\n");
                    m_streamWriter.WriteLine("\n\n");
                }
                else
                {
                    // No Exception so Should be Debug Info
                    m_streamWriter.WriteLine(i_strErrorForm + i_strErrorFunction);
                }

                m_streamWriter.Close();
                FS.Close();

            }
            catch
            {
            }

            // All I/O errors are swallowed by the empty catch above, so the result is 0 whether or
            // not anything was written.
            return (0);
        }

        //writes a log File which shows how long the download will take
        public long writeLogFileDownloadTime(DateTime timeFrom, DateTime timeTo) {

            string myLogPath = logPath + logFileName + GetDateName() + ".log";
            // Deleting first means the day's file ends up with only the download-time line.
            // Entries that writeLogFile added earlier that day under the same prefix are removed.
            if (System.IO.File.Exists(myLogPath))
            {
                System.IO.File.Delete(myLogPath);
            }

            FileStream FS = new FileStream(myLogPath, FileMode.OpenOrCreate, FileAccess.Write);

            StreamWriter m_streamWriter = new StreamWriter(FS, Encoding.Default);

            // The span runs from timeFrom to timeTo.
            m_streamWriter.WriteLine("Download Time From: \"{0}\" To: \"{1}\" TimeSpan in Min: \"{2}\"",timeFrom.ToString(),timeTo.ToString(),(timeTo-timeFrom).TotalMinutes);
            m_streamWriter.Close();
            FS.Close();


            return 0;


        }

        /// <summary>
        /// Builds yyyyMMdd from today's date by zero-padding day and month, so day 7 of month 3
        /// becomes month "03" and day "07" after the four-digit year.
        /// </summary>
        private string GetDateName()
        {
            string filename;


            string tag = Convert.ToString(DateTime.Today.Day);
            if (tag.Length == 1)
            {
                tag = "0" + tag;
            }

            string monat = Convert.ToString(DateTime.Today.Month);
            if (monat.Length == 1)
            {
                monat = "0" + monat;
            }

            string jahr = Convert.ToString(DateTime.Today.Year);

            filename = jahr + monat + tag;

            return filename;
        }


        private long GetErrorMessageBox(string i_ErrorText)
        {
            MessageBox.Show("Der Download schlug fehl. \n"+
                            "Bitte kontaktieren sie ihren Identify-Airbag-System Administrator (Feuerwehr Beispieldorf)", "Fatal Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Ending the message loop happens only after the user has closed the error box,
            // because MessageBox.Show blocks until then.
            Application.Exit();
            return 0;
        }


    }
}
