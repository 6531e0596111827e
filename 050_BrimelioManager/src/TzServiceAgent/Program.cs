using System.ServiceProcess;

namespace Brimelio.Manager.TzServiceAgent
{
    static class Program
    {
        static void Main()
        {
            ServiceBase.Run(new TzServiceAgent());
        }
    }
}
