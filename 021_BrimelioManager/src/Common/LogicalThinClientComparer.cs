/*
 * Compares two ThinClient objects field by field and treats them as equal only when every listed
 * field agrees. Text fields are compared ignoring case and the rest with ==. Two copies of the
 * same client that differ in any listed field are therefore unequal.
 */
using System;
using System.Collections.Generic;

using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Common
{
	public class LogicalThinClientComparer : IEqualityComparer<ThinClient>
	{
		public bool Equals(ThinClient x, ThinClient y) {
			if (Object.ReferenceEquals(x, y)) return true;
			// The case where both are null is caught by ReferenceEquals above, so the else branch
			// sees exactly one null and returns false.
			if ((x != null) && (y != null))
			{
				return  (x.Id.EqualsIgnoreCase(y.Id))
					 && (x.Name.EqualsIgnoreCase(y.Name))
					 && (x.Platform == y.Platform)
					 && (x.Model.EqualsIgnoreCase(y.Model))
					 && (x.AgentType == y.AgentType)
					 && (x.VersionString.EqualsIgnoreCase(y.VersionString))
					 && (x.GroupId == y.GroupId)
					 && (x.GroupName.EqualsIgnoreCase(y.GroupName))
					 && (x.TemplateName.EqualsIgnoreCase(y.TemplateName))
					 && (x.TemplateAppliedDate == y.TemplateAppliedDate)
					 && (x.ImageVersion.EqualsIgnoreCase(y.ImageVersion))
					 && (x.WindowsVersion == y.WindowsVersion)
					 && (x.DomainMembership == y.DomainMembership)
					 && (x.DomainName.EqualsIgnoreCase(y.DomainName))
					 && (x.EWFState == y.EWFState)
					 && (x.Authorized == y.Authorized)
					 && (x.FtTimestamp == y.FtTimestamp)
					 && (x.MAC.EqualsIgnoreCase(y.MAC))
					 && (x.IP.EqualsIgnoreCase(y.IP))
					 && (x.LastIP.EqualsIgnoreCase(y.LastIP))
					 && (x.IpEndPoint == y.IpEndPoint)
					 && (x.UsingWsRelay == y.UsingWsRelay)
					 && (x.WsAgentVersionString.EqualsIgnoreCase(y.WsAgentVersionString))
					 && (x.WLAN == y.WLAN)
					 && (x.HDDCap == y.HDDCap)
					 && (x.RAMCap == y.RAMCap)
					 && (x.PXERelayEnabled == y.PXERelayEnabled)
					 && (x.VNCPromptEnabled == y.VNCPromptEnabled)
					 && (x.RegistrationCode.EqualsIgnoreCase(y.RegistrationCode))
					 && (x.Tag.EqualsIgnoreCase(y.Tag))
					 && (x.Comment.EqualsIgnoreCase(y.Comment));
			}
			else return ( ( (object)x == null) || ( (object)y == null) ) ? false : true;
		}

		public int GetHashCode(ThinClient obj) {
			// Only Id and GroupId feed the hash, formatted as "{id, groupId}". Clients that share
			// both but differ elsewhere share a hash and are told apart by Equals. Null hashes to
			// 0.
			return (obj != null ? String.Format("{{{0}, {1}}}", obj.Id, obj.GroupId).GetHashCode() : 0);
		}
	}
}
