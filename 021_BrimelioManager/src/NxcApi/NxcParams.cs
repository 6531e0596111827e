/*
 * Immutable holder for a console, a uid and an argument string, so ShowTermApplet can pass all
 * three as the single object a thread start accepts.
 */
using Brimelio.Manager.Console;


namespace Brimelio.Manager.NxcApi
{
	public class NxcParams
	{
		private int _uid;
		private string _args;
		private IMgrConsole _console;

		public int UserId
		{
			get { return this._uid; }
		}

		public string Args
		{
			get { return this._args; }
		}

		public IMgrConsole Console
		{
			get { return this._console; }
		}

		public NxcParams(IMgrConsole console, int uid, string args)
		{
			this._uid = uid;
			this._args = args;
			this._console = console;
		}
	}
}
