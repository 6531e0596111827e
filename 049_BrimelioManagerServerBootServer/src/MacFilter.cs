/*
 * Keeps an allow-list of MAC addresses. Add, Remove and Clear change the list under a lock on it
 * and log each change, and IsAllowed returns true only for an address on the list.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Brimelio.Manager.Logging;

namespace Brimelio.Manager.Server.BootServer
{
	public class MacFilter
	{
		#region Members
		private List<PhysicalAddress> _addressList = new List<PhysicalAddress>();
		#endregion

		public MacFilter()
		{
		}

		#region Public Methods
		public void Clear()
		{
			lock (_addressList)
			{
				_addressList.Clear();
				BootServerLog.LogMessage("MAC filter list cleared.");
			}
		}
		
		public void Add(PhysicalAddress address)
		{
			lock (_addressList)
			{
				// Null and PhysicalAddress.None are ignored, an address already on the list is not
				// added a second time, and new addresses go to the front.
				if (address == null || address == PhysicalAddress.None) return;

				if (!_addressList.Contains(address))
				{
					_addressList.Insert(0, address);
					BootServerLog.LogMessage("Added MAC '{0}'.", address);
				}
			}
		}
		
		public void Remove(PhysicalAddress address)
		{
			lock (_addressList)
			{
				if (address == null || address == PhysicalAddress.None) return;

				if (_addressList.Contains(address))
				{
					_addressList.Remove(address);
					BootServerLog.LogMessage("Removed MAC '{0}'.", address);
				}
			}
		}
		
		public bool IsAllowed(PhysicalAddress address)
		{
			// Null and None always give false.
			if (address == null || address == PhysicalAddress.None) return false;

			return _addressList.Contains(address);
		}
		#endregion
		
	}
}
