// Stand-in for the studio's CandyLib.ParallaxScroll (the studio's shared library, not shipped with the project):
// while enabled, other layers follow this layer's local movement, each by its own factor.
using UnityEngine;

namespace CandyLib
{
    public class ParallaxScroll : MonoBehaviour
    {
        public Transform[] layers = new Transform[0];
        public float[] factors = new float[0];

        Vector3 mOrigin;
        Vector3[] mLayerOrigins;

        void Awake()
        {
            mOrigin = transform.localPosition;
            mLayerOrigins = new Vector3[layers.Length];
            for (int i = 0; i < layers.Length; i++) if (layers[i] != null) mLayerOrigins[i] = layers[i].localPosition;
        }

        void LateUpdate() { ExcuteUpdate(); }

        /// <summary>Places the layers for this layer's current position now.</summary>
        public void ExcuteUpdate()
        {
            if (mLayerOrigins == null) Awake();
            Vector3 moved = transform.localPosition - mOrigin;
            for (int i = 0; i < layers.Length && i < mLayerOrigins.Length; i++)
            {
                if (layers[i] == null) continue;
                float f = i < factors.Length ? factors[i] : 0.5f;
                layers[i].localPosition = mLayerOrigins[i] + new Vector3(moved.x * f, moved.y * f, 0f);
            }
        }
    }
}
