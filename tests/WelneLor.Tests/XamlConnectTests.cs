using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Xunit;

namespace WelneLor.Tests
{
    // WPF does not run on Mono, so the pages cannot be loaded: this reads each page's event attributes and checks that the
    // hand-written Connect (src/MainWindowFields.g.cs, src/Dialogs.g.cs) attaches each one under the connection id the XAML
    // compiler gives its element (document order of the elements with an x:Name or an event attribute).
    public class XamlConnectTests
    {
        [Fact]
        public void EveryEventAttributeOfThePages_IsAttachedByConnect()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(XamlConnectTests).Assembly.Location));
            while (!Directory.Exists(Path.Combine(dir.FullName, "048_WelneLor")))
                dir = dir.Parent;
            string src = Path.Combine(dir.FullName, "048_WelneLor", "src");
            var handlers = Regex.Matches(string.Join("\n", Directory.GetFiles(src, "*.cs").Select(File.ReadAllText)), @"void (\w+)\s*\(\s*object \w+\s*,")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            string[] classes = Regex.Split(File.ReadAllText(Path.Combine(src, "MainWindowFields.g.cs")) + File.ReadAllText(Path.Combine(src, "Dialogs.g.cs")), "partial class ");
            XNamespace x = "http://schemas.microsoft.com/winfx/2006/xaml";
            var missing = "";
            foreach (string page in Directory.GetFiles(src, "*.xaml").Where(p => Path.GetFileName(p) != "App.xaml"))
            {
                var root = XDocument.Load(page).Root;
                string name = root.Attribute(x + "Class").Value.Split('.').Last();
                string connect = classes.Single(c => c.StartsWith(name + " "));
                int id = 0;
                foreach (var element in root.DescendantsAndSelf())
                {
                    var events = element.Attributes().Where(a => a.Name.Namespace == XNamespace.None && handlers.Contains(a.Value)).ToList();
                    if (element.Attribute(x + "Name") == null && events.Count == 0)
                        continue;
                    id++;
                    var body = Regex.Match(connect, $@"case {id}:(.*?)break;", RegexOptions.Singleline);
                    if (!body.Success)
                        body = Regex.Match(connect, @"default:(.*?)break;", RegexOptions.Singleline);
                    foreach (var e in events.Where(e => !Regex.IsMatch(body.Groups[1].Value, $@"\.{e.Name} \+= (new [\w.<>]+\()?(this\.)?{e.Value}\b")))
                        missing += $"{Path.GetFileName(page)} #{id} {e.Name}=\"{e.Value}\"\n";
                }
            }
            Assert.True(missing == "", "not attached by Connect:\n" + missing);
        }
    }
}
