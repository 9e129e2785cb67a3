/*
 * Appends timestamped messages to a text file and reads it back. The constructor makes sure the
 * file exists, so later calls can open that path. WriteLog opens the file for each message and
 * passes the writer to Log, which formats the line.
 */
using System;
using System.IO;

namespace MgtLog
{
    public class LogDetail
    {
        string location;
        string time = DateTime.Now.ToLongTimeString();

        public LogDetail(string filelocation)
        {
            location = filelocation;
            if (!File.Exists(location))
            {
                // Disposing the stream that File.Create returns releases the file, so later opens
                // are not blocked.
                File.Create(location).Dispose();
            }
        }
        public void WriteLog(string logMessage)
        {
            // Any IOException while opening or writing is caught and ignored, so that message is
            // dropped.
            try
            {
                using (StreamWriter w = File.AppendText(location))
                {

                    Log(logMessage, w);

                }
            }
            catch (IOException)
            {
            }
        }
        public void Log(string logMessage, TextWriter tw)
        {
            // The date's round trip depends on the current culture.
            DateTime Date = Convert.ToDateTime(DateTime.Now.ToShortDateString());
            string DateFormat = Date.ToString("[dd_MM_yyyy]");
            DateTime Time = DateTime.Now;
            // The format {0:T} uses the current culture's long time pattern.
            string TimeFormat = "[" + String.Format("{0:T}", Time) + "]";
            tw.WriteLine("{0} {1} {2}", DateFormat, TimeFormat, logMessage);

        }


        //Read the log file
        public string ReadLog()
        {
            using (StreamReader file = File.OpenText(location))
            {
                string logmessage = file.ReadToEnd();
                return logmessage;
            }

        }

        public int TotalLines()
        {
            StreamReader sr = new StreamReader(location);

            int lines = 0;

            try
            {
                // An empty file gives 0, and a last line with no newline still counts.
                while (sr.ReadLine() != null)
                {
                    lines++;
                }

            }
            finally
            {
                if (sr != null)
                    sr.Dispose();
            }
            return lines;
        }
    }

    

}
