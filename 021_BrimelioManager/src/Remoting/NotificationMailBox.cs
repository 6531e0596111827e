/*
 * Keeps a process-wide mailbox of console notifications. Each refresh or update call stamps the
 * matching entry with the current local time, and ToJson serializes the whole record. One
 * Lazy-created instance and one static lock guard every read and write. Reset swaps in a fresh
 * empty record.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Brimelio.Manager.Common;
namespace Brimelio.Manager.Remoting
{
    [Serializable]
    public class NotificationMailBoxData
    {
        /// <summary>
        /// The timestamps are strings in yyyy-MM-dd HH:mm:ss.fff form and stay empty until the
        /// matching notification is first raised.
        /// </summary>
        public string RefreshConsoleClientsViewTimestamp { get; set; }
        public string RefreshConsoleJobsTimestamp { get; set; }
        public string NotifyConsoleJobsUpdateTimestamp { get; set; }
        public List<ThinClientOperation> NotifyConsoleJobsUpdateList { get; set; }

        public NotificationMailBoxData()
        {
            RefreshConsoleClientsViewTimestamp = string.Empty;
            RefreshConsoleJobsTimestamp= string.Empty;
            NotifyConsoleJobsUpdateTimestamp = string.Empty;
            NotifyConsoleJobsUpdateList = new List<ThinClientOperation>();  
        }
    }
    
    public sealed class NotificationMailBox
    {
        private NotificationMailBoxData _data;

        /// <summary>
        /// Lazy's default thread-safe mode builds the single instance exactly once, on first
        /// access.
        /// </summary>
        private static readonly Lazy<NotificationMailBox> _instance = new Lazy<NotificationMailBox>(() => new NotificationMailBox());
        private static readonly object _lock = new object();
        
        public static NotificationMailBox Instance => _instance.Value;

        private NotificationMailBox()
        {
            _data = new NotificationMailBoxData();
        }

        public string ToJson() 
        { 
            lock (_lock)
            {
                // Serializing under the lock keeps a concurrent update from changing the record
                // partway through, so the JSON shows one consistent state.
                return JsonConvert.SerializeObject(_data);
            }
        }

        public void RefreshConsoleClientsView()
        {
            lock (_lock)
            {
                _data.RefreshConsoleClientsViewTimestamp = GetTimestamp();
            }
        }

        public void RefreshConsoleJobs()
        {
            lock (_lock)
            {
                _data.RefreshConsoleJobsTimestamp = GetTimestamp();
            }
        }

        public void UpdateJobsUpdateOperationList(List<ThinClientOperation> list)
        {
            if (list != null)
            {
                lock (_lock)
                {
                    // Copies the caller's list, so the caller's later changes do not reach the
                    // mailbox, and the list and its timestamp change together under one lock; a
                    // null list is ignored and leaves both unchanged.
                    _data.NotifyConsoleJobsUpdateList = new List<ThinClientOperation>(list);
                    _data.NotifyConsoleJobsUpdateTimestamp = GetTimestamp();
                }
            }
        }

        public void Reset()
        {
            lock (_lock)
            {
                // Replaces the whole record rather than clearing fields, so every timestamp
                // returns to empty and the job list becomes a new empty list.
                _data = new NotificationMailBoxData();
            }
        }

        private string GetTimestamp()
        {
            // Local time with millisecond precision; two notifications in the same millisecond get
            // the same timestamp.
            return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
    }
}
