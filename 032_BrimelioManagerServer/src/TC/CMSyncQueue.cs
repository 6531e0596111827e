using System;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
using Brimelio.Manager.Logger;
using Brimelio.Manager.Common;
using Brimelio.Manager.Server.Data;

namespace Brimelio.Manager.Server.TC
{
	/// <summary>
	/// Handles Thin Client Client Manager configuration synchronization requests. Inserts them into a queue and KEEPS
	/// only 1 instance of each ID in the queue. Ie. Each client can only have its config fetched once at a time.
	/// </summary>
	public class CMSyncQueue
	{
		/// <summary>
		/// Time to wait for a config-sync thread to abort cleanly before aborting it.
		/// </summary>
		private const int THREAD_TIMEOUT = 30000;

		/// <summary>
		/// Max number of threads to run concurrently.
		/// </summary>
		private const int POOL_SIZE = 12;

		/// <summary>
		/// Singleton instance.
		/// </summary>
		private static CMSyncQueue _instance = null;

		/// <summary>
		/// When set this instructs the thread loop to exit clean.
		/// </summary>
		static ManualResetEvent _stopEvent = new ManualResetEvent(false);

		/// <summary>
		/// The loop runs while this is true.
		/// </summary>
		bool _bRun;

		/// <summary>
		/// The queue containing client-ids to process.
		/// </summary>
		static Queue<string> _queue = new Queue<string>();

		/// <summary>
		/// When set this notifies the main thread to process its queue if it is idling.
		/// </summary>
		static AutoResetEvent _queuedEvent = new AutoResetEvent(false);

		/// <summary>
		/// Active threads will be placed here to be aborted when the service stops.
		/// </summary>
		static List<Thread> _jobThreads = null;

		/// <summary>
		/// A config-sync thread finishing triggers this event. This allows the main thread to stop waiting for this
		/// event and to begin processing items in its queue.
		/// </summary>
		static AutoResetEvent _threadFreed = new AutoResetEvent(false);

		/// <summary>
		/// Main thread.
		/// </summary>
		Thread _thread;

		/// <summary>
		/// Constructor.
		/// </summary>
		private CMSyncQueue()
		{
		}

		/// <summary>
		/// Singleton accessor.
		/// </summary>
		/// <returns>CMSynQueue instance.</returns>
		public static CMSyncQueue GetInstance()
		{
			if (_instance == null)
			{
				// This check is not locked, so two threads calling it at the same time could each
				// create an instance.
				_instance = new CMSyncQueue();
			}

			return _instance;
		}

		/// <summary>
		/// Insert a client-id into the queue.
		/// </summary>
		/// <param name="id">Client-id to insert.</param>
		public void Add(string id)
		{
			// Locking the queue keeps the Contains check and the Enqueue together, so an id cannot
			// be queued twice.
			lock (_queue)
			{
				if (!_queue.Contains(id))
				{
					_queue.Enqueue(id);
					_queuedEvent.Set();
				}
			}
		}

		/// <summary>
		/// Starts the main processing thread.
		/// </summary>
		/// <returns></returns>
		public bool Start()
		{
			_bRun = true;

			try
			{
				// Starts a new main thread only if none is running; calling Start twice does not
				// create a second loop.
				if ((_thread == null) || (!_thread.IsAlive))
				{
					ServerLog.LogMessage("Starting...");
					_thread = new Thread(new ThreadStart(SyncQueueProcess));
					_thread.Start();
				}

				return true;
			}
			catch (Exception e)
			{
				ServerLog.LogException(e);
			}

			return false;
		}

		/// <summary>
		/// Stops the main processing thread.
		/// </summary>
		/// <returns></returns>
		public bool Stop()
		{
			_bRun = false;

			try
			{
				if ((_thread != null) && (_thread.IsAlive))
				{
					ServerLog.LogMessage("Stopping...");

					if ((_thread != null) && (_thread.ThreadState != ThreadState.Stopped))
					{
						// Waits up to THREAD_TIMEOUT (30 s) for the loop to notice that _bRun is
						// false, which it does within one 500 ms wait, before aborting.
						if (!_thread.Join(THREAD_TIMEOUT))
						{
							_thread.Abort();
							_thread.Join();
						}
					}
				}

				return true;
			}
			catch (Exception e)
			{
				ServerLog.LogException(e);
			}

			return false;
		}

