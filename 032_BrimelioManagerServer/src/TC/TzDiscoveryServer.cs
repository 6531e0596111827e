/*
 * Listens on a UDP port for agent discovery datagrams, filters them, and hands each accepted one
 * to a registration routine for its agent type. Start opens the socket and runs ServerProcess on a
 * dedicated thread, which blocks in Receive and queues registrations on the thread pool. Stop
 * closes the socket to unblock that thread and then joins it. The static _registering dictionary,
 * keyed by sender endpoint, is shared by the receive loop and the workers. It marks requests in
 * flight so repeats are dropped, and while paused it is also the holding queue that Resume drains
 * through ProcessQueuedPackets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.Data;
using Brimelio.Manager.Server.Recovery;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Server.TC
{
  /// <summary>
  /// Used through the lazily created Instance, although the public constructor also allows separate
  /// instances; every instance shares the static _registering table.
  /// </summary>
  public class TzDiscoveryServer
  {
    /// <summary>
    /// Milliseconds Stop waits for the receive thread to end on its own before aborting it.
    /// </summary>
    private const int THREAD_TIMEOUT = 30000;
    private const int DEFAULT_RECEIVE_TIMEOUT = 1000;

    #region Member variables

    /// <summary>
    /// An entry exists from the time it is added until the Register method handling it finishes, so
    /// ServerProcess treats any key already present as a duplicate. While paused, entries are
    /// packets waiting for Resume. The table is static, so it outlives Stop and Start.
    /// </summary>
    private static ConcurrentDictionary<IPEndPoint, TzDiscoveryPacket> _registering = new ConcurrentDictionary<IPEndPoint, TzDiscoveryPacket>();

    private UdpClient _socket;
    private bool _bRun;
    /// <summary>
    /// When true, ServerProcess parks accepted packets in _registering instead of dispatching them.
    /// </summary>
    private bool _bPaused;
    private Thread _serverThread;
    /// <summary>
    /// Reset by Start and set by Stop; AsyncServerProcess waits on it together with each pending
    /// receive.
    /// </summary>
    private ManualResetEvent _stopEvent = new ManualResetEvent(false);
    private static TzDiscoveryServer _instance = null;
    private int _port = TzDiscoveryProtocol.PORT;

    #endregion

    #region Properties

    /// <summary>
    /// The port is bound only when Start creates the socket, so a change affects the next Start,
    /// not a listener that is already running.
    /// </summary>
    public int Port
    {
      get { return _port; }
      set { _port = value; }
    }

    public bool Running
    {
      // Tracks only the receive thread, so it reads false as soon as the loop method returns.
      get { return _serverThread != null && _serverThread.IsAlive; }
    }

    public static TzDiscoveryServer Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new TzDiscoveryServer();
        }
        return _instance;
      }
    }

    #endregion

    #region Constructor

    public TzDiscoveryServer()
    {
    }

    #endregion

    #region Public Member functions

    /// <summary>
    /// Sets _bRun even when a live thread means nothing else is done, and returns true in that case
    /// too; false is returned only after an exception was logged.
    /// </summary>
    public bool Start()
    {
      _bRun = true;

      try
      {
        // Cleared so a stop signal left by an earlier Stop does not end the new run at once.
        _stopEvent.Reset();

        if (_serverThread == null || !_serverThread.IsAlive)
        {
          ServerLog.LogMessage("Starting...");

          _serverThread = new Thread(ServerProcess);

          // Make sure the socket is closed.
          if (_socket != null)
          {
            // A socket left from an earlier run is closed before a new one is bound to the same
            // port, which would fail while the old one still held it.
            _socket.Close();
          }

          // Open a UDP socket that will listen for discovery packets.
          _socket = new UdpClient(_port);

          // Started only after the socket exists, since ServerProcess reads _socket on its first
          // pass.
          _serverThread.Start();
        }

        return (true);
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex);
      }

      return (false);
    }

    public bool Stop()
    {
      // Cleared first so the loop, once woken, sees it and exits instead of receiving again.
      _bRun = false;

      try
      {
        // Signal the thread to  stop.
        _stopEvent.Set();

        if (_serverThread != null && _serverThread.IsAlive)
        {
          ServerLog.LogMessage("Stopping...");

          // Close the socket so the blocking receive returns.
          if (_socket != null)
          {
            // Closing makes the blocked Receive in ServerProcess throw a SocketException; the
            // handler then breaks or logs, and the _bRun check ends the loop.
            _socket.Close();
            _socket = null;
          }

          // Wait for the thread to exit and abort it if it does not.
          if (_serverThread != null && _serverThread.ThreadState != ThreadState.Stopped && !_serverThread.Join(THREAD_TIMEOUT))
          {
            _serverThread.Abort();
            _serverThread.Join();
          }
        }

        return (true);
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex);
      }

      return (false);
    }

    #endregion

    #region Handling Paused state. Keep incoming packets

    /// <summary>
    /// Allowed only while _bRun is set, so it returns false and changes nothing before Start or
    /// after Stop.
    /// </summary>
    public bool Pause()
    {
      if (_bRun)
      {
        ServerLog.LogDebug(Level.Noise, "Pausing packet processing.");
        _bPaused = true;

        return (true);
      }

      return (false);
    }

    /// <summary>
    /// ProcessQueuedPackets only starts a background task, so _bPaused clears at once and new
    /// packets are dispatched while queued ones are still registering. Keys still in _registering
    /// keep their repeats out. Returns _bRun, so resuming a stopped server reports false even
    /// though the queue is drained.
    /// </summary>
    public bool Resume()
    {
      if (_bPaused)
      {
        ServerLog.LogDebug(Level.Noise, "Resuming packet processing.");

        ProcessQueuedPackets();
        _bPaused = false;

        return (_bRun);
      }

      return (false);
    }

    #endregion

    #region Discovery callbacks

    /// <summary>
    /// Entry point for the thread pool and for drain tasks; the object parameter fits WaitCallback.
    /// Anything other than a TzDiscoveryPacket with an endpoint is ignored.
    /// </summary>
    private void RegisterXtc(object param)
    {
      TzDiscoveryPacket packet = param as TzDiscoveryPacket;
      if (packet != null && packet.EndPoint != null)
      {
        try
        {
          // For a packet queued during a pause the key is already present, so TryAdd returns false
          // and nothing changes; the finally removes the entry either way, which is what dequeues
          // it.
          _registering.TryAdd(packet.EndPoint, packet);
          XtcAgentManager.Register(packet.EndPoint.Address, false);

          // Notify ManagerThin
          MgrThinClient.Instance.NotifyUpdate();
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true);
        }
        finally
        {
          TzDiscoveryPacket p = null;
          // Removal in finally frees the endpoint for later packets even when registration throws.
          _registering.TryRemove(packet.EndPoint, out p);
        }
      }
    }

    /// <summary>
    /// Same pattern as RegisterXtc, for OBDEREN agents through ObderenAgentManager.
    /// </summary>
    private void RegisterObderen(object param)
    {
      TzDiscoveryPacket packet = param as TzDiscoveryPacket;
      if (packet != null && packet.EndPoint != null)
      {
        try
        {
          _registering.TryAdd(packet.EndPoint, packet);
          ObderenAgentManager.Register(packet.EndPoint.Address, false);

          // Notify ManagerThin
          MgrThinClient.Instance.NotifyUpdate();
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true);
        }
        finally
        {
          TzDiscoveryPacket p = null;
          _registering.TryRemove(packet.EndPoint, out p);
        }
      }
    }

    /// <summary>
    /// Same pattern, registering the sender's address as a recovery client.
    /// </summary>
    private void RegisterRcv(object param)
    {
      TzDiscoveryPacket packet = param as TzDiscoveryPacket;
      if (packet != null && packet.EndPoint != null)
      {
        try
        {
          _registering.TryAdd(packet.EndPoint, packet);
          MgrRecovery.Instance.RegisterRecoveryClient(packet.EndPoint.Address);

          // Notify ManagerThin
          MgrThinClient.Instance.NotifyUpdate();
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true);
        }
        finally
        {
          TzDiscoveryPacket p = null;
          _registering.TryRemove(packet.EndPoint, out p);
        }
      }
    }

    /// <summary>
    /// Same pattern for WTC agents; here Register takes only the address.
    /// </summary>
    private void RegisterWtc(object param)
    {
      TzDiscoveryPacket packet = param as TzDiscoveryPacket;
      if (packet != null && packet.EndPoint != null)
      {
        try
        {
          _registering.TryAdd(packet.EndPoint, packet);
          WtcAgentManager.Register(packet.EndPoint.Address);

          // Notify ManagerThin
          MgrThinClient.Instance.NotifyUpdate();
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true);
        }
        finally
        {
          TzDiscoveryPacket p = null;
          _registering.TryRemove(packet.EndPoint, out p);
        }
      }
    }

    #endregion

    #region Socket callbacks

    /// <summary>
    /// Runs on the thread made by Start until _bRun clears or the loop breaks. Each datagram passes
    /// a fixed chain of checks: validity, version, known op code, local-sender filter, offline
    /// handling, IP range, duplicate and pause. Any failed check skips to the next receive, and
    /// packets that pass every check are dispatched by agent type.
    /// </summary>
    private void ServerProcess()
    {
      IPEndPoint remoteIpEndPoint = null;
      Byte[] requestBytes = null;
      TzDiscoveryPacket requestPacket = null;
      MgrSettings settings = MgrSettings.Instance;

      ServerLog.LogMessage("Started.");

      while (_bRun)
      {
        try
        {
          remoteIpEndPoint = null;

          // Wait for client connection attempt and block until one arrives.
          // The data property of remoteIpEndPoint is updated as soon as a packet arrives.
          requestBytes = _socket.Receive(ref remoteIpEndPoint);

          // The packet is built only when an endpoint came back; the assignment inside the
          // condition is what every later check reads.
          if (remoteIpEndPoint == null || (requestPacket = new TzDiscoveryPacket(requestBytes, remoteIpEndPoint)).IsValid == false)
          {
            ServerLog.LogWarning("Received invalid discovery packet.");
            continue;
          }

          // VERSION CHECK - discard the packet if the client version doesn't match.
          if (requestPacket.Version != TzDiscoveryProtocol.VERSION)
          {
            ServerLog.LogWarning("Protocol version not supported: " + requestPacket.Version.ToString());
            continue;
          }

          // Determine command.
          if (requestPacket.OpCode == TzDiscoveryPacket.OpType.Unknown)
          {
            ServerLog.LogWarning("Unknown operation: '{0}'", requestPacket.OpCode);
            continue;
          }

          // Only register and wakeup requests coming from this machine are handled.
          if (settings.LocalIpAddresses.Contains(remoteIpEndPoint.Address) == true)
          {
            if (requestPacket.OpCode != TzDiscoveryPacket.OpType.RR &&
                requestPacket.OpCode != TzDiscoveryPacket.OpType.WU)
            {
              continue;
            }
          }

          // Notify that client went offline
          if (requestPacket.OpCode == TzDiscoveryPacket.OpType.OF)
          {
            // An offline notice removes the agent and ends handling before the range, duplicate
            // and pause checks, so it takes effect even while paused.
            ServerLog.LogDebug("Received Offline notification from {0}.", remoteIpEndPoint.Address.ToString());

            // Lets get the connection info by IP address
            ConnectionInfo ci = AgentConnections.GetInfo(remoteIpEndPoint.Address.ToString());

            // Did we get something?
            if (ci != null)
            {
              // Remove client by ID
              AgentConnections.Remove(ci.Id, true);
              ServerLog.LogDebug("Removed client {0} (was at {1})", ci.Id, remoteIpEndPoint.Address.ToString());
              continue;
            }

            // With no match by address, the address string itself is passed to Remove in place of
            // an id.
            AgentConnections.Remove(remoteIpEndPoint.Address.ToString(), true);
            ServerLog.LogDebug("No connection info found for {0}, removed by IP", remoteIpEndPoint.Address.ToString());
            continue;
          }

          // Blank the port for now if it was a discovery packet.
          if (requestPacket.OpCode != TzDiscoveryPacket.OpType.WS)
          {
            // With the port set to 0, every datagram from one address maps to the same
            // _registering key. For example, packets from port 50001 and then from port 50002 of
            // the same host both become port 0, so the second counts as a duplicate. WS packets
            // keep their port, and their log lines print it.
            remoteIpEndPoint.Port = 0;
          }

          // Managers: Filter the return packets from IP Ranges.
          if (settings.UseExplicitIpRanges && DAOIPRange.IsInExplicitRange(new IPAddress[] { remoteIpEndPoint.Address }) == false)
          {
            continue;
          }

          // CHECK if this packet is duplicate of something we are already working on.
          if (_registering.ContainsKey(remoteIpEndPoint))
          {
            continue;
          }

          // Queued packets sit under the same key the duplicate check reads, so while paused only
          // the first packet per key is kept.
          if (_bPaused)
          {
            // Queue this packet to be processed later.
            _registering.TryAdd(remoteIpEndPoint, requestPacket);
            continue;
          }

          // Each accepted type is registered on a thread-pool thread so the loop returns to
          // Receive at once. Types excluded in settings are dropped without logging, RCV is never
          // excluded, and MGR packets are only logged.
          switch (requestPacket.Type)
          {
            case TzDiscoveryPacket.AgentType.XTC:

              if (!settings.ExcludeXtc)
              {
                ServerLog.LogDebug("Received XTC discovery packet from {0}.", requestPacket.OpCode == TzDiscoveryPacket.OpType.WS ? remoteIpEndPoint.ToString() : remoteIpEndPoint.Address.ToString());
                ThreadPool.QueueUserWorkItem(RegisterXtc, requestPacket);
              }
              break;

            case TzDiscoveryPacket.AgentType.OBDEREN:
              if (!settings.ExcludeLinux)
              {
                ServerLog.LogDebug("Received OBDEREN discovery packet from {0}.", requestPacket.OpCode == TzDiscoveryPacket.OpType.WS ? remoteIpEndPoint.ToString() : remoteIpEndPoint.Address.ToString());
                ThreadPool.QueueUserWorkItem(RegisterObderen, requestPacket);
              }
              break;

            case TzDiscoveryPacket.AgentType.RCV:
              ServerLog.LogDebug("Received RCV discovery packet from {0}.", requestPacket.OpCode == TzDiscoveryPacket.OpType.WS ? remoteIpEndPoint.ToString() : remoteIpEndPoint.Address.ToString());
              ThreadPool.QueueUserWorkItem(RegisterRcv, requestPacket);
              break;

            case TzDiscoveryPacket.AgentType.WTC:
              if (!settings.ExcludeWinCE)
              {
                ServerLog.LogDebug("Received WTC discovery packet from {0}.", requestPacket.OpCode == TzDiscoveryPacket.OpType.WS ? remoteIpEndPoint.ToString() : remoteIpEndPoint.Address.ToString());
                ThreadPool.QueueUserWorkItem(RegisterWtc, requestPacket);
              }
              break;

            case TzDiscoveryPacket.AgentType.MGR:
              ServerLog.LogDebug("Received MGR discovery packet from {0}.", requestPacket.OpCode == TzDiscoveryPacket.OpType.WS ? remoteIpEndPoint.ToString() : remoteIpEndPoint.Address.ToString());
              break;

            default:
              ServerLog.LogWarning("Received unrecognized discovery packet from {0}.", requestPacket.OpCode == TzDiscoveryPacket.OpType.WS ? remoteIpEndPoint.ToString() : remoteIpEndPoint.Address.ToString());
              break;
          }
        }
        catch (SocketException sEx)
        {
          // ErrorCode 10004 ends the loop. Time-outs are ignored, and any other socket error is
          // logged, after which the loop goes on while _bRun is set.
          if (sEx.ErrorCode == 10004)
          {
            break;
          }
          else
          if (sEx.SocketErrorCode != SocketError.TimedOut)
          {
            ServerLog.LogException(sEx);
          }
        }
        catch (ThreadAbortException tEx)
        {
          // An abort from Stop is logged only at noise level.
          ServerLog.LogDebug(Level.Noise, tEx.ToString());
          break;
        }
        catch (Exception ex)
        {
          // Any other error is logged and the loop carries on with the next datagram.
          ServerLog.LogException(ex, true);
        }
      }

      ServerLog.LogMessage("Stopped.");
    }

    /// <summary>
    /// Completion handler for BeginReceive, with the UdpClient passed as the async state. It
    /// repeats the validity, version, op code and duplicate checks of ServerProcess but drops every
    /// packet from a local address. Here the packet is built without an endpoint, and the duplicate
    /// key keeps the sender's port.
    /// </summary>
    private void TzDiscoveryCallback(IAsyncResult ar)
    {
      UdpClient u = (UdpClient)ar.AsyncState;
      IPEndPoint ep = null;
      byte[] bytes = null;
      TzDiscoveryPacket packet = null;
      MgrSettings settings = MgrSettings.Instance;

      try
      {
        bytes = u.EndReceive(ar, ref ep);

        if (ep != null)
        {
          // Ignore packets sent from our own address.
          if (settings.LocalIpAddresses.Contains(ep.Address))
          {
            return;
          }

          if ((packet = new TzDiscoveryPacket(bytes, null)).IsValid == false)
          {
            ServerLog.LogWarning("Received invalid discovery packet.");
            return;
          }

          // VERSION CHECK - discard the packet if the client version doesn't match.
          if (packet.Version != TzDiscoveryProtocol.VERSION)
          {
            ServerLog.LogWarning("Protocol version not supported: " + packet.Version.ToString());
            return;
          }

          // Determine command.
          if (packet.OpCode.Equals(TzDiscoveryPacket.OpType.Unknown))
          {
            ServerLog.LogWarning("Unknown operation: '{0}'", packet.OpCode);
            return;
          }

          // CHECK if this packet is duplicate of something we are already working on.
          if (_registering.ContainsKey(ep))
          {
            return;
          }

          switch (packet.Type)
          {
            case TzDiscoveryPacket.AgentType.XTC:

              if (!settings.ExcludeXtc)
              {
                ServerLog.LogDebug("Received XTC discovery packet from {0}.", ep.Address);
                RegisterXtc(ep.Address);
              }
              break;

            case TzDiscoveryPacket.AgentType.OBDEREN:
              if (!settings.ExcludeLinux)
              {
                ServerLog.LogDebug("Received OBDEREN discovery packet from {0}.", ep.Address);
                RegisterObderen(ep.Address);
              }
              break;

            case TzDiscoveryPacket.AgentType.RCV:
              ServerLog.LogDebug("Received RCV discovery packet from {0}.", ep.Address);
              RegisterRcv(ep.Address);
              break;

            case TzDiscoveryPacket.AgentType.WTC:
              if (!settings.ExcludeWinCE)
              {
                ServerLog.LogDebug("Received OBDEREN discovery packet from {0}.", ep.Address);
                RegisterWtc(ep.Address);
              }
              break;

            case TzDiscoveryPacket.AgentType.MGR:
              ServerLog.LogDebug("Received MGR discovery packet from {0}.", ep.Address);
              break;

            default:
              ServerLog.LogWarning("Received unrecognized discovery packet from {0}.", ep.Address);
              break;
          }
        }
      }
      catch (ObjectDisposedException)
      {
      }
      catch (ThreadAbortException)
      {
      }
      catch (SocketException sEx)
      {
        // A connection reset ends this receive without logging; other socket errors are logged
        // with their code and message.
        if (sEx.SocketErrorCode == SocketError.ConnectionReset)
        {
          return;
        }
        ServerLog.LogError("SocketError: {0} - {1}", sEx.SocketErrorCode, sEx.Message);
      }
      catch (Exception ex)
      {
        ServerLog.LogException(ex, true);
      }
    }

    /// <summary>
    /// Receive loop that starts one BeginReceive per pass and waits for either its completion or
    /// _stopEvent.
    /// </summary>
    private void AsyncServerProcess()
    {
      IAsyncResult result = null;

      ServerLog.LogMessage("Started.");

      while (_bRun)
      {
        try
        {
          result = _socket.BeginReceive(TzDiscoveryCallback, _socket);

          // WaitAny returns the lowest signalled index, so a set _stopEvent wins even if the
          // receive finished at the same moment; any other result starts the next receive.
          if (WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, result.AsyncWaitHandle }) == 0)
          {
            break;
          }
        }
        catch (SocketException sEx)
        {
          // A connection reset retries the receive; any other error is logged and stops the loop.
          if (sEx.SocketErrorCode == SocketError.ConnectionReset)
          {
            continue;
          }

          ServerLog.LogException(sEx, true);
          break;
        }
        catch (ThreadAbortException)
        {
          break;
        }
        catch (Exception ex)
        {
          ServerLog.LogException(ex, true);
          break;
        }
      }

      ServerLog.LogMessage("Stopped.");
    }

    #endregion

    #region Private functions

    /// <summary>
    /// Drains packets parked during a pause without blocking the caller. An outer task starts one
    /// task per packet of an enabled type and then waits for them all. Each Register method removes
    /// its own entry when it finishes, so a drained packet leaves _registering.
    /// </summary>
    private void ProcessQueuedPackets()
    {
      MgrSettings settings = MgrSettings.Instance;

      Task task = new Task(() =>
      {
        List<Task> tasks = new List<Task>();

        // Enumerating a ConcurrentDictionary while workers remove entries does not throw; entries
        // added during the loop may or may not be visited.
        foreach(var kvp in _registering)
        {
          switch (kvp.Value.Type)
          {
            case TzDiscoveryPacket.AgentType.XTC:

              if (!settings.ExcludeXtc)
              {
                ServerLog.LogDebug("Received XTC discovery packet from {0}.", kvp.Value.OpCode == TzDiscoveryPacket.OpType.WS ? kvp.Key.ToString() : kvp.Key.Address.ToString());
                tasks.Add(Task.Factory.StartNew(() => { RegisterXtc(kvp.Value); }));
              }
              break;

            case TzDiscoveryPacket.AgentType.OBDEREN:
              if (!settings.ExcludeLinux)
              {
                ServerLog.LogDebug("Received OBDEREN discovery packet from {0}.", kvp.Value.OpCode == TzDiscoveryPacket.OpType.WS ? kvp.Key.ToString() : kvp.Key.Address.ToString());
                tasks.Add(Task.Factory.StartNew(() => { RegisterObderen(kvp.Value); }));
              }
              break;

            case TzDiscoveryPacket.AgentType.RCV:
              ServerLog.LogDebug("Received RCV discovery packet from {0}.", kvp.Value.OpCode == TzDiscoveryPacket.OpType.WS ? kvp.Key.ToString() : kvp.Key.Address.ToString());
              tasks.Add(Task.Factory.StartNew(() => { RegisterRcv(kvp.Value); }));
              break;

            case TzDiscoveryPacket.AgentType.WTC:
              if (!settings.ExcludeWinCE)
              {
                ServerLog.LogDebug("Received WTC discovery packet from {0}.", kvp.Value.OpCode == TzDiscoveryPacket.OpType.WS ? kvp.Key.ToString() : kvp.Key.Address.ToString());
                tasks.Add(Task.Factory.StartNew(() => { RegisterWtc(kvp.Value); }));
              }
              break;

            case TzDiscoveryPacket.AgentType.MGR:
              ServerLog.LogDebug("Received MGR discovery packet from {0}.", kvp.Value.OpCode == TzDiscoveryPacket.OpType.WS ? kvp.Key.ToString() : kvp.Key.Address.ToString());
              break;

            default:
              ServerLog.LogWarning("Received unrecognized discovery packet from {0}.", kvp.Value.OpCode == TzDiscoveryPacket.OpType.WS ? kvp.Key.ToString() : kvp.Key.Address.ToString());
              break;
          }
        }

        if (tasks.Count > 0)
        {
          // The wait keeps the outer task alive until every registration ends; Resume has already
          // returned by then, since nothing waits on the outer task.
          Task.WaitAll(tasks.ToArray());
        }

      });

      task.Start();
    }

    #endregion
  }
}
