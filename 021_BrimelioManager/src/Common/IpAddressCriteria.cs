/*
 * Parses IPv4 criteria and tests addresses against them: a single address, a start-end range, or
 * an address with a subnet mask, each optionally negated. ParseCriteriaString first tries the
 * inherited trailing true/false form and takes the include flag from it. It then runs the range
 * regex on the remaining pattern. The start, end and mask it finds are stored as IPAddress values,
 * and start and end are also stored as Version values used for ordering. Matches picks a range,
 * subnet or exact comparison depending on which parts are present, then inverts the result for
 * excluded criteria.
 */
using System;
using System.Net;
using System.Text.RegularExpressions;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	[Serializable]
	public class IpAddressCriteria : StringCriteria, ICloneable
	{
		public static readonly Regex _rxIpV4Range = new Regex(
			@"(?<excluded>! ?|not ?)?" +
			@"(?<pattern>(?<start_ip>\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})" +
			@"-?(?<end_ip>\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})?[,;]?[ \t]*" +
			@"(?<mask>\d{1,3}\.\d{1,3}\.\d{1,3}\.\d{1,3})?)",
			RegexOptions.Compiled | RegexOptions.IgnoreCase);

		public Version StartIpAsVersion { get; protected set; }
		public Version EndIpAsVersion { get; protected set; }

		public IPAddress StartIp { get; protected set; }
		public IPAddress EndIp { get; protected set; }
		public IPAddress SubnetMask { get; protected set; }

		public IpAddressCriteria() : base() { }
		public IpAddressCriteria(string criteriaString) : base(criteriaString) { }

		/// <summary>
		/// Because this does nothing, setting Include or BasePattern on this class leaves RxMatch
		/// and CriteriaString as they were parsed.
		/// </summary>
		protected override void UpdateCriteria() {
			// Do nothing. Everything can be done in ParseCriteria as long as this
			// does not hide or modify criteria.
		}

		public override bool ParseCriteriaString(string criteriaString) {

			if(!criteriaString.IsEmpty()) {
				Match m = _rxPatternWithBool.Match(criteriaString);
				if (m.Success) {
					{
						bool boolTest = false;
						if(bool.TryParse(m.Groups["bool"].Value.Trim(), out boolTest)) {
							include = boolTest;
						}
					}

					// Only the pattern group of the outer match is re-matched here. The include
					// flag comes from the boolean suffix above and from the excluded group of this
					// second match.
					this.RxMatch = IpAddressCriteria._rxIpV4Range.Match(m.Groups["pattern"].Value.Trim());
				} else {
					this.RxMatch = IpAddressCriteria._rxIpV4Range.Match(criteriaString);
				}
			} else {
				this.RxMatch = null;
			}

			if (this.IsValid) {
				// Backup check; the regex should have taken care of this.
				if ( !(this.RxMatch.Groups["excluded"].Value.Trim().IsEmpty()) ) {
					this.include = false;
				}
				this.basePattern = this.RxMatch.Groups["pattern"].Value.Trim();

				this.StartIpAsVersion = this.RxMatch.Groups["start_ip"].Value.Trim().ParseIpStringToVersion();
				this.EndIpAsVersion = this.RxMatch.Groups["end_ip"].Value.Trim().ParseIpStringToVersion();

				// StartIp is read by Matches only in the subnet branch, after StartIpAsVersion has
				// been checked, so both are filled together.
				if(StartIpAsVersion != null)
					this.StartIp = this.RxMatch.Groups["start_ip"].Value.Trim().ParseIPAddress();

				if(EndIpAsVersion != null)
					this.EndIp = this.RxMatch.Groups["end_ip"].Value.Trim().ParseIPAddress();

				this.SubnetMask = this.RxMatch.Groups["mask"].Value.Trim().ParseIPAddress();
			} else {
				this.basePattern = String.Empty;
				this.StartIpAsVersion = null;
				this.EndIpAsVersion = null;
			}

			return IsValid;
		}

		public bool Matches(IPAddress address) {
			bool match = false;

			if (IsValid) {
				Version ipVer = address.ToVersion();
				if(ipVer != null) {
					if (this.StartIpAsVersion != null) {
						if (this.EndIpAsVersion != null) {
							if(this.StartIpAsVersion <= this.EndIpAsVersion) {
								match = ( (ipVer >= this.StartIpAsVersion) && (ipVer <= this.EndIpAsVersion) );
							} else {
								match = ( (ipVer <= this.StartIpAsVersion) && (ipVer >= this.EndIpAsVersion) );
							}
						} else if((this.StartIpAsVersion.Revision == 0) && (this.SubnetMask != null))
						{
							// The subnet test applies only when there is no end address, a mask
							// was given and the start's Revision component is 0. Any other single
							// address must equal the value exactly.
							match = address.IsInSameSubnet(this.StartIp, this.SubnetMask);
						} else {
							match = (this.StartIpAsVersion == ipVer);
						}
					}

					// Exclusion is inverted only here, after a successful conversion. An address
					// whose Version form is null returns false even for an excluded criterion.
					return this.Excluded ? (!match) : (match);
				}
			}

			return match;
		}


		public override bool Matches(string value) {
			// Text that does not parse as an address never matches, whether the criterion is
			// excluded or not.
			IPAddress ipAddr = value.ParseIPAddress();
			return (  (ipAddr != null) &&  Matches(ipAddr) );
		}

		public override object Clone() {
			return new IpAddressCriteria(CriteriaString);
		}

		public override bool Equals(object obj) {
			return ((obj is IpAddressCriteria) && base.Equals(obj as IpAddressCriteria));
		}

		public static bool operator !=(IpAddressCriteria a, IpAddressCriteria b) {
			return !(a == b);
		}

		public static bool operator ==(IpAddressCriteria a, IpAddressCriteria b) {
			if(Object.ReferenceEquals(a, b)) return true;
			if(((object)a == null) || ((object)b)==null) return false;

			return a.Equals(b as IpAddressCriteria);
		}

		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// Returns null for empty input or when construction throws. A string that only fails to
		/// parse still yields an instance whose IsValid is false.
		/// </summary>
		public static new IpAddressCriteria Parse(string criteriaString) {
			try {
				if(!criteriaString.IsEmpty()) {
					return new IpAddressCriteria(criteriaString);
				}
			} catch(Exception) { }

			return null;
		}

		public static implicit operator string(IpAddressCriteria criteria) {
			return (criteria != null) ? criteria.CriteriaString : String.Empty;
		}

		public static implicit operator IpAddressCriteria(string criteriaString) {
			return new IpAddressCriteria(criteriaString);
		}
	}
}
