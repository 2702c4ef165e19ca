using System;

namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// The application's logging contract; the application hands its logger to the components it creates.
    /// </summary>
    public interface ILogger
    {
        /// <summary>Reports a problem the component recovered from.</summary>
        void LogWarn(string message, Exception exception);
    }
}
