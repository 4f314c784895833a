/*
 * Turns on an object's Animator, PlayableDirector and AudioSource only after its renderer has
 * stayed visible for DelayInSecs, and rewinds them after it has been out of view for ResetInSecs.
 * Start disables all three, and Update then counts visible time in t and hidden time in t2. With a
 * timeline, the rewind sets its time to 0 and plays it; on a later frame, ResetSwitch pauses and
 * disables everything.
 */
using UnityEngine;
using UnityEngine.Playables;

public class PlayAnimWhenVisible : MonoBehaviour
{

    public float DelayInSecs;
    public float ResetInSecs;


    Animator animator;
    PlayableDirector playableDirector;
    Renderer[] renderer;
    AudioSource audioSource;

    public float t;
    public float t2;

    public bool UseTimeLine;
    public bool UseAudioSource;
    bool ResetSwitch;

    void Start()
    {

        animator = GetComponent<Animator>();
        if (UseTimeLine == true)
        {
            playableDirector = GetComponent<PlayableDirector>();
        }
        if (UseAudioSource == true)
        {
            audioSource = GetComponent<AudioSource>();
        }
        // Only the first renderer's visibility drives the checks; if this object has no Renderer
        // of its own, renderer[0] is the first one found among the children.
        renderer = new Renderer[1];
        renderer[0] = GetComponent<Renderer>();     //try this for single renderer
        if (renderer[0] == null)
        {
            renderer = GetComponentsInChildren<Renderer>();
        }

        if (animator != null)
        {
            animator.enabled = false;
        }

        if (playableDirector != null)
        {
            playableDirector.enabled = false;
        }

        if (audioSource != null)
        {
            audioSource.enabled = false;
        }

    }


    // Update is called once per frame
    void Update()
    {
        //reset timeline
        if (ResetSwitch == true)
        {
            // Waits for a frame in which the rewound director's time is above 0 before pausing and
            // disabling it.
            if (playableDirector.time > 0)
            {
                playableDirector.Pause();
                playableDirector.enabled = false;
                if (animator != null)
                {
                    animator.enabled = false;
                }
                if (audioSource != null)
                {
                    audioSource.enabled = false;
                }
                ResetSwitch = false;
            }
        }
        //end of reset timeline

        //delay execution of animation
        if (renderer[0].isVisible == true && (animator != null ? animator.enabled == false : t <= DelayInSecs))
        {
            // With an Animator, this runs while it is still disabled; without one, t stops growing
            // once it passes DelayInSecs. With DelayInSecs 2, components turn on in the first
            // visible frame where t exceeds 2.
            t += Time.deltaTime;
            if (t > DelayInSecs)
            {
                if (animator != null)
                {
                    animator.enabled = true;
                }
                if (playableDirector != null)
                {
                    playableDirector.enabled = true;
                    playableDirector.Play();

                }
                if (audioSource != null)
                {
                    audioSource.enabled = true;
                }
            }


        }

        if (renderer[0].isVisible == false && (animator != null ? animator.enabled == true : t > DelayInSecs))
        {
            if (audioSource != null)
            {
                audioSource.enabled = false;
            }

            // t2 is cleared only on reset, so separate hidden spells add up toward ResetInSecs.
            t2 += Time.deltaTime;
            if (t2 > ResetInSecs)
            {
                if (playableDirector != null)
                {
                    playableDirector.time = 0;
                    playableDirector.Play();
                    ResetSwitch = true;
                }
                else if (animator != null)
                {
                    animator.enabled = false;
                }
                t2 = 0;
                // Clearing t makes the next visible period wait the full DelayInSecs again.
                t = 0; //reset the visibilty delay timer
            }
        }

    }



}
