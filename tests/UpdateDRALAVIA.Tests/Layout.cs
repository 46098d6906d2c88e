using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UpdateDRALAVIA.Tests
{
    // A fresh Identify-Airbag-System/Data folder as working directory, its own %temp%, and a folder
    // that a python3-pyftpdlib server on 127.0.0.1 serves at the address of the App.config setting.
    sealed class Layout : IDisposable
    {
        public readonly string Root, Data, Temp, Server;
        private Process ftp;

        public Layout()
        {
            Root = Path.Combine(Path.GetTempPath(), "upd-" + Guid.NewGuid().ToString("N"));
            Data = Path.Combine(Root, "Identify-Airbag-System", "Data");
            Temp = Path.Combine(Root, "temp");
            Server = Path.Combine(Root, "server");
            Directory.CreateDirectory(Data);
            Directory.CreateDirectory(Temp);
            Directory.CreateDirectory(Server);
            Environment.CurrentDirectory = Data;
            Environment.SetEnvironmentVariable("temp", Temp);
        }

        // the built programs, as the test project's build copies them
        public static string Program(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        public string CopyProgram(string name)
        {
            File.Copy(Program(name), Path.Combine(Data, name));
            return Path.Combine(Data, name);
        }

        // starts a program of the Data folder there; its error output is read and dropped
        public Process Start(string exe)
        {
            ProcessStartInfo psi = new ProcessStartInfo(exe);
            psi.WorkingDirectory = Data;
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            Process process = Process.Start(psi);
            process.BeginErrorReadLine();
            return process;
        }

        // writes a file below the root (local) or below the server folder; its write time is set when given
        public string WriteFile(string relativePath, string content, DateTime? time = null, bool onServer = false)
        {
            string path = Path.Combine(onServer ? Server : Root, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            if (time.HasValue)
                File.SetLastWriteTime(path, time.Value);
            return path;
        }

        // the server's licence list with one entry, and its file list made as the product makes it
        public void PublishServer(string licensedKey)
        {
            WriteFile("Identify-Airbag-System/Admin/Lizenzen.txt", "Feuerwehr Test = " + licensedKey, onServer: true);
            Directory.CreateDirectory(Path.Combine(Server, "Identify-Airbag-System", "Data"));
            iniFileManagement.fillNewIniFile(Path.Combine(Server, "Identify-Airbag-System", "Data", "update.ini"),
                Path.Combine(Server, "Identify-Airbag-System"));
        }

        public void StartFtp()
        {
            int port = new Uri(Configurations.FtpServer()).Port;
            ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3",
                "-m pyftpdlib -i 127.0.0.1 -p " + port + " -d \"" + Server + "\" -u \"<FTP_USER>\" -P \"<FTP_PASSWORD>\" -w");
            psi.UseShellExecute = false;
            psi.RedirectStandardError = true;
            ftp = Process.Start(psi);
            ftp.BeginErrorReadLine();
            Assert.True(WaitFor(() =>
            {
                try { using (new TcpClient("127.0.0.1", port)) return true; }
                catch (SocketException) { return false; }
            }), "FTP server did not start");
        }

        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        public string Log()
        {
            string logDir = Path.Combine(Root, "Identify-Airbag-System", "Log");
            string text = "";
            foreach (string file in Directory.GetFiles(logDir))
                text += File.ReadAllText(file);
            return text;
        }

        public void Dispose()
        {
            if (ftp != null)
            {
                ftp.Kill();
                ftp.WaitForExit();
            }
            Environment.CurrentDirectory = Path.GetTempPath();
            try { Directory.Delete(Root, true); }
            catch (IOException) { } // a restarted updater may still be writing there
        }
    }
}
