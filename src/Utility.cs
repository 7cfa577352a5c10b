using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode()]
public class Utility : MonoBehaviour
{
    public Font font;
    private Text[] texts;
    public bool update;

    void Start()
    {
        // Texts are gathered once, so inactive or later-created Text objects keep their font.
        texts = FindObjectsOfType<Text>();
    }

    void Update()
    {
        // The designer's switch: setting update applies the font once.
        if (update)
        {
            updateFont();
        }
    }

    public void updateFont()
    {
        update = false;
        foreach(Text text in texts)
        {
            // A Text destroyed since Start is skipped, so the loop goes on to the rest.
            if (text != null) text.font = font;
        }
    }
}
