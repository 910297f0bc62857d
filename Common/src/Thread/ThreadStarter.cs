/*
 * Runs a delegate on a named background thread, handing it the cancellation token and an optional
 * object bundled in one CancellationTokenAndObject, and later joins that thread.
 */
using System.Threading;
using Logging.Api;

namespace Common.Thread
{
    public class ThreadStarter
    {
        readonly ParameterizedThreadStart parameterizedThreadStart;
        readonly CancellationToken cancellationToken;
        readonly string name;
        System.Threading.Thread thread;

        public ThreadStarter(ParameterizedThreadStart parameterizedThreadStart, CancellationToken cancellationToken, string name = "")
        {
            this.parameterizedThreadStart = parameterizedThreadStart;
            this.cancellationToken = cancellationToken;
            this.name = name;
        }

        /// <summary>
        /// The delegate receives a CancellationTokenAndObject as its parameter and must cast it. As
        /// a background thread, it does not keep the process alive.
        /// </summary>
        public void Start(object obj = null)
        {
            Logger.Debug(">>");

            thread = new System.Threading.Thread(parameterizedThreadStart)
            {
                IsBackground = true,
                Name = name
            };
            thread.Start(new CancellationTokenAndObject() { CancellationToken = cancellationToken, Obj = obj });
        }

        /// <summary>
        /// Only waits; it does not cancel. The token's source must be cancelled first, or Join
        /// blocks until the delegate returns on its own. Calling it before Start throws, since
        /// thread is still null.
        /// </summary>
        public void EndStop()
        {
            Logger.Debug(">>");
            thread.Join();
            Logger.Debug("<<");
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }

    public class CancellationTokenAndObject
    {
        public CancellationToken CancellationToken;
        public object Obj;
    }
}
