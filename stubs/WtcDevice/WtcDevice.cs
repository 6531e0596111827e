// Stand-in for a WinCE thin client with the WTC HTTP agent, which the manager server's
// WtcAgentManager drives. The device is the folder <XTC_DEVICES_DIR or temp/xtc-devices>/<address>_80
// (beside the devices of stubs/XtcRemoting): registry.reg is its registry (a UTF-16 .reg file, as the
// server writes them; its name is "Name" under HKEY_LOCAL_MACHINE\Ident, made from the arguments when
// the folder has none and again on a factory reset), device.log the log of what it was asked to do,
// and the folder is what its HTTP server on port 80 of the loopback address serves (GET downloads, PUT
// uploads; the registry files travel through Registry/). It answers the manager's discovery for its
// address as a WTC agent (type 'W'), and the agent's requests /WtcAdmin/<request> (also in HttpAgent's
// form /cgi-bin/WtcAdmin/<request>.cgi): Info (the lines WtcProduct parses), SetHostname?name=,
// Reboot, Shutdown, Factory, ExportReg, ImportReg?file=, FwUpdate?host=&port=&path= (fetches <path>/<model>); each answers
// SUCCESS or FAILED. Going down (reboot, shutdown, factory reset, firmware) it tells the manager with
// the discovery notice "OF", as the device stand-in does; a scan finds it again.
// Usage: WtcDevice <loopback address> <id> <name> <model> <build> <MAC> [<discovery port>]
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Brimelio.Manager.PelteVel;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Devices
{
    public sealed class WtcDevice : IDisposable
    {
        private const string IdentKey = @"HKEY_LOCAL_MACHINE\Ident";
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        public readonly string Dir;
        private readonly IPAddress address;
        private readonly string id, name, model, build, mac;
        private readonly int discoveryPort;
        private readonly HttpListener http = new HttpListener();
        private readonly XtcDiscoveryResponder responder;
        private readonly object sync = new object();

        static void Main(string[] args)
        {
            if (args.Length < 6)
            {
                System.Console.Error.WriteLine("usage: WtcDevice <loopback address> <id> <name> <model> <build> <MAC> [<discovery port>]");
                Environment.Exit(2);
            }
            using (var device = new WtcDevice(IPAddress.Parse(args[0]), args[1], args[2], args[3], args[4], args[5],
                args.Length > 6 ? int.Parse(args[6]) : MgrSettings.DEF_BROADCAST_DISCOVERY_PORT))
            {
                System.Console.WriteLine("WTC device {0} on http://{1}/, folder {2}", args[1], args[0], device.Dir);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        /// <param name="discoveryPort">The manager's discovery port (its BroadcastDiscoveryPort setting).</param>
        public WtcDevice(IPAddress address, string id, string name, string model, string build, string mac, int discoveryPort)
        {
            this.address = address;
            this.id = id;
            this.name = name;
            this.model = model;
            this.build = build;
            this.mac = mac;
            this.discoveryPort = discoveryPort;
            Dir = XtcRemoting.GetDeviceDir(new IPEndPoint(address, 80));
            if (!File.Exists(RegistryFile))
                Reset();
            http.Prefixes.Add("http://" + address + ":80/");
            http.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            responder = new XtcDiscoveryResponder(discoveryPort, address, 'W');
        }

        public string RegistryFile => Path.Combine(Dir, "registry.reg");

        public string LogFile => Path.Combine(Dir, "device.log");

        private void Log(string line)
        {
            File.AppendAllText(LogFile, DateTime.UtcNow.ToString("o") + " " + line + Environment.NewLine);
            System.Console.WriteLine(line);
        }

        /// <summary>The factory state: a registry that holds the name given, no transferred files.</summary>
        private void Reset()
        {
            foreach (string dir in new[] { "Registry", "firmware" })
                if (Directory.Exists(Path.Combine(Dir, dir)))
                    Directory.Delete(Path.Combine(Dir, dir), true);
            Directory.CreateDirectory(Path.Combine(Dir, "Registry"));
            var reg = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            SetName(reg, name);
            WriteReg(RegistryFile, reg);
        }

        private void Serve()
        {
            while (http.IsListening)
            {
                HttpListenerContext context;
                try { context = http.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath), file = Path.Combine(Dir, path.TrimStart('/')), text = null;
            Match admin = Regex.Match(path, @"^/(?:cgi-bin/)?WtcAdmin/(\w+?)(?:\.cgi)?$");
            byte[] data = null;
            context.Response.StatusCode = 200;
            try
            {
                lock (sync)
                {
                    if (admin.Success)
                        text = Request(admin.Groups[1].Value, context.Request.QueryString);
                    else if (context.Request.HttpMethod == "PUT")
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(file));
                        File.WriteAllBytes(file, Upload(context.Request));
                        text = "SUCCESS";
                    }
                    else if (path == "/")
                        text = "WTC agent " + id;
                    else if (File.Exists(file))
                        data = File.ReadAllBytes(file);
                }
                if (text == null && data == null)
                {
                    context.Response.StatusCode = 404;
                    text = "FAILED: not found";
                }
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 500;
                text = "FAILED: " + e.Message;
            }
            context.Response.ContentType = data != null ? "application/octet-stream" : "text/plain";
            data = data ?? Encoding.ASCII.GetBytes(text + "\r\n");
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        /// <summary>The file a PUT carries: the body, or its one part when it comes as a form (WebClient.UploadFile).</summary>
        private static byte[] Upload(HttpListenerRequest request)
        {
            var body = new MemoryStream();
            request.InputStream.CopyTo(body);
            Match boundary = Regex.Match(request.ContentType ?? "", "boundary=\"?([^\";]+)");
            if (!boundary.Success)
                return body.ToArray();
            string form = Latin1.GetString(body.ToArray());
            int start = form.IndexOf("\r\n\r\n", StringComparison.Ordinal) + 4;
            return Latin1.GetBytes(form.Substring(start, form.LastIndexOf("\r\n--" + boundary.Groups[1].Value, StringComparison.Ordinal) - start));
        }

        private string Request(string request, NameValueCollection query)
        {
            var reg = ReadReg(RegistryFile);
            switch (request)
            {
                case "Info":
                    return string.Format("ClientID: {0}\r\nHostname: {1}\r\nModel: {2}\r\nBuild: {3}\r\nMAC Address: {4}",
                        id, Name(reg), model, build, mac);
                case "SetHostname":
                    if (string.IsNullOrEmpty(query["name"]))
                        return "FAILED: no name";
                    Log("RENAME " + Name(reg) + " " + query["name"]);
                    SetName(reg, query["name"]);
                    WriteReg(RegistryFile, reg);
                    return "SUCCESS";
                case "ExportReg":
                    File.Copy(RegistryFile, Path.Combine(Dir, "Registry", "registry.reg"), true);
                    Log("EXPORTREG Registry/registry.reg");
                    return "SUCCESS";
                case "ImportReg":
                    string file = Path.Combine(Dir, "Registry", Path.GetFileName(query["file"] ?? ""));
                    if (!File.Exists(file))
                        return "FAILED: no file Registry/" + query["file"];
                    // The file's keys and values are merged into the registry.
                    foreach (var key in ReadReg(file))
                    {
                        if (!reg.ContainsKey(key.Key))
                            reg[key.Key] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        foreach (var value in key.Value)
                            reg[key.Key][value.Key] = value.Value;
                    }
                    WriteReg(RegistryFile, reg);
                    Log("IMPORTREG Registry/" + Path.GetFileName(file));
                    return "SUCCESS";
                case "Reboot":
                case "Shutdown":
                    Log(request.ToUpperInvariant());
                    GoOffline();
                    return "SUCCESS";
                case "Factory":
                    Reset();
                    Log("FACTORY");
                    GoOffline();
                    return "SUCCESS";
                case "FwUpdate":
                    // The package's image for its model is fetched from the server named, kept in firmware/, and the device restarts with it.
                    string url = "http://" + query["host"] + ":" + query["port"] + "/" + (query["path"] ?? "").Trim('/') + "/" + model;
                    Directory.CreateDirectory(Path.Combine(Dir, "firmware"));
                    using (var web = new WebClient())
                        web.DownloadFile(url, Path.Combine(Dir, "firmware", model));
                    Log("FWUPDATE " + url);
                    GoOffline();
                    return "Downloaded " + url + "\r\nSUCCESS";
            }
            return null;
        }

        /// <summary>Tells the manager that the device goes down, as a WTC agent.</summary>
        private void GoOffline() => XtcDiscoveryResponder.SendOffline(address, discoveryPort, 'W');

        private static string Name(Dictionary<string, Dictionary<string, string>> reg)
        {
            string line = null;
            if (reg.TryGetValue(IdentKey, out var ident))
                ident.TryGetValue("\"Name\"", out line);
            return line == null ? "" : line.Substring(line.IndexOf('=') + 1).Trim().Trim('"');
        }

        private static void SetName(Dictionary<string, Dictionary<string, string>> reg, string value)
        {
            if (!reg.ContainsKey(IdentKey))
                reg[IdentKey] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            reg[IdentKey]["\"Name\""] = "\"Name\"=\"" + value + "\"";
        }

        /// <summary>A .reg file: key path → value name as written ("name" or @) → the value's lines.</summary>
        private static Dictionary<string, Dictionary<string, string>> ReadReg(string file)
        {
            var reg = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> key = null;
            string value = null;
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                if (value != null)
                    key[value] += "\r\n" + line;
                else if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    string path = text.Substring(1, text.Length - 2);
                    if (!reg.TryGetValue(path, out key))
                        reg[path] = key = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (key != null && text.Contains("="))
                    key[value = text.StartsWith("@") ? "@" : text.Substring(0, text.IndexOf("\"=") + 1)] = line;
                // Data that goes on (hex) ends its line with a backslash.
                if (value != null && !text.EndsWith("\\"))
                    value = null;
            }
            return reg;
        }

        private static void WriteReg(string file, Dictionary<string, Dictionary<string, string>> reg)
        {
            var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
            foreach (var key in reg)
                text.Append("\r\n[" + key.Key + "]\r\n").Append(string.Concat(key.Value.Values.Select(v => v + "\r\n")));
            File.WriteAllText(file, text.ToString(), Encoding.Unicode);
        }

        public void Dispose()
        {
            responder.Dispose();
            http.Close();
        }
    }
}
