using System;
using MgtLog;

// Writes two messages to example.log in the current folder, then prints the log and its line count.
class Program
{
    static void Main()
    {
        LogDetail log = new LogDetail("example.log");
        log.WriteLog("Update started.");
        log.WriteLog("Update finished.");
        Console.Write(log.ReadLog());
        Console.WriteLine("Lines: " + log.TotalLines());
    }
}
