// Stands in for Windows' netstat.exe ("netstat -ano", "netstat -anop TCP"): lists this machine's
// TCP and UDP endpoints from /proc/net in netstat's columns (Proto, Local Address, Foreign
// Address, State, PID), each line ending in CR LF, for programs that parse its output.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

static class Netstat
{
    [DllImport("libc", SetLastError = true)]
    private static extern int readlink(string path, byte[] buf, int size);

    private static readonly Dictionary<string, string> States = new Dictionary<string, string>
    {
        { "01", "ESTABLISHED" }, { "02", "SYN_SENT" }, { "03", "SYN_RECEIVED" }, { "04", "FIN_WAIT_1" },
        { "05", "FIN_WAIT_2" }, { "06", "TIME_WAIT" }, { "07", "CLOSED" }, { "08", "CLOSE_WAIT" },
        { "09", "LAST_ACK" }, { "0A", "LISTENING" }, { "0B", "CLOSING" }
    };

    static int Main(string[] args)
    {
        // "-anop TCP" (or "-ano -p TCP") limits the list to one protocol.
        string only = null;
        for (int i = 0; i < args.Length - 1; i++)
            if (args[i].StartsWith("-") && args[i].EndsWith("p"))
                only = args[i + 1].ToUpperInvariant();

        var owners = SocketOwners();
        var output = new StringBuilder("\r\nActive Connections\r\n\r\n  Proto  Local Address          Foreign Address        State           PID\r\n");
        foreach (var proto in new[] { "tcp", "tcp6", "udp", "udp6" })
        {
            var name = proto.StartsWith("tcp") ? "TCP" : "UDP";
            var file = "/proc/net/" + proto;
            if ((only != null && only != name) || !File.Exists(file))
                continue;
            foreach (var line in File.ReadAllLines(file).Skip(1))
            {
                var f = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (f.Length < 10)
                    continue;
                int pid;
                owners.TryGetValue(f[9], out pid);
                var state = name == "TCP" ? (States.TryGetValue(f[3], out var s) ? s : f[3]) : "";
                var remote = name == "TCP" ? Endpoint(f[2]) : "*:*";
                output.AppendFormat("  {0,-6} {1,-22} {2,-22} {3,-15} {4}\r\n", name, Endpoint(f[1]), remote, state, pid);
            }
        }
        Console.Write(output.ToString());
        return 0;
    }

    /// <summary>"0100007F:1F90" gives "127.0.0.1:8080"; IPv6 addresses are bracketed.</summary>
    private static string Endpoint(string hex)
    {
        var parts = hex.Split(':');
        var raw = parts[0];
        var bytes = new byte[raw.Length / 2];
        // /proc/net holds the address as 32-bit words in host (little-endian) order.
        for (int word = 0; word < bytes.Length / 4; word++)
            for (int b = 0; b < 4; b++)
                bytes[word * 4 + b] = Convert.ToByte(raw.Substring(word * 8 + (3 - b) * 2, 2), 16);
        var address = new IPAddress(bytes);
        var port = Convert.ToInt32(parts[1], 16);
        return bytes.Length == 4 ? $"{address}:{port}" : $"[{address}]:{port}";
    }

    /// <summary>Socket inode to process id, from the /proc/[pid]/fd links of the processes this user may read.</summary>
    private static Dictionary<string, int> SocketOwners()
    {
        var result = new Dictionary<string, int>();
        var buf = new byte[256];
        foreach (var dir in Directory.GetDirectories("/proc"))
        {
            int pid;
            if (!int.TryParse(Path.GetFileName(dir), out pid))
                continue;
            string[] fds;
            try { fds = Directory.GetFiles(dir + "/fd"); }
            catch { continue; }
            foreach (var fd in fds)
            {
                var n = readlink(fd, buf, buf.Length);
                if (n <= 0)
                    continue;
                var target = Encoding.ASCII.GetString(buf, 0, n);
                if (target.StartsWith("socket:["))
                    result[target.Substring(8, target.Length - 9)] = pid;
            }
        }
        return result;
    }
}
