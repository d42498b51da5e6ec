/*
 * Caches the car's four wheel colliders from CarControl. While enabled, it measures every 0.15 s
 * how far the car moved while grounded and reports each step to GameLogic.Driving. OnEnable finds
 * GameLogic and starts the repeating UpdateJumpAndDrift, and OnDisable stops it. It also exposes
 * signed forward speed, an airborne flag derived from airState, and a way to freeze the
 * rigidbody's horizontal movement.
 */
using UnityEngine;

public class CarLogic : MonoBehaviour
{
    public const float MAX_VEL_FOR_REPOSITION = 3;
    public const float MAX_ANG_VEL_FOR_REPOSITION = 3;
    
    #region Constants

    private const string NAME_GAME_OBJECT_NITRO_PARTICLES = "NitroParticlesParent";

    private const string NAME_GAME_OBJECT_BRAKE_LIGHT_PARENT = "BrakelightsParent";
    private const string NAME_GAME_OBJECT_BRAKE_LIGHT_EMISSIVE_MAT = "BrakelightsMat";
    private const string EMISSIVE_PROPERTY_NAME_SHADER = "_EmissiveAmount";
    private const float MIN_VELOCITY_REVERSE_FOR_BRAKE_LIGHT = 2f;
    private const float TIME_UPDATE_JUMP_AND_DRIFT = 0.15f;

    #endregion

    public GameLogic gameLogic;

    private const float VEL_MAX_STOPED_CAR = 0.5f;

    public enum Stunt
    {
        None, Drifting, Jumping, Burning
    }


    #region Drifting Vars
    private WheelCollider wheelFL;
    private WheelCollider wheelFR;
    private WheelCollider wheelRL;
    private WheelCollider wheelRR;
    #endregion
    
    #region Stunts Vars

    [HideInInspector]
    public CarControl carControl;

    // for finding actual direction of the car  
    private Vector2 forwardCar = Vector3.zero;
    private Vector2 forwardVelCar = Vector3.zero;
    private const float MAX_ANGLE_STRAIGHT = 0.99f;
    private const float MAX_VEL_BURNOUT = 8f;

    private Transform myTransform;
    private const float MAX_ANGLE_DRIFTING = 0.978f;

    #region Airing

    private bool isJumping;
    /// <summary>
    /// isAiring treats any value below 1, including the default 0, as airborne.
    /// </summary>
    public int airState;

    public WheelCollider WheelFL
    {
        get { return wheelFL; }
    }

    public WheelCollider WheelFR
    {
        get { return wheelFR; }
    }

    public WheelCollider WheelRL
    {
        get { return wheelRL; }
    }

    public WheelCollider WheelRR
    {
        get { return wheelRR; }
    }

    public bool isAiring
    {
        get { return airState < 1; }
    }

    #endregion
    #endregion

    #region Meter Drive vars

    private float metersDrive;
    /// <summary>
    /// Null means there is no reference point. The first grounded tick only records the position,
    /// and leaving the ground resets it to null so distance covered in the air is never reported.
    /// </summary>
    private Vector3? lastPositionDrive = null;
    private bool isDriving;

    #endregion

    #region Sliding Var

    private int lastWheelsSlidingValue;
    public int wheelsSlidingValue;
    private Rigidbody myRigidbody;
    public bool isSliding { get { return wheelsSlidingValue > 0; } }


    #endregion

    #region Brake Lights Vars

    private Transform[] brakesLights;
    public Material materialEmissive;
    private int emissivePropertyId = Shader.PropertyToID(EMISSIVE_PROPERTY_NAME_SHADER);

    #endregion
    


	private void Awake()
    {
        carControl = GetComponent<CarControl>();
        // A wheel not assigned in CarControl leaves its collider field null.
        if (carControl.WheelFL)
        {
            wheelFL = carControl.WheelFL.GetComponent<WheelCollider>();
        }
        if (carControl.WheelFR)
        {
            wheelFR = carControl.WheelFR.GetComponent<WheelCollider>();
        }
        if (carControl.WheelRL)
        {
            wheelRL = carControl.WheelRL.GetComponent<WheelCollider>();
        }
        if (carControl.WheelRR)
        {
            wheelRR = carControl.WheelRR.GetComponent<WheelCollider>();
        }

        myTransform = transform;
    }

    public float speedInMetersPerSec
    {
        get
        {
            // Signed: negative while reversing, since velocity is projected onto the car's forward
            // axis.
            return Vector3.Dot(rigidbody.velocity, transform.forward);
        }
    }
	
    #region Stunt Functions

    #region Airing

    /// <summary>
    /// Passing true zeroes both velocities and freezes X/Z position and Y rotation, leaving
    /// vertical motion and tilt free. Passing false clears every constraint, including any that
    /// were set before the call.
    /// </summary>
    public void LockXZMovements(bool state)
    {
        if (state)
        {
            rigidbody.velocity = Vector3.zero;
            rigidbody.angularVelocity = Vector3.zero;
            rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ |
                                    RigidbodyConstraints.FreezeRotationY;
        }
        else
        {
            rigidbody.constraints = RigidbodyConstraints.None;
        }
    }

    #endregion

    #endregion

    #region LifeCycle

    private void OnEnable()
    {
        gameLogic = FindObjectOfType<GameLogic>();
        // First run is immediate, then every TIME_UPDATE_JUMP_AND_DRIFT seconds; the call is by
        // name, so renaming the method stops it silently.
        InvokeRepeating("UpdateJumpAndDrift", 0, TIME_UPDATE_JUMP_AND_DRIFT);
    }

    private void OnDisable()
    {
        CancelInvoke("UpdateJumpAndDrift");
    }

    #endregion

    #region Update

    private void UpdateJumpAndDrift()
    {
        // The car counts as grounded when airState is 1 or more, or when any wheel touches ground.
        // The short-circuit means wheel colliders are only queried while isAiring is true.
        if (!isAiring ||
            wheelFL.isGrounded || wheelFR.isGrounded || wheelRL.isGrounded || wheelRR.isGrounded)
        {
            if (!isDriving)
            {
                isDriving = true;
            }

            if (lastPositionDrive == null)
            {
                lastPositionDrive = myTransform.position;
            }
            else
            {
                // Example: moving from (0,0,0) to (0,0,3) in one 0.15 s tick reports 3 metres,
                // about 20 m/s.
                metersDrive = Vector3.Distance((Vector3) lastPositionDrive, myTransform.position);

                lastPositionDrive = myTransform.position;

                // Reports the distance since the last tick, not a running total.
                gameLogic.Driving(metersDrive);
            }
        }
        else if (isDriving)
        {
            isDriving = false;
            lastPositionDrive = null;
        }
    }
    #endregion
}
