/*
 * Keeps one random cloud in each grid cell around the camera. The world is divided into square
 * quadrants of quadrantSize, and a fixed array of Quadrant slots records which cell each pooled
 * cloud occupies. CreateClouds fills the slots and starts UpdateClouds. Every updateInterval,
 * UpdateClouds frees the slots outside the camera's window and fills each empty window cell from a
 * free slot. RemoveClouds stops the loop and deactivates every cloud.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class CloudsManager : MonoBehaviour
{
    public static CloudsManager instance;

    public Camera gameCamera;

    public ObjectPool[] cloudPools;

    private Quadrant[] quadrants;

    public float updateInterval = 0.5f;
    public float quadrantSize = 80f;
    public float spread = 0.2f;
    public float cloudsRotation = 30f;

    private int additionalQuadrants = 1;

    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        float height = 2f * gameCamera.orthographicSize;
        float width = height * gameCamera.aspect;
        float size = Mathf.Max(width, height) * 0.8f;

        // Window half-width in cells. For example, orthographicSize 50 and aspect 0.5625 give
        // height 100, width 56.25 and size 80. With quadrantSize 80 this is ceil(80*3/80/2) = 2, a
        // 5x5 window, and numQuadrants is (3*2)^2 = 36 slots.
        additionalQuadrants = Mathf.CeilToInt(size * 3f / quadrantSize / 2f);
        // (additionalQuadrants*2+2)^2 slots always exceed the (additionalQuadrants*2+1)^2 window
        // cells, so once outside slots are cleared, ObtainFreeQuadrant finds a slot for every
        // empty cell.
        int numQuadrants = (int) Mathf.Pow((additionalQuadrants + 1) * 2, 2f);

        quadrants = new Quadrant[numQuadrants];
        for (int i = 0; i < quadrants.Length; i++)
        {
            quadrants[i] = new Quadrant();
        }
    }
	
    void Start ()
    {
        CreateClouds();
    }

    public void CreateClouds ()
    {
        int cameraX = Mathf.RoundToInt(gameCamera.transform.position.x / quadrantSize);
        int cameraY = Mathf.RoundToInt(gameCamera.transform.position.y / quadrantSize);

        int x = cameraX - additionalQuadrants;
        int y = cameraY - additionalQuadrants;

        // Assigns cells row by row across the window width. Every slot is filled, so slots beyond
        // the window's cell count land in rows above it, and the first UpdateClouds pass clears
        // them.
        foreach (Quadrant quadrant in quadrants)
        {
            PopulateQuadrant(quadrant, x, y);

            x++;
            if (x > cameraX + additionalQuadrants)
            {
                x = cameraX - additionalQuadrants;
                y++;
            }
        }

        // Started by name so that RemoveClouds can stop it with StopCoroutine using the same name.
        StartCoroutine("UpdateClouds");
    }

    public void RemoveClouds ()
    {
        StopCoroutine("UpdateClouds");
        foreach (Quadrant quadrant in quadrants)
        {
            ClearQuadrant(quadrant);
        }
    }

    IEnumerator UpdateClouds ()
    {
        while (true)
        {
            // The camera's cell is the nearest quadrant index, so the window is centered on the
            // cell whose center lies closest to the camera.
            int cameraX = Mathf.RoundToInt(gameCamera.transform.position.x / quadrantSize);
            int cameraY = Mathf.RoundToInt(gameCamera.transform.position.y / quadrantSize);

            foreach (Quadrant quadrant in quadrants)
            {
                if (quadrant.x < cameraX - additionalQuadrants || quadrant.x > cameraX + additionalQuadrants ||
                    quadrant.y < cameraY - additionalQuadrants || quadrant.y > cameraY + additionalQuadrants)
                {
                    ClearQuadrant(quadrant);
                }
            }

            for (int x = cameraX - additionalQuadrants; x < cameraX + additionalQuadrants + 1; x++)
            {
                for (int y = cameraY - additionalQuadrants; y < cameraY + additionalQuadrants + 1; y++)
                {
                    // A linear scan over all slots for each cell; a cell counts as filled only
                    // when an occupied slot has matching coordinates.
                    bool populated = false;
                    foreach (Quadrant quadrant in quadrants)
                    {
                        if (!quadrant.free && quadrant.x == x && quadrant.y == y)
                        {
                            populated = true;
                            break;
                        }
                    }

                    if (!populated)
                    {
                        PopulateQuadrant(ObtainFreeQuadrant(), x, y);
                    }
                }
            }

            // Uses scaled time, so the loop waits longer while Time.timeScale is lowered and
            // doesn't advance while it is 0.
            yield return new WaitForSeconds(updateInterval);
        }
    }

    Quadrant ObtainFreeQuadrant ()
    {
        foreach (Quadrant quadrant in quadrants)
        {
            if (quadrant.free)
            {
                return quadrant;
            }
        }

        // Returns null when every slot is occupied.
        return null;
    }

    void ClearQuadrant (Quadrant quadrant)
    {
        if (quadrant.cloud != null)
        {
            quadrant.cloud.SetActive(false);
            quadrant.cloud = null;
        }

        quadrant.free = true;
    }

    void PopulateQuadrant (Quadrant quadrant, int x, int y)
    {
        quadrant.free = false;
        quadrant.x = x;
        quadrant.y = y;

        // Each cloud is offset up to spread*quadrantSize from its cell center on each axis; with
        // the defaults that is 0.2*80 = 16 units.
        float offsetAmount = spread * quadrantSize;

        ObjectPool cloudPool = cloudPools[Random.Range(0, cloudPools.Length)];
        GameObject cloud = cloudPool.Obtain();
        cloud.transform.position = new Vector3(x * quadrantSize + Random.Range(-offsetAmount, offsetAmount),
            y * quadrantSize + Random.Range(-offsetAmount, offsetAmount), cloud.transform.position.z);
        // About half of the clouds are turned a further 180 degrees.
        cloud.transform.eulerAngles = new Vector3(0, 0, cloudsRotation + (Random.Range(0f, 1f) < 0.5f ? 0f : 180f));
        cloud.SetActive(true);
        quadrant.cloud = cloud;
    }

    class Quadrant
    {
        public GameObject cloud;
        public int x;
        public int y;
        public Vector2 position;

        /// <summary>
        /// A free slot's x and y keep stale values, which the populated check ignores.
        /// </summary>
        public bool free = true;
    }
}
