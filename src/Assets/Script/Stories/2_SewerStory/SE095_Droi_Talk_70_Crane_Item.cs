/*
 * Colours three crane-part icons every frame: white once a part counts as obtained, black before
 * that. A part counts as obtained when StatQuo's CraneStory flag for it is set or the droid's
 * inventory holds the item under its name string. The flags are refreshed before the colours are
 * set, so the colours match the same frame's flags.
 */
using UnityEngine;

public class SE095_Droi_Talk_70_Crane_Item : MonoBehaviour
{
    [Header("Sprite Renderer")]
    public SpriteRenderer ItemIntake;
    public SpriteRenderer ItemFilter;
    public SpriteRenderer ItemGear;

    /// <summary>
    /// These flags only ever turn true here, so an icon stays white even after its item leaves the
    /// inventory.
    /// </summary>
    [Header("Bool Item Check")]
    public bool ItemIntakeGet;
    public bool ItemFilterGet;
    public bool ItemGearGet;

    /// <summary>
    /// Item names passed to DroidInvWalk.FindItemInDroid; they must match the names the droid
    /// inventory uses.
    /// </summary>
    [HideInInspector]
    public string IntakeName = "It030_JkYd_010_Intake";
    [HideInInspector]
    public string FilterName = "It030_JkYd_020_Filter";
    [HideInInspector]
    public string GearName = "It030_JkYd_030_Gear";

    private void Update()
    {
        CheckBoolFromStatQuo();
        SetColor();
    }

    private void CheckBoolFromStatQuo()
    {
        if (FindObjectOfType<StatQuo>().CraneStory.ItemIntake || DroidInvWalk.FindItemInDroid(IntakeName))
        {
            ItemIntakeGet = true;
        }

        if (FindObjectOfType<StatQuo>().CraneStory.ItemFilter || DroidInvWalk.FindItemInDroid(FilterName))
        {
            ItemFilterGet = true;
        }

        if (FindObjectOfType<StatQuo>().CraneStory.ItemGear || DroidInvWalk.FindItemInDroid(GearName))
        {
            ItemGearGet = true;
        }
    }

    private void SetColor()
    {
        if(ItemIntakeGet)
        {
            ItemIntake.color = Color.white;
        }
        else
        {
            ItemIntake.color = Color.black;
        }

        if(ItemFilterGet)
        {
            ItemFilter.color = Color.white;
        }
        else
        {
            ItemFilter.color = Color.black;
        }

        if(ItemGearGet)
        {
            ItemGear.color = Color.white;
        }
        else
        {
            ItemGear.color = Color.black;
        }
    }
}
