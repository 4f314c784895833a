/*
 * Each frame, hides this scene object once its item is in the droid's inventory or is recorded in
 * the crane story state, and shows it otherwise. The three ThisIs flags pick which item the object
 * stands for; if more than one is set, each check runs in turn and the last one decides the active
 * state.
 */
using UnityEngine;

public class DisableItemOnScene_Crane : MonoBehaviour
{
    [HideInInspector]
    public string IntakeName = "It030_JkYd_010_Intake";
    [HideInInspector]
    public string FilterName = "It030_JkYd_020_Filter";
    [HideInInspector]
    public string GearName = "It030_JkYd_030_Gear";
    public bool ThisIsIntake;
    public bool ThisIsAirFilter;
    public bool ThisIsGear;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (ThisIsIntake)
        {
            // Either condition alone hides it; because of the short-circuit, StatQuo is only
            // looked up when FindItemInDroid returns false, and then a StatQuo must exist in the
            // scene.
            if (DroidInvWalk.FindItemInDroid(IntakeName) || FindObjectOfType<StatQuo>().CraneStory.ItemIntake)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        if (ThisIsAirFilter)
        {
            if (DroidInvWalk.FindItemInDroid(FilterName) || FindObjectOfType<StatQuo>().CraneStory.ItemFilter)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

        if (ThisIsGear)
        {
            if (DroidInvWalk.FindItemInDroid(GearName) || FindObjectOfType<StatQuo>().CraneStory.ItemGear)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
