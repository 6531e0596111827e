using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Newtonsoft.Json;
using System.IO.Compression;
using Microsoft.Win32;
using Brimelio.Manager.Toolkit;

namespace WelneLor {
	public partial class MainWindow : Window, System.Windows.Markup.IComponentConnector {
		// CC GUI Callbacks
		private void AcceptCcSettings() {
			// Give the current Central Controller address combo box item list to Brimelio Settings.
			List<string> itemList = ccWcAddressCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
			// The grouping above keeps only entries that occur exactly once, so a value listed
			// twice is dropped entirely rather than reduced to one copy. This check then puts the
			// current address back at the end if that happened or if it was never listed.
			if (!itemList.Contains(telveVia.CcWcAddress)) {
				itemList.Add(telveVia.CcWcAddress);
			}

			// The history has to be assigned before CcSaveSettings so that the saved settings
			// include it.
			telveVia.CcWcHistory = itemList.ToArray();

			// Give the current Central Controller manager host combo box item list to Brimelio Settings.
			itemList = ccManagerHostCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
			// The same rule applies here: a repeated host is removed, then the current host is
			// appended if it is missing.
			if (!itemList.Contains(telveVia.CcMgrHost)) {
				itemList.Add(telveVia.CcMgrHost);
			}

			telveVia.CcMgrHistory = itemList.ToArray();
			telveVia.CcSaveSettings();
			// The startup shortcut is refreshed after saving, so it is built from the settings
			// just stored.
			telveVia.CcCreateStartupFolderShortcut();

			// Workstation shortcuts are refreshed only when the workstation is installed.
			if (telveVia.WcIsInstalled) {
				// Update the Workstation shortcuts.
				telveVia.WcCreateDesktopShortcut();
				telveVia.WcCreateStartupFolderShortcut();
			}
		}

		private void CcRestartButtonClick() {
			telveVia.CcRestartService();
		}
		// CC GUI Callbacks

		// WC GUI Callbacks
		private void AcceptWcSettings() {
			// Give the current Central Controller address combo box item list to Brimelio Settings.
			List<string> itemList = ccWcAddressCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
			if (!itemList.Contains(telveVia.CcWcAddress)) {
				itemList.Add(telveVia.CcWcAddress);
			}

			telveVia.CcWcHistory = itemList.ToArray();

			// Give the current Central Controller manager host combo box item list to Brimelio Settings.
			itemList = ccManagerHostCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
			if (!itemList.Contains(telveVia.CcMgrHost)) {
				itemList.Add(telveVia.CcMgrHost);
			}

			telveVia.CcMgrHistory = itemList.ToArray();
			telveVia.CcSaveSettings();
			telveVia.CcCreateStartupFolderShortcut();

			if (telveVia.WcIsInstalled) {
				// Update the Workstation shortcuts.
				telveVia.WcCreateDesktopShortcut();
				telveVia.WcCreateStartupFolderShortcut();
			}
		}

		private void CcServiceRestartButtonClick() {
			telveVia.CcRestartService();
		}

		private void WcAcceptSettings() {
			// Give the current Workstation manager host combo box item list to Brimelio Settings.
			List<string> itemList = wcManagerHostCombo.Items.Cast<string>().GroupBy(x => x).Where(x => x.Count() == 1).Select(x => x.Key).ToList();
			// Workstation hosts listed more than once are removed by the grouping, and the current
			// host is re-added here.
			if (!itemList.Contains(telveVia.WcMgrHost)) {
				itemList.Add(telveVia.WcMgrHost);
			}

			telveVia.WcMgrHistory = itemList.ToArray();
			telveVia.WcSaveSettings();
			// Both shortcuts are rebuilt after WcSaveSettings, so they use the saved values.
			telveVia.WcCreateDesktopShortcut();
			telveVia.WcCreateStartupFolderShortcut();
		}

		private void WcSetWcSitePort() {
			telveVia.WcSetSitePort();
		}

		private void WcRestartButtonClick() {
			telveVia.CcRestartService();
		}
		// WC GUI Callbacks

		private bool NetAdapterFilter(NetAdapter adapter) {
			// An adapter passes only when its Id exactly matches the selected adapter Id.
			return adapter.Id == telveVia.MsSelectedNetAdapterId;
		}
	}
}
