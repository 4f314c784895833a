/*
 * Fades the master mixer volume in from -80 at start and back down to -80 once FadeOut is set,
 * easing a stored level each frame and, while fading out, firing the loading animation's trigger.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.Audio;

public class FadeToBlackAndFadeOut : MonoBehaviour
{
    public bool FadeOut;
    public float Speed = 2f;
    public GameObject LoadingScreenAnim;
    private Animator LoadingScreenAnimator;

    public AudioMixer masterMixer;
    private string MasterVolume = "MasterVolume";

    private float Level;

    // Start is called before the first frame update
    void Start()
    {
       
            if (LoadingScreenAnim != null) 
            { 
                LoadingScreenAnimator = LoadingScreenAnim.GetComponent<Animator>(); 
            }
            
            // Starting silent is what turns the lerp toward 0 in Update into a fade-in.
            masterMixer.SetFloat(MasterVolume, -80f);
            Level = -80;

        

    }
    float t = 0.0f;
    void Update()
    {
        if (FadeOut)
        {
            Level = Mathf.Lerp(Level, -80, Time.deltaTime * Speed * 2);
            masterMixer.SetFloat(MasterVolume, Level);
            if (LoadingScreenAnimator != null)
            { 
                LoadingScreenAnimator.SetTrigger("Loading");
            }
        }
        else
        {
            
            // Each frame closes a fixed fraction of the remaining gap: with Speed 2 and a 0.016 s
            // frame the fraction is 0.064, so -80 becomes -74.88 first.
            Level = Mathf.Lerp(Level, 0, Time.deltaTime * Speed * 2);
            masterMixer.SetFloat(MasterVolume, Level);
        }
    }
}
