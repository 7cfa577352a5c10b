/*
 * Follows the object named "spine": the camera's z and height ease toward the player, and the
 * orthographic view widens as the player rises. Optional background layers, switched on by the
 * "background" player preference, are scaled and scrolled for parallax and wrapped so they keep up
 * with the camera. The per-layer arrays are filled in Start only when that preference is 1, and
 * Update reads them only under the same flag.
 */
using UnityEngine;

public class Cam : MonoBehaviour
{

    GameObject player;

    public Transform[] layers;

    Camera cam;

    float[] originalLayerSize, layerSize, layerOffset, layerY;

    float orthographicSize, yOffset;

    public bool showBackground;

    private void Start()
    {

        cam = GetComponent<Camera>();

        orthographicSize = cam.orthographicSize;

        yOffset = transform.position.y;

        player = GameObject.Find("spine");

        showBackground = PlayerPrefs.GetInt("background") == 1;

        foreach (Transform t in layers)
            t.gameObject.SetActive(showBackground);

        if (showBackground) {
            layerSize = new float[layers.Length];
            layerOffset = new float[layers.Length];

            originalLayerSize = new float[layers.Length];
            layerY = new float[layers.Length];

            for (int i = 0; i < layers.Length; i++) {

                originalLayerSize[i] = layers[i].localScale.x;

                layerSize[i] = layers[i].GetComponent<SpriteRenderer>().sprite.bounds.size.x;
                layerOffset[i] = 0;

                layerY[i] = layers[i].position.y;
                
            }
        }
        

        // Start snaps straight to the targets that Update eases toward, so the first frame is
        // already framed. Height is the base y plus half the player's y, and the view size grows
        // by a third of the player's y.
        Vector3 pos = transform.position;
        pos.z = player.transform.position.z;
        pos.y = yOffset + (player.transform.position.y / 2);

        transform.position = pos;

        cam.orthographicSize = orthographicSize + player.transform.position.y / 3f;

    }

    private void Update()
    {

        Vector3 pos = transform.position;
        // Depth follows at twice the lerp rate used for height.
        pos.z = Mathf.Lerp(transform.position.z, player.transform.position.z, Time.deltaTime * 2f);
        pos.y = Mathf.Lerp(transform.position.y, (yOffset + (player.transform.position.y / 2)), Time.deltaTime);

        transform.position = pos;

        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, orthographicSize + player.transform.position.y / 3f, Time.deltaTime * 2f);

        if (showBackground) {
            for (int i = 0; i < layers.Length; i++) {

                Transform t = layers[i];
                Vector3 pos_ = t.position;
                // A layer's x, clamped to -10..-1, serves as its depth weight v from 1 to 10. v/10
                // sets how far the layer zooms with the camera and how much of the camera's z it
                // tracks: a layer at x -10 moves fully with the camera, one at x -1 moves a tenth.
                float v = Mathf.Abs(Mathf.Clamp(t.position.x, -10, -1));

                t.localScale = Vector3.one * originalLayerSize[i] * Mathf.Lerp(1f, cam.orthographicSize / (orthographicSize + .5f), v / 10f);

                // Once the camera is half a scaled sprite width past the layer, the layer jumps
                // one width along; a 20-wide sprite at scale 1 jumps 20 when the camera is 10
                // ahead.
                if (transform.position.z - pos_.z >= layerSize[i] * t.localScale.x / 2f)
                    layerOffset[i] += layerSize[i] * t.localScale.x;
                else if (transform.position.z - pos_.z <= -(layerSize[i] * t.localScale.x / 2f))
                    layerOffset[i] -= layerSize[i] * t.localScale.x;

                // Only layers with v of 7 or more follow a third of the camera's height.
                if (v >= 7f)
                    pos_.y = (transform.position.y / 3) + layerY[i];

                pos_.z = layerOffset[i] + Mathf.Lerp(0f, transform.position.z, v / 10f);
                t.position = pos_;

            }
        }

    }

}
