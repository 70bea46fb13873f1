// Stand-in for the studio's CandyCanvas (the studio's shared library, not shipped with the project): a drawing canvas
// on a UITexture. No rendering: it keeps the points drawn and marks a coarse grid of cells over the canvas rectangle
// to tell which share of the canvas the brush has covered.
using System.Collections.Generic;
using UnityEngine;

public class CandyCanvas : MonoBehaviour
{
    public const int GridSize = 32;
    public const int DefaultCanvasSize = 512;

    /// <summary>Brush radius in the canvas' own units; 0 means an eighth of the canvas' shorter side.</summary>
    public float brushRadius = 0f;
    public Vector3 CanvasScale = Vector3.one;
    public Color brushColor = Color.red;
    public string originTexturePath, targetTexturePath;
    public Texture2D originTexture, targetTexture;
    public bool isDrawing;

    /// <summary>Points drawn since the last clear, in the canvas' own space.</summary>
    public readonly List<Vector3> drawnPoints = new List<Vector3>();
    readonly bool[] mCells = new bool[GridSize * GridSize];
    int mCovered;
    Vector3 mLastPoint;
    bool mHasLast;

    public float CoveredRatio { get { return (float)mCovered / mCells.Length; } }

    public void SetDefaultCanvasMaterial()
    {
        UITexture tex = GetComponent<UITexture>();
        if (tex == null) return;
        if (tex.material == null) tex.material = new Material(Shader.Find("Unlit/Transparent Colored"));
        // The canvas draws into a texture of its size, which the material shows as its main texture.
        Rect r = CanvasRect();
        if (tex.material.GetTexture("_MainTex") == null) tex.material.SetTexture("_MainTex", new Texture2D(Mathf.Max(1, (int)r.width), Mathf.Max(1, (int)r.height)));
    }

    public void SetOriginTexture(string path)
    {
        originTexturePath = path;
        originTexture = Resources.Load<Texture2D>(path);
    }

    public void SetTargetTexture(string path)
    {
        targetTexturePath = path;
        targetTexture = Resources.Load<Texture2D>(path);
    }

    /// <summary>Wipes what was drawn.</summary>
    public void Clear()
    {
        System.Array.Clear(mCells, 0, mCells.Length);
        mCovered = 0;
        drawnPoints.Clear();
        mHasLast = false;
    }

    /// <summary>Wipes what was drawn, back to the origin texture.</summary>
    public void ClearDrawRender() { Clear(); }

    /// <summary>Starts a stroke at worldPos (the stroke's later points join up with it).</summary>
    public void BeginDraw(Vector3 worldPos, Color color, Vector3 scale)
    {
        isDrawing = true;
        brushColor = color;
        mLastPoint = transform.InverseTransformPoint(worldPos);
        mHasLast = true;
    }

    /// <summary>Paints at worldPos (along the stroke from the last point when one is going on); true when the brush touched the canvas.</summary>
    public bool DrawPoint(Vector3 worldPos, Color color, Vector3 scale)
    {
        brushColor = color;
        Vector3 p = transform.InverseTransformPoint(worldPos);
        Rect r = CanvasRect();
        float radius = (brushRadius > 0f ? brushRadius : Mathf.Min(r.width, r.height) / 8f) * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
        bool touched = false;
        if (isDrawing && mHasLast)
        {
            float step = Mathf.Max(radius * 0.5f, 0.0001f);
            int n = Mathf.Min(Mathf.CeilToInt(Vector3.Distance(mLastPoint, p) / step), 256);
            for (int i = 1; i < n; i++) touched |= Stamp(Vector3.Lerp(mLastPoint, p, (float)i / n), radius, r);
        }
        touched |= Stamp(p, radius, r);
        mLastPoint = p;
        mHasLast = isDrawing;
        if (touched) drawnPoints.Add(p);
        return touched;
    }

    public void EndDraw()
    {
        isDrawing = false;
        mHasLast = false;
    }

    /// <summary>True when the share of the canvas covered is at least ratio (0..1).</summary>
    public bool IsFinishDraw(float ratio) { return CoveredRatio >= ratio; }

    /// <summary>Writes the result into tex (made at the canvas size when null): covered cells in the brush colour, the rest clear.</summary>
    public void SaveResultToTexture(ref Texture2D tex)
    {
        Rect r = CanvasRect();
        if (tex == null) tex = new Texture2D(Mathf.Max(1, (int)r.width), Mathf.Max(1, (int)r.height));
        int w = tex.width, h = tex.height;
        Color[] pixels = new Color[w * h];
        for (int y = 0; y < h; y++)
            for (int x = 0; x < w; x++)
                pixels[y * w + x] = mCells[(y * GridSize / h) * GridSize + x * GridSize / w] ? brushColor : Color.clear;
        tex.SetPixels(pixels);
        tex.Apply();
    }

    /// <summary>The canvas rectangle in its own space: the widget's, else a default square round the pivot.</summary>
    Rect CanvasRect()
    {
        UIWidget w = GetComponent<UIWidget>();
        if (w != null)
        {
            Vector3[] c = w.localCorners;
            return Rect.MinMaxRect(c[0].x, c[0].y, c[2].x, c[2].y);
        }
        float s = DefaultCanvasSize;
        return new Rect(-s / 2f, -s / 2f, s, s);
    }

    bool Stamp(Vector3 p, float radius, Rect r)
    {
        if (p.x + radius < r.xMin || p.x - radius > r.xMax || p.y + radius < r.yMin || p.y - radius > r.yMax) return false;
        float cw = r.width / GridSize, ch = r.height / GridSize;
        bool any = false;
        for (int j = 0; j < GridSize; j++)
            for (int i = 0; i < GridSize; i++)
            {
                float cx = r.xMin + (i + 0.5f) * cw, cy = r.yMin + (j + 0.5f) * ch;
                bool inCell = Mathf.Abs(p.x - cx) <= cw / 2f && Mathf.Abs(p.y - cy) <= ch / 2f;
                float dx = p.x - cx, dy = p.y - cy;
                if (!inCell && dx * dx + dy * dy > radius * radius) continue;
                any = true;
                int k = j * GridSize + i;
                if (!mCells[k]) { mCells[k] = true; mCovered++; }
            }
        return any;
    }
}
