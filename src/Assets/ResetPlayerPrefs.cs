/*
 * Wipes all PlayerPrefs on start, then has StatQuo write its defaults.
 */
using UnityEngine;

public class ResetPlayerPrefs : MonoBehaviour
{
    void Start()
    {
        PlayerPrefs.DeleteAll();
        FindObjectOfType<StatQuo>().WriteDownDefaultSettings();
    }
}
