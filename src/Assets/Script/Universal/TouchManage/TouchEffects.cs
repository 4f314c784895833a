/*
 * Shows touch feedback on tap: a ring on the UI, or a world effect next to a tapped interactive
 * object. Update optionally limits this to an inclusive StatQuo story-point range. EffectSystem
 * records the layer-9 object under the press and, on release, picks an effect. Each effect is
 * destroyed by a timed coroutine. No effect appears while Gesture_system.AutoPath is on.
 */
using System.Collections;
using UnityEngine;

public class TouchEffects : MonoBehaviour
{
    public GameObject ItemEffectPrefabs;
    public GameObject TouchEffectPrefabs;
    public Transform ScreenTarget;

    Vector3 FirstTouch;
    GameObject FirstTouchObj;


    [Header("Enable with StoryPoint")]
    public bool EnableWithStoryPoint;
    public int StartStoryPoint;
    /// <summary>
    /// Inclusive bounds: with StartStoryPoint 10 and UntilStoryPoint 100, story points 10 through
    /// 100 show effects.
    /// </summary>
    public int UntilStoryPoint = 100;

    private void Update()
    {
        if (EnableWithStoryPoint)
        {
            if (FindObjectOfType<StatQuo>().StoryPoint >= StartStoryPoint)
            {
                if (FindObjectOfType<StatQuo>().StoryPoint <= UntilStoryPoint)
                {
                    EffectSystem();
                }
            }
        }
        else
        {
            EffectSystem();
        }
    }

    void EffectSystem()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // FirstTouchObj is reset on every press, so a press that hits nothing produces a
            // screen effect on release.
            FirstTouch = Input.mousePosition;
            FirstTouchObj = null;

            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // 1 << 9 equals 512, which limits the raycast to colliders on layer 9.
            int layerMask = 1 << 9;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                FirstTouchObj = hit.collider.transform.gameObject;
            }
        }

        if (Input.GetMouseButtonUp(0))
        {
            // A release counts as a tap only within 50 pixels of the press; longer drags produce
            // no effect.
            if (Vector3.Distance(Input.mousePosition, FirstTouch) <= 50)
            {
                if (FirstTouchObj != null)
                {
                    // Objects with none of the four interactive tags get the ring; tagged objects
                    // get the item effect unless their name contains WrongDirection.
                    if (!FirstTouchObj.tag.Equals("Item") && !FirstTouchObj.tag.Equals("NPC") && !FirstTouchObj.tag.Equals("Item_Msg") && !FirstTouchObj.tag.Equals("Item_Target"))
                    {
                        CreateScreenEffect();
                    }
                    else
                    {
                        if (!FirstTouchObj.name.Contains("WrongDirection"))
                        {
                            CreateItemEffect();
                        }
                        else
                        {
                            CreateScreenEffect();
                        }
                    }
                }
                else
                {
                    CreateScreenEffect();
                }
            }
        }
    }

    public void CreateScreenEffect()
    {
        if (FindObjectOfType<Gesture_system>().AutoPath == false)
        {
            // The ring scales with screen width: a 1080-pixel-wide screen gives a 240 by 240 ring.
            float CircleRectSize = Screen.width /4.5f;
            GameObject _TouchEffectObj = Instantiate(TouchEffectPrefabs, ScreenTarget);
            _TouchEffectObj.transform.position = (Vector2)Input.mousePosition;
            (_TouchEffectObj.GetComponent(typeof(RectTransform)) as RectTransform).sizeDelta = new Vector2(CircleRectSize, CircleRectSize);

            StartCoroutine(AutoDestroyEffect(_TouchEffectObj, 0.7f));
        }
    }

    public void CreateItemEffect()
    {
        // While a Story event is active, item taps fall back to the ring, which still depends on
        // AutoPath being off.
        if (!FindObjectOfType<Story>().EventIsActive)
        {
            if (FindObjectOfType<Gesture_system>().AutoPath == false)
            {
                // Placed 0.5 units along negative x from the collider's bounds centre and turned
                // 90 degrees about y.
                GameObject _ItemEffectObj = Instantiate(ItemEffectPrefabs, FirstTouchObj.GetComponent<Collider>().bounds.center + new Vector3(-0.5f, 0f, 0f), Quaternion.Euler(0f, 90f, 0f));

                StartCoroutine(AutoDestroyEffect(_ItemEffectObj, 2.2f));
            }
        }
        else
        {
            CreateScreenEffect();
        }
    }

    /// <summary>
    /// The effect is removed only if this coroutine finishes; deactivating or destroying this
    /// object first stops the coroutine and leaves the effect in place.
    /// </summary>
    IEnumerator AutoDestroyEffect(GameObject Eff, float Time)
    {
        yield return new WaitForSeconds(Time);

        Destroy(Eff.gameObject);
    }
}
