/*
 * Switches scenes once SceneName holds a name. It calls SaveGame on the scene's StatQuo, fades out
 * through the FadeToBlackAndFadeOut on the same object, and starts an asynchronous load with
 * activation held back. The new scene activates only after MinimumSecs have passed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{
    private FadeToBlackAndFadeOut fadeToBlackAndFadeOut;
    public float MinimumSecs;

    private AsyncOperation op;


    void Start()
    {
        fadeToBlackAndFadeOut = GetComponent<FadeToBlackAndFadeOut>();
    }
    private float t = 0f;
    private bool Loading = false;
    void Update()
    {


        if(SceneName != "")
        {
            if(Running == false)
            {
                FindObjectOfType<StatQuo>().SaveGame();
                ChangeToScene(SceneName);
                Debug.Log("Changing to scene " + SceneName);
                // Running makes the save and the load start only once per request.
                Running = true;
            }
           
            t += Time.deltaTime;
            if(t > MinimumSecs && Loading == true)
            {
                op.allowSceneActivation = true;
            }
        }
       

    }

    public string SceneName;
    private bool Running;


    public void ChangeToScene(string ChangeToSceneName)
    {
        // Loading prevents a second load from starting while one is pending.
        if(Loading == false)
        {
            fadeToBlackAndFadeOut.FadeOut = true;
            SceneName = ChangeToSceneName;
            op = SceneManager.LoadSceneAsync(ChangeToSceneName);
            op.allowSceneActivation = false;
            t = 0f;
            Loading = true;
        }
    }


}
