using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The planes, ids 0 to 7, each with a name and a price; plane 0 is free and always unlocked.
/// Prices must match PlayerProfile.CanBuyPlane.
/// </summary>
public class Planes : MonoBehaviour
{
    private static readonly string[] names = { "Classic", "Glider", "Biplane", "Jet", "Racer", "Bomber", "Rocket", "Stealth" };
    private static readonly int[] prices = { 0, 500, 2000, 5000, 20000, 35000, 50000, 80000 };

    private List<int> unlockedIds = new List<int>();

    public void SetUnlockedPlanes (List<int> ids)
    {
        unlockedIds = ids;
    }

    public bool IsUnlocked (int id)
    {
        return id == 0 || unlockedIds.Contains(id);
    }

    public string GetName (int id)
    {
        return names[id];
    }

    public int GetPrice (int id)
    {
        return prices[id];
    }

    public int Count
    {
        get
        {
            return prices.Length;
        }
    }
}
