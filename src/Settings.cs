/*
 * Stores the bloom, trails and background choices in PlayerPrefs as 1 or 0 from toggle callbacks.
 * It seeds any missing choice with 1 at Start, and shows a confirmation dialog for clearing the
 * Loader's high scores.
 */
using UnityEngine;

public class Settings : MonoBehaviour
{
    [SerializeField]
    private GameObject dialog;

    private void Start()
    {
        // Defaults are written only when a key is absent, so saved choices are kept.
        if (!PlayerPrefs.HasKey("bloom"))
        {
            PlayerPrefs.SetInt("bloom", 1);
        }

        if (!PlayerPrefs.HasKey("trails"))
        {
            PlayerPrefs.SetInt("trails", 1);
        }
        
        if (!PlayerPrefs.HasKey("background"))
        {
            PlayerPrefs.SetInt("background", 1);
        }
    }

    public void setBloom(bool active)
    {
        int val = active == true ? 1 : 0;

        PlayerPrefs.SetInt("bloom", val);

        // Reads the value back from PlayerPrefs so the log shows what was stored.
        Debug.Log("bloom set to: " + PlayerPrefs.GetInt("bloom"));
    }

    public void setTrails(bool active)
    {
        int val = active == true ? 1 : 0;

        PlayerPrefs.SetInt("trails", val);

        Debug.Log("trails set to: " + PlayerPrefs.GetInt("trails"));
    }

    public void setBackground(bool active)
    {
        int val = active == true ? 1 : 0;

        PlayerPrefs.SetInt("background", val);

        Debug.Log("background set to: " + PlayerPrefs.GetInt("background"));
    }

    public void ResetHighScores()
    {
        // Clears the shared high-score data first, then hides the dialog.
        Loader.Instance.highScoreData.DeleteData();

        CloseDialog();
    }

    public void OpenDialog()
    {
        dialog.SetActive(true);
    }

    public void CloseDialog()
    {
        dialog.SetActive(false);
    }
}
