/*
 * Reads, writes and deletes a single Google Play Games saved game on Android. Each public call
 * sets the saving and deleting flags and then opens the save. When the open succeeds,
 * SaveGameOpened picks a commit, a delete or a read from those flags. A successful read hands the
 * bytes to the callback held by the base class. Save and Delete do nothing while the player isn't
 * logged in.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;

public class AndroidCloudSaveManager : PlatformCloudSaveManager
{
    /// <summary>
    /// Name of the single saved game that all three operations open.
    /// </summary>
    private const string FILE_NAME = "missiles_save";

    private bool saving;
    private bool deleting;
    /// <summary>
    /// Bytes committed by SaveGameOpened once the open for a Save succeeds.
    /// </summary>
    private byte[] dataToSave;

    PlayGamesPlatform Platform
    {
        get
        {
            // A direct cast, so Social.Active must be a PlayGamesPlatform, or the cast throws
            // InvalidCastException.
            return (PlayGamesPlatform) Social.Active;
        }
    }

    public AndroidCloudSaveManager(SaveGameLoaded saveGameLoadedAction) : base(saveGameLoadedAction)
    {
    }

    /// <summary>
    /// Load clears both flags, so its open ends in a read; it has no login check of its own.
    /// </summary>
    public override void Load ()
    {
        saving = false;
        deleting = false;
        OpenSaveGame();
    }

    public override void Save (byte[] data)
    {
        if (!SocialController.instance.LoggedIn)
        {
            Debug.Log("Cloud save: Not logged in!");
            return;
        }

        // deleting is left unchanged here, but SaveGameOpened checks saving first, so this open
        // still ends in a commit.
        saving = true;
        dataToSave = data;
        OpenSaveGame();
    }

    public override void Delete()
    {
        if (!SocialController.instance.LoggedIn)
        {
            Debug.Log("Cloud save: Not logged in!");
            return;
        }

        saving = false;
        deleting = true;
        OpenSaveGame();
    }

    void OpenSaveGame()
    {
        // Each open's callback gets the flags of the call that made it, so a Load, Save or Delete
        // made before the callback arrives can't change what it does.
        bool openSaving = saving;
        bool openDeleting = deleting;
        // Reads from cache or network, and a conflict between copies is settled by keeping the one
        // with the longest playtime.
        Platform.SavedGame.OpenWithAutomaticConflictResolution(FILE_NAME, DataSource.ReadCacheOrNetwork,
            SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, (status, metadata) =>
            {
                saving = openSaving;
                deleting = openDeleting;
                SaveGameOpened(status, metadata);
            });
    }

    void SaveGameOpened(SavedGame.SavedGameRequestStatus status, ISavedGameMetadata metadata)
    {
        if (status != SavedGame.SavedGameRequestStatus.Success)
        {
            Debug.LogWarning("Error opening cloud save: " + status);
        }
        else
        {
            if (saving)
            {
                // The metadata update is built with no fields set, so the commit writes the data
                // bytes with empty metadata changes.
                SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();

                SavedGameMetadataUpdate updatedMetadata = builder.Build();

                Platform.SavedGame.CommitUpdate(metadata, updatedMetadata, dataToSave, SaveGameWritten);
            }
            else
            {
                if (deleting)
                {
                    // No callback is passed, so the result of a delete isn't reported.
                    Platform.SavedGame.Delete(metadata);
                }
                else
                {
                    Platform.SavedGame.ReadBinaryData(metadata, SaveGameDataLoaded);
                }
            }
        }
    }

    void SaveGameWritten(SavedGame.SavedGameRequestStatus status, ISavedGameMetadata metadata)
    {
        if (status != SavedGame.SavedGameRequestStatus.Success)
        {
            Debug.LogWarning("Error saving game to cloud: " + status);
        }
        else
        {
            Debug.Log("Saved: " + metadata.Description);
        }
    }

    void SaveGameDataLoaded(SavedGame.SavedGameRequestStatus status, byte[] data)
    {
        if (status != SavedGame.SavedGameRequestStatus.Success)
        {
            Debug.LogWarning("Error reading cloud save: " + status);
        }
        else
        {
            // A successful read that returns null data counts as no save, and the callback isn't
            // called.
            if (data == null)
            {
                Debug.Log("No cloud save data");
                return;
            }

            saveGameLoadedAction(data);
        }
    }
}
