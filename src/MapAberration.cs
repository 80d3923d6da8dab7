/*
 * Fades the inherited vignette intensity from 1 to 0 over two seconds, after half a second.
 */
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MapAberration : VignetteAndChromaticAberration
{
    private void Awake()
    {
        intensity = 1f;
        DOTween.To(() => intensity, x => intensity = x, 0, 2)
            .SetDelay(0.5f);
    }
}
