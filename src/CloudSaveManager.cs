/*
 * Holds the Android cloud-save back end and forwards Load, Save and Delete to it; before
 * Initialize runs, each of the three calls returns without doing anything.
 */
using UnityEngine;

public class CloudSaveManager : MonoBehaviour
{
    private PlatformCloudSaveManager platformCloudSaveManager;

    public void Initialize (PlatformCloudSaveManager.SaveGameLoaded saveGameLoadedAction)
    {
        // Each call replaces the back end with a new one that uses the given callback.
        platformCloudSaveManager = new AndroidCloudSaveManager(saveGameLoadedAction);
    }
    
    public void Load()
    {
        if (platformCloudSaveManager == null)
        {
            return;
        }

        platformCloudSaveManager.Load();
    }
    
    public void Save(byte[] data)
    {
        if (platformCloudSaveManager == null)
        {
            return;
        }

        platformCloudSaveManager.Save(data);
    }

    public void Delete ()
    {
        if (platformCloudSaveManager == null)
        {
            return;
        }

        platformCloudSaveManager.Delete();
    }
}
