using System;
using System.Windows.Forms;

namespace MgrRoleAdminTool
{
	static class Program
	{
		/// <summary>
		/// Opens the role administration of the global group; the form signs in through its
		/// LoginDialog when it loads.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new RoleAdminForm());
		}
	}
}
