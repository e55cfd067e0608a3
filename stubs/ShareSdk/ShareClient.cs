// Stand-in for the sign-in/share SDK: sign-in answers with the profile set here, sharing records the text.
using System;
using System.Collections.Generic;

namespace ShareSdk
{
    public class UserProfile
    {
        public string userIcon;
        public string userName;
        public string userID;
    }

    public static class ShareClient
    {
        /// <summary>
        /// The account that signs in; the host or tests set it. Defaults come from the environment
        /// variables SHARESDK_USER_ICON, SHARESDK_USER_NAME and SHARESDK_USER_ID.
        /// </summary>
        public static UserProfile Profile = new UserProfile
        {
            userIcon = Env("SHARESDK_USER_ICON", ""),
            userName = Env("SHARESDK_USER_NAME", "Player"),
            userID = Env("SHARESDK_USER_ID", "local-player"),
        };

        /// <summary> Every text shared, in order. </summary>
        public static readonly List<string> Shared = new List<string>();

        public static void Authorize(Action<UserProfile> onResult)
        {
            UserProfile profile = Profile;
            Console.WriteLine("[ShareSdk] authorized " + profile.userID + " (" + profile.userName + ")");
            onResult(profile);
        }

        public static void Share(string text, Action<bool> onResult)
        {
            lock (Shared)
            {
                Shared.Add(text);
            }
            Console.WriteLine("[ShareSdk] shared: " + text);
            onResult(true);
        }

        private static string Env(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }
}
