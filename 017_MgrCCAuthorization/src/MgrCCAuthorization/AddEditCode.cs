/*
 * Dialog for adding or editing an authorization code and its description. The constructor records
 * the starting values. The OK and Cancel buttons, and Enter in either text box, compare the
 * current text with those values to set pressedok and DialogResult. The FormClosing handler then
 * validates the code only when pressedok is true, and keeps the dialog open if validation fails.
 * Generate fills the code box from StrongPassword.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MgrCCAuthorization
  {
  public class AddEditCode : Form
    {
    /// <summary>
    /// Starting values from the constructor; every close path compares the text boxes against these
    /// two to decide whether anything changed.
    /// </summary>
    protected string oldcode = string.Empty;
    protected string olddescription = string.Empty;
    /// <summary>
    /// Read only by AddEdit_Closing, so validation runs only for an accepted change; Cancel, an
    /// unchanged OK and the window's close box all skip the checks.
    /// </summary>
    protected bool pressedok = false;

    public string Code
      {
      get
        {
        return this.codeEdit.Text;
        }
      set
        {
        this.codeEdit.Text = value;
        }
      }
    public string Description
      {
      get
        {
        return this.descriptionEdit.Text;
        }
      set
        {
        this.descriptionEdit.Text = value;
        }
      }

    /// <summary>
    /// Both arguments default to empty for adding a new code, so any non-empty code typed in, for
    /// example "Abcdefg1", counts as a change.
    /// </summary>
    public AddEditCode(string codein = "", string descriptionin = "")
      {
      InitializeComponent();
      this.codeEdit.Text = codein;
      this.oldcode = codein;
      this.descriptionEdit.Text = descriptionin;
      this.olddescription = descriptionin;
      }
    private void ok_Click(object sender, EventArgs e)
      {
      this.pressedok = true;

      // Closing with Cancel when neither field differs from its starting value makes an unchanged
      // OK count as a cancel.
      if ( this.oldcode == this.codeEdit.Text && this.olddescription == this.descriptionEdit.Text )
        {
        this.pressedok = false;
        this.DialogResult = DialogResult.Cancel;
        }
      // Set here and in cancel_Click, not on the buttons: Mono closes a dialog as soon as its
      // DialogResult is set, which would run the closing checks before pressedok is set.
      else
        this.DialogResult = DialogResult.OK;
      }
    private void cancel_Click(object sender, EventArgs e)
      {
      this.pressedok = false;
      this.DialogResult = DialogResult.Cancel;
      }
    /// <summary>
    /// Replaces the code text with the Password of a new StrongPassword built with null and leaves
    /// the description as it is.
    /// </summary>
    private void generate_Click(object sender, EventArgs e)
      {
      StrongPassword sp = new StrongPassword(null);
      this.codeEdit.Text = sp.Password;
      }
    /// <summary>
    /// The two checks are independent, so a code that has an invalid symbol and is also too weak
    /// shows both message boxes. Either failure sets e.Cancel, which keeps the dialog open with
    /// focus back in the code box.
    /// </summary>
    private void AddEdit_Closing(object sender, FormClosingEventArgs e)
      {
        if ( pressedok )
        {
          if ( PasswordCheck.HasInvalidChar(codeEdit.Text) )
          {
            MessageBox.Show(this, "Invalid symbol in authorization code.\r\n" +
              "Allowed symbols are " + "!@#$%^&*?_~-£()., ", "Authorization Code Check",
              MessageBoxButtons.OK, MessageBoxIcon.Error);
            e.Cancel = true;
            this.codeEdit.Focus();
          }

          if ( !PasswordCheck.IsStrongPassword(this.codeEdit.Text) )
          {
            MessageBox.Show(this, "The authorization code doesn't meet minimal security requirement.\r\n" +
              "Please enter a minimum of 8 characters including an uppercase letter, a lowercase letter and either a number or a symbol" + 
              " (allowed symbols "+"!@#$%^&*?_~-£()., "+")",
              "Authorization Code Check", MessageBoxButtons.OK, MessageBoxIcon.Error);
            e.Cancel = true;
            this.codeEdit.Focus();
          }
       }
      }

    /// <summary>
    /// KeyChar 13 is Enter; marking it handled keeps the multiline box from inserting a line break.
    /// Close() raises FormClosing, which validates only when pressedok was set true here.
    /// </summary>
    private void description_keypress(object sender, KeyPressEventArgs e)
      {
      if ( e.KeyChar == 13 )   // enter key
        {
        e.Handled = true;

        if ( this.oldcode != this.codeEdit.Text || this.olddescription != this.descriptionEdit.Text )
          {
          this.pressedok = true;
          this.DialogResult = DialogResult.OK;
          }
        else
          {
          this.pressedok = false;
          this.DialogResult = DialogResult.Cancel;
          }
        this.Close();
        }
      }

    /// <summary>
    /// With focus on OK, pressing Enter at once clicks OK, and with nothing changed ok_Click turns
    /// that into Cancel.
    /// </summary>
    private void onload(object sender, EventArgs e)
      {
      this.ok.Focus();
      }

    /// <summary>
    /// Same Enter handling as description_keypress, so Enter in either box submits the dialog.
    /// </summary>
    private void code_keypress(object sender, KeyPressEventArgs e)
      {
      if ( e.KeyChar == 13 )   // enter key
        {
        e.Handled = true;

        if ( this.oldcode != this.codeEdit.Text || this.olddescription != this.descriptionEdit.Text )
          {
          this.pressedok = true;
          this.DialogResult = DialogResult.OK;
          }
        else
          {
          this.pressedok = false;
          this.DialogResult = DialogResult.Cancel;
          }
       this.Close();
        }
      }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
      {
      if ( disposing && ( components != null ) )
        {
        components.Dispose();
        }
      base.Dispose(disposing);
      }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
      {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AddEditCode));
      this.codelbl = new System.Windows.Forms.Label();
      this.descriptionlbl = new System.Windows.Forms.Label();
      this.codeEdit = new System.Windows.Forms.TextBox();
      this.descriptionEdit = new System.Windows.Forms.TextBox();
      this.generate = new System.Windows.Forms.Button();
      this.ok = new System.Windows.Forms.Button();
      this.cancel = new System.Windows.Forms.Button();
      this.SuspendLayout();
      // 
      // codelbl
      // 
      this.codelbl.AutoSize = true;
      this.codelbl.Location = new System.Drawing.Point(29, 59);
      this.codelbl.Name = "codelbl";
      this.codelbl.Size = new System.Drawing.Size(149, 20);
      this.codelbl.TabIndex = 0;
      this.codelbl.Text = "Authorization Code:";
      // 
      // descriptionlbl
      // 
      this.descriptionlbl.AutoSize = true;
      this.descriptionlbl.Location = new System.Drawing.Point(29, 118);
      this.descriptionlbl.Name = "descriptionlbl";
      this.descriptionlbl.Size = new System.Drawing.Size(88, 20);
      this.descriptionlbl.TabIndex = 1;
      this.descriptionlbl.Text = "Desciption:";
      // 
      // codeEdit
      // 
      this.codeEdit.Location = new System.Drawing.Point(186, 59);
      this.codeEdit.MaxLength = 50;
      this.codeEdit.Name = "codeEdit";
      this.codeEdit.Size = new System.Drawing.Size(313, 26);
      this.codeEdit.TabIndex = 2;
      this.codeEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.code_keypress);
      // 
      // descriptionEdit
      // 
      this.descriptionEdit.Location = new System.Drawing.Point(186, 118);
      this.descriptionEdit.MaxLength = 128;
      this.descriptionEdit.Multiline = true;
      this.descriptionEdit.Name = "descriptionEdit";
      this.descriptionEdit.Size = new System.Drawing.Size(313, 67);
      this.descriptionEdit.TabIndex = 3;
      this.descriptionEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.description_keypress);
      // 
      // generate
      // 
      this.generate.Location = new System.Drawing.Point(510, 53);
      this.generate.Name = "generate";
      this.generate.Size = new System.Drawing.Size(92, 38);
      this.generate.TabIndex = 4;
      this.generate.Text = "Generate";
      this.generate.UseVisualStyleBackColor = true;
      this.generate.Click += new System.EventHandler(this.generate_Click);
      // 
      // ok
      // 
      this.ok.Location = new System.Drawing.Point(386, 230);
      this.ok.Name = "ok";
      this.ok.Size = new System.Drawing.Size(113, 38);
      this.ok.TabIndex = 5;
      this.ok.Text = "OK";
      this.ok.UseVisualStyleBackColor = true;
      this.ok.Click += new System.EventHandler(this.ok_Click);
      // 
      // cancel
      // 
      this.cancel.Location = new System.Drawing.Point(505, 230);
      this.cancel.Name = "cancel";
      this.cancel.Size = new System.Drawing.Size(113, 38);
      this.cancel.TabIndex = 6;
      this.cancel.Text = "Cancel";
      this.cancel.UseVisualStyleBackColor = true;
      this.cancel.Click += new System.EventHandler(this.cancel_Click);
      // 
      // AddEditCode
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(632, 280);
      this.Controls.Add(this.cancel);
      this.Controls.Add(this.ok);
      this.Controls.Add(this.generate);
      this.Controls.Add(this.descriptionEdit);
      this.Controls.Add(this.codeEdit);
      this.Controls.Add(this.descriptionlbl);
      this.Controls.Add(this.codelbl);
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "AddEditCode";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Add or Edit Authorization Code";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AddEdit_Closing);
      this.Load += new System.EventHandler(this.onload);
      this.ResumeLayout(false);
      this.PerformLayout();

      }
    /// <summary>
    /// Stays null unless designer components are added; Dispose checks for null before disposing
    /// it.
    /// </summary>
    private IContainer components = null;
    private Label codelbl;
    private Label descriptionlbl;
    private TextBox codeEdit;
    private TextBox descriptionEdit;
    private Button generate;
    private Button ok;
    private Button cancel;
    #endregion
    }
  }
