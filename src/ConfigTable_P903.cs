/*
 * Holds one serializable settings record per cake type, giving atlas path, mold type count, 2D
 * collider size and offset, and padding.
 */
using UnityEngine;

public class ConfigTable_P903 : MonoBehaviour
{
    [System.Serializable]
    public struct Config
    {
        public string atlasPath;
        public int moldTypeCount;
        public Vector2 boxCollider2DSize;
        public Vector2 boxCollider2DOffset;
        public Vector2 padding;
    }

    public Config m_CreamCake;
    public Config m_CupCake;
    public Config m_DollCake;
    public Config m_Tart;
}
