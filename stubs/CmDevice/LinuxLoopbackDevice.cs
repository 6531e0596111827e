// Stand-in for a Linux or WinCE thin client with the CM agent (a device), started by Program.cs or by the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace CmDevice
{
    /// <summary>
    /// Stands in for a Linux thin client (the Linux agent the manager reaches through MgrDiscovery's UDP
    /// browsing and 021's NxcRemoting) at a loopback address, or a WinCE one with a WTC… model: it answers the
    /// manager's discovery request on its NxcUDPPort with the device's 88-byte product packet, and serves the
    /// device's files from its folder over FTP (user admin/admin) on port 21 of its address, the port FtpClient
    /// always uses (so it runs as root), in passive or active mode, with PWD/CWD in its folder's tree. The agent's
    /// commands come as RETR or SITE of a command word (reboot, lockupdate, update, message, ...): each is added
    /// to the folder's commands.log and acknowledged with 226. A WinCE device's registry is windows/registry.reg,
    /// which it exports as midreg.reg. On port 80 it answers the Linux agent's cgi calls that the manager makes:
    /// info (its product), mem (its meminfo) and upgrade (fetches the firmware for its model from the manager).
    /// Its product and info carry its name as its configuration holds it now (HOSTNAME in sessions.conf, or
    /// "Name" under HKEY_LOCAL_MACHINE\Ident in a WinCE device's registry), and its version in the byte order
    /// the manager reads for its kind. A factory reset (defpar) puts back the configuration it started with:
    /// only its name from the arguments and, on Linux, an empty files archive; none of the files the manager sent.
    /// </summary>
    internal sealed class LinuxLoopbackDevice : IDisposable
    {
        private static readonly Regex Command = new Regex("^(reboot|poweroff|lockupdate|update|message|defpar|startrfb|startvnc|stoprfb|freeze|closeall|upgsvr_.*)$");
        public readonly string Id;
        public readonly string Name;
        public readonly string Model;
        public readonly string Address;
        public readonly string Dir;
        public readonly string Version;
        private readonly byte[] product;
        private readonly UdpClient discovery;
        private readonly TcpListener ftp, http;
        private volatile bool run = true;

        /// <param name="serial">16 hex digits: the device's id; digits 3..14 are its MAC.</param>
        /// <param name="nxcUdpPort">The manager's NxcUDPPort.</param>
        /// <param name="dir">The device's folder; a temp folder of its serial when not given.</param>
        /// <param name="version">Its firmware version, major.minor.build.</param>
        public LinuxLoopbackDevice(string address, string serial, string name, string model, int nxcUdpPort, string dir = null, string version = "1.2.3")
        {
            Id = serial;
            Name = name;
            Model = model;
            Address = address;
            Version = version;
            Dir = dir ?? Path.Combine(Path.GetTempPath(), "cm-device-" + serial);
            Directory.CreateDirectory(Dir);
            if (!File.Exists(Path.Combine(Dir, "meminfo")))
                File.WriteAllText(Path.Combine(Dir, "meminfo"), "MemTotal:        1024000 kB\nMemFree:          512000 kB\n");
            if (!File.Exists(Path.Combine(Dir, ConfigFile)))
                Reset();
            product = new byte[88];
            Encoding.ASCII.GetBytes(model).CopyTo(product, 0);
            Enumerable.Range(0, 8).Select(i => Convert.ToByte(serial.Substring(i * 2, 2), 16)).ToArray().CopyTo(product, 40);
            IPAddress.Parse(address).GetAddressBytes().CopyTo(product, 52);
            // The version's bytes: major first from the top (Linux), or from the bottom (WinCE, its CE5 order).
            var v = System.Version.Parse(version);
            int build = Math.Max(v.Build, 0);
            BitConverter.GetBytes(WinCE ? v.Major | v.Minor << 8 | build << 16 : v.Major << 24 | v.Minor << 16 | build << 8).CopyTo(product, 60);
            BitConverter.GetBytes(0x0400u).CopyTo(product, 64);     // 4 (x1024) of flash

            discovery = new UdpClient(AddressFamily.InterNetwork);
            discovery.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            discovery.Client.Bind(new IPEndPoint(IPAddress.Parse(address), nxcUdpPort));
            discovery.Client.ReceiveTimeout = 300;
            ftp = new TcpListener(IPAddress.Parse(address), 21);
            ftp.Start();
            http = new TcpListener(IPAddress.Parse(address), 80);
            http.Start();
            new Thread(Discovery) { IsBackground = true }.Start();
            new Thread(() => Accept(ftp, Session)) { IsBackground = true }.Start();
            new Thread(() => Accept(http, Cgi)) { IsBackground = true }.Start();
        }

        /// <summary>The commands the device was given, in order (its commands.log).</summary>
        public string[] Commands { get { lock (product) return File.Exists(LogFile) ? File.ReadAllLines(LogFile) : new string[0]; } }

        private string LogFile => Path.Combine(Dir, "commands.log");

        private void Log(string command) { lock (product) File.AppendAllText(LogFile, command + "\n"); }

        /// <summary>A command word of the agent's (a download or SITE): logged, and a factory reset (defpar) carried out.</summary>
        private void RunCommand(string word)
        {
            Log(word);
            if (word == "defpar")
                lock (product) Reset();
        }

        private bool WinCE => Model.StartsWith("WTC", StringComparison.OrdinalIgnoreCase);

        /// <summary>The file of its configuration that holds its name: sessions.conf, or a WinCE device's registry.</summary>
        private string ConfigFile => WinCE ? Path.Combine("windows", "registry.reg") : "sessions.conf";

        /// <summary>The configuration it started with: the files the manager sends gone, its name from the arguments.</summary>
        private void Reset()
        {
            foreach (string file in new[] { "sessions.conf", "appsrv.ini", "wfclient.ini", "files.tar.gz", "mozillaCfg.tar.gz" })
                File.Delete(Path.Combine(Dir, file));
            // A Linux device holds its files folder (empty at first) as files.tar.gz.
            if (!WinCE)
                using (var tar = new TarOutputStream(new GZipOutputStream(File.Create(Path.Combine(Dir, "files.tar.gz"))), Encoding.UTF8))
                    tar.PutNextEntry(TarEntry.CreateTarEntry("tmp/config/files/"));
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Dir, ConfigFile)));
            Write(ConfigFile, WinCE ? "[HKEY_LOCAL_MACHINE\\Ident]\r\n\"Name\"=\"" + Name + "\"\r\n" : "[HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\Network]\nHOSTNAME=1" + Name + "\n");
        }

        /// <summary>Its name as its configuration holds it now (a rename job changes it there).</summary>
        private string CurrentName
        {
            get
            {
                string file = Path.Combine(Dir, ConfigFile);
                Match name = Regex.Match(File.Exists(file) ? File.ReadAllText(file) : "", WinCE ? @"^\[HKEY_LOCAL_MACHINE\\Ident\][^\[]*?^""Name""=""([^""]*)""" : @"^\[HKEY_LOCAL_MACHINE\\Software\\CompuMaster\\Network\][^\[]*?^HOSTNAME=\d?([^\r\n]*)",
                    RegexOptions.Multiline | RegexOptions.IgnoreCase);
                return name.Success ? name.Groups[1].Value : Name;
            }
        }

        public string Read(string file) => File.ReadAllText(Path.Combine(Dir, file));

        public void Write(string file, string text) => File.WriteAllText(Path.Combine(Dir, file), text);

        private void Discovery()
        {
            while (run)
            {
                IPEndPoint from = null;
                byte[] data;
                try { data = discovery.Receive(ref from); }
                catch (SocketException) { continue; }
                catch (ObjectDisposedException) { return; }
                // A request carries "Remote Admin" where a reply carries the model.
                if (data.Length >= 88 && Encoding.ASCII.GetString(data, 0, 12) == "Remote Admin")
                {
                    var reply = (byte[])product.Clone();
                    Encoding.ASCII.GetBytes(CurrentName).CopyTo(reply, 20);
                    discovery.Send(reply, reply.Length, from);
                }
            }
        }

        private void Accept(TcpListener listener, Action<TcpClient> serve)
        {
            while (run)
            {
                TcpClient c;
                try { c = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() => { using (c) try { serve(c); } catch (IOException) { } catch (SocketException) { } }) { IsBackground = true }.Start();
            }
        }

        /// <summary>The file or folder of an FTP path (absolute, or relative to cwd) in the device's folder; names match in any case.</summary>
        private string Local(string cwd, string path, out string virtualPath)
        {
            var parts = new List<string>();
            foreach (string part in ((path.StartsWith("/") || path.StartsWith("\\") ? "" : cwd) + "/" + path).Split('/', '\\'))
                if (part == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
                else if (part != "" && part != ".") parts.Add(part);
            string local = Dir;
            foreach (string part in parts)
                local = (Directory.Exists(local) ? Directory.GetFileSystemEntries(local).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase)) : null) ?? Path.Combine(local, part);
            virtualPath = "/" + string.Join("/", parts);
            return local;
        }

        private void Session(TcpClient control)
        {
            var reader = new StreamReader(control.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(control.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            TcpListener pasv = null;
            IPEndPoint active = null;
            string user = null, line, cwd = "/";
            bool loggedIn = false;
            writer.WriteLine("220 {0} thin client ready", Model);
            try
            {
                while (run && (line = reader.ReadLine()) != null)
                {
                    string verb = line.Split(' ')[0].ToUpperInvariant(), arg = line.Length > verb.Length ? line.Substring(verb.Length + 1) : "";
                    if (verb == "USER") { user = arg; writer.WriteLine("331 Password required"); }
                    else if (verb == "PASS") writer.WriteLine((loggedIn = user == "admin" && arg == "admin") ? "230 Logged in" : "530 Login incorrect");
                    else if (verb == "QUIT") { writer.WriteLine("221 Bye"); return; }
                    else if (!loggedIn) writer.WriteLine("530 Not logged in");
                    else if (verb == "TYPE") writer.WriteLine("200 Type set");
                    else if (verb == "PWD") writer.WriteLine("257 \"{0}\" is the current directory", cwd);
                    else if (verb == "CWD")
                    {
                        if (Directory.Exists(Local(cwd, arg, out string to))) { cwd = to; writer.WriteLine("250 CWD command successful"); }
                        else writer.WriteLine("550 No such directory");
                    }
                    else if (verb == "SITE")
                    {
                        RunCommand(arg);
                        writer.WriteLine("226 OK, " + arg);
                    }
                    else if (verb == "PASV")
                    {
                        pasv?.Stop();
                        active = null;
                        pasv = new TcpListener(IPAddress.Parse(Address), 0);
                        pasv.Start();
                        int p = ((IPEndPoint)pasv.LocalEndpoint).Port;
                        writer.WriteLine("227 Entering Passive Mode ({0},{1},{2})", Address.Replace('.', ','), p / 256, p % 256);
                    }
                    else if (verb == "PORT")
                    {
                        int[] n = arg.Split(',').Select(int.Parse).ToArray();
                        active = new IPEndPoint(IPAddress.Parse(string.Join(".", n.Take(4))), n[4] * 256 + n[5]);
                        writer.WriteLine("200 PORT command successful");
                    }
                    else if ((verb == "RETR" || verb == "STOR") && (pasv != null || active != null))
                    {
                        // A WinCE device exports its registry (windows/registry.reg) as midreg.reg.
                        string file = Local(cwd, WinCE && arg.Equals("midreg.reg", StringComparison.OrdinalIgnoreCase) ? "/windows/registry.reg" : arg, out _);
                        bool command = verb == "RETR" && !File.Exists(file) && Command.IsMatch(arg);
                        if (verb == "RETR" ? !File.Exists(file) && !command : !Directory.Exists(Path.GetDirectoryName(file))) { writer.WriteLine("550 No such file"); continue; }
                        writer.WriteLine("150 Opening data connection");
                        TcpClient data;
                        if (active != null) { data = new TcpClient(new IPEndPoint(IPAddress.Parse(Address), 0)); data.Connect(active); }
                        else
                        {
                            var accept = pasv.AcceptTcpClientAsync();
                            if (!accept.Wait(10000)) { writer.WriteLine("425 No data connection"); continue; }
                            data = accept.Result;
                        }
                        using (data)
                        using (NetworkStream stream = data.GetStream())
                        {
                            if (verb == "STOR")
                                using (var f = File.Create(file)) stream.CopyTo(f);
                            else if (!command)
                                using (var f = File.OpenRead(file)) f.CopyTo(stream);
                        }
                        pasv?.Stop();
                        pasv = null;
                        active = null;
                        if (command)
                        {
                            RunCommand(arg);
                            writer.WriteLine(arg == "message" ? "226 No Message" : "226 OK, " + arg);
                        }
                        else writer.WriteLine("226 Transfer complete");
                    }
                    else writer.WriteLine("502 Command not implemented");
                }
            }
            finally { pasv?.Stop(); }
        }

        /// <summary>One request of the agent's web server: GET /cgi-bin/&lt;name&gt;.cgi?&lt;query&gt;.</summary>
        private void Cgi(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\n", AutoFlush = true };
            Match request = Regex.Match(reader.ReadLine() ?? "", @"^GET /cgi-bin/(\w+)\.cgi\??(\S*)");
            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
            string name = request.Groups[1].Value;
            if (name != "info" && name != "mem" && name != "upgrade") { writer.Write("HTTP/1.0 404 Not Found\r\n\r\n"); return; }
            var q = request.Groups[2].Value.Split('&').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
                .ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1]));
            writer.Write("HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\n\r\n");
            if (name == "info")
                writer.Write("thinclient-id:{0}\nthinclient-name:{1}\nthinclient-model:{2}\nthinclient-version:{5}\nnet-mac:{3}\nnet-ip:{4}\n", Id, CurrentName, Model, Id.Substring(2, 12), Address, Version);
            else if (name == "mem")
                writer.Write(Read("meminfo"));
            else
                Upgrade(q, writer, stream);
        }

        /// <summary>
        /// Fetches the firmware for its model (a file of the model's name, or that name with .tar.gz) from
        /// http://host:port/path/ into its firmware folder, reports the outcome as ObderenAgentManager._DfwUpgrade
        /// reads it (&lt;0&gt; success, &lt;1&gt; error) and restarts. A deferrable upgrade waits for the device's
        /// user, whom there is none: it goes ahead after autoaccept seconds, or else waits until the request ends.
        /// </summary>
        private void Upgrade(Dictionary<string, string> q, StreamWriter writer, NetworkStream stream)
        {
            Log("upgrade " + q["path"]);
            if (q.ContainsKey("candefer") && !q.ContainsKey("autoaccept"))
            {
                try { while (run && stream.Read(new byte[1], 0, 1) > 0) { } } catch (IOException) { }
                return;
            }
            if (q.ContainsKey("autoaccept")) Thread.Sleep(int.Parse(q["autoaccept"]) * 1000);
            string folder = Path.Combine(Dir, "firmware", q["path"]);
            Directory.CreateDirectory(folder);
            using (var web = new WebClient())
                foreach (string file in new[] { Model, Model + ".tar.gz" })
                    try
                    {
                        web.DownloadFile(string.Format("http://{0}:{1}/{2}/{3}", q["host"], q["port"], q["path"], file), Path.Combine(folder, file));
                        writer.WriteLine("<0>Firmware upgrade to {0} completed", q["path"]);
                        Log("reboot");
                        return;
                    }
                    catch (WebException e) when (file == Model) { File.Delete(Path.Combine(folder, file)); }
                    catch (WebException e) { writer.WriteLine("<1>ERROR: firmware for {0} not found ({1})", Model, e.Message); }
        }

        public void Dispose()
        {
            run = false;
            discovery.Close();
            ftp.Stop();
            http.Stop();
            try { Directory.Delete(Dir, true); } catch { }
        }
    }
}
