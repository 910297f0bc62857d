/*
 * Sleeps for a given time in short steps, checking a cancellation token between steps so that the
 * wait can end early.
 */
using System;
using System.Threading;

namespace Common.Thread
{
    public class CancellableSleep
    {
        readonly CancellationToken cancellationToken;
        public CancellableSleep(CancellationToken cancellationToken)
        {
            this.cancellationToken = cancellationToken;
        }

        /// <summary>
        /// Can overshoot by up to one step: 250 ms with the default 100 ms step returns after about
        /// 300 ms. A token that is already cancelled, or a timeout of 0 or less, returns at once.
        /// </summary>
        public void Sleep(int millisecondsTimeout, int millisecondsBetweenChecksForShouldStop = 100)
        {
            DateTime start = DateTime.Now;
            while (!cancellationToken.IsCancellationRequested && (DateTime.Now - start).TotalMilliseconds < millisecondsTimeout)
            {
                System.Threading.Thread.Sleep(millisecondsBetweenChecksForShouldStop);
            }
        }

        /// <summary>
        /// Same loop, with the timeout given as a TimeSpan.
        /// </summary>
        public void Sleep(TimeSpan timeout, int millisecondsBetweenChecksForShouldStop = 100)
        {
            DateTime start = DateTime.Now;
            while (!cancellationToken.IsCancellationRequested && (DateTime.Now - start) < timeout)
            {
                System.Threading.Thread.Sleep(millisecondsBetweenChecksForShouldStop);
            }
        }
    }
}
