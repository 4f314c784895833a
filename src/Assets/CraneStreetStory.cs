/*
 * Tracks three crane items and shows each as a sprite drawn white once collected and black before
 * that. It also moves those items from the droid inventory into stored story state. The flags live
 * both here and on StatQuo.CraneStory: Start copies the stored ones in, SetItemActive sets both
 * sides as items are handed over, and Update repaints from the local flags every frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Serializable holder for the three collected flags, kept on StatQuo as CraneStory.
/// </summary>
[System.Serializable]
public class CraneStatData
{
    public bool ItemIntake;
    public bool ItemFilter;
    public bool ItemGear;
    public CraneStatData(bool ItemIntake, bool ItemFilter, bool ItemGear)
    {
        this.ItemIntake = ItemIntake;
        this.ItemFilter = ItemFilter;
        this.ItemGear = ItemGear;
    }
}
public class CraneStreetStory : MonoBehaviour
{
    /// <summary>
    /// Item names looked up in, and removed from, the droid inventory by SetItemActive.
    /// </summary>
    [HideInInspector]
    public string IntakeName = "It030_JkYd_010_Intake";
    [HideInInspector]
    public string FilterName = "It030_JkYd_020_Filter";
    [HideInInspector]
    public string GearName = "It030_JkYd_030_Gear";
    [Header("Sprite Renderer")]
    public SpriteRenderer ItemIntake;
    public SpriteRenderer ItemFilter;
    public SpriteRenderer ItemGear;
    [Header("Bool Item Check")]
    public bool ItemIntakeGet = false;
    public bool ItemFilterGet = false;
    public bool ItemGearGet = false;
    void Start()
    {
        CheckBoolFromStatQuo();
    }
    void Update()
    {
        SetColor();
    }

    /// <summary>
    /// Only raises flags: a stored false leaves a local flag that is already true as it is.
    /// </summary>
    private void CheckBoolFromStatQuo()
    {
        if (FindObjectOfType<StatQuo>().CraneStory.ItemIntake)
        {
            ItemIntakeGet = true;
        }
        if (FindObjectOfType<StatQuo>().CraneStory.ItemFilter)
        {
            ItemFilterGet = true;
        }
        if (FindObjectOfType<StatQuo>().CraneStory.ItemGear)
        {
            ItemGearGet = true;
        }
    }

    /// <summary>
    /// Called from Update and after each hand-over.
    /// </summary>
    private void SetColor()
    {
        if (ItemIntakeGet)
        {
            ItemIntake.color = Color.white;
        }
        else
        {
            ItemIntake.color = Color.black;
        }

        if (ItemFilterGet)
        {
            ItemFilter.color = Color.white;
        }
        else
        {
            ItemFilter.color = Color.black;
        }

        if (ItemGearGet)
        {
            ItemGear.color = Color.white;
        }
        else
        {
            ItemGear.color = Color.black;
        }
    }

    /// <summary>
    /// Each item found in the droid is marked here and on StatQuo, then removed from the droid.
    /// Items not carried leave their flags unchanged, so repeated calls can fill the set one item
    /// at a time.
    /// </summary>
    public void SetItemActive()
    {
        if (DroidInvWalk.FindItemInDroid(IntakeName))
        {
            ItemIntakeGet = true;
            FindObjectOfType<StatQuo>().CraneStory.ItemIntake = true;
            FindObjectOfType<DroidInvWalk>().RemoveItemFromDroid(IntakeName);
        }
        if (DroidInvWalk.FindItemInDroid(FilterName))
        {
            ItemFilterGet = true;
            FindObjectOfType<StatQuo>().CraneStory.ItemFilter = true;
            FindObjectOfType<DroidInvWalk>().RemoveItemFromDroid(FilterName);
        }
        if (DroidInvWalk.FindItemInDroid(GearName))
        {
            ItemGearGet = true;
            FindObjectOfType<StatQuo>().CraneStory.ItemGear = true;
            FindObjectOfType<DroidInvWalk>().RemoveItemFromDroid(GearName);
        }
        SetColor();
    }
    /// <summary>
    /// True only once all three items are in; for example, intake and gear alone give false.
    /// </summary>
    public bool ItemCollectComplete()
    {
        bool complete = false;
        if (ItemIntakeGet && ItemFilterGet && ItemGearGet)
        {
            complete = true;
        }
        return complete;
    }
}
