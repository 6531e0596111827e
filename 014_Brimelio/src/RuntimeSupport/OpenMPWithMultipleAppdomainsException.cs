/*
 * A serializable exception with a parameterless constructor and a protected serialization
 * constructor that rebuilds it from stored data.
 */
using System;
using System.Runtime.Serialization;


namespace RuntimeSupport
    {
    [Serializable]
    internal class OpenMPWithMultipleAppdomainsException : Exception
        {
        protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
            { }


        public OpenMPWithMultipleAppdomainsException()
            { }
        }
    }
