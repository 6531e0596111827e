/*
 * Read-only dialog that displays four template strings passed in through properties. Each setter
 * trims the value and turns null or whitespace into an empty string. When a setter is called from
 * another thread, it marshals the assignment onto the UI thread with Invoke. Each getter returns
 * the trimmed text of its box.
 */
namespace Brimelio.Manager.Plugins.Linux_v9_Plugin.TemplateInfo
{
    using System;
    using System.Windows.Forms;

    public partial class ObderenTemplateInfoForm : Form
    {
        #region Properties

        public string TemplateName
        {
            get
            {
                // Unlike the setter, the getter reads the text box directly, without marshalling.
                return templateNameTextBox.Text.Trim();
            }
            set
            {
                // Invoke runs the assignment synchronously on the UI thread, and the return keeps
                // the direct assignment below from also running on the calling thread.
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => { this.templateNameTextBox.Text = !string.IsNullOrWhiteSpace(value) ? value.Trim() : ""; }));
                    return;
                }
                
                templateNameTextBox.Text = !string.IsNullOrWhiteSpace(value)? value.Trim() : "";
            }
        }

        public string TemplateUuid
        {
            get
            {
                return templateUuidTextBox.Text.Trim();
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => { this.templateUuidTextBox.Text = !string.IsNullOrWhiteSpace(value) ? value.Trim() : ""; }));
                    return;
                }

                templateUuidTextBox.Text = !string.IsNullOrWhiteSpace(value) ? value.Trim() : "";
            }
        }

        public string TemplateManagerVersion
        {
            get
            {
                return templateManagerVersionTextBox.Text.Trim();
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => { this.templateManagerVersionTextBox.Text = !string.IsNullOrWhiteSpace(value) ? value.Trim() : ""; }));
                    return;
                }
                
                templateManagerVersionTextBox.Text = !string.IsNullOrWhiteSpace(value) ? value.Trim() : "";
            }
        }

        public string DateApplied
        {
            get
            {
                return dateAppliedTextBox.Text.Trim();
            }
            set
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new MethodInvoker(() => { this.dateAppliedTextBox.Text = !string.IsNullOrWhiteSpace(value) ? value.Trim() : ""; }));
                    return;
                }

                dateAppliedTextBox.Text = !string.IsNullOrWhiteSpace(value) ? value.Trim() : "";
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The text boxes are created here, so the properties can be set only after construction,
        /// as the object initializer in ObderenTemplateInfo does.
        /// </summary>
        public ObderenTemplateInfoForm()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void okButton_Click(object sender, EventArgs e)
        {
            // Only closes the dialog; nothing is saved, and disposal is left to the caller's using
            // block.
            this.Close();
        }

        #endregion
    }
}
