// NGUI's plain stand-in (plug-in not shipped here): UITable and UIGrid lay their children out on Reposition.
using System.Collections.Generic;
using UnityEngine;

public abstract class UILayoutBase : MonoBehaviour
{
    public enum Sorting { None, Alphabetic, Horizontal, Vertical, Custom }

    public Sorting sorting = Sorting.None;
    public bool hideInactive = true;
    public bool repositionNow;

    protected virtual void Start() { Reposition(); }

    protected virtual void Update() { if (repositionNow) Reposition(); }

    /// <summary>The children taking part, in sorted order.</summary>
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf) list.Add(t);
        }
        // Names are compared ordinally here; NGUI's alphabetic sort uses string.Compare, which is
        // culture-sensitive, so names that differ in case can come out in another order.
        if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
        else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
        return list;
    }

    public void Reposition()
    {
        repositionNow = false;
        // Only lays the children out; NGUI's UIGrid and UITable also keep the content inside a
        // scroll view's panel when keepWithinPanel is set, and call their onReposition delegate.
        Lay(GetChildList());
    }

    protected abstract void Lay(List<Transform> children);
}

/// <summary>Rows and columns sized by the children's widget bounds, each cell surrounded by padding.</summary>
public class UITable : UILayoutBase
{
    public enum Direction { Down, Up }

    public int columns;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;

    protected override void Lay(List<Transform> children)
    {
        int n = children.Count;
        if (n == 0) return;
        int cols = columns > 0 ? columns : n;
        int rows = (n + cols - 1) / cols;
        Vector2[] min = new Vector2[n], max = new Vector2[n];
        float[] colW = new float[cols], rowH = new float[rows];
        for (int i = 0; i < n; i++)
        {
            Bounds(children[i], out min[i], out max[i]);
            colW[i % cols] = Mathf.Max(colW[i % cols], max[i].x - min[i].x);
            rowH[i / cols] = Mathf.Max(rowH[i / cols], max[i].y - min[i].y);
        }
        for (int i = 0; i < n; i++)
        {
            int c = i % cols, r = i / cols;
            float x = padding.x, y = padding.y;
            for (int k = 0; k < c; k++) x += colW[k] + padding.x * 2f;
            for (int k = 0; k < r; k++) y += rowH[k] + padding.y * 2f;
            Vector3 p = children[i].localPosition;
            p.x = x - min[i].x;
            p.y = direction == Direction.Down ? -y - max[i].y : y - min[i].y;
            children[i].localPosition = p;
        }
    }

    /// <summary>Rectangle of the child's active widgets in this table's space, relative to the child's position.</summary>
    void Bounds(Transform child, out Vector2 min, out Vector2 max)
    {
        min = max = Vector2.zero;
        bool any = false;
        foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            foreach (Vector3 wc in w.worldCorners)
            {
                Vector3 lc = transform.InverseTransformPoint(wc) - child.localPosition;
                if (!any) { min = max = new Vector2(lc.x, lc.y); any = true; continue; }
                min = Vector2.Min(min, new Vector2(lc.x, lc.y));
                max = Vector2.Max(max, new Vector2(lc.x, lc.y));
            }
        }
    }
}

/// <summary>Fixed-size cells, maxPerLine to a line (0: one line), first cell at the grid's origin.</summary>
public class UIGrid : UILayoutBase
{
    public enum Arrangement { Horizontal, Vertical, CellSnap }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    protected override void Lay(List<Transform> children)
    {
        for (int i = 0; i < children.Count; i++)
        {
            Vector3 p = children[i].localPosition;
            if (arrangement == Arrangement.CellSnap)
            {
                if (cellWidth > 0) p.x = Mathf.Round(p.x / cellWidth) * cellWidth;
                if (cellHeight > 0) p.y = Mathf.Round(p.y / cellHeight) * cellHeight;
            }
            else
            {
                int along = maxPerLine > 0 ? i % maxPerLine : i, across = maxPerLine > 0 ? i / maxPerLine : 0;
                if (arrangement == Arrangement.Horizontal) { p.x = along * cellWidth; p.y = -across * cellHeight; }
                else { p.x = across * cellWidth; p.y = -along * cellHeight; }
            }
            children[i].localPosition = p;
        }
    }
}
