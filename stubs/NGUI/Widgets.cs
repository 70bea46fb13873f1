// NGUI's plain stand-in (plug-in not shipped here): widgets keep their values and geometry; no rendering.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
    /// <summary>The panel this rect belongs to: the nearest UIPanel on itself or a parent (looked up each time).</summary>
    public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }
    public virtual void ParentHasChanged() { }
    public virtual void MarkAsChanged() { }
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public int depth;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    protected Material mMat;

    public override float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
    public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }
    public bool isVisible { get { return enabled && gameObject.activeInHierarchy && alpha > 0.001f; } }
    public virtual Texture mainTexture { get { return mMat != null ? mMat.mainTexture : null; } set { } }
    public virtual Material material { get { return mMat; } set { mMat = value; } }

    /// <summary>Changing the pivot keeps the widget where it is on screen (the transform moves).</summary>
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            Vector3 before = worldCorners[0];
            mPivot = value;
            Vector3 after = worldCorners[0];
            // The move is applied as is here; NGUI also rounds the resulting local x and y to
            // whole units and keeps the local z.
            transform.position += before - after;
        }
    }

    /// <summary>x: 0 left .. 1 right; y: 0 bottom .. 1 top.</summary>
    public Vector2 pivotOffset
    {
        get
        {
            int i = (int)mPivot;
            float x = (i % 3) * 0.5f;
            float y = 1f - (i / 3) * 0.5f;
            return new Vector2(x, y);
        }
    }

    /// <summary>Bottom-left, top-left, top-right, bottom-right in the widget's own space.</summary>
    public Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
            return new[] { new Vector3(x0, y0, 0), new Vector3(x0, y1, 0), new Vector3(x1, y1, 0), new Vector3(x1, y0, 0) };
        }
    }

    /// <summary>
    /// Each read builds a new array here, while NGUI hands back one cached array that later reads
    /// overwrite.
    /// </summary>
    public Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            for (int i = 0; i < 4; i++) c[i] = transform.TransformPoint(c[i]);
            return c;
        }
    }

    /// <summary>Centres of the left, top, right and bottom edges, relative to the given transform (world if null).</summary>
    public Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = localCorners;
        float mx = (c[0].x + c[2].x) * 0.5f, my = (c[0].y + c[2].y) * 0.5f;
        Vector3[] s = { new Vector3(c[0].x, my, 0), new Vector3(mx, c[2].y, 0), new Vector3(c[2].x, my, 0), new Vector3(mx, c[0].y, 0) };
        for (int i = 0; i < 4; i++)
        {
            s[i] = transform.TransformPoint(s[i]);
            if (relativeTo != null) s[i] = relativeTo.InverseTransformPoint(s[i]);
        }
        return s;
    }

    public void SetDimensions(int w, int h) { width = w; height = h; }

    /// <summary>Sizes the object's box collider to the widget's rectangle.</summary>
    public void ResizeCollider()
    {
        Vector3[] c = localCorners;
        Vector2 center = new Vector2((c[0].x + c[2].x) * 0.5f, (c[0].y + c[2].y) * 0.5f);
        // Only a 2D collider is sized here; NGUI also sizes a 3D BoxCollider.
        BoxCollider2D b2 = GetComponent<BoxCollider2D>();
        if (b2 != null) { b2.offset = center; b2.size = new Vector2(mWidth, mHeight); }
    }

    /// <summary>Plain widget: nothing to size from.</summary>
    public virtual void MakePixelPerfect() { }

    protected void SetSizeForPixelPerfect(int w, int h)
    {
        if (w > 0) mWidth = Mathf.Max(w, 2);
        if (h > 0) mHeight = Mathf.Max(h, 2);
    }
}

public class UIBasicSprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }

    public Type type = Type.Simple;
    [SerializeField] protected float mFillAmount = 1f;
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
}

public class UISprite : UIBasicSprite
{
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }
    public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : null; } set { } }
    public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : null; } set { } }

    /// <summary>The atlas's data for the current sprite name, or null.</summary>
    public UISpriteData GetAtlasSprite() { return mAtlas != null && !string.IsNullOrEmpty(mSpriteName) ? mAtlas.GetSprite(mSpriteName) : null; }

    /// <summary>Takes the atlas sprite's size including its padding.</summary>
    public override void MakePixelPerfect()
    {
        UISpriteData sd = GetAtlasSprite();
        if (sd == null) { base.MakePixelPerfect(); return; }
        // Sizes every sprite type here; NGUI leaves tiled sprites alone, sizes sliced ones only
        // when the sprite has no border, and scales by the atlas pixel size.
        SetSizeForPixelPerfect(sd.width + sd.paddingLeft + sd.paddingRight, sd.height + sd.paddingTop + sd.paddingBottom);
    }
}

public class UI2DSprite : UIBasicSprite
{
    [SerializeField] Sprite mSprite;
    public Sprite sprite2D { get { return mSprite; } set { mSprite = value; } }
    public override Texture mainTexture { get { return mSprite != null ? mSprite.texture : null; } set { } }

    public override void MakePixelPerfect()
    {
        Texture t = mainTexture;
        if (t == null) { base.MakePixelPerfect(); return; }
        SetSizeForPixelPerfect(t.width, t.height);
    }
}

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;
    public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    public override Texture mainTexture { get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); } set { mTexture = value; } }

    public override void MakePixelPerfect()
    {
        Texture t = mainTexture;
        if (t == null) { base.MakePixelPerfect(); return; }
        SetSizeForPixelPerfect(t.width, t.height);
    }
}

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";
    public int fontSize = 16;
    public string text { get { return mText; } set { mText = value ?? ""; } }
}

/// <summary>Sprite data kept by an atlas (pixel rectangle in the atlas texture and the padding around it).</summary>
[System.Serializable]
public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
    public int paddingLeft, paddingRight, paddingTop, paddingBottom;
}

/// <summary>Holds its sprite list; a material and texture kept as set.</summary>
public class UIAtlas : MonoBehaviour
{
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    [SerializeField] Material material;
    [SerializeField] Texture mTexture;

    public List<UISpriteData> spriteList { get { return mSprites; } set { mSprites = value ?? new List<UISpriteData>(); } }
    public Material spriteMaterial { get { return material; } set { material = value; } }
    public Texture texture { get { return mTexture != null ? mTexture : (material != null ? material.mainTexture : null); } set { mTexture = value; } }

    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData s in mSprites) if (s != null && s.name == name) return s;
        return null;
    }

    /// <summary>Names of all sprites, sorted.</summary>
    public List<string> GetListOfSprites()
    {
        List<string> list = new List<string>();
        foreach (UISpriteData s in mSprites) if (s != null) list.Add(s.name);
        list.Sort(System.StringComparer.Ordinal);
        return list;
    }
}
