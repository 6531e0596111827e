/*
 * An ApplicationException subtype that adds a settable ClientId string to the usual message and
 * inner exception, with a protected constructor for standard serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Brimelio.Manager.Common
{
    public class IdLockedException : ApplicationException
    {
        public string ClientId { get; set; }

        public IdLockedException() : base() { }
        public IdLockedException(string message) : base(message) { }
        public IdLockedException(string message, Exception inner) : base(message, inner) { }
        protected IdLockedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
