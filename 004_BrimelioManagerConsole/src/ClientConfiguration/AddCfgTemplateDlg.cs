/*
 * Shows the templates available on the server for one client platform and lets the user pick some,
 * import new ones, and rename or re-describe them. On load the form asks the server for the
 * caller's privilege, sets up grouping, fills the list from two server calls, and reads the
 * share's state. Import copies the chosen archive into that share before asking the server to
 * import it by file name. Edits made in the list are checked, confirmed and sent to the server,
 * and the local row is updated only once the edit is accepted.
 */
#region <<  Using Directives  >>

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualBasic.FileIO;
using Brimelio.Manager.Client;
using Brimelio.Manager.Common;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;
using Brimelio.Controls;

#endregion

namespace Brimelio.Manager.Console.ClientConfiguration {
  public partial class AddCfgTemplateDlg : Form {
    #region <<  Protected/Private Member Fields  >>
    /// <summary>
    /// Stays true until Load asks the server, so it reads true only before the form has loaded.
    /// </summary>
    private bool hasManageTemplatesPrivilege = true;
    private ClientPlatform platform;

    /// <summary>
    /// Both the constructor and the setter copy the given sequence into a new list, so later
    /// changes to the caller's collection are not seen here; a null sequence throws.
    /// </summary>
    private List<IConfigObject> current = new List<IConfigObject>();
    private List<IConfigObject> templates = new List<IConfigObject>();

    /// <summary>
    /// Both are set in Load; import refuses to run while shareExists is false.
    /// </summary>
    private bool shareExists = false;
    private RemotingClient rem = RemotingClient.Instance;

    private string uncPath = string.Empty;

    #endregion

    #region <<  Constructors  >>
    public AddCfgTemplateDlg() {
      InitializeComponent();

      // Returns an index into smallImageList: 1 for XML config objects and 0 for every other row.
      tmplNameOlvColumn.ImageGetter = delegate (Object row) {
        bool isXmlConfigObject = (row is XmlConfigObject);

        return (isXmlConfigObject ? 1 : 0);
      };
    }

    /// <summary>
    /// Chains to the parameterless constructor first, so the controls exist before these fields are
    /// set.
    /// </summary>
    public AddCfgTemplateDlg(ClientPlatform platform, IEnumerable<IConfigObject> current)
      : this() {
      this.platform = platform;
      this.current = new List<IConfigObject>(current);
    }
    #endregion

    #region <<  Public Properties  >>

    public bool HasManageTemplatesPrivilege {
      get {
        return this.hasManageTemplatesPrivilege;
      }
    }

    /// <summary>
    /// Builds a new list on each read; Cast throws if a selected row is not an IConfigObject.
    /// </summary>
    public List<IConfigObject> SelectedTemplates {
      get {
        return templatesObjectListView.SelectedObjects.Cast<IConfigObject>().ToList();
      }
    }

    public List<IConfigObject> CurrentTemplates {
      get {
        return this.current;
      }
      set {
        current = new List<IConfigObject>(value);
      }
    }
    #endregion

    #region << Methods  >>

    private void PopulateListView() {
      Cursor = Cursors.WaitCursor;
      try {
        // Platform-specific client templates come first, then the XML templates; the merged list
        // replaces the shown rows. Errors reach the caller once the cursor is restored.
        this.templates = new List<IConfigObject>(this.rem.ClientCfg_EnumTemplates(this.platform)).Concat(this.rem.XMLConfig_GetTemplates()).ToList();
        templatesObjectListView.Objects = this.templates;
      } finally {
        Cursor = Cursors.Default;
      }
    }
    #endregion

    #region << Events >>

