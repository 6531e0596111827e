using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using XtcRemoting;

namespace Brimelio.Manager.Console.Plugins.SolrizaPlugin
{
    partial class PoliciesPage
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.GroupBox policiesGroupBox;
		private Brimelio.Manager.Console.Controls.TriStateTreeView policyTreeView;
        private Button restoreDefaultsButton;
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.policiesGroupBox = new System.Windows.Forms.GroupBox();
			this.policyTreeView = new Brimelio.Manager.Console.Controls.TriStateTreeView();
			this.restoreDefaultsButton = new System.Windows.Forms.Button();
			this.policiesGroupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// policiesGroupBox
			// 
			this.policiesGroupBox.Controls.Add(this.policyTreeView);
			this.policiesGroupBox.Location = new System.Drawing.Point(4, 4);
			this.policiesGroupBox.Name = "policiesGroupBox";
			this.policiesGroupBox.Size = new System.Drawing.Size(387, 340);
			this.policiesGroupBox.TabIndex = 2;
			this.policiesGroupBox.TabStop = false;
			this.policiesGroupBox.Text = "Client Policies";
			// 
			// policyTreeView
			// 
			this.policyTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			this.policyTreeView.ImageIndex = 1;
			this.policyTreeView.Location = new System.Drawing.Point(3, 16);
			this.policyTreeView.Name = "policyTreeView";
			this.policyTreeView.SelectedImageIndex = 1;
			this.policyTreeView.Size = new System.Drawing.Size(381, 321);
			this.policyTreeView.TabIndex = 0;
			this.policyTreeView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.policyTreeView_MouseMove);
			// 
			// restoreDefaultsButton
			// 
			this.restoreDefaultsButton.Location = new System.Drawing.Point(290, 350);
			this.restoreDefaultsButton.Name = "restoreDefaultsButton";
			this.restoreDefaultsButton.Size = new System.Drawing.Size(97, 23);
			this.restoreDefaultsButton.TabIndex = 3;
			this.restoreDefaultsButton.Text = "Restore &Defaults";
			this.restoreDefaultsButton.UseVisualStyleBackColor = true;
			this.restoreDefaultsButton.Click += new System.EventHandler(this.restoreDefaultsButton_Click);
			// 
			// PoliciesPage
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.policiesGroupBox);
			this.Controls.Add(this.restoreDefaultsButton);
			this.Name = "PoliciesPage";
			this.policiesGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);

        }

        #endregion
    }
}
