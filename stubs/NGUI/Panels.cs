// NGUI's plain stand-in (plug-in not shipped here): UIPanel, UIRoot and UIAnchor keep their values; no rendering or layout.
using UnityEngine;

public class UIPanel : UIRect
{
    public enum RenderQueue { Automatic, StartAt, Explicit }

    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] Vector2 mClipOffset = Vector2.zero;
    public RenderQueue renderQueue = RenderQueue.Automatic;
    public int startingRenderQueue = 3000;
    public bool useSortingOrder;
    public int sortingOrder;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    public void Refresh() { }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 768;

    /// <summary>The virtual screen height the UI is laid out for.</summary>
    public int activeHeight { get { return manualHeight; } }

    /// <summary>UI units per screen pixel.</summary>
    public float pixelSizeAdjustment { get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; } }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    public Vector2 pixelOffset = Vector2.zero;
}
