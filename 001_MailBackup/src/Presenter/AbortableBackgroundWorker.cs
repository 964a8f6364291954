using System.Threading;
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace MailBackup.Presenter
{
    [DesignerCategory("")]
    public class AbortableBackgroundWorker : BackgroundWorker
    {
        /// <summary>
        /// Set by OnDoWork on the pool thread so that Abort can reach it from another thread.
        /// </summary>
        private Thread workerThread;

        /// <summary>
        ///	On Start of dowork
        /// </summary>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDoWork(DoWorkEventArgs e)
        {
            // Captured before the handler runs so that an Abort during the work has a thread to
            // target.
            workerThread = Thread.CurrentThread;
            try
            {
                base.OnDoWork(e);
            }
            catch (ThreadAbortException)
            {
                // An abort is reported as a cancellation, so completion handlers see Cancelled
                // instead of an error.
                e.Cancel = true;
                // Without ResetAbort the runtime rethrows ThreadAbortException at the end of this
                // catch and the pool thread would be lost.
                Thread.ResetAbort();
            }
            finally
            {
                // The pool thread goes back to the pool, so Abort must no longer reach it.
                workerThread = null;
            }
        }

        /// <summary>
        ///	Abort the background thread
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Abort()
        {
            // The field stays null before the first OnDoWork call, after the work ends and after an
            // abort, so those calls do nothing.
            if (workerThread != null)
            {
                workerThread.Abort();
                workerThread = null;
            }
        }
    }
}
