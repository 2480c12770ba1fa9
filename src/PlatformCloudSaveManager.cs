/*
 * Base class for cloud-save back ends: subclasses implement Load, Save and Delete and pass loaded
 * bytes to the callback stored at construction.
 */
using UnityEngine;

public abstract class PlatformCloudSaveManager
{
    public delegate byte[] ResolveSaveGameConflicts(byte[][] datas);
    public delegate void SaveGameLoaded(byte[] data);

    public abstract void Load();
    public abstract void Save(byte[] data);
    public abstract void Delete ();

    protected SaveGameLoaded saveGameLoadedAction;

    public PlatformCloudSaveManager (SaveGameLoaded saveGameLoadedAction)
    {
        this.saveGameLoadedAction = saveGameLoadedAction;
    }
}
