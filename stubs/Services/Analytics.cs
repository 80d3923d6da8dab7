// Stand-in for the game's analytics service: no network; each event is logged as "Kind:value".
using System.Collections.Generic;

public static class Analytics
{
    private static readonly List<string> events = new List<string>();

    // e.g. "EndGameWin:3", "Gun:Ice"; a null value logs as "SceneName:".
    public static IReadOnlyList<string> Events => events;

    public static void LogEndGameWin(string level) => events.Add("EndGameWin:" + level);

    public static void LogEndGameLose(string level) => events.Add("EndGameLose:" + level);

    public static void LogSceneName(string name) => events.Add("SceneName:" + name);

    public static void LogGun(string gunName) => events.Add("Gun:" + gunName);

    internal static void HostReset() => events.Clear();
}
