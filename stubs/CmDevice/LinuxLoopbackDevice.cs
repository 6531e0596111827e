using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;

namespace MgrService.Tests
{
    /// <summary>
    /// Stands in for a Linux thin client (the Linux agent the manager reaches through MgrDiscovery's UDP
    /// browsing and 021's NxcRemoting) at a loopback address: it answers the manager's discovery request on
    /// its NxcUDPPort with the device's 88-byte product packet, and serves the device's configuration files
    /// from a folder over FTP (user admin/admin) on port 21 of its address, the port FtpClient always uses
    /// (the tests run as root). The agent's commands come as RETR of a command word (reboot, lockupdate,
    /// update, message, ...): each is logged in Commands and acknowledged with 226. Only the commands
    /// FtpClient sends are understood.
    /// </summary>
    internal sealed class LinuxLoopbackDevice : IDisposable
    {
        private static readonly Regex Command = new Regex("^(reboot|poweroff|lockupdate|update|message|defpar|startrfb|stoprfb|freeze|closeall|upgsvr_.*)$");
        public readonly string Id;
        public readonly string Address;
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "linux-tc-" + Guid.NewGuid().ToString("N"));
        public readonly List<string> Commands = new List<string>();
        private readonly byte[] product;
        private readonly UdpClient discovery;
        private readonly TcpListener ftp;
        private volatile bool run = true;

        /// <param name="serial">16 hex digits: the device's id; digits 3..14 are its MAC.</param>
        public LinuxLoopbackDevice(ServerFixture server, string serial, string name, string address, string model = "TBT-4810")
        {
            Id = serial;
            Address = address;
            Directory.CreateDirectory(Dir);
            File.WriteAllText(Path.Combine(Dir, "meminfo"), "MemTotal:        1024000 kB\nMemFree:          512000 kB\n");
            product = new byte[88];
            Encoding.ASCII.GetBytes(model).CopyTo(product, 0);
            Encoding.ASCII.GetBytes(name).CopyTo(product, 20);
            Enumerable.Range(0, 8).Select(i => Convert.ToByte(serial.Substring(i * 2, 2), 16)).ToArray().CopyTo(product, 40);
            IPAddress.Parse(address).GetAddressBytes().CopyTo(product, 52);
            BitConverter.GetBytes(0x01020300u).CopyTo(product, 60); // version 1.2.3
            BitConverter.GetBytes(0x0400u).CopyTo(product, 64);     // 4 (x1024) of flash

            int port = int.Parse(Regex.Match(File.ReadAllText(Path.Combine(server.WorkDir, "MgrSettings.json")), "\"NxcUDPPort\"\\s*:\\s*(\\d+)").Groups[1].Value);
            discovery = new UdpClient(AddressFamily.InterNetwork);
            discovery.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            discovery.Client.Bind(new IPEndPoint(IPAddress.Parse(address), port));
            discovery.Client.ReceiveTimeout = 300;
            ftp = new TcpListener(IPAddress.Parse(address), 21);
            ftp.Start();
            new Thread(Discovery) { IsBackground = true }.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string Read(string file) => File.ReadAllText(Path.Combine(Dir, file));

        public void Write(string file, string text) => File.WriteAllText(Path.Combine(Dir, file), text);

        /// <summary>Re-registers the device's address as the console does (again every 5 s while it is not listed); returns the client once the server has it online.</summary>
        public ThinClient Register(RemotingClient client)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            var again = DateTime.MinValue;
            ThinClient tc;
            while ((tc = client.ThinClient_Get(Id)) == null || !tc.Alive)
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("the Linux client did not register");
                if (DateTime.UtcNow > again)
                {
                    client.ThinClient_Reregister(new List<string> { Address });
                    again = DateTime.UtcNow.AddSeconds(5);
                }
                Thread.Sleep(200);
            }
            return tc;
        }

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
                    discovery.Send(product, product.Length, from);
            }
        }

        private void Accept()
        {
            while (run)
            {
                TcpClient c;
                try { c = ftp.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                new Thread(() => { using (c) try { Session(c); } catch (IOException) { } catch (SocketException) { } }) { IsBackground = true }.Start();
            }
        }

        private void Session(TcpClient control)
        {
            var reader = new StreamReader(control.GetStream(), Encoding.ASCII);
            var writer = new StreamWriter(control.GetStream(), Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
            TcpListener pasv = null;
            string user = null, line;
            bool loggedIn = false;
            writer.WriteLine("220 Linux thin client ready");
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
                    else if (verb == "PASV")
                    {
                        pasv?.Stop();
                        pasv = new TcpListener(IPAddress.Parse(Address), 0);
                        pasv.Start();
                        int p = ((IPEndPoint)pasv.LocalEndpoint).Port;
                        writer.WriteLine("227 Entering Passive Mode ({0},{1},{2})", Address.Replace('.', ','), p / 256, p % 256);
                    }
                    else if ((verb == "RETR" || verb == "STOR") && pasv != null)
                    {
                        string file = Path.Combine(Dir, Path.GetFileName(arg));
                        if (verb == "RETR" && !File.Exists(file) && !Command.IsMatch(arg)) { writer.WriteLine("550 No such file"); continue; }
                        var accept = pasv.AcceptTcpClientAsync();
                        if (!accept.Wait(10000)) { writer.WriteLine("425 No data connection"); continue; }
                        writer.WriteLine("150 Opening data connection");
                        using (TcpClient data = accept.Result)
                        using (NetworkStream stream = data.GetStream())
                        {
                            if (verb == "STOR")
                                using (var f = File.Create(file)) stream.CopyTo(f);
                            else if (File.Exists(file))
                                using (var f = File.OpenRead(file)) f.CopyTo(stream);
                        }
                        pasv.Stop();
                        pasv = null;
                        if (verb == "RETR" && !File.Exists(file))
                        {
                            lock (Commands) Commands.Add(arg);
                            writer.WriteLine(arg == "message" ? "226 No Message" : "226 OK, " + arg);
                        }
                        else writer.WriteLine("226 Transfer complete");
                    }
                    else writer.WriteLine("502 Command not implemented");
                }
            }
            finally { pasv?.Stop(); }
        }

        public void Dispose()
        {
            run = false;
            discovery.Close();
            ftp.Stop();
            // The server keeps the client's configuration files beside itself (its repository).
            foreach (string dir in new[] { Dir, Path.Combine(ServerFixture.ServerDir, "repository", Id) })
                try { Directory.Delete(dir, true); } catch { }
        }
    }
}
