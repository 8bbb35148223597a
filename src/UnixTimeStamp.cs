/*
 * Keeps a server-corrected Unix clock and turns durations or target timestamps into localized or
 * colon-separated text. SetServerDelta should run before TimeStamp is trusted, and OnLangChanged
 * must run before the text methods, or the unit labels are null and print as nothing.
 */
using System;

internal static class UnixTimeStamp
{
    /// <summary>
    /// ServerDelta is the offset in seconds from the local clock to the server clock.
    /// </summary>
    public static long ServerDelta;
    public static void SetServerDelta(long serverTime)
    {
        // A server time of 1000 against a local time of 990 gives a delta of 10.
        ServerDelta = serverTime - (long)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
    }
    /// <summary>
    /// The local epoch seconds plus the delta are cut to an int.
    /// </summary>
    public static int TimeStamp {get{ {return (int)(ServerDelta + (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);}}}

    static string _langDays;
    static string _langHours;
    static string _langMinutes;
    static string _langSec;

    public static void OnLangChanged()
    {
        _langDays = Lang.Get("time_days");
        _langHours = Lang.Get("time_hours");
        _langMinutes = Lang.Get("time_minutes");
        _langSec = Lang.Get("time_seconds");
    }

    /// <summary>
    /// Takes a duration, not a timestamp, and shows its two largest units. For 3725 seconds, it
    /// shows 1 hour and 2 minutes, and negative values show 0 seconds.
    /// </summary>
    public static string GetReadable(int uts)
    {
        if (uts < 0) uts = 0;
        var ts = new TimeSpan(0, 0, uts);
        if (ts.Days > 0)
        {
            var res = ts.Days + _langDays;
            return res + " " + ts.Hours + _langHours;
        }
        if (ts.Hours > 0)
        {
            var res = ts.Hours + _langHours;
            return res + " " + ts.Minutes + _langMinutes;

        }
        if (ts.Minutes > 0)
        {
            var res = ts.Minutes + _langMinutes;
            return res + " " + ts.Seconds + _langSec;
        }
        return ts.Seconds + _langSec;
    }

    public static string GetReadableTimeSpan(int uts)
    {
        // Takes an absolute target timestamp. Past targets clamp to now, so they show 0 seconds.
        if (uts < TimeStamp) uts = TimeStamp;
        var d = uts - TimeStamp;
        var ts = new TimeSpan(0, 0, d);
        if (ts.TotalMinutes < 1)
        {
            return ts.Seconds + _langSec;
        }
        if (ts.TotalHours < 1)
        {
            return ts.Minutes + _langMinutes + " " + ts.Seconds + _langSec;
        }
        if (ts.TotalDays < 1)
        {
            return ts.Hours + _langHours + " " + ts.Minutes + _langMinutes;
        }
        return ts.Days + _langDays + " " + ts.Hours + _langHours;
    }

    public static string GetDottedTimeSpan(int uts, bool showHours = true)
    {
        if (uts < TimeStamp) uts = TimeStamp;
        var d = uts - TimeStamp;
        var ts = new TimeSpan(0, 0, d);
        var res = string.Empty;
        // Hours include whole days, so 90000 seconds shows "25:00:00". With showHours false, the
        // hours field is dropped when under an hour remains.
        if ((ts.Hours + ts.Days * 24 > 0) || showHours)
        {
            res += (ts.Hours + ts.Days*24).ToString("00") + ":";
        }
        res += ts.Minutes.ToString("00") + ":"; 
        res += ts.Seconds.ToString("00");
        return res;
    }

    public static string GetDottedTime(long uts)
    {
        // The argument is read as DateTime ticks, not Unix seconds, and shown in local time.
        var d = new DateTime(uts);
        d = d.ToLocalTime();
        var res = d.Hour.ToString("00") + ":";
        res += d.Minute.ToString("00") + ":";
        res += d.Second.ToString("00");
        return res;
    }

}
