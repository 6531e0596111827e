using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;

namespace Be.Windows.Forms
{
	/// <summary>
	/// Contains helper methods.
	/// </summary>
	internal static class Util
	{
		#region Construction

		/// <summary>
		/// Runs once per process, so DesignMode stays fixed for the process lifetime.
		/// </summary>
		static Util()
		{
			var designEditors = new List<string> {
				"devenv",
				"vcsexpress",
				"vbexpress",
				"vcexpress",
				"sharpdevelop"
			};

			using (Process p = Process.GetCurrentProcess())
			{
				// ProcessName carries no ".exe"; lowering it lets the lowercase list match any
				// casing.
				string exe = p.ProcessName.ToLower();
				_designMode = designEditors.Contains(exe);
			}
		}

		#endregion
		#region Properties

		static bool _designMode;
		/// <summary>
		/// Indicates if the running context is the .NET visual studio designer.
		/// </summary>
		public static bool DesignMode
		{
			get { return _designMode; }
		}

		#endregion
	}
}
