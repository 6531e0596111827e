/*
 * Holds one operation queued for a thin client: the target client, the operation type and its
 * parameters, its status, time, error code and message, and the user who started it. Status and
 * Error share one field. A status whose number is above 4 is kept in error while the stored status
 * drops to QUEUED, and Status and StatusText report that number back. Equals, the == operator and
 * hashing use Id alone, while MemberwiseEquals compares the displayed fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
    [Serializable]
    public class ThinClientOperation : IEquatable<ThinClientOperation>
    {
        private string tcId = "";
        private string tcName = "";
        private string tcIp = "";
        private int id;
        private ThinClientOperationType type;
        private List<String> parameters;
        private ThinClientOperationStatus status;
        private string time = "";
        /// <summary>
        /// Besides error codes, this field also carries any status value above 4 written through
        /// Status.
        /// </summary>
        private int error;
        /// <summary>
        /// Starting at "" matters because MemberwiseEquals calls Message.Equals on this instance.
        /// </summary>
        private string message = "";

        public int Id
        {
            get => id;
            set => id = value;
        }

        public string RootUuidString { get; set; }

        public string ThinClientId
        {
            get => tcId;
            set => tcId = value;
        }

        public string ThinClientName
        {
            get => tcName;
            set => tcName = value;
        }

        public string ThinClientIp
        {
            get => tcIp;
            set => tcIp = value;
        }

        public ThinClientOperationType Type
        {
            get => type;
            set => type = value;
        }

        public List<String> Parameters
        {
            get => parameters;
            set => parameters = value;
        }

        public string Description => EnumHelper.GetDisplayName(type);

        public ThinClientOperationStatus Status
        {
            // Example: setting Status to a value whose number is 6 stores status = QUEUED and
            // error = 6, and this getter then returns (ThinClientOperationStatus)6.
            get { return (error > 4) ? (ThinClientOperationStatus) error : status; }
            set
            {
                if ((int) value > 4)
                {
                    status = ThinClientOperationStatus.QUEUED;
                    error = (int) value;
                }
                else
                {
                    // A value of 4 or less leaves error unchanged, so if error is still above 4
                    // the getter keeps reporting the earlier value.
                    status = value;
                }
            }
        }

        public string StatusText => (error > 4) ? EnumHelper.GetDisplayName((ThinClientOperationStatus) error) : EnumHelper.GetDisplayName(status);

        public string Time
        {
            get => time;
            set => time = value;
        }

        /// <summary>
        /// An empty or unparseable Time gives new DateTime(), the year-1 minimum, instead of an
        /// exception.
        /// </summary>
        public DateTime DateTime => DateTime.TryParse(time, out var dateTime) ? dateTime : new DateTime();

        public string UserSidString { get; set; }

        public string Username { get; set; }

        public int Error
        {
            get => error;
            set => error = value;
        }

        public string Message
        {
            get => message;
            set => message = value;
        }

        /// <summary>
        /// Reads the status field, not the Status property. An operation whose above-4 status was
        /// stored as QUEUED therefore still counts as cancellable when its type is one of the three
        /// FW_UPGRADE kinds.
        /// </summary>
        public bool IsCancellable => (type == ThinClientOperationType.FW_UPGRADE ||
                                      type == ThinClientOperationType.FW_UPGRADE_DEFERRABLE ||
                                      type == ThinClientOperationType.FW_UPGRADE_USE_PEER) &&
                                     (status == ThinClientOperationStatus.QUEUED ||
                                      status == ThinClientOperationStatus.PENDING);

        /// <summary>
        /// When both sides have an empty id, name or IP, that field matches. Otherwise id and name
        /// match ignoring case and the IP must match exactly. Parameters, RootUuidString,
        /// UserSidString and Username are not compared.
        /// </summary>
        public bool MemberwiseEquals(ThinClientOperation other)
        {
            if (other == null) return false;

            return  (Id == other.Id) &&
                    ((ThinClientId.IsEmpty() && other.ThinClientId.IsEmpty()) || ThinClientId.EqualsIgnoreCase(other.ThinClientId)) &&
                    ((ThinClientName.IsEmpty() && other.ThinClientName.IsEmpty()) || ThinClientName.EqualsIgnoreCase(other.ThinClientName)) &&
                    ((ThinClientIp.IsEmpty() && other.ThinClientIp.IsEmpty()) || ThinClientIp.Equals(other.ThinClientIp)) &&
                    (Type == other.Type) &&
                    (Status == other.Status) &&
                    (IsCancellable == other.IsCancellable) &&
                    (Time == other.Time) &&
                    (Error == other.Error) &&
                    (Message.Equals(other.Message))
                ;
        }

        public override bool Equals(object obj)
        {
            return obj is ThinClientOperation && Equals(obj as ThinClientOperation);
        }

        public bool Equals(ThinClientOperation other)
        {
            if (other == null) return false;
            // Only Id decides, so two copies of one operation with different statuses are equal;
            // MemberwiseEquals is the check that sees those differences.
            return (Id == other.Id);
        }

        public static bool operator==(ThinClientOperation a, ThinClientOperation b)
        {
            // Casting to object makes the reference and null tests skip this operator, which
            // avoids recursion.
            if ((object) a == (object) b) return true;
            return ((object) a != null && (object) b != null) && (a.Equals(b));
        }

        public static bool operator!=(ThinClientOperation a, ThinClientOperation b)
        {
            return !(a == b);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}
