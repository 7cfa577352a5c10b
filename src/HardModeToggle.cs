/*
 * Binds a UI Toggle to the hard-mode flag on the shared Loader, in both directions.
 */
using UnityEngine;
using UnityEngine.UI;

public class HardModeToggle : MonoBehaviour
{
    void Start()
    {
        Toggle t = GetComponent<Toggle>();

        // This is set before the listener is added, so the change does not write back.
        t.isOn = Loader.Instance.hardMode;

        t.onValueChanged.AddListener(delegate
        {
            Loader.Instance.hardMode = t.isOn;
        });
    }
}
