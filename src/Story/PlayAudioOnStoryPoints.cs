using UnityEngine;

public class PlayAudioOnStoryPoints : MonoBehaviour
{
    StatQuo statQuo;
    AudioSource audioReward;
    AudioSource audioProgress;

    public int[] RewardStoryPoints;
    public int[] ExcludeStoryPoints;

    int PreviousStoryPoint;

    // Start is called before the first frame update
    void Start()
    {
        statQuo = GameObject.Find("/StatQuo").GetComponent<StatQuo>();
        PreviousStoryPoint = statQuo.StoryPoint;
        audioReward = GetComponent<AudioSource>();
        audioProgress = transform.GetChild(0).gameObject.GetComponent<AudioSource>();

    }

    // Update is called once per frame
    void Update()
    {
        if (PreviousStoryPoint != statQuo.StoryPoint)
        {
            for (int i = 0; i < RewardStoryPoints.Length; i++)
            {
                if (RewardStoryPoints[i] == statQuo.StoryPoint)
                {
                    audioReward.Play();
                }
            }
            if (audioReward.isPlaying == false)                    //the other sound is not playing
            {
                bool IsExcludeStoryPointReached = true;
                for (int i = 0; i < ExcludeStoryPoints.Length; i++)
                {
                    if (ExcludeStoryPoints[i] == statQuo.StoryPoint)                  //dont play the audio onstory event
                    {
                        IsExcludeStoryPointReached = false;
                    }
                }
                if (IsExcludeStoryPointReached == true)
                {
                    audioProgress.Play();                               //hard written audio component change if needed
                }
            }
            PreviousStoryPoint = statQuo.StoryPoint;
        }
    }

}
