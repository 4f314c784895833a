/*
 * Holds a character's current animation type and maps each type to an animator number set through
 * SetAnimationMap. Setting a type twice keeps the last number, and GetAnimationNumber throws
 * KeyNotFoundException for a type never mapped.
 */
using System.Collections.Generic;

[System.Serializable]
public class CharacterAnimation
{
    public enum AnimationType
    {
        Idle1, Idle2, Walking, Typing, Ladder, Sitting, Talking, WalkDown, WalkUp, Running,
        Grab_Idle01, Grab_walk, Grab_grab
    }

    public AnimationType selectedAnimationType;
    public float timespent;

    private Dictionary<AnimationType, int> animationMap = new Dictionary<AnimationType, int>();

    public void SetAnimationMap(AnimationType animType, int AnimNmbr)
    {
        animationMap[animType] = AnimNmbr;
    }

    public void SetAnimation(AnimationType animType)
    {
        selectedAnimationType = animType;
    }

    public int GetAnimationNumber(AnimationType animType)
    {
        return animationMap[animType];
    }

    public bool isType(AnimationType animType)
    {
        return selectedAnimationType == animType;
    }
}
