/*
 * Moves a root camera each frame to follow the scene's CharacterWalk object, easing toward a
 * target point placed below and beside the character. When the left mouse button is released with
 * no stopped gesture, no active story event and no drag, it raycasts layer 9 and records whether
 * the tapped point lies at lower z ("Right") or higher z ("Left") than the character. That
 * direction moves the target sideways when MoveWithOffsetLR is on, and a change of direction
 * resets the follow speed to zero. MoveSpeedTemp carries over between frames and serves as the
 * Lerp factor for all three axes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class FollowCharacterCamera : MonoBehaviour
{
    public GameObject RootCamera;
    public GameObject CameraMainLocal;
    [Header("Follow Character")]
    public bool FollowCharacter = true;
    /// <summary>
    /// Divided by 5000 in MoveToCharacterAlways to give the per-frame easing rate.
    /// </summary>
    [Range(1, 10)] [SerializeField] private float BoundarySpeed = 1;
    public bool FollowFix;
    public bool DelayOnStart;

    [Header("Boundary From Edge Screen")]
    [Range(0, 100)] [SerializeField] private float DepthFromCharacter = 3;
    [HideInInspector] public bool StoryTouching;
    public float SetFollowY = 3;
    private Vector3 MoveCameraPos;
    Vector3 CharacterCurrentPos;
    Vector3 CharacterNewPos;
    /// <summary>
    /// The Lerp factor that carries over between frames; a change of direction resets it to 0.
    /// </summary>
    private float MoveSpeedTemp;
    public bool LimitCameraXMove;
    public bool LimitCameraYMove;
    public bool LimitCameraZMove;
    public float LimitXFrom;
    public float LimitXTo;
    public float LimitYFrom;
    public float LimitYTo;
    public float LimitZFrom;
    public float LimitZTo;
    [Header("Boundary Move Length")]
    public bool FollowByCharacter;
    public bool MoveWithOffsetLR;
    [Header("Set character offset on start")]
    public float SetFollowX;
    public float SetFollowZ;
    [Header("Character Name")]
    private GameObject Character;
    /// <summary>
    /// Holds "Right" or "Left" after the first tap and stays empty before it.
    /// </summary>
    [HideInInspector] public string CharacterMoveStatus;

    Scene CurrentScene;
    bool OnWalkWay;

    void Start()
    {
        MoveSpeedTemp = 0;
        Character = FindObjectOfType<CharacterWalk>().gameObject;
        CurrentScene = SceneManager.GetActiveScene();
    }
    // Update is called once per frame
    void Update()
    {

        if (FollowCharacter)
        {
            // Finds the CharacterWalk object again if the old one has been destroyed, since
            // Unity's object comparison treats a destroyed object as false.
            if (!Character)
            {
                Character = FindObjectOfType<CharacterWalk>().gameObject;
            }
            MoveToCharacterAlways();

            if (!GameObject.FindObjectOfType<Gesture_system>().StopGesture && !GameObject.FindObjectOfType<Story>().EventIsActive)
            {

                if (Input.GetMouseButtonUp(0))
                {
                    if (!GameObject.FindObjectOfType<Gesture_system>().DragStatus)
                    {
                        CharacterCurrentPos = Character.transform.position;

                        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                        RaycastHit hit;

                        // Restricts the raycast to layer 9 only.
                        int layerMask = 1 << 9;

                        if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
                        {
                            CharacterNewPos = hit.point;

                            // A tap at lower z than the character counts as "Right"; changing
                            // direction zeroes the speed so the camera eases in again.
                            if (CharacterCurrentPos.z > CharacterNewPos.z)
                            {
                                if (CharacterMoveStatus != "Right")
                                {
                                    MoveSpeedTemp = 0;
                                }

                                CharacterMoveStatus = "Right";
                            }
                            else
                            {
                                if (CharacterMoveStatus != "Left")
                                {
                                    MoveSpeedTemp = 0;
                                }

                                CharacterMoveStatus = "Left";
                            }
                        }
                    }
                }
            }
        }
    }
    void MoveToCharacterAlways()
    {
        // The dead zone is 0 unless DelayOnStart is set. On portrait screens (rat ≤ 1) it becomes
        // 0.3 and the easing rate is multiplied by 100; on landscape screens it is rat - 0.3, so
        // 16:9 gives 1.778 - 0.3 ≈ 1.48.
        float rat = (float)Screen.width / Screen.height;
        float boundaryXY = 0;
        float speed_Boundary = BoundarySpeed / 5000;
        if (DelayOnStart)
        {
            if (rat <= 1)
            {
                boundaryXY = 0.3f;
                speed_Boundary *= 100;

            }
            else
            {
                boundaryXY = rat - 0.3f;
            }
        }


        float OffsetOnMoveLR = 0;
        if (MoveWithOffsetLR)
        {
            if (CharacterMoveStatus == "Right")
            {
                // The sideways offset scales with the aspect ratio; at 16:9 it is ±1.778 × 1.3 ≈
                // 2.31.
                OffsetOnMoveLR = -(rat * 1.3f);
            }
            else if (CharacterMoveStatus == "Left")
            {
                OffsetOnMoveLR = rat * 1.3f;
            }
        }

        float followY;
        // Screens wider than 2:1 place the target a further 0.8 lower.
        if (rat > 2)
        {
            followY = SetFollowY + 0.8f;
        }
        else
        {
            followY = SetFollowY;
        }

        Vector3 CharacterPos = Character.transform.position;
        CharacterPos.y -= followY;
        CharacterPos.z -= SetFollowZ - OffsetOnMoveLR;
        Vector3 CameraPos = RootCamera.transform.position;
        Vector3 PosDistance = CameraPos - CharacterPos;
        // Outside the dead zone, the speed eases toward deltaTime × |dz| at a rate of |dz| ×
        // speed_Boundary; inside it, the speed decays toward 0 at a rate 5000 times smaller. For
        // example, BoundarySpeed 1 with dz 5 gives a rate of 0.0002 × 5 = 0.001.
        if (PosDistance.z < -boundaryXY || PosDistance.z > boundaryXY || PosDistance.y < -boundaryXY || PosDistance.y > boundaryXY)
        {
            MoveSpeedTemp = Mathf.Lerp(MoveSpeedTemp, Time.deltaTime * Mathf.Abs(PosDistance.z), Mathf.Abs(PosDistance.z) * speed_Boundary);
        }
        else
        {
            MoveSpeedTemp = Mathf.Lerp(MoveSpeedTemp, 0, Mathf.Abs(PosDistance.z) * (speed_Boundary / 5000));
        }

        // The clamps apply to the target after PosDistance has been computed, so the dead-zone
        // test above uses the unclamped position.
        if (LimitCameraXMove)
        {
            CharacterPos.x = Mathf.Clamp(CharacterPos.x, LimitXFrom, LimitXTo);
        }
        if (LimitCameraYMove)
        {
            CharacterPos.y = Mathf.Clamp(CharacterPos.y, LimitYFrom, LimitYTo);
        }
        if (LimitCameraZMove)
        {
            CharacterPos.z = Mathf.Clamp(CharacterPos.z, LimitZFrom, LimitZTo);
        }
        if (PosDistance.x > DepthFromCharacter || PosDistance.x < DepthFromCharacter)
        {
            // Eases the camera's x toward the character's x plus DepthFromCharacter.
            CameraPos.x = Mathf.Lerp(CameraPos.x, CharacterPos.x + DepthFromCharacter, MoveSpeedTemp);
        }
        CameraPos.y = Mathf.Lerp(CameraPos.y, CharacterPos.y, MoveSpeedTemp);
        CameraPos.z = Mathf.Lerp(CameraPos.z, CharacterPos.z, MoveSpeedTemp);
        RootCamera.transform.position = CameraPos;
    }
}
