using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out inactive copies of its (inactive) prefab, reusing the ones it made that are inactive
/// again.
/// </summary>
public class ObjectPool : MonoBehaviour
{
    public GameObject prefab;

    private List<GameObject> objects = new List<GameObject>();

    public GameObject Obtain()
    {
        foreach (GameObject pooled in objects)
        {
            if (!pooled.activeSelf)
            {
                return pooled;
            }
        }

        GameObject created = Instantiate(prefab);
        objects.Add(created);
        return created;
    }
}
