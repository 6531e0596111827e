/*
 * Lets the user edit DPMS standby, suspend and power-off timeouts, in minutes, in a modal dialog.
 * Assigning Settings creates three copies: the original for change detection, a working copy that
 * Apply writes into, and a scratch copy that holds the spinner values while power saving is off.
 * Load fills the spinners from the working copy. The checkbox enables the spinners and swaps their
 * values with the scratch copy. Apply or OK writes the spinners into the working copy, or zeros
 * when the box is clear. ValuesChanged then compares the working copy with the original.
 */
using System;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.DisplayConfig
{
public partial class ObderenDpmsSettingsForm : Form
{
	/// <summary>
	/// These defaults apply when power saving is switched on while all three remembered timeouts
	/// are zero: 10, 20 and 30 minutes.
	/// </summary>
	private const int STANDARD_STANDBY = 10;
	private const int STANDARD_SUSPEND = STANDARD_STANDBY * 2;
	private const int STANDARD_POWEROFF = STANDARD_STANDBY * 3;

	private DpmsSettings originalSettings = null;
	private DpmsSettings tempSettings = null;
	private DpmsSettings settings = null;

	public DpmsSettings Settings
	{
		get
		{
			return this.settings;
		}
		set
		{
			// A null value becomes a new DpmsSettings, so the handlers below can assume all three
			// copies exist.
			this.originalSettings = (value != null) ? value : new DpmsSettings();
			this.tempSettings = (DpmsSettings) this.originalSettings.Clone();
			this.settings = (DpmsSettings) this.originalSettings.Clone();
		}
	}

	public bool ValuesChanged
	{
		get
		{
			if (this.originalSettings != null)
			{
				return (this.settings == null) ||
					(!this.originalSettings.Equals(this.settings));
			}
			else
			{
				if (this.settings != null) {
					return true;
				}
				else {
					return false;
				}
			}
		}
	}

	protected ObderenDpmsSettingsForm() {
		InitializeComponent();
	}
	
	public ObderenDpmsSettingsForm(DisplayStatus status) : this() {
		this.Settings = new DpmsSettings(status);
	}
	
	public ObderenDpmsSettingsForm(DpmsSettings settings) : this() {
		this.Settings = settings;
	}

	private void DpmsSettingsForm_Load(object sender, EventArgs e)
	{
		if (this.settings != null)
		{
			// Each stored value must fall within the spinners' 0 to 600 range set in the designer,
			// because assigning Value outside that range throws.
			this.standbyNumericUpDown.Value = (decimal) this.settings.DpmsStandby;
			this.suspendNumericUpDown.Value = (decimal) this.settings.DpmsSuspend;
			this.poweroffNumericUpDown.Value = (decimal) this.settings.DpmsPoweroff;

			// Changing the box from clear to checked raises CheckedChanged, which enables the
			// spinners and refills them. When all values are zero, the box stays clear and the
			// spinners stay disabled as the designer left them.
			this.enableCheckBox.Checked = (this.settings.DpmsStandby > 0) ||
				(this.settings.DpmsSuspend > 0) || (this.settings.DpmsPoweroff > 0);
		}
	}

	private void enableCheckBox_CheckedChanged(object sender, EventArgs e)
	{
		this.standbyLabel.Enabled =
		this.standbyNumericUpDown.Enabled =
		this.standbyMinutesLabel.Enabled =
		this.suspendLabel.Enabled =
		this.suspendNumericUpDown.Enabled =
		this.suspendMinutesLabel.Enabled =
		this.poweroffLabel.Enabled =
		this.poweroffNumericUpDown.Enabled =
		this.poweroffMinutesLabel.Enabled =
		this.enableCheckBox.Checked;
		
		if (this.enableCheckBox.Checked)
		{
			// Example: unchecking at 5/10/15 stores 5/10/15 in the scratch copy, and rechecking
			// restores 5/10/15 rather than the 10/20/30 defaults.
			if ((this.tempSettings.DpmsStandby == 0) &&
				(this.tempSettings.DpmsSuspend == 0) &&
				(this.tempSettings.DpmsPoweroff == 0))
			{
				this.standbyNumericUpDown.Value = (decimal) STANDARD_STANDBY;
				this.suspendNumericUpDown.Value = (decimal) STANDARD_SUSPEND;
				this.poweroffNumericUpDown.Value = (decimal) STANDARD_POWEROFF;
			}
			else
			{
				this.standbyNumericUpDown.Value = (decimal) this.tempSettings.DpmsStandby;
				this.suspendNumericUpDown.Value = (decimal) this.tempSettings.DpmsSuspend;
				this.poweroffNumericUpDown.Value = (decimal) this.tempSettings.DpmsPoweroff;
			}
		}
		else
		{
			// Saving the spinner values before zeroing them is what lets a later recheck bring
			// them back.
			this.tempSettings.DpmsStandby = (int) this.standbyNumericUpDown.Value;
			this.tempSettings.DpmsSuspend = (int) this.suspendNumericUpDown.Value;
			this.tempSettings.DpmsPoweroff = (int) this.poweroffNumericUpDown.Value;

			this.standbyNumericUpDown.Value =
			this.suspendNumericUpDown.Value =
			this.poweroffNumericUpDown.Value = 0;
		}
	}

	private void applyButton_Click(object sender, EventArgs e)
	{
		// With the box clear, all three timeouts are stored as zero, which Load reads back as
		// power saving off.
		if (this.enableCheckBox.Checked)
		{
			this.Settings.DpmsStandby = (int) this.standbyNumericUpDown.Value;
			this.Settings.DpmsSuspend = (int) this.suspendNumericUpDown.Value;
			this.Settings.DpmsPoweroff = (int) this.poweroffNumericUpDown.Value;
		}
		else
		{
			this.Settings.DpmsStandby = 0;
			this.Settings.DpmsSuspend = 0;
			this.Settings.DpmsPoweroff = 0;
		}
	}

	private void okButton_Click(object sender, EventArgs e)
	{
		// OK reuses the Apply logic, and the button's DialogResult then closes the dialog with OK.
		this.applyButton_Click(null, null);
	}
}
}
