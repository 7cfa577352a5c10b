/*
 * Signals level completion to EventManager on any collision.
 */
using UnityEngine;

public class FinishBlock : MonoBehaviour
{

    private void OnCollisionEnter(Collision collision)
    {
        EventManager.LevelFinished();
    }

}
