/*
 * Holds one mutable progress snapshot: bar style, maximum, current progress value and status
 * message. The Update overloads, Increment and the + operator all change this same instance and
 * return it, so calls can be chained. Increment and + also switch the bar to Continuous. Nothing
 * enforces a range, so PercentProgress may go past Maximum or below zero.
 */
using System.Dynamic;
using System.Windows.Forms;

namespace Brimelio.Manager.Data.Backup
{
	public class BackupState
	{
		/// <summary>
		/// Marquee is the default, so the bar shows no measured progress until a caller switches to
		/// Continuous.
		/// </summary>
		private ProgressBarStyle _pbStyle = ProgressBarStyle.Marquee;
		private int _maximum = 100;
		private int _percent = 0;
		private string _message = string.Empty;


		public ProgressBarStyle ProgressBarStyle { get { return _pbStyle; } set { _pbStyle = value; } }

		public int Maximum { get { return _maximum; } set { _maximum = value; } }

		public int PercentProgress { get { return _percent; } set { _percent = value; } }

		public string StatusMessage { get { return _message; } set { _message = value; } }



		public BackupState() {}

		public BackupState(string message) 
		{
			StatusMessage = message;
		}

		/// <summary>
		/// The message is set first by the chained constructor, then style, maximum and progress.
		/// </summary>
		public BackupState(ProgressBarStyle progressBarStyle, int maximumProgress, int percentProgress, string message) : this(message)
		{
			ProgressBarStyle = progressBarStyle;
			Maximum = maximumProgress;
			PercentProgress = percentProgress;
		}


		public BackupState Update(string message)
		{
			StatusMessage = message;
			return this;
		}
		public BackupState Update(ProgressBarStyle progressBarStyle, string message)
		{
			ProgressBarStyle = progressBarStyle;
			StatusMessage = message;
			return this;
		}
		public BackupState Update(ProgressBarStyle progressBarStyle, int percentProgress, string message)
		{
			ProgressBarStyle = progressBarStyle;
			PercentProgress = percentProgress;
			StatusMessage = message;
			return this;
		}

		/// <summary>
		/// Changes the left operand and returns it without making a copy, so after s += 5 every
		/// reference to s sees the change. For example, 40 becomes 45 and the style becomes
		/// Continuous.
		/// </summary>
		public static BackupState operator +(BackupState state, int increment)
		{
			state.ProgressBarStyle = ProgressBarStyle.Continuous;
			state.PercentProgress += increment;

			return state;
		}

		public BackupState Increment(int increment, string message)
		{
			ProgressBarStyle = ProgressBarStyle.Continuous;
			PercentProgress += increment;
			StatusMessage = message;
			return this;
		}
	}
}
