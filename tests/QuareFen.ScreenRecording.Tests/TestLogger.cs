using System.Collections.Concurrent;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.ScreenRecording.Tests;

/// <summary>The application's logger as the tests hand it in: keeps the warnings.</summary>
internal sealed class TestLogger : ILogger
{
    public ConcurrentQueue<string> Warnings { get; } = new();

    public void LogWarn(string message, Exception exception) => Warnings.Enqueue(message);
}
