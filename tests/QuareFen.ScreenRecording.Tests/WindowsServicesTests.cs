using QuareFen.ScreenRecording.StandIns;
using Windows.Devices.Enumeration;
using Windows.Security.Authorization.AppCapabilityAccess;
using Xunit;

// The stand-ins' state (the microphone's access, the watched microphones, the settings) is the
// process's, and a test finds its recorder's watcher as the last one created: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QuareFen.ScreenRecording.Tests;

/// <summary>Microphone access, audio input changes and the privacy settings, through the stand-ins for Windows' services.</summary>
public class WindowsServicesTests
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

    private readonly TestLogger logger = new();

    private ScreenRecorder CreateRecorder()
    {
        StandIns.StandIns.Install();
        return new ScreenRecorder(new RecordingLimits(TimeSpan.FromMinutes(1), long.MaxValue), new DisplayCaptureScope(), logger);
    }

    private static async Task WaitUntil(Func<bool> condition)
    {
        var waited = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(waited.Elapsed < Timeout, "Timed out.");
            await Task.Delay(20);
        }
    }

    [Fact]
    public void GetMicrophoneAccess_FollowsTheCapabilitysStatus()
    {
        using var recorder = CreateRecorder();

        // Prompt required maps to NeedsPrompt and Allowed to Allowed. All three denial statuses
        // map to Denied, and none of the five logs a warning.
        foreach (var (status, access) in new[]
        {
            (AppCapabilityAccessStatus.UserPromptRequired, MicrophoneAccess.NeedsPrompt),
            (AppCapabilityAccessStatus.Allowed, MicrophoneAccess.Allowed),
            (AppCapabilityAccessStatus.DeniedByUser, MicrophoneAccess.Denied),
            (AppCapabilityAccessStatus.DeniedBySystem, MicrophoneAccess.Denied),
            (AppCapabilityAccessStatus.NotDeclaredByApp, MicrophoneAccess.Denied),
        })
        {
            MicrophonePrivacy.SwitchAccess(status);
            Assert.Equal(access, recorder.GetMicrophoneAccess());
        }
        Assert.Empty(logger.Warnings);
    }

    [Theory]
    [InlineData("Allowed", true)]
    [InlineData("DeniedByUser", false)]
    public async Task RequestMicrophoneAccessAsync_AnswersThePrompt_AndReportsTheChange(string answer, bool allowed)
    {
        // Access starts at prompt required, and the variable gives the prompt's answer as a status
        // name. The request returns true only for Allowed, and MicrophoneAccessChanged must fire
        // either way.
        MicrophonePrivacy.SwitchAccess(AppCapabilityAccessStatus.UserPromptRequired);
        Environment.SetEnvironmentVariable("QUAREFEN_STANDIN_MICROPHONE_PROMPT", answer);
        using var recorder = CreateRecorder();
        var changed = new TaskCompletionSource();
        recorder.MicrophoneAccessChanged += (_, _) => changed.TrySetResult();

        Assert.Equal(allowed, await recorder.RequestMicrophoneAccessAsync());
        await changed.Task.WaitAsync(Timeout);
        Assert.Equal(allowed ? MicrophoneAccess.Allowed : MicrophoneAccess.Denied, recorder.GetMicrophoneAccess());
    }

    [Fact]
    public async Task AudioInputDevicesChanged_ReportsMicrophonesPluggedInAndUnplugged_NotThosePresent()
    {
        Environment.SetEnvironmentVariable("QUAREFEN_STANDIN_MICROPHONES", "mic-1=Built-in Microphone");
        // This recorder is not in a using statement; it is disposed explicitly at the end, so the
        // watcher's status can be checked afterwards.
        var recorder = CreateRecorder();
        int changes = 0;
        recorder.AudioInputDevicesChanged += (_, _) => Interlocked.Increment(ref changes);
        // The watcher created last is this recorder's, which holds only because tests run one at a
        // time.
        var watcher = DeviceEnumeration.LastWatcher;

        // The watcher raises its events in order: at EnumerationCompleted, mic-1's Added has been raised.
        await WaitUntil(() => watcher.Status == DeviceWatcherStatus.EnumerationCompleted);
        // mic-1 was present from the start, so its Added event must not count as a change.
        Assert.Equal(0, Volatile.Read(ref changes));

        // Plugging in a device must raise exactly one change, and the list then shows both devices
        // in order.
        DeviceEnumeration.PlugIn("usb-2", "USB Headset");
        await WaitUntil(() => Volatile.Read(ref changes) == 1);
        Assert.Equal(new[] { "mic-1", "usb-2" }, recorder.GetAudioInputDevices().Select(device => device.Id));

        DeviceEnumeration.Unplug("mic-1");
        await WaitUntil(() => Volatile.Read(ref changes) == 2);
        // Once mic-1 is unplugged, usb-2 is the only device and now carries true.
        Assert.Equal(new[] { new AudioInputDevice("usb-2", "USB Headset", true) }, recorder.GetAudioInputDevices());

        recorder.Dispose();
        // Disposing the recorder must leave its device watcher stopped.
        Assert.Equal(DeviceWatcherStatus.Stopped, watcher.Status);
    }

    [Fact]
    public async Task OpenMicrophonePrivacySettings_RunsTheLauncherWithTheSettingsUri()
    {
        string launched = Path.Combine(Path.GetTempPath(), "quarefen-tests", Guid.NewGuid() + ".txt");
        Directory.CreateDirectory(Path.GetDirectoryName(launched));
        Environment.SetEnvironmentVariable("QUAREFEN_STANDIN_LAUNCHED", launched);
        using var recorder = CreateRecorder();

        recorder.OpenMicrophonePrivacySettings();

        // The launch may finish after the call returns, so the test polls until the file holds the
        // settings URI and a newline.
        await WaitUntil(() => File.Exists(launched) && File.ReadAllText(launched) == "ms-settings:privacy-microphone\n");
        Assert.Empty(logger.Warnings);
    }
}
