/*
 * Copies a staged updater executable and its config file from the temp directory into the Data
 * folder under the parent of the working directory, then starts that executable with the argument
 * "preDownloadDone". Each copy runs only when its source file exists. A failed copy is written to
 * the log through Logfile and does not stop the run, so the start at the end still happens.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;

using UpdateDRALAVIA;

namespace SwitchUpdateApplication
{
    class Program
    {

        private static String basicPath()
        {
            DirectoryInfo d = new DirectoryInfo(Environment.CurrentDirectory);
            // Returns the parent of the current directory with a trailing backslash, e.g.
            // C:\App\Bin becomes C:\App\, so that "Data\\..." can be appended directly.
            return d.Parent.FullName + '\\';
        }

        static void Main(string[] args)
        {
            
            string tempDir = Environment.GetEnvironmentVariable("temp");
            Console.WriteLine("...restart Application");
            Thread.Sleep(200);

            if (System.IO.File.Exists(tempDir + "\\UpdateDRALAVIA.exe"))
            {
                try
                {
                    // The true flag overwrites an existing target; any exception from the copy is
                    // logged under the same "File already in use" message.
                    File.Copy(tempDir + "\\UpdateDRALAVIA.exe", basicPath() + "Data\\UpdateDRALAVIA.exe", true);

                }
                catch
                {
                    Logfile log = new Logfile();
                    log.writeLogFile("Upload", "SwitchUpdateExe",
                   new Exception("File already in use: " + basicPath() + "Data\\UpdateDRALAVIA.exe"));
                }
            }
            if (System.IO.File.Exists(tempDir + "\\UpdateDRALAVIA.exe.config"))
            {
                try
                {
                    File.Copy(tempDir + "\\UpdateDRALAVIA.exe.config", basicPath() + "Data\\UpdateDRALAVIA.exe.config", true);

                }
                catch
                {
                    Logfile log = new Logfile();
                    log.writeLogFile("Upload", "SwitchUpdateExe",
                   new Exception("File already in use: " + basicPath() + "Data\\UpdateDRALAVIA.exe.config"));
                }
            }

            // Main returns right after Start and does not wait for the started updater to exit.
            Process process = new Process();
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = basicPath() + "Data\\UpdateDRALAVIA.exe";
            psi.Arguments = "preDownloadDone";
            process.StartInfo = psi;
            process.Start();

        }
    }
}
