/*
 * Fills a level-select button from the saved high score and this level's LevelData thresholds, and
 * opens the shared level display when the button is unlocked. Awake lights one star for each goal
 * met and stores the count. Start then compares the total points with the level's star requirement
 * to decide whether the button is locked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class LevelButton : MonoBehaviour, IPointerDownHandler
{
    [SerializeField]
    private LevelData levelData;
    [SerializeField]
    private GameObject levelDisplay;


    /// <summary>
    /// Set only in Start; while it is true, presses are ignored.
    /// </summary>
    private bool locked;

    void Awake(){
        HighScore highScore = Loader.Instance.highScoreData.GetHighScore(levelData.sceneName);
        transform.Find("Name").GetComponent<Text>().text = levelData.sceneName;

        // Each goal met adds one, so the count runs from 0 to 3. Time must be at or under its
        // limit, while score and combo must be at or above theirs. For example, bestTime 45 with
        // maximumTime 60, and no other goal met, gives 1.
        int stars = 0;
        
        if(highScore.bestTime <= levelData.maximumTime){
            transform.Find("TimeStar").Find("Star").gameObject.SetActive(true);
            stars++;
        }
        if(highScore.highScore >= levelData.minimumScore){
            transform.Find("ScoreStar").Find("Star").gameObject.SetActive(true);
            stars++;
        }
        if(highScore.bestCombo >= levelData.minimumCombo){
            transform.Find("ComboStar").Find("Star").gameObject.SetActive(true);
            stars++;
        }
        if(highScore.hardMode){
            transform.Find("Skull").gameObject.SetActive(true);
        }
        highScore.stars = stars;
    }

    void Start(){
        if(Loader.Instance.highScoreData.GetTotalPoints() < levelData.starRequirement){
            Transform lockedImage = transform.Find("LockedImage");
            lockedImage.gameObject.SetActive(true);
            // Shows progress as current points over the requirement, such as "4/6".
            lockedImage.Find("Text").GetComponent<Text>().text = Loader.Instance.highScoreData.GetTotalPoints() + "/" + levelData.starRequirement;
            locked = true;
        }else{
            locked = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if(!locked){
            // Every button shares this one display object, and Initialize overwrites its contents
            // with this level.
            levelDisplay.SetActive(true);
            levelDisplay.GetComponent<LevelDisplay>().Initialize(levelData);
        }
    }
}
