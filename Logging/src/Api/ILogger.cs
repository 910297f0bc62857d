using System;

namespace Logging.Api
{
    /// <summary>
    /// Logging contract. Error takes a message, an exception, or both.
    /// </summary>
    public interface ILogger
    {
        void Debug(string message);

        void Information(string message);

        void Error(string message);

        void Error(Exception exception);

        void Error(string message, Exception exception);
    }
}
