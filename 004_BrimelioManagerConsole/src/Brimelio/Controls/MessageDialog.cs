using System.Windows.Forms;

namespace Brimelio.Controls
{
	/// <summary>
	/// Every confirm helper uses OKCancel with Button1 as the default, so pressing Enter answers
	/// OK; callers should proceed only on DialogResult.OK. Closing the box with Escape or the title
	/// bar returns Cancel. The duplicate-name and plugin-error helpers return void because their
	/// only button is OK.
	/// </summary>
	public class MessageDialog
	{
		/// <summary>
		/// Shows a generic confirm dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="action">The action.</param>
		/// <param name="itemName">Name of the item.</param>
		/// <param name="caption">The caption.</param>
		/// <returns></returns>
		public static DialogResult ShowGenericConfirm(IWin32Window owner,string action,string itemName, string caption)
		{
			// Text is built by plain concatenation: action "move", itemName "Logs" and caption
			// "Move" give "Are you sure you want to move 'Logs'?" titled "Confirm Move". A null
			// string concatenates as empty, so a null itemName shows '' rather than throwing.
			// Quotes inside the name are not escaped.
			return MessageBox.Show(owner,"Are you sure you want to "+action+" '"+itemName+"'?","Confirm "+caption,MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
        /// <summary>
        /// Shows a generic confirm dialog.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="itemName">The Name of the item.</param>
        /// <param name="caption">The caption.</param>
        /// <returns></returns>
        public static DialogResult ShowGenericConfirm(string action,string itemName, string caption)
		{
			// Without an owner, the box is parented to the active window of the calling thread, so
			// it may appear behind or detached from the intended form; use the owner overload from
			// inside a form.
			return MessageBox.Show("Are you sure you want to "+action+" '"+itemName+"'?","Confirm "+caption,MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows a generic confirm dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="action">The action.</param>
		/// <param name="itemCount">The item count.</param>
        /// <param name="caption">The caption.</param>
		/// <returns></returns>
		public static DialogResult ShowGenericConfirm(IWin32Window owner,string action,int itemCount,string caption)
		{
			// The count is concatenated as typed, so 1 gives "these 1 items" and 0 gives "these 0
			// items"; callers decide which overload to use by count. For example, action "export",
			// 3 and "Report" give "Are you sure you want to export these 3 items?" with the title
			// "Confirm Multiple Report".
			return MessageBox.Show(owner,"Are you sure you want to "+action+" these "+itemCount+" items?","Confirm Multiple "+caption,MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the ShowGenericConfirm dialog.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <param name="itemCount">The item count.</param>
        /// <param name="caption">The caption.</param>
		/// <returns></returns>
		public static DialogResult ShowGenericConfirm(string action,int itemCount,string caption)
		{
			return MessageBox.Show("Are you sure you want to "+action+" these "+itemCount+" items?","Confirm Multiple "+caption,MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete item dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <returns></returns>
		public static DialogResult ShowDeleteItem(IWin32Window owner)
		{
			return MessageBox.Show(owner,"Are you sure you want to delete this item?","Confirm Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete item dialog.
		/// </summary>
		/// <returns></returns>
		public static DialogResult ShowDeleteItem()
		{
			return MessageBox.Show("Are you sure you want to delete this item?","Confirm Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete item dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="itemName">Name of the item.</param>
		/// <returns></returns>
		public static DialogResult ShowDeleteItem(IWin32Window owner,string itemName)
		{
			return MessageBox.Show(owner,"Are you sure you want to delete '"+itemName+"'?","Confirm Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete item dialog.
		/// </summary>
		/// <param name="itemName">Name of the item.</param>
		/// <returns></returns>
		public static DialogResult ShowDeleteItem(string itemName)
		{
			return MessageBox.Show("Are you sure you want to delete '"+itemName+"'?","Confirm Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete items dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <returns></returns>
		public static DialogResult ShowDeleteItems(IWin32Window owner)
		{
			// Used when the count is not known; the text makes no claim about how many items there
			// are.
			return MessageBox.Show(owner,"Are you sure you want to delete these items?","Confirm Multiple Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete items dialog.
		/// </summary>
		/// <returns></returns>
		public static DialogResult ShowDeleteItems()
		{
			return MessageBox.Show("Are you sure you want to delete these items?","Confirm Multiple Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete items dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="itemCount">The item count.</param>
		/// <returns></returns>
		public static DialogResult ShowDeleteItems(IWin32Window owner,int itemCount)
		{
			// Same wording as the generic multi-item confirm with the action "delete", with the
			// caption fixed at "Confirm Multiple Delete". A negative count is printed as-is.
			return MessageBox.Show(owner,"Are you sure you want to delete these "+itemCount+" items?","Confirm Multiple Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the delete items dialog.
		/// </summary>
		/// <param name="itemCount">The item count.</param>
		/// <returns></returns>
		public static DialogResult ShowDeleteItems(int itemCount)
		{
			return MessageBox.Show("Are you sure you want to delete these "+itemCount+" items?","Confirm Multiple Delete",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the remove item from group dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="itemName">Name of the item.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <returns></returns>
		public static DialogResult ShowRemoveItemFromGroup(IWin32Window owner,string itemName,string groupName)
		{
			// Both names are quoted separately, so an item "A" in group "B" reads "remove 'A' from
			// 'B'". The caption is "Confirm Remove" for the single and multiple forms alike,
			// unlike delete, which has a distinct multiple caption.
			return MessageBox.Show(owner,"Are you sure you want to remove '"+itemName+"' from '"+groupName+"'?","Confirm Remove",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the remove item from group item dialog.
		/// </summary>
		/// <param name="itemName">Name of the item.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <returns></returns>
		public static DialogResult ShowRemoveItemFromGroup(string itemName,string groupName)
		{
			return MessageBox.Show("Are you sure you want to remove '"+itemName+"' from '"+groupName+"'?","Confirm Remove",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the remove item from group dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="itemCount">The item count.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <returns></returns>
		public static DialogResult ShowRemoveItemsFromGroup(IWin32Window owner, int itemCount,string groupName)
		{
			return MessageBox.Show(owner,"Are you sure you want to remove these "+itemCount+" items from '"+groupName+"'?","Confirm Remove",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the remove item from group item dialog.
		/// </summary>
		/// <param name="itemCount">The item count.</param>
		/// <param name="groupName">Name of the group.</param>
		/// <returns></returns>
		public static DialogResult ShowRemoveItemsFromGroup(int itemCount,string groupName)
		{
			return MessageBox.Show("Are you sure you want to remove these "+itemCount+" items from '"+groupName+"'?","Confirm Remove",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the replace item dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="itemName">Name of the item.</param>
		/// <returns></returns>
		public static DialogResult ShowReplaceItem(IWin32Window owner, string itemName)
		{
			// OK means overwrite the existing item and Cancel means keep it. There is no third
			// choice for keeping both, so callers needing that must ask separately.
			return MessageBox.Show(owner,"An item named '"+itemName+"' already exists. Would you like to replace the existing item?","Confirm Replace",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the replace item dialog.
		/// </summary>
		/// <param name="itemName">Name of the item.</param>
		/// <returns></returns>
		public static DialogResult ShowReplaceItem(string itemName)
		{
			return MessageBox.Show("An item named '"+itemName+"' already exists. Would you like to replace the existing item?","Confirm Replace",MessageBoxButtons.OKCancel,MessageBoxIcon.None,MessageBoxDefaultButton.Button1);
		}
		/// <summary>
		/// Shows the duplicated user dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public static void ShowDuplicatedUser(IWin32Window owner)
		{
			// Exclamation icon and a single OK button: this is a notice, not a question, and the
			// caller is expected to return the user to the name field itself.
			MessageBox.Show(owner,"A user with the specified name already exists. Please specify another name.","Duplicate User Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the duplicated user dialog.
		/// </summary>
		public static void ShowDuplicatedUser()
		{
			MessageBox.Show("A user with the specified name already exists. Please specify another name.","Duplicate User Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the duplicated user dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="userName">Name of the user.</param>
		public static void ShowDuplicatedUser(IWin32Window owner, string userName)
		{
			// The name is quoted inside the message; null or empty gives "''", so prefer the
			// parameterless overload when no name is available.
			MessageBox.Show(owner,"A user with the name '"+userName+"' already exists. Please specify another name.","Duplicate User Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the duplicated user dialog.
		/// </summary>
		/// <param name="userName">Name of the user.</param>
		public static void ShowDuplicatedUser(string userName)
		{
			MessageBox.Show("A user with the name '"+userName+"' already exists. Please specify another name.","Duplicate User Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the duplicated group dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		public static void ShowDuplicatedGroup(IWin32Window owner)
		{
			MessageBox.Show(owner,"A group with the specified name already exists. Please specify another name.","Duplicate Group Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the duplicated group dialog.
		/// </summary>
		public static void ShowDuplicatedGroup()
		{
			MessageBox.Show("A group with the specified name already exists. Please specify another name.","Duplicate Group Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the duplicated group dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="groupName">Name of the group.</param>
		public static void ShowDuplicatedGroup(IWin32Window owner, string groupName)
		{
			MessageBox.Show(owner,"A group with the name '"+groupName+"' already exists. Please specify another name.","Duplicate Group Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the duplicated group dialog.
		/// </summary>
		/// <param name="groupName">Name of the group.</param>
		public static void ShowDuplicatedGroup(string groupName)
		{
			MessageBox.Show("A group with the name '"+groupName+"' already exists. Please specify another name.","Duplicate Group Name",MessageBoxButtons.OK,MessageBoxIcon.Exclamation);
		}
		/// <summary>
		/// Shows the plugin error dialog.
		/// </summary>
		/// <param name="owner">The owner.</param>
		/// <param name="pluginName">Name of the plugin.</param>
		/// <param name="msg">The MSG.</param>
		public static void ShowPluginError(IWin32Window owner,string pluginName,string msg)
		{
			// msg is appended after " : " with no trailing punctuation or line break added. A long
			// or multi-line message is shown exactly as passed. The Hand icon shows the standard
			// error (stop) symbol.
			MessageBox.Show(owner,"The plugin '"+pluginName+"' returned an error : "+msg,"Plugin error",MessageBoxButtons.OK,MessageBoxIcon.Hand);
		}
		/// <summary>
		/// Shows the plugin error dialog.
		/// </summary>
		/// <param name="pluginName">Name of the plugin.</param>
		/// <param name="msg">The MSG.</param>
		public static void ShowPluginError(string pluginName,string msg)
		{
			MessageBox.Show("The plugin '"+pluginName+"' returned an error : "+msg,"Plugin error",MessageBoxButtons.OK,MessageBoxIcon.Hand);
		}
    }
}
