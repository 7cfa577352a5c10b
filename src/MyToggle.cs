/*
 * Shows a stored preference on a Toggle at Start: 1 means on, and a missing key reads as 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyToggle : MonoBehaviour
{
    public string prefName;

    void Start()
    {
        GetComponent<Toggle>().isOn = PlayerPrefs.GetInt(prefName) == 1;
    }
}
