/*
 * Tilts this object like a handheld view. Device motion (the gyroscope on iPhone, the
 * accelerometer on Android) and touch or mouse drags accumulate into a target rotation. A lagging
 * copy eases toward that target, so only the recent change shows as tilt, which then settles back.
 * The clamped tilt gets offsets, a sine breathing sway, sign flips and a partial turn toward
 * Camera before it is applied as local or world Euler angles. RotLink, when set, mirrors this
 * object's local position and the final angles.
 */
using UnityEngine;

public class RotateCameraUser : MonoBehaviour
{
   
    private bool UseGyroscope = true;
    private bool UseClickAndDrag = true;
    public float speed = 5.0f;
    public float easeback = 1f;
    public float maxX = 10;
    public float maxY = 10;

    public float BreathAmnt = 0.025f;
    public float BreathSpd = 0.025f;

    public float offstX;
    public float offstY;


    private float OrigX;
    private float OrigY;
    private float OrigZ;

    private float EasebckPriv;
    private float EasebckOrig;

    private float speedPriv;

    /// <summary>
    /// True once a drag has lasted a frame; the first moved frame only arms it, so that frame's
    /// delta is not applied.
    /// </summary>
    private bool StartDrag;

    private Vector3 CurViewAngle;
    private Vector3 LastViewAngle;
    private Vector3 SceneViewAngle;

    private Vector3 rot = Vector3.zero;
    private Vector3 rotTmp = Vector3.zero;

    /// <summary>
    /// With these defaults the filter factor set in Start is (1/60)/0.2 ≈ 0.083, the share of each
    /// new reading blended in per frame.
    /// </summary>
    private float AccelerometerUpdateInterval = 1.0f / 60.0f;
    private float LowPassKernelWidthInSeconds = 0.2f;

    private float LowPassFilterFactor;
    private Vector3 lowPassValue = Vector3.zero;

    private bool Mouse;

    public bool LocalRotation = true;

    public int FlipX = 1;

    public bool NoPosition = true;
    public int FlipRot = 1;

    public GameObject RotLink;

    public GameObject Camera;
    [Range(0f, 1f)]
    public float AimPanelsAtCamera;

    private Quaternion rottmpEnd;
    void Start()
    {
        // We need to calcul the lowpaslowPassValuefilter factor ourself. 
        //One compatible with the deltaTime
        LowPassFilterFactor = AccelerometerUpdateInterval / LowPassKernelWidthInSeconds;
        Mouse = true;
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Mouse = false;
            lowPassValue = Input.acceleration;
            LastViewAngle = Input.acceleration;
            CurViewAngle = Input.acceleration;

        }

        // EasebckOrig keeps the doubled value as the resting ease rate. EasebckPriv starts at
        // 10000, so in the first frames the lag catches up at once (Lerp clamps 0.01 × 10000 to 1)
        // and the initial reading causes no tilt.
        easeback *= 2;
        EasebckOrig = easeback;
        EasebckPriv = easeback;
        EasebckPriv = 10000;
        speedPriv = speed;
        OrigX = transform.position.x;
        OrigY = transform.position.y;
        OrigZ = transform.position.z;

