/*
 * Holds an authorization code and its description as a serializable pair, with each property
 * tagged by a DbFieldName column name; values that IsEmpty reports as empty are stored as
 * string.Empty.
 */
using System;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Toolkit.CustomAttributes;

namespace Brimelio.Manager.Common
{
	[Serializable()]
	public class AuthorizationCode
	{
		[DbFieldName("code")]
		public string Code
		{
			get => code;
			set => code = value.IsEmpty() ? string.Empty : value;
		}

		[DbFieldName("description")]
		public string Description
		{
			get => description;
			set => description = value.IsEmpty() ? string.Empty : value;
		}

		protected string code = string.Empty;
		protected string description = string.Empty;

		/// <summary>
		/// Both arguments go through the property setters, so the same empty-value normalization
		/// applies at construction.
		/// </summary>
		public AuthorizationCode(string code = "", string description = "")
		{
			Code = code;
			Description = description;
		}
	}
}
