// Stand-in for Google Play Games (GooglePlayGames): sign-in, scores, achievements and saved games, all local.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>Host knob: SignInAvailable (sign-in succeeds). Reset signs out and starts a fresh, active platform.</summary>
    public static class PlayGamesHost
    {
        public static bool SignInAvailable = true;

        public static void Reset()
        {
            SignInAvailable = true;
            PlayGamesPlatform.Instance.SignOut();
            Social.Active = PlayGamesPlatform.Instance = new PlayGamesPlatform();
        }
    }

    /// <summary>The platform is also its local user.</summary>
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser
    {
        public static PlayGamesPlatform Instance { get; internal set; } = new PlayGamesPlatform();

        bool signedIn;

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ISavedGameClient SavedGame
        {
            get { return new SavedGameClient(this); }
        }

        public ILocalUser localUser
        {
            get { return this; }
        }

        public bool authenticated
        {
            get { return signedIn; }
        }

        public void Authenticate(Action<bool> callback)
        {
            // Sign-in succeeds or fails only by SignInAvailable, and the callback runs before
            // Authenticate returns; the real sign-in is asynchronous and may show UI.
            signedIn = PlayGamesHost.SignInAvailable;
            Debug.Log("Play Games: sign-in " + (signedIn ? "ok" : "failed"));
            callback(signedIn);
        }

        public void SignOut()
        {
            if (signedIn) Debug.Log("Play Games: signed out");
            signedIn = false;
        }

        /// <summary>Prints what a call does and tells whether it is done (only when signed in).</summary>
        bool Call(string what)
        {
            Debug.Log("Play Games: " + what + (signedIn ? "" : " refused, not signed in"));
            return signedIn;
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool done = Call("score " + score + " to " + board);
            if (callback != null) callback(done);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool done = Call("achievement " + achievementID + " at " + progress + "%");
            if (callback != null) callback(done);
        }

        public void ShowAchievementsUI()
        {
            // No UI opens here; the call is only logged, and while signed out the log says it was
            // refused.
            Call("show achievements");
        }

        public void ShowLeaderboardUI()
        {
            Call("show all leaderboards");
        }

        public void ShowLeaderboardUI(string leaderboardId)
        {
            Call("show leaderboard " + leaderboardId);
        }
    }

    /// <summary>
    /// Saved games kept in memory, or in files in the SAVEDGAMES folder when that is set; a
    /// file never committed reads as empty.
    /// </summary>
    class SavedGameClient : ISavedGameClient
    {
        static readonly Dictionary<string, byte[]> cloud = new Dictionary<string, byte[]>();
        static readonly object sync = new object();
        readonly PlayGamesPlatform platform;

        public SavedGameClient(PlayGamesPlatform platform)
        {
            this.platform = platform;
        }

        class Metadata : ISavedGameMetadata
        {
            public string Description { get; set; } = "";
            public string Filename { get; set; }
        }

        static string PathOf(string file)
        {
            string dir = Environment.GetEnvironmentVariable("SAVEDGAMES");
            if (string.IsNullOrEmpty(dir)) return null;
            Directory.CreateDirectory(dir);
            return Path.Combine(dir, file);
        }

        SavedGame.SavedGameRequestStatus Status
        {
            get { return platform.authenticated ? SavedGame.SavedGameRequestStatus.Success : SavedGame.SavedGameRequestStatus.AuthenticationError; }
        }

        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            SavedGame.ConflictResolutionStrategy resolutionStrategy, Action<SavedGame.SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            Debug.Log("Play Games: open saved game " + filename);
            // The data source and conflict strategy are ignored, and the callback runs at once;
            // the real client answers asynchronously.
            callback(Status, Status == SavedGame.SavedGameRequestStatus.Success ? new Metadata { Filename = filename } : null);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGame.SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            // The metadata update is ignored, so a saved game's description stays empty after any
            // commit.
            SavedGame.SavedGameRequestStatus status = Status;
            if (status == SavedGame.SavedGameRequestStatus.Success)
            {
                lock (sync)
                {
                    string path = PathOf(metadata.Filename);
                    if (path != null) File.WriteAllBytes(path, data);
                    else cloud[metadata.Filename] = (byte[])data.Clone();
                }
                Debug.Log("Play Games: committed " + data.Length + " bytes to " + metadata.Filename);
            }
            callback(status, metadata);
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGame.SavedGameRequestStatus, byte[]> callback)
        {
            SavedGame.SavedGameRequestStatus status = Status;
            byte[] data = null;
            if (status == SavedGame.SavedGameRequestStatus.Success)
            {
                lock (sync)
                {
                    string path = PathOf(metadata.Filename);
                    if (path != null) data = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
                    else data = cloud.TryGetValue(metadata.Filename, out byte[] d) ? (byte[])d.Clone() : new byte[0];
                }
                Debug.Log("Play Games: read " + data.Length + " bytes from " + metadata.Filename);
            }
            callback(status, data);
        }

        public void Delete(ISavedGameMetadata metadata)
        {
            if (!platform.authenticated) return;
            lock (sync)
            {
                string path = PathOf(metadata.Filename);
                if (path != null) File.Delete(path);
                else cloud.Remove(metadata.Filename);
            }
            Debug.Log("Play Games: deleted " + metadata.Filename);
        }
    }
}

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    /// <summary>Holds the saved game enums, so callers write SavedGame.SavedGameRequestStatus.</summary>
    public class SavedGame
    {
        /// <summary>
        /// Fewer values than the library's enum, which also reports timeout, internal and bad-input
        /// errors.
        /// </summary>
        public enum SavedGameRequestStatus
        {
            Success,
            AuthenticationError
        }

        public enum ConflictResolutionStrategy
        {
            UseLongestPlaytime
        }
    }

    public interface ISavedGameMetadata
    {
        string Description { get; }
        string Filename { get; }
    }

    public class SavedGameMetadataUpdate
    {
        public class Builder
        {
            public SavedGameMetadataUpdate Build()
            {
                return new SavedGameMetadataUpdate();
            }
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            SavedGame.ConflictResolutionStrategy resolutionStrategy, Action<SavedGame.SavedGameRequestStatus, ISavedGameMetadata> callback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate update, byte[] data,
            Action<SavedGame.SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGame.SavedGameRequestStatus, byte[]> callback);
        void Delete(ISavedGameMetadata metadata);
    }
}
