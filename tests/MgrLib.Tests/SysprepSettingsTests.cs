using System;
using Brimelio.Manager.Sysprep;
using Xunit;

namespace MgrLib.Tests
{
    public class SysprepSettingsTests
    {
        [Fact]
        public void UnknownSpecializeTimeZoneGivesWayToTheOobeSystemOne()
        {
            // The specialize pass names a zone that no system knows; the oobeSystem pass names a known one.
            string Pass(string pass, string zone) => $"<settings pass=\"{pass}\"><component name=\"Microsoft-Windows-Shell-Setup\"><TimeZone>{zone}</TimeZone></component></settings>";
            var settings = SysprepSettings.Parse($"<unattend xmlns=\"urn:schemas-microsoft-com:unattend\">{Pass("specialize", "Nowhere Standard Time")}{Pass("oobeSystem", "CET")}</unattend>", new Version(10, 0, 19045));
            Assert.Equal(SysprepSettings.GetTimeZoneInfo("CET").DisplayName, settings.SystemTimeZone);
        }
    }
}
