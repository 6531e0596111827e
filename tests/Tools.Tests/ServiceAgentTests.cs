using System;
using System.Diagnostics;
using System.ServiceProcess;
using Xunit;

namespace Tools.Tests
{
    public class ServiceAgentTests
    {
        [Fact]
        public void StartsTheRelayWithTheServiceAndEndsItOnStop()
        {
            var type = Type.GetType("Brimelio.Manager.TzServiceAgent.TzServiceAgent, TzServiceAgent", true);
            using (var agent = (ServiceBase)Activator.CreateInstance(type, true))
            {
                Ui.Call(agent, "OnStart", (object)new string[0]);
                var relay = Ui.Get<Process>(agent, "wsRelayProc");
                try
                {
                    Assert.False(relay.WaitForExit(1000));
                    Assert.EndsWith("MgrWsRelay.exe", relay.StartInfo.FileName);
                    Ui.Call(agent, "OnStop");
                    Assert.True(relay.HasExited);
                }
                finally
                {
                    if (!relay.HasExited)
                        relay.Kill();
                }
            }
        }
    }
}
