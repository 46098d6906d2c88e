/*
 * Migrates a license from the old key scheme to the new one when the locally stored key equals the
 * key derived by the old scheme. The code downloads two remote files over FTP in full and uploads
 * each again with its old content, a newline and one new record. The first record holds the old
 * key, the new key and the holder name, and the second holds the name with the new key. Only then
 * does it store the new key in the local license file. A WebException while the streams are opened
 * ends the method with nothing changed.
 */
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace UpdateDRALAVIA
{
    public static class HotFix
    {
        public static void doWork()
        {
            changeKey();
        }

        private static void changeKey()
        {
            Stream wrtUpdater = null;
            Stream wrtLizenz = null;
            Stream rdrUpdater = null;
            Stream rdrLizenz = null;
            StreamWriter strWriter = null;
            StreamReader strReader = null;
            string data = "";
            string savedDataUpdater = "";
            string savedDataLiz = "";
            string seperationString = "<|>";
            Key oldNewKey = new Key();

            // frage lizenz key und berechne the keys
            string kunde = Lizenz.getLizenzKey();
            string keyEinValue = oldNewKey.getKeyOld();
            string keyZweiValue = oldNewKey.getKeyNew();
            // stimmt der kunde key mit dem alten key überein
            if (kunde == keyEinValue)
            {

                using (WebClient wClient = new WebClient())
                {
                    wClient.Credentials = new NetworkCredential("<FTP_USER>", "<FTP_PASSWORD>");
                    try
                    {
                        rdrUpdater = wClient.OpenRead("ftp://ftp.example/Identify-Airbag-System/Admin/DRALAVIATool/DRALAVIA_AdminTool_new.xxx");
                        rdrLizenz = wClient.OpenRead("ftp://ftp.example/Identify-Airbag-System/Admin/Lizenzen.txt");

                        // Both files are read completely before any upload stream is opened,
                        // because each upload replaces the remote content and has to carry the
                        // previous text along.
                        strReader = new StreamReader(rdrUpdater);
                        savedDataUpdater = strReader.ReadToEnd();

                        strReader = new StreamReader(rdrLizenz);
                        savedDataLiz = strReader.ReadToEnd();

                        rdrUpdater.Close();
                        rdrLizenz.Close();
                        strReader.Close();
                        
                        wrtUpdater = wClient.OpenWrite("ftp://ftp.example/Identify-Airbag-System/Admin/DRALAVIATool/DRALAVIA_AdminTool_new.xxx");
                        wrtLizenz = wClient.OpenWrite("ftp://ftp.example/Identify-Airbag-System/Admin/Lizenzen.txt");
                    }
                    catch (WebException )
                    {
                        // Returning here skips the local key change, so the license file keeps the
                        // old key when the remote files cannot be opened.
                        return;
                    }

                    // hänge key1 und 2 im downloader per ftp-upload dazu
                    data += oldNewKey.getKeyOld() + seperationString;
                    data += oldNewKey.getKeyNew() + seperationString;
                    data += Lizenz.getFeuerwehrName() + seperationString;

                    strWriter = new StreamWriter(wrtUpdater);
                    strWriter.Write(savedDataUpdater + '\n' + data);
                    strWriter.Close();
                    wrtUpdater.Close();


                    // The license-list record has the form "name = newkey", unlike the
                    // separator-based record written to the other file.
                    data = Lizenz.getFeuerwehrName() + " = " + oldNewKey.getKeyNew();

                    // hänge den neuen key in der licenscheck datei per ftp-upload dazu
                    strWriter = new StreamWriter(wrtLizenz);
                    strWriter.Write(savedDataLiz + '\n' + data);
                    strWriter.Close();
                    wrtLizenz.Close();
                    
                }
                // setze den neuen key lokal in der lizenz datei
                Lizenz.setLizenzKey(oldNewKey.getKeyNew());
            }
        }
    }
}
