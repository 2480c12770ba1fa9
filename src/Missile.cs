using UnityEngine;

/// <summary>
/// Homes on its target until its fuel runs out, then blows up; two missiles that touch are both
/// destroyed.
/// </summary>
public class Missile : MonoBehaviour
{
    public string missileName = "missile";
    public float speed = 26f;
    public float turnSpeed = 90f;
    public float fuel = 10f;
    public Transform target;

    private float fuelLeft;

    /// <summary>
    /// Set by MissilesManager before activation: starts with full fuel, heading for the target.
    /// </summary>
    void OnEnable ()
    {
        fuelLeft = fuel * GameParamsProvider.instance.Params.fuelMultiplier;
        transform.eulerAngles = new Vector3(0f, 0f, AngleToTarget());
    }

    void Update ()
    {
        // A missile given itself as target (see MissilesManager.SetRandomTarget) flies straight.
        if (target != null && target != transform)
        {
            float angle = Mathf.MoveTowardsAngle(transform.eulerAngles.z, AngleToTarget(), turnSpeed * Time.deltaTime);
            transform.eulerAngles = new Vector3(0f, 0f, angle);
        }

        transform.position += transform.up * (speed * GameParamsProvider.instance.Params.speedMultiplier * Time.deltaTime);

        fuelLeft -= Time.deltaTime;
        if (fuelLeft <= 0f)
        {
            MissilesManager.instance.Release(this);
        }
    }

    float AngleToTarget ()
    {
        Vector3 direction = target.position - transform.position;
        return Mathf.Atan2(-direction.x, direction.y) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// The first of the two to hear of the hit reports both; the other is inactive by then and
    /// stays out of it, so each counts once.
    /// </summary>
    void OnTriggerEnter2D (Collider2D other)
    {
        Missile missile = other.GetComponent<Missile>();
        if (missile != null && gameObject.activeSelf)
        {
            GameController.instance.MissileDestroyed(this);
            GameController.instance.MissileDestroyed(missile);
        }
    }
}
