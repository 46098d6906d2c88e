/*
 * Starts the program only when the stored license key matches one of the two key schemes for the
 * current volume. When the first argument is exactly "preDownloadDone" it runs the Download form,
 * and otherwise the Upload form. If the license check fails, no form is shown and the process
 * exits.
 */
using System;
using System.Windows.Forms;

namespace UpdateDRALAVIA
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            bool preDownloadDone = false;
            if (checkLicence())
            {
                if (args.Length > 0)
                {
                    // Any other first argument, or none, leads to the Upload form, which receives
                    // the full argument array.
                    preDownloadDone = args[0] == "preDownloadDone";
                }

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                if (!preDownloadDone)
                {
                    Application.Run(new Upload(args));
                }
                else
                {
                    Application.Run(new Download(preDownloadDone));
                }
            }
            Application.Exit();
        }

        private static bool checkLicence()
        {
            Key lScheck = new Key();
            // wenn lizenzdaten != dem lizenkey dann aufruf der dralavia beenden!!               
            if (lScheck.isKeyRight(Lizenz.getLizenzKey()))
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