    private void AddCfgTemplateDlg_Load(object sender, EventArgs e) {
      
      // Asked once per load; without the privilege, in-place editing is turned off.
      this.hasManageTemplatesPrivilege = this.rem.HasPrivilege(Privilege.ManageTemplateConfigurations);
      templatesObjectListView.CellEditActivation = (this.HasManageTemplatesPrivilege ? 
        ObjectListView.CellEditActivateMode.SingleClick : ObjectListView.CellEditActivateMode.None);

      templatesObjectListView.PrimarySortColumn = tmplNameOlvColumn;
      templatesObjectListView.PrimarySortOrder = SortOrder.Ascending;
      templatesObjectListView.AlwaysGroupByColumn = this.tmplNameOlvColumn;
      tmplNameOlvColumn.GroupKeyGetter = delegate (object rowObject) {
        ConfigGroupType? groupType = (rowObject as IConfigObject)?.CfgGroupType;

        // Stores 20 minus the group type's integer value, which reverses their numeric order; for
        // example, a value of 3 becomes key 17, and the converter below turns 17 back into 3. A
        // null row or group type gives a null key.
        ConfigGroupType? reversedConfigGroupType = (ConfigGroupType?)(20 - (int?)groupType);

        return reversedConfigGroupType;
      };
      tmplNameOlvColumn.GroupKeyToTitleConverter = delegate (object groupKey) {
        // A null key is treated as ClientConfig. XmlConfig gets an empty title, LegacyConfig gets
        // "Legacy Templates", and every other value gets "Unknown".
        ConfigGroupType value = (groupKey == null ? ConfigGroupType.ClientConfig : (ConfigGroupType)(20 - (int)(ConfigGroupType)groupKey)); 

        switch (value) {
        case ConfigGroupType.XmlConfig:

          return string.Empty;

        case ConfigGroupType.LegacyConfig:

          return "Legacy Templates";

        default:

          return "Unknown";
        }
      };
      templatesObjectListView.ShowGroups = true;

      // Runs after the grouping setup so that the first fill is already grouped.
      PopulateListView();

      // If either share call fails, import stays blocked and uncPath stays empty.
      try {
        shareExists = this.rem.Share_Exists();
        uncPath = this.rem.Share_GetUncPath();
      } catch {
        shareExists = false;
        uncPath = string.Empty;
      }
    }

