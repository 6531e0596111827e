using System.ComponentModel;

namespace Brimelio.Manager.MySqlMigration
{
	/// <summary>
	/// Holds percentage and status text emitted with BackgroundWorker.ReportProgress.
	/// Use BackgroundWorkerExtensions (UpdateProgress, UpdateStatus, AppendDetail) to report progress.
	/// </summary>
	internal class ProgressState
	{
		public int Percentage { get; set; }
		public string StatusText { get; set; }
		public string StatusDetail { get; set; }

		/// <summary>
		/// Percentage stays 0 here. The extensions pass the real value only as the ReportProgress
		/// argument, not in this object.
		/// </summary>
		public ProgressState(string statusText = null, string statusDetail = null)
		{
			StatusText = statusText;
			StatusDetail = statusDetail;
		}

		/// <summary>
		/// A call with no arguments matches both constructors and will not compile, so callers must
		/// pass at least one argument.
		/// </summary>
		public ProgressState(int percentage = 0, string statusText = null, string statusDetail = null)
		{
			Percentage = percentage;
			StatusText = statusText;
			StatusDetail = statusDetail;
		}
	}

	/// <summary>
	/// Extensions for reporting migration progress from a BackgroundWorker without repeating percentage and status in each call.
	/// </summary>
	public static class BackgroundWorkerExtensions
	{
		/// <summary>
		/// Report progress with percentage and optional status text and detail.
		/// </summary>
		public static void UpdateProgress(this BackgroundWorker worker, int percentage, string statusText = null, string statusDetail = null)
		{
			// A null worker skips the report without an error. ReportProgress throws if
			// WorkerReportsProgress is false.
			if (worker != null)
				worker.ReportProgress(percentage, new ProgressState(statusText, statusDetail));
		}

		/// <summary>
		/// Report status (and optional detail) with no percentage.
		/// </summary>
		public static void UpdateStatus(this BackgroundWorker worker, string statusText, string statusDetail = null)
		{
			// The 0 percent reaches the handler as a real value, so the handler cannot tell it
			// apart from actual zero progress.
			if (worker != null)
				worker.ReportProgress(0, new ProgressState(statusText, statusDetail));
		}

		/// <summary>
		/// Report status detail only; no status text change.
		/// </summary>
		public static void AppendDetail(this BackgroundWorker worker, string statusDetail)
		{
			if (worker != null)
				worker.ReportProgress(0, new ProgressState(null, statusDetail));
		}
	}
}
