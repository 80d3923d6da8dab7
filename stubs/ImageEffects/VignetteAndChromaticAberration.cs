// Stand-in for Unity Standard Assets' VignetteAndChromaticAberration image effect: only the
// intensity the scripts fade; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class VignetteAndChromaticAberration : MonoBehaviour
    {
        public float intensity;
    }
}
