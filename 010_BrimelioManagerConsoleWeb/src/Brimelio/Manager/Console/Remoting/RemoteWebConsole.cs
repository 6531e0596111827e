/*
 * Passes server callbacks that arrive through IRemoteConsole on to a web front end. Each Console_*
 * method checks whether its delegate has been assigned, and if so runs it on a thread-pool task
 * with SignalRId, so the handler can address one browser connection. The host must set the *Method
 * properties and SignalRId before callbacks arrive. If a delegate is unset, its callback does
 * nothing. Uuid tags each instance in debug logs and in ToString.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Remoting;

namespace Brimelio.Manager.Console.Remoting
{
   /// <summary>
   /// Event data that wraps a list of thin-client operations.
   /// </summary>
   public class UpdateJobsEventArgs : EventArgs
   {
      public List<ThinClientOperation> OpList { get; set; }
   }

    public class RemoteWebConsole : IRemoteConsole
    {
      // Delegates for calls to the server
      public delegate void RefreshClientsViewDeletate (string signalRId);
      /// <summary>
      /// Null until a host assigns RefreshClientsViewMethod, and Console_RefreshClientsView checks
      /// it before each use.
      /// </summary>
      protected RefreshClientsViewDeletate refreshClientsView = null;
      public RefreshClientsViewDeletate RefreshClientsViewMethod { get => refreshClientsView; set => refreshClientsView = value; }

      public delegate void RefreshJobsDeletate (string signalRId);
      protected RefreshJobsDeletate refreshJobs = null;
      public RefreshJobsDeletate RefreshJobsMethod { get => refreshJobs; set => refreshJobs = value; }

      /// <summary>
      /// Console_UpdateJobs ignores the bool this returns.
      /// </summary>
      public delegate bool UpdateJobsDeletate(string signalRId, List<ThinClientOperation> opList);
      protected UpdateJobsDeletate updateJobs = null;
      public UpdateJobsDeletate UpdateJobsMethod { get => updateJobs; set => updateJobs = value; }

      // Unique ID for the console remote connection
      public Guid? Uuid { get; protected set; } = Guid.NewGuid();

      // Unique ID for the SignalR connection
      public String SignalRId { get; set; } = "";

      // Implements IRemoteConsole::Remoting_GetVersion
      public int Remoting_GetVersion()
      {
         return 105;
      }

      // Implements IRemoteConsole::Console_RefreshClientsView
      public void Console_RefreshClientsView()
      {
         if (refreshClientsView != null)
         {
            // Running the handler on the thread pool lets the remoting call return at once. An
            // exception thrown in the handler stays inside the task and never reaches the server.
            System.Threading.Tasks.Task.Run(() =>
            {
               ConsoleLog.LogDebug(Level.Debug, "(" + this.Uuid + ") Server callback RefreshClientsView...");
               // SignalRId is read when the task runs, not when the callback arrived, so a change
               // made in between is seen here.
               refreshClientsView(SignalRId);
            });
         }
      }

      // Implements IRemoteConsole::Console_RefreshJobs
      public void Console_RefreshJobs ()
      {
         if (refreshJobs != null)
         {
            Task.Run(() =>
               {
                  ConsoleLog.LogDebug(Level.Debug, "(" + this.Uuid + ") Server callback RefreshJobs...");
                  refreshJobs(SignalRId);
               });
         }
      }

      // Implements IRemoteConsole::Console_UpdateJobs
      public void Console_UpdateJobs (List<ThinClientOperation> opList)
      {
         if (updateJobs != null)
         {
            Task.Run(() =>
               {
                  ConsoleLog.LogDebug(Level.Debug, "(" + this.Uuid + ") Server callback UpdateJobs...");
                  // The handler's bool result is thrown away.
                  updateJobs(SignalRId, opList);
               });
         }
      }

      // Override to string to give better trace
      public override string ToString()
      {
         // Uuid is nullable, and a null value would render as an empty string.
         return this.Uuid.ToString();
      }
    }
}
