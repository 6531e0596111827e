/*
 * Remoting object that returns the listener's absolute log path.
 */
using System;

namespace Brimelio.Syslog {
   public class SyslogRemote: MarshalByRefObject {

      public string GetLogPath() {
         return Syslog.GetLogPath();
      }
   }

}
