using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Runs queued tasks on its own fixed set of background threads, so long blocking work doesn't
    /// take thread-pool threads. At most MaximumConcurrencyLevel tasks run at once.
    /// </summary>
    public class ThreadTaskScheduler : TaskScheduler, IDisposable
    {
        private readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
        private readonly List<Thread> _threads;

        public ThreadTaskScheduler(int threadCount)
        {
            if (threadCount < 1)
                threadCount = 1;
            _threads = Enumerable.Range(0, threadCount).Select(i =>
            {
                var thread = new Thread(Run) { IsBackground = true, Name = "ThreadTaskScheduler #" + i };
                thread.Start();
                return thread;
            }).ToList();
        }

        public override int MaximumConcurrencyLevel => _threads.Count;

        private void Run()
        {
            try
            {
                foreach (var task in _tasks.GetConsumingEnumerable())
                    TryExecuteTask(task);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        protected override void QueueTask(Task task)
        {
            _tasks.Add(task);
        }

        /// <summary>
        /// Inline only on one of this scheduler's own threads.
        /// </summary>
        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            return _threads.Contains(Thread.CurrentThread) && TryExecuteTask(task);
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            return _tasks.ToArray();
        }

        public void Dispose()
        {
            _tasks.CompleteAdding();
        }
    }
}