        Input.gyro.enabled = true;
    }

    void Update()
    {


        // Brings the boosted start value down toward the resting rate at a rate of 6 per second.
        EasebckPriv = Mathf.Lerp(EasebckPriv, EasebckOrig, Time.deltaTime * 6);


        // Uses last frame's final angles. At the edge of either range the ease rate doubles:
        // SceneViewAngle.x equal to maxX with y at zero gives EasebckPriv × 2, so large tilts
        // return faster.
        easeback = EasebckPriv * (1f + Mathf.Pow(SceneViewAngle.x / maxX, 2) * 1 + Mathf.Pow(SceneViewAngle.y / maxY, 2) * 1);

        //MOBILE
        if (Application.platform == RuntimePlatform.IPhonePlayer && !UseGyroscope)
        {
            lowPassValue = Vector3.Lerp(lowPassValue, Input.acceleration, LowPassFilterFactor);
            lowPassValue = Vector3.Lerp(lowPassValue, Input.acceleration, LowPassFilterFactor);

            rot.x = lowPassValue.y * speed * 6.5f;
            rot.y = lowPassValue.x * speed * 6.5f;
        }


        if (Application.platform == RuntimePlatform.IPhonePlayer && UseGyroscope)
        {
            // Integrates the smoothed rotation rate into rot, so the tilt follows how far the
            // device has turned rather than its attitude.
            lowPassValue = Vector3.Lerp(lowPassValue, Input.gyro.rotationRateUnbiased, LowPassFilterFactor * 4);

            rot.x -= lowPassValue.x * (speed / 5f);
            rot.y += lowPassValue.y * (speed / 5f);
        }

        //ANDROID
        if (Application.platform == RuntimePlatform.Android)
        {
            // A jump of more than 0.1 from the filtered value is taken as is; smaller changes ease
            // in at 10 per second.
            if (Input.acceleration.y - 0.1f > lowPassValue.y || Input.acceleration.y + 0.1 < lowPassValue.y)
            {
                rotTmp.y = Input.acceleration.y;
            }
            else
            {
                rotTmp.y = Mathf.Lerp(rotTmp.y, Input.acceleration.y, 10 * Time.deltaTime);
            }
            if (Input.acceleration.x - 0.1f > lowPassValue.x || Input.acceleration.x + 0.1f < lowPassValue.x)
            {
                rotTmp.x = Input.acceleration.x;
            }
            else
            {
                rotTmp.x = Mathf.Lerp(rotTmp.x, Input.acceleration.x, 10 * Time.deltaTime);
            }


            lowPassValue = Vector3.Lerp(lowPassValue, rotTmp, LowPassFilterFactor);

            // rot is reassigned from the tilt every frame here, before any drag is added.
            rot.x = lowPassValue.y * speed * 6.5f;
            rot.y = lowPassValue.x * speed * 6.5f;
        }

        //CLICK AND DRAG

        //MOBILE
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            if (UseClickAndDrag)
            {
                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        if (StartDrag)
                        {
                            rot.x += Input.touches[0].deltaPosition.y * Time.deltaTime * speed * 0.25f;
                            rot.y += Input.touches[0].deltaPosition.x * Time.deltaTime * speed * 0.25f;
                        }
                        else
                        {
                            StartDrag = true;
                        }
                    }
                    else
                    {
                        StartDrag = false;
                    }
                }
                else
                {
                    StartDrag = false;
                }
            }
            else
            {
                StartDrag = false;
            }
        }

        //ANDROID
        else if (Application.platform == RuntimePlatform.Android)
        {
            if (UseClickAndDrag)
            {
                if (Input.touchCount > 0)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Moved)
                    {
                        if (StartDrag)
                        {
                            rot.x += Input.touches[0].deltaPosition.y * Time.deltaTime;
                            rot.y += Input.touches[0].deltaPosition.x * Time.deltaTime;

                        }
                        else
                        {
                            StartDrag = true;
                        }
                    }
                    else
                    {
                        StartDrag = false;
                    }
                }
                else
                {
                    StartDrag = false;
                }
            }
            else
            {
                StartDrag = false;
            }
        }

        //PC
        else
        {
            // Input.anyKey also covers held mouse buttons, so holding a button and moving the
            // mouse drags.
            if (UseClickAndDrag && Input.anyKey)
            {

                Debug.Log("Click And Drag Active");

                if (StartDrag)
                {
                    rot.x += Input.GetAxis("Mouse Y") * Time.deltaTime * speed * 2.0f;
                    rot.y += Input.GetAxis("Mouse X") * Time.deltaTime * speed * 2.0f;
                }
                else
                {
                    StartDrag = true;
                }


            }
            else
            {
                StartDrag = false;
            }
        }







        CurViewAngle = new Vector3(rot.x, rot.y, 0);


        // The lag closes 0.01 × easeback of the gap per frame. With the default easeback of 1
        // (doubled to 2), a step of rot.x from 0 to 10 first shows as 9.8 and then fades back
        // toward 0.
        LastViewAngle = Vector3.Lerp(LastViewAngle, CurViewAngle, 0.01f * easeback);
        SceneViewAngle = CurViewAngle - LastViewAngle;

        // Offsets are added after clamping, so they can push the angle past ±maxX or ±maxY.
        SceneViewAngle.x = Mathf.Clamp(SceneViewAngle.x, -maxX, maxX) + offstX;
        SceneViewAngle.y = Mathf.Clamp(SceneViewAngle.y, -maxY, maxY) + offstY;

        if (!NoPosition)
        {
            // Breathing drift around the position captured in Start, with a different speed on
            // each axis.
            transform.position = new Vector3(
            OrigX + Mathf.Sin(Time.time * BreathSpd + 1) * BreathAmnt,
            OrigY + (Mathf.Sin(Time.time * (BreathSpd * 1.3f) + 1) * BreathAmnt),
            OrigZ + (Mathf.Sin(Time.time * (BreathSpd * 0.8f) + 1) * BreathAmnt * 1.5f)
            );
        }

        if(RotLink != null)
        {
            RotLink.transform.localPosition = transform.localPosition;
        }


       

        // Adds a breathing sway of three times BreathAmnt, then negates; FlipRot flips both axes
        // and FlipX also flips the yaw.
        SceneViewAngle.x = (SceneViewAngle.x + (Mathf.Sin(Time.time * BreathSpd + 1)) * BreathAmnt * 3) * -1 * FlipRot;
        SceneViewAngle.y = (SceneViewAngle.y + (Mathf.Sin(Time.time * (BreathSpd * 0.8f) + 1)) * BreathAmnt * 3) * -FlipX * FlipRot;

        Vector3 toRotation;
        
        
        {

            // Camera must be assigned, because its position is read every frame. For look = (0, 0,
            // -1) both Atan2 calls give -90, so toRotation is (0, 0, 0).
            Vector3 look = Camera.transform.position - transform.position;

            float Xposition = Mathf.Atan2(look.z, look.y) * Mathf.Rad2Deg;

            float Angle = Mathf.Atan2(look.z, look.x) * Mathf.Rad2Deg;
            toRotation = new Vector3(Xposition + 90, -(Angle + 90), 0);

        }

        // AimPanelsAtCamera blends that aim in: 0 leaves the tilt unchanged, and 1 subtracts the
        // full aim angles.
        SceneViewAngle.x = SceneViewAngle.x - toRotation.x * AimPanelsAtCamera * FlipRot;
        SceneViewAngle.y = SceneViewAngle.y - toRotation.y * AimPanelsAtCamera * -FlipX * FlipRot;

        // rottmpEnd is applied only in the world-rotation branch below.
        rottmpEnd.eulerAngles = new Vector3(SceneViewAngle.x, SceneViewAngle.y, SceneViewAngle.z);

        if(LocalRotation)
        {
            transform.localEulerAngles = new Vector3(SceneViewAngle.x, SceneViewAngle.y, SceneViewAngle.z);
        }
        else
        {
            transform.rotation = rottmpEnd;
        }

        if (RotLink != null)
        {
            // RotLink gets the same angles as world Euler angles, whatever LocalRotation is set
            // to.
            RotLink.transform.eulerAngles = SceneViewAngle;
        }
        



    }
}
