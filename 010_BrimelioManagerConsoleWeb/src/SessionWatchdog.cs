/*
 * Records when each web session last called KeepAlive and reports sessions that have been idle too
 * long. The first KeepAlive starts a repeating timer and stores the expiration callback. Every
 * KeepAlive records the session and the current time under its session ID. On each tick, sessions
 * idle past the timeout go to the callback and are then dropped from both maps. Ticks come on
 * thread-pool threads, so the maps and the callback are only touched under wdLock.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Timers;

using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Console.Web
{
	public static class SessionWatchdog
    {
      public delegate void ExpirationCallBack(HttpSessionStateBase session);

      /// <summary>
      /// Values are in milliseconds: a tick every 10 s and expiry after 300 s. A session is
      /// therefore reported between 300 s and about 310 s after its last KeepAlive.
      /// </summary>
      const int WdInterval = 10000;
      const int WdTimeout = 300000;

      private static System.Timers.Timer wdTimer = null;
      private static readonly Object wdLock = new Object();
      private static ExpirationCallBack expirationCallBack = null;
      private static Dictionary<string, DateTime> wdDtMap = new Dictionary<string, DateTime>();
      private static Dictionary<string, HttpSessionStateBase> wdMap = new Dictionary<string, HttpSessionStateBase>();

      private static void UpdateSessionEntry(HttpSessionStateBase session)
      {
         wdMap[session.SessionID] = session;
         wdDtMap[session.SessionID] = DateTime.Now;
      }

      public static void KeepAlive(HttpSessionStateBase session, ExpirationCallBack cb)
      {
         lock (wdLock)
         {
            // Only the first KeepAlive creates the timer, which then runs for the life of the
            // process.
            if (wdTimer == null)
            {
               wdMap.Clear();
               wdDtMap.Clear();
               wdTimer = new System.Timers.Timer(WdInterval);
               wdTimer.Elapsed += new ElapsedEventHandler(onElapsedEvent);
               wdTimer.AutoReset = true;
               wdTimer.Enabled = true;
            }
            // Only the first non-null callback is kept, and later cb arguments are ignored.
            if (expirationCallBack == null)
               expirationCallBack = cb;

            Log.LogDebug(string.Format("KeepAlive: {0}", session.SessionID));
            UpdateSessionEntry(session);
         }
      }

      private static void onElapsedEvent(object sender, EventArgs e)
      {
         var deleteList = new List<string>();
         DateTime now = DateTime.Now;
         lock (wdLock)
         {
            foreach (KeyValuePair<string, DateTime> kvp in wdDtMap)
            {
               string key = kvp.Key;
               DateTime DtStamp = kvp.Value;
               // UpdateSessionEntry writes both maps together, so every key in wdDtMap also exists
               // here.
               HttpSessionStateBase session = wdMap[key];
               if (now.Subtract(DtStamp).TotalMilliseconds > WdTimeout)
               {
                  // If the callback fails, the error is logged and the session is still removed.
                  try
                  {
                     if (session != null && expirationCallBack != null)
                        expirationCallBack(session);
                  }
                  catch (Exception ex)
                  {
                     Log.LogDebug("onElapsedEvent: ex " + ex.Message);
                  }
                  deleteList.Add(key);
               }
            }
            // Removal waits for this second loop because changing a Dictionary while enumerating
            // it throws.
            foreach (string key in deleteList)
            {
               wdMap.Remove(key);
               wdDtMap.Remove(key);
            }
         }
      }
   }
}
