// Stand-in for the thin client's terminal applet (term.exe, also built as webConnectClient.exe), the
// device maker's own program that the terminal plug-ins run from <console folder>/Nxc/FLTK/<id>/
// (NxcLinuxConsolePlugin.StartFltkApp). It edits one session in the sessions.conf that REGISTRYPATH
// names: "-c <type>" adds a session of that type, "-c <type> -s <name>" edits that one; the web
// client's "-w" and "-e <name>" do the same for its own type. A dialog takes the session's name and
// server; OK writes the file back in the form ImportSessions reads ("[key]", "Name=<kind><value>")
// and ends with 0, Cancel leaves the file as it was and ends with -1.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TermApplet
{
    static class Program
    {
        const string REGISTRATION = @"HKEY_LOCAL_MACHINE\Software\Microsoft\WBT\Clients\Registration\";
        const string WEB_TYPE = "EricomWebConnect";

        [STAThread]
        static int Main(string[] args)
        {
            string type = null, name = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-w" || args[i] == "-e")
                    type = WEB_TYPE;
                if (args[i] == "-c" && i + 1 < args.Length)
                    type = args[++i];
                else if ((args[i] == "-s" || args[i] == "-e") && i + 1 < args.Length)
                {
                    // The plug-ins pass the name unquoted, so a name with spaces comes as several arguments.
                    name = string.Join(" ", args.Skip(i + 1)).Trim('\'');
                    break;
                }
            }
            if (type == null)
                return -1;

            // The path comes in Windows form (a group's configuration is "_templates\<group>").
            string path = Environment.GetEnvironmentVariable("REGISTRYPATH").Replace('\\', Path.DirectorySeparatorChar);
            var sections = new List<KeyValuePair<string, List<string>>>();
            foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
                if (line.StartsWith("[") && line.EndsWith("]"))
                    sections.Add(new KeyValuePair<string, List<string>>(line.Substring(1, line.Length - 2), new List<string>()));
                else if (sections.Count > 0 && line.Length > 0)
                    sections.Last().Value.Add(line);

            // The plug-ins pass the type in lower case: the stored sessions give its spelling.
            string prefix = REGISTRATION + type + "\\";
            string known = sections.Select(s => s.Key).FirstOrDefault(k => k.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            prefix = (known ?? prefix).Substring(0, prefix.Length) + "Connections\\";
            List<string> Find(string key) => sections.FirstOrDefault(s => s.Key.Equals(key, StringComparison.OrdinalIgnoreCase)).Value;
            string server = Find(prefix + name)?.FirstOrDefault(l => l.StartsWith("Server="))?.Substring(8) ?? "";

            var form = new Form { Text = (name == null ? "New " : "Edit ") + type + " session", ClientSize = new Size(320, 110), FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterScreen };
            TextBox nameBox = new TextBox { Text = name ?? "", Location = new Point(80, 12), Width = 225 }, serverBox = new TextBox { Text = server, Location = new Point(80, 42), Width = 225 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(149, 76) }, cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(230, 76) };
            form.Controls.AddRange(new Control[] { new Label { Text = "Name:", Location = new Point(10, 15), AutoSize = true }, nameBox, new Label { Text = "Server:", Location = new Point(10, 45), AutoSize = true }, serverBox, ok, cancel });
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            if (form.ShowDialog() != DialogResult.OK || nameBox.Text.Trim().Length == 0)
                return -1;

            // A renamed session takes its own subkeys along.
            string key = prefix + nameBox.Text.Trim();
            for (int i = 0; name != null && i < sections.Count; i++)
                if ((sections[i].Key + "\\").StartsWith(prefix + name + "\\", StringComparison.OrdinalIgnoreCase))
                    sections[i] = new KeyValuePair<string, List<string>>(key + sections[i].Key.Substring((prefix + name).Length), sections[i].Value);
            var values = Find(key);
            if (values == null)
            {
                // A new session goes before the closing section that the export ends with.
                int end = sections.FindIndex(s => s.Key == @"\END");
                sections.Insert(end < 0 ? sections.Count : end, new KeyValuePair<string, List<string>>(key, values = new List<string>()));
            }
            // "1" is the value kind (String).
            values.RemoveAll(l => l.StartsWith("Description=") || l.StartsWith("Server="));
            values.Add("Description=1" + nameBox.Text.Trim());
            values.Add("Server=1" + serverBox.Text.Trim());
            File.WriteAllText(path, string.Concat(sections.Select(s => "[" + s.Key + "]\r\n" + string.Concat(s.Value.Select(l => l + "\r\n")) + "\r\n")));
            return 0;
        }
    }
}
