/*
 * Runs ftp.exe against a host with the given script file passed through -s:, logs each line of its
 * standard output, and returns only after the process has exited.
 */
using System.Diagnostics;

namespace Brimelio.Manager.Toolkit
{
    public class WFTP
    {
        private const string EXE = "ftp.exe"; 


        public static void Exec(string host, string file)
        {
            string line;
            Process process = Process.Start(new ProcessStartInfo { FileName = EXE, Arguments = "-s:" + file + " " + host, UseShellExecute = false, RedirectStandardInput = false, RedirectStandardOutput = true });
            while (!process.StandardOutput.EndOfStream)
            {
                line = process.StandardOutput.ReadLine();
                Logging.Log.LogMessage("> {0}", line);
            }
            process.WaitForExit();
        }
	}
}
