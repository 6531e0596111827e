using System;
using System.Diagnostics;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tools.Tests
{
    /// <summary>
    /// taldaRo as its callers run it: one JSON request on the command line, one JSON result on
    /// stdout, against a fresh account store of this machine.
    /// </summary>
    public class AccountHelperTests : IDisposable
    {
        readonly string store = Path.Combine(Path.GetTempPath(), "accounts-" + Guid.NewGuid().ToString("N") + ".txt");

        public void Dispose()
        {
            File.Delete(store);
        }

        static string Exe()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(AccountHelperTests).Assembly.Location));
            while (!File.Exists(Path.Combine(dir.FullName, "Directory.Build.props")))
                dir = dir.Parent;
            return Path.Combine(dir.FullName, "out", "taldaRo", "taldaRo.exe");
        }

        JObject Request(string json, out int exitCode)
        {
            var psi = new ProcessStartInfo("mono", "\"" + Exe() + "\" '" + json + "'") { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["BRIMELIO_LOCAL_ACCOUNTS"] = store;
            using (var p = Process.Start(psi))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                exitCode = p.ExitCode;
                return JObject.Parse(output.TrimStart('\uFEFF'));
            }
        }

        JObject Request(string json)
        {
            int exitCode;
            var result = Request(json, out exitCode);
            Assert.Equal(0, exitCode);
            return result;
        }

        [Fact]
        public void CreatesALocalGroupOnceAndRefusesItAgain()
        {
            string create = "{\"Method\":\"CreateLocalUserGroup\",\"Parameters\":{\"Name\":\"Techs\",\"Description\":\"lab\"}}";
            Assert.False((bool)Request(create)["HasError"]);
            Assert.Contains("\tTechs\t", File.ReadAllText(store));
            Assert.True((bool)Request(create)["HasError"]);
        }

        [Fact]
        public void ResolvesTheTreeListBySid()
        {
            var tree = Request("{\"Method\":\"TreeList\",\"Parameters\":{\"Data\":[{\"Sid\":\"S-1-5-32-544\",\"DomainName\":\"\",\"IsGroup\":true},{\"Sid\":\"S-1-5-21-1-2-3-999\",\"DomainName\":\"\",\"IsGroup\":false}]}}")["TreeList"];
            Assert.Equal("Administrators", (string)tree["Groups"][0]["Name"]);
            Assert.Empty(tree["Users"]);
        }

        [Fact]
        public void ListsTheLocalUsers()
        {
            var result = Request("{\"Method\":\"UserList\",\"Parameters\":{\"Domain\":\"\"}}");
            Assert.False((bool)result["HasError"]);
            Assert.Empty(result["UserList"]);
        }

        [Fact]
        public void ListsTheLocalGroups()
        {
            var result = Request("{\"Method\":\"GroupList\",\"Parameters\":{\"Domain\":\"\"}}");
            Assert.Contains(result["GroupList"], g => (string)g["Name"] == "Administrators");
        }

        [Fact]
        public void CheckLoginRefusesAMissingUserName()
        {
            var result = Request("{\"Method\":\"CheckLogin\",\"Parameters\":{\"Domain\":\"\",\"Name\":\"\",\"Password\":\"x\"}}");
            Assert.False((bool)result["LoginValid"]);
            Assert.Equal("Username not found", (string)result["Message"]);
        }

        [Fact]
        public void AnswersABadRequestWithAnErrorAndExitCode160()
        {
            int exitCode;
            var result = Request("not json", out exitCode);
            Assert.Equal(160, exitCode);
            Assert.True((bool)result["HasError"]);
        }
    }
}
