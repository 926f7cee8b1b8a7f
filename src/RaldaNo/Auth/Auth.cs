/*
 * Wraps the Play Games platform for sign-in, player profile, leaderboards and achievements, and
 * returns placeholder values in the editor and Windows player. Every platform call first goes
 * through Initialize, which builds the platform instance once and is guarded by isInit. Sign-in
 * state comes from the platform on Android and from the public IsAuthenticatedFake flag everywhere
 * else. Authenticate sets that flag on editor/desktop. Leaderboard and achievement wrappers check
 * IsAuthenticated first and return quietly when not signed in.
 */
using System;
using RaldaNo.Util;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace RaldaNo.Auth
{
    public class Auth
    {
        /// <summary>
        /// Static event, so handlers get a null sender. On Android it fires after every sign-in
        /// attempt, whether it succeeded or not; on editor/desktop it fires after the fake sign-in.
        /// </summary>
        public static event EventHandler Authenticated;

        /// <summary>
        /// Set only once the platform instance exists, so it stays false on editor/desktop and
        /// Initialize repeats its early checks there.
        /// </summary>
        private static bool isInit;

        protected static void OnAuthenticated(EventArgs e)
        {
            // Copying to a local means a handler removed between the null check and the call
            // cannot cause a null invocation.
            var handler = Authenticated;
            if (handler != null)
                handler(null, e);
        }

        public static bool IsAuthenticated()
        {
            // Non-Android platforms, iOS included, read the fake flag, which stays false until
            // Authenticate runs on editor/desktop or other code sets it.
            if (Application.platform == RuntimePlatform.Android)
            {
                Initialize();
                return PlayGamesPlatform.Instance.IsAuthenticated();
            }

            return IsAuthenticatedFake;
        }

        public static void Authenticate(Action<bool> callback, bool isSilent = true)
        {
            Initialize();

            // An already signed-in user gets the callback with true at once, and Authenticated is
            // not raised again.
            if (IsAuthenticated())
            {
                //already authenticated, just continue
                if (callback != null) callback(true);
                return;
            }

            if (Application.platform == RuntimePlatform.Android)
            {
                // With isSilent true the platform tries to sign in without showing UI; the
                // callback receives its success result.
                PlayGamesPlatform.Instance.Authenticate(isSuccess =>
                {
                    OnAuthenticated(EventArgs.Empty);
                    PlayGamesPlatform.Instance.SetGravityForPopups(Gravity.BOTTOM);

                    if (callback != null)
                        callback(isSuccess);
                }, isSilent);
            }
            else
            {
                // Platforms that are neither Android nor editor/Windows player do nothing here, so
                // the callback is never invoked for them.
                if (Application.platform == RuntimePlatform.OSXEditor ||
                    Application.platform == RuntimePlatform.WindowsEditor ||
                    Application.platform == RuntimePlatform.WindowsPlayer)
                {
                    IsAuthenticatedFake = true;
                    OnAuthenticated(EventArgs.Empty);
                    if (callback != null) callback(true);
                }
            }
        }

        public static void SignOut()
        {
            Initialize();
            PlayGamesPlatform.Instance.SignOut();
        }

        public static void Initialize()
        {
            if (isInit)
                return;

            Log.d("request PlayGamesPlatform initialized", false);

            // Editor/desktop return before isInit is set and before any platform instance is
            // created.
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return;
            }

            // Default client configuration, built with no extra options.
            var config = new PlayGamesClientConfiguration.Builder().Build();

            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.DebugLogEnabled = true;

            isInit = true;
        }

        public static string GetUserId()
        {
            // Editor/desktop get fixed placeholder identity values, so code calling these getters
            // works without the platform.
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return "FakeUserID";
            }

            Initialize();
            return PlayGamesPlatform.Instance.GetUserId();
        }

        public static string GetUserEmail()
        {
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return "FakeUserEmail@where.me";
            }

            Initialize();
            return PlayGamesPlatform.Instance.GetUserEmail();
        }

        public static string GetUserImageUrl()
        {
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return
                    "http://www.newsshare.in/wp-content/uploads/2017/04/Miniclip-8-Ball-Pool-Avatar-11.png";
            }
            
            Initialize();
            return PlayGamesPlatform.Instance.GetUserImageUrl();
        }

        public static string GetUserDisplayName()
        {
            if (Application.platform == RuntimePlatform.OSXEditor ||
                Application.platform == RuntimePlatform.WindowsEditor ||
                Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return "FakeMe";
            }

            Initialize();
            return PlayGamesPlatform.Instance.GetUserDisplayName();
        }


        public static void ShowLeaderboardUI()
        {
            // When not signed in, each leaderboard wrapper returns before calling the platform,
            // and any callback passed in is never called.
            if (!IsAuthenticated())
                return;

            Initialize();
            PlayGamesPlatform.Instance.ShowLeaderboardUI();
        }

        public static void ShowLeaderboardUI(string leaderboardId, LeaderboardTimeSpan span,
            Action<UIStatus> callback)
        {
            if (!IsAuthenticated())
                return;

            Initialize();
            PlayGamesPlatform.Instance.ShowLeaderboardUI(leaderboardId, span, callback);
        }

        public static void ReportScore(long score, string boardId, Action<bool> callback)
        {
            if (!IsAuthenticated())
                return;

            Initialize();
            PlayGamesPlatform.Instance.ReportScore(score, boardId, callback);
        }

        public static void LoadScores(string leaderboardId,
            LeaderboardStart start,
            int rowCount,
            LeaderboardCollection collection,
            LeaderboardTimeSpan timeSpan,
            Action<LeaderboardScoreData> callback)
        {
            if (!IsAuthenticated())
                return;

            Initialize();
            PlayGamesPlatform.Instance.LoadScores(leaderboardId, start, rowCount, collection, timeSpan, callback);
        }

        public static void ShowAchievementsUI()
        {
            // Any exception thrown during the check or the platform call is swallowed, and nothing
            // is reported to the caller.
            try
            {
                if (!IsAuthenticated())
                    return;
                Initialize();

                PlayGamesPlatform.Instance.ShowAchievementsUI();
            }
            catch (Exception)
            {
                //silent
            }
        }

        /// <summary>
        /// Progress defaults to 100.0, the full-completion value. As above, nothing is reported
        /// when not signed in or when an exception is swallowed.
        /// </summary>
        public static void ReportProgress(string achievementID, double progress = 100.0, Action<bool> callback = null)
        {
            try
            {
                if (!IsAuthenticated())
                    return;

                Initialize();

                PlayGamesPlatform.Instance.ReportProgress(achievementID, progress, callback);
            }
            catch (Exception)
            {
                //silent
            }
        }

        /// <summary>
        /// Public and writable, so other code can set or clear the non-Android signed-in state
        /// directly.
        /// </summary>
        public static bool IsAuthenticatedFake = false;
    }
}