		/// <summary>
		/// Main thread loop.
		/// </summary>
		private void SyncQueueProcess()
		{
			ThinClient client = null;
			string strId;
			int iRet = WaitHandle.WaitTimeout;
			int worker, io;

			io = worker = 0;

			ServerLog.LogMessage("Started.");

			try
			{
				_jobThreads = new List<Thread>();

				//This is the main processing loop. The loop should finish cleanly if it encounters a
				//ThreadAbortException and will otherwise not produce one.
				while (_bRun)
				{
					//Wait for one of 3 things to happen before processing
					//1. The service has received a stop request.
					//2. A config-sync request has been queued. Or another has modified the queue.
					//3. A config-sync job process has finished and freed a job thread.
					iRet = WaitHandle.WaitAny(new WaitHandle[] { _stopEvent, _queuedEvent, _threadFreed }, 500);

					//The service has received a stop request. Exit the service.
					if (iRet == 0)
					{
						//Abort all running config-sync job threads.
						lock (_jobThreads)
						{
							for (int t = 0; t < _jobThreads.Count; t++) 
							{
								_jobThreads[t].Abort();
							}
							break;
						}
					}

					//Queue modified.
					if (_queue.Count > 0)
					{
						//Inspect the .NET thread-pool allocation to see how many job-request(s) can optimaly be started.
						ThreadPool.GetAvailableThreads(out worker, out io);

						//Check job-thread pool size and an available thread in the .NET thread-pool.
						if ((POOL_SIZE >= _jobThreads.Count) && (worker > 0))
						{
							// Peek rather than Dequeue keeps the id in the queue while the client
							// is looked up, so Add will not queue the same id again meanwhile.
							strId = _queue.Peek();
							
							//wait for it to be 'unlocked'
							for (int i = 0; i < 10; i++)
							{
								if ((client = DAOThinClient.Get(strId)) != null)
								{
									break;
								}

								Thread.Sleep(1000);
							}
							
							lock (_queue)
							{
								// Removes the id only after the lookup, so a request for it made
								// after this point queues a new fetch.
								_queue.Dequeue();
							}
							
							//Starting config-sync job.
							ThreadPool.QueueUserWorkItem(new WaitCallback(GetConfig), client);
						}
					}
				}

				ServerLog.LogMessage("Stopped.");
			}
			catch (ThreadAbortException)
			{
				ServerLog.LogWarning("Aborted");
			}
			catch (Exception e)
			{
				ServerLog.LogException(e);
			}
		}

		/// <summary>
		/// Thread-pool job. Called from ThreadPool.QueueUserWorkItem.
		/// </summary>
		/// <param name="state">ThinClient instance.</param>
		private void GetConfig(object state)
		{
			//If the config-sync job starts running then it is 'popped' from the queue which can have other
			//config-sync job requests inserted into it.

			ThinClient client = state as ThinClient;

			if (client != null)
			{
				try
				{
					//Add thread to config-sync job-thread list.
					lock (_jobThreads)
					{
						// Registering lets a stop request abort this job; the finally block
						// removes it again.
						_jobThreads.Add(Thread.CurrentThread);
					}

					ServerLog.LogMessage("Retrieving configuration for '" + client.Name + "'(" + client.Id + ")");

					//LINUX
					if (client.Platform == ThinClientPlatform.LINUX)
					{
						if (client.Agent == AgentType.SSHObderen)
						{
							ObderenAgentManager.GetConfig( client.Id );
						}
						else
						{
							CMAgentManager.GetLinuxConfig(client.Id);
						}
					}

					//WINDOWS CE
					else if (client.Platform == ThinClientPlatform.WindowsMobile)
					{
						CMAgentManager.GetWinCEConfig(client.Id);
					}
				}
				catch (ThreadAbortException)
				{
					ServerLog.LogWarning("Aborted");
				}
				catch (Exception e)
				{
					if (e.GetType() == typeof(IdLockedException))
					{
						// A locked id is dropped without logging, but the finally block still
						// frees the slot and wakes the main loop.
						return;
					}

					ServerLog.LogMessage("Error retrieving configuration for '" + client.Name + "'(" + client.Id + ") - " + e.Message);
				}
				finally
				{
					//Remove thread from config-sync job-thread list and signal the MAIN thread to
					//check its work queue.
					lock (_jobThreads)
					{
						_jobThreads.Remove(Thread.CurrentThread);
					}

					// Wakes the main loop so it can start the next queued id without waiting for
					// its timeout.
					_threadFreed.Set();
				}
			}
		}
	}
}
