using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Brimelio.Manager.Common;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Server.JsonRpc.Objects;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Server.TC
{
	/// <summary>
	/// Singleton queue that keeps at most one pending registration per dedupe key and runs
	/// registrations in parallel, capped by a slot limiter.
	/// </summary>
	public class RegistrationQueue
	{
		#region Members

		private static readonly RegistrationQueue _instance = new RegistrationQueue();

		private int poolSize = 32;

		private AdjustableLimiter _slots;

		private Timer _timer;

		private BlockingCollection<string> _keys;

		private readonly ConcurrentDictionary<string, RegistrationQueueItem> _pending;

		private readonly ConcurrentDictionary<int, Task> _runningTasks;

		private CancellationTokenSource _cts;

		private Thread _consumerThread;

		private volatile bool _isRunning;

		#endregion

		#region Properties

		public static RegistrationQueue Instance => _instance;

		#endregion

		#region Functions

		private RegistrationQueue()
		{
			_slots = new AdjustableLimiter(poolSize);
			_pending = new ConcurrentDictionary<string, RegistrationQueueItem>();
			_runningTasks = new ConcurrentDictionary<int, Task>();
		}

		public void Enqueue(RegistrationQueueItem item)
		{
			// _isRunning is checked first, so a call before Start never touches the null _keys.
			if (!_isRunning || _keys.IsAddingCompleted)
				return;

			string key = item.DedupeKey;
			// The key is queued only when it is new. A repeat just replaces the stored item, so
			// only the latest data per agent gets registered.
			if (_pending.TryAdd(key, item))
				TryRequeue(key);
			else
				_pending[key] = item;
		}

		public void Enqueue(string agentId, AgentType agentType, System.Net.IPEndPoint host, SysInfo sysinfo, AccessInfo access, WsInfo wsinfo)
		{
			var item = new RegistrationQueueItem
			{
				Id = agentId,
				AgentType = agentType,
				Host = host,
				SysInfo = sysinfo,
				AccessInfo = access,
				WsInfo = wsinfo
			};
			Enqueue(item);
		}

		private bool TryRequeue(string key)
		{
			if (!_isRunning || _keys.IsAddingCompleted)
				return false;

			// CompleteAdding can run between the check and Add. Add then throws, and the key is
			// dropped.
			try
			{
				_keys.Add(key);
				return true;
			}
			catch (InvalidOperationException) { return false; }
		}

		private void AdjustPoolSize()
		{
			try
			{
				int manager = MgrSettings.Instance.RegistrationPoolSize;
				// Only positive values that differ from the current size are applied. Errors are
				// swallowed so the timer keeps firing.
				if (manager > 0 && manager != poolSize)
				{
					Interlocked.Exchange(ref poolSize, manager);
					if (ServerLog.DebugLogging)
						ServerLog.LogDebug($"Pool size: {poolSize}");
					_slots.SetLimit(poolSize);
				}
			}
			catch { }
		}

		public void Start()
		{
			if (_isRunning) return;

			ServerLog.LogMessage("Starting...");

			_isRunning = true;
			_cts = new CancellationTokenSource();

			if (_slots == null)
				_slots = new AdjustableLimiter(poolSize);

			// Re-reads the pool size after 5 s and then every 60 s.
			_timer = new Timer(_ =>
			{
				AdjustPoolSize();
			}, null, TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(60));

			AdjustPoolSize();

			// A BlockingCollection cannot accept items again after CompleteAdding, so a restart
			// needs a new one.
			if (_keys == null || _keys.IsAddingCompleted)
				_keys = new BlockingCollection<string>(new ConcurrentQueue<string>());

			_consumerThread = new Thread(ProcessQueue) { IsBackground = true, Name = "RegistrationQueue::Consumer" };
			_consumerThread.Start();
		}

		public void Stop()
		{
			if (!_isRunning) return;

			ServerLog.LogMessage("Stopping..");

			_isRunning = false;

			// Cancel comes before CompleteAdding so the consumer stops even while it waits for a
			// slot.
			try { _cts?.Cancel(); }
			catch { }

			_keys?.CompleteAdding();
			// The wait is capped at 5 s. Running tasks are not awaited.
			if (_consumerThread?.IsAlive ?? false)
				_consumerThread.Join(5000);
			_consumerThread = null;

			_cts?.Dispose();
			_cts = null;

			_runningTasks.Clear();
			_pending.Clear();
			_slots?.Dispose();
			_slots = null;

			ServerLog.LogMessage("Stopped.");
		}

		private void ProcessQueue()
		{
			ServerLog.LogMessage("Started.");

			CancellationToken ct = _cts.Token;

			try
			{
				foreach (string item in _keys.GetConsumingEnumerable(ct))
				{
					ct.ThrowIfCancellationRequested();

					// Blocks until a slot is free, so at most poolSize registrations run at once.
					// The task's finally returns the slot.
					_slots.Wait(ct);

					var itemTask = Task.Factory.StartNew(k =>
					{
						try
						{
							RegistrationJobRoutine((string)k, ct);
						}
						finally
						{
							_slots.Release();
							_runningTasks.TryRemove(Task.CurrentId ?? 0, out var _);
						}
					}, item, ct, TaskCreationOptions.DenyChildAttach, TaskScheduler.Default);
					_runningTasks.TryAdd(itemTask.Id, itemTask);
				}
			}
			catch (OperationCanceledException) { }
			finally { ServerLog.LogMessage("Stopped."); }
		}

		private void RegistrationJobRoutine(string key, CancellationToken token)
		{
			try
			{
				if (!_pending.TryGetValue(key, out var item))
					return;

				if (ServerLog.DebugLogging)
				{
					ServerLog.LogDebug(Level.VERBOSE, $"Registration queue items pending: {_pending.Count}");
					ServerLog.LogDebug(Level.VERBOSE, $"Running registration tasks: {_runningTasks.Count}");
					ServerLog.LogDebug($"Processing registration queue item: {item}");
				}

				token.ThrowIfCancellationRequested();

				RegisterWsClient(item, token);

				// A different instance means a newer item replaced this one during registration.
				// The key is queued again instead of being removed.
				if (_pending.TryGetValue(key, out RegistrationQueueItem arrivedLater))
				{
					if (!ReferenceEquals(arrivedLater, item))
						TryRequeue(key);
					else
						_pending.TryRemove(key, out _);
				}
			}
			catch (OperationCanceledException)
			{
				// The item stays pending and is retried. After Stop, TryRequeue refuses, and Stop
				// clears _pending.
				if (_pending.ContainsKey(key))
					TryRequeue(key);
			}
			catch (Exception ex)
			{
				ServerLog.LogException(ex);

				if (_pending.ContainsKey(key))
					TryRequeue(key);
			}
		}

		private void RegisterWsClient(RegistrationQueueItem item, CancellationToken token)
		{
			token.ThrowIfCancellationRequested();

			if (ServerLog.DebugLogging)
			{
				ServerLog.LogDebug($"Registering {item}");
			}

			switch (item.AgentType)
			{
				case AgentType.XTC: XtcAgentManager.RegisterWsClient(item.Host, item.SysInfo, item.AccessInfo, item.WsInfo, token); break;
				case AgentType.OBDEREN: ObderenAgentManager.RegisterWsClient(item.Host, item.SysInfo, item.AccessInfo, item.WsInfo, token); break;
				case AgentType.TZSAA: GaldaVioAgentManager.RegisterWsClient(item.Host, item.SysInfo, item.AccessInfo, item.WsInfo, token); break;
				// An unknown type only logs. The caller then treats the item as done and removes
				// it.
				default:
					ServerLog.LogWarning("({0}) Invalid agent type: {1}", item.Host, item.AgentType);
					break;
			}
		}

		#endregion
	}
}
