/*
 * Loads the access-control audit log through a remoting client and shows it in a dark-styled tree
 * list, newest first, with a detail pane that turns the selected entry's JSON diff into readable
 * lines. The constructor styles both lists and installs the row formatter, the group key and the
 * role cell getter. The Load event and each reload fetch the log again and replace the rows. The
 * search box installs a model filter over the loaded rows. F5, F3 and Escape reach the same
 * handlers as the toolbar because the designer sets KeyPreview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using Brimelio.Manager.Remoting.AccessControl;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Client;
using Brimelio.Controls;


namespace MgrRoleAdminTool
{
    public partial class AuditLogForm : Form
    {
        private RemotingClient _rem;
        private Boolean Connected
        {
            get { return _rem != null && _rem.Running; }
        }

        /// <summary>
        /// Holds the list most recently returned by the server; it is replaced on every reload and
        /// emptied when a fetch fails.
        /// </summary>
        private List<AclAuditLogEntry> auditLog = new List<AclAuditLogEntry>();

        /// <summary>
        /// InitializeComponent must run first, because every statement below sets properties on
        /// controls it creates.
        /// </summary>
        public AuditLogForm()
        {
            InitializeComponent();

            // Audit Log
            auditLogTreeListView.HeaderUsesThemes = false;
            // Set right after themed headers are turned off; the entry list below gets the same
            // normal, hover and pressed colours.
            auditLogTreeListView.HeaderFormatStyle = new HeaderFormatStyle()
            {
                // Header format - Normal
                Normal = new HeaderStateStyle()
                {
                    BackColor = Color.DimGray,
                    ForeColor = Color.WhiteSmoke,
                },
                // Header format - Hot (hover)
                Hot = new HeaderStateStyle()
                {
                    BackColor = Color.FromArgb(153, 69, 25),
                    ForeColor = Color.WhiteSmoke
                },
                // Header format - Pressed
                Pressed = new HeaderStateStyle()
                {
                    BackColor = Color.Silver,
                    ForeColor = Color.Black
                }
            };
            // Tree column drawn with expand glyphs but without connecting lines.
            this.auditLogTreeListView.TreeColumnRenderer = new DarkTreeRenderer()
            {
                IsShowLines = false,
                IsShowGlyphs = true
            };
            this.auditLogTreeListView.SelectedForeColor = Color.White;
            this.auditLogTreeListView.SelectedBackColor = Color.FromArgb(172, 78, 29);
            this.auditLogTreeListView.UnfocusedSelectedBackColor = Color.Gray;
            this.auditLogTreeListView.HotItemStyle = new HotItemStyle()
            {
                Decoration = new RowBorderDecoration()
                {
                    BorderPen = new Pen(Color.Coral, 0.2f),
                    FillBrush = null,
                    CornerRounding = 0f,
                    BoundsPadding = new Size(-1, 0)
                }
            };


            // Audit Entry List
            auditEntryTreeListView.HeaderUsesThemes = false;
            auditEntryTreeListView.HeaderFormatStyle = new HeaderFormatStyle()
            {
                // Header format - Normal
                Normal = new HeaderStateStyle()
                {
                    BackColor = Color.DimGray,
                    ForeColor = Color.WhiteSmoke,
                },
                // Header format - Hot (hover)
                Hot = new HeaderStateStyle()
                {
                    BackColor = Color.FromArgb(153, 69, 25),
                    ForeColor = Color.WhiteSmoke
                },
                // Header format - Pressed
                Pressed = new HeaderStateStyle()
                {
                    BackColor = Color.Silver,
                    ForeColor = Color.Black
                }
            };

            this.auditEntryTreeListView.TreeColumnRenderer = new DarkTreeRenderer()
            {
                IsShowLines = false,
                IsShowGlyphs = true
            };
            this.auditEntryTreeListView.SelectedForeColor = Color.White;
            this.auditEntryTreeListView.SelectedBackColor = Color.FromArgb(172, 78, 29);
            this.auditEntryTreeListView.UnfocusedSelectedBackColor = Color.Gray;
            this.auditEntryTreeListView.HotItemStyle = new HotItemStyle()
            {
                Decoration = new RowBorderDecoration()
                {
                    BorderPen = new Pen(Color.Coral, 0.2f),
                    FillBrush = null,
                    CornerRounding = 0f,
                    BoundsPadding = new Size(-1, 0)
                }
            };

            // Only rows whose object is a PrivilegeGroup get the larger orange font; audit entry
            // rows keep the list's default look.
            auditEntryTreeListView.RowFormatter = (olvItem) =>
            {
                if (olvItem.RowObject is PrivilegeGroup)
                {
                    olvItem.Font = new Font(this.auditEntryTreeListView.Font.FontFamily, 11, FontStyle.Regular);
                    olvItem.ForeColor = Color.FromArgb(242, 141, 96);
                }
            };

            /* ==== Define audit entry column delegates ==== */
            this.olvColumnTimestamp.GroupKeyGetter = (rowObject) =>
            {
                // The key drops the time of day, so entries at 10:05 and 17:40 on the same date
                // share one group key.
                return (rowObject as AclAuditLogEntry).TimeStamp.Date;
            };

            // Builds the Role cell from name and SID; for RoleName "\Admins" and RoleSid "X" the
            // text is "Admins {X}", and a blank name gives just "{X}". The tripled braces in the
            // interpolated string produce literal braces.
            this.olvColumnRole.AspectGetter = (row) =>
            {
                AclAuditLogEntry rowObject = row as AclAuditLogEntry;

                if (rowObject != null)
                {
                    var nameString = (!string.IsNullOrWhiteSpace(rowObject.RoleName) ? $"{rowObject.RoleName.TrimStart('\\')} " : "");

                    return $@"{nameString}{{{rowObject.RoleSid}}}";
                }

                // Rows that are not audit entries show an empty Role cell.
                return "";
            };

            // Starts sorted by timestamp, newest first, matching the designer's descending
            // Sorting.
            this.auditEntryTreeListView.LastSortColumn = this.olvColumnTimestamp;
            this.auditEntryTreeListView.LastSortOrder = SortOrder.Descending;

            // The detail label and text stay empty until an entry is selected.
            changedDataLabel.Text = string.Empty;
            changedDataTextBox.Text = string.Empty;
        }

        /// <summary>
        /// Chains to the parameterless constructor so all styling is applied before the client is
        /// stored; this client is the one PopulateListView queries.
        /// </summary>
        public AuditLogForm(RemotingClient rem)
            : this()
        {
            _rem = rem;
        }

        /// <summary>
        /// Fetches the whole log and replaces the list's rows; a null result empties the list.
        /// </summary>
        private void PopulateListView()
        {
            try
            {
                Cursor = Cursors.WaitCursor;

                // If this call throws, including when no client was given and _rem is null, the
                // catch below empties both the cached list and the view.
                auditLog = _rem.AccessControl_GetAuditLog();

                if (auditLog != null)
                {
                    this.auditEntryTreeListView.SetObjects(auditLog, true);
                }
                else
                {
                    this.auditEntryTreeListView.ClearObjects();
                }
            }
            catch
            {
                // Null-conditional because the fetch may have set auditLog to null before failing.
                auditLog?.Clear();
                this.auditEntryTreeListView.ClearObjects();
            }
            finally
            {
                // Runs on success and failure alike, so the wait cursor never stays on.
                Cursor = Cursors.Default;
            }
        }

        private void FilterByText(string searchText)
        {
            // Replaces any earlier filter; a row stays visible only when its ContainsText returns
            // true for the search text.
            auditEntryTreeListView.ModelFilter = new ModelFilter(delegate (object obj)
            {
                return (obj as AclAuditLogEntry).ContainsText(searchText);
            });
        }

        private void ClearFilter()
        {
            // A null filter shows every loaded row again.
            auditEntryTreeListView.ModelFilter = null;
        }

        private void AuditLogForm_Load(object sender, EventArgs e)
        {
            PopulateListView();
        }

        private void AuditLogForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                // Null sender and arguments are enough because the called handlers read neither.
                reloadToolStripButton_Click(null, null);
            }
            else if (e.KeyCode == Keys.F3)
            {
                this.searchToolStripTextBox.Focus();
                this.searchToolStripTextBox.SelectAll();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                clearSearchToolStripButton_Click(null, null);
            }
        }

        private void reloadToolStripButton_Click(object sender, EventArgs e)
        {
            PopulateListView();
        }

        private void auditEntryTreeListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The assignment inside the condition shows the detail panel only while something is
            // selected and hides it otherwise.
            if ((auditEntryDataPanel.Visible = auditEntryTreeListView.SelectedObject != null))
            {
                // Check action
                if (auditEntryTreeListView.SelectedObject is AclAuditLogEntry obj)
                {
                    // The label names the kind of change; any other action leaves it empty.
                    switch (obj.Action)
                    {
                        case AclAuditAction.INSERT:
                            changedDataLabel.Text = $@"Inserted Data:";
                            break;
                        case AclAuditAction.DELETE:
                            changedDataLabel.Text = $@"Deleted Data:";
                            break;
                        case AclAuditAction.UPDATE:
                            changedDataLabel.Text = $@"Updated Data:";
                            break;
                        default:
                            changedDataLabel.Text = string.Empty;
                            break;
                    }

                    try
                    {
                        // Format the JSON
                        var data = new StringBuilder();
                        var permissionsData = new StringBuilder();
                        // A parse error or a failed value conversion below jumps to the catch,
                        // which blanks only the text; the label keeps its action wording.
                        var jObject = Newtonsoft.Json.Linq.JObject.Parse(obj.DataDiffJsonString);

                        foreach (var jProperty in jObject.Properties())
                        {
                            // Properties holding JSON null are skipped entirely.
                            if (jProperty.Value.ToObject<String>() != null)
                            {
                                // Id fields
                                if (jProperty.Name.Equals("groupId", StringComparison.OrdinalIgnoreCase))
                                {
                                    // A group ID of zero or less is left out of the output.
                                    if (jProperty.Value.ToObject<Int32>() > 0)
                                    {
                                        data.AppendLine($@"Group ID: {jProperty.Value}");
                                    }
                                    continue;
                                }

                                // Name fields
                                if (jProperty.Name.Equals("role_name", StringComparison.OrdinalIgnoreCase))
                                {
                                    data.AppendLine("Role Name: " + jProperty.Value.ToObject<String>());
                                    continue;
                                }
                                if (jProperty.Name.Equals("name", StringComparison.OrdinalIgnoreCase))
                                {
                                    data.AppendLine("Name: " + jProperty.Value.ToObject<String>());
                                    continue;
                                }
                                if (jProperty.Name.Equals("domain", StringComparison.OrdinalIgnoreCase))
                                {
                                    data.AppendLine("Domain: " + jProperty.Value.ToObject<String>());
                                    continue;
                                }
                                if (jProperty.Name.Equals("description", StringComparison.OrdinalIgnoreCase))
                                {
                                    data.AppendLine("Description: " + jProperty.Value.ToObject<String>());
                                    continue;
                                }
                                if (jProperty.Name.Equals("isGroup", StringComparison.OrdinalIgnoreCase))
                                {
                                    data.AppendLine($@"Is Role Group: {jProperty.Value.ToObject<Boolean>()}");
                                    continue;
                                }

                                // Permissions / User Rights
                                if (jProperty.Value.IsNumeric())
                                {
                                    // Numeric values not matched by a named field above are
                                    // treated as permission flags and printed as booleans, so
                                    // "canEdit": 1 gives "canEdit: True" and 0 gives False.
                                    // Checking the named fields first keeps groupId out of this
                                    // section.
                                    permissionsData.AppendLine($@"{jProperty.Name}: {jProperty.Value.ToObject<Boolean>()}");
                                    continue;
                                }

                                // Any other field is printed as its name and string value in
                                // document order.
                                data.AppendLine(jProperty.Name + ": " + jProperty.Value.ToObject<String>());
                            }
                        }

                        // Write permissions & user rights
                        if (permissionsData.Length > 0)
                        {
                            // Permission flags are appended after all the other fields so they
                            // appear together at the end.
                            data.Append(permissionsData.ToString());
                        }

                        // Write to field
                        changedDataTextBox.Text = data.ToString();
                    }
                    catch
                    {
                        // Clears the text while leaving the label set above.
                        changedDataTextBox.Text = "";
                    }
                }
            }
        }

        private void searchToolStripButton_Click(object sender, EventArgs e)
        {
            var searchText = this.searchToolStripTextBox.Text;
            // Empty text does nothing, so an existing filter stays in place; whitespace-only text
            // is still applied as a filter.
            if (!string.IsNullOrEmpty(searchText))
            {
                FilterByText(searchText);
            }
        }

        private void clearSearchToolStripButton_Click(object sender, EventArgs e)
        {
            // Empties the box and removes the filter, restoring all rows.
            this.searchToolStripTextBox.Clear();
            ClearFilter();
        }

        private void searchToolStripTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Pressing Return in the search box runs the same path as the search button.
                searchToolStripButton_Click(null, null);
            }
        }
    }
}
