/*
 * Scrolls the same parallax layers as Cam, but the camera drifts steadily toward -z instead of
 * following a player. This script never changes the camera's height or view size.
 */
using UnityEngine;

public class CamScrolling : MonoBehaviour
{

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

        // The layer arrays are allocated only when the stored preference is 1, and Update touches
        // them only under the same flag.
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
    }

    private void Update()
    {

        // Moves a third of a unit per second toward -z.
        transform.position += Vector3.back * Time.deltaTime / 3f;

        if (showBackground) {
            for (int i = 0; i < layers.Length; i++) {

                Transform t = layers[i];
                Vector3 pos_ = t.position;
                // The depth weight runs from 1 to 10 and comes from the layer's x. For example, x
                // -5 gives v 5, so the layer scales halfway toward the view-size ratio and tracks
                // half the camera's z.
                float v = Mathf.Abs(Mathf.Clamp(t.position.x, -10, -1));

                t.localScale = Vector3.one * originalLayerSize[i] * Mathf.Lerp(1f, cam.orthographicSize / (orthographicSize + .5f), v / 10f);

                // The layer wraps by one scaled sprite width once the camera is half a width away
                // on either side.
                if (transform.position.z - pos_.z >= layerSize[i] * t.localScale.x / 2f)
                    layerOffset[i] += layerSize[i] * t.localScale.x;
                else if (transform.position.z - pos_.z <= -(layerSize[i] * t.localScale.x / 2f))
                    layerOffset[i] -= layerSize[i] * t.localScale.x;

                if (v >= 7f)
                    pos_.y = (transform.position.y / 3) + layerY[i];

                pos_.z = layerOffset[i] + Mathf.Lerp(0f, transform.position.z, v / 10f);
                t.position = pos_;
            }
        }

    }

}
