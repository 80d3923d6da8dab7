// Stand-in for UnityEngine.Social (sign-in, achievements and leaderboards): no network; each
// report and score is recorded and answered success in the next frame, as a service answers
// later; the screens asked for are recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Social
    {
        public struct ProgressReport
        {
            public string AchievementId;
            public double Progress;
        }

        public struct ScoreReport
        {
            public long Score;
            public string Board;
        }

        private static readonly List<ProgressReport> progressReports = new List<ProgressReport>();
        private static readonly List<ScoreReport> scoreReports = new List<ScoreReport>();
        private static readonly List<string> screensShown = new List<string>();
        private static readonly List<Action<bool>> answers = new List<Action<bool>>();

        // Answers success to the reports made before this frame.
        internal static void HostUpdate()
        {
            var due = answers.ToArray();
            answers.Clear();
            foreach (var callback in due) callback?.Invoke(true);
        }

        public static IReadOnlyList<ProgressReport> ProgressReports => progressReports;

        public static IReadOnlyList<ScoreReport> ScoreReports => scoreReports;

        // "Achievements" or "Leaderboard" for each screen asked for, in order.
        public static IReadOnlyList<string> ScreensShown => screensShown;

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            progressReports.Add(new ProgressReport { AchievementId = achievementID, Progress = progress });
            answers.Add(callback);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scoreReports.Add(new ScoreReport { Score = score, Board = board });
            answers.Add(callback);
        }

        public static void ShowAchievementsUI() => screensShown.Add("Achievements");

        public static void ShowLeaderboardUI() => screensShown.Add("Leaderboard");

        internal static void HostReset()
        {
            progressReports.Clear();
            scoreReports.Clear();
            screensShown.Clear();
            answers.Clear();
        }
    }
}
