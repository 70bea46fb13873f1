/*
 * Static helpers for Unity scene objects and NGUI widgets. They search a Transform's children by
 * exact name, substring or prefix, either one level deep or through the whole subtree. They
 * hit-test a world point against widget bounds and sprite alpha, swap sprites, pull numbers out of
 * text, pick random elements from a list, read back a RenderTexture and measure how much of a
 * texture is opaque. Each recursive search pairs a public method that creates the result list with
 * a private overload that walks depth-first and appends to it. Every search leaves out the parent
 * itself and lists each node before its own descendants.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 所有公用工具类
/// 尽量减少对外部的引用
/// </summary>
public static class HfUtils
{
    #region 物件操作

    /// <summary>
	/// 获取一级子节点
	/// </summary>
	public static List<Transform> GetChildren(Transform parent)
    {
        // Only direct children are collected, in sibling index order, and an empty list comes back
        // when there are none.
        List<Transform> children = new List<Transform>();
        for (int index = 0; index < parent.childCount; index++)
        {
            Transform transform = parent.GetChild(index);
            children.Add(transform);
        }
        return children;
    }

    /// <summary>
	/// 查找一级子节点
	/// </summary>
	public static Transform GetChildByName(this Transform parent, string name)
    {
        // Returns the first direct child whose name equals name exactly, so with duplicate names
        // the lowest sibling index wins; null when none match.
        for (int index = 0; index < parent.childCount; index++)
        {
            Transform transform = parent.GetChild(index);
            if (transform.name == name)
            {
                return transform;
            }
        }
        return null;
    }

    /// <summary>
	/// 递归查找子节点
	/// </summary>
	public static Transform GetChildByNameRecursion(Transform parent, string name)
    {
        Transform transform = parent;

        // Depth-first: each child is tested, then its whole subtree is searched before the next
        // sibling. So a match nested under an earlier sibling is returned ahead of a later direct
        // child with the same name. Null comes back only after the full subtree has been searched.
        for (int index = 0; index < transform.childCount; index++)
        {
            Transform child = transform.GetChild(index);
            if (child.name == name)
                return child;
            Transform result = GetChildByNameRecursion(child, name);
            if (result != null)
                return result;
        }
        return null;
    }


    /// <summary>
	/// 获取名字一样的所有子节点
	/// </summary>
	public static List<Transform> GetChildrenByNameRecursion(Transform parent, string name)
    {
        List<Transform> children = new List<Transform>();
        // The private overload appends into this one list as it walks, so the result holds every
        // match in the subtree in depth-first order.
        GetChildrenByNameRecursion(parent, name, ref children);
        return children;
    }

    private static void GetChildrenByNameRecursion(Transform parent, string name, ref List<Transform> children)
    {
        Transform transform = parent;
        for (int index = 0; index < transform.childCount; index++)
        {
            Transform child = transform.GetChild(index);
            if (child.name == name)
            {
                children.Add(child);
            }
            // The recursion runs whether or not the child matched, so same-named descendants of a
            // matching node are collected too.
            GetChildrenByNameRecursion(child, name, ref children);
        }
    }

    /// <summary>
    /// 获取包含输入字符串的所有子节点
    /// </summary>
    public static List<Transform> GetChildrenByNameContains(Transform parent, string containsString)
    {
        List<Transform> children = new List<Transform>();
        for (int index = 0; index < parent.childCount; index++)
        {
            Transform transform = parent.GetChild(index);
            // string.Contains is case-sensitive, and an empty containsString matches every direct
            // child.
            if (transform.name.Contains(containsString))
            {
                children.Add(transform);
            }
        }
        return children;
    }

    /// <summary>
    /// [递归]获取包含输入字符串的所有子节点
    /// </summary>
    public static List<Transform> GetChildrenByNameContainsRecursion(Transform parent, string containsString)
    {
        List<Transform> children = new List<Transform>();
        GetChildrenByNameContainsRecursion(parent, containsString, ref children);
        return children;
    }

    private static void GetChildrenByNameContainsRecursion(Transform parent, string containsString, ref List<Transform> children)
    {
        Transform transform = parent;
        for (int index = 0; index < transform.childCount; index++)
        {
            Transform child = transform.GetChild(index);
            if (child.name.Contains(containsString))
            {
                children.Add(child);
            }
            // Descends into every child whether or not it matched, so matches at every depth are
            // gathered.
            GetChildrenByNameContainsRecursion(child, containsString, ref children);
        }
    }

    /// <summary>
    /// 获取起始字符一样的所有子节点
    /// </summary>
    public static List<Transform> GetChildrenByNameStartsWith(this Transform parent, string startName)
    {
        List<Transform> children = new List<Transform>();
        for (int index = 0; index < parent.childCount; index++)
        {
            Transform transform = parent.GetChild(index);
            // An empty startName matches every direct child.
            if (transform.name.StartsWith(startName))
            {
                children.Add(transform);
            }
        }
        return children;
    }

    /// <summary>
    /// [递归]获取起始字符一样的所有子节点
    /// </summary>
    public static List<Transform> GetChildrenByNameStartsWithRecursion(Transform parent, string startName)
    {
        List<Transform> children = new List<Transform>();
        GetChildrenByNameStartsWithRecursion(parent, startName, ref children);
        return children;
    }

    private static void GetChildrenByNameStartsWithRecursion(Transform parent, string startName, ref List<Transform> children)
    {
        Transform transform = parent;
        for (int index = 0; index < transform.childCount; index++)
        {
            Transform child = transform.GetChild(index);
            if (child.name.StartsWith(startName))
            {
                children.Add(child);
            }
            GetChildrenByNameStartsWithRecursion(child, startName, ref children);
        }
    }



    /// <summary>
    /// 判断穿过此点的物件是否存在此UI界面
    /// </summary>
    public static bool IsPointInUIWidght(this GameObject target, Vector3 worldPosition)
    {
        // Returns false when target has no UIWidget.
        UIWidget widget = target.GetComponent<UIWidget>();
        if (widget)
        {
            Vector3[] sides = widget.GetSides(widget.transform);   // 左，上，右，下
            // GetSides is asked for the edges in the widget's own local space, so the world point
            // is converted into that same space before the box test.
            Vector3 localPos = widget.transform.InverseTransformPoint(worldPosition);
            // Only the x of the left and right points and the y of the top and bottom points are
            // used, which gives an axis-aligned box; a point exactly on an edge counts as inside.
            if (localPos.x >= sides[0].x && localPos.x <= sides[2].x && localPos.y >= sides[3].y && localPos.y <= sides[1].y)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 判断穿过此点的物件是否存在此UI界面 (递归)
    /// </summary>
    public static bool IsPointInUIWidghtRecursion(GameObject target, Vector3 worldPosition)
    {
        if (IsPointInUIWidght(target, worldPosition))
        {
            return true;
        }
        Transform transform = target.transform;

        // GetComponentsInChildren returns target's own transform as well as every active
        // descendant. The own transform is skipped because it was just tested and recursing on it
        // would never end. Each recursion repeats this for its own subtree, so the result is true
        // if any widget in the active hierarchy contains the point.
        Transform[] children = transform.GetComponentsInChildren<Transform>();
        foreach (Transform child in children)
        {
            if (child != transform)
            {
                if (IsPointInUIWidghtRecursion(child.gameObject, worldPosition))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 判断穿过此点的物件是否存在此UISprite
    /// </summary>
    public static bool IsUISpriteTransparentAtPoint(UISprite sprite, Vector3 worldPosition)
    {
        // Returns true when the point lies outside the sprite's drawn content or the atlas pixel
        // under it is nearly transparent, and false only for a point on a visible pixel. GetPixel
        // needs the sprite's main texture to be a readable Texture2D.
        Vector3[] sides = sprite.GetSides(sprite.transform);    // 左，上，右，下
        UISpriteData spriteData = sprite.GetAtlasSprite();
        Vector3 localPos = sprite.transform.InverseTransformPoint(worldPosition);
        // Float division by the padded atlas size: a sprite drawn at 150 wide from 100 atlas
        // pixels, padding included, gives a factor of 1.5, so padding is scaled by the actual
        // display ratio.
        float orginWidth = (float)sprite.width / (spriteData.width + spriteData.paddingLeft + spriteData.paddingRight);
        float orginHeight = (float)sprite.height / (spriteData.height + spriteData.paddingTop + spriteData.paddingBottom);

        // The box is the sprite's sides shrunk by each padding in display units, i.e. the area
        // where atlas pixels are actually drawn.
        if (localPos.x >= sides[0].x + spriteData.paddingLeft * orginWidth && localPos.x <= sides[2].x - spriteData.paddingRight * orginWidth &&
            localPos.y >= sides[3].y + spriteData.paddingBottom * orginHeight && localPos.y <= sides[1].y - spriteData.paddingTop * orginHeight)
        {
            // Maps the point to a pixel column inside the sprite's atlas rectangle. For content
            // spanning 0 to 100 local units and spriteData.width 40, a point at 25 gives 25 / 100
            // * 40 = 10. ratioY below is measured downward from the content's top edge, hence the
            // -1.
            int ratioX = (int)((localPos.x - (sides[0].x + spriteData.paddingLeft * orginWidth)) / (sprite.width - spriteData.paddingLeft * orginWidth - spriteData.paddingRight * orginWidth) * spriteData.width);
            int ratioY = (int)((localPos.y - (sides[1].y - (spriteData.paddingTop * orginHeight))) * -1 / (sprite.height - spriteData.paddingTop * orginHeight - spriteData.paddingBottom * orginHeight) * spriteData.height);

            Texture2D mainTex = sprite.mainTexture as Texture2D;
            // Atlas sprite rows count from the top, while GetPixel counts rows from the bottom of
            // the texture, so the row is flipped against mainTex.height.
            if (mainTex.GetPixel(spriteData.x + ratioX, mainTex.height - (spriteData.y + ratioY)).a < 0.1f)  // 有时候切出来的图片会渗出边缘, 所以阈值暂定0.1
            {
                return true;
            }
        }
        else
        {
            return true;  // sprite右方编辑器中有clip导致被截断在sides中的返回值极值大于实际, 但是此时论坛上会报null错误
        }
        return false;
    }

    /// <summary>
    /// Assigns the new sprite, first switching atlas when newAtlas is given (null keeps the current
    /// atlas), then resizes the widget with MakePixelPerfect. With isKeepCurrentScale the
    /// localScale saved beforehand is written back afterwards, undoing any scale change
    /// MakePixelPerfect makes, so only the widget's dimensions follow the new sprite.
    /// </summary>
    public static void ChangeUISprite(UISprite target, string newSpriteName, UIAtlas newAtlas = null, bool isKeepCurrentScale = true)
    {
        if (newAtlas != null)
        {
            target.atlas = newAtlas;
        }
        target.spriteName = newSpriteName;
        if (isKeepCurrentScale)
        {
            Vector3 currentScale = target.transform.localScale;
            target.MakePixelPerfect();
            target.transform.localScale = currentScale;
        }
        else
        {
            target.MakePixelPerfect();
        }
    }

    #endregion



    #region 从字符串中获取数字

    /// <summary>
    /// 字符串中获取数值，Decimal版
    /// </summary>
    public static decimal GetNumberDecimalFromString(string str)
    {
        // Returns 0 for null or empty input and for text that doesn't reduce to a valid number.
        decimal result = 0;
        if (str != null && str != string.Empty)
        {
            // 清除所有字符
            str = Regex.Replace(str, "[^\\d.\\d]", string.Empty);
            // 验证 ($*? 、单个、+1、-1、1.23、+1.2、-2.145小数点前面的0不能省略如0.26正确，.26不正确) 
            if (Regex.IsMatch(str, "^[+-]?\\d*[.]?\\d*$"))
            {
                // The character class keeps only digits and dots, so signs and every other
                // character are stripped before the check. "abc12.5kg" becomes "12.5", "-7"
                // becomes "7", and "1.2.3" fails the single-dot pattern and leaves 0. Because the
                // sign is removed, the result is never negative; TryParse writes 0 into result
                // when parsing fails.
                decimal.TryParse(str, out result);
            }
        }
        return result;
    }

    /// <summary>
    /// 字符串中获取数值，Int版
    /// </summary>
    public static int GetNumberIntFromString(this string str)
    {
        int result = 0;
        if (str != null && str != string.Empty)
        {
            // 清除所有字符
            str = Regex.Replace(str, "[^\\d.\\d]", string.Empty);
            // 验证 ($*? 、单个、+1、-1、1.23、+1.2、-2.145小数点前面的0不能省略如0.26正确，.26不正确) 
            if (Regex.IsMatch(str, "^[+-]?\\d*[.]?\\d*$"))
            {
                decimal value;
                // Parsed as decimal first so "12.9" is accepted; the cast then truncates toward
                // zero, giving 12.
                if (decimal.TryParse(str, out value))
                    result = (int)value;
            }
        }
        return result;
    }

    #endregion

    /// <summary>
    /// 从某个列表中获取随机几个不重复的列表
    /// </summary>
    public static List<T> GetRandomListFromList<T>(List<T> originalList, int amount)
    {
        // Returns amount elements taken from distinct positions without modifying originalList;
        // equal values in the source can both appear.
        List<T> resultList = new List<T>();
        GetRandomListFromList(originalList, ref resultList, amount);
        return resultList;
    }

    static void GetRandomListFromList<T>(List<T> originalList, ref List<T> randomList, int amount)
    {
        // Each level copies the list it received and removes the picked index from that copy, so
        // no position is drawn twice. Example: [a, b, c] with amount 2 picks b, recurses on [a,
        // c], picks c and stops at [b, c]. The list must hold at least one item and at least
        // amount items. Because the count check follows the add, an amount of 0 or less still
        // yields one element.
        List<T> tempList = new List<T>(originalList);
        int randomIndex = UnityEngine.Random.Range(0, tempList.Count);
        randomList.Add(tempList[randomIndex]);

        if (randomList.Count < amount)
        {
            tempList.RemoveAt(randomIndex);
            GetRandomListFromList(tempList, ref randomList, amount);
        }
    }

    public static Texture2D GetTexture2DFromRenderTexture(RenderTexture rt)
    {
        Texture2D result = new Texture2D(rt.width, rt.height);
        // ReadPixels reads from whichever RenderTexture is active, so rt is made active for the
        // read and the previously active one is restored afterwards.
        RenderTexture tempRt = RenderTexture.active;

        RenderTexture.active = rt;
        result.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);

        RenderTexture.active = tempRt;
        return result;
    }

    public static float GetTransparentPixelRatioFromTexture2D(Texture2D tex)
    {
        // Returns the share of pixels whose alpha is not exactly 0. A 4x4 texture with 4 such
        // pixels gives 4 / 16 = 0.25, and any alpha above 0 counts, however small. The texture
        // must be readable for GetPixels, and a 0x0 texture divides 0 by 0 and yields NaN.
        Color[] pixels = tex.GetPixels();
        int countTotal = tex.width * tex.height;
        int countNonTransparent = 0;

        for (int i = 0; i < pixels.Length; i++)
        {
            if (pixels[i].a == 0)
            {
                continue;
            }
            countNonTransparent++;
        }

        return (float)countNonTransparent / (float)countTotal;
    }
}
