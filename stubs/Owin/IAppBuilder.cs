// Stand-in for the OWIN "Owin" package (IAppBuilder), which is not served here.
// Only the members that the web console's start-up class and SignalR's MapSignalR call.
using System;
using System.Collections.Generic;

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        IAppBuilder Use(object middleware, params object[] args);

        object Build(Type returnType);

        IAppBuilder New();
    }
}
