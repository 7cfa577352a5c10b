/*
 * Keeps five trampoline copies spaced offset apart along z around the player, recycling one per
 * step. The list is ordered back to front. When the player passes one spacing forward or back, the
 * farthest copy on the other side is destroyed and a new one is spawned beyond the near end.
 */
using System.Collections.Generic;
using UnityEngine;

public class InfiniteTramps : MonoBehaviour {

    [SerializeField]
    private Transform player;

    [SerializeField]
    private GameObject tramp;

    [SerializeField]
    private float offset;

    /// <summary>
    /// Center step as a multiple of offset, compared with the player's raw z rather than relative
    /// to this object.
    /// </summary>
    float totalOffset;

    List<GameObject> tramps;

    private void Start() {

        tramps = new List<GameObject>();

        tramps.Add(Instantiate(tramp, transform.position + Vector3.back * offset * 2, Quaternion.identity));
        tramps.Add(Instantiate(tramp, transform.position + Vector3.back * offset, Quaternion.identity));
        tramps.Add(Instantiate(tramp, transform.position, Quaternion.identity));
        tramps.Add(Instantiate(tramp, transform.position + Vector3.forward * offset, Quaternion.identity));
        tramps.Add(Instantiate(tramp, transform.position + Vector3.forward * offset * 2, Quaternion.identity));
        
    }

    private void Update() {

        if (player.position.z - totalOffset >= offset) {

            totalOffset += offset;

            Destroy(tramps[0]);
            tramps.RemoveAt(0);
            // With offset 10, a player at z 10 moves the center to 10, drops the copy at -20 and
            // spawns one at +30 relative to this object.
            tramps.Add(Instantiate(tramp, transform.position + Vector3.forward * (totalOffset + offset * 2), Quaternion.identity));

        }else if(player.position.z - totalOffset <= -offset) {

            totalOffset -= offset;

            GameObject t = tramps[tramps.Count - 1];
            tramps.Remove(t);
            Destroy(t);
            // The new rearmost copy goes first, keeping the list ordered back to front.
            tramps.Insert(0, Instantiate(tramp, transform.position + Vector3.forward * (totalOffset - offset * 2), Quaternion.identity));

        }

    }

}
