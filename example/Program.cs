// Records a window as the application does with the library:
//   Example <output file> <seconds> <max seconds> <max bytes> <window handle> <stop|cancel> [device id]
using System.Globalization;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.ScreenRecording;

if (args.Length < 6)
{
    Console.Error.WriteLine("usage: Example <output file> <seconds> <max seconds> <max bytes> <window handle> <stop|cancel> [device id]");
    return 2;
}

string file = Path.GetFullPath(args[0]);
double seconds = double.Parse(args[1], CultureInfo.InvariantCulture);
var limits = new RecordingLimits(TimeSpan.FromSeconds(double.Parse(args[2], CultureInfo.InvariantCulture)), long.Parse(args[3], CultureInfo.InvariantCulture));
// A handle with a 0x prefix is read as hex, which Convert.ToInt64 accepts with base 16, and any
// other handle as decimal; for example "0x1A" and "26" give the same handle.
var window = new IntPtr(Convert.ToInt64(args[4], args[4].StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? 16 : 10));
// Any sixth argument other than exactly "cancel" ends the recording with Stop.
bool cancel = args[5] == "cancel";
string device = args.Length > 6 ? args[6] : "";

// The host's part: on this machine Windows and the Capture component are stood in for.
QuareFen.ScreenRecording.StandIns.StandIns.Install();

using var recorder = new ScreenRecorder(limits, new DisplayCaptureScope(), new ConsoleLogger());
Console.WriteLine($"IsSupported: {ScreenRecorder.IsSupported}");
Console.WriteLine($"Microphone access: {recorder.GetMicrophoneAccess()}");
bool microphoneAllowed = await recorder.RequestMicrophoneAccessAsync();
Console.WriteLine($"Microphone access requested: {(microphoneAllowed ? "allowed" : "denied")}, now {recorder.GetMicrophoneAccess()}");
// Where access is denied, the user is sent to the settings that can allow it.
if (!microphoneAllowed) recorder.OpenMicrophonePrivacySettings();
foreach (AudioInputDevice input in recorder.GetAudioInputDevices())
    Console.WriteLine($"Audio input: {input.Id} \"{input.Name}\"{(input.IsDefault ? " (default)" : "")}");
Console.WriteLine($"Work area: {recorder.GetWorkAreaOnScreen(window)?.ToString() ?? "none"}");
Console.WriteLine($"Captured area: {recorder.GetCapturedAreaOnScreen(window)?.ToString() ?? "none"}");

// TrySetResult in the handler keeps a repeated Finished from throwing; only the first result is
// kept.
var finished = new TaskCompletionSource<RecordingFinishedEventArgs>();
recorder.Elapsed += (_, elapsed) => Console.WriteLine($"Elapsed: {elapsed:mm\\:ss\\.f}");
recorder.Finished += (_, result) => finished.TrySetResult(result);

// Prepare comes before Start, and both come after the handlers are attached so no Elapsed or
// Finished is missed.
recorder.Prepare(window, file, device);
recorder.Start();
Console.WriteLine($"Recording; SystemDrawsRecordingFrame: {recorder.SystemDrawsRecordingFrame}");
var half = TimeSpan.FromSeconds(seconds / 2);
// Each wait ends early once Finished has fired, for example when a limit is reached. Otherwise,
// with seconds 10, the run records 5 s, pauses 1 s, then records 5 s more.
await Task.WhenAny(finished.Task, Task.Delay(half));
recorder.Suspend();
Console.WriteLine("Suspended for 1 s");
await Task.WhenAny(finished.Task, Task.Delay(1000));
recorder.Resume();
Console.WriteLine("Resumed");
await Task.WhenAny(finished.Task, Task.Delay(half));
if (cancel) recorder.Cancel(); else recorder.Stop();

// Finished may come after Stop or Cancel returns, so the result is awaited rather than read at
// once.
RecordingFinishedEventArgs end = await finished.Task;
Console.WriteLine($"Finished: {end.Reason}, file {end.FilePath}, error {end.Error ?? "none"}");
// The size is read only when the file is there.
Console.WriteLine(File.Exists(file) ? $"File size: {new FileInfo(file).Length} bytes" : "File: none");
return 0;

/// <summary>The application's logger, on the console.</summary>
internal sealed class ConsoleLogger : ILogger
{
    /// <summary>
    /// Only the exception's type name is printed; its message is left out.
    /// </summary>
    public void LogWarn(string message, Exception exception) => Console.WriteLine($"warning: {message} ({exception.GetType().Name})");
}
