using UnityEngine;

public static class SpawnUtils
{
    /// <summary>
    /// Puts the transform at a random distance from center, at a random angle (degrees from up,
    /// counterclockwise like eulerAngles z) taken from one of the ranges; z is kept.
    /// </summary>
    public static void RandomizePosition(Transform transform, Vector3 center, FloatRange distanceRange, FloatRange[] angleRanges)
    {
        FloatRange angleRange = angleRanges[Random.Range(0, angleRanges.Length)];
        float angle = Random.Range(angleRange.min, angleRange.max) * Mathf.Deg2Rad;
        float distance = Random.Range(distanceRange.min, distanceRange.max);
        transform.position = new Vector3(center.x - Mathf.Sin(angle) * distance,
            center.y + Mathf.Cos(angle) * distance, transform.position.z);
    }
}
