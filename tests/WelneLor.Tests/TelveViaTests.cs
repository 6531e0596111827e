using System.Net;
using System.Net.Sockets;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Settings;
using Microsoft.Win32;
using WelneLor;
using Xunit;

namespace WelneLor.Tests
{
    public class TelveViaTests
    {
        private const string RelayKey = @"SOFTWARE\telveNia\MgrWsRelay";

        [Fact]
        public void SecureConnectorSettings_AreSavedToTheRelaysKeyAndReadBack()
        {
            bool existed = Registry.LocalMachine.OpenSubKey(RelayKey) != null;
            try
            {
                var settings = new TelveVia();
                settings.CcPort = 8443;
                settings.CcEnableCAA = true;
                settings.CcLoggingLevel = Level.Info;
                settings.CcMgrHistory = new[] { "127.0.0.1", "localhost" };
                Assert.True(settings.CcHasChanged);
                Assert.True(settings.CcPortHasChanged);
                Assert.True(settings.CcSaveSettings());

                var reloaded = new TelveVia();
                Assert.Equal(8443, reloaded.CcPort);
                Assert.True(reloaded.CcEnableCAA);
                Assert.Equal(Level.Info, reloaded.CcLoggingLevel);
                Assert.Equal(new[] { "127.0.0.1", "localhost" }, reloaded.CcMgrHistory);
                Assert.False(reloaded.CcHasChanged);
                using (var key = Registry.LocalMachine.OpenSubKey(MgrSettings.REG_WSRELAY_KEY))
                    Assert.Equal(8443, key.GetValue("Port"));
            }
            finally
            {
                if (!existed)
                    Registry.LocalMachine.DeleteSubKeyTree(RelayKey, false);
            }
        }

        [Fact]
        public void Clone_KeepsThePreviousValuesTheSaveComparesWith()
        {
            var settings = new TelveVia();
            settings.WcPort = 8081;
            settings.WcHasChanged = settings.WcPortHasChanged = false;
            var previous = (TelveVia)settings.Clone();

            settings.WcPort = 8082;

            Assert.Equal(8081, previous.WcPort);
            Assert.True(settings.WcPortHasChanged && settings.WcHasChanged);
            Assert.False(previous.WcPortHasChanged);
            Assert.False(settings.McHasChanged);
        }

        [Fact]
        public void IsPortAvailable_IsFalseWhileAListenerHoldsThePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var settings = new TelveVia();

            Assert.False(settings.IsPortAvailable(port));
            listener.Stop();
            Assert.True(settings.IsPortAvailable(port));
        }
    }
}
