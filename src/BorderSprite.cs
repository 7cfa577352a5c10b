/*
 * Holds the inspector-set sprites, colours, overall size and border thickness for a bordered
 * sprite, and exposes the width through GetWidth. Being marked ExecuteInEditMode, its callbacks
 * also run in the editor.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class BorderSprite : MonoBehaviour
{
    [SerializeField]
    private Sprite border;
    [SerializeField]
    private Sprite inside;
    [SerializeField]
    private Color borderColor;
    [SerializeField]
    private Color insideColor;

    /// <summary>
    /// These private fields are not serialized, so the objects and renderers they hold are not
    /// saved with the component.
    /// </summary>
    private GameObject borderGameobject;
    private GameObject insideGameobject;
    private SpriteRenderer borderRenderer;
    private SpriteRenderer insideRenderer;

    [SerializeField]
    private float width   = 1;
    [SerializeField]
    private float height = 1;
    [SerializeField]
    private float borderX = 0.1f;
    [SerializeField]
    private float borderY = 0.1f;

    public float GetWidth()
    {
        return width;
    }
}
