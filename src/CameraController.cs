using UnityEngine;

/// <summary>
/// Follows the target at offset, moving towards it at speed.
/// </summary>
public class CameraController : MonoBehaviour
{
    public static CameraController instance;

    public Transform target;
    public float speed = 20f;
    public Vector2 offset;

    private float defaultSpeed;
    private bool snap;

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

        defaultSpeed = speed;
    }

    void LateUpdate ()
    {
        transform.position = snap ? Goal() : Vector3.Lerp(transform.position, Goal(), speed * Time.deltaTime);
        snap = false;
    }

    /// <summary>
    /// Snaps to the target now and again at the next LateUpdate, after the target itself has been
    /// reset; restores the default speed.
    /// </summary>
    public void Reset ()
    {
        speed = defaultSpeed;
        transform.position = Goal();
        snap = true;
    }

    Vector3 Goal ()
    {
        return new Vector3(target.position.x + offset.x, target.position.y + offset.y, transform.position.z);
    }
}
