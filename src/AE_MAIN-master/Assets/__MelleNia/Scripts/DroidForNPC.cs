/*
 * Makes this object follow Character across the NavMesh and drives a child sprite's animation and
 * facing. Each Update reads the character position. NavmeshToTarget then sets an offset
 * destination and picks idle or walking through SetStateLogic. Set_Animation turns the chosen flag
 * into the animator's AnimNmbr integer, Check_Direction_Sprite flips the sprite toward the
 * character, and SetSpeed sets the agent's speed. Set_Animation and SetSpeed read the flags and
 * destination written earlier in the same frame, so this order matters.
 */
using UnityEngine;
using UnityEngine.AI;

public class DroidForNPC : MonoBehaviour
{
    public GameObject Character;
    NavMeshAgent agent;
    Renderer SPRITE;
    /// <summary>
    /// The sprite's x scale as found at Start; facing uses either this value or its negation.
    /// </summary>
    float Get_Scale_For_Direction;
    Vector3 ChaPos;
    Vector3 new_destination;

    [HideInInspector]
    public bool StoryPlay;

    public float SpeedWalking = 2;
    public float DistanceFromNPC = 1.2f;

    Sprite_Behavior_State Set_Behavior;
    /// <--- Set Behavior AnimNmbr --->///
    int AnimNmbr;

    Animator animator;

    bool isWalking;

    private void Start()
    {
        SPRITE = transform.Find("SPRITE").gameObject.GetComponent<Renderer>();
        agent = GetComponent<NavMeshAgent>();
        animator = transform.Find("SPRITE").gameObject.GetComponent<Animator>();
        Set_Behavior = new Sprite_Behavior_State();
        Set_Behavior.Idle01 = true;
        Get_Scale_For_Direction = SPRITE.gameObject.transform.localScale.x;

        StoryPlay = false;
    }

    private void Update()
    {
        ChaPos = Character.transform.position;
         NavmeshToTarget();

        Set_Animation();

        Check_Direction_Sprite();

        SetSpeed();
    }

    void NavmeshToTarget()
    {
        new_destination = ChaPos;

        // The sign of the character's z scale picks the side of the offset. With the character at
        // z 5 and DistanceFromNPC 1.2, a non-negative scale gives a target z of 3.8 and a negative
        // one gives 6.2.
        if(Character.transform.localScale.z >= 0)
        {
            new_destination.z -= DistanceFromNPC;
        }
        else
        {
            new_destination.z += DistanceFromNPC;
        }

        agent.destination = new_destination;

        // Check if we've reached the destination
        if (agent.remainingDistance <= agent.stoppingDistance && !agent.pathPending)
        {
            isWalking = false;

            SetStateLogic(CharacterAnimation.AnimationType.Idle1);

            // Arrive
            agent.isStopped = true;
        }
        else
        {
            isWalking = true;

            SetStateLogic(CharacterAnimation.AnimationType.Walking);
            // On way
            agent.isStopped = false;
        }

    }
    void Check_Direction_Sprite()
    {
        // Equal z positions fall to the else branch and get the negated scale.
        if (ChaPos.z > transform.position.z)
        {
            SPRITE.gameObject.transform.localScale = new Vector3(Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
        }
        else
        {
            SPRITE.gameObject.transform.localScale = new Vector3(-Get_Scale_For_Direction, SPRITE.gameObject.transform.localScale.y, SPRITE.gameObject.transform.localScale.z);
        }
    }

    void SetSpeed()
    {
        if (Set_Behavior.Walking || Set_Behavior.Grab_walk)
        {
            float SpeedByDistance = Vector3.Distance(transform.position, new_destination);

            // Because the upper bound equals the value, the speed is the distance but never below
            // SpeedWalking. With the default, 5 units away gives speed 5 and 0.5 units away gives
            // 2.
            agent.speed = Mathf.Clamp(SpeedByDistance, SpeedWalking, SpeedByDistance);
           
        }
        else
        {
            agent.speed = 0;
        }
    }

    void Set_Animation()
    {
        // Later checks override earlier ones. SetStateLogic leaves at most one flag set, and if
        // none is set AnimNmbr keeps its previous value.
        if (Set_Behavior.Idle01)
        {
            AnimNmbr = 0;
        }
        if (Set_Behavior.Grab_Idle01)
        {
            AnimNmbr = 5;
        }
        if (Set_Behavior.Walking)
        {
            AnimNmbr = 10;
        }
        if (Set_Behavior.Grab_walk)
        {
            AnimNmbr = 15;
        }
        if (Set_Behavior.Grab_grab)
        {
            AnimNmbr = 100;
        }

        // The parameter is written only when it changes.
        if (animator.GetInteger("AnimNmbr") != AnimNmbr)
        {
            animator.SetInteger("AnimNmbr", AnimNmbr);
        }
    }

    void SetStateLogic(CharacterAnimation.AnimationType animType)
    {
        // All flags are cleared first so only the requested state stays true.
        Set_Behavior.Idle01 = false;
        Set_Behavior.Grab_Idle01 = false;
        Set_Behavior.Walking = false;
        Set_Behavior.Grab_walk = false;
        Set_Behavior.Grab_grab = false;

        if (animType == CharacterAnimation.AnimationType.Idle1)
        {
            Set_Behavior.Idle01 = true;
        }
        if (animType == CharacterAnimation.AnimationType.Grab_Idle01)
        {
            Set_Behavior.Grab_Idle01 = true;
        }
        if (animType == CharacterAnimation.AnimationType.Walking)
        {
            Set_Behavior.Walking = true;
        }
        if (animType == CharacterAnimation.AnimationType.Grab_walk)
        {
            Set_Behavior.Grab_walk = true;
        }
        if (animType == CharacterAnimation.AnimationType.Grab_grab)
        {
            Set_Behavior.Grab_grab = true;
        }
    }

    // Sprite Behavior State
    public class Sprite_Behavior_State
    {
        public bool Idle01;
        public bool Grab_Idle01;
        public bool Walking;
        public bool Grab_walk;
        public bool Grab_grab;
    }
}
