/*
 * Two concrete XmlConfigControlBase controls: a check box that stores its state in the property as
 * a text boolean, and a labelled drop-down that lists the values of the enum named by the
 * property's TypeSubData. Each is built from an XPropProperty and takes its caption from the
 * property's descriptive fields. On Load each applies condition bindings and then connects its
 * widget to the property so that user changes write back. The check box writes back through a
 * CheckStateChanged handler, and the drop-down uses WinForms data binding on SelectedValue.
 */
using System;
using System.Windows.Forms;
using Brimelio.Manager.Logging;
using Brimelio.Manager.Plugins.XmlConfig;
using Brimelio.Manager.Toolkit;

namespace Brimelio.Manager.Plugins.XmlConfigPlugin
{
    namespace Console
    {
        public class XmlConfigCheckBox : XmlConfigControlBase
        {
            private System.ComponentModel.IContainer components = null;
            private System.Windows.Forms.CheckBox fieldCheckBox;

            [System.ComponentModel.Category("Appearance")]
            [System.ComponentModel.DefaultValue("Field")]
            public override string Text
            {
                get { return fieldCheckBox.Text; }
                set { fieldCheckBox.Text = value; }
            }

            [System.ComponentModel.Category("Data")]
            [System.ComponentModel.DefaultValue("")]
            public override string Value
            {
                // The check state is rendered through Common.ConfigBool.ToLowerString before being
                // stored in the property.
                get { return Common.ConfigBool.ToLowerString(fieldCheckBox.Checked); }
                set
                {
                    var b = false;

                    // Any string Boolean.TryParse rejects leaves b false, so "True" or "true"
                    // checks the box while "yes", "1", empty or null clear it.
                    Boolean.TryParse(value, out b);
                    fieldCheckBox.Checked = b;
                }
            }

            protected XmlConfigCheckBox() : base()
            {
                InitializeComponent();
            }

            public XmlConfigCheckBox(XPropProperty property)
                : this()
            {
                Property = property;
                // The caption prefers Description, then DisplayName, then Name, skipping values
                // that are null or only whitespace.
                if (!String.IsNullOrWhiteSpace(Property.Description))
                    Text = Property.Description;
                else if (!String.IsNullOrWhiteSpace(Property.DisplayName))
                    Text = Property.DisplayName;
                else
                    Text = Property.Name;
            }

            private void XmlConfigCheckBox_Load(object sender, EventArgs e)
            {
                SetBindings();
                // Runs after SetBindings, so the stored property value overrides any value a
                // condition set at load.
                Value = Property.Value;
                // Subscribed only after the initial value is set, so loading does not write that
                // value back to the property.
                fieldCheckBox.CheckStateChanged += XmlConfigCheckBox_CheckStateChanged;
            }

            private void XmlConfigCheckBox_CheckStateChanged(object sender, EventArgs e)
            {
                Property.Value = Value;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.fieldCheckBox = new System.Windows.Forms.CheckBox();
                this.SuspendLayout();
                // 
                // fieldCheckBox
                // 
                this.fieldCheckBox.AutoSize = true;
                this.fieldCheckBox.Location = new System.Drawing.Point(15, 7);
                this.fieldCheckBox.Name = "fieldCheckBox";
                this.fieldCheckBox.Size = new System.Drawing.Size(48, 17);
                this.fieldCheckBox.TabIndex = 0;
                this.fieldCheckBox.Text = "Field";
                this.fieldCheckBox.UseVisualStyleBackColor = true;
                // 
                // XmlConfigCheckBox
                // 
                this.Controls.Add(this.fieldCheckBox);
                this.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
                this.Name = "XmlConfigCheckBox";
                this.Size = new System.Drawing.Size(320, 30);
                this.Load += new System.EventHandler(this.XmlConfigCheckBox_Load);
                this.ResumeLayout(false);
                this.PerformLayout();
            }
        }

        public class XmlConfigComboField : XmlConfigControlBase
        {
            protected XPropEnum _enum;
            private System.ComponentModel.IContainer components = null;
            private System.Windows.Forms.Label fieldLabel;
            private System.Windows.Forms.ComboBox fieldComboBox;
            private System.Windows.Forms.TableLayoutPanel layoutPanel;

            public XPropEnum Enum
            {
                get { return _enum; }
                set { _enum = value; }
            }

            [System.ComponentModel.Category("Appearance")]
            [System.ComponentModel.DefaultValue("Field")]
            public string LabelText
            {
                get { return fieldLabel.Text; }
                // Appends a colon unless one is already there: "Port" becomes "Port:", and "Port:"
                // stays as is.
                set { fieldLabel.Text = value + (!value.EndsWith(":") ? ":" : ""); }
            }

