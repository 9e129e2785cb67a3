/*
 * Appends timestamped lines to a text file whose path is fixed at construction, and reads the file
 * back whole or counts its lines. The constructor creates the file if it is absent, so the later
 * calls expect it to exist.
 */
using System;
using System.IO;

namespace BlendSync
{
    class LogDetail1
    {
        private string location;

        // Konstruktor
        public LogDetail1(string l)
        {
            location = l;
            // Closing the created stream right away releases the handle, so that AppendText and
            // the readers can open the file afterwards.
            if (!File.Exists(location))
                File.Create(location).Close();
            return;
        }

        // Menuliskan log
        public void writeLog(string logMessage)
        {
            // An IOException while appending drops the message silently, and other exceptions
            // reach the caller.
            try
            {
                using (StreamWriter w = File.AppendText(location))
                    Log(logMessage, w);
            }
            catch (System.IO.IOException)
            {
            }

        }
        public void Log(string logMessage, TextWriter tw)
        {
            DateTime tanggal;
            // Round-trips through the short date string so that only the date part is kept.
            tanggal = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            string tgl = tanggal.ToString("[dd_MM_yyyy]");

            DateTime pukul;
            pukul = DateTime.Now;
            string pkl = "[" + string.Format("{0:T}",pukul) + "]";

            tw.WriteLine("{0} {1} {2}", tgl, pkl, logMessage);
        }

        // Membaca log
        public string ReadLog()
        {
            using (StreamReader r = File.OpenText(location))
            {
                string data_log = r.ReadToEnd();
                return data_log;
            }
        }

        // Menghitung Total Baris dalam log
        public int TotalLines()
        {
            using (var r = new StreamReader(location))
            {
                int total_baris = 0;
                // Counts every line, including a last line with no newline, and an empty file
                // gives 0.
                while (r.ReadLine() != null)
                {
                    total_baris++;
                }
                return total_baris;
            }
        }
    }
}
