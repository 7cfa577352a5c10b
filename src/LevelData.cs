/*
 * Editor-creatable Unity asset storing one level's scene name and win-condition values.
 */
using UnityEngine;

[CreateAssetMenu]
public class LevelData : ScriptableObject
{
    public string sceneName;

    /*Win Conditions*/
    public int minimumScore;
    public double maximumTime;
    public int minimumCombo;

    public int starRequirement;

    public bool infinite;
}
