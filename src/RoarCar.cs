/*
 * RoarCar moves the racing bike forward along z each frame, but only while it is GameManager's own
 * bike and the game is in the Playing state. Update picks the speed for the frame: a boost first,
 * then a drift toward the start speed when no throttle or brake came in, then a pull back to
 * maxSpeed. Throttle, Brake, steering and Horn all pass through TakesInput, so they do nothing
 * during a crash or after the race ends. Crash, Respawn and ResetCar set the speed and timers
 * directly, and collisions are passed on to the public delegates.
 */
using System;
using System.Collections;
using Racing;
using UnityEngine;

/// <summary>
/// The player's bike. It rides along +z at currSpeed (in the HUD's unit) while the race runs, and
/// takes throttle, brake, steering and tilt from GuiInGame.
/// </summary>
public class RoarCar : MonoBehaviour
{
    /// <summary>
    /// Dividing by 3.6 turns a speed in the HUD's unit into world units per second; 180 gives 50.
    /// </summary>
    public const float SPEED_TO_UNITS = 1f / 3.6f;
    /// <summary>
    /// Steer keeps x between -6 and 6.
    /// </summary>
    public const float ROAD_HALF_WIDTH = 6f;

    public GameObject bodyObject;
    public GameObject cameraObject;
    public GameObject nearMissEffect;
    public UILabel nameLabel;
    public AudioSource hornSound;
    public float currSpeed;
    public float maxSpeed = 200f;
    public float acceleration = 40f;
    public float brakeDeceleration = 90f;
    public float drag = 15f;
    public float steerSpeed = 9f;
    public float boostDuration = 3f;
    public float boostSpeed = 40f;
    public float hardImpactSpeed = 20f;
    public float hitSpeedFactor = 0.6f;

    public Action<Collision> collisionEntered;
    public Action<Collision> hardCollision;
    public Action<Collider> triggerEntered;

    private bool _tiltEnabled;
    private bool _raceEnded;
    private float _crashEndTime;
    private float _boostEndTime;
    /// <summary>
    /// Starting at -10 makes the first frames count as having no input, and the same start lets
    /// Velocity report no sideways motion until the first steer.
    /// </summary>
    private int _lastInputFrame = -10;
    private float _distance;
    private int _lastSteerFrame = -10;
    private float _steerDirection;

    void Awake()
    {
        // Read once here; only SetTiltEnabled changes it afterwards.
        _tiltEnabled = GameSettings.PrimaryOption;
    }

    void Update()
    {
        if (!IsRiding())
        {
            return;
        }
        // During a crash the speed is left as Crash set it, which is 0, so the bike stands still
        // until the timer runs out.
        if (Time.time >= _crashEndTime)
        {
            if (BoostTime() > 0f)
            {
                // With the defaults the target is 200 + 40 = 240, approached at 80 per second.
                currSpeed = Mathf.MoveTowards(currSpeed, maxSpeed + boostSpeed, acceleration * 2f * Time.deltaTime);
            }
            else if (Time.frameCount - _lastInputFrame > 1)
            {
                // With neither throttle nor brake the bike moves toward the mode's start speed.
                currSpeed = Mathf.MoveTowards(currSpeed, RestartSpeed(), drag * Time.deltaTime);
            }
            else if (currSpeed > maxSpeed)
            {
                // Past a boost, held input brings the bike back to its top speed.
                currSpeed = Mathf.MoveTowards(currSpeed, maxSpeed, drag * Time.deltaTime);
            }
        }
        // At speed 180 and 1/60 s per frame the bike moves 50 / 60 ≈ 0.83 units.
        float step = currSpeed * SPEED_TO_UNITS * Time.deltaTime;
        transform.position = transform.position + new Vector3(0f, 0f, step);
        _distance += step;
    }

    /// <summary>
    /// Only the bike that GameManager races moves by itself: not a garage bike nor the opponent's copy.
    /// </summary>
    private bool IsRiding()
    {
        return null != GameManager.Instance && GameManager.Instance.myRoarCar == this && GameManager.Instance.State == GameManager.GameState.Playing;
    }

    private bool TakesInput()
    {
        return IsRiding() && !_raceEnded && Time.time >= _crashEndTime;
    }

    // throttle, called each frame while held
    public void Throttle()
    {
        if (TakesInput())
        {
            _lastInputFrame = Time.frameCount;
            // Throttle alone never goes past maxSpeed; only a boost takes the bike above it.
            if (currSpeed < maxSpeed)
            {
                currSpeed = Mathf.MoveTowards(currSpeed, maxSpeed, acceleration * Time.deltaTime);
            }
        }
    }

