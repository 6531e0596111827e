using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace Brimelio.Manager.WebSetup
{
    public class Http2Dialog : Form
    {
        #region Private Variables

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button yes_btn;
        private System.Windows.Forms.Button no_btn;
        private System.Windows.Forms.TableLayoutPanel bottom_button_table;
        private System.Windows.Forms.Panel header_panel;
        private System.Windows.Forms.TableLayoutPanel center_table_layout;
        private System.Windows.Forms.TableLayoutPanel center_right_table_layout;
        private System.Windows.Forms.Label top_label;
        private System.Windows.Forms.Label bottom_label;
        private System.Windows.Forms.Label info_label;
        private System.Windows.Forms.LinkLabel cipher_link;
        private System.Windows.Forms.LinkLabel http2_link;
        private System.Windows.Forms.PictureBox dialog_picture_box;

        internal bool buttonClickResult = false;
        internal bool buttonPressed = false;
        private System.Windows.Forms.Label header_label;
        #endregion Private Variables
        internal Dropshadow shadow;

        #region Constructors

        public Http2Dialog(int posX = 0, int posY = 0)
        {
            this.InitializeComponent();
            this.Location = new Point(posX, posY);
        }
        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets or sets the value which indicates the pressed
        /// button.
        /// </summary>
        public bool ButtonClickResult
        {
            get { return this.buttonClickResult; }
            set { this.buttonClickResult = value; }
        }

        #endregion Public Properties

        #region Button Events

        /// <summary>
        /// Sets ButtonClickResult to true when the Yes
        /// button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void yes_btn_Click(object sender, EventArgs e)
        {
            this.ButtonClickResult = true;
            this.buttonPressed = true;
            this.Close();
        }

        private void no_btn_Click(object sender, EventArgs e)
        {
            this.ButtonClickResult = false;
            this.buttonPressed = true;
            this.Close();
        }

        #region Event Handler / Delegate Methods
        /// <summary>
        /// Restricts the user from closing the form
        /// without clicking a button first.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Http2Dialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!this.buttonPressed)
            {
                e.Cancel = true;
            }
        }
  
        #endregion Event Handler / Delegate Methods
        #endregion Button Events

        #region Overridden Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion Overridden Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Http2Dialog));
            yes_btn = new System.Windows.Forms.Button();
            no_btn = new System.Windows.Forms.Button();
            bottom_button_table = new System.Windows.Forms.TableLayoutPanel();
            header_panel = new System.Windows.Forms.Panel();
            header_label = new System.Windows.Forms.Label();
            center_table_layout = new System.Windows.Forms.TableLayoutPanel();
            center_right_table_layout = new System.Windows.Forms.TableLayoutPanel();
            top_label = new System.Windows.Forms.Label();
            bottom_label = new System.Windows.Forms.Label();
            info_label = new System.Windows.Forms.Label();
            cipher_link = new System.Windows.Forms.LinkLabel();
            http2_link = new System.Windows.Forms.LinkLabel();
            dialog_picture_box = new System.Windows.Forms.PictureBox();
            bottom_button_table.SuspendLayout();
            header_panel.SuspendLayout();
            center_table_layout.SuspendLayout();
            center_right_table_layout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(dialog_picture_box)).BeginInit();
            this.SuspendLayout();
            // 
            // yes_btn
            // 
            yes_btn.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            yes_btn.AutoSize = true;
            yes_btn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            yes_btn.BackColor = System.Drawing.SystemColors.ButtonFace;
            yes_btn.Location = new System.Drawing.Point(747, 13);
            yes_btn.Margin = new System.Windows.Forms.Padding(10, 10, 10, 10);
            yes_btn.Name = "yes_btn";
            yes_btn.Padding = new System.Windows.Forms.Padding(30, 0, 30, 0);
            yes_btn.Size = new System.Drawing.Size(107, 30);
            yes_btn.TabIndex = 2;
            yes_btn.Text = "Yes";
            yes_btn.UseVisualStyleBackColor = false;
            yes_btn.Click += new System.EventHandler(yes_btn_Click);
            // 
            // no_btn
            // 
            no_btn.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right));
            no_btn.AutoSize = true;
            no_btn.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            no_btn.BackColor = System.Drawing.SystemColors.ButtonFace;
            no_btn.Location = new System.Drawing.Point(874, 13);
            no_btn.Margin = new System.Windows.Forms.Padding(10, 10, 10, 10);
            no_btn.Name = "no_btn";
            no_btn.Padding = new System.Windows.Forms.Padding(30, 0, 30, 0);
            no_btn.Size = new System.Drawing.Size(99, 30);
            no_btn.TabIndex = 3;
            no_btn.Text = "No";
            no_btn.UseVisualStyleBackColor = false;
            no_btn.Click += new System.EventHandler(no_btn_Click);
            // 
            // bottom_button_table
            // 
            bottom_button_table.AutoSize = true;
            bottom_button_table.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            bottom_button_table.BackColor = System.Drawing.SystemColors.Control;
            bottom_button_table.ColumnCount = 3;
            bottom_button_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            bottom_button_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            bottom_button_table.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            bottom_button_table.Controls.Add(yes_btn, 1, 0);
            bottom_button_table.Controls.Add(no_btn, 2, 0);
            bottom_button_table.Dock = System.Windows.Forms.DockStyle.Bottom;
            bottom_button_table.Location = new System.Drawing.Point(0, 451);
            bottom_button_table.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            bottom_button_table.Name = "bottom_button_table";
            bottom_button_table.Padding = new System.Windows.Forms.Padding(0, 3, 25, 3);
            bottom_button_table.RowCount = 1;
            bottom_button_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            bottom_button_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            bottom_button_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            bottom_button_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            bottom_button_table.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 55F));
            bottom_button_table.Size = new System.Drawing.Size(1008, 56);
            bottom_button_table.TabIndex = 5;
            // 
            // header_panel
            // 
            header_panel.AutoSize = true;
            header_panel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            header_panel.BackColor = System.Drawing.SystemColors.ControlLight;
            header_panel.Controls.Add(header_label);
            header_panel.Dock = System.Windows.Forms.DockStyle.Top;
            header_panel.Location = new System.Drawing.Point(0, 0);
            header_panel.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            header_panel.Name = "header_panel";
            header_panel.Padding = new System.Windows.Forms.Padding(15, 15, 15, 15);
            header_panel.Size = new System.Drawing.Size(1008, 50);
            header_panel.TabIndex = 6;
            // 
            // header_label
            // 
            header_label.AutoSize = true;
            header_label.Dock = System.Windows.Forms.DockStyle.Fill;
            header_label.Location = new System.Drawing.Point(15, 15);
            header_label.Name = "header_label";
            header_label.Size = new System.Drawing.Size(175, 20);
            header_label.TabIndex = 1;
            header_label.Text = "HTTP/2 Cipher Warning";
            // 
            // center_table_layout
            // 
            center_table_layout.AutoSize = true;
            center_table_layout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            center_table_layout.ColumnCount = 2;
            center_table_layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            center_table_layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            center_table_layout.Controls.Add(center_right_table_layout, 1, 0);
            center_table_layout.Controls.Add(dialog_picture_box, 0, 0);
            center_table_layout.Dock = System.Windows.Forms.DockStyle.Fill;
            center_table_layout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            center_table_layout.Location = new System.Drawing.Point(0, 50);
            center_table_layout.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            center_table_layout.Name = "center_table_layout";
            center_table_layout.Padding = new System.Windows.Forms.Padding(15, 15, 15, 15);
            center_table_layout.RowCount = 1;
            center_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            center_table_layout.Size = new System.Drawing.Size(1008, 401);
            center_table_layout.TabIndex = 10;
            // 
            // center_right_table_layout
            // 
            center_right_table_layout.AutoSize = true;
            center_right_table_layout.ColumnCount = 1;
            center_right_table_layout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            center_right_table_layout.Controls.Add(top_label, 0, 0);
            center_right_table_layout.Controls.Add(bottom_label, 0, 4);
            center_right_table_layout.Controls.Add(info_label, 0, 1);
            center_right_table_layout.Controls.Add(cipher_link, 0, 3);
            center_right_table_layout.Controls.Add(http2_link, 0, 2);
            center_right_table_layout.Location = new System.Drawing.Point(118, 18);
            center_right_table_layout.Name = "center_right_table_layout";
            center_right_table_layout.RowCount = 5;
            center_right_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            center_right_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            center_right_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            center_right_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            center_right_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            center_right_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            center_right_table_layout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            center_right_table_layout.Size = new System.Drawing.Size(757, 240);
            center_right_table_layout.TabIndex = 0;
            // 
            // top_label
            // 
            top_label.AutoSize = true;
            top_label.Location = new System.Drawing.Point(0, 0);
            top_label.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            top_label.Name = "top_label";
            top_label.Padding = new System.Windows.Forms.Padding(15, 8, 15, 8);
            top_label.Size = new System.Drawing.Size(686, 56);
            top_label.TabIndex = 0;
            top_label.Text = "This machine is setup to utilze the latest HTTP/2 protocol. However, it was detected that the \r\nencryption cipher suite being used is not compliant with the HTTP/2 TLS specifications.\r\n";
            // 
            // bottom_label
            // 
            bottom_label.AutoSize = true;
            bottom_label.Location = new System.Drawing.Point(0, 204);
            bottom_label.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            bottom_label.Name = "bottom_label";
            bottom_label.Padding = new System.Windows.Forms.Padding(15, 8, 15, 8);
            bottom_label.Size = new System.Drawing.Size(579, 36);
            bottom_label.TabIndex = 7;
            bottom_label.Text = "Would you like the Web Console installer to enable these encryption ciphers?";
            // 
            // info_label
            // 
            info_label.AutoSize = true;
            info_label.Location = new System.Drawing.Point(0, 56);
            info_label.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            info_label.Name = "info_label";
            info_label.Padding = new System.Windows.Forms.Padding(15, 8, 15, 8);
            info_label.Size = new System.Drawing.Size(757, 76);
            info_label.TabIndex = 8;
            info_label.Text = resources.GetString("info_label.Text");
            // 
            // cipher_link
            // 
            cipher_link.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(105)))), ((int)(((byte)(37)))));
            cipher_link.AutoSize = true;
            cipher_link.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(105)))), ((int)(((byte)(37)))));
            cipher_link.Location = new System.Drawing.Point(0, 168);
            cipher_link.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            cipher_link.Name = "cipher_link";
            cipher_link.Padding = new System.Windows.Forms.Padding(15, 8, 15, 8);
            cipher_link.Size = new System.Drawing.Size(265, 36);
            cipher_link.TabIndex = 4;
            cipher_link.TabStop = true;
            cipher_link.Text = "Microsoft WIndows Cipher Suite";
            cipher_link.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            cipher_link.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(cipher_link_LinkClicked);
            // 
            // http2_link
            // 
            http2_link.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(105)))), ((int)(((byte)(37)))));
            http2_link.AutoSize = true;
            http2_link.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(105)))), ((int)(((byte)(37)))));
            http2_link.Location = new System.Drawing.Point(0, 132);
            http2_link.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            http2_link.Name = "http2_link";
            http2_link.Padding = new System.Windows.Forms.Padding(15, 8, 15, 8);
            http2_link.Size = new System.Drawing.Size(187, 36);
            http2_link.TabIndex = 1;
            http2_link.TabStop = true;
            http2_link.Text = "HTTP/2 Specification";
            http2_link.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(192)))), ((int)(((byte)(64)))), ((int)(((byte)(0)))));
            http2_link.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(http2_link_LinkClicked);
            // 
            // dialog_picture_box
            // 
            dialog_picture_box.Dock = System.Windows.Forms.DockStyle.Top;
            dialog_picture_box.Image = ((System.Drawing.Image)(resources.GetObject("dialog_picture_box.Image")));
            dialog_picture_box.ImageLocation = "";
            dialog_picture_box.InitialImage = ((System.Drawing.Image)(resources.GetObject("dialog_picture_box.InitialImage")));
            dialog_picture_box.Location = new System.Drawing.Point(15, 15);
            dialog_picture_box.Margin = new System.Windows.Forms.Padding(0, 0, 0, 0);
            dialog_picture_box.Name = "dialog_picture_box";
            dialog_picture_box.Size = new System.Drawing.Size(100, 100);
            dialog_picture_box.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            dialog_picture_box.TabIndex = 1;
            dialog_picture_box.TabStop = false;
            dialog_picture_box.WaitOnLoad = true;
            // 
            // Http2Dialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(1008, 507);
            this.ControlBox = false;
            this.Controls.Add(center_table_layout);
            this.Controls.Add(header_panel);
            this.Controls.Add(bottom_button_table);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Http2Dialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Http/2 Cipher Warning";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(Http2Dialog_FormClosing);
            this.Load += new System.EventHandler(Http2Dialog_Load);
            bottom_button_table.ResumeLayout(false);
            bottom_button_table.PerformLayout();
            header_panel.ResumeLayout(false);
            header_panel.PerformLayout();
            center_table_layout.ResumeLayout(false);
            center_table_layout.PerformLayout();
            center_right_table_layout.ResumeLayout(false);
            center_right_table_layout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(dialog_picture_box)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private void http2_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            http2_link.LinkVisited = true;
            Process.Start("http://httpwg.org/specs/rfc7540.html#BadCipherSuites");
        }

        private void cipher_link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            cipher_link.LinkVisited = true;
            Process.Start("https://support.microsoft.com/en-us/help/4032720/how-to-deploy-custom-cipher-suite-ordering-in-windows-server-2016");
        }

        private void Http2Dialog_Load(object sender, EventArgs e)
        {
            //Create drop shadow on new form generation
            shadow = new Dropshadow(this)
            {
                ShadowV = 0,
                ShadowH = 0,
                ShadowBlur = 6,
                ShadowSpread = -2,
                ShadowColor = System.Drawing.ColorTranslator.FromHtml("#F26925")
            };
            this.shadow.RefreshShadow(true);
        }
    }
}
