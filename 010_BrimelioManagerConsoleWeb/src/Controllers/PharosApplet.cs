/*
 * Holds an applet's numeric id, GUI name and display name, set by the constructor and changeable
 * afterwards through read-write properties.
 */
namespace Brimelio.Manager.Console.Web.Controllers
{
	public class PharosApplet
	{
		protected int id;
		private string guiName;
		private string displayName;

		/// <summary>
		/// The arguments are stored as given, with no null or range checks.
		/// </summary>
		public PharosApplet(int id, string gn, string dn)
		{
			this.id = id;
			this.guiName = gn;
			this.displayName = dn;
		}

		public string DisplayName
		{
			get => displayName;
			set => displayName = value;
		}

		public string GuiName
		{
			get => guiName;
			set => guiName = value;
		}

		public int Id
		{
			get => id;
			set => id = value;
		}
	}
}
