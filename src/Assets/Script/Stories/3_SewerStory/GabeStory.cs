/*
 * Drives the animator of an NPC sprite through a single integer parameter. Each frame, Update
 * picks a state: Idle1 while Story has this NPC selected, otherwise Talking. SetStateLogic turns
 * that state into one true flag, and Set_Animation maps the flag to a number and writes it to the
 * animator.
 */
using UnityEngine;

public class GabeStory : MonoBehaviour
{
    /// <summary>
    /// SetStateLogic clears the first seven flags and sets at most one of them, so Set_Animation
    /// normally sees a single true flag.
    /// </summary>
    public class Sprite_Behavior_State
    {
        public bool Idle1, Idle2, Walking, Typing, Ladder, Sitting, Talking;
        public bool WalkDown, WalkUp, Running;
    }

    private GameObject ThisGameObject;

    private GameObject Character;

    Sprite_Behavior_State Set_Behavior;
    /// <summary>
    /// Value for the animator's AnimNmbr parameter: 0 Idle1, 1 Idle2, 10 Walking, 20 Ladder, 30
    /// Sitting, 40 Typing, 50 Talking.
    /// </summary>
    int AnimNmbr;

    Animator animator;

    private void Start()
    {
        // Found by name, so the selection test in Update only matches an object named exactly
        // SE020_SrSt_GabeTalk.
        ThisGameObject = GameObject.Find("SE020_SrSt_GabeTalk");
        Character = FindObjectOfType<CharacterWalk>().gameObject;

        //Set Animation
        animator = transform.Find("SPRITE").gameObject.GetComponent<Animator>();

        //Start with Talking State
        Set_Behavior = new Sprite_Behavior_State();
        Set_Behavior.Talking = true;
    }

    private void Update()
    {
        // Set_Animation runs before SetStateLogic, so the animator shows the state chosen in the
        // previous frame; the Talking flag set in Start covers the first frame.
        Set_Animation();
        if (FindObjectOfType<Story>().SelectedObject == ThisGameObject)
        {
            SetStateLogic(CharacterAnimation.AnimationType.Idle1);
        }
        else
        {
            SetStateLogic(CharacterAnimation.AnimationType.Talking);
        }
    }

    /// <summary>
    /// Later checks overwrite earlier ones, so Talking would win if several flags were true; if
    /// none is true, AnimNmbr keeps its last value.
    /// </summary>
    void Set_Animation()
    {
        if (Set_Behavior.Idle1)
            AnimNmbr = 0;

        if (Set_Behavior.Idle2)
            AnimNmbr = 1;

        if (Set_Behavior.Walking)
            AnimNmbr = 10;

        if (Set_Behavior.Typing)
            AnimNmbr = 40;

        if (Set_Behavior.Ladder)
            AnimNmbr = 20;

        if (Set_Behavior.Sitting)
            AnimNmbr = 30;

        if (Set_Behavior.Talking)
            AnimNmbr = 50;

        // Writes only when the value changes, so an unchanged state is not set again every frame.
        if (animator.GetInteger("AnimNmbr") != AnimNmbr)
        {
            animator.SetInteger("AnimNmbr", AnimNmbr);
        }
    }

    /// <summary>
    /// An AnimationType with no matching branch leaves every flag false, so Set_Animation keeps the
    /// previous number.
    /// </summary>
    void SetStateLogic(CharacterAnimation.AnimationType animType)
    {
        Set_Behavior.Idle1 = false;
        Set_Behavior.Idle2 = false;
        Set_Behavior.Walking = false;
        Set_Behavior.Typing = false;
        Set_Behavior.Ladder = false;
        Set_Behavior.Sitting = false;
        Set_Behavior.Talking = false;

        if (animType == CharacterAnimation.AnimationType.Idle1)
        {
            Set_Behavior.Idle1 = true;
        }
        if (animType == CharacterAnimation.AnimationType.Idle2)
        {
            Set_Behavior.Idle2 = true;
        }
        if (animType == CharacterAnimation.AnimationType.Walking)
        {
            Set_Behavior.Walking = true;
        }
        if (animType == CharacterAnimation.AnimationType.Typing)
        {
            Set_Behavior.Typing = true;
        }
        if (animType == CharacterAnimation.AnimationType.Ladder)
        {
            Set_Behavior.Ladder = true;
        }
        if (animType == CharacterAnimation.AnimationType.Sitting)
        {
            Set_Behavior.Sitting = true;
        }
        if (animType == CharacterAnimation.AnimationType.Talking)
        {
            Set_Behavior.Talking = true;
        }
    }
}
