using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Firebase.Analytics;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the scene that the example loads, in real time with its taps; each wait runs frames until
/// the awaited screen shows, with a deadline.
/// </summary>
public class SceneTests
{
    private readonly StringWriter m_output = new StringWriter();
    private Scene m_scene;

    private void Load(int? secondsToCount)
    {
        m_scene = new Scene(secondsToCount, m_output);
        m_scene.Step();
    }

    /// <summary>
    /// Runs frames until done, or fails after ten seconds; returns the seconds it took.
    /// </summary>
    private double Until(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < 10, "timed out; the screen shows: " + m_scene.Shown());
            m_scene.Step();
        }
        return clock.Elapsed.TotalSeconds;
    }

    private double UntilShown(string text)
    {
        return Until(() => m_scene.Shown().Contains(text));
    }

    private void Wait(double seconds)
    {
        Stopwatch clock = Stopwatch.StartNew();
        Until(() => clock.Elapsed.TotalSeconds >= seconds);
    }

    private void Do(string command)
    {
        m_scene.Command(command);
        m_scene.Step();
    }

    /// <summary>
    /// Each analytics event as its first parameter, or its name where it has none.
    /// </summary>
    private static string[] Events()
    {
        return FirebaseAnalytics.Logged.Select(e => e.Value.Length == 0 ? e.Key : e.Value[0].name + "=" + e.Value[0].value).ToArray();
    }

    [Fact]
    public void StartUp_KeepsScreenAwakeAt30FpsAndShowsOnlyStart()
    {
        Load(null);

        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.Equal("[Start] [Round1] [Round2] [Round3] canvas 1080x1920", m_scene.Shown());
        Assert.True(m_scene.Sounds["MenuMusic"].isPlaying);
        Assert.Equal(new[] { "app_open", "screen_name=start" }, Events());
    }

    [Fact]
    public void StartTap_ShowsCountdownOneASecondThenTheRound()
    {
        Load(2);

        m_scene.Command("start");
        Assert.DoesNotContain("[Start]", m_scene.Shown());
        Assert.False(m_scene.Sounds["MenuMusic"].isPlaying);
        Assert.Contains("sound: ClickSound", m_output.ToString());
        double click = UntilShown("countdown 3");
        Assert.InRange(click, 0.45, 0.7);
        Assert.InRange(UntilShown("countdown 3 2"), 0.9, 1.1);
        Assert.InRange(UntilShown("countdown 3 2 1"), 0.9, 1.1);
        UntilShown("timer 0:02");
        Assert.StartsWith("[Pause]", m_scene.Shown());
        Assert.True(m_scene.Sounds["Music"].isPlaying);
        Assert.InRange((double)FirebaseAnalytics.Logged[2].Value[1].value, 0.5, 0.7);
    }

    [Fact]
    public void Pause_FreezesTheTimerAndResumeSkipsThePausedTime()
    {
        Load(3);
        Do("start");
        UntilShown("timer 0:03");

        Do("pause");
        Assert.Contains("[Resume] [Restart]", m_scene.Shown());
        Wait(1.5);
        Assert.Contains("timer 0:03 popup", m_scene.Shown());
        Do("resume");
        Assert.DoesNotContain("popup", m_scene.Shown());
        Assert.Contains("timer 0:03", m_scene.Shown());

        Do("background");
        Assert.Contains("[Resume] [Restart]", m_scene.Shown());
        Do("restart");
        Assert.StartsWith("[Start] [Round1]", m_scene.Shown());
        Assert.False(m_scene.Sounds["Music"].isPlaying);
        Assert.True(m_scene.Sounds["MenuMusic"].isPlaying);
    }

    [Fact]
    public void Run_EndsWithStopThenSecondCountdownThenFinalButton_AndLogsEachStep()
    {
        Load(1);
        Do("start");

        UntilShown("[Stop]");
        Assert.Equal("[Stop] [Round1] [Round2] [Round3] canvas 1080x1920", m_scene.Shown());
        Assert.Contains("sound: EndSound", m_output.ToString());
        Do("stop");
        Assert.Contains("ninja countdown", m_scene.Shown());
        UntilShown("[NINJA]");
        Do("ninja");
        Assert.StartsWith("[Start] [Round1]", m_scene.Shown());
        Assert.False(m_scene.Sounds["Music"].isPlaying);
        Assert.True(m_scene.Sounds["MenuMusic"].isPlaying);

        Assert.Equal(new[]
        {
            "app_open", "screen_name=start", "ui_name=btn_start", "screen_name=initial_countdown",
            "screen_name=main_countdown", "screen_name=tab_to_ninja", "ui_name=tap_to_ninja",
            "screen_name=ninja_countdown", "screen_name=end_ninja", "screen_name=start"
        }, Events());
        Assert.InRange((double)FirebaseAnalytics.Logged[6].Value[1].value, 0, 0.2);
    }

    [Fact]
    public void BackKey_QuitsOnStart_StopsWhenStopShows_EndsSecondCountdown_ElseNothing()
    {
        Load(1);
        Do("start");
        UntilShown("countdown 3");
        Do("back");
        Assert.Contains("countdown 3", m_scene.Shown());
        UntilShown("timer");
        Do("back");
        Assert.Contains("timer", m_scene.Shown());

        UntilShown("[Stop]");
        Do("back");
        Assert.Contains("ninja countdown", m_scene.Shown());
        Assert.Equal("ui_name=tap_to_ninja", Events()[6]);
        Do("back");
        Assert.StartsWith("[Start]", m_scene.Shown());
        Assert.False(Engine.HasQuit);
        Do("back");
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void Rounds_RunDownAfterTheReadySoundThenMakeTheFinalButtonClickable()
    {
        Load(null);

        Do("round1");
        Assert.Contains("sound: ReadySound", m_output.ToString());
        Assert.Contains("before 0:40", m_scene.Shown());
        Assert.False(m_scene.Audio.ninja.enabled);
        Wait(0.5);
        Assert.Contains("before 0:40", m_scene.Shown());
        UntilShown("before 0:39");
        m_scene.Audio.timerRemaining = 0.1f;
        Until(() => !m_scene.Shown().Contains("before"));
        Assert.True(m_scene.Audio.ninja.enabled);
        Wait(0.1);
        Assert.Equal("0:00", m_scene.Audio.timertext.text);

        Do("round2");
        Assert.Contains("before 0:50", m_scene.Shown());
        Do("round3");
        Assert.Contains("before 1:00", m_scene.Shown());
        Do("gameover");
        Assert.Contains("sound: GameOverSound", m_output.ToString());
    }

    [Fact]
    public void FpsCounter_ShowsTheFrameRate()
    {
        Load(null);
        Wait(0.3);

        Assert.StartsWith("Fps: ", m_scene.Fps.text);
        Assert.InRange(double.Parse(m_scene.Fps.text.Substring(5)), 20, 40);
    }

    [Fact]
    public void CanvasFix_FollowsTheScreenAspect_AndSkipsAZeroHeight()
    {
        Load(null);

        Do("screen 1920 1080");
        Assert.Contains("canvas 3413.33x1920", m_scene.Shown());
        Do("screen 1920 0");
        Assert.Contains("canvas 3413.33x1920", m_scene.Shown());
    }

    [Fact]
    public void MainTimer_ShowsTensOfMinutesFromTenMinutes_AndLeavesDigitsWithFewerThanTenSprites()
    {
        Load(null);
        m_scene.MainTimer.gameObject.SetActive(true);

        m_scene.MainTimer.StartCounting(700);
        m_scene.Step();
        Assert.Contains("timer 11:40", m_scene.Shown());
        m_scene.MainTimer.StartCounting(5);
        m_scene.Step();
        Assert.Contains("timer 0:05", m_scene.Shown());
        Scene.Set(m_scene.MainTimer, "m_digits", new Sprite[9]);
        m_scene.MainTimer.StartCounting(700);
        m_scene.Step();
        Assert.Contains("timer 0:05", m_scene.Shown());
    }

    [Fact]
    public void MainTimerCountdown_FiresOnce_AtTheFirstUpdateWhenEmpty()
    {
        Load(null);
        int fired = 0;
        m_scene.MainTimerCountdown.TimeoutEvent += () => fired++;
        Scene.Set(m_scene.MainTimerCountdown, "m_countdownObjects", new GameObject[0]);
        m_scene.MainTimerCountdown.gameObject.SetActive(true);

        m_scene.MainTimerCountdown.StartCounting();
        m_scene.Step();
        Assert.Equal(1, fired);
        Wait(0.2);
        Assert.Equal(1, fired);
    }
}
