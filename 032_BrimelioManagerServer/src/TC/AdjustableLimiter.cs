using System;
using System.Threading;
using System.Threading.Tasks;

namespace Brimelio.Manager.Server.TC
{
    /// <summary>
    /// Provides a semaphore implementation with dynamically adjustable concurrency limits for managing concurrent access to resources.
    /// </summary>
    /// <remarks>
    /// AdjustableLimiter extends semaphore functionality by allowing the concurrency limit to be changed at runtime without recreating the underlying synchronization primitive. When the limit is increased, additional permits are released; when decreased, permits are acquired to reduce available concurrency. This class is useful for scenarios where resource access limits need to be dynamically tuned in response to changing workloads or system conditions.
    /// </remarks>
    public sealed class AdjustableLimiter
    {
        /// <summary>
        /// Maximum allowable limit supported by this limiter.
        /// </summary>
        public const int MaxLimit = 1000; // semaphore max

        private int _limit;
        /// <summary>
        /// Starts with no permits; the constructor releases initialLimit of them. MaxLimit caps the
        /// count, so releasing beyond it throws SemaphoreFullException.
        /// </summary>
        private readonly SemaphoreSlim _sem = new SemaphoreSlim(0, MaxLimit);
        /// <summary>
        /// Initializes a concurrency limiter that allows up to the specified number of concurrent operations.
        /// </summary>
        /// <param name="initialLimit">The maximum number of operations allowed to execute concurrently. Must be a positive integer.</param>
        public AdjustableLimiter(int initialLimit)
        {
            // Unlike SetLimit, this value is not clamped. Release throws
            // ArgumentOutOfRangeException for values below 1 and SemaphoreFullException for values
            // above MaxLimit.
            _limit = initialLimit;
            _sem.Release(initialLimit);
        }

        /// <summary>
        /// Blocks the calling thread until a semaphore slot is available or the wait operation is cancelled.
        /// </summary>
        /// <param name="ct">A cancellation token that can be used to cancel the wait operation.</param>
        public void Wait(CancellationToken ct = default) => _sem.Wait(ct);
                /// <summary>
        /// Waits asynchronously for a semaphore slot to become available.
        /// </summary>
        /// <param name="ct">A cancellation token that can be used to abort the wait operation.</param>
        /// <returns>A task that completes when a semaphore slot is acquired or the operation is cancelled.</returns>
        public Task WaitAsync(CancellationToken ct = default) => _sem.WaitAsync(ct);

        /// <summary>
        /// Releases one previously acquired semaphore slot.
        /// </summary>
        /// <remarks>
        /// Call Release only after a slot was acquired with Wait or WaitAsync.
        /// </remarks>
        public void Release() => _sem.Release();

        /// <summary>
        /// Sets the operational limit to the specified value, adjusting the internal semaphore accordingly.
        /// </summary>
        /// <param name="newLimit">The desired limit value. The value is clamped to the range [1, MaxLimit].</param>
        public void SetLimit(int newLimit)
        {
            int target = Math.Max(1, Math.Min(MaxLimit, newLimit));
            // The new limit is published before any permits are added or taken, so Limit can
            // already show the target while CurrentAvailable still reflects the old one.
            int oldLimit = Interlocked.Exchange(ref _limit, target);

            if (target > oldLimit)
            {
                // Add permits
                _sem.Release(target - oldLimit);
            }
            else if (target < oldLimit)
            {
                // Reduce usable concurrency by taking extra permits
                int toTake = oldLimit - target;
                for (int i = 0; i < toTake; i++)
                {
                    // Each Wait keeps a permit permanently, shrinking the pool by one; going from
                    // 10 to 4 takes 6 permits. While every permit is in use, this blocks the
                    // caller until holders call Release.
                    _sem.Wait(); // will block until an item frees, effectively reducing concurrency
                }
            }
        }

        /// <summary>
        /// Gets the number of semaphore slots currently available.
        /// </summary>
        public int CurrentAvailable => _sem.CurrentCount;

        /// <summary>
        /// Gets the current maximum value configured for this limit.
        /// </summary>
        public int Limit => _limit;

        /// <summary>
                /// Releases resources used by the current instance.
                /// </summary>
        public void Dispose() => _sem.Dispose();
    }
}