    private void importToolStripButton_Click(object sender, EventArgs e) {
      string destFile = string.Empty;

      if (!shareExists) {
        MessageBox.Show("Unable to perform this action, please verify that the share \"ImageStore\" is available on your server.", "Image repository", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        return;
      } 

      Cursor = Cursors.AppStarting;
      try {
        openFileDlg.InitialDirectory = uncPath;
        // For any other platform, the filter from the previous run (or the designer default) is
        // kept.
        switch (platform) {
        case ClientPlatform.Windows:

          openFileDlg.DefaultExt = "zip";
          openFileDlg.Filter = "Zip Files (*.zip)|*.zip|All Files (*.*)|*.*";
          break;
        case ClientPlatform.Mac:
        case ClientPlatform.Linux:

          openFileDlg.DefaultExt = "tar";
          openFileDlg.Filter = "Tar Files (*.tar)|*.tar|All Files (*.*)|*.*";
          break;
        }
        if (DialogResult.OK == openFileDlg.ShowDialog(this)) {
          Cursor = Cursors.WaitCursor;

          // SafeFileName has no directory part, so the copy lands directly in the share's root.
          destFile = Path.Combine(uncPath, openFileDlg.SafeFileName);

          // A file of the same name already in the share is used as it is, and it is deleted after
          // a successful import as well.
          if (!File.Exists(destFile)) {

            try {

              // AllDialogs shows the shell's progress and prompts; ThrowException turns a user
              // cancel into the OperationCanceledException caught below.
              FileSystem.CopyFile(openFileDlg.FileName, destFile, UIOption.AllDialogs, UICancelOption.ThrowException);

            } catch (OperationCanceledException ) {

              MessageBox.Show("Copy " + openFileDlg.FileName + " to " + uncPath + " canceled.", "Copy File Canceled", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

              return;

            }  catch (Exception opcan) {

              MessageBox.Show("Error occurred while copying template to server. (" + opcan.Message + ")", "Template Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

              return;
            }
          }

          // The server is given only the file name, so it must find the file in the share. When
          // the import returns false, nothing is shown and the copy is left in place.
          if (this.rem.ClientCfg_ImportTemplate(platform, openFileDlg.SafeFileName)) {
            PopulateListView();

            // cleanup
            if (File.Exists(destFile)) {
              try {
                // A failed delete is ignored because the import has already succeeded.
                File.Delete(destFile);
              } catch { }
            }
          }
        }
        return;
      } catch (Exception ex) {
        MessageBox.Show("Error occurred while importing template. (" + ex.Message + ")", "Template Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
      } finally {
        Cursor = Cursors.Default;
      }
    }

    private void templatesObjectListView_SelectedIndexChanged(object sender, EventArgs e) {
      // Enables the import button on every selection change, according to the privilege.
      importToolStripButton.Enabled = this.HasManageTemplatesPrivilege;
    }

    private void templatesObjectListView_KeyUp(object sender, KeyEventArgs e) {
      // F2 opens the editor on the selected row, much like renaming in Explorer.
      if (e.KeyCode == Keys.F2 && (templatesObjectListView.SelectedObject != null))
        templatesObjectListView.EditModel(templatesObjectListView.SelectedObject);
    }

    private void templatesObjectListView_CellEditFinishing(object sender, CellEditEventArgs e) {
      char[] invalidPathChars = Path.GetInvalidFileNameChars();  // It is assumed the same chars are invalid for names also

      // A cancelled edit reloads every row from the server so that no half-made change is left on
      // screen.
      if (e.Cancel) {
        PopulateListView();
        return;
      }
      try {
        IConfigObject config = e.RowObject as IConfigObject;
        if (config == null)
          return;
        if (e.Column == this.tmplNameOlvColumn) {
          Cursor = Cursors.WaitCursor;

          String newTempName = e.NewValue as String;
          if (newTempName.IsEmpty()) {

            e.Cancel = true;
            MessageBox.Show("The template name cannot be empty.", "Invalid Name", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            // Reopens the editor on the same row so the user can correct the name.
            templatesObjectListView.EditModel(config);
            return;

          } else {
            // check for invalid file path chars first
            char[] invalidChars = newTempName.Intersect(invalidPathChars).Distinct().ToArray();
            // Only the first invalid character is named in the message, for example ':' from
            // "a:b".
            if ((invalidChars != null) && (invalidChars.Length > 0)) {
              e.Cancel = true;
              MessageBox.Show(String.Format("The template name cannot contain the character '{0}'.", invalidChars[0]), "Invalid Character", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              templatesObjectListView.EditModel(config);
              return;
            }

            // The comparison ignores case, so a rename that only changes case, such as "Base" to
            // "base", is cancelled as no change.
            if (config.Name.EqualsIgnoreCase(newTempName)) {
              e.Cancel = true;
              return;
            } else if ((this.rem.ConfigGroup_FindTemplateId(newTempName) > 0) ||
                       (this.rem.XMLConfig_GetConfigObjectId(newTempName) > 0)) {
              e.Cancel = true;
              MessageBox.Show("A template named \"" + newTempName + "\" already exists.", "Already Exists", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              templatesObjectListView.EditModel(config);
              return;
            } else if (DialogResult.OK == MessageBox.Show("Are sure you wish to rename the template configuration, \"" + config.Name + "\" to \"" + newTempName + "\"?", "Rename Template Configuration", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)) {
              Cursor = Cursors.WaitCursor;

              bool success = false;
              // XML templates are renamed by UID with a null description; other templates are
              // renamed by their current name.
              if (config is XmlConfigObject) {
                success = this.rem.XMLConfig_RenameTemplate(config.UID, newTempName, null);
              } else {
                success = this.rem.ClientCfg_RenameTemplate(config.Name, newTempName);
              }
              if (success) {
                // The local name changes only after the server reports success.
                config.Name = newTempName;
                templatesObjectListView.RefreshObject(config);
              } else {
                e.Cancel = true;
                MessageBox.Show("The template \"" + config.Name + "\" could not be renamed.", "Rename Template Configuration", MessageBoxButtons.OK, MessageBoxIcon.Warning);
              }
            } else {
              e.Cancel = true;
            }
          }
        } else if (e.Column == this.tmplDescriptionOlvColumn) {
          Cursor = Cursors.WaitCursor;

          string newComment = e.NewValue as string;
          // A null comment, or one that differs only in case, cancels the edit without any call.
          if ((newComment == null) || (config.Description.EqualsIgnoreCase(newComment))) {

            e.Cancel = true;
            return;

          } else {
            Cursor = Cursors.WaitCursor;

            // The local description is set before the server call, so it holds the new text even
            // if that call throws.
            config.Description = newComment;
            if (config is XmlConfigObject) {

              this.rem.XMLConfig_RenameTemplate(config.UID, null, newComment);

            } else {

              this.rem.ClientCfg_UpdateTemplateInfo(config as ConfigGroup);

            }
            this.templatesObjectListView.RefreshObject(config);
          }
        }
      } catch (Exception ex) {
        // Any exception from the server or from validation cancels the edit and shows the message.
        MessageBox.Show("Error updating template information. (" + ex.Message + ")", "Template Info Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        e.Cancel = true;
      } finally {
        Cursor = Cursors.Default;
      }
    }
    #endregion

  } // AddCfgTemplateDlg
} // Brimelio.Manager.Console.ClientConfiguration
