/*
 * Runs netstat and turns its text output into port-usage records, port sets and lookups. Each
 * public PortHelper query starts netstat.exe with "-ano", reads all of its output, splits it into
 * lines and hands each line to a PortUseInfo parser. The parser resolves each row's process id to
 * a name through PortHelper.LookupProcess, so parsing one line also queries the process table.
 * Every netstat query catches any exception, writes the message to the console and returns what it
 * had at that point: an empty collection or null. AllSequences is a separate combination generator
 * that does not use netstat.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace Brimelio.Manager.Lib
{
    /// <summary>
    /// Represents Port Information for a process using TCP/UDP protocol
    /// </summary>
    public class PortUseInfo
    {

        /// <summary>
        /// Display Name
        /// </summary>
        public string Name
        {
            get
            {
                // Produces text such as "svchost (TCPv4 port 135)", where Protocol already carries
                // the v4/v6 suffix set by the parsers.
                return $"{ProcessName} ({Protocol} port {Port})";
            }
        }

        /// <summary>
        /// Port Number used
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Process ID
        /// </summary>
        public int ProcessId { get; set; }

        /// <summary>
        /// Process Name
        /// </summary>
        public string ProcessName { get; set; }

        /// <summary>
        /// Port Protocol: TCP/UDP
        /// </summary>
        public string Protocol { get; set; }
    
        /// <summary>
        /// Parses netstat ouput into info
        /// </summary>
        /// <param name="text"></param>
        /// <returns>PortUseInfo</returns>
        public static PortUseInfo ParseInUse(string text)
        {
            var items = Regex.Split(text, @"\s+");
            if (items.Length > 4 && (items[1].Equals("UDP") || items[1].Equals("TCP")))
            {
                var address = Regex.Replace(items[2], @"\[.*\]", "1.1.1.1");
                // The process id is read from index 4 for UDP and index 5 for TCP, which matches
                // UDP rows having no state column. A non-numeric port or pid here throws rather
                // than returning null.
                return new PortUseInfo()
                {
                    Protocol = address.Contains("1.1.1.1") ? $"{items[1]}v6" : $"{items[1]}v4",
                    Port = Convert.ToInt32(address.Split(':')[1]),
                    ProcessId = items[1] == "UDP" ? int.Parse(items[4]) : int.Parse(items[5]),
                    ProcessName = PortHelper.LookupProcess((items[1] == "UDP") ? int.Parse(items[4]) : int.Parse(items[5]))
                };
            }
            // Header rows, blank text and any row whose second item is not exactly "TCP" or "UDP"
            // give null, so callers must expect nulls.
            return null;
        }

        /// <summary>
        /// Parses netstat ouput into info
        /// </summary>
        /// <param name="text"></param>
        /// <returns>PortUseInfo</returns>
        public static PortUseInfo ParseTcpInUse(string text)
        {
            // This is the TCP-only form of ParseInUse. The protocol is always TCP, so the pid is
            // always taken from index 5 and the result is labelled TCPv4 or TCPv6.
            var items = Regex.Split(text, @"\s+");
            if (items.Length > 4 && items[1].Equals("TCP"))
            {
                var address = Regex.Replace(items[2], @"\[.*\]", "1.1.1.1");
                return new PortUseInfo()
                {
                    Protocol = address.Contains("1.1.1.1") ? $"{items[1]}v6" : $"{items[1]}v4",
                    Port = int.Parse(address.Split(':')[1]),
                    ProcessId = int.Parse(items[5]),
                    ProcessName = PortHelper.LookupProcess(int.Parse(items[5]))
                };
            }

            return null;
        }

        /// <summary>
        /// Parses TCP info from multiple lines
        /// </summary>
        /// <param name="lines"></param>
        /// <returns></returns>
        public static List<int> ParseTcpInUse(params string[] lines)
        {
            // A set is used because one port can appear on several rows, such as a listening row
            // plus established connections, and each port should be counted once.
            var items = new HashSet<int>();
            // A null or empty input gives an empty list instead of throwing.
            if (lines == null || lines.Length == 0)
                return new List<int>();

            foreach (var line in lines)
            {
                var lineItems = Regex.Split(line, @"\s+");
                int port;
                // TryParse means a TCP row with a non-numeric port is skipped here, whereas the
                // single-line ParseTcpInUse would throw on the same row.
                if (lineItems.Length > 4 && lineItems[1].Equals("TCP") &&
                    int.TryParse(Regex.Replace(lineItems[2], @"\[.*\]", "1.1.1.1").Split(':')[1], out port))
                {
                    items.Add(port);
                }
            }

            // The list follows the set's enumeration order and is not sorted.
            var portsInUse = items.ToList();

            return portsInUse;
        }
    }

    /// <summary>
    /// Port Helper
    /// </summary>
    public class PortHelper
    {

        /// <summary>
        /// Port Use Program
        /// </summary>
        private const string NETSTAT_EXE = "netstat.exe";
        /// <summary>
        /// netstat command arguments
        /// </summary>
        private const string NETSTAT_ARGS = "-ano";


        /// <summary>
        /// Gets the list of ports in use
        /// </summary>
        /// <returns>Port Use</returns>
        public static List<PortUseInfo> GetPortsInUse()
        {
            List<PortUseInfo> result = new List<PortUseInfo>();
            try
            {
                // Output redirection requires UseShellExecute to be false. The same start settings
                // are repeated in each netstat query below.
                ProcessStartInfo procStartInfo = new ProcessStartInfo(NETSTAT_EXE, NETSTAT_ARGS);
                procStartInfo.UseShellExecute = false;
                procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procStartInfo.RedirectStandardInput = true;
                procStartInfo.RedirectStandardOutput = true;
                procStartInfo.RedirectStandardError = true;
                using (Process proc = Process.Start(procStartInfo))
                {
                    string output;
                    StreamReader outputReader = proc.StandardOutput;
                    StreamReader errorReader = proc.StandardError;
                    // Standard output is read to its end before standard error, and the two are
                    // joined. Any error text therefore goes through the row parser, which returns
                    // null for it.
                    output = outputReader.ReadToEnd() + errorReader.ReadToEnd();
                    // ExitCode throws until the process has exited.
                    proc.WaitForExit();
                    int exitCode = proc.ExitCode;
                    // Nulls from ParseInUse for header and non-matching lines are kept in the
                    // list, so consumers of GetPortsInUse must check each entry. The result is
                    // only replaced once the whole list is built, so a failure on any line leaves
                    // the empty list.
                    result = Regex.Split(output, @"\r\n")?.Where(t => !string.IsNullOrWhiteSpace(t)).Select(t => PortUseInfo.ParseInUse(t)).ToList();
                }
            }
            catch (Exception ex)
            {
                // Start failures and parse exceptions both end up here, and the caller cannot tell
                // them apart from "no ports in use".
                Console.WriteLine(ex.Message);
            }
            return result;
        }


        /// <summary>
        /// Returns every port from minPortRange through 65535 that has no TCP row in netstat. For
        /// example, minPortRange 60000 with only 60001 in use gives 60000 and then 60002 through
        /// 65535.
        /// </summary>
        public static List<int> GetAvailableTcpPorts(int minPortRange = 0)
        {
            List<int> result = new List<int>();
            try
            {
                // The arguments become "-anop TCP", which limits netstat to TCP rows before they
                // are parsed.
                ProcessStartInfo procStartInfo = new ProcessStartInfo(NETSTAT_EXE, $"{NETSTAT_ARGS}p TCP");
                procStartInfo.UseShellExecute = false;
                procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procStartInfo.RedirectStandardInput = true;
                procStartInfo.RedirectStandardOutput = true;
                procStartInfo.RedirectStandardError = true;
                using (Process proc = Process.Start(procStartInfo))
                {
                    string output;
                    StreamReader outputReader = proc.StandardOutput;
                    StreamReader errorReader = proc.StandardError;
                    output = outputReader.ReadToEnd() + errorReader.ReadToEnd();
                    // ExitCode throws until the process has exited.
                    proc.WaitForExit();
                    int exitCode = proc.ExitCode;
                    var portsInUse = PortUseInfo.ParseTcpInUse(output.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries));
                    // The upper bound 65535 is included. Each check is a linear List.Contains over
                    // the ports in use, repeated for up to 65536 candidates.
                    for (int i = minPortRange; i <= 65535; i++)
                    {
                        if (!portsInUse.Contains(i))
                            result.Add(i);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            return result;
        }

        /// <summary>
        /// Yields every strictly ascending list of size values taken from start..end. The first
        /// value i runs from start to end-size+1, which leaves room for size-1 larger values. For
        /// example, (1,4,2) gives [1,2],[1,3],[1,4],[2,3],[2,4],[3,4]. A size of 0 yields one empty
        /// list. When size exceeds end-start+2, the count is negative and Enumerable.Range throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static IEnumerable<List<int>> AllSequences(int start, int end, int size)
        {
            if (size == 0)
                return new[] { new List<int>() };
            else
                return from i in Enumerable.Range(start, end - size - start + 2)
                       from seq in AllSequences(i + 1, end, size - 1)
                       select (new[] { i }).Concat(seq).ToList();
        }


        /// <summary>
        /// Gets the list of ports in use
        /// </summary>
        /// <returns>Port Use</returns>
        public static Dictionary<int, PortUseInfo> GetPortsInUseDictionary()
        {
            var result = new Dictionary<int, PortUseInfo>();
            try
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo(NETSTAT_EXE, NETSTAT_ARGS);
                procStartInfo.UseShellExecute = false;
                procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procStartInfo.RedirectStandardInput = true;
                procStartInfo.RedirectStandardOutput = true;
                procStartInfo.RedirectStandardError = true;
                using (Process proc = Process.Start(procStartInfo))
                {
                    string output;
                    StreamReader outputReader = proc.StandardOutput;
                    StreamReader errorReader = proc.StandardError;
                    output = outputReader.ReadToEnd() + errorReader.ReadToEnd();
                    // ExitCode throws until the process has exited.
                    proc.WaitForExit();
                    int exitCode = proc.ExitCode;
                    // Grouping by port keeps only the first row netstat lists for each port. A TCP
                    // and a UDP use of the same port therefore collapse into one entry, and no
                    // duplicate key reaches ToDictionary.
                    result = Regex.Split(output, @"\r\n")
                        .Where(t => !string.IsNullOrWhiteSpace(t))
                        .Select(t => PortUseInfo.ParseInUse(t))
                        .Where(x => x != null)
                        .GroupBy(x => x.Port)
                        .ToDictionary(g => g.Key, g => g.First());
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            return result;
        }


        /// <summary>
        /// Find port being used
        /// </summary>
        /// <param name="port">32-bit integer between 0 and 65535</param>
        /// <param name="protocol">Protocol used: tcp, udp</param>
        /// <returns>Port used information</returns>
        public static PortUseInfo FindPortUsed(int port, string protocol)
        {
            try
            {
                ProcessStartInfo procStartInfo = new ProcessStartInfo(NETSTAT_EXE, NETSTAT_ARGS);
                procStartInfo.UseShellExecute = false;
                procStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                procStartInfo.RedirectStandardInput = true;
                procStartInfo.RedirectStandardOutput = true;
                procStartInfo.RedirectStandardError = true;
                using (Process proc = Process.Start(procStartInfo))
                {
                    string output;
                    StreamReader outputReader = proc.StandardOutput;
                    StreamReader errorReader = proc.StandardError;
                    output = outputReader.ReadToEnd() + errorReader.ReadToEnd();
                    // ExitCode throws until the process has exited.
                    proc.WaitForExit();
                    int exitCode = proc.ExitCode;
                    // Rows are checked in netstat order, and the first match wins.
                    foreach (var item in Regex.Split(output, @"\r\n").Where(t => !string.IsNullOrWhiteSpace(t)))
                    {
                        var info = PortUseInfo.ParseInUse(item);
                        // A blank or null protocol matches any row. "tcp" matches both TCPv4 and
                        // TCPv6 through StartsWith and ignores case, while "udpv6" matches only
                        // IPv6 UDP rows.
                        if (info != null && port == info.Port &&
                            (string.IsNullOrWhiteSpace(protocol) ||
                            info.Protocol.Equals(protocol, StringComparison.OrdinalIgnoreCase) ||
                            info.Protocol.StartsWith(protocol, StringComparison.OrdinalIgnoreCase)))
                        {
                            // Returning inside the using block still disposes the process.
                            return info;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
            // Null means either that no row matched or that netstat or parsing failed.
            return null;
        }


        /// <summary>
        /// Lookup process info
        /// </summary>
        /// <param name="pid"></param>
        /// <returns>Process Name</returns>
        public static string LookupProcess(int pid)
        {
            try
            {
                // GetProcessById throws when no process has that id, for example one that exited
                // after netstat ran. The catch turns this and any other failure into "-".
                return Process.GetProcessById(pid).ProcessName;
            }
            catch { return "-"; }
        }
    }
}
