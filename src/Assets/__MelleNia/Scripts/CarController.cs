/*
 * Drives a car toward its Target each frame and slows it down when a tagged character stands ahead
 * of it. Every frame, each character is tested against a distance limit and an angle from the
 * car's forward axis, which is reversed for the "Left" side. The first detection starts a
 * coroutine that eases CurSpeed toward zero, while each detection resets a wait timer. Once no
 * character is in front and the slowdown has finished, the timer counts down, and then CurSpeed
 * ramps back to speed. When the car reaches Target, it asks carOnStreet to remove it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CarController : MonoBehaviour
{
    /// <summary>
    /// Cruising speed. It is copied into CurSpeed in Start, so it must be set before the first
    /// frame. It is also the speed the car returns to after a stop.
    /// </summary>
    [HideInInspector]
    public float speed;
    /// <summary>
    /// Speed actually used for movement. It is lowered by StepSpeedDown and raised back toward
    /// speed once the wait ends.
    /// </summary>
    public float CurSpeed;
    [HideInInspector]
    public GameObject Target;
    GameObject[] Characters;
    GameObject Character;

    public GameObject CarSprite;
    [HideInInspector]
    public CarOnStreet carOnStreet;
    [HideInInspector]
    public string Side;

    bool InFront;

    /// <summary>
    /// Maximum angle in degrees between the car's heading and the direction to a character for that
    /// character to count as in front.
    /// </summary>
    public float AngleLimit = 30;
    public float DistanceLimit = 6;
    bool StopCar;
    /// <summary>
    /// Seconds the car keeps waiting after it last detected a character, before it starts
    /// accelerating again.
    /// </summary>
    float WaitTime = 2.5f;
    float TimeCheck;

    /// <summary>
    /// Interpolation factor for the speed ramp. It is reset to 0 during the wait and grows by 0.5
    /// per second afterwards.
    /// </summary>
    float lerp;

    /// <summary>
    /// True while StepSpeedDown is running. The wait timer does not count down during this time.
    /// </summary>
    bool Downing;

    // Start is called before the first frame update
    void Start()
    {
        // Characters are gathered only once, so only objects tagged "Character" at this moment are
        // checked later.
        Characters = GameObject.FindGameObjectsWithTag("Character");
        CurSpeed = speed;
        StopCar = false;
        Downing = false;
    }

    // Update is called once per frame
    void Update()
    {
        StopWithNewLogic();
    }

    void StopWithOldLogic()
    {
        if (!this.Character)
        {
            this.Character = FindObjectOfType<CharacterWalk>().gameObject;
        }

        Vector3 dirToTarget = this.Character.transform.position - this.transform.position;

        float angle = 0;
        if (this.Side == "Right")
        {
            angle = Vector3.Angle(dirToTarget, this.transform.forward);
        }
        else if (this.Side == "Left")
        {
            angle = Vector3.Angle(dirToTarget, -this.transform.forward);
        }

        float distance = Vector3.Distance(this.Character.transform.position, this.transform.position);

        if (angle <= 10f)
        {
            InFront = true;
        }
        else
        {
            InFront = false;
        }

        if (distance <= DistanceLimit && angle <= AngleLimit)
        {
            this.StopCar = true;
            TimeCheck = 2;
            CurSpeed = 0;
            lerp = 0f;
        }
        else
        {
            if (StopCar && TimeCheck > 0)
            {
                TimeCheck = Mathf.Clamp(TimeCheck -= Time.deltaTime, 0, 2);
            }
            else
            {
                StopCar = false;
            }

            if (!StopCar)
            {
                if (InFront)
                {
                    CurSpeed = Mathf.Clamp(distance - 4.8f, 0, this.speed);
                }
                else
                {
                    lerp += Time.deltaTime * .5f;
                    CurSpeed = Mathf.Lerp(CurSpeed, speed, lerp);
                }
                // Move our position a step closer to the target.
                this.transform.position = Vector3.MoveTowards(this.transform.position, this.Target.transform.position, CurSpeed * Time.deltaTime);

            }
        }

        if (Vector3.Distance(this.transform.position, this.Target.transform.position) < .001f)
        {
            this.carOnStreet.DestroyFromList(this.gameObject);
        }
    }

    void StopWithNewLogic()
    {
        bool anyInFront = false;
        // If Side is neither "Right" nor "Left", angle stays 0, so any character within
        // DistanceLimit counts as in front.
        foreach (GameObject Character in Characters)
        {
            Vector3 dirToTarget = Character.transform.position - this.transform.position;

            float angle = 0;
            if (this.Side == "Right")
            {
                angle = Vector3.Angle(dirToTarget, this.transform.forward);
            }
            else if (this.Side == "Left")
            {
                angle = Vector3.Angle(dirToTarget, -this.transform.forward);
            }

            if (Vector3.Distance(Character.transform.position, this.transform.position) <= DistanceLimit && angle <= AngleLimit)
            {
                // The slowdown coroutine starts only when StopCar goes from false to true, so a
                // character staying in front does not start a new one every frame.
                if (!this.StopCar)
                {
                    StartCoroutine(StepSpeedDown());
                }

                this.StopCar = anyInFront = true;
                // Each frame a character is detected, the wait restarts at its full length.
                TimeCheck = WaitTime;
            }
        }

        if (!anyInFront)
        {
            this.StopCar = false;
        }

        if (!StopCar)
        {
            // The countdown only runs after the slowdown coroutine has finished. Resetting lerp
            // keeps the later ramp starting from the current speed.
            if (TimeCheck > 0 && !Downing)
            {
                TimeCheck = Mathf.Clamp(TimeCheck -= Time.deltaTime, 0, speed);
                lerp = 0f;
            }

            if (TimeCheck <= 0)
            {
                // Mathf.Lerp clamps its factor to 1, so after about 2 seconds of ramping, CurSpeed
                // equals speed.
                lerp += Time.deltaTime * .5f;
                CurSpeed = Mathf.Lerp(CurSpeed, speed, lerp);
            }
        }

        // Movement happens every frame, even while stopping, so the car keeps creeping at the
        // decaying CurSpeed.
        this.transform.position = Vector3.MoveTowards(this.transform.position, this.Target.transform.position, CurSpeed * Time.deltaTime);

        if (Vector3.Distance(this.transform.position, this.Target.transform.position) < .001f)
        {
            this.carOnStreet.DestroyFromList(this.gameObject);
        }
    }

    /// <summary>
    /// Each frame, this moves CurSpeed a fraction of Time.deltaTime * 0.3 toward zero. At 60 fps
    /// that is about 0.5% per frame, which gives a slow exponential decay until CurSpeed drops to
    /// 0.1 or below. It then snaps to 0 and clears StopCar, so a character still in front triggers
    /// the stop again on the next frame.
    /// </summary>
    IEnumerator StepSpeedDown()
    {
        Downing = true;
        while (this.CurSpeed > 0.1f)
        {
            CurSpeed = Mathf.Lerp(CurSpeed, 0, Time.deltaTime * .3f);
            yield return null;
        }
        this.CurSpeed = 0;
        this.StopCar = false;
        Downing = false;
    }
}
