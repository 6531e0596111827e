/*
 * Holds one thin client operation: an identity of client id, operation id, type and parameters,
 * plus result fields that can be set later. Equals, == and GetHashCode treat two operations as
 * equal on identity alone, with the client id compared without regard to case. MemberwiseEquals
 * also compares parameters and success. Conversion operators move data to and from
 * ThinClientOperation.
 */
using System;
using System.Linq;
using Brimelio.Manager.Common;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Server.TC
{
	/// <summary>
	/// Represents a thin client operation.
	/// </summary>
	public class MgrRPCOperation : IEquatable<MgrRPCOperation>
	{
		/// <summary>
		/// Identity properties can be set only through the constructors.
		/// </summary>
		public string TcId { get; private set; }
		public int OperationId { get; private set; }
		public ThinClientOperationType Type { get; private set; }
		public string[] Parameters { get; private set; }

		public string MessageInfo { get; set; }
		public string UserSidString { get; set; }
		public string Username { get; set; }
		public bool Success { get; set; }

		public MgrRPCOperation() { }

		public MgrRPCOperation(string tcid, int opId, ThinClientOperationType type, params string[] args) {
			TcId = tcid;
			OperationId = opId;
			Type = type;
			Parameters = args;
		}

		/// <summary>
		/// A null source leaves every property at its default; MessageInfo is not copied, and the
		/// parameter array reference is shared with the source.
		/// </summary>
		public MgrRPCOperation(MgrRPCOperation op) {
			if (op != null) {
				TcId = op.TcId;
				OperationId = op.OperationId;
				Type = op.Type;
				Parameters = op.Parameters;
				UserSidString = op.UserSidString;
				Username = op.Username;
				Success = op.Success;
			}
		}

		/// <summary>
		/// Parameters match when both are null or both hold the same strings in the same order;
		/// user name, SID and message are not compared.
		/// </summary>
		public bool MemberwiseEquals(MgrRPCOperation other)
		{
			if (other is null)
				return false;

			return this.TcId.EqualsIgnoreCase(other.TcId) &&
				this.OperationId == other.OperationId &&
				this.Type == other.Type &&
				(this.Parameters == null
					? other.Parameters == null
					: other.Parameters != null && this.Parameters.SequenceEqual(other.Parameters)) &&
				this.Success == other.Success;
		}

		public override bool Equals(object obj)
		{
			return (obj is MgrRPCOperation) && this.Equals(obj as MgrRPCOperation);
		}

		/// <summary>
		/// Parameters and result fields are ignored, so operations that differ only in their
		/// parameters count as equal.
		/// </summary>
		public bool Equals(MgrRPCOperation other)
		{
			if (other is null)
				return false;

			return this.TcId.EqualsIgnoreCase(other.TcId) &&
				this.OperationId == other.OperationId &&
				this.Type == other.Type;
		}

		public static bool operator ==(MgrRPCOperation a, MgrRPCOperation b)
		{
			// This branch also covers two nulls, which compare equal.
			if (ReferenceEquals(a, b)) {
				return true;
			}
			else if (a is null || b is null) {
				return false;
			}
			else {
				return a.Equals(b);
			}
		}

		public static bool operator !=(MgrRPCOperation a, MgrRPCOperation b)
		{
			return !(a == b);
		}

		/// <summary>
		/// The parameter list is copied into a new array, so later changes to the list do not reach
		/// the new operation.
		/// </summary>
		public static implicit operator MgrRPCOperation(ThinClientOperation tcOp)
		{
			if (tcOp is null)
				return null;
			else
				return new MgrRPCOperation(tcOp.ThinClientId, tcOp.Id, tcOp.Type, tcOp.Parameters.ToArray());
		}

		/// <summary>
		/// A null parameter array becomes an empty list.
		/// </summary>
		public static explicit operator ThinClientOperation(MgrRPCOperation op)
		{
			if (op is null)
				return null;

			return new ThinClientOperation {
				Id = op.OperationId,
				ThinClientId = op.TcId,
				Type = op.Type,
				Parameters = (op.Parameters ?? new string[0]).ToList()
			};
		}

		/// <summary>
		/// TcId is left out, so ids that differ only in case, which Equals treats as equal, still
		/// hash alike. For example, OperationId 2 gives 794 XOR the type hash, and unchecked lets
		/// large ids wrap instead of throwing.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked {
				return (OperationId * 397) ^ Type.GetHashCode();
			}
		}
	}
}
