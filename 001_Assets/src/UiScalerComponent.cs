/*
 * Rescales its object's transform uniformly so content laid out for a 1.6 width-to-height ratio
 * fits the current screen, recomputing whenever the screen size changes.
 */
using UnityEngine;

public class UiScalerComponent : MonoBehaviour
{
    private int savedHeight;
    private int savedWidth;

    private float baseScaleValue;

    [SerializeField]
    private float scaleFactorMin = 0.0f;

    [SerializeField]
    private float scaleFactorMax = 10.0f;

    void Awake()
    {
        // Only the x scale is recorded, so the applied scale is always uniform even if the initial
        // one was not.
        baseScaleValue = transform.localScale.x;
        ReScale();
    }

    void Update()
    {
        if ((savedHeight != Screen.height) || (savedWidth != Screen.width))
        {
            ReScale();
        }
    }

    private void ReScale()
    {
        float idealRatio = 1.6f;
        float currentRatio = (float)Screen.width / (float)Screen.height;
        savedHeight = Screen.height;
        savedWidth = Screen.width;

        // Factor is 1.6 divided by the screen ratio, clamped to the serialized range: at 1920x1080
        // the ratio is about 1.78, giving about 0.9.
        float scaleFactor = Mathf.Clamp(idealRatio / currentRatio, scaleFactorMin, scaleFactorMax);

        transform.localScale = baseScaleValue * Vector3.one * scaleFactor;
    }

}
