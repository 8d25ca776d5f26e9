/*
 * Static wrappers around Firebase Analytics. They log app open and the current screen, and log
 * taps on two buttons. Both taps go out under one event name, with a ui_name and the seconds spent
 * on the screen. The seconds key differs: time_to_tap here, timeToClick in LogTapNINJA.
 */
using Firebase.Analytics;

public class Analytics
{
    public Analytics()
    {
    }
    public static void LogAppOpen() {
        FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventAppOpen);
    }
    public static void LogScreenName(string screenName) {
        FirebaseAnalytics.SetCurrentScreen(screenName,null);
    }
    public static void LogTapStart(double timeOnScreenInSec) {
        Parameter[] par = {
            new Parameter("ui_name", "btn_start"),
            new Parameter("time_to_tap", timeOnScreenInSec)
        };
        FirebaseAnalytics.LogEvent("fruitninjatimer_tap_ui", par);
    }
    public static void LogTapNINJA(double timeOnScreenInSec) {
        Parameter[] par = {
            new Parameter("ui_name", "tap_to_ninja"),
            new Parameter("timeToClick", timeOnScreenInSec)
        };
        FirebaseAnalytics.LogEvent("fruitninjatimer_tap_ui", par);
    }
}
