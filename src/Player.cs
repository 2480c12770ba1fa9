/*
 * Whether the plane moves at all is checked against GameState every frame, and its speed is scaled
 * by the shared speed multiplier and by the boost. Shield and boost last for a set time through
 * Invoke timers, and Reset cancels both timers and puts the plane back where Awake found it. What
 * a collision does depends on the tag of the other collider and, for a missile, on whether the
 * shield is up.
 */
using Missiles;
using UnityEngine;

/// <summary>
/// The plane: flies forward while the game runs, turns by the chosen input, and hands what it
/// touches to GameController.
/// </summary>
public class Player : MonoBehaviour
{
    public float speed = 20f;
    public float turnSpeed = 180f;
    public float boostMultiplier = 1.5f;
    public float boostTime = 4f;
    public float shieldTime = 5f;
    public ButtonsInput buttonsInput;

    private Vector3 startPosition;
    private Vector3 startAngles;
    private bool boostActive;

    void Awake ()
    {
        startPosition = transform.position;
        startAngles = transform.eulerAngles;
        // The handler is added here and removed only in OnDestroy, so state changes still arrive
        // while the plane is inactive after a game over.
        GameState.StateChangedListeners += OnStateChanged;
    }

    void Start ()
    {
        // The buttons stay off until a Running state arrives while the Buttons input type is
        // chosen.
        buttonsInput.Disable();
    }

    void OnDestroy ()
    {
        GameState.StateChangedListeners -= OnStateChanged;
    }

    void OnStateChanged (GameState.States state)
    {
        if (state == GameState.States.Running && Settings.instance.InputType == Settings.InputTypes.Buttons)
        {
            buttonsInput.Enable();
        }
        else
        {
            buttonsInput.Disable();
        }
    }

    void Update ()
    {
        if (GameState.instance.State != GameState.States.Running)
        {
            return;
        }

        // For example, Turn 1 with turnSpeed 180 at 0.02 s per frame rotates 3.6 degrees
        // counterclockwise.
        transform.Rotate(0f, 0f, Turn() * turnSpeed * Time.deltaTime);

        float distance = speed * GameParamsProvider.instance.Params.speedMultiplier * Time.deltaTime;
        // For example, speed 20, speed multiplier 1 and 0.02 s per frame move the plane 0.4 units,
        // or 0.6 while boosted at 1.5.
        transform.position += transform.up * (boostActive ? distance * boostMultiplier : distance);
    }

    /// <summary>
    /// 1 turns left, -1 right.
    /// </summary>
    float Turn ()
    {
        Settings.InputTypes inputType = Settings.instance.InputType;
        if (inputType == Settings.InputTypes.Buttons)
        {
            return buttonsInput.NormalizedTurn;
        }

        if (inputType == Settings.InputTypes.Joystick)
        {
            // The axis is negated, so pushing right gives a negative value, which turns the plane
            // clockwise.
            return -Input.GetAxis("Horizontal");
        }

        if (Input.touchCount > 0)
        {
            // A touch on the left half of the screen turns left and a touch on the right half
            // turns right; only the first touch is read.
            return Input.GetTouch(0).position.x < Screen.width / 2f ? 1f : -1f;
        }

        return 0f;
    }

    public bool ShieldActive { get; private set; }

    public void ActivateShield ()
    {
        ShieldActive = true;
        // The pending timer is cancelled first, so a second shield restarts the full shieldTime
        // and is not ended early by the first one.
        CancelInvoke("EndShield");
        Invoke("EndShield", shieldTime);
    }

    void EndShield ()
    {
        ShieldActive = false;
    }

    public void ActivateBoost ()
    {
        boostActive = true;
        CancelInvoke("EndBoost");
        Invoke("EndBoost", boostTime);
    }

    void EndBoost ()
    {
        boostActive = false;
    }

    public void Reset ()
    {
        // With no method name, this cancels both pending EndShield and EndBoost.
        CancelInvoke();
        ShieldActive = false;
        boostActive = false;
        transform.position = startPosition;
        transform.eulerAngles = startAngles;
        // This brings the plane back after a game over has deactivated it.
        gameObject.SetActive(true);
    }

    void OnTriggerEnter2D (Collider2D other)
    {
        // Anything touched after the game has left Running is ignored.
        if (GameState.instance.State != GameState.States.Running)
        {
            return;
        }

        if (other.CompareTag("Star"))
        {
            GameController.instance.StarCollected(other.gameObject);
        }
        else if (other.CompareTag("Shield") || other.CompareTag("Boost"))
        {
            GameController.instance.PowerUpCollected(other.gameObject);
            other.gameObject.SetActive(false);
        }
        else
        {
            Missile missile = other.GetComponent<Missile>();
            if (missile == null)
            {
                return;
            }

            if (ShieldActive)
            {
                GameController.instance.MissileDestroyed(missile);
            }
            else
            {
                GameController.instance.GameOver(missile);
                // Once deactivated, the plane is not updated or hit again until Reset.
                gameObject.SetActive(false);
            }
        }
    }
}
