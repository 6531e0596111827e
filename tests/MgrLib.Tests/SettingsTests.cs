using System;
using System.IO;
using Brimelio.Manager.Settings;
using Xunit;

namespace MgrLib.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void MgrSettingsRoundTripThroughJsonFileWithEncryptedPassword()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mgrset-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, MgrSettings.DEFAULT_FILEPATH);
            try
            {
                // No file yet: a fresh object with a new seed, not marked as read from JSON.
                MgrSettings settings = MgrSettings.LoadJson(path);
                Assert.False(settings.LoadedFromJson);
                settings.RemotingPort = 12345;
                settings.DAPassword = "s3cret-pass";
                Assert.True(settings.SaveJson(path));

                string text = File.ReadAllText(path);
                Assert.Contains("\"DAPassword\"", text);
                Assert.DoesNotContain("s3cret-pass", text);

                MgrSettings read = MgrSettings.LoadJson(path);
                Assert.True(read.LoadedFromJson);
                Assert.Equal(settings.FirstStart, read.FirstStart);
                Assert.Equal(12345, read.RemotingPort);
                Assert.Equal("s3cret-pass", read.DAPassword);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ConsoleSettingsFileWithoutDynamicGroupPopulationKeepsItOn()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "{ \"MgrHost\": \"127.0.0.1\", \"MgrPort\": 11132 }");
                Assert.True(ConsoleSettings.LoadJson(path).DynamicGroupPopulation);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