    // brake
    public void Brake()
    {
        if (TakesInput())
        {
            _lastInputFrame = Time.frameCount;
            currSpeed = Mathf.MoveTowards(currSpeed, 0f, brakeDeceleration * Time.deltaTime);
        }
    }

    // steer left
    public void SteerLeft()
    {
        Steer(-1f);
    }

    // steer right
    public void SteerRight()
    {
        Steer(1f);
    }

    // tilt steering, -1..1; counts only while tilt is on
    public void Tilt(float tilt)
    {
        if (_tiltEnabled)
        {
            Steer(Mathf.Clamp(tilt, -1f, 1f));
        }
    }

    // tilt on or off
    public void SetTiltEnabled(bool tiltEnabled)
    {
        _tiltEnabled = tiltEnabled;
    }

    private void Steer(float direction)
    {
        if (TakesInput())
        {
            Vector3 position = transform.position;
            // From x = 5.9, steering right at 9 units per second for 1/60 s gives 6.05, which is
            // clamped to 6.
            position.x = Mathf.Clamp(position.x + direction * steerSpeed * Time.deltaTime, -ROAD_HALF_WIDTH, ROAD_HALF_WIDTH);
            transform.position = position;
            _lastSteerFrame = Time.frameCount;
            _steerDirection = direction;
        }
    }

    // the horn button: sounds the horn and starts a short boost
    public void Horn()
    {
        if (null != hornSound)
        {
            hornSound.Play();
        }
        // The horn sounds even when input is blocked, but the boost starts only when input is
        // taken.
        if (TakesInput())
        {
            _boostEndTime = Time.time + boostDuration;
        }
    }

    // the race-end switch: the player's input no longer steers the bike
    public void SetRaceEnded(bool raceEnded)
    {
        _raceEnded = raceEnded;
    }

    // the rider's name shown with the bike
    public void SetRiderName(string riderName)
    {
        if (null != nameLabel)
        {
            nameLabel.text = riderName;
        }
    }

    public float BoostTime()
    {
        return Mathf.Max(0f, _boostEndTime - Time.time);
    }

    public float Distance()
    {
        return _distance;
    }

    public Vector3 Velocity()
    {
        // Sideways speed counts only if Steer ran this frame or the previous one.
        float side = Time.frameCount - _lastSteerFrame > 1 ? 0f : _steerDirection * steerSpeed;
        return new Vector3(side, 0f, currSpeed * SPEED_TO_UNITS);
    }

    public void Hit()
    {
        // At the default factor, 150 drops to 90.
        currSpeed = currSpeed * hitSpeedFactor;
    }

    public void Crash(float seconds)
    {
        currSpeed = 0f;
        // Clearing the boost keeps it from carrying on once the crash ends.
        _boostEndTime = 0f;
        _crashEndTime = Time.time + seconds;
    }

    public void Respawn(float x, float z)
    {
        transform.position = new Vector3(x, 0f, z);
        currSpeed = RestartSpeed();
        // Ends any crash timer at once, so Update and input take effect from the next frame.
        _crashEndTime = 0f;
    }

    public void ResetCar()
    {
        _distance = 0f;
        _boostEndTime = 0f;
        _crashEndTime = 0f;
        _raceEnded = false;
        currSpeed = RestartSpeed();
    }

    private float RestartSpeed()
    {
        // The start speed is capped at maxSpeed, and it is 0 when there is no GameManager.
        return null != GameManager.Instance ? Mathf.Min(GameManager.Instance.StartSpeed, maxSpeed) : 0f;
    }

    public void UpdateView()
    {
        bodyObject.SetActive(true);
        cameraObject.SetActive(true);
    }

    public void ShowNearMiss()
    {
        if (null != nearMissEffect)
        {
            StartCoroutine(NearMissRoutine());
        }
    }

    private IEnumerator NearMissRoutine()
    {
        nearMissEffect.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        nearMissEffect.SetActive(false);
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collisionEntered != null)
        {
            collisionEntered(collision);
        }
        // collisionEntered fires for every collision, and hardCollision fires as well only when
        // the relative speed is above hardImpactSpeed.
        if (collision.relativeVelocity.magnitude > hardImpactSpeed && hardCollision != null)
        {
            hardCollision(collision);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (triggerEntered != null)
        {
            triggerEntered(other);
        }
    }
}