            [System.ComponentModel.Category("Data")]
            [System.ComponentModel.DefaultValue("")]
            public override string Value
            {
                // The items are XPropEnumValue objects with ValueMember "Value", so this returns
                // the selected item's value, or null when nothing is selected or the value is not
                // a string.
                get { return fieldComboBox.SelectedValue as string; }
                set { fieldComboBox.SelectedValue = value; }
            }

            protected XmlConfigComboField() : base()
            {
                InitializeComponent();
            }

            public XmlConfigComboField(XPropProperty property)
                : this()
            {
                Property = property;
                LabelText = !property.DisplayName.IsEmpty() ? property.DisplayName : property.Name;

                // The cast to object makes this a plain reference null check; without a document
                // or a matching enum the combo stays empty.
                if (null != (object)Property.Document && Property.Document.Enums.ContainsKey(Property.TypeSubData))
                {
                    Enum = Property.Document.Enums[Property.TypeSubData];
                    fieldComboBox.DataSource = Enum.Fields.Values.ToList<XPropEnumValue>();
                    fieldComboBox.DisplayMember = "DisplayName";
                    fieldComboBox.ValueMember = "Value";
                }
            }

            private void XmlConfigComboField_Load(object sender, EventArgs e)
            {
                if (null != (object)Property.Document && Property.Document.Enums.ContainsKey(Property.TypeSubData))
                {
                    SetBindings();
                    // Binds the selection both ways to Property.Value, with formatting enabled,
                    // and pushes each change to the property as soon as the selection changes.
                    fieldComboBox.DataBindings.Add("SelectedValue", Property, "Value", true, DataSourceUpdateMode.OnPropertyChanged);
                }
            }

            public override bool ValidateField()
            {
                // Fails only when the property is flagged required and no item is selected; the
                // user is warned, focus moves to this control where possible, and false is
                // returned.
                if (Property.Required && null == fieldComboBox.SelectedValue)
                {
                    MessageBox.Show(this.FindForm(), string.Format("Please specify a valid value for {0}.", Property.DisplayName), string.Format("Invalid {0} Value", Property.DisplayName), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    if (this.CanFocus)
                        this.Focus();
                    else if (this.CanSelect)
                        this.Select();

                    return false;
                }
                return true;
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && (components != null))
                {
                    components.Dispose();
                }
                base.Dispose(disposing);
            }

            private void InitializeComponent()
            {
                this.fieldLabel = new System.Windows.Forms.Label();
                this.fieldComboBox = new System.Windows.Forms.ComboBox();
                this.layoutPanel = new System.Windows.Forms.TableLayoutPanel();
                this.layoutPanel.SuspendLayout();
                this.SuspendLayout();
                // 
                // fieldLabel
                // 
                this.fieldLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this.fieldLabel.AutoSize = true;
                this.fieldLabel.Location = new System.Drawing.Point(12, 8);
                this.fieldLabel.Margin = new System.Windows.Forms.Padding(12, 0, 3, 0);
                this.fieldLabel.Name = "fieldLabel";
                this.fieldLabel.Size = new System.Drawing.Size(63, 13);
                this.fieldLabel.TabIndex = 0;
                this.fieldLabel.Text = "Field Name:";
                this.fieldLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
                // 
                // fieldComboBox
                // 
                this.fieldComboBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this.fieldComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.fieldComboBox.FormattingEnabled = true;
                this.fieldComboBox.Location = new System.Drawing.Point(115, 4);
                this.fieldComboBox.Margin = new System.Windows.Forms.Padding(3, 3, 12, 3);
                this.fieldComboBox.Name = "fieldComboBox";
                this.fieldComboBox.Size = new System.Drawing.Size(193, 21);
                this.fieldComboBox.TabIndex = 3;
                // 
                // layoutPanel
                // 
                this.layoutPanel.ColumnCount = 2;
                this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 35F));
                this.layoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 65F));
                this.layoutPanel.Controls.Add(this.fieldLabel, 0, 0);
                this.layoutPanel.Controls.Add(this.fieldComboBox, 1, 0);
                this.layoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
                this.layoutPanel.Location = new System.Drawing.Point(0, 0);
                this.layoutPanel.Name = "layoutPanel";
                this.layoutPanel.RowCount = 1;
                this.layoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
                this.layoutPanel.Size = new System.Drawing.Size(320, 30);
                this.layoutPanel.TabIndex = 4;
                // 
                // XmlConfigComboField
                // 
                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                this.Controls.Add(this.layoutPanel);
                this.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
                this.Name = "XmlConfigComboField";
                this.Size = new System.Drawing.Size(320, 30);
                this.Load += new System.EventHandler(this.XmlConfigComboField_Load);
                this.layoutPanel.ResumeLayout(false);
                this.layoutPanel.PerformLayout();
                this.ResumeLayout(false);
            }
        }
    }
}
