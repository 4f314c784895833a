/*
 * Debug panel that shows the current story point, lets it be typed in, and resets saved progress.
 * The header is refreshed every frame. OK writes the parsed number to StatQuo, and Reset clears
 * state and reloads the active scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StoryPointPanel : MonoBehaviour
{
    public Text Header;
    public InputField StoryPointInput;
    public Button ResetBTN;
    public Button OKBTN;
    void Start()
    {
        OKBTN.onClick.AddListener(delegate
        {
            DoOKBTN();
        });
        ResetBTN.onClick.AddListener(delegate
        {
            DoResetBTN();
        });
    }

    void Update()
    {
        Header.text = "Current Story Point = " + FindObjectOfType<StatQuo>().StoryPoint.ToString();
    }

    private void DoOKBTN()
    {
        // Empty input is ignored; non-numeric text makes int.Parse throw a FormatException before
        // StoryPoint changes.
        if (StoryPointInput.text != null && StoryPointInput.text != "")
        {
            int Number = int.Parse(StoryPointInput.text);
            FindObjectOfType<StatQuo>().StoryPoint = Number;
            StoryPointInput.text = null;
        }
    }
    private void DoResetBTN()
    {
        // Resets StatQuo and wipes PlayerPrefs, then saves so the reset state is what gets stored
        // before the reload.
        FindObjectOfType<StatQuo>().ResetGame();
        PlayerPrefs.DeleteAll();
        FindObjectOfType<StatQuo>().SaveGame();
        StoryPointInput.text = FindObjectOfType<StatQuo>().StoryPoint.ToString();
        StoryPointInput.text = null;
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
