using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Console;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Toolkit;


namespace Brimelio.Manager.Plugins.Linux_v10_Plugin.KeyboardConfig
{
    public partial class ObderenKeyboardForm : Form
    {
        /// <summary>
        /// Snapshot of the parsed model list, shared by every dialog; it is taken when the form
        /// class is first used, so it reflects whatever the settings static constructor parsed.
        /// </summary>
        private static readonly List<ObderenKeyboardModel> _models = new List<ObderenKeyboardModel>(
            ObderenKeyboardSettings.ModelList.Values);

        private ObderenKeyboardSettings originalSettings = null;
        private ObderenKeyboardSettings settings = null;
        public ObderenKeyboardSettings Settings
        {
            get
            {
                return settings;
            }

            set
            {
                // A null value is replaced with defaults, so the dialog always has something to
                // edit. The working copy is a shallow clone, so Model and Layout are shared with
                // the original until ApplySettings assigns new ones.
                originalSettings = ( value != null ? value : new ObderenKeyboardSettings() );
                settings = (ObderenKeyboardSettings)originalSettings.Clone();
            }
        }

        /// <summary>
        /// True when the edited settings differ from the ones given to Settings. Comparison is by
        /// value through ObderenKeyboardSettings.Equals, so reselecting the same model and layout
        /// counts as unchanged.
        /// </summary>
        public bool ValuesChanged
        {
            get
            {
            if (null != originalSettings)
                    return (null == settings ? true : !(originalSettings.Equals(settings)));
                else
                    return (null != settings ? true : false);
            }
        }

        private void ApplySettings()
        {
            // Update all settings from the form
            settings.Model = modelComboBox.SelectedItem as ObderenKeyboardModel;
            // SelectedObject can be a top-level layout or a variant, because both are
            // ObderenKeyboardLayout. If nothing is selected, Layout becomes null.
            settings.Layout = layoutTreeListView.SelectedObject as ObderenKeyboardLayout;
        }

        public ObderenKeyboardForm()
        {
            InitializeComponent();

            Settings = new ObderenKeyboardSettings();

            layoutTreeListView.PrimarySortColumn = layoutNameOlvColumn;

            // The tree calls these for every row, and every row is an ObderenKeyboardLayout. Variants
            // never have variants of their own, so they show as leaves.
            layoutTreeListView.CanExpandGetter = delegate (Object x)
            {
                return (x as ObderenKeyboardLayout).Variants.Count > 0;
            };
            layoutTreeListView.ChildrenGetter = delegate (Object x)
            {
                return (x as ObderenKeyboardLayout).Variants.Values;
            };
        }

        private void ObderenKeyboardForm_Load(object sender, EventArgs e)
        {
            modelComboBox.DataSource = _models;
            modelComboBox.DisplayMember = "DisplayName";
            if ((null != settings) && (null != settings.Model))
            {
                modelComboBox.SelectedItem = settings.Model;
            }

            layoutTreeListView.SetObjects(ObderenKeyboardSettings.LayoutList.Values);
            layoutTreeListView.Sort();

            // A variant's parent row has to be expanded before the variant can be scrolled to and
            // selected. The lookup uses ParentName as a key in LayoutList, which must hold it for
            // any variant built by the parser.
            if ((null != settings) && (null != settings.Layout))
            {
                if (!settings.Layout.ParentName.IsEmpty())
                {
                    layoutTreeListView.Expand(ObderenKeyboardSettings.LayoutList[settings.Layout.ParentName]);
                }
                layoutTreeListView.EnsureModelVisible(settings.Layout);
                layoutTreeListView.SelectObject(settings.Layout, true);
            }
        }

        private void layoutTreeListView_SelectionChanged(object sender, EventArgs e)
        {
            if (layoutTreeListView.SelectedObject != null)
            {
                layoutTextBox.Text = (layoutTreeListView.SelectedObject as ObderenKeyboardLayout).DisplayName;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            ApplySettings();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
