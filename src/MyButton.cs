/*
 * Routes a pointer click to the Loader: "Exit" quits, and any other sceneName is passed to
 * loadScene.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MyButton : MonoBehaviour, IPointerClickHandler
{
    public string sceneName;

    public void OnPointerClick(PointerEventData pointerEventData)
    {
        if(sceneName == "Exit")
        {
            Loader.Instance.exitGame();
        }
        else
        {
            Loader.Instance.loadScene(sceneName);
        }
    }
}
