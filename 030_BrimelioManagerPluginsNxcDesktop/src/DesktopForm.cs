/*
 * Backs a desktop-properties dialog: callers set the public properties, show the form, then read
 * Valid and the properties back. Most properties read and write the controls directly. Wallpaper
 * and color are kept in fields so they survive until the load handler fills the wallpaper list
 * from a wallpapers folder under the remote share. Choosing a list entry, importing a JPEG or
 * picking a color updates the preview box, and the mode radio buttons enable or disable the
 * taskbar and icon options to match the chosen mode. Theme display names are mapped to stored
 * values through a dictionary built in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Globalization;

using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;


namespace Brimelio.Manager.Plugins.NxcDesktopPlugin
{
	public partial class DesktopForm : Form
	{
		private TabControl tab;
		private TabPage tabLnF;
		private Label label1;
		private ListBox lbBg;
		private PictureBox pbPreview;
		private Button bOk;
		private Button bCancel;
		private Button bImport;
		private Button bColor;
		private Label label2;
		private ComboBox cbPosition;
		private ComboBox cbTheme;
		private Label label3;
		private TabPage tabDesktop;
		private RadioButton rbXDM;
		private RadioButton rbTBT;
		private RadioButton rbKiosk;
		private RadioButton rbWBT;
		private RadioButton rbFull;
		private PictureBox pictureBox1;
		private GroupBox gbTaskbar;
		private GroupBox groupBox1;
		private ComboBox cbHotKeys;
		private Label label4;
		private CheckBox cbOnTop;
		private CheckBox cbVirtualDesk;
		private CheckBox cbShowClock;
		private CheckBox cbAutoHide;
		private GroupBox gbDesktop;
		private CheckBox cbPermWrite;
		private CheckBox cbUserPart;
		private CheckBox cbExplorer;
		private CheckBox cbIUSB;
		private CheckBox cbIConnMgr;
		private CheckBox cbICtrlPanel;
		private Label label5;
		private ComboBox cbTBPos;

		/// <summary>
		/// Wallpaper selected.
		/// </summary>
		string _selectedBg = "Default";
		/// <summary>
		/// Color selected.
		/// </summary>
		string _selectedColor = "3a/6e/a5";

		/// <summary>
		/// Valid Configuration.
		/// </summary>
		bool _valid = false;

		/// <summary>
		///  Images location.
		/// </summary>
		DirectoryInfo _dir;

		/// <summary>
		/// Link UI to desktop.ini
		/// </summary>
		Dictionary<string, string> _themeMap;

		public DesktopForm()
		{
			InitializeComponent();

			// BuildThemeMap must run after InitializeComponent because it fills cbTheme, which
			// exists only once the designer code has created it.
			BuildThemeMap();
		}

		/// <summary>
		/// Rebuilds the wallpaper list from two fixed entries plus the name of each .jpg in the
		/// share's wallpapers folder; called on load and after an import.
		/// </summary>
		private void RefreshBgList()
		{
			RemotingClient rc = RemotingClient.Instance;

			// Refresh list
			lbBg.Items.Clear();
			// "None" and "Default" are added after every Clear, so the list is never empty even
			// without a share; the selection handler treats both by name rather than as files.
			lbBg.Items.Add("None");
			lbBg.Items.Add("Default");
			if (rc.Share_Exists())
			{
				// _dir is assigned only here and only when the share exists; the selection and
				// import handlers skip file work while it is null.
				_dir = new DirectoryInfo(Path.Combine(rc.Share_GetIpUncPath(),@"wallpapers"));
				if (_dir.Exists)
				{
					FileInfo[] files = _dir.GetFiles("*.jpg");
					foreach (FileInfo fi in files)
					{
						lbBg.Items.Add(fi.Name); 
					}
				}
			}
			// Reselects the remembered wallpaper, which raises lbBg_SelectedIndexChanged and loads
			// the preview. If the name isn't in the list the selection clears and the handler
			// returns early.
			lbBg.SelectedItem = _selectedBg;

			// Refresh preview
			pbPreview.BackColor = GetSelectedColor();
		}

		private void BuildThemeMap()
		{
			// Themes
			_themeMap = new Dictionary<string,string>();
			_themeMap.Add("10ZiG 9","10ZiG");
			_themeMap.Add("10ZiG Dark","LookXP-BOS");
			_themeMap.Add("XP Style Blue","LookXP-WXPBlue");
			cbTheme.Items.Clear();
			foreach (KeyValuePair<string,string> pair in _themeMap)
			{
				cbTheme.Items.Add(pair.Key);
			}
		}


		/// <summary>
		/// Parses _selectedColor as three slash-separated hex bytes, e.g. "3a/6e/a5" gives R=58,
		/// G=110, B=165; any other number of parts falls back to white, and a part that isn't hex
		/// makes int.Parse throw.
		/// </summary>
		private Color GetSelectedColor()
		{
			int R = 255;
			int G = 255;
			int B = 255;

			string[] parts = _selectedColor.Split('/');
			if (parts.Length == 3)
			{
				R = int.Parse(parts[0], NumberStyles.HexNumber);
				G = int.Parse(parts[1], NumberStyles.HexNumber);
				B = int.Parse(parts[2], NumberStyles.HexNumber);
			}
			// Alpha is fixed at 255 so the preview background is opaque.
			return Color.FromArgb(255, R, G, B);
		}


		/// <summary>
		/// Path to the Jpeg picture relative to the PXES share.
		/// </summary>
		public string Wallpaper
		{
			// Backed by the field rather than lbBg, because the list is only filled on load; a
			// value set before showing the dialog is selected then.
			get { return (string)_selectedBg; }
			set { _selectedBg = value; }
		}

		/// <summary>
		/// Image position: Center, Tile or Strech.
		/// </summary>
		public string WpPosition
		{
			// Returns null when nothing is selected; setting a value that isn't one of the three
			// items clears the selection.
			get { return (string)cbPosition.SelectedItem; }
			set { cbPosition.SelectedItem = value; }
		}

		/// <summary>
		/// Selected color coded in hex string like 3a/6e/a5.
		/// </summary>
		public string BgColor
		{
			get { return (string)_selectedColor; }
			set { _selectedColor = value; }
		}

		/// <summary>
		/// Selected theme path.
		/// </summary>
		public string Theme
		{
			// Translates the displayed name back through _themeMap, so the lookup needs a current
			// selection whose key is in the map.
			get { return (string)_themeMap[(string)cbTheme.SelectedItem]; }
			set
			{
				// Searches by value because callers pass the stored theme value, not the display
				// name; a value with no match leaves the selection unchanged.
				foreach (KeyValuePair<string,string> pair in _themeMap)
				{
					if (pair.Value.Equals(value))
					{
						ConsoleLog.LogMessage("++"+pair.Value+"="+value);
						cbTheme.SelectedItem = pair.Key;
					}
				}
			}
		}

		/// <summary>
		/// Terminal mode.
		/// </summary>
		public string Mode
		{
			// Full, Kiosk, Kiosk2, TBT, XDM
			get
			{
				// The radio buttons map to stored strings by this table: WBT returns "Kiosk" and
				// Kiosk returns "Kiosk2"; with none checked it falls back to "Full".
				if (rbFull.Checked) return "Full";
				else if (rbWBT.Checked) return "Kiosk";
				else if (rbKiosk.Checked) return "Kiosk2";
				else if (rbTBT.Checked) return "TBT";
				else if (rbXDM.Checked) return "XDM";
				else return "Full";
			}
			set
			{
				// An unrecognised value leaves the current radio choice unchanged. Checking a
				// button that wasn't checked fires its CheckedChanged handler, which updates which
				// options are enabled.
				if (value.Equals("Full")) rbFull.Checked = true;
				else if (value.Equals("Kiosk")) rbWBT.Checked = true;
				else if (value.Equals("Kiosk2")) rbKiosk.Checked = true;
				else if (value.Equals("TBT")) rbTBT.Checked = true;
				else if (value.Equals("XDM")) rbXDM.Checked = true;
			}
		}

		/// <summary>
		/// Auto-Hide tasbar in full desktop mode.
		/// </summary>
		public bool AutoHide
		{
			get { return cbAutoHide.Checked; }
			set { cbAutoHide.Checked = value; }
		}

		/// <summary>
		/// Show virtual desktops on taskbar in full desktop mode.
		/// </summary>
		public bool VirtualDesktop
		{
			get { return cbVirtualDesk.Checked; }
			set { cbVirtualDesk.Checked = value; }
		}

		/// <summary>
		/// Show clock on taskbar in full desktop mode.
		/// </summary>
		public bool ShowClock
		{
			get { return cbShowClock.Checked; }
			set { cbShowClock.Checked = value; }
		}

		/// <summary>
		/// Taskbar always on top of other windows in full desktop mode.
		/// </summary>
		public bool AlwaysOnTop
		{
			get { return cbOnTop.Checked; }
			set { cbOnTop.Checked = value; }
		}

		/// <summary>
		/// Top / Bottom
		/// </summary>
		public string TaskbarPosition
		{
			get { return (string)cbTBPos.SelectedItem; }
			set { cbTBPos.SelectedItem = value; }
		}

		/// <summary>
		/// Control Panel Icon on Desktop
		/// </summary>
		public bool ControlPanelIcon
		{
			get { return cbICtrlPanel.Checked; }
			set { cbICtrlPanel.Checked = value; }
		}

		/// <summary>
		/// Connection Manager Icon on Desktop
		/// </summary>
		public bool ConnMgrIcon
		{
			get { return cbIConnMgr.Checked; }
			set { cbIConnMgr.Checked = value; }
		}

		/// <summary>
		/// USB Devices on Desktop
		/// </summary>
		public bool USBDevices
		{
			get { return cbIUSB.Checked; }
			set { cbIUSB.Checked = value; }
		}

		public bool ShowExplorer
		{
			get { return cbExplorer.Checked; }
			set { cbExplorer.Checked = value; }
		}

		public bool ShowUserPartition
		{
			get { return cbUserPart.Checked; }
			set { cbUserPart.Checked = value; }
		}

		public bool PermitWrite
		{
			get { return cbPermWrite.Checked; }
			set { cbPermWrite.Checked = value; }
		}

		public int HotKeys
		{
			// Index into the five cbHotKeys entries; -1 means no selection.
			get { return cbHotKeys.SelectedIndex; }
			set { cbHotKeys.SelectedIndex = value; }
		}

		/// <summary>
		/// When dialog is closed, return true if OK was pressed, else false.
		/// </summary>
		public bool Valid
		{
			// Set true by bOk_Click and false by bCancel_Click, so callers read it after the
			// dialog closes to decide whether to apply the properties.
			get { return _valid; }
			set { _valid = value; }
		}

		/// <summary>
		/// Select new image.
		/// </summary>
		void lbBg_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Clearing the list or selecting a missing name raises the event with no selection;
			// returning here keeps _selectedBg unchanged.
			if (lbBg.SelectedItem == null)
			{
				return;
			}
			_selectedBg = (string)lbBg.SelectedItem;
			try
			{
				if (_selectedBg.Equals("Default"))
				{
					// "Default" shows the designer's initial image; "None" clears the image so the
					// chosen color shows as the background.
					pbPreview.Image = pbPreview.InitialImage;
				}
				else if (_selectedBg.Equals("None"))
				{
					pbPreview.Image = null;
					pbPreview.BackColor = GetSelectedColor();
				}
				else if (_dir != null)
				{
					// Any other entry is a file name in _dir; a load failure is caught and logged,
					// leaving the previous preview in place.
					pbPreview.Image = Image.FromFile(_dir.FullName+"\\"+(string)lbBg.SelectedItem);
				}
			}
			catch (Exception ex)
			{
				ConsoleLog.LogException(ex, false);
			}
		}

		/// <summary>
		/// Valid changes.
		/// </summary>
		void bOk_Click(object sender, EventArgs e)
		{
			_valid = true;
			// Setting DialogResult ends ShowDialog for the caller, which then reads Valid and the
			// properties.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Ignore changes and close dialog.
		/// </summary>
		void bCancel_Click(object sender, EventArgs e)
		{
			_valid = false;
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		void DisplayForm_Load(object sender, EventArgs e)
		{
			RefreshBgList();
		}

		/// <summary>
		/// Browse and copy new wallpaper to share directory.
		/// </summary>
		void bImport_Click(object sender, EventArgs e)
		{
			// Copies the chosen JPEG into the share's wallpapers folder, overwriting a file of the
			// same name, then rebuilds the list so it appears.
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Multiselect = false;
			ofd.RestoreDirectory = true;
			ofd.Filter = "Jpeg Pictures (*.jpg)|*.jpg";
			if (ofd.ShowDialog() == DialogResult.OK)
			{
				try
				{
					FileInfo fi = new FileInfo(ofd.FileName);
					// Without a share _dir is null and nothing is copied, but the list is still
					// refreshed.
					if (_dir != null)
					{
						fi.CopyTo(_dir.FullName+"\\"+fi.Name, true);
					}
				}
				catch (Exception ex)
				{
					ConsoleLog.LogException(ex, false);
				}
				RefreshBgList();
			}
		}

		/// <summary>
		/// Browse and select a color.
		/// </summary>
		void bColor_Click(object sender, EventArgs e)
		{
			ColorDialog cd = new ColorDialog();
			cd.SolidColorOnly = true;
			cd.Color = GetSelectedColor();
			if (cd.ShowDialog() == DialogResult.OK)
			{
				// Stores each channel as two uppercase hex digits, e.g. R=58 gives "3A", matching
				// the format GetSelectedColor parses.
				_selectedColor = cd.Color.R.ToString("X2")+"/"+cd.Color.G.ToString("X2")+"/"+cd.Color.B.ToString("X2");
				pbPreview.BackColor = GetSelectedColor();
			}
		}

		/// <summary>
		/// Enable / Disable checkbox for desktop features.
		/// </summary>
		void LockDesktopOptions(string mode)
		{
			// Full enables every taskbar and icon option, Kiosk leaves only USB devices and
			// explorer popup enabled, and Kiosk2, TBT and XDM disable them all. Only Enabled
			// changes, so the properties still report the checked state of disabled boxes. An
			// unknown mode changes nothing.
			if (mode == "Full")
			{
				cbAutoHide.Enabled = true;
				cbShowClock.Enabled = true;
				cbVirtualDesk.Enabled = true;
				cbOnTop.Enabled = true;
				cbTBPos.Enabled = true;
				cbICtrlPanel.Enabled = true;
				cbIConnMgr.Enabled = true;
				cbIUSB.Enabled = true;
				cbExplorer.Enabled = true;
				cbUserPart.Enabled = true;
				cbPermWrite.Enabled = true;
			}
			else if (mode == "Kiosk")
			{
				cbAutoHide.Enabled = false;
				cbShowClock.Enabled = false;
				cbVirtualDesk.Enabled = false;
				cbOnTop.Enabled = false;
				cbTBPos.Enabled = false;
				cbICtrlPanel.Enabled = false;
				cbIConnMgr.Enabled = false;
				cbIUSB.Enabled = true;
				cbExplorer.Enabled = true;
				cbUserPart.Enabled = false;
				cbPermWrite.Enabled = false;
			}
			else if (mode == "Kiosk2")
			{
				cbAutoHide.Enabled = false;
				cbShowClock.Enabled = false;
				cbVirtualDesk.Enabled = false;
				cbOnTop.Enabled = false;
				cbTBPos.Enabled = false;
				cbICtrlPanel.Enabled = false;
				cbIConnMgr.Enabled = false;
				cbIUSB.Enabled = false;
				cbExplorer.Enabled = false;
				cbUserPart.Enabled = false;
				cbPermWrite.Enabled = false;
			}
			else if (mode == "TBT")
			{
				cbAutoHide.Enabled = false;
				cbShowClock.Enabled = false;
				cbVirtualDesk.Enabled = false;
				cbOnTop.Enabled = false;
				cbTBPos.Enabled = false;
				cbICtrlPanel.Enabled = false;
				cbIConnMgr.Enabled = false;
				cbIUSB.Enabled = false;
				cbExplorer.Enabled = false;
				cbUserPart.Enabled = false;
				cbPermWrite.Enabled = false;
			}
			else if (mode == "XDM")
			{
				cbAutoHide.Enabled = false;
				cbShowClock.Enabled = false;
				cbVirtualDesk.Enabled = false;
				cbOnTop.Enabled = false;
				cbTBPos.Enabled = false;
				cbICtrlPanel.Enabled = false;
				cbIConnMgr.Enabled = false;
				cbIUSB.Enabled = false;
				cbExplorer.Enabled = false;
				cbUserPart.Enabled = false;
				cbPermWrite.Enabled = false;
			}
		}

		/// <summary>
		/// Runs on any change of the checked state, without testing whether the button became
		/// checked.
		/// </summary>
		void rbFull_CheckedChanged(object sender, EventArgs e)
		{
			LockDesktopOptions("Full");
		}

		void rbWBT_CheckedChanged(object sender, EventArgs e)
		{
			LockDesktopOptions("Kiosk");
		}

		void rbKiosk_CheckedChanged(object sender, EventArgs e)
		{
			LockDesktopOptions("Kiosk2");
		}

		void rbTBT_CheckedChanged(object sender, EventArgs e)
		{
			LockDesktopOptions("TBT");
		}

		void rbXDM_CheckedChanged(object sender, EventArgs e)
		{
			LockDesktopOptions("XDM");
		}
	}
}
