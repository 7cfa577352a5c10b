/*
 * Keeps this sprite under the player along z, stepping it in thirds of its BorderSprite width.
 */
using UnityEngine;

[RequireComponent(typeof(BorderSprite))]
public class InfiniteRepeat : MonoBehaviour {

    [SerializeField]
    private Transform player;

    BorderSprite bs;

    float offset, width;

    private void Start() {
        bs = GetComponent<BorderSprite>();
        width = bs.GetWidth() / 3f;
    }

    private void Update() {

        // Moves at most one step per frame; with width 30 the step is 10, so the sprite jumps to z
        // 10 once the player reaches 10.
        if (player.position.z - offset >= width)
            offset += width;
        if (player.position.z - offset <= -width)
            offset -= width;

        Vector3 pos = transform.position;

        transform.position = new Vector3(pos.x, pos.y, offset);

    }

}
