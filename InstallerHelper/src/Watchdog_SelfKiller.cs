/*
 * Runs a timer thread that ends the whole process with exit code -1 when a time limit passes
 * before Stop is called. The thread checks the elapsed time and the cancellation token every 250
 * ms. Call Start, then Stop, then Dispose. Stop cancels and joins, so once it returns the process
 * can no longer be killed. The thread is a foreground thread, so it keeps the process alive until
 * the limit or Stop.
 */
using System;
using System.Reflection;
using System.Threading;
using Logging.Api;

namespace InstallerHelper
{
    internal class Watchdog_SelfKiller : IDisposable
    {
        #region private - constants - logging

        private static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion


        #region private - fields

        private readonly Int32 countOfMillisecondsThisProcessIsAllowedToRun;
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private Thread thread;

        #endregion


        #region public - constructors

        public Watchdog_SelfKiller(Int32 countOfMillisecondsThisProcessIsAllowedToRun)
        {
            this.countOfMillisecondsThisProcessIsAllowedToRun = countOfMillisecondsThisProcessIsAllowedToRun;
        }

        #endregion


        #region public - methods

        public void Dispose()
        {
            cancellationTokenSource.Dispose();
        }

        public void Start()
        {
            thread = new Thread(ThreadMain);
            // The token is passed as the thread argument and is unboxed in ThreadMain.
            thread.Start(cancellationTokenSource.Token);
        }

        public void Stop()
        {
            cancellationTokenSource.Cancel();

            if (thread != null)
            {
                // Blocks until the thread sees the cancellation, which can take up to one 250 ms
                // sleep.
                thread.Join();
            }
        }

        #endregion


        #region private - methods

        private void ThreadMain(Object obj)
        {
            CancellationToken cancellationToken = (CancellationToken)obj;

            DateTime startDateTime = DateTime.Now;

            // Polls in 250 ms steps, so with a limit of 1000 ms the loop ends after about four
            // sleeps, and the deadline is met up to 250 ms late.
            while ((DateTime.Now - startDateTime).TotalMilliseconds < countOfMillisecondsThisProcessIsAllowedToRun &&
                   !cancellationToken.IsCancellationRequested)
            {
                Thread.Sleep(250);
            }

            // Both conditions are tested again, so a Stop that arrives during the last sleep still
            // prevents the exit.
            if ((DateTime.Now - startDateTime).TotalMilliseconds >= countOfMillisecondsThisProcessIsAllowedToRun &&
                !cancellationToken.IsCancellationRequested)
            {
                Logger.Error($"The countOfMillisecondsThisProcessIsAllowedToRun {countOfMillisecondsThisProcessIsAllowedToRun} have passed. Killing this process.");

                // Ends the process at once with -1, whatever the main thread is doing.
                Environment.Exit(-1);
            }
        }

        #endregion
    }
}
