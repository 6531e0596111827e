using System.ComponentModel;
using System.Threading;

namespace MgrRoleAdminTool
{
	//
	// BACKGROUND WORKER CLASS
	//
	class AbortableBackgroundWorker : System.ComponentModel.BackgroundWorker
	{
		private Thread workerThread;

		/// <summary>
		/// The thread is recorded so Abort can target it. A ThreadAbortException is turned into a
		/// cancelled completion instead of ending the thread with an error.
		/// </summary>
		protected override void OnDoWork(DoWorkEventArgs e)
		{
			workerThread = Thread.CurrentThread;
			try
			{
				base.OnDoWork(e);
			}
			catch (ThreadAbortException)
			{
				e.Cancel = true; //We must set Cancel property to true!
				Thread.ResetAbort(); //Prevents ThreadAbortException propagation
			}
		}

		/// <summary>
		/// Join waits until the worker thread has actually ended before returning.
		/// </summary>
		public void Abort()
		{
			if (workerThread != null)
			{
				workerThread.Abort();
				workerThread.Join();
			}
		}
	}
}
