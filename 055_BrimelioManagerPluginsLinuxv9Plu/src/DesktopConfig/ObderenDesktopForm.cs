/*
 * Edits desktop settings in a tabbed dialog. The form keeps the settings it was given and works on
 * a clone of them, so changes stay off the caller's object until it reads Settings. On Load, most
 * controls are data-bound to that clone. The wallpaper list is built from JPEG files in the
 * share's "wallpapers" folder, and Import copies a file into that folder and then rebuilds the
 * list. OK copies the chosen wallpaper path into the clone and closes with DialogResult.OK. The
 * mode radio buttons write their Tag into DesktopMode and turn the dependent options on or off.
 */
using Brimelio.Manager.Client;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.DesktopConfig
{
    public partial class ObderenDesktopForm : Form
    {
        private bool valid;
        /// <summary>
        /// Set by UpdateWallpaperList only when the share exists. It is assigned before the
        /// folder's existence is checked, so it can be non-null while pointing at a missing folder.
        /// </summary>
        private DirectoryInfo wallpaperDir;
        /// <summary>
        /// originalSettings is kept as the baseline for ValuesChanged. settings is the working
        /// clone that bindings and handlers change.
        /// </summary>
        private ObderenDesktopSettings originalSettings, settings;

        public bool Valid
        {
            get { return valid; }
            set { valid = value; }
        }

        public ObderenDesktopSettings Settings
        {
            get { return settings; }
            // A null value becomes a fresh default object, so both fields are non-null after any
            // assignment. The getter returns the clone, not the object that was passed in.
            set
            {
                originalSettings = value ?? new ObderenDesktopSettings();
                settings = (ObderenDesktopSettings)originalSettings.Clone();
            }
        }

        public bool ValuesChanged
        {
            // Once the setter has run, both fields are non-null, so the result comes from
            // ObderenDesktopSettings.Equals. The null branches count a change whenever exactly one
            // side is null.
            get
            {
                if (originalSettings != null)
                {
                    if (settings != null)
                    {
                        return !originalSettings.Equals(settings);
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    if (settings != null)
                        return true;
                    else
                        return false;
                }
            }
        }

        #region Constructors

        public ObderenDesktopForm()
        {
            InitializeComponent();
            // Gives the form a non-null working copy even without arguments. The second
            // constructor then replaces it with the caller's settings.
            Settings = new ObderenDesktopSettings();
        }

        public ObderenDesktopForm(ObderenDesktopSettings settings)
            : this()
        {
            Settings = settings;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The wallpaper combo is not data-bound, so its SelectedValue (the item's PathValue, such
        /// as "/config/files/beach.jpg") is copied here. With no selection, the previous path is
        /// kept. The method returns true in every case.
        /// </summary>
        private bool ApplySettings()
        {
            if (wallpaperComboBox.SelectedValue != null)
                settings.WallpaperPath = (string)wallpaperComboBox.SelectedValue;
            return true;
        }

        private void UpdateWallpaperList()
        {
            RemotingClient client = RemotingClient.Instance;
            // The list starts from NewBindingList and may already contain entries. A file whose
            // name matches an existing DisplayName, ignoring case, is skipped.
            List<WallpaperListItem> items = WallpaperListItem.NewBindingList;

            try
            {
                if (client.Share_Exists())
                {
                    wallpaperDir = new DirectoryInfo(Path.Combine(client.Share_GetIpUncPath(), "wallpapers"));
                    if (wallpaperDir.Exists)
                    {
                        foreach (FileInfo fi in wallpaperDir.GetFiles("*.jpg"))
                        {
                            try
                            {
                                if (!items.Any(x => x.DisplayName.EqualsIgnoreCase(fi.Name)))
                                {
                                    // The full image is disposed right after a 256x192 thumbnail
                                    // is made, which matches the wallpaper picture box size. The
                                    // stored value is a "/config/files/" path, not the UNC path
                                    // that was read.
                                    using (Image full = Image.FromFile(fi.FullName))
                                        items.Add(new WallpaperListItem(fi.Name, "/config/files/" + fi.Name, full.GetThumbnailImage(256, 192, null, IntPtr.Zero)));
                                }
                            }
                            catch (Exception ex)
                            {
                                // A bad file is logged and skipped, so one unreadable image does
                                // not stop the rest of the list.
                                Log.LogException(ex, true, "(File: {0})", fi.FullName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogException(ex, true);
            }
            // Reached even when the share is missing or listing fails, so the combo is always
            // rebound, possibly to just the starting entries.
            wallpaperComboBox.DataSource = items;
            wallpaperComboBox.DisplayMember = "DisplayName";
            wallpaperComboBox.ValueMember = "PathValue";
        }

        #endregion

        #region Event Handlers

        private void ObderenDesktopForm_Load(object sender, EventArgs e)
        {
            themeComboBox.DataSource = ThemeListItem.BindingList;
            themeComboBox.DisplayMember = "DisplayName";
            themeComboBox.ValueMember = "Value";
            themeComboBox.DataBindings.Add("SelectedValue", settings, "Theme");
            // Runs once by hand before subscribing, so the sample shows the bound theme without
            // the handler firing while binding is being set up.
            themeComboBox_SelectedIndexChanged(null, null);
            themeComboBox.SelectedIndexChanged += themeComboBox_SelectedIndexChanged;

            UpdateWallpaperList();
            // Selecting the saved path before subscribing avoids a handler call during setup. The
            // manual call on the next line then shows its thumbnail and the background color.
            wallpaperComboBox.SelectedValue = settings.WallpaperPath;
            wallpaperComboBox_SelectedIndexChanged(null, null);
            wallpaperComboBox.SelectedIndexChanged += new EventHandler(wallpaperComboBox_SelectedIndexChanged);

            wallpaperPositionComboBox.DataSource = EnumHelper.GetBindingList<WallpaperPosition>();
            wallpaperPositionComboBox.DisplayMember = "Display";
            wallpaperPositionComboBox.ValueMember = "Value";
            wallpaperPositionComboBox.DataBindings.Add("SelectedValue", settings, "WallpaperPosition");

            // Checking a button raises CheckedChanged, which writes the mode back and updates
            // which controls are enabled. Full is already checked in the designer, so no event
            // fires for it, and every control stays enabled as designed.
            switch (settings.DesktopMode)
            {
                case DesktopMode.Full: fullRadioButton.Checked = true; break;
                case DesktopMode.Kiosk: wbtRadioButton.Checked = true; break;
                case DesktopMode.Kiosk2: kioskRadioButton.Checked = true; break;
            }

            hotkeysComboBox.DataSource = ObderenDesktopSettings.HotKeysList;
            // Bound by SelectedIndex, so HotKeys holds a position in HotKeysList rather than an
            // item.
            hotkeysComboBox.DataBindings.Add("SelectedIndex", settings, "HotKeys");

            autoHideCheckBox.DataBindings.Add("Checked", settings, "AutoHideTaskbar");
            virtualDeskCheckBox.DataBindings.Add("Checked", settings, "VirtualDesktop");
            onTopCheckBox.DataBindings.Add("Checked", settings, "TaskbarAlwaysOnTop");
            showClockCheckBox.DataBindings.Add("Checked", settings, "ShowClock");
            // The items are boxed TaskbarPosition values, so SelectedItem binds directly to the
            // enum property.
            taskbarPositionComboBox.DataSource = new ArrayList(Enum.GetValues(typeof(TaskbarPosition)));
            taskbarPositionComboBox.DataBindings.Add("SelectedItem", settings, "TaskbarPosition");

            controlPanelCheckBox.DataBindings.Add("Checked", settings, "ShowControlPanelIcon");
            connMgrCheckBox.DataBindings.Add("Checked", settings, "ShowConnMgrIcon");
            usbDevicesCheckBox.DataBindings.Add("Checked", settings, "ShowUsbDevices");
            popupHotplugCheckBox.DataBindings.Add("Checked", settings, "PopupHotplugDevices");
            userPartCheckBox.DataBindings.Add("Checked", settings, "ShowUserPartition");
            allowWriteCheckBox.DataBindings.Add("Checked", settings, "AllowLocalWrite");
        }

        private void themeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The sample image is shown unscaled, because the picture box keeps its default size
            // mode.
            themeSamplePictureBox.Image = (themeComboBox.SelectedItem as ThemeListItem).Sample;
        }

        private void wallpaperComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                var item = (WallpaperListItem)wallpaperComboBox.SelectedItem;
                if (item != null)
                {
                    wallpaperPictureBox.Image = item.Sample;
                }
                // The background color is applied to both picture boxes on every selection, so it
                // shows around the thumbnail too. Errors are logged but not rethrown.
                backgroundColorPictureBox.BackColor = wallpaperPictureBox.BackColor = settings.BackgroundColor;
            }
            catch (Exception ex)
            {
                ConsoleLog.LogException(ex, false);
            }
        }

        private void importWallpaperButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dlg = new OpenFileDialog() { Multiselect = false, RestoreDirectory = true, Filter = "JPEG Images (*.jpg)|*.jpg" })
            {
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        var fi = new FileInfo(dlg.FileName);
                        if (wallpaperDir != null && wallpaperDir.Exists)
                        {
                            // Overwrites a wallpaper that has the same file name. If the folder is
                            // missing, nothing is copied, but the list is still rebuilt.
                            fi.CopyTo(Path.Combine(wallpaperDir.FullName, fi.Name), true);
                        }
                    }
                    catch (Exception ex)
                    {
                        ConsoleLog.LogException(ex, false);
                    }
                    UpdateWallpaperList();
                }
            }
        }

        private void backgroundColorButton_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current color. On OK, the one chosen color goes to the
            // settings and to both preview boxes.
            using (ColorDialog dlg = new ColorDialog() { SolidColorOnly = true, Color = settings.BackgroundColor })
            {
                if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
                {
                    backgroundColorPictureBox.BackColor = settings.BackgroundColor = wallpaperPictureBox.BackColor = dlg.Color;
                }
            }
        }

        private void DesktopModeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            RadioButton radio = sender as RadioButton;
            // Each radio button's Tag holds its DesktopMode. The WBT button maps to Kiosk and the
            // Kiosk button maps to Kiosk2.
            settings.DesktopMode = (DesktopMode)radio.Tag;
            // Only Full mode enables the taskbar options and the control panel, connection manager
            // and user partition icons. For example, choosing WBT Mode (Kiosk) disables all of
            // them.
            autoHideCheckBox.Enabled = showClockCheckBox.Enabled = virtualDeskCheckBox.Enabled = onTopCheckBox.Enabled = taskbarPositionComboBox.Enabled = controlPanelCheckBox.Enabled = userPartCheckBox.Enabled = connMgrCheckBox.Enabled = (settings.DesktopMode == DesktopMode.Full);
            // The USB, hotplug and write options stay enabled in every mode.
            allowWriteCheckBox.Enabled = usbDevicesCheckBox.Enabled = popupHotplugCheckBox.Enabled = true;
        }

        #endregion
        private void okButton_Click(object sender, EventArgs e)
        {
            // The form closes only when ApplySettings succeeds. Cancel needs no handler, because
            // its DialogResult is set in the designer.
            if (ApplySettings())
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
        }
    }
}
