using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.PelteVel;
using MgrService.Tests;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MgrWebConsole.Tests
{
    /// <summary>
    /// A thin client of the device stand-in (see LoopbackDevice), registered and driven through the
    /// site's pages. Each test keeps to an address of its own.
    /// </summary>
    internal sealed class Device : LoopbackDevice
    {
        public Device(string id, string name, string address) : base(id, name, address)
        {
        }

        public string Range => Address + "-" + Address + "-255.0.0.0";

        /// <summary>Scans the device's address from the site's IP range page; returns the client once it is online.</summary>
        public async Task<JToken> Register(SiteFixture site, WebSession s)
        {
            using (new XtcDiscoveryResponder(DiscoveryPort(site.Server), IPAddress.Parse(Address)))
            {
                Thread.Sleep(100);
                Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/ScanSelectedIpRanges", ("ipRangeString", Range)))["Result"]);
                var until = DateTime.UtcNow.AddSeconds(15);
                while (DateTime.UtcNow < until)
                {
                    var tc = (await s.Json("BrimelioMgr/GetThinClient", ("id", Id)))["ThinClient"];
                    if (tc != null && tc.Type == JTokenType.Object && (bool)tc["Alive"]) return tc;
                    Thread.Sleep(200);
                }
                throw new TimeoutException("the client did not register");
            }
        }

        /// <summary>Registers the device and takes ownership as the console's page does; it is registered again after its restart.</summary>
        public async Task<JToken> Adopt(SiteFixture site, WebSession s)
        {
            await Register(site, s);
            Assert.Equal("OK", (string)(await s.Json("BrimelioMgr/TakeOwnership", ("tcIdList", Id)))["result"]);
            Assert.Equal(3, (int)(await WaitForJob(s, "TAKE_OWNERSHIP"))["Status"]);
            return await Register(site, s);
        }

        /// <summary>Waits until the job list (GetTcLog) holds an ended job of this client of the given type and returns it.</summary>
        public async Task<JToken> WaitForJob(WebSession s, string type, int after = 0)
        {
            int typeId = (int)Enum.Parse(typeof(Brimelio.Manager.Common.ThinClientOperationType), type);
            var until = DateTime.UtcNow.AddSeconds(20);
            while (true)
            {
                var ops = (JArray)(await s.Json("BrimelioMgr/GetTcLog"))["opList"];
                var op = ops.LastOrDefault(o => (string)o["ThinClientId"] == Id && (int)o["Type"] == typeId && (int)o["Id"] > after);
                if (op != null && !new[] { 0, 1, 5 }.Contains((int)op["Status"])) return op;
                if (DateTime.UtcNow > until) throw new TimeoutException(type + " did not end");
                Thread.Sleep(200);
            }
        }
    }
}
