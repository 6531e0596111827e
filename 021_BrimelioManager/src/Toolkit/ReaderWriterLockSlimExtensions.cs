using System;
using System.Threading;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// Takes a read or write lock for the span of a using block.
    /// </summary>
    public static class ReaderWriterLockSlimExtensions
    {
        public static IDisposable Read(this ReaderWriterLockSlim sync)
        {
            sync.EnterReadLock();
            return new Releaser(sync.ExitReadLock);
        }

        public static IDisposable Write(this ReaderWriterLockSlim sync)
        {
            sync.EnterWriteLock();
            return new Releaser(sync.ExitWriteLock);
        }

        private sealed class Releaser : IDisposable
        {
            private Action release;

            public Releaser(Action release)
            {
                this.release = release;
            }

            public void Dispose()
            {
                Interlocked.Exchange(ref release, null)?.Invoke();
            }
        }
    }
}
