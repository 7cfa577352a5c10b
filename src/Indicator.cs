/*
 * Makes its object pulse while enabled: the scale grows from 1 to about 1.05 over half a second,
 * shrinks back, and repeats.
 */
using System.Collections;
using UnityEngine;

public class Indicator : MonoBehaviour
{
    private void OnEnable()
    {
        StartCoroutine(IndicateButton());
    }

    private void OnDisable()
    {
        // Ends the endless loop, and OnEnable starts a fresh one.
        StopAllCoroutines();
    }

    private IEnumerator IndicateButton()
    {
        while(true)
        {
            //increase
            for (float i = 0; i < 0.5f; i += Time.unscaledDeltaTime)
            {
                // For example, i = 0.25 gives a scale of 1.025 on every axis.
                transform.localScale = Vector3.one * (1 + i * 0.1f);
                yield return null;
            }

            //decrease
            for (float i = 0.5f; i >= 0; i -= Time.unscaledDeltaTime)
            {
                transform.localScale = Vector3.one * (1 + i * 0.1f);
                yield return null;
            }
        }
    }
}
